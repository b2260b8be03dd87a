/*
 * Submits a Google Play purchase through a GameSparksProcessor built for the
 * .GooglePlayBuyGoodsRequest request, carrying the signature and signed data. ProcessResult only
 * logs that a result arrived.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;
using DG.Commands.Base;
using DG.Commands.Processors;
using DG.Utils;

namespace DG.Commands.Net
{
    public class GooglePlayBuyPackCommand : Command
    {

        public GooglePlayBuyPackCommand(string signature, string signedData) : base(new GameSparksProcessor(".GooglePlayBuyGoodsRequest"))
        {
            Processor.AddData("signature", signature);
            Processor.AddData("signedData", signedData);            
        }

        protected override void ProcessResult(object result)
        {
            Logger.Log("GooglePlayBuyGoodsRequest - Process Result");
        }
    }
}
