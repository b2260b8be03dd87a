/*
 * Submits an iOS purchase receipt through a GameSparksProcessor for .IOSBuyGoodsRequest. The
 * sandbox flag is read from the shared ConfigModel's game config when the command is constructed,
 * and ProcessResult only writes a log line.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;
using DG.Commands.Base;
using DG.Commands.Processors;
using DG.Utils;
using DG.Core;
using Zenrorel.Core;
using DG.Model;

namespace DG.Commands.Net
{
    public class IOSBuyPackCommand : Command
    {

        public IOSBuyPackCommand(string receipt) : base(new GameSparksProcessor(".IOSBuyGoodsRequest"))
        {

            Processor.AddData("receipt", receipt);
            Processor.AddData("sandbox", Singleton<DataManager>.Instance.Get<ConfigModel>().GameConfig.IOSIAPSandbox);

        }

        protected override void ProcessResult(object result)
        {
            Logger.Log("IOSBuyPackCommand - Process Result");
        }
    }
}
