/*
 * Base behaviour for map units: it wires the movement, detection, offensive and stats components
 * to its own events, and to a State property that drives the sprite clip and tint. Awake caches
 * the models and child objects and makes pulsing copies of the two icons. Init must then be called
 * to set scale, position, stats, projectiles, the active movement component and the FSM branch.
 * OnEnable and OnDisable add and remove the same handlers, so re-enabling never subscribes twice.
 * Setting State to Destroyed hides the unit's components and schedules ClearUnit one second later,
 * which deactivates the GameObject.
 */
using UnityEngine;
using DG.Gameplay.Items;
using DG.VO;
using System;
using Holoville.HOTween;
using DG.Utils;
using PridaTor.FSM;
using DG.Model;
using DG.Core;

namespace DG.Gameplay
{
	/// <summary>
	/// Unity adds any of these components that are missing when the script is attached, so the
	/// GetComponent lookup for GridMovementComponent in Awake finds one; LinearMovementComponent is
	/// not required and may be null, which every use checks.
	/// </summary>
	[RequireComponent(typeof(DetectionComponent))]
	[RequireComponent(typeof(DefensiveComponent))]
	[RequireComponent(typeof(FSMSystem))]
	[RequireComponent(typeof(GridMovementComponent))]
	public abstract class UnitBehaviour : ItemBehaviour 
	{
		/// <summary>
		/// UpdateAnimation gives a clip base name only to Idle, Walking, WalkingResource,
		/// Attacking, Building and Destroyed; Collecting, Constructing and TobeCleared keep an
		/// empty base name.
		/// </summary>
		public enum UnitState
		{
			Idle,
			Walking,
			WalkingResource,
			Attacking,
			Collecting,
			Constructing,
			Destroyed,
			TobeCleared,
			Building,
		}

		/// <summary>
		/// Attack and Defense each send their own FSM event in InitStates; Bot sends none. Only
		/// Defense units show the detection and interrogation icons.
		/// </summary>
		public enum UnitBehaviourType
		{
			Attack,
			Defense,
			Bot,
		}

		public Transform detectionIconAnchor;
		public tk2dSprite detectionRangeIcon;
		public Transform interogativeIconAnchor;
		public tk2dSprite interogativeIcon;
		/// <summary>
		/// Per-unit copies made in Awake; they stay null when the matching prefab field is
		/// unassigned, and every handler checks for that.
		/// </summary>
		private tk2dSprite detectionRangeIconInstance;
		private tk2dSprite interogativeIconInstance;

		protected MapModel mapModel;
		protected UserModel userModel;
		protected UnitModel unitModel;

		/// <summary>
		/// Seconds an icon stays visible after being shown; halved with a float divisor (1/2f = 0.5
		/// s) to give each leg of the pulse tween.
		/// </summary>
		private static int detectionIconTime = 1; 
		private static int interogativeIconTime = 1; 
		/// <summary>
		/// Passed to OffensiveComponent.InitProjectiles in Init for units that have a projectile.
		/// </summary>
		private static int maxProjectilesCount = 3;

		#region Events
		public event EventHandler MoveStarted;
		public event EventHandler MoveStopped;
		public event EventHandler MoveStepCompleted;
		public event EventHandler MoveCompleted;
		public event EventHandler TargetReached;
		/// <summary>
		/// The Ennemy events are raised only for items that pass the attack-type filter or the
		/// current-target check in the detection handlers below.
		/// </summary>
		public event EventHandler<ItemEventArgs> EnnemyInDetectionRange;
		public event EventHandler<ItemEventArgs> EnnemyInAttackRange;
		public event EventHandler<ItemEventArgs> EnnemyOutOfDetectionRange;
		public event EventHandler<ItemEventArgs> EnnemyOutOfAttackRange;
		#endregion

		#region Variables
		/// <summary>
		/// Turning the unit on or off also turns grid movement on or off, before the base flag
		/// changes.
		/// </summary>
		public override bool IsActive
		{
			get
			{
				return base.IsActive;
			}
			set
			{
				if(GridMovementComponent !=null)
					GridMovementComponent.enabled = value;
				
				base.IsActive = value;
			}
		}

		#endregion

		#region Components
		public GridMovementComponent GridMovementComponent {get;private set;}
		public LinearMovementComponent LinearMovementComponent {get;private set;}
		public PlayMakerFSM FSM { get; private set; }

		#endregion

		#region Properties

		public UnitBehaviourType BehaviourType { get; private set; }
		public UnitVO UnitData { get; set; }
		private UnitState state;
		/// <summary>
		/// Once the unit is Destroyed or TobeCleared, the only value accepted is TobeCleared, and
		/// it is stored without touching the animation; for example, Destroyed to Idle is ignored.
		/// Any other set runs UpdateAnimation even when the value is unchanged. A set to Destroyed
		/// also runs the teardown block.
		/// </summary>
		public UnitState State
		{
			get{ return state; }
			set
			{
				if(state == UnitState.Destroyed || state == UnitState.TobeCleared)
				{
					if(value == UnitState.TobeCleared)
					{
						state = value;
					}
					return;
				}
				if(state != value)
				{
					state = value;
				}
				UpdateAnimation();

				if(State == UnitState.Destroyed)
				{
					DeactivateComponents ();

					unitShadow.gameObject.SetActive(false);
					// The method is invoked by name, so renaming ClearUnit would leave this call
					// with nothing to run.
					Invoke("ClearUnit",1f);
				}
			}
		}

		private tk2dSprite unitSprite;
		private tk2dSpriteAnimator unitAnimation;
		private Transform unitShadow;
		private tk2dTextMesh debugText;

		/// <summary>
		/// Read from the sprite cached in Awake, whose order Init sets from the movement type.
		/// </summary>
		public override int SortingOrder {
			get {
				return unitSprite.SortingOrder;
			}
		}
		#endregion 


		/// <summary>
		/// The order matters: the models and the sprite and animator are fetched before State =
		/// Idle, because that setter calls UpdateAnimation, which uses them. The prefab needs child
		/// objects named Shadow and DebugText; Find returns null for a missing child, and the
		/// GetComponent call on it then throws.
		/// </summary>
		protected override void Awake (){
			base.Awake();

			mapModel = DataManager.Instance.Get<MapModel>();
			userModel = DataManager.Instance.Get<UserModel>();
			unitModel = DataManager.Instance.Get<UnitModel>();
			battleModel = DataManager.Instance.Get<BattleModel>();

			GridMovementComponent = GetComponent<GridMovementComponent>();
			LinearMovementComponent = GetComponent<LinearMovementComponent>();

			FSM = GetComponent<PlayMakerFSM>();

			this.name = "Unit " + gameObject.GetInstanceID();

			unitSprite = GetComponent<tk2dSprite>();
			unitAnimation  = GetComponent<tk2dSpriteAnimator>();
			unitShadow = transform.Find("Shadow");
			debugText = transform.Find("DebugText").GetComponent<tk2dTextMesh>();
			debugText.gameObject.SetActive(false);

			State = UnitState.Idle;

			// Plain assignment replaces any handler already attached to the animator's completion
			// callback.
			unitAnimation.AnimationCompleted = AnimationCompleteDelegate;


			if(detectionRangeIcon != null)
			{
				// The copy is parented to the unit so it follows it, and it is placed at the
				// anchor when one is set.
				detectionRangeIconInstance=Instantiate(detectionRangeIcon);
				detectionRangeIconInstance.name = "InterogativeIcon";
				detectionRangeIconInstance.transform.parent = transform;
				if(detectionIconAnchor !=null)
					detectionRangeIconInstance.transform.position = detectionIconAnchor.position;

				// Starts at 0.75 of the prefab scale; the tween then yoyos it to an absolute 1.25
				// forever, so a prefab scale of 1 pulses between 0.75 and 1.25.
				detectionRangeIconInstance.scale = detectionRangeIconInstance.scale *0.75f;

				// On low-end devices no tween is made, and the icon stays at the reduced scale.
				if(!Utils.Utils.IsDeviceLowEnd())
				{
					TweenParms tp = new TweenParms();
					tp.Prop("scale", new Vector3(1.25f,1.25f,1.25f));
					tp.Loops(-1, LoopType.Yoyo);
					tp.Ease(EaseType.EaseInCirc);
					HOTween.To(detectionRangeIconInstance,detectionIconTime/2f,tp);
				}

				// The tween is created while the icon is still active; hiding it afterwards keeps
				// it off until a detection or interrogation shows it.
				detectionRangeIconInstance.gameObject.SetActive(false);
			}

			if(interogativeIcon != null)
			{
				interogativeIconInstance =Instantiate(interogativeIcon);
				interogativeIconInstance.name = "InterogativeIcon";
				interogativeIconInstance.transform.parent = transform;
				if(interogativeIconAnchor !=null)
					interogativeIconInstance.transform.position = interogativeIconAnchor.position;
				
				interogativeIconInstance.scale = interogativeIconInstance.scale *0.75f;

				if(!Utils.Utils.IsDeviceLowEnd())
				{
					TweenParms tp = new TweenParms();
					tp.Prop("scale", new Vector3(1.25f,1.25f,1.25f));
					tp.Loops(-1, LoopType.Yoyo);
					tp.Ease(EaseType.EaseInCirc);
					HOTween.To(interogativeIconInstance,interogativeIconTime/2f,tp);
				}
				
				interogativeIconInstance.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// StatsComponent and DetectionComponent are used without a null check, unlike the movement
		/// and offensive components.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			StatsComponent.LevelUpped += StatsComponentLevelUpped;


			if(GridMovementComponent != null)
			{
				GridMovementComponent.MoveStarted += MovementComponentMoveStarted;
				GridMovementComponent.MoveStopped += MovementComponentMoveStopped;
				GridMovementComponent.MoveStepCompleted += MovementComponentMoveStepCompleted;
				GridMovementComponent.MoveCompleted += MovementComponentMoveCompleted;
			}
			if(LinearMovementComponent != null)
			{
				LinearMovementComponent.MoveStarted += MovementComponentMoveStarted;
				LinearMovementComponent.MoveStopped += MovementComponentMoveStopped;
				LinearMovementComponent.MoveStepCompleted += MovementComponentMoveStepCompleted;
				LinearMovementComponent.MoveCompleted += MovementComponentMoveCompleted;
			}

			DetectionComponent.DetectionRangeEnter += DetectionComponentDetectionRangeEnter;
			DetectionComponent.DetectionRangeStay += DetectionComponentDetectionRangeStay;
			DetectionComponent.DetectionRangeExit += DetectionComponentDetectionRangeExit;
			DetectionComponent.AttackRangeStay += DetectionComponentAttackRangeStay;
			DetectionComponent.AttackRangeExit += DetectionComponentAttackRangeExit;

			if(OffensiveComponent != null)
			{
				OffensiveComponent.AttackLaunched += OffensiveComponentAttackLaunched;
			}

		}
		protected override void OnDisable ()
		{
			base.OnDisable ();

			StatsComponent.LevelUpped -= StatsComponentLevelUpped;


			if(GridMovementComponent != null)
			{	
				GridMovementComponent.MoveStarted -= MovementComponentMoveStarted;
				GridMovementComponent.MoveStopped -= MovementComponentMoveStopped;
				GridMovementComponent.MoveStepCompleted -= MovementComponentMoveStepCompleted;
				GridMovementComponent.MoveCompleted -= MovementComponentMoveCompleted;
			}
			if(LinearMovementComponent != null)
			{	
				LinearMovementComponent.MoveStarted -= MovementComponentMoveStarted;
				LinearMovementComponent.MoveStopped -= MovementComponentMoveStopped;
				LinearMovementComponent.MoveStepCompleted -= MovementComponentMoveStepCompleted;
				LinearMovementComponent.MoveCompleted -= MovementComponentMoveCompleted;
			}

			DetectionComponent.DetectionRangeEnter -= DetectionComponentDetectionRangeEnter;
			DetectionComponent.DetectionRangeStay -= DetectionComponentDetectionRangeStay;
			DetectionComponent.DetectionRangeExit -= DetectionComponentDetectionRangeExit;
			DetectionComponent.AttackRangeStay -= DetectionComponentAttackRangeStay;
			DetectionComponent.AttackRangeExit -= DetectionComponentAttackRangeExit;
			if(OffensiveComponent != null)
			{
				OffensiveComponent.AttackLaunched -= OffensiveComponentAttackLaunched;
			}
		}

		/// <summary>
		/// Rebuilds the stats from UnitData using the level already stored on StatsComponent and
		/// the same owner.
		/// </summary>
		void StatsComponentLevelUpped(object sender,EventArgs e)
		{
			StatsComponent.InitStats (UnitData, StatsComponent.level, StatsComponent.ownerId);
		}

		/// <summary>
		/// Delegates the choice of walking state to the virtual UpdateToWalkingState, so subclasses
		/// can pick another state, and then raises MoveStarted.
		/// </summary>
		protected void MovementComponentMoveStarted (object sender, EventArgs e)
		{
			UpdateToWalkingState();
			
			if(MoveStarted!=null)
				MoveStarted(this,EventArgs.Empty);
		}
		protected virtual void UpdateToWalkingState()
		{
			State = UnitState.Walking;
		}

		void MovementComponentMoveStopped (object sender, EventArgs e)
		{
			State = UnitState.Idle;

			if(MoveStopped!=null)
				MoveStopped(this,EventArgs.Empty);
		}
		
		/// <summary>
		/// The state stays the same, but UpdateAnimation is rerun so that a change of facing after
		/// each step picks the new clip suffix and flip.
		/// </summary>
		void MovementComponentMoveStepCompleted (object sender, EventArgs e)
		{
			UpdateAnimation();

			if(MoveStepCompleted!=null)
				MoveStepCompleted(this,EventArgs.Empty);
		}

		void MovementComponentMoveCompleted (object sender, EventArgs e)
		{
			State = UnitState.Idle;
			
			if(MoveCompleted!=null)
				MoveCompleted(this,EventArgs.Empty);
		}

		/// <summary>
		/// Attack type None matches any item, Ground only ground movers and Air only air movers;
		/// for example, a Ground attacker seeing an Air item raises nothing. TargetReached ignores
		/// that filter and fires whenever the item is the current target, once per stay callback.
		/// </summary>
		void DetectionComponentAttackRangeStay (object sender, ItemEventArgs e)
		{
			if(EnnemyInAttackRange!=null)
			{
				if(StatsComponent.attackType == AttackType.None || 
				   (StatsComponent.attackType == AttackType.Ground && e.Item.StatsComponent.movementType == MovementType.Ground) ||
				   (StatsComponent.attackType == AttackType.Air && e.Item.StatsComponent.movementType == MovementType.Air) )
				{
					EnnemyInAttackRange(this,e);
				}
			}

			if(TargetReached != null && e.Item == OffensiveComponent.Target)
			{
				TargetReached(this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// Only the loss of the current target is reported; other items leaving attack range raise
		/// nothing.
		/// </summary>
		void DetectionComponentAttackRangeExit (object sender, ItemEventArgs e)
		{
			if(EnnemyOutOfAttackRange!=null && e.Item == OffensiveComponent.Target)
			{
				EnnemyOutOfAttackRange(this,e);
			}
		}

		/// <summary>
		/// Cancelling before Invoke restarts the one-second timer, so repeated enters keep the icon
		/// up until one second after the last.
		/// </summary>
		void DetectionComponentDetectionRangeEnter (object sender, ItemEventArgs e)
		{
			if(BehaviourType == UnitBehaviourType.Defense && detectionRangeIconInstance != null)
			{
				detectionRangeIconInstance.gameObject.SetActive(true);
				CancelInvoke("HideDetectionRangeIcon");
				Invoke("HideDetectionRangeIcon",detectionIconTime);
			}
		}
		void HideDetectionRangeIcon()
		{
			if(detectionRangeIconInstance != null)
			{
				detectionRangeIconInstance.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// The current target is excluded, so only other items that pass the attack-type filter are
		/// reported as candidates.
		/// </summary>
		void DetectionComponentDetectionRangeStay (object sender, ItemEventArgs e)
		{
			if(EnnemyInDetectionRange!=null && e.Item != OffensiveComponent.Target )
			{
				if(StatsComponent.attackType == AttackType.None || 
				   (StatsComponent.attackType == AttackType.Ground && e.Item.StatsComponent.movementType == MovementType.Ground) ||
				   (StatsComponent.attackType == AttackType.Air && e.Item.StatsComponent.movementType == MovementType.Air) )
				{
					EnnemyInDetectionRange(this,e);
				}
			}
		}
		
		void DetectionComponentDetectionRangeExit (object sender, ItemEventArgs e)
		{
			if(EnnemyOutOfDetectionRange!=null && e.Item == OffensiveComponent.Target)
			{
				EnnemyOutOfDetectionRange(this,e);
			}
		}

		/// <summary>
		/// Sounds are picked by UnitData.id: ids 8 to 12 share one pair, and unlisted ids fall back
		/// to the swordsman pair. Facing is set from the target's position before State changes, so
		/// the attack clip plays with the new direction; this needs OffensiveComponent.Target to be
		/// non-null.
		/// </summary>
		void OffensiveComponentAttackLaunched(object sender, EventArgs e)
		{
			AudioClip hitSound;
			AudioClip shoutSound;

			switch(UnitData.id)
			{
			case 1: //Sword
				hitSound = SoundManager.i.sfx_swordsman_hit;
				shoutSound = SoundManager.i.sfx_swordsman_shout;
				break;
			case 2: //Archer
				hitSound = SoundManager.i.sfx_archer_hit;
				shoutSound = SoundManager.i.sfx_archer_shout;
				break;
			case 3: //Beast
				hitSound = SoundManager.i.sfx_beast_hit;
				shoutSound = SoundManager.i.sfx_beast_shout;
				break;
			case 4: //Thief
				hitSound = SoundManager.i.sfx_thief_hit;
				shoutSound = SoundManager.i.sfx_thief_shout;
				break;
			case 5: //Wraith
				hitSound = SoundManager.i.sfx_wraith_hit;
				shoutSound = SoundManager.i.sfx_wraith_fire;
				break;
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
				hitSound = SoundManager.i.sfx_dragon_hit;
				shoutSound = SoundManager.i.sfx_dragon_shout;
				break;
			default://Sword
				hitSound = SoundManager.i.sfx_swordsman_hit;
				shoutSound = SoundManager.i.sfx_swordsman_shout;
				break;
			}

			SoundManager.i.PlaySounds(hitSound, shoutSound, true);

            MapPositionComponent.directions = Directions.GetDirectionsFromPosition(transform.position, OffensiveComponent.Target.transform.position);

            State = UnitState.Attacking;
		}

		/// <summary>
		/// The base handler runs first. Setting Destroyed then starts the teardown and the
		/// one-second clear; the death sound depends on whether the local user owns the unit, and
		/// the unit is then removed from the unit model.
		/// </summary>
		protected override void DefensiveComponentDestroyed (object sender, EventArgs e)
		{
			base.DefensiveComponentDestroyed (sender, e);

			State = UnitState.Destroyed;

			// SFX 
			if (StatsComponent.ownerId == userModel.UserId)
				SoundManager.i.PlaySound(SoundManager.i.sfx_troop_player_die);
			else
				SoundManager.i.PlaySound(SoundManager.i.sfx_troop_enemy_die);

			unitModel.RemoveUnit(this);
		}
		
		/// <summary>
		/// The scale multiplies the current localScale, so calling Init twice compounds it: a data
		/// scale of 1.5 on (1,1,1) gives (1.5,1.5,1.5). A data scale of 0 sets an absolute (2,2,2)
		/// instead.
		/// </summary>
		public void Init(UnitBehaviourType behaviourType, int unitId, int level, string ownerId, Block block, bool initPosition)
		{
			this.BehaviourType = behaviourType;
			UnitData = DataManager.Instance.Get<GameModel>().Get<UnitVO>(unitId);
			//Set Unit transform
			if(UnitData.scale != 0)
			{
				gameObject.transform.localScale = gameObject.transform.localScale * UnitData.scale;
			}
			else
			{
				gameObject.transform.localScale = new Vector3(2,2,2);
			}

			// The grid coordinates are always set; the world position is moved onto the block only
			// when initPosition is true.
			MapPositionComponent.NodeCoords = block.Coords;

			if(initPosition)
			{
				transform.position = mapModel.GetBlockPosition(block.Coords.X,block.Coords.Y, 1);
			}

			StatsComponent.InitStats(UnitData, level, ownerId);

			// A ProjectileId of -1 means the unit has no projectiles to set up.
			if(UnitData.ProjectileId != -1)
			{
				ProjectileVO pvo = DataManager.Instance.Get<GameModel>().Get<ProjectileVO>(UnitData.ProjectileId);
				OffensiveComponent.InitProjectiles(pvo, ownerId , maxProjectilesCount);
			}

			DetectionComponent.enabled = true;
			OffensiveComponent.enabled = true;

			// Ground units use grid movement, and their sorting order comes from y: y = 100 gives
			// (int)(9900) + 2 = 9902, so lower units draw on top. Air units use linear movement at
			// a fixed 12001, above ground units whose y is over -1999. Other movement types change
			// neither component.
			switch (this.StatsComponent.movementType)
			{
				case MovementType.Ground:
					if(GridMovementComponent != null)
					{
						GridMovementComponent.enabled = true;
					}
					if(LinearMovementComponent != null)
					{
						LinearMovementComponent.enabled = false;
					}
					transform.gameObject.GetComponent<tk2dSprite>().SortingOrder = (int)(10000 - this.transform.position.y) + 2;
				break;
					
				case MovementType.Air:
					if(LinearMovementComponent != null)
					{
						LinearMovementComponent.enabled = true;
					}
					if(GridMovementComponent != null)
					{
						GridMovementComponent.enabled = false;
					}
					
					transform.gameObject.GetComponent<tk2dSprite>().SortingOrder = 12001;
				break;
			}
			// The FSM branch is chosen last, after stats, projectiles and movement are ready.
			UpdateAnimation();
			
			InitStates();
		}

		void InitStates()
		{
			switch(BehaviourType)
			{
				case UnitBehaviourType.Attack:
					FSM.SendEvent("UNIT ATTACK BEHAVIOUR");
				break;
				case UnitBehaviourType.Defense:
					FSM.SendEvent("UNIT DEFENSE BEHAVIOUR");
				break;
			}
		}

		#region AssumeableComponentBehaviour Methods
		
		/// <summary>
		/// True only when the attacker is another object, this unit has a defensive component and
		/// health above 0, is not Destroyed, and the attacker's attack type matches this unit's
		/// movement type, with None matching any.
		/// </summary>
		public bool IsAttackable (ItemBehaviour by)
		{
			return (
		            		gameObject.GetInstanceID() != by.gameObject.GetInstanceID() &&
							DefensiveComponent != null &&	
		        			StatsComponent.health > 0 &&
							State != UnitState.Destroyed&&
			        		(
								   by.StatsComponent.attackType == AttackType.None ||
			                       (by.StatsComponent.attackType == AttackType.Ground && this.StatsComponent.movementType == MovementType.Ground)||
			                       (by.StatsComponent.attackType == AttackType.Air && this.StatsComponent.movementType == MovementType.Air)
			                )
						);
		}

		#endregion

		#region Unit animation methods

		/// <summary>
		/// Nothing plays unless the unit is Destroyed or has a facing. The clip name is the state
		/// name plus " E" or " W": North and South reuse those two sides with FlipX set, so Walking
		/// facing South plays "Walking W" flipped. Destroyed gets no suffix.
		/// </summary>
		private void UpdateAnimation()
	    {
			Color unitColor;
            if ( State == UnitState.Destroyed || this.MapPositionComponent.directions != Directions.Direction.None)
            {
                string clipName = string.Empty;
                switch (State)
                {
                    case UnitState.Idle: clipName = "Idle"; break;
                    case UnitState.Walking: clipName = "Walking"; break;
                    case UnitState.WalkingResource: clipName = "WalkingResource"; break;
                    case UnitState.Attacking: clipName = "Attacking"; break;
                    case UnitState.Building: clipName = "Building"; break;
					case UnitState.Destroyed: clipName = "Destroyed"; break;
                }

				if(State != UnitState.Destroyed)
				{
					switch (this.MapPositionComponent.directions)
					{
					case Directions.Direction.North:
						clipName += " E";
						unitSprite.FlipX = true;
						break;
					case Directions.Direction.West:
						clipName += " W";
						unitSprite.FlipX = false;
						break;
					case Directions.Direction.South:
						clipName += " W";
						unitSprite.FlipX = true;
						break;
					case Directions.Direction.East:
						clipName += " E";
						unitSprite.FlipX = false;
						break;
					}
				}
					
				unitColor = getColor();
				this.gameObject.GetComponent<tk2dSprite>().color = unitColor;
				
				// A non-looping clip, such as an attack, is stopped first so that the new clip
				// replaces it.
				if (unitAnimation.CurrentClip != null && unitAnimation.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Loop)
					unitAnimation.Stop();
				
				unitAnimation.Play(clipName);
			}
		}

		/// <summary>
		/// Workers (category 3) take their RGBA from UnitData.color on a 0–255 scale, so 255
		/// becomes 1.0. Other units not owned by the user are tinted by battle type: PVP and Visit
		/// use the target's house, Replay the attacker's house, house 0 a fixed colour, and other
		/// types another fixed colour. The user's own units use the user's house. Destroyed units
		/// get fixed colours on both sides.
		/// </summary>
		protected Color getColor()
		{
			Color unitColor = Color.white;
			//Make the worker to use the owner colors
			if(UnitData!= null && UnitData.Category == 3)//Worker
			{
				return new Color(UnitData.color[0]/255f, UnitData.color[1]/255f, UnitData.color[2]/255f, UnitData.color[3]/255f);
			}

			int houseId = 0;
			if ( StatsComponent.ownerId != userModel.UserId )
			{
				if(State == UnitState.Destroyed)
				{
					return new Color(0.45f, 0f, 1f);
				} 
				else if ( battleModel.Type == BattleModel.BattleType.PVP || battleModel.Type == BattleModel.BattleType.Visit )
				{
					houseId = battleModel.TargetUserHouseId; 
					if(houseId==0)
					{
						return new Color(101f/255f, 22f/255f, 8f/255f,183f/255f);
					}
				}
				else if ( battleModel.Type == BattleModel.BattleType.Replay )
				{
					houseId = battleModel.AttackerHouseId;
					if(houseId==0)
					{
						return new Color(101f/255f, 22f/255f, 8f/255f,183f/255f);
					}
				}
				else
				{
					return new Color( 35f/255f, 11f/255f, 112f/255f, 202f/255f);
				}
			}
			else
			{
				if(State == UnitState.Destroyed)
				{
					return new Color(0, 0.6f, 1f);
				}
				houseId = userModel.HouseId;
			}
			
			// Houses 1 to 8 use alpha 217/255 (about 0.85); any other id, including 0 for the
			// user's own units, gives white.
			switch ( houseId )
			{
			case 1: //Blue
				unitColor = new Color(10f/255f,45f/255f,193f/255f, 217f/255f);
				break;
			case 2: //Red
				unitColor = new Color(180f/255f,15f/255f,0f, 217f/255f);
				break;
			case 3: //Green
				unitColor = new Color(0, 131f/255f, 39f/255f, 217f/255f);
				break;
			case 4: //Yellow
				unitColor = new Color(214f/255f, 172f/255f, 0f, 217f/255f);
				break;
			case 5: //Lima
				unitColor = new Color(101f/255f, 165f/255f, 0f, 217f/255f);
				break;
			case 6: //Purple
				unitColor = new Color(127f/255f, 0f, 172f/255f, 217f/255f);
				break;
			case 7: //Orange
				unitColor = new Color(255f/255f, 103f/255f, 0f, 217f/255f);
				break;
			case 8: //Turquoise
				unitColor = new Color( 0f, 189f/255f, 166f/255f, 217f/255f);
				break;
			default:
				unitColor = Color.white;
				break;
			}
			return unitColor;
		}
		
		/// <summary>
		/// When a clip completes, the unit returns to Idle only if the animator's clip time is
		/// below the stats rate.
		/// </summary>
		private void AnimationCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
		{	
			if(unitAnimation.ClipTimeSeconds < StatsComponent.rate)
			{
				State = UnitState.Idle;
			}
		}
		#endregion

		#region Actions

        /// <summary>
        /// Uses the same restart-the-timer pattern as the detection icon, and only for Defense
        /// units.
        /// </summary>
        public void ShowInterogativeIcon()
		{
			if(BehaviourType == UnitBehaviourType.Defense && interogativeIconInstance != null)
			{
				interogativeIconInstance.gameObject.SetActive(true);
				CancelInvoke("HideInterogativeIcon");
				Invoke("HideInterogativeIcon",interogativeIconTime);
			}
		}
		void HideInterogativeIcon()
		{
			if(interogativeIconInstance != null)
			{
				interogativeIconInstance.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// Stops whichever movement component matches the movement type; other movement types do
		/// nothing.
		/// </summary>
		public void StopMove()
		{
			switch (this.StatsComponent.movementType)
			{
				case MovementType.Ground:
					if(GridMovementComponent != null)
					{
						GridMovementComponent.StopMove();
					}
				break;
					
				case MovementType.Air:
					if(LinearMovementComponent != null)
					{
						LinearMovementComponent.StopMove();
					}
				break;
			}
		}

		/// <summary>
		/// Setting Idle is ignored for a Destroyed unit, but the components are still deactivated.
		/// </summary>
		public void Deactivate()
		{
			State = UnitState.Idle;
			DeactivateComponents();
		}

		/// <summary>
		/// Runs one second after destruction. Destroyed to TobeCleared is the only change State
		/// still accepts, and deactivating the GameObject runs OnDisable, which removes every
		/// handler.
		/// </summary>
		void ClearUnit()
		{
			if(State == UnitState.Destroyed)
			{
				State = UnitState.TobeCleared;
				gameObject.SetActive(false);
				return;
			}
		}

        #endregion

        /// <summary>
        /// Fetched in Awake and read by getColor to pick tints by battle type.
        /// </summary>
        private BattleModel battleModel;
    }
}
