/*
 * A worker unit that on command enters collect or build mode by storing its target and sending an
 * FSM event; StopAction undoes this. isFull chooses the resource-carrying walk. Hide fades the
 * tint, stops the action, deactivates the unit and moves it onto SourceBlock; Show reactivates it
 * and restarts the defense FSM branch.
 */
using UnityEngine;
using DG.Gameplay.Items;
using DG.Gameplay.Items.Pits;
using DG.Utils;
using PridaTor.FSM;
using System.Collections.Generic;
using DG.Model;
using DG.VO;
using DG.Core;
using Holoville.HOTween;

namespace DG.Gameplay.Items.Units
{
	public class WorkerBehaviour : UnitBehaviour
	{
		public enum UnitAction
		{
			None,
			Collect,
			Build,
		}

		/// <summary>
		/// Shown for the local user's workers while they have no action.
		/// </summary>
		public GameObject InactiveSprite;

		#region Variables

		public UnitAction Action { get; set; }

		#endregion

		#region Members

		/// <summary>
		/// Reset to false when a collect starts and read when walking begins, to choose
		/// WalkingResource.
		/// </summary>
		public bool isFull;

		private PitsComponent pit;
		private Block sourceBlock;

		#endregion


		protected override void Awake ()
		{
			base.Awake ();
			Action = UnitAction.None;
		}

		void Start()
		{
			if(StatsComponent.ownerId == userModel.UserId && Action == UnitAction.None)
			{
				InactiveSprite.SetActive(true);
			}
		}

		protected override void UpdateToWalkingState ()
		{
			if(isFull)
			{
				State = UnitState.WalkingResource;
			}	
			else
			{
				State = UnitState.Walking;
			}
		}


		#region Components
		public PitsComponent Pit 
		{ 
			get { return pit; }
		}

		public BuildingBehaviour Building {get;private set;}

		public Block SourceBlock
		{
			get { return sourceBlock; }
		}

		#endregion

		#region Actions

		/// <summary>
		/// Ignored while another action runs, so StopAction must come first. The target is cast
		/// with as, giving null if its type does not match. SourceBlock becomes the first collector
		/// house, or stays unchanged if there is none.
		/// </summary>
		public void StartAction(UnitAction action, MonoBehaviour target)
		{
			if(Action == UnitAction.None)
			{
				InactiveSprite.SetActive(false);
				switch(action)
				{
					case UnitAction.Collect:
						Action = UnitAction.Collect;
						isFull = false;
						
						pit = target as PitsComponent;

						IList<Block> targetBlocks = mapModel.BuildingsByCategory[BuildingCategory.CollectorHouse];
						if(targetBlocks != null && targetBlocks.Count > 0)
						{
							sourceBlock = targetBlocks[0];
						}

						this.FSM.SendEvent("OnCollect");
					break;
					case UnitAction.Build:
						Action = UnitAction.Build;
						
						Building = target as BuildingBehaviour;

						this.FSM.SendEvent("OnBuild");
					break;
				}
			}
		}
		
		public void StopAction()
		{
			if(Action != UnitAction.None)
			{
				InactiveSprite.SetActive(true);
				switch(Action)
				{
					case UnitAction.Collect:
						pit = null;
						
						this.FSM.SendEvent("OnCancelCollect");
					break;
					case UnitAction.Build:
						Building = null;
						
						this.FSM.SendEvent("OnCancelBuild");
					break;
				}
				Action = UnitAction.None;
			}
		}

		#endregion

		#region Gather and drop methods
		/// <summary>
		/// Indexes Levels directly with the current level.
		/// </summary>
		public int Capacity 
		{ 
			get { return UnitData.Levels[StatsComponent.level].Capacity; } 
		}

		#endregion


		#region Unit Hiding
		public void Hide()
		{
			tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
			TweenParms tp = new TweenParms();
			tp.Prop("color", getColor());
			tp.Ease(EaseType.EaseInSine);
			tp.OnComplete(OnFadeOutComplete);
			HOTween.To(sprite,0.3f,tp);
		}

		/// <summary>
		/// SourceBlock must have been set by an earlier collect; otherwise the position lookup
		/// dereferences null.
		/// </summary>
		private void OnFadeOutComplete(TweenEvent p_callbackData)
		{
			StopAction();
			gameObject.SetActive(false);
			gameObject.transform.position = Zenrorel.Core.Singleton<DataManager>.Instance.Get<MapModel>().GetBlockPosition(SourceBlock.Coords.X,SourceBlock.Coords.Y,1);
		}
		#endregion
		#region Unit Showing
		public void Show()
		{
			gameObject.SetActive(true);
			FSM.SendEvent("UNIT DEFENSE BEHAVIOUR");
		}
		#endregion
	}
}
