/*
 * Holds the signed-in player's account state: resources with per-resource caps, research levels,
 * tags, quests, tutorial steps, offers, immunity and counters. InitUser fills this state from a
 * save game and only then sets the initialized flag. Until then, and again after ResetModel,
 * AccountChanged, ResourceEarned and ImmunityUpdated stay silent. StartModel must run before
 * HasImmunity or HasEnoughResources, which rely on the server and game models it fetches. Server
 * messages update quests and resources only while the current map is reported as owned. Tag
 * changes and quest progress are pushed outward through a command and the external achievement
 * service.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenrorel.Core;
using Zenrorel.IO;
using DG.DataStructures;
using DG.Gameplay;
using DG.VO;
using DG.Utils;
using DG.Authentication;
using DG.UI;
using DG.Gameplay.Items.Units;
using System.Collections;
using DG.Commands.Net;
using DG.Stats;

namespace DG.Model
{
	public class UserModel : BaseModel
	{
	    /// <summary>
	    /// Gates the account, resource and immunity events. It is false from InitModel and
	    /// ResetModel until InitUser finishes, so loading a save does not fire a notification for
	    /// each field.
	    /// </summary>
	    private bool isInitialized;
        /// <summary>
        /// Both arrays are indexed by the Resource enum's integer value and sized by its
        /// NumberOfEnums entry; InitUser replaces them with the save game's arrays.
        /// </summary>
        private int[] resources;
	    private int[] maxResources;
        /// <summary>
        /// Offers are keyed by the Offer enum value cast from each offer's numeric id.
        /// </summary>
        private IDictionary<Offer, OfferVO> displayableOffers;
	    private GameModel gameModel;
        private ServerModel serverModel;


        private string displayName;
        /// <summary>
        /// Free-form string tags. Typed values are stored as their ToString text and parsed back by
        /// the typed getters.
        /// </summary>
        private IDictionary<string, string> tags;

		public UserModel()
		{
		}

        public event EventHandler AccountChanged;
        public event EventHandler ImmunityUpdated;
        public event EventHandler TutorialCompleted;
        public event ResourceEvent ResourceEarned;
        public delegate void ResourceEvent(object sender, ResourceEventArgs args);

        #region Getters/Setters

        /// <summary>
        /// The user unique ID
        /// </summary>
        /// <value>The user identifier.</value>
        public string UserId
        {
            get;
            private set;
        }

        /// <summary>
        /// The user unique Id on social platforms (Facebook, GameCenter etc...)
        /// </summary>
        public string UniqId
        {
            get;
            private set;
        }

	    /// <summary>
	    /// The player name
	    /// </summary>
		public string DisplayName
		{
            get
            {
                return this.displayName;
            }
            // Every assignment notifies AccountChanged, but only once the model is initialized.
            set
            {
                this.displayName = value;
                this.OnAccountChanged();
            }
		}

        /// <summary>
        /// The payer state of the user
        /// </summary>
        public bool IsPayingUser
        {
            get;
            set;
        }


        /// <summary>
        /// The trophy amount
        /// </summary>
		public int Trophies
		{
			get;
			private set;
		}


        /// <summary>
        /// Id of the user's house
        /// </summary>
        public int HouseId
		{
			get;
			private set;
		}

        /// <summary>
        /// Number of workers
        /// </summary>
	    public int Workers
	    {
            get;
            private set;
	    }

        /// <summary>
        /// The map of the base
        /// </summary>
        public Map SaveGameMap
	    {
            get;
            private set;
	    }

        /// <summary>
        /// Whether the user has new requests or not.
        /// </summary>
	    public bool HasTroopsRequests
	    {
            get;
            set;
	    }

        /// <summary>
        /// The user tutorial steps
        /// </summary>
	    public List<TutorialStepVO> TutorialSteps
	    {
            get;
            private set;
	    }

        /// <summary>
        /// All upgradable units levels and infos
        /// </summary>
        public Dictionary<int, UnitResearchVO> UnitResearch
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the unit level.
        /// </summary>
        /// <returns>The unit level.</returns>
        /// <param name="unitId">Unit I.</param>
        public int GetUnitLevel(int unitId)
        {
            // A unit with no research entry reports level 0, which fits the level 1 that
            // UpgradeUnit gives on the first upgrade.
            if (UnitResearch.ContainsKey(unitId))
                return this.UnitResearch[unitId].Level;

            return 0;
        }

        /// <summary>
        /// Upgrades a unit.
        /// </summary>
        /// <param name="unitId">Unit identifier.</param>
        public void UpgradeUnit(int unitId)
        {
            // The first upgrade creates an entry at level 1, and later upgrades raise the existing
            // entry in place. Example: unknown unit 7 goes to level 1, and a second upgrade takes
            // it to level 2.
            if (UnitResearch.ContainsKey(unitId))
            {
                UnitResearch[unitId].Level++;
            }
            else
            {
                UnitResearchVO research = new UnitResearchVO();
                research.Id = unitId;
                research.Level = 1;

                UnitResearch.Add(unitId, research);
            }
        }

        /// <summary>
        /// The player's base likes
        /// </summary>
        public int Likes 
		{
			get;
			set;
		}

        /// <summary>
        /// Number of cycles performed by this user.
        /// </summary>
        public int CyclesCount
        {
            get;
            set;
        }

        /// <summary>
        /// Number of PVEs performed on this user.
        /// </summary>
        public int PVEsCount
        {
            get;
            set;
        }

        /// <summary>
        /// Number of QUESTs performed on this user.
        /// </summary>
        public int QuestsCount
        {
            get;
            set;
        }

        /// <summary>
        /// The user's defense buildings level
        /// </summary>
		public int StrongholdLevel 
		{
			get;
			set;
		}
        public List<BattleResult> DefenseReports
		{
			get;
            private set;
		}

        /// <summary>
        /// The user quests
        /// </summary>
		public List<QuestVO> Quests
		{
			get;
			private set;
		}

        /// <summary>
        /// The last time the user has connected to the game
        /// </summary>
		public int LastConnectionTime 
		{
			get;
			set;
		}

        /// <summary>
        /// The base immunity time. Used when the user has been attacked recently.
        /// Please set it using UserModel.UpdateImunity
        /// </summary>
		public int Immunity 
		{
			get;
			private set;
		}

	    /// <summary>
	    /// The PVEs the player has already played
	    /// </summary>
	    public List<BattleMenuVO> PveBattles
	    {
            get;
            set;
	    }

        #endregion

        #region Intialization operations

        /// <summary>
        /// Creates empty state, with HouseId -1 for no house. The arrays start zeroed, so every cap
        /// is 0 and any resource change clamps to 0 until InitUser supplies real caps.
        /// </summary>
        public override void InitModel()
        {
            this.isInitialized = false;
            this.resources = new int[(int)Resource.NumberOfEnums];
            this.maxResources = new int[(int)Resource.NumberOfEnums];
            this.UserId = string.Empty;

            this.displayableOffers = new Dictionary<Offer, OfferVO>();
            this.DisplayName = string.Empty;
            this.Trophies = 0;
            this.HouseId = -1;
            this.Workers = 0;
            this.SaveGameMap = null;
            this.TutorialSteps = new List<TutorialStepVO>();

            this.DefenseReports = new List<BattleResult>();
            this.Quests = new List<QuestVO>();
            this.LastConnectionTime = 0;
            this.Immunity = 0;
            this.PveBattles = new List<BattleMenuVO>();
            this.tags = new Dictionary<string, string>();
        }

        /// <summary>
        /// HasImmunity and HasEnoughResources read these references, so this must run before either
        /// is called.
        /// </summary>
        public override void StartModel()
        {
            serverModel = Singleton<DG.Core.DataManager>.Instance.Get<ServerModel>();
            this.gameModel = Singleton<DG.Core.DataManager>.Instance.Get<GameModel>();
        }

        private void OnEnable()
        {
            GameManager.Instance.MessageReceived += new GameManager.ServiceMessageHandler(this.OnMessageReceived);
        }

        private void OnDisable()
        {
            // Unsubscribing with a new delegate works, because delegates compare equal when they
            // wrap the same method and target.
            GameManager.Instance.MessageReceived -= new GameManager.ServiceMessageHandler(this.OnMessageReceived);
        }

        private void OnMessageReceived(object sender, ServiceMessageEventArgs args)
        {
            // Messages are ignored unless MapModel reports isMapOwner, so neither quests nor
            // resources change otherwise.
            if (!Singleton<DG.Core.DataManager>.Instance.Get<MapModel>().isMapOwner)
            {
                return;
            }

            if (args.Message.Type == ServiceMessageType.QUEST_UPDATE)
            {
                QuestMessageContent content = StringSerializationAPI.Deserialize<QuestMessageContent>(args.Message.Data.ToString());

                // Only the first quest with a matching id is updated. An id with no match changes
                // nothing and syncs nothing.
                foreach(var quest in this.Quests)
                {
                    if(quest.id == content.id)
                    {
                        quest.Progression = content.Progression;
                        quest.Value = content.Value;

                        // Completion also clears AfterBattleWonTrigger and shows the completion
                        // popup before the quest is synced with the external service.
                        if (content.Completed)
                        {
                            quest.Completed = true;
                            this.AfterBattleWonTrigger = false;
                            PopupHelper.DisplayCompletedQuestPopup(quest);
                        }

                        this.SyncQuest(quest);
                        break;
                    }
                }
            }
            else if (args.Message.Type == ServiceMessageType.MAP_UPDATE_RESOURCES)
            {
                Debug.Log("Update resources");
                Debug.Log(args);
                Debug.Log(args);
                UpdateResourcesMessageContent content = StringSerializationAPI.Deserialize<UpdateResourcesMessageContent>(args.Message.Data.ToString());
                
                // The diamond gain is measured before SetResources overwrites the value. It can be
                // negative or zero and is logged either way; for example, 120 received against 100
                // held logs "20".
                int diff = content.Resources[(int)Resource.Diamond] - this.resources[(int)Resource.Diamond];
                // A null or empty Source falls back to the label "BE".
                if(content.Source != null && content.Source != string.Empty)
                    AnalyticsManager.i.LogGemsReceived(diff.ToString(),content.Source);
                else
                    AnalyticsManager.i.LogGemsReceived(diff.ToString (),"BE");
                    
                
                // The new values pass through SetResources, so they are clamped to the caps, and
                // each one that went up raises ResourceEarned.
                this.SetResources(content.Resources);
            }
        }

        /// <summary>
        /// Initializes the user with the save game
        /// </summary>
        /// <param name="savegame">The save game received</param>
	    public void InitUser(SaveGame savegame)
	    {
			// These assignments run while the initialized flag is still false, so setters such as
			// DisplayName raise nothing; a single AccountChanged is raised at the end.
			UserId = savegame.UserId;
			UniqId = savegame.UniqId;
			DisplayName = savegame.DisplayName;
			IsPayingUser = savegame.IsPayingUser;
			// The arrays are taken by reference, so from here on the model and the save game
			// object share them.
			resources = savegame.Resources;
			maxResources = savegame.MaxResources;
            // Raising the diamond cap to int.MaxValue means clamping never limits diamonds.
            // Because the array is shared, the save game's MaxResources sees this change too.
            maxResources[(int) Resource.Diamond] = int.MaxValue;
			Trophies = savegame.Trophies;
			HouseId = savegame.HouseId;
			Workers = savegame.Map.Workers;
			SaveGameMap = savegame.Map;
			HasTroopsRequests = savegame.HasTroopsRequests;
			LastConnectionTime = savegame.LastConnectionTime;
			Immunity = savegame.Immunity;
			Likes = savegame.Likes;
			CyclesCount = savegame.CyclesCount;
			PVEsCount = savegame.PVEsCount;
			QuestsCount = savegame.QuestsCount;
			this.IsChatEnabled = savegame.ChatEnabled;

            // Init unit researches
            UnitResearch = new Dictionary<int, UnitResearchVO>();

            // A missing research list leaves an empty dictionary; duplicate ids in the list would
            // make Dictionary.Add throw.
            if (savegame.UnitResearches != null)
            {
                foreach (var vo in savegame.UnitResearches)
                {
                    UnitResearch.Add(vo.Id, vo);
                }
            }

            // Steps are appended to the existing list, so InitUser relies on InitModel or
            // ResetModel having emptied it first.
            if (savegame.Tutorial != null)
                this.TutorialSteps.AddRange(savegame.Tutorial);
            else
                this.TutorialSteps = new List<TutorialStepVO>();

			// Offers must have distinct ids and the dictionary must start empty, or Add throws.
			for (int i = 0, count = savegame.Offers.Length; i < count; i++)
			{
                this.displayableOffers.Add((Offer) savegame.Offers[i].id, savegame.Offers[i]);
			}

            // The first loop gathers the null entries and the second removes them, because
            // removing inside a foreach over the same list would throw. Each Remove(null) drops
            // one null, so all of them are gone after the pass.
            this.DefenseReports.AddRange(savegame.DefenseReports);
            List<BattleResult> nullReportList = new List<BattleResult>();
            foreach (BattleResult report in this.DefenseReports)
            {
                if (report != null)
                    continue;

                nullReportList.Add(report);
            }

            foreach (BattleResult report in nullReportList)
                this.DefenseReports.Remove(report);

			// Quests and PVE records are appended, like tutorial steps and defense reports, to
			// lists that must already be empty.
			this.Quests.AddRange(savegame.Quests);
            this.PveBattles.AddRange(savegame.PVEs);

			// We are now initialized
			this.isInitialized = true;

            this.MustShowWelcomeBack = savegame.ShowWelcomeBackPanel;

            // A null tag map in the save is replaced with an empty one, which modifies the save
            // object itself.
            if (savegame.UserTags == null)
                savegame.UserTags = new Dictionary<string, string>();

            // A key already present in tags makes Add throw, so tags must be empty, as ResetModel
            // leaves them.
            foreach (KeyValuePair<string, string> kvp in savegame.UserTags)
                this.tags.Add(kvp.Key, kvp.Value);

			// This single notification is the first that listeners get for the loaded account,
			// since the flag is now true.
			OnAccountChanged();
	    }

        /// <summary>
        /// Overwrites any existing value and always sends the tag through AddUserTagCommand, even
        /// when the value is unchanged.
        /// </summary>
        public void AddTag(string key, string value)
        {
            if (this.tags.ContainsKey(key))
                this.tags[key] = value;
            else
                this.tags.Add(key, value);

            new AddUserTagCommand(key, value).Execute();
        }

        /// <summary>
        /// The typed overloads store the value's ToString text. A bool becomes "True" or "False",
        /// which bool.Parse in GetBooleanTag reads back. Numbers use the current culture's format,
        /// as does Parse in the getters.
        /// </summary>
        public void AddTag(string key, bool value)
        {
            this.AddTag(key, value.ToString());
        }

        public void AddTag(string key, double value)
        {
            this.AddTag(key, value.ToString());
        }

        public void AddTag(string key, float value)
        {
            this.AddTag(key, value.ToString());
        }

        public void AddTag(string key, int value)
        {
            this.AddTag(key, value.ToString());
        }

        public void AddTag(string key, long value)
        {
            this.AddTag(key, value.ToString());
        }

        public bool HasTag(string key)
        {
            return this.tags.ContainsKey(key);
        }

        /// <summary>
        /// An absent key gives null here and 0 or false from the typed getters, so a stored zero
        /// and a missing tag look the same there; HasTag tells them apart.
        /// </summary>
        public string GetStringTag(string key)
        {
            if (this.tags.ContainsKey(key))
                return this.tags[key];

            return null;
        }

        public bool GetBooleanTag(string key)
        {
            if (this.tags.ContainsKey(key))
                return bool.Parse(this.tags[key]);

            return false;
        }

        public int GetIntTag(string key)
        {
            // Parsing throws a FormatException when the stored text is not in that type's format,
            // for example GetIntTag on a tag stored from the double 2.5.
            if (this.tags.ContainsKey(key))
                return int.Parse(this.tags[key]);

            return 0;
        }

        public float GetFloatTag(string key)
        {
            if (this.tags.ContainsKey(key))
                return float.Parse(this.tags[key]);

            return 0;
        }

        public double GetDoubleTag(string key)
        {
            if (this.tags.ContainsKey(key))
                return double.Parse(this.tags[key]);

            return 0;
        }

        public long GetLongTag(string key)
        {
            if (this.tags.ContainsKey(key))
                return long.Parse(this.tags[key]);

            return 0;
        }

        #endregion

        #region User operations

        /// <summary>
        /// Whether the user must see the welcome back panel
        /// </summary>
        public bool MustShowWelcomeBack
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the max resource.
        /// </summary>
        /// <param name="resource">Maximum resource enum.</param>
        /// <param name="value">new max value.</param>
        public void SetMaxResource(Resource resource, int value)
        {
            // Setting a cap does not touch the current amount. A lower cap only takes effect at
            // the next update, where clamping brings the value down.
            this.maxResources[(int)resource] = value;
            this.OnAccountChanged();
        }

        /// <summary>
        /// Gets the max resource.
        /// </summary>
        /// <returns>The max resource.</returns>
        /// <param name="resource">Maximum resource enum.</param>

        public int GetMaxResource(Resource resource)
        {
            return this.maxResources[(int)resource];
        }

        /// <summary>
        /// Retrieves the specified resources
        /// </summary>
        /// <param name="resource">Resource.</param>
        public int GetResource(Resource resource)
        {
            return this.resources[(int)resource];
        }

        /// <summary>
        /// Updates the resource.
        /// </summary>
        /// <param name="resource">Resource.</param>
        /// <param name="value">Value.</param>
	    public void UpdateResource(Resource resource, int value)
	    {
            // Adds a signed delta and clamps the result to the range from 0 to the cap. Example:
            // holding 90 with cap 100, a delta of +25 gives 100 and raises ResourceEarned; holding
            // 10, a delta of -25 gives 0 and raises nothing.
            int index = (int)resource;
            int newVal = Mathf.Clamp(this.resources[index] + value, 0, maxResources[index]);

            // Only an actual rise raises ResourceEarned. A delta swallowed by the cap, such as +5
            // while already at 100, does not.
            if (newVal > this.resources[index])
            {
                this.OnResourceEarned(resource);
            }

            this.resources[index] = newVal;

            this.OnAccountChanged();
	    }

        /// <summary>
        /// Increase/Decrease user resources of the specified values
        /// </summary>
        /// <param name="amounts">The amount of each resource.</param>
        public void IncreaseResources(int[] amounts)
        {
            this.UpdateResources(amounts, 1);
        }

        public void DecreaseResources(int[] amounts)
        {
            this.UpdateResources(amounts, -1);
        }

        /// <summary>
        /// Shared body of IncreaseResources and DecreaseResources. Entry i applies to the resource
        /// whose integer value is i and is multiplied by sign. A shorter array leaves the later
        /// resources untouched, and a longer one runs past the resource arrays and throws.
        /// </summary>
        private void UpdateResources(int[] resourcesToAdd, int sign)
        {
            for (int i = 0, count = resourcesToAdd.Length; i < count; i++)
            {
                int newVal = Mathf.Clamp(this.resources[i] + sign * resourcesToAdd[i], 0, this.maxResources[i]);

                if (newVal > this.resources[i])
                {
                    this.OnResourceEarned((Resource) i);
                }

                this.resources[i] = newVal;
            }

            // Raises one AccountChanged for the whole batch, while ResourceEarned may fire once
            // per resource.
            this.OnAccountChanged();
        }

        /// <summary>
        /// Updates the immunity.
        /// </summary>
        /// <param name="immunity">The immunity in second.</param>
	    public void UpdateImunity(int immunity)
	    {
            // HasImmunity compares Immunity against ServerModel.UTCTime, so the value passed here
            // is read as a point on that clock.
            this.Immunity = immunity;
            this.OnImmunityUpdated();
	    }

        /// <summary>
        /// Sets the resources.
        /// </summary>
        /// <param name="resourcesToSet">The resources</param>
        public void SetResources(int[] resourcesToSet)
        {
            // Absolute counterpart of UpdateResources: each entry replaces the held amount after
            // clamping to its cap, and each rise raises ResourceEarned.
            for (int i = 0, count = resourcesToSet.Length; i < count; i++)
            {
                int newVal = Mathf.Clamp(resourcesToSet[i], 0, this.maxResources[i]);

                if (newVal > this.resources[i])
                {
                    this.OnResourceEarned((Resource)i);
                }

                this.resources[i] = newVal;
            }

            this.OnAccountChanged();
        }

	    /// <summary>
	    /// Returns 1 when every cost fits both its cap and the holdings, 0 when a cost fits its cap
	    /// but is not held yet, and -1 when a cost exceeds its cap. Resources are checked in index
	    /// order and the first failure decides. Example: cost {50, 500} with caps {1000, 300} and
	    /// holdings {20, 0} returns 0 at index 0, before the cap at index 1 is checked.
	    /// </summary>
	    public int HasEnoughResources(int[] cost)
	    {
	        for (int i = 0; i < cost.Length; i++)
	        {
                if (maxResources[i] < cost[i])
	            {
                    // For a cost over its cap, a storage building of that resource at a level
                    // above 0 yields the WF_ALERT_NEGATIVE_2 message naming it. Otherwise the
                    // first building definition whose ResourceId matches yields
                    // WF_ALERT_NEGATIVE_1 naming it. All three branches return -1, with or without
                    // a message.
                    IList<Block> blocks = Singleton<DG.Core.DataManager>.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.Storage];
                    foreach (Block block in blocks)
                    {
                        if ((int)block.Building.StatsComponent.resourceId == i && block.Building.StatsComponent.level > 0)
                        {
                            string msg = string.Format(Language.Get("WF_ALERT_NEGATIVE_2"), block.Building.BuildingData.LocalizedName());
                            this.gameModel.DisplayMessage(msg, SystemMessageType.Negative);

                            return -1;
                        }
                    }

                    IDictionary<int, IItemVO> items = this.gameModel.Get<BuildingVO>();
                    foreach (var item in items)
                    {
                        if (((BuildingVO)item.Value).ResourceId == i)
                        {
                            this.gameModel.DisplayMessage(string.Format(Language.Get("WF_ALERT_NEGATIVE_1"), ((BuildingVO)item.Value).LocalizedName()), SystemMessageType.Negative);
                            return -1;
                        }
                    }

    	          return -1;
	            }

                if (this.resources[i] < cost[i])
	            {
	                return 0;
	            }
	        }

	        return 1;
	    }

        /// <summary>
        /// Unlike HasEnoughResources, this checks every entry against its cap only, with no
        /// messages and no look at holdings. For example, cost {50, 500} with caps {1000, 300}
        /// returns true.
        /// </summary>
        public bool IsCostGreaterThanMaxResources(int[] cost)
        {
            bool res = false;
            for (int i = 0; i < cost.Length; i++)
            {
                if (cost[i] > maxResources[i])
                {
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Raises the resources earned event.
        /// </summary>
        /// <param name="resource">Resource.</param>
        private void OnResourceEarned(Resource resource)
        {
            // The resource, immunity and account raisers stay silent before InitUser completes and
            // after ResetModel; the tutorial raiser has no such gate.
            if (this.ResourceEarned != null && this.isInitialized)
            {
                this.ResourceEarned(this, new ResourceEventArgs(resource));
            }
        }


        /// <summary>
        /// Raises the immunity updated event.
        /// </summary>
        private void OnImmunityUpdated()
        {
            if (this.ImmunityUpdated != null && this.isInitialized)
            {
                this.ImmunityUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the account changed event.
        /// </summary>
        private void OnAccountChanged()
        {
            if (this.AccountChanged != null && this.isInitialized)
            {
                this.AccountChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the tutorial completed event.
        /// </summary>
        private void OnTutorialCompleted()
        {
            if (this.TutorialCompleted != null)
            {
                this.TutorialCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds new quests received from the Cloud Code service
        /// </summary>
        /// <param name="quests">The new quests</param>
        public void AddNewQuests(QuestVO[] quests)
        {
            // Every quest is added, but at most one popup is shown, for the first quest that is
            // completed and not yet claimed.
            bool popupDisplayed = false;

            for (int i = 0; i < quests.Length; i++)
            {
                this.Quests.Add(quests[i]);

                if(!quests[i].Claimed && quests[i].Completed && !popupDisplayed)
                {
                    PopupHelper.DisplayCompletedQuestPopup(quests[i]);
                    popupDisplayed = true;
                }
            }

            this.SyncQuests(quests);
            this.OnAccountChanged();
        }

        /// <summary>
        /// Syncs the quests on Play Games
        /// </summary>
        /// <param name="quests">The quests</param>
        public void SyncQuests(QuestVO[] quests)
        {
            for (int i = 0, count = quests.Length; i < count; i++)
            {
                this.SyncQuest(quests[i]);
            }
        }

        private void SyncQuest(QuestVO quest)
        {
            // A completed quest reports 100 whatever its progression. Otherwise the ratio of
            // progression to value is scaled to a percentage and capped at 100.
            float progress = quest.Completed ? 100 : Mathf.Min(100, (quest.Progression / quest.Value) * 100);

            // Only quests with an Android id are pushed, as achievements on Google Play Game
            // Services.
            if (!string.IsNullOrEmpty(quest.AndroidId))
            {
				var externalAuthentication = Singleton<ExternalAuthentication>.Instance;
                externalAuthentication.UnlockAchievement(ExternalPlatform.GooglePlayGameServices, progress, quest.AndroidId);
            }
        }

        /// <summary>
        /// Processes the Tutorial by executing all actions for the first step
        /// </summary>
        public void ProcessTutorial()
        {
            Debug.Log("ProcessTutorial");
            // Removing the handler before adding it keeps a single subscription even if the
            // tutorial is started more than once.
            ActionManager.i.ActionsCompleted -= OnActionsCompleted;
            ActionManager.i.ActionsCompleted += OnActionsCompleted;
            this.ProcessNextTutorialStep();
        }

        private void OnActionsCompleted(object sender, System.EventArgs e)
        {
            Debug.Log("UserModel - OnActionsCompleted");
            this.ProcessNextTutorialStep();
        }

        /// <summary>
        /// Each completed batch of actions triggers the next step, so ActionManager's
        /// ActionsCompleted event drives the chain step by step.
        /// </summary>
        private void ProcessNextTutorialStep()
        {
            // A front step with null or empty actions ends the tutorial at once, even if more
            // steps follow it.
            if (this.TutorialSteps.Count > 0 && this.TutorialSteps[0].Actions != null && this.TutorialSteps[0].Actions.Length > 0)
            {
                TutorialStepVO vo = this.TutorialSteps[0];
                
                AnalyticsManager.i.LogTutoStep(vo.id);
                
                Debug.Log("UserModel - ProcessNextTutorialStep " + vo.name);
                // The step is removed before its actions start, so the completion callback finds
                // the following step at the front.
                this.TutorialSteps.Remove(vo);
                ActionManager.i.ProcessActions(vo.Actions);
            }
            else
            {
                Debug.Log("UserModel - Tutorial Complete");
                ActionManager.i.ActionsCompleted -= OnActionsCompleted;
                // Requires a scene object named MapGestures that carries a MapGestures component.
                // GameObject.Find returns null when there is none, and GetComponent then throws.
                GameObject.Find("MapGestures").GetComponent<Input.MapGestures>().Unlock();
                this.OnTutorialCompleted();
                this.OnAccountChanged();
            }
        }
        #endregion

        #region House operations

        /// <summary>
        /// Sets the house identifier.
        /// </summary>
        /// <param name="houseId">The new house Id to the house</param>
        public void SetHouseId(int houseId)
        {
            this.HouseId = houseId;
            this.OnAccountChanged();
        }
        
        #endregion

        #region Offer operations

	    /// <summary>
	    /// Checks if the named trigger can display the specified offer
	    /// </summary>
	    /// <param name="trigger">Trigger.</param>
	    /// <param name="offer">Offer.</param>
	    public bool CanDisplayOffer(OfferTrigger trigger, out Offer offer)
        {
            // The offer is StarterPack whenever the result is false, so callers must check the
            // return value before using it.
            offer = Offer.StarterPack;

            // The first active offer that lists the trigger wins; with several matches, the choice
            // follows the dictionary's enumeration order.
            foreach (var displayableOffer in this.displayableOffers)
            {
                if(displayableOffer.Value.Active)
                {
                    for (int i = 0, count = displayableOffer.Value.Triggers.Length; i < count; i++)
                    {
                        if (displayableOffer.Value.Triggers[i] == (int) trigger)
                        {
                            offer = displayableOffer.Key;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

		/// <summary>
		/// Changes an offer state
		/// </summary>
		/// <param name="offer">Offer.</param>
		/// <param name="active">If set to <c>true</c> active.</param>
		public void ActiveOffer(Offer offer, bool active)
		{
			// Unknown offers are ignored.
			if (this.displayableOffers.ContainsKey (offer)) 
			{
				this.displayableOffers [offer].Active = active;
			}
		}

        #endregion

        #region Setters/Getters

        /// <summary>
        /// Checks if the user has still remaining time for immunity.
        /// </summary>
        /// <value><c>true</c> if the user has immunity; otherwise, <c>false</c>.</value>
        public bool HasImmunity
		{
			get
			{
				// True while the immunity value lies ahead of the server clock. Immunity 5000
				// against a UTCTime of 4990 gives true, and the result turns false once local time
				// carries the clock to 5000.
				return this.Immunity > serverModel.UTCTime;
			}
		}

        #endregion
        /// <summary>
        /// The flag goes false first, so the DisplayName assignment below raises no event.
        /// Immunity, research, likes and the counters keep their values until the next InitUser
        /// assigns them.
        /// </summary>
        public override void ResetModel()
        {
            this.isInitialized = false;
            this.resources = new int[(int)Resource.NumberOfEnums];
            this.maxResources = new int[(int)Resource.NumberOfEnums];
            this.UserId = string.Empty;
            this.DisplayName = string.Empty;
            this.Trophies = 0;
            this.HouseId = -1;
            this.Workers = 0;
            this.SaveGameMap = null;
            // The lists are cleared in place, so references held elsewhere see them empty.
            // Emptying steps, reports, quests, PVEs, offers and tags lets the next InitUser append
            // to them and Add into them without duplicates or key clashes.
            this.TutorialSteps.Clear();

            this.DefenseReports.Clear();
            this.Quests.Clear();
            this.LastConnectionTime = 0;
            this.PveBattles.Clear();
            this.displayableOffers.Clear();
            this.tags.Clear();
        }

        /// <summary>
        /// Is the after battle won trigger already true
        /// </summary>
        public bool AfterBattleWonTrigger
        {
            get;
            set;
        }

        /// <summary>
        /// Has the user bought an offer
        /// </summary>
        public bool HasBoughtAPack
        {
            get;
            set;
        }

	    /// <summary>
	    /// Whether the chat for this user is enabled or not
	    /// </summary>
	    public bool IsChatEnabled
	    {
            get;
            set;
	    }
	}
}
