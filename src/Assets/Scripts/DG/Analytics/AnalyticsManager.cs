/*
 * Turns game events into single log lines through one static instance. Awake publishes the newest
 * instance in i and keeps it across scene loads. StartSession and RegisterUser set state that
 * every later line carries. Each Log method picks an event and packs its details as key and value
 * strings for Send. Send writes the event name, the user id once one is registered, each parameter
 * as key=value, and a "(no session)" mark when StartSession has not run yet; its only output is
 * Debug.Log.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DG.Core;
using DG.Model;
using DG.VO;

namespace DG.Stats
{
    /// <summary>
    /// Records the game's analytics events. Each event is written to the log with its name and parameters;
    /// the analytics services that received them are not part of this build.
    /// </summary>
    public class AnalyticsManager : MonoBehaviour
    {
        /// <summary>
        /// Selects which of the two need-gems events LogBuyGems records.
        /// </summary>
        public enum PopupEventType
        {
            Prompted,
            Complete
        }

        /// <summary>
        /// Set by Awake to the instance that woke last, so it stays null until an AnalyticsManager
        /// has awoken.
        /// </summary>
        public static AnalyticsManager i;

        /// <summary>
        /// Null until RegisterUser runs; while it is null, Send leaves the user part out of the
        /// line.
        /// </summary>
        private string userId;
        /// <summary>
        /// False until StartSession runs; Send still logs events written before then, marking each
        /// with "(no session)" rather than dropping it.
        /// </summary>
        private bool sessionStarted;

        private void Awake()
        {
            i = this;
            // Keeps the object, and with it the instance held in i, alive when scenes change.
            DontDestroyOnLoad(gameObject);
        }

        #region Session

        public void StartSession()
        {
            sessionStarted = true;
            Debug.Log("Analytics session started");
        }

        /// <summary>
        /// A second call replaces the id for every later line.
        /// </summary>
        public void RegisterUser(string userId)
        {
            this.userId = userId;
            Debug.Log("Analytics user " + userId);
        }

        #endregion

        #region Events

        /// <summary>
        /// With null parameters the line holds only the event name, the user and the session mark.
        /// </summary>
        public void LogEvent(AnalyticsVO analyticsVO)
        {
            Send(analyticsVO, null);
        }

        public void LogEventWithStrongHoldLevel(AnalyticsVO analyticsVO)
        {
            // Reads the stronghold level from the UserModel in DataManager at call time, so the
            // line carries the level at the moment of the event.
            Send(analyticsVO, Parameters("StrongholdLevel", DataManager.Instance.Get<UserModel>().StrongholdLevel.ToString()));
        }

        public void LogEnterGame()
        {
            Send(AnalyticsManagerEvents.MISC_Enter_Game, null);
        }

        public void LogShopEnter()
        {
            Send(AnalyticsManagerEvents.CITY_Open_ShopPanel, null);
        }

        public void LogEnterBuildPanelWorkers()
        {
            Send(AnalyticsManagerEvents.CITY_Open_BuildPanelWorkers, null);
        }

        public void LogTutoStep(int stepId)
        {
            Send(AnalyticsManagerEvents.TUTO_STEP, Parameters("Step", stepId.ToString()));
        }

        public void LogQuestCompleted(int questId)
        {
            Send(AnalyticsManagerEvents.CITY_QuestCompleted, Parameters("QuestId", questId.ToString()));
        }

        public void LogGemsReceived(string amount, string source)
        {
            Send(AnalyticsManagerEvents.GEMS_Received, Parameters("Amount", amount, "Source", source));
        }

        public void LogGemsSpent(string reason, int gems)
        {
            Send(AnalyticsManagerEvents.GEMS_Spent, Parameters("Reason", reason, "Amount", gems.ToString()));
        }

        public void LogBuyGems(string origin, int missingGems, PopupEventType eventType)
        {
            // Prompted picks CITY_NeedGems_Prompted; any other value, here Complete, picks
            // CITY_NeedGems_Complete.
            AnalyticsVO analyticsVO = eventType == PopupEventType.Prompted ? AnalyticsManagerEvents.CITY_NeedGems_Prompted : AnalyticsManagerEvents.CITY_NeedGems_Complete;
            Send(analyticsVO, Parameters("Origin", origin, "MissingGems", missingGems.ToString()));
        }

        public void LogIAP(AnalyticsVO analyticsVO, string item, string amount, string message)
        {
            Send(analyticsVO, Parameters("Item", item, "Amount", amount, "Message", message));
        }

        public void LogStarterPack(AnalyticsVO analyticsVO, string trigger, string choice)
        {
            Send(analyticsVO, Parameters("Trigger", trigger, "Choice", choice));
        }

        public void LogWorker(AnalyticsVO analyticsVO, int price)
        {
            Send(analyticsVO, Parameters("Price", price.ToString()));
        }

        public void LogTroop(AnalyticsVO analyticsVO, UnitVO unit, string level)
        {
            Send(analyticsVO, Parameters("UnitId", unit.id.ToString(), "Level", level));
        }

        public void LogResource(AnalyticsVO analyticsVO, PitVO pit)
        {
            Send(analyticsVO, Parameters("PitId", pit.id.ToString(), "ResourceId", pit.ResourceId.ToString()));
        }

        public void LogBuildingLevelUp(string prefab, string level, string time, int[] cost, AnalyticsVO analyticsVO)
        {
            // The cost array is flattened by Join, so {100, 0, 5} is logged as "100,0,5".
            Send(analyticsVO, Parameters("Building", prefab, "Level", level, "Time", time, "Cost", Join(cost)));
        }

        public void LogPVPStart(int[] lootableResources)
        {
            Send(AnalyticsManagerEvents.BATTLE_PvP_Start, Parameters("Lootable", Join(lootableResources)));
        }

        public void LogPVE(AnalyticsVO analyticsVO, string mapId)
        {
            Send(analyticsVO, Parameters("MapId", mapId));
        }

        public void LogScoutBattleEvent(string targetUserId, int[] lootableResources, int trophies, int defenderTrophies)
        {
            Send(AnalyticsManagerEvents.BATTLE_PVP_Scout, Parameters("TargetUserId", targetUserId, "Lootable", Join(lootableResources),
                "Trophies", trophies.ToString(), "DefenderTrophies", defenderTrophies.ToString()));
        }

        public void LogBattleEnd(BattleModel.BattleType battleType, string mapId, int[] lootedResources, bool isVictory)
        {
            // Only PVE maps to the PvE end event; every other battle type is logged as a PvP end.
            AnalyticsVO analyticsVO = battleType == BattleModel.BattleType.PVE ? AnalyticsManagerEvents.BATTLE_PvE_End : AnalyticsManagerEvents.BATTLE_PvP_End;
            Send(analyticsVO, Parameters("MapId", mapId, "Looted", Join(lootedResources), "Victory", isVictory.ToString()));
        }

        public void LogRevive(BattleModel.BattleType battleType, bool isVictory, string cost, AnalyticsVO analyticsVO)
        {
            Send(analyticsVO, Parameters("BattleType", battleType.ToString(), "Victory", isVictory.ToString(), "Cost", cost));
        }

        public void LogBarbarianEnd(bool isVictory, int[] reward)
        {
            Send(AnalyticsManagerEvents.BATTLE_Barbarians_End, Parameters("Victory", isVictory.ToString(), "Reward", Join(reward)));
        }

        public void LogVisitFriend(string userId, string origin)
        {
            Send(AnalyticsManagerEvents.MISC_Visit, Parameters("UserId", userId, "Origin", origin));
        }

        public void LogLike(string origin, int likes)
        {
            Send(AnalyticsManagerEvents.MISC_Like, Parameters("Origin", origin, "Likes", likes.ToString()));
        }

        public void LogJoinHouse(AnalyticsVO analyticsVO, int amount, int houseId, int order)
        {
            Send(analyticsVO, Parameters("Amount", amount.ToString(), "HouseId", houseId.ToString(), "Order", order.ToString()));
        }

        public void LogSendUnit(string userId, int houseId, bool success)
        {
            Send(AnalyticsManagerEvents.HOUSE_Send_Unit, Parameters("UserId", userId, "HouseId", houseId.ToString(), "Success", success.ToString()));
        }

        public void LogSendTroopRequest(AnalyticsVO analyticsVO, int count, string result)
        {
            Send(analyticsVO, Parameters("Count", count.ToString(), "Result", result));
        }

        public void LogMoreSpace(string name)
        {
            Send(AnalyticsManagerEvents.CITY_NeedMoreSpace_Displayed, Parameters("Name", name));
        }

        public void LogOpenChest(int gems)
        {
            Send(AnalyticsManagerEvents.CITY_Open_Chest, Parameters("Gems", gems.ToString()));
        }

        #endregion

        #region Private

        /// <summary>
        /// Builds the whole line before one Debug.Log call. For example, a tutorial step 3 logged
        /// after RegisterUser("42") but before StartSession gives "Analytics event X user=42 Step=3
        /// (no session)", where X is the event's name.
        /// </summary>
        private void Send(AnalyticsVO analyticsVO, IDictionary<string, string> parameters)
        {
            StringBuilder line = new StringBuilder("Analytics event ");
            line.Append(analyticsVO.EventName);

            if (userId != null)
            {
                line.Append(" user=").Append(userId);
            }

            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    // A null value appends nothing, which leaves "Key=" in the line.
                    line.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
                }
            }

            if (!sessionStarted)
            {
                line.Append(" (no session)");
            }

            Debug.Log(line.ToString());
        }

        /// <summary>
        /// Reads its arguments as key and value pairs; when a key is repeated, the last value wins.
        /// </summary>
        private static IDictionary<string, string> Parameters(params string[] keysAndValues)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // The bound stops at the last complete pair, so an odd trailing key is dropped. For
            // ("A", "1", "B") the loop runs at index 0 only, because at index 2 the test 3 < 3
            // fails, giving {A=1}.
            for (int index = 0; index + 1 < keysAndValues.Length; index += 2)
            {
                parameters[keysAndValues[index]] = keysAndValues[index + 1];
            }
            return parameters;
        }

        private static string Join(int[] values)
        {
            // A null array gives an empty string instead of reaching string.Join; {3, 0, 12} gives
            // "3,0,12".
            return values == null ? string.Empty : string.Join(",", values);
        }

        #endregion
    }
}
