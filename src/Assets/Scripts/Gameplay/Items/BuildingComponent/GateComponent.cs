/*
 * Plays a gate's animation: a gate owned by another user starts closed, Enable closes it and
 * Disable opens it, using the named clips on the first child animator found.
 */
using UnityEngine;
using DG.Gameplay;
using DG.Model;
using DG.Core;
using Zenrorel.Core;

namespace Assets.Scripts.Gameplay.Items.BuildingComponent
{
	public class GateComponent :	DGBehaviour
	{
		private tk2dSpriteAnimator animator;
		
		private void Start()
		{
			animator = GetComponentInChildren<tk2dSpriteAnimator> ();

			StatsComponent statsComponent = GetComponent<StatsComponent> ();

			if (statsComponent.ownerId != DataManager.Instance.Get<UserModel>().UserId)
			{
				Close ();
			}
		}

		private void Open ()
		{
			animator.Play ("Open");
		}

		private void Close ()
		{
			animator.Play ("Closed");
		}

		public void Enable ()
		{
			Close ();
		}

		public void Disable ()
		{
			Open ();
		}
	}
}
