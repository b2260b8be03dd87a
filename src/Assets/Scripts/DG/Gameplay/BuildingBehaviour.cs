/*
 * Runs a building on the map, from setup through construction, damage, destruction and the upgrade
 * icon. Awake caches the map model, PlayMaker FSM, main sprite, sprite animator, destroy-effect
 * Animator and ConstructionComponent. Init then fills in data, node position, stats and
 * projectiles, and StartConstruction builds the upgrade icon and starts construction. When the
 * DefensiveComponent reports destruction, DestroyBuilding nudges the building forward, hides its
 * upper assets, sets State to Destroyed (which plays the animation and hides the other
 * IHideableComponent components) and plays a sound. UpdateLayerSorting derives every sprite's
 * sorting order from the world y position.
 */
using UnityEngine;
using System;
using DG.Gameplay.Items.BuildingComponent;
using DG.VO;
using Holoville.HOTween;
using PridaTor.AI.PathFinding;
using Zenrorel.Core;
using DG.Core;
using DG.Model;

namespace DG.Gameplay
{
    /// <summary>
    /// Unity adds a DefensiveComponent whenever this component is added to a GameObject, so a
    /// building can take damage and be destroyed.
    /// </summary>
    [RequireComponent(typeof(DefensiveComponent))]
    public class BuildingBehaviour : ItemBehaviour, IHideableComponent 
    {
        /// <summary>
        /// Init uses this only to pick an FSM event: Defense sends "BUILDING DEFENSE BEHAVIOUR",
        /// and Bot sends nothing.
        /// </summary>
        public enum BuildingBehaviourType
        {
            Defense,
            Bot
        }

        /// <summary>
        /// Only Default and Destroyed choose an animation name in UpdateAnimation; TobeCleared
        /// plays with an empty name.
        /// </summary>
        public enum BuildingState
        {
            Default,
            Destroyed,
            TobeCleared
        }
		
        // Game resources model
        private MapModel mapModel;
		// State
        private BuildingState state;
		// main sprite
        private tk2dSprite buildingMainSprite;
		// animation
        private tk2dSpriteAnimator buildingAnimation;
        // destroy animation
        private Animator destroyEffectAnimation;
        // contruction data
        private int constructionTime;
        /// <summary>
        /// Created only by StartConstruction, and only when the owner is the current user and the
        /// battle target is not that user; otherwise it stays null, which CheckLevelUp and
        /// CheckUpgradeAvailable test before use.
        /// </summary>
        private GameObject upgradeAsset;
        
        /// <summary>
        /// Raised from DetectionRangeStay, so it can fire again and again for the same item while
        /// it stays in range.
        /// </summary>
        public event EventHandler<ItemEventArgs> EnnemyDetected;
        
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public BuildingVO BuildingData { get; set; }
        /// <summary>
        /// Gets or sets the FSM.
        /// </summary>
        /// <value>The FSM.</value>
        public PlayMakerFSM FSM { get; private set; }
        
		/// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public BuildingState State
        {
            get { return state; }
            set 
			{
                // Once the state is Destroyed or TobeCleared, every assignment re-runs
                // UpdateAnimation, even with the same value, so setting Destroyed twice fires the
                // destroy trigger and the hiding pass again. From Default, only a real change
                // does.
                if (state == BuildingState.Destroyed || state == BuildingState.TobeCleared)
                {
                    state = value;
                    UpdateAnimation();
                }
                else if (state != value)
                {
                    state = value;
                    UpdateAnimation();
                }
			}
        }

        /// <summary>
        /// Gets the sprite layer index.
        /// </summary>
        /// <returns>The sprite layer index.</returns>

        public override int SortingOrder
        {
            // Reads MainSprite0, which UpdateLayerSorting sets to exactly the building depth with
            // no offset.
            get { return buildingMainSprite.SortingOrder; }
        }
        
        /// <summary>
        /// Shared by all buildings and passed to InitProjectiles as the projectile count limit.
        /// </summary>
        private static int maxProjectilesCount = 3;

        public int Capacity()
        {
            // Indexes Levels by the current level, so the level must lie within 0..Levels.Length-1
            // or the array access throws.
            return this.BuildingData.Levels[this.StatsComponent.level].Capacity; 
        }

		public ConstructionComponent ConstructionComponent { get; private set; }
        
        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            mapModel = DataManager.Instance.Get<MapModel>();
            FSM = GetComponent<PlayMakerFSM>();
            // The prefab must have an "Assets/MainSprite0" child; if it does not, Find returns
            // null and GetComponent throws here.
            buildingMainSprite = transform.Find("Assets/MainSprite0").GetComponent<tk2dSprite>();
            buildingAnimation = GetComponentInChildren<tk2dSpriteAnimator>();
            // May be null; UpdateAnimation checks it with Unity's implicit bool before setting the
            // trigger.
            destroyEffectAnimation = gameObject.GetComponentInChildren<Animator>();
            constructionTime = 0;
            ConstructionComponent = gameObject.GetComponent<ConstructionComponent>();  
        }

        
        protected override void OnEnable()
        {
            base.OnEnable();
            // Handlers are added in OnEnable and removed in OnDisable, so a disabled building
            // neither reacts to level-ups nor forwards detections.
            StatsComponent.LevelUpped += StatsComponentLevelUpped;
            
            // DetectionComponent is optional; buildings without one never raise EnnemyDetected.
            if (DetectionComponent != null)
            {
                DetectionComponent.DetectionRangeStay += DetectionComponentDetectionRangeStay;    
            }
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            StatsComponent.LevelUpped -= StatsComponentLevelUpped;
            
            if (DetectionComponent != null)
            {
                DetectionComponent.DetectionRangeStay -= DetectionComponentDetectionRangeStay; 
            }
        }

        private void StatsComponentLevelUpped(object sender, EventArgs e)
        {
            // Re-reads the stats from BuildingData at the level StatsComponent now holds, so the
            // stats follow the new level.
            StatsComponent.InitStats(BuildingData, StatsComponent.level, StatsComponent.ownerId);
        }

        protected override void DefensiveComponentDestroyed (object sender, EventArgs e)
        {
            // The base handler runs first, then the building-specific hiding, state change and
            // sound.
            base.DefensiveComponentDestroyed (sender, e);
            DestroyBuilding ();
        }

        /// <summary>
        /// Destroies this instance.
        /// </summary>
        private void DestroyBuilding()
        {
            // on met le batiment devant les ennemis pour montrer sa destruction
            Vector3 tmpPos = transform.position;
            tmpPos.z += 0.01f;
            transform.position = tmpPos;
            // Hide runs before the state change, so the upper assets are already hidden when the
            // Destroyed animation starts.
            Hide();
            State = BuildingState.Destroyed;
            // Resource buildings get the generic destruction sound; every other category,
            // Stronghold included, gets the stronghold sound.
            if (BuildingData.Category == BuildingCategory.Resource)
            {
                SoundManager.i.PlaySound(SoundManager.i.sfx_building_destruction_generic);      
            }
            else
            {
                SoundManager.i.PlaySound(SoundManager.i.sfx_building_destruction_stronghold);       
            }
        }
        
        private void DetectionComponentDetectionRangeStay(object sender, ItemEventArgs e)
        {
            
            if (EnnemyDetected != null)
            {
                // With no OffensiveComponent every detected item is forwarded; otherwise the item
                // the building is already targeting is left out.
                if (OffensiveComponent == null || e.Item != OffensiveComponent.Target)
                {
                    EnnemyDetected(this, e);   
                }
            }
            
        }

        #region public methods

        /// <summary>
        /// Inits the specified building data.
        /// </summary>
        /// <param name="buildingData">Building data.</param>
        public void Init(BuildingBehaviourType behaviourType, BuildingVO buildingData, int level, int constructionTime, string ownerId, INode node)
        {
            BuildingData = buildingData;
            // Only the node's coordinates are kept; the node itself is not stored.
            MapPositionComponent.NodeCoords = node.Coords;
            this.constructionTime = constructionTime;
            // Stats are initialised before projectiles, so the owner id and level are set when
            // OffensiveComponent is configured.
            StatsComponent.InitStats(BuildingData, level, ownerId);
            // A ProjectileId of -1 skips projectile setup. Any other id is looked up in GameModel,
            // and OffensiveComponent must then exist to receive it with a limit of 3.
            if (BuildingData.ProjectileId != -1)
            {
                ProjectileVO projectileData = DataManager.Instance.Get<GameModel>().Get<ProjectileVO>(BuildingData.ProjectileId);
                OffensiveComponent.InitProjectiles(projectileData, ownerId, maxProjectilesCount);   
            }
            // Without an FSM the behaviour type is ignored; with one, Bot sends no event and
            // leaves the FSM as it is.
            if (FSM != null)
            {
                switch (behaviourType)
                {
                case BuildingBehaviourType.Defense:
                    FSM.SendEvent("BUILDING DEFENSE BEHAVIOUR");
                    break;
                case BuildingBehaviourType.Bot:
                    break;
               
                }
            }
        }

        /// <summary>
        /// Updates the animation.
        /// </summary>
        private void UpdateAnimation()
        {
            // With no sprite animator, nothing here runs, including the Destroyed branch's effect
            // trigger and the hiding of the other components.
            if (buildingAnimation != null)
            {
                // Stays empty for TobeCleared, and the empty name is what reaches Play.
                string animationName = string.Empty;
                switch (State)
                {
                    case BuildingState.Default:
                        animationName = "Default";
                        break;
                    
                    case BuildingState.Destroyed:
                        animationName = "Destroyed";
                        if (destroyEffectAnimation) destroyEffectAnimation.SetTrigger(Animator.StringToHash("OnDestroy"));
                        
                        // GetComponents also returns this component, which the loop skips;
                        // DestroyBuilding has already called this class's Hide before setting the
                        // state.
                        Component[] hideableComponents = GetComponents(typeof(IHideableComponent));
                        for (int i = 0, n = hideableComponents.Length; i < n; i++)
                        {
                            if (hideableComponents[i] != this)
                            {
                                ((hideableComponents[i] as IHideableComponent)).Hide();
                            }
                        }
                        
                        break;
                }

                buildingAnimation.Play(animationName);
            }
        }

        public void UpdateLayerSorting()
        {
            float worldHeight = 10000F; // Should be greatly higher than the most high building (it's better to put the highest building depth by higher)
            int buildingDepth;
            Transform assets;
            int assetsChildCount;
            int hidableAssets;
            // Lower buildings get higher orders and draw in front. For example, y = 250.5 gives
            // (int)(9749.5) = 9749. A building above y = 10000 gets a negative depth.
            buildingDepth = (int)(worldHeight - gameObject.transform.position.y);
            assets = gameObject.transform.Find("Assets");
            assetsChildCount = assets.childCount;
            //We don't want to add a depth to the black background
            hidableAssets = 0;
            //Stronghold image refresh strangely so we need to offset the depth with the depth of the Stronghold
            if (BuildingData.Category == BuildingCategory.Stronghold)
            {
                // Every MainSprite past index 0 gets 9 more. With depth 9749, MainSprite2 becomes
                // 9749 + 2 + 9 = 9760, while MainSprite0 stays at 9749.
                hidableAssets = 9;
            }
            // The loop runs by child count but looks children up by the name "MainSprite"+index.
            // Children with other names are skipped, and a MainSprite numbered at or above the
            // count is never reached.
            for (int childIndex = 0; childIndex < assetsChildCount; childIndex++)
            {
                Transform assetSpriteTransform = assets.Find("MainSprite" + childIndex);
                if (assetSpriteTransform != null) 
                    assetSpriteTransform.gameObject.GetComponent<tk2dSprite>().SortingOrder = buildingDepth + childIndex;
                if (childIndex > 0 && assetSpriteTransform != null)
                    assetSpriteTransform.gameObject.GetComponent<tk2dSprite>().SortingOrder = assetSpriteTransform.gameObject.GetComponent<tk2dSprite>().SortingOrder + hidableAssets;
            }
            Transform overlayTransform = gameObject.transform.Find("ConstructionOverlay");
            if (overlayTransform != null)
            {
                foreach (Transform child in overlayTransform)
                {
                    // Construction overlay and collect button sit 12 above the depth, above the
                    // icon (+9), upgrades (+8) and house items (+5); every child found must have a
                    // tk2dSprite.
                    child.gameObject.GetComponent<tk2dSprite>().SortingOrder = buildingDepth + 12;
                }
            }
            overlayTransform = gameObject.transform.Find("CollectButton");
            if (overlayTransform != null)
            {
                overlayTransform.gameObject.GetComponent<tk2dSprite>().SortingOrder = buildingDepth + 12;
            }
            overlayTransform = gameObject.transform.Find("Upgrades");
            if (overlayTransform != null)
            {
                foreach (Transform child in overlayTransform)
                {
                    foreach (Transform child2 in child)
                    {
                        // Upgrade sprites are two levels deep: each child of "Upgrades" is a group
                        // whose own children are the sprites.
                        child2.GetComponent<tk2dSprite>().SortingOrder = buildingDepth + 8;  
                    }
                }
            }
            overlayTransform = gameObject.transform.Find("IconUpgrade");
            if (overlayTransform != null)
            {
                overlayTransform.gameObject.GetComponent<tk2dSprite>().SortingOrder = buildingDepth + 9;
            }
            overlayTransform = gameObject.transform.Find("HouseItems");
            if (overlayTransform != null)
            {
                foreach (Transform child in overlayTransform)
                {
                    child.gameObject.GetComponent<tk2dSprite>().SortingOrder = buildingDepth + 5;
                }
            }
            overlayTransform = gameObject.transform.Find("Ground");
            if (overlayTransform != null)
            {
                foreach (Transform child in overlayTransform)
                {
                    // Ground uses a fixed 4765 instead of the depth, so it sorts below the main
                    // sprites of any building with y under 5235.
                    child.gameObject.GetComponent<tk2dSprite>().SortingOrder = 4765;
                }
            }
        }

        /// <summary>
        /// Hide upper building gameobject
        /// </summary>
        public void Hide()
        {
            // Unity's overloaded equality makes a destroyed GameObject compare equal to null, so
            // this guards against hiding after destruction.
            if (gameObject != null)
            {
                Transform buildingUpperTransform = gameObject.transform.Find("Assets");
                // Needs an "Assets" child; the lookup is not null-checked.
                int numberOfAssets = buildingUpperTransform.childCount;
                for (int childIndex = 0; childIndex < numberOfAssets; childIndex++)
                {
                    if (buildingUpperTransform.GetChild(childIndex).name != "MainSprite0") // Do not hide the first sprite (trick for the black zone at stronghold lvl 10)
                        buildingUpperTransform.GetChild(childIndex).gameObject.SetActive(false);
                }
                
                
                // Whole overlay groups are deactivated. CollectButton and IconUpgrade, which
                // UpdateLayerSorting also sorts, are left active.
                Transform overlayTransform = gameObject.transform.Find("ConstructionOverlay");
                if (overlayTransform != null)
                {
                    overlayTransform.gameObject.SetActive(false);
                }
                overlayTransform = gameObject.transform.Find("Upgrades");
                if (overlayTransform != null)
                {
                    overlayTransform.gameObject.SetActive(false);
                }
                overlayTransform = gameObject.transform.Find("HouseItems");
                if (overlayTransform != null)
                {
                    overlayTransform.gameObject.SetActive(false);
                }
                overlayTransform = gameObject.transform.Find("Egg");
                if (overlayTransform != null)
                {
                    overlayTransform.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Starts the construction of the building.
        /// </summary>
        public void StartConstruction()
        {
            // The upgrade icon is built only for the current user's own building, and not when the
            // battle targets that same user.
            if (StatsComponent.ownerId == DataManager.Instance.Get<UserModel>().UserId && DataManager.Instance.Get<BattleModel>().TargetUserId != DataManager.Instance.Get<UserModel>().UserId)
            {
                upgradeAsset = (GameObject)Instantiate(Resources.Load("Prefabs/IconUpgrade"));
                upgradeAsset.transform.parent = transform;
                // Named "IconUpgrade" so that UpdateLayerSorting finds it and keeps it at depth +
                // 9.
                upgradeAsset.transform.name = "IconUpgrade";
                // Same depth formula as UpdateLayerSorting, so the icon's order matches what a
                // later sorting pass would give.
                int buildingDepth = (int)(10000F - gameObject.transform.position.y);
                upgradeAsset.GetComponent<tk2dSprite>().SortingOrder = buildingDepth + 9;
                // Resource buildings place the icon at local y -170; Stronghold and all other
                // categories use -70.
                if (BuildingData.Category == BuildingCategory.Resource)
                {    
                    upgradeAsset.transform.localPosition = new Vector3(0, -170, -0.001f);
                }
                else if (BuildingData.Category == BuildingCategory.Stronghold)
                {
                    upgradeAsset.transform.localPosition = new Vector3(0, -70, -0.001f);
                }
                else
                {
                    upgradeAsset.transform.localPosition = new Vector3(0, -70, -0.001f);
                }
                upgradeAsset.transform.localScale = new Vector3(1, 1, 1);
                // Takes the first registered stronghold, so the map model must already list one in
                // BuildingsByCategory.
                BuildingBehaviour stronghold = mapModel.BuildingsByCategory[BuildingCategory.Stronghold][0].Building;
                // A stronghold level-up or an account change re-runs the upgrade check through
                // CheckLevelUp.
                stronghold.StatsComponent.LevelUpped += CheckLevelUp;
                DataManager.Instance.Get<UserModel>().AccountChanged += CheckLevelUp;
                // The icon starts hidden; only CheckUpgradeAvailable turns it on.
                upgradeAsset.SetActive(false);
            }
            if (ConstructionComponent != null)
            {
                // ConstructionComponent decides from constructionTime whether the building is in
                // progress.
                ConstructionComponent.StartConstruction(constructionTime);
                // Only while construction is InProgress are detection and attack switched off, so
                // an unfinished building neither detects nor fires; nothing in this class switches
                // them back on.
                if (ConstructionComponent.state == ConstructionComponent.ConstructionState.InProgress)
                {
                    if (DetectionComponent != null)
                    {
                        DetectionComponent.enabled = false;
                    }
                    if (OffensiveComponent != null)
                    {
                        OffensiveComponent.enabled = false;
                    }
                }
            }
        }

        private void CheckLevelUp(object sender, EventArgs e)
        {
            // Buildings that never got an upgrade icon skip the check.
            if (upgradeAsset != null)
            {
                CheckUpgradeAvailable();
            }
        }

        public void CheckUpgradeAvailable()
        {
            // Pending tutorial steps leave the icon exactly as it was, neither shown nor hidden.
            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
                return;
            if (upgradeAsset == null)
                return;
            // The building must be Ready and below its last level. With 5 levels, level 3 passes
            // (3 < 4), while level 4 is already at the top, so the icon is hidden.
            if (ConstructionComponent.state == ConstructionComponent.ConstructionState.Ready && StatsComponent.level < BuildingData.Levels.Length -1)
            {
                // The entry at the current level index holds the upgrade requirements, and cost is
                // read from the same entry. A building at level 0 always falls through to the hide
                // branch.
                BuildingLevel nextLevel = BuildingData.Levels[StatsComponent.level];
                //Check the stronghold level requirement
                if (StatsComponent.level > 0 && DataManager.Instance.Get<UserModel>().StrongholdLevel >= nextLevel.requiredStrongholdLevel) 
                {
                    //Check the resources requirement
                    for (int resourceTypeIndex = 1; resourceTypeIndex < 4; resourceTypeIndex++) 
                    {
                        // Resources 1 to 3 are checked against the maximum the user can hold, not
                        // the current stock. For example, costs 100 and 50 against maxima 200 and
                        // 40: index 1 shows the icon, then index 2 hides it and stops the loop.
                        int currentResourceQuantity = DataManager.Instance.Get<UserModel>().GetMaxResource((Resource) resourceTypeIndex);
                        int resourceQuantityRequirement = BuildingData.Levels[StatsComponent.level].Cost[resourceTypeIndex];
                        if (upgradeAsset != null)
                        {
                            // The icon is shown before each comparison and hidden at the first
                            // shortfall, so it stays visible only if all three resources meet
                            // their cost.
                            upgradeAsset.SetActive(true);   
                        }
                        if (currentResourceQuantity < resourceQuantityRequirement) 
                        {
                            upgradeAsset.SetActive(false);
                            break;
                        }
                    }
                }
                else
                {
                    upgradeAsset.SetActive(false);
                }
            }
            else
            {
                upgradeAsset.SetActive(false);
            }
        }

        #endregion

    }
}
