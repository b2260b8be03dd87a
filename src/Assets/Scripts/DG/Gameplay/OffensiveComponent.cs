using DG.VO;
using DG.Model;
using DG.Utils;
using DG.Core;

using Zenrorel.Core;

using System;
using System.Collections.Generic;

using PridaTor.Utils;

using UnityEngine;

namespace DG.Gameplay
{
    /// <summary>
    /// Event args for hit event (when attack is successfully completed).
    /// </summary>
    public class HitEventArgs : EventArgs
    {
        public HitEventArgs(ItemBehaviour target, TwoDPoint targetNode, Vector3 targetPosition)
        {
            Target = target;
            TargetNode = targetNode;
            TargetPosition = targetPosition;
        }
        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>Target.</value>
        public ItemBehaviour Target { get; private set; }

        /// <summary>
        /// Gets the target node.
        /// </summary>
        /// <value>Target node.</value>
        public TwoDPoint TargetNode { get; private set; }

        /// <summary>
        /// Gets the target position.
        /// </summary>
        public Vector3 TargetPosition { get; private set; }
    }

    /// <summary>
    /// Component which allows an item to attack a target.
    /// </summary>
    [RequireComponent(typeof(StatsComponent))]
    public class OffensiveComponent : BaseItemComponent
    {
        #region Variables Declaration
        /// <summary>
        /// Projectiles anchor (north).
        /// </summary>
        public Transform projectileAnchorNorth;

        /// <summary>
        /// Projectiles anchor (west).
        /// </summary>
        public Transform projectileAnchorWest;

        /// <summary>
        /// Projectiles anchor (south).
        /// </summary>
        public Transform projectileAnchorSouth;

        /// <summary>
        /// Projectiles anchor (east).
        /// </summary>
        public Transform projectileAnchorEast;

        /// <summary>
        /// Map model.
        /// </summary>
        private MapModel mapModel;

        /// <summary>
        /// User model.
        /// </summary>
        private UserModel userModel;

        /// <summary>
        /// Unit model.
        /// </summary>
        private UnitModel unitModel;

        /// <summary>
        /// Battle model.
        /// </summary>
        private BattleModel battleModel;

        /// <summary>
        /// Stats component.
        /// </summary>
        private StatsComponent statsComponent;

        /// <summary>
        /// Defensive component.
        /// </summary>
        private DefensiveComponent defensiveComponent;

        /// <summary>
        /// List of active projectiles.
        /// </summary>
        private List<ProjectileBehaviour> projectiles;

        /// <summary>
        /// Current projectile index.
        /// </summary>
        private int currentProjectileIndex;

        /// <summary>
        /// Last attack time.
        /// </summary>
        private float lastAttackTime;

        /// <summary>
        /// Target of attack.
        /// </summary>
        private ItemBehaviour target;

        /// <summary>
        /// Current target behaviour.
        /// </summary>
        private ItemBehaviour currentTarget;

        /// <summary>
        /// Current target node.
        /// </summary>
        private TwoDPoint currentTargetNode;

        /// <summary>
        /// Current target position.
        /// </summary>
        private Vector3 currentTargetPosition;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is attacking.
        /// </summary>
        public bool IsAttacking { get; private set; }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        public ItemBehaviour Target
        {
            // Assigning the same target again does nothing. A non-null target without a
            // DefensiveComponent is ignored and the old target is kept, because the setter must
            // subscribe to that target's Destroyed event.
            get { return target; }
            set
            {
                if (target != value)
                {
                    if (value == null || value.DefensiveComponent != null)
                    {
                        // Only the repeating launch stops here. AttackTarget and
                        // ApplyDamageToTarget calls already scheduled still run against
                        // currentTarget.
                        CancelAttack(false);
                        // Destroyed is moved from the old target to the new one, so only the
                        // current target can trigger OnTargetDestroyed.
                        if (target != null)
                        { target.DefensiveComponent.Destroyed -= OnTargetDestroyed; }
                        target = value;
                        if (target != null)
                        { target.DefensiveComponent.Destroyed += OnTargetDestroyed; }
                    }
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when an attack is launched.
        /// </summary>
        public event EventHandler AttackLaunched;

        /// <summary>
        /// Occurs when attack movement is completed (bullet impacts on target).
        /// </summary>
        public event EventHandler AttackMovementEnded;

        /// <summary>
        /// Occurs when target is hit by an attack.
        /// </summary>
        public event EventHandler<HitEventArgs> TargetHit;

        /// <summary>
        /// Occurs when target is destroyed.
        /// </summary>
        public event EventHandler TargetDestroyed;
        #endregion

        #region Methods

		/// <summary>
		/// lastAttackTime starts at 0, so an Attack within the first rate seconds after level load
		/// still waits out the rest of that interval.
		/// </summary>
		protected override void InitComponent()
        {
			// Init Reference Variables
            mapModel = DataManager.Instance.Get<MapModel>();
            userModel = DataManager.Instance.Get<UserModel>();
            unitModel = DataManager.Instance.Get<UnitModel>();
            battleModel = DataManager.Instance.Get<BattleModel>();
            statsComponent = gameObject.GetComponent<StatsComponent>();
            defensiveComponent = gameObject.GetComponent<DefensiveComponent>();

            // Init Attack Variables
            IsAttacking = false;
            currentProjectileIndex = 0;
            lastAttackTime = 0.0f;
        }
		
		/// <summary>
		/// If defensiveComponent has not been fetched yet, no subscription is made and the item's
		/// own destruction goes unnoticed.
		/// </summary>
		private void OnEnable(){
			if(defensiveComponent != null)
            { defensiveComponent.Destroyed += DefensiveComponentDestroyed; }
		}

		/// <summary>
		/// Setting Target to null also unsubscribes from the target's Destroyed event. Damage
		/// already scheduled is not cancelled.
		/// </summary>
		private void OnDisable(){
			if(defensiveComponent != null)
            { defensiveComponent.Destroyed -= DefensiveComponentDestroyed; }
            CancelAttack(false);
			Target = null;
		}

		/// <summary>
		/// Raised when this item itself is destroyed. Launches stop, every pooled projectile is
		/// deactivated, and the target is released.
		/// </summary>
		private void DefensiveComponentDestroyed(object sender, EventArgs e)
        {
            CancelAttack(false);
			if(projectiles != null && projectiles.Count > 0){
				for(int i = projectiles.Count, j = 0; j<i; j++){
					projectiles[j].Deactivate();
				}
			}
            Target = null;
        }

        /// <summary>
        /// Starts attacking.
        /// </summary>
        public void Attack()
        {
            // Does nothing while an attack is running, when health is zero or less, or when no
            // target is set.
            if (!IsAttacking && statsComponent.health > 0 && Target != null)
            {
                // Start Attack
                RecordAttackAction();
                IsAttacking = true;
                // Every later step aims at this copy rather than Target, so a swing in progress
                // keeps its victim even if Target is reassigned.
                currentTarget = Target;
                float currTime = Time.timeSinceLevelLoad;
                float difTime =currTime - lastAttackTime;
                // The cooldown carries over between attack sessions. For example, with rate 2, a
                // last attack at 5.5 and Attack called at 6.0, difTime is 0.5 and the first launch
                // waits 1.5 s, then repeats every 2 s. Once the cooldown has passed, the delay is
                // a tiny positive value.
                float firstLaunchDelay = 1e-07f;
                if (difTime < statsComponent.rate) {
                    firstLaunchDelay = statsComponent.rate - difTime; }
                // The method is invoked by its string name, and CancelAttack cancels it by that
                // same name, so renaming LaunchAttack needs all of these strings changed.
                InvokeRepeating("LaunchAttack", firstLaunchDelay, statsComponent.rate);
            }
        }
        
        /// <summary>
        /// Records an attack action.
        /// </summary>
        private void RecordAttackAction()
        {
            if (ItemBehaviour.IsRecording)
            {
                // Stays 0 when the target is not found among BattleItems.
                int targetUnitId = 0;
                foreach (KeyValuePair<int, ItemBehaviour> item in DataManager.Instance.Get<BattleModel>().BattleItems)
                {
                    if (item.Value == Target)
                    {
                        targetUnitId = item.Key;
                        break;
                    }
                }
                ItemBehaviour.RecordAction("Attack", targetUnitId);
            }
        }
        
        /// <summary>
        /// Plays an attack action.
        /// </summary>
        /// <param name="targetUnitId">Target unit identifier.</param>
        public void PlayAttackAction(int targetUnitId)
        {
            // Playback counterpart of RecordAttackAction: the recorded id is mapped back to a
            // battle item, and the normal attack path runs from there.
            Target = DataManager.Instance.Get<BattleModel>().BattleItems[targetUnitId];
            Attack();
        }
        
        /// <summary>
        /// Launches attack.
        /// </summary>
        protected void LaunchAttack()
        {
            // The node and position are captured at launch time, so damage and area are centred
            // where the target stood when the swing began. lastAttackTime is only updated when a
            // launch actually happens.
            if (statsComponent.health > 0 && currentTarget != null)
            {
				if (AttackLaunched != null)
					AttackLaunched(this, EventArgs.Empty);
                currentTargetNode = currentTarget.MapPositionComponent.NodeCoords;
                currentTargetPosition = currentTarget.transform.position;
				Invoke("AttackTarget", statsComponent.attackDelay);
				lastAttackTime = Time.timeSinceLevelLoad;
            }
        }
		
        /// <summary>
        /// Attacks target.
        /// </summary>
        protected void AttackTarget()
        {
			if (statsComponent.health > 0 && currentTarget != null)
            {
            	// With no projectiles this stays 0, and damage is scheduled with no delay.
            	float timeWaitingForDamage = 0f;
	            // Attack Target
	            if (AttackMovementEnded != null)
	                AttackMovementEnded(this, new HitEventArgs(currentTarget, currentTargetNode, currentTargetPosition));
				if(projectiles != null && projectiles.Count>0)
				{
	                // Projectiles are reused in round-robin order from the pool built by
	                // InitProjectiles.
	                projectiles[currentProjectileIndex].Target = currentTarget;
					projectiles[currentProjectileIndex].gameObject.SetActive(true);
	                // Set Target Point Of Launch
	                Vector3 startingNodePosition = transform.position;
					Vector3 targetPosition = currentTarget.transform.position;
					switch(ItemBehaviour.MapPositionComponent.directions)
					{
						case Directions.Direction.North:
							if (projectileAnchorNorth != null) { startingNodePosition = projectileAnchorNorth.position; }
							break;
						case Directions.Direction.West:
							if (projectileAnchorWest != null) { startingNodePosition = projectileAnchorWest.position; }
							break;
						case Directions.Direction.South:
							if (projectileAnchorSouth != null) { startingNodePosition = projectileAnchorSouth.position; }
							break;
						case Directions.Direction.East:
							if (projectileAnchorEast != null) { startingNodePosition = projectileAnchorEast.position; }
							break;
					}

	                // Sumamos el offset del proyectil de ataque -> al target position
	                targetPosition += projectiles[currentProjectileIndex].StatsComponent.targetOffset;
					// Launch Projectile
					
					timeWaitingForDamage = projectiles[currentProjectileIndex].Activate(startingNodePosition, targetPosition);
					// Wraps around the pool. With 3 projectiles the order is 0, 1, 2, 0, and so
					// on.
					currentProjectileIndex++;
					if(currentProjectileIndex > (projectiles.Count-1))
					{ currentProjectileIndex = 0; }
				}
                // The delay is whatever the projectile's Activate returned, so damage lands when
                // the projectile is expected to arrive.
                Invoke("ApplyDamageToTarget", timeWaitingForDamage);
            }
        }

        /// <summary>
        /// Applies damage to target.
        /// </summary>
        private void ApplyDamageToTarget()
        {
            if (statsComponent.health > 0 && currentTarget != null)
            {
                // In Replay battles no damage is dealt here, but TargetHit is still raised.
                if (battleModel.Type != BattleModel.BattleType.Replay)
                {
                    // Area damage covers a square of side 2*AOE+1 nodes around the captured node.
                    // For example, AOE 1 gives 3x3, which is 9 nodes. The building on the target
                    // node's block is damaged once, and only if it has a different owner.
                    if (statsComponent.AOE > 0)
                    {
                        Block block = mapModel.Map.GetNode(currentTargetNode.X, currentTargetNode.Y).ParentNode as Block;
                        if (block.Building != null 
                            && block.Building.StatsComponent.ownerId != this.ItemBehaviour.StatsComponent.ownerId)
                        {
                            block.Building.DefensiveComponent.ReceiveDamage(this.ItemBehaviour);
                        }
                        IList<UnitBehaviour> units = unitModel.GetEnemyUnits(this.ItemBehaviour.StatsComponent.ownerId);
                        for (int row = -statsComponent.AOE; row <= statsComponent.AOE; row++)
                        {
                            for (int col = -statsComponent.AOE; col <= statsComponent.AOE; col++)
                            {
                                TwoDPoint nodePoint = new TwoDPoint(currentTargetNode.X + row, currentTargetNode.Y + col);
                                // Offsets that fall outside the map are skipped.
                                if (mapModel.Map.NodeExists(nodePoint.X, nodePoint.Y))
                                {
                                    for (int i = 0; i < units.Count; i++)
                                    {
                                        if (units[i] != this.ItemBehaviour 
                                            && units[i].MapPositionComponent.NodeCoords == nodePoint)
                                        {
                                            // Undefined hits both ground and air units. Ground and
                                            // Air attacks only hit units with the matching
                                            // movement type.
                                            if (statsComponent.attackType == AttackType.Undefined
                                                || (statsComponent.attackType == AttackType.Ground && units[i].StatsComponent.movementType == MovementType.Ground)
                                                || (statsComponent.attackType == AttackType.Air && units[i].StatsComponent.movementType == MovementType.Air))
                                            {
                                                units[i].DefensiveComponent.ReceiveDamage(this.ItemBehaviour);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Single-target damage applies to currentTarget whatever its movement
                        // type.
                        currentTarget.DefensiveComponent.ReceiveDamage(this.ItemBehaviour);
                    }
                }
                // Target Hit
                if (TargetHit != null)
                    TargetHit(this, new HitEventArgs(currentTarget, currentTargetNode, currentTargetPosition));
            }
        }
        
        /// <summary>
        /// Cancels attack.
        /// </summary>
        /// <param name="cancelDamageApplying">
        /// if set to <c>true</c> cancel attack with damage applying (the target is killed).
        /// </param>
        public void CancelAttack(bool cancelDamageApplying)
        {
            // Does nothing when no attack is running. With false, future launches stop but a swing
            // already in progress still hits. With true, pending AttackTarget and
            // ApplyDamageToTarget calls are dropped as well.
            if (IsAttacking)
            {
                // Stop Attack
                RecordCancelAttack(cancelDamageApplying);
                IsAttacking = false;
                if (IsInvoking("LaunchAttack"))
                { CancelInvoke("LaunchAttack"); }
                if (cancelDamageApplying)
                {
                    CancelInvoke("AttackTarget");
                    CancelInvoke("ApplyDamageToTarget");
                }
            }
        }

        /// <summary>
        /// Records the cancel attack.
        /// </summary>
        /// <param name="cancelDamageApplying">If set to <c>true</c> cancel damage applying.</param>
        private void RecordCancelAttack(bool cancelDamageApplying)
        {
            if (ItemBehaviour.IsRecording)
            {
                ItemBehaviour.RecordCancelAttackAction("CancelAttack", cancelDamageApplying);
            }
        }

		public void PlayCancelAttackAction(bool cancelDamageApplying)
        {
            CancelAttack(cancelDamageApplying);
        }

        /// <summary>
        /// Initializes component projectiles.
        /// </summary>
        /// <param name="count">Amount of projectile instances.</param>
        public void InitProjectiles(ProjectileVO projectileData, string ownerId, int count)
        {
			// Replaces any previous pool. The count instances start inactive, are parented to this
			// item, and are initialised at the north anchor, or at the origin when that anchor is
			// unset. A count of 0 leaves attacks with no projectiles.
			projectiles = new List<ProjectileBehaviour>(count);
            for (int i = 0; i < count; i++)
            {
				ProjectileBehaviour projectile = Instantiate(DataManager.Instance.Get<PrefabModel>().ProjectilePrefabs[projectileData.id]).GetComponent<ProjectileBehaviour>();
				projectile.gameObject.SetActive(false);
				projectile.transform.parent = transform;
				projectile.Init(projectileData, ownerId, (projectileAnchorNorth != null) ? projectileAnchorNorth.transform.position : Vector3.zero);
				projectiles.Add(projectile);
			}
        }
      
        /// <summary>
        /// Handles case when target is destroyed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void OnTargetDestroyed(object sender, EventArgs e)
        {
            // Pending damage is dropped so a dead target is never hit again. Target is cleared
            // before TargetDestroyed is raised, so handlers see no target and may assign a new
            // one.
            CancelAttack(true);
            if(projectiles != null)
			{
				currentProjectileIndex = 0;
				for(int i = 0; i < projectiles.Count; i++)
				{ projectiles[i].Deactivate(); }
			}
            Target = null;
            if (TargetDestroyed != null)
            { TargetDestroyed(this, EventArgs.Empty); }
        }
        #endregion
    }
}
