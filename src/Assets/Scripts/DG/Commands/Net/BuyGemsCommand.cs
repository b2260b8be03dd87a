/*
 * Asks the server to buy a number of gems and, on success, passes that same requested amount to
 * the shop manager instead of reading anything from the reply.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Model;
using DG.Shop;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class BuyGemsCommand : GameSparksEventCommand
	{
		public BuyGemsCommand(int value) : base("BuyGemsR")
		{
			// Kept so OnSuccess can report the amount that was requested.
			Value = value;
			AddNumberData("amount", value);
		}

		public int Value { get; private set; }

		protected override void OnSuccess(CommandResponse response) 
		{ 
			ShopManager.Instance.OnBuyGemsCommandComplete(Value);						
		}
	}
}
