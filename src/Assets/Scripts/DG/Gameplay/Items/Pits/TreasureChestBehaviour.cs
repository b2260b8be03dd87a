/*
 * Shows a treasure chest on the map that pays out gems once. Init stores the reward and block
 * coordinates, and Start closes the chest and attaches the click handler. A click opens the chest,
 * sends the collect command and fades in a light. After that, a gem effect plays, analytics are
 * logged and every sprite fades out before the object is destroyed.
 */
using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.Stats;
using DG.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

namespace DG.Gameplay.Items.Pits
{
	public class TreasureChestBehaviour : DGBehaviour
	{
		public GameObject open;

		public GameObject closed;

		public tk2dUIItem button;

		public tk2dSprite lightSprite;

		public tk2dSprite topOpen;

		public tk2dSprite topClosed;
		
		public tk2dSprite chest;
		
		private bool isOpen;

		private int gems;

		private int X;

		private int Y;

		public void Init(MapBlock block, int x, int y)
		{
			// Only the first reward entry is used as the gem amount.
			gems = block.Treasure.Reward[0];
			X = x;
			Y = y;
		}

		private void Start()
		{
			ToggleChest(false);

			button.OnClick += OnChestClicked;
		}

		private void OnChestClicked()
		{
			// Detaching first limits the chest to a single collection.
			button.OnClick -= OnChestClicked;

			// isOpen starts false, so this click always opens the chest and the light tween that
			// follows always runs.
			ToggleChest(!isOpen);

			SoundManager.i.PlaySound(SoundManager.i.sfx_mine_gem);
			
			var command = new CollectTreasureChestCommand(X, Y);
			command.Execute();

			if (isOpen)
			{
				TweenParms parms = new TweenParms();
				parms.Prop("color", new Color(1, 1, 1, 1));
				parms.Ease(EaseType.EaseInSine);			
				parms.OnComplete( OnFadeInComplete );			
				HOTween.To(lightSprite, 0.6f, parms);
			}

		}

		private void OnFadeInComplete(TweenEvent p_callbackData)
		{
			GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/CollectResourcesEffect"));
			
			go.GetComponent<CollectResourcesEffectBehaviour>().Play(
				transform,
				DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[(int)Resource.Diamond].spriteId, 
				gems,
				DataManager.Instance.Get<ConfigModel>().AppConfig.resourceColor[(int)Resource.Diamond],
				new Vector3(-60,30,-12.5f)
				);

			AnalyticsManager.i.LogOpenChest(gems);
			AnalyticsManager.i.LogGemsReceived(gems.ToString(), "TreasureChest");
			

			// One parameter set drives four tweens, each fading to transparent after a 1 s delay
			// with OnFadeOutComplete as its callback.
			TweenParms parms = new TweenParms();
			parms.Prop("color", new Color(1, 1, 1, 0));
			parms.Ease(EaseType.EaseInSine);			
			parms.Delay(1f);			
			parms.OnComplete( OnFadeOutComplete );			
			HOTween.To(topOpen, 0.6f, parms);
			HOTween.To(topClosed, 0.6f, parms);
			HOTween.To(chest, 0.6f, parms);
			HOTween.To(lightSprite, 0.6f, parms);

		}

		private void OnFadeOutComplete(TweenEvent p_callbackData)
		{
			Destroy(gameObject);
		}
		
		/// <summary>
		/// The parameter shadows the field, hence the explicit this assignment.
		/// </summary>
		private void ToggleChest(bool isOpen)
		{
			this.isOpen = isOpen;
			
			open.SetActive(isOpen);
			closed.SetActive(!isOpen);
		}
	}
}
