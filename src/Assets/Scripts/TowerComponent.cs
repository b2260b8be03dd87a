/*
 * Links a tower building's detection and offensive components to tower events, firing sounds and
 * directional launcher animations. OnEnable and OnDisable subscribe and unsubscribe the handlers
 * in matching pairs. Range callbacks are passed on as tower events only when they concern the
 * current target and, for "stay" events, when the tower's attack type can hit the item's movement
 * type. Launching an attack turns the tower toward its target and switches it to Attacking. A
 * finished animation can return it to Idle.
 */
using UnityEngine;
using DG.Gameplay;
using DG.Core;
using System;
using DG.Utils;

[RequireComponent (typeof (DetectionComponent))]
[RequireComponent (typeof (OffensiveComponent))]
[RequireComponent (typeof (BuildingBehaviour))]
public class TowerComponent : MonoBehaviour {
	
	#region Events
	public event EventHandler<ItemEventArgs> EnnemyInDetectionRange;
	public event EventHandler<ItemEventArgs> EnnemyInAttackRange;
	public event EventHandler<ItemEventArgs> EnnemyOutOfDetectionRange;
	public event EventHandler<ItemEventArgs> EnnemyOutOfAttackRange;
	public enum TowerState{
		Idle,
		Attacking,
	}
	#endregion
	
	#region public properties
	/// <summary>
	/// The setter calls UpdateAnimations even when the value is unchanged, so setting the same
	/// state again restarts the clips.
	/// </summary>
	public TowerState State { 
		get {
			return state;
		} 
		set {
			if (state != value) {
				state = value;
			} 
			
			UpdateAnimations();
		}
	}
	#endregion
	#region public fields
	public tk2dSpriteAnimator baseLauncherAnimation;
	public tk2dSpriteAnimator projectileLauncherAnimation;
	#endregion
	
	#region private fields
	private BuildingBehaviour buildingBehaviour;
	private TowerState state;
	#endregion
	#region private methods
	// Use this for initialization
	private void Awake() {
		buildingBehaviour = GetComponent<BuildingBehaviour>();
		// Runs before the animators are hooked up, so the first Idle clips play without a
		// completion callback attached.
		State = TowerState.Idle;
		
		if (baseLauncherAnimation != null) {
			baseLauncherAnimation.AnimationCompleted = AnimationCompleteDelegate;
		}
		if (projectileLauncherAnimation != null) {
			projectileLauncherAnimation.AnimationCompleted = AnimationCompleteDelegate;
		}
	}
	
	private void OnEnable () {
		buildingBehaviour.OffensiveComponent.AttackLaunched += OffensiveComponentAttackLaunched;
		buildingBehaviour.DetectionComponent.DetectionRangeStay += DetectionComponentDetectionRangeStay;
		buildingBehaviour.DetectionComponent.DetectionRangeExit += DetectionComponentDetectionRangeExit;
		
		buildingBehaviour.DetectionComponent.AttackRangeStay += DetectionComponentAttackRangeStay;
		buildingBehaviour.DetectionComponent.AttackRangeExit += DetectionComponentAttackRangeExit;
        buildingBehaviour.OffensiveComponent.TargetHit += OnTargetHit;
    }

    

    private void OnDisable () {
		buildingBehaviour.OffensiveComponent.AttackLaunched -= OffensiveComponentAttackLaunched;
		buildingBehaviour.DetectionComponent.DetectionRangeStay -= DetectionComponentDetectionRangeStay;
		buildingBehaviour.DetectionComponent.DetectionRangeExit -= DetectionComponentDetectionRangeExit;
		
		buildingBehaviour.DetectionComponent.AttackRangeStay -= DetectionComponentAttackRangeStay;
		buildingBehaviour.DetectionComponent.AttackRangeExit -= DetectionComponentAttackRangeExit;
        buildingBehaviour.OffensiveComponent.TargetHit -= OnTargetHit;
    }

    private void OnTargetHit(object sender, HitEventArgs e)
    {
        Debug.Log("OnTargetHit");

        // Only building id 8, marked as the catapult, has a hit sound; every other tower is silent
        // on hit.
        switch (buildingBehaviour.BuildingData.id)
        {
            //catapult
            case 8:
                SoundManager.i.PlaySound(SoundManager.i.sfx_catapult_hit);
                break;

            default:
                break;
        }
    }

    private void OffensiveComponentAttackLaunched (object sender, System.EventArgs e) {
		// The direction is taken from the tower's position toward the target before State is set.
		// This way the Attacking clips play facing the target.
		buildingBehaviour.MapPositionComponent.directions = Directions.GetDirectionsFromPosition(transform.position, buildingBehaviour.OffensiveComponent.Target.transform.position);
		State = TowerState.Attacking;

		switch (buildingBehaviour.BuildingData.id)
		{
		    //catapult
		    case 8:
		        SoundManager.i.PlaySound(SoundManager.i.sfx_catapult_fire);
		        break;

		    //ballista
		    case 9:
		        SoundManager.i.PlaySound(SoundManager.i.sfx_ballista_fire);
		        break;

		    default:
		        break;
		}
	}

	/// <summary>
	/// Raised only for the offensive component's current target. An Air item near a Ground-only
	/// tower, for example, raises nothing.
	/// </summary>
	private void DetectionComponentAttackRangeStay (object sender, ItemEventArgs e) {
		if(EnnemyInAttackRange != null){
			if(e.Item == buildingBehaviour.OffensiveComponent.Target){
				if(buildingBehaviour.StatsComponent.attackType == AttackType.Both ||
					(buildingBehaviour.StatsComponent.attackType == AttackType.Ground && e.Item.StatsComponent.movementType == MovementType.Ground) ||
					(buildingBehaviour.StatsComponent.attackType == AttackType.Air && e.Item.StatsComponent.movementType == MovementType.Air)){
					EnnemyInAttackRange(this, e);
				}
			}
		}
	}

	private void DetectionComponentAttackRangeExit (object sender, ItemEventArgs e) {
		if(EnnemyOutOfAttackRange != null){
			if(e.Item == buildingBehaviour.OffensiveComponent.Target){
				EnnemyOutOfAttackRange(this, e);
			}
		}
	}

	/// <summary>
	/// The opposite of the attack-range filter: only items other than the current target are
	/// reported, using the same attack-type and movement-type check.
	/// </summary>
	private void DetectionComponentDetectionRangeStay (object sender, ItemEventArgs e) {
		if(EnnemyInDetectionRange != null){
			if(e.Item != buildingBehaviour.OffensiveComponent.Target){
				if(buildingBehaviour.StatsComponent.attackType == AttackType.Both ||
					(buildingBehaviour.StatsComponent.attackType == AttackType.Ground && e.Item.StatsComponent.movementType == MovementType.Ground) ||
					(buildingBehaviour.StatsComponent.attackType == AttackType.Air && e.Item.StatsComponent.movementType == MovementType.Air)){
					EnnemyInDetectionRange(this, e);
				}
			}
		}
	}
	
	private void DetectionComponentDetectionRangeExit (object sender, ItemEventArgs e) {
		if(EnnemyOutOfDetectionRange != null){
			if(e.Item == buildingBehaviour.OffensiveComponent.Target){
				EnnemyOutOfDetectionRange(this, e);
			}
		}
	}
	
	/// <summary>
	/// Goes back to Idle when either launcher's clip lasts less than the tower's fire rate.
	/// Otherwise it stays in Attacking until the state is changed elsewhere.
	/// </summary>
	void AnimationCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		if ((baseLauncherAnimation != null && baseLauncherAnimation.ClipTimeSeconds < buildingBehaviour.StatsComponent.rate)
		 || (projectileLauncherAnimation != null && projectileLauncherAnimation.ClipTimeSeconds < buildingBehaviour.StatsComponent.rate)) {
			State = TowerState.Idle;
		}
	}

	public void UpdateDirection (Directions.Direction direction) {
		buildingBehaviour.MapPositionComponent.directions = direction;
		UpdateAnimations();
	}
	
	/// <summary>
	/// Builds clip names as the state name plus a facing suffix, such as "Attacking W". North and
	/// South reuse the East and West clips with the sprite mirrored.
	/// </summary>
	void UpdateAnimations () {
		string baseAnimationName = string.Empty;
		string projectileAnimationName = string.Empty;
		
		if (baseLauncherAnimation != null) {
			// The base launcher plays "Idle" in both states; only the projectile launcher has an
			// "Attacking" clip.
			switch (state) {
			case TowerState.Idle:
				baseAnimationName = "Idle";
				break;
			case TowerState.Attacking:
				baseAnimationName = "Idle";
				break;
			}
			
			switch (buildingBehaviour.MapPositionComponent.directions) {
			case Directions.Direction.North:
				baseAnimationName += " E";
				baseLauncherAnimation.Sprite.FlipX = true;
				break;
			case Directions.Direction.West:
				baseAnimationName += " W";
				baseLauncherAnimation.Sprite.FlipX = false;
				break;
			case Directions.Direction.South:
				baseAnimationName += " W";
				baseLauncherAnimation.Sprite.FlipX = true;
				break;
			case Directions.Direction.East:
				baseAnimationName += " E";
				baseLauncherAnimation.Sprite.FlipX = false;
				break;
			}
			// A current clip that does not loop is stopped before the new one starts. Looping
			// clips are left for Play to replace.
			if (baseLauncherAnimation.CurrentClip != null && baseLauncherAnimation.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Loop) {
				baseLauncherAnimation.Stop();
			}
			
			baseLauncherAnimation.Play(baseAnimationName);
		}
		
		if (projectileLauncherAnimation != null) {
			switch (state) {
			case TowerState.Idle:
				projectileAnimationName = "Idle";
				break;
			case TowerState.Attacking:
				projectileAnimationName = "Attacking";
				break;
			}
			
			switch (buildingBehaviour.MapPositionComponent.directions) {
			case Directions.Direction.North:
				projectileAnimationName += " E";
				projectileLauncherAnimation.Sprite.FlipX = true;
				break;
			case Directions.Direction.West:
				projectileAnimationName += " W";
				projectileLauncherAnimation.Sprite.FlipX = false;
				break;
			case Directions.Direction.South:
				projectileAnimationName += " W";
				projectileLauncherAnimation.Sprite.FlipX = true;
				break;
			case Directions.Direction.East:
				projectileAnimationName += " E";
				projectileLauncherAnimation.Sprite.FlipX = false;
				break;
			}
			
			if (projectileLauncherAnimation.CurrentClip != null && projectileLauncherAnimation.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Loop) {
				projectileLauncherAnimation.Stop();
			}
			
			projectileLauncherAnimation.Play(projectileAnimationName);
		}
	}
	#endregion
}
