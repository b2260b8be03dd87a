using System;
using Zenrorel.IO;
using Zenrorel.Net;
using UnityEngine;

namespace Zenrorel.Commands {
    /// <summary>
    /// Commande serveur qui envoie ses données par paquets
    /// </summary>
    public class ServerRequestStreamCommand<T, U> : ICommand where T : ServerRequest<T, GameSparksServerResponse>, new () where U : IServerDataSerializer<string>, new() {

        /// <summary>
        /// Called once, after the last packet's response, with the CommandResponse built from that
        /// response.
        /// </summary>
        public delegate void CommandSuccessHandler(CommandResponse result);
        /// <summary>
        /// Receives the server message of the first packet that fails.
        /// </summary>
        public delegate void CommandErrorHandler(string error);

        // Taille d'un paquet en bytes
		private const int COMMAND_STREAM_PACKET_SIZE = 65536; //65536
        
        // Requête pour le server
        protected T serverRequest;
        /// <summary>
        /// Filled by the Add* methods and serialized once in Execute, so data added after Execute
        /// is not sent.
        /// </summary>
        private ServerRequestData commandData;
        
        // Stream
        private string[] streamBuffer;
        /// <summary>
        /// Total length of the serialized string, in chars. It is copied into every packet, so each
        /// packet carries the whole stream's length rather than its own.
        /// </summary>
        private int streamLength;
        /// <summary>
        /// Index of the next packet to send. It is advanced right after each Send, and
        /// OnCommandResult uses it to tell whether packets remain.
        /// </summary>
        private int currentStreamIndex;
        /// <summary>
        /// Set to a new GUID on every Execute, so each run is a separate stream for the server.
        /// </summary>
        protected string streamId;
		
		/// <summary>
		/// Appel en cas de succès de la requête.
		/// </summary>
		protected CommandSuccessHandler successHandler;
        
        /// <summary>
        /// Appel en cas d'erreur de la requête.
        /// </summary>
        protected CommandErrorHandler errorHandler;
        
        /// <summary>
        /// Occurs when completed.
        /// </summary>
        public event EventHandler Completed;

		/// <summary>
		/// Initializes a new instance of the <see cref="ServerRequestStreamCommand`2"/> class.
		/// </summary>
		/// <param name="serviceName">Service name.</param>
		public ServerRequestStreamCommand(string serviceName) : this(serviceName, null, null) {
			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServerRequestStreamCommand`2"/> class.
		/// </summary>
		/// <param name="serviceName">Service name.</param>
		/// <param name="successHandler">Appel en cas de succès de la requête.</param>
		/// <param name="errorHandler">Appel en cas d'erreurr de la requête.</param>
        public ServerRequestStreamCommand(string serviceName, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) {
			// The same request object is reused for every packet. Only its attributes change
			// between sends.
			this.serverRequest = new T();
			this.serverRequest.ServiceId = serviceName;
			this.commandData = new ServerRequestData();
			this.successHandler = successHandler;
			this.errorHandler = errorHandler;
		}
        
        /// <summary>
        /// Ajoute de la data à la requête
        /// </summary>
        /// <returns>La référence de l'objet courant.</returns>
        /// <param name="key">Key of the data.</param>
        /// <param name="value">Value of the data.</param>
        public ServerRequestStreamCommand<T, U> AddData(string key, object value) {
			// Each Add* method returns this so calls can be chained before Execute.
			this.commandData.Add(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type bool à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddBooleanData(string key, bool value) {
			this.commandData.AddBoolean(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type date à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddDateData(string key, DateTime value) {
			this.commandData.AddDate(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type objet JSON à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddJSONStringAsObjectData(string key, string value) {
			this.commandData.AddJSONStringAsObject(key, value);
			return this;
		}
		
		/// <summary>
		/// Ajoute de la data d'un type numérique à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberData(string key, double value) {
			this.commandData.AddNumber(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type numérique à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberData(string key, float value) {
			this.commandData.AddNumber(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type numérique à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberData(string key, int value) {
			this.commandData.AddNumber(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type numérique à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberData(string key, long value) {
			this.commandData.AddNumber(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type liste de double à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<double> value) {
			this.commandData.AddNumberList(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type liste de float à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<float> value) {
			this.commandData.AddNumberList(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type liste d'int à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<int> value) {
			this.commandData.AddNumberList(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type liste de long à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<long> value) {
			this.commandData.AddNumberList(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type <see cref="Zenrorel.Net.IServerRequestData"/> à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddObjectData(string key, IServerRequestData value) {
			this.commandData.AddObject(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type liste de <see cref="Zenrorel.Net.IServerRequestData"/> à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddObjectListData(string key, System.Collections.Generic.IList<IServerRequestData> value) {
			this.commandData.AddObjectList(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type chaîne de caractère à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddStringData(string key, string value) {
			this.commandData.AddString(key, value);
			return this;
		}

		/// <summary>
		/// Ajoute de la data d'un type liste de chaîne de caractères à la requête
		/// </summary>
		/// <returns>La référence de l'objet courant.</returns>
		/// <param name="key">Key of the data.</param>
		/// <param name="value">Value of the data.</param>
		public ServerRequestStreamCommand<T, U> AddStringListData(string key, System.Collections.Generic.List<string> value) {
			this.commandData.AddStringList(key, value);
			return this;
		}
		#region ICommand implementation

		/// <summary>
		/// Exécute la requête
		/// </summary>
		public void Execute() {
			// Identifiant du stream
			this.streamId = Guid.NewGuid().ToString("N");
			
			// On sérialize les data
			string data = new U().Serialize(commandData);
			
			// On met en mémoire la taille de du stream
			streamLength = data.Length;
			
			// On calcule le nombre de paquet à envoyer
			int numPackets = Mathf.CeilToInt(streamLength / (float)COMMAND_STREAM_PACKET_SIZE);
			
			// On initialiser le buffer de stream
			streamBuffer = new string[numPackets];
			
			// On remplit le buffer de paquets à envoyer
			for (int i = 0; i < numPackets; i++) {
				// The last packet uses Substring from its start, so it takes whatever remains. For
				// 150000 chars this gives 3 packets: 65536, 65536 and 18928. For exactly 131072
				// chars it gives 2 full packets.
				if (i == numPackets - 1) {
					streamBuffer[i] = data.Substring(i * COMMAND_STREAM_PACKET_SIZE);
				} else {
					// The size is counted in UTF-16 chars from string.Length, so a packet's
					// encoded byte size can be larger than the constant.
					streamBuffer[i] = data.Substring(i * COMMAND_STREAM_PACKET_SIZE, COMMAND_STREAM_PACKET_SIZE);
				}
			}
			
			// On démarre l'envoi du premier paquet
			currentStreamIndex = 0;
			// The packets are sent one at a time. The next packet goes out only from
			// OnCommandResult, after the previous one succeeded.
			SendNextPacket();
		}
		
		/// <summary>
		/// Send the next packet in the stream buffer.
		/// </summary>
		private void SendNextPacket() {
			// On construit le paquet
			CommandStreamPacket packet = new CommandStreamPacket {
				StreamId = streamId,
				StreamLength = streamLength,
				Data = streamBuffer[currentStreamIndex]
			};
			
			// On met à jour la requête
			serverRequest.SetAttribute("ServiceName", serverRequest.ServiceId);
			// This overwrites the previous packet's attribute. ServiceName is set again each time
			// because both attributes are rebuilt per send.
			serverRequest.SetAttribute("Packet", new ServerRequestData(packet.ToDictionary()));

			// On envoi le paquet
			serverRequest.Send(OnCommandResult);
			
			// On incrémente l'index
			currentStreamIndex++;
		}

        /// <summary>
        /// Handler de résultat de commande
        /// </summary>
        /// <param name="response">Response.</param>
        private void OnCommandResult(GameSparksServerResponse response) {
			// Any failed packet ends the stream: the remaining packets are never sent, and error
			// handling runs once.
			if(response.Success) {
				// On vérifie combien de paquet il reste à envoyer
				if(currentStreamIndex < streamBuffer.Length) {
					// Intermediate successes produce no CommandResponse and call no handlers.
					SendNextPacket();
				}
				else {
					// On crée l'objet
					CommandResponse result = new CommandResponse(response);
					
					// Appel de la méthode du handler
					this.OnSuccess(result);
					
					// Success handler
					if(this.successHandler != null) {
						// Order on success: the OnSuccess override, then the success handler, then
						// Completed. Completed is raised once on either path.
						this.successHandler(result);
					}

					// Complete event
					this.RaiseCompletedEvent();
				}
			}
			else {
				// Appel de la méthode d'erreur
				this.OnError(response.Message);

				// Error handler
				if(this.errorHandler != null) {
					// Order on failure: the OnError override, then the error handler, then
					// Completed.
					this.errorHandler(response.Message);
				}

				// Complete event
				this.RaiseCompletedEvent();
			}
        }
        
        #endregion

        #region Extensions
        
        /// <summary>
        /// Méthode appellée en cas d'erreur de la commande
        /// </summary>
        protected virtual void OnError(string error) {
        }

        /// <summary>
        /// Méthode appellée en cas de succès de la commande
        /// </summary>
        protected virtual void OnSuccess(CommandResponse response) {
        }

        /// <summary>
        /// Raises the completed event.
        /// </summary>
        private void RaiseCompletedEvent() {
            // The event is null when nobody subscribed, so it is checked before raising.
            if (this.Completed != null) {
                this.Completed(this, EventArgs.Empty);
            }
        }
		#endregion
    }
}
