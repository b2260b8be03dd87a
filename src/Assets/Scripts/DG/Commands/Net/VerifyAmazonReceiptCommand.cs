using DG.Data;
using DG.Core;
using DG.Model;
using Zenrorel.Core;
using Zenrorel.Commands;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class VerifyAmazonReceiptCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.VerifyAmazonReceiptCommand"/> class.
		/// </summary>
		public VerifyAmazonReceiptCommand(string amazonUserId, string receiptId, string packId, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("VerifyAmazonReceiptR", successHandler, errorHandler)
		{
			// The three ids are sent as given; the outcome reaches the caller only through the two
			// handlers.
			this.AddStringData("amazonUserId", amazonUserId);
			this.AddStringData("receiptId", receiptId);
			this.AddStringData("packId", packId);
		}
	}
}
