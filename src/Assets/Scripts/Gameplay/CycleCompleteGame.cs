using DG.Commands.Net;
using DG.DataStructures;
using DG.UI;
using Zenrorel;
using Zenrorel.Commands;
using Zenrorel.Net;

namespace DG.Gameplay {
	/// <summary>
	/// Jeu de fin de cycle
	/// </summary>
	public class CycleCompleteGame : Game {

		public override void Init() {
			// Game manager
			GameManager.Instance.MessageActivated = false;

		}
		
		public override void StartGame() {
			// Command pour recuperer les infos de fin de cycle dans GameSparks
			GetCycleCompleteInfosCommand command = new GetCycleCompleteInfosCommand(OnSuccess, null);
			command.Execute();
		
		}

		/// <summary>
		/// Static, so the handler does not keep this Game instance alive. It uses only the
		/// response.
		/// </summary>
		private static ServerRequestStreamCommand<GameSparksServerRequest, ServerDataJSONSerializer>.CommandSuccessHandler OnSuccess = delegate(CommandResponse response)
			{
				// OriginalData is the last packet's response, because the stream builds a
				// CommandResponse only once every packet has succeeded.
				CycleCompleteReponse cycleCompleteObject = Zenrorel.IO.StringSerializationAPI.Deserialize<CycleCompleteReponse>(response.OriginalData);
				PopupHelper.DisplayCycleCompletePopup(cycleCompleteObject);
			};

	}
}
