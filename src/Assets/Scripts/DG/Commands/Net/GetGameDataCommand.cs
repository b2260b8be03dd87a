/*
 * Fetches the game's static catalogue: on success the raw response text is deserialized into a
 * GameData object. Each of its item arrays goes to LoadItems, which stores every item in the
 * shared GameModel through Set, in the order the calls are written.
 */
using UnityEngine;
using Zenrorel.Commands;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.VO;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{
    public class GetGameDataCommand:GameSparksEventCommand
    {
        public GetGameDataCommand():base("GetGameDataR")
        {
       
        }
        protected override void OnSuccess (CommandResponse response)
        {
            GameData gameData = StringSerializationAPI.Deserialize<GameData>(response.OriginalData);
            LoadItems(gameData.BattleMenu);
            LoadItems(gameData.Buildings);
            LoadItems(gameData.Expeditions);
            LoadItems(gameData.Paths);
            LoadItems(gameData.Projectiles);
            LoadItems(gameData.Shop);
            LoadItems(gameData.Units);
            LoadItems(gameData.Pits);
            LoadItems(gameData.Ranges);
            LoadItems(gameData.Rubbles);
            LoadItems(gameData.Houses);
            LoadItems(gameData.Shields);
        }

        private void LoadItems(IItemVO[] items)
        {
            // A null array is skipped, so a category that is absent from the response does not
            // throw here.
            if (items != null)
            {
                foreach (IItemVO item in items)
                {
                    Singleton<DataManager>.Instance.Get<GameModel>().Set(item);
                }
            }
        }
    }
}
