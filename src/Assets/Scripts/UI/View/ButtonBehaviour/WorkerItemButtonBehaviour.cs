/*
 * Sets up one worker card in one of three looks. A purchasable card shows the flag, cost and
 * shine, and raises OnClick when pressed. A locked card darkens the worker and, when pressed,
 * shows a negative message built from previousWorkerName. Otherwise the worker is shown in full
 * color and the button is disabled. Purchasable wins if both flags are true.
 */
using System;

namespace DG.View.ButtonBehaviour
{
	using DG.Core;
	using UnityEngine;
	using Utils;
	using VO;
    using Zenrorel;
    using Model;

	public class WorkerItemButtonBehaviour : DGBehaviour
	{
		#region components
		public tk2dTextMesh amountLabel;
		public tk2dTextMesh titleLabel;
		public tk2dUIItem button;
		public GameObject IsLockedIcon;
		public GameObject FlagBox;
		public GameObject CostIcon;
		public GameObject ShineEffect;
		public SpriteRenderer workerSprite;
		public tk2dSlicedSprite GlassL;
		public tk2dSlicedSprite GlassR;
		#endregion
		
		#region delegates
		public event System.Action OnClick;
		#endregion
		
		#region functions
		
		public void Init(ShopItem item, bool IsLocked, bool IsPurchasable, string previousWorkerName)
		{
			this.previousWorkerName = previousWorkerName;

			amountLabel.text = Utils.FormatPrice(item.Cost);
			titleLabel.text = item.LocalizedName();
			
			// FlagBox starts hidden and is shown only for purchasable or locked cards.
			FlagBox.SetActive(false);
			IsLockedIcon.SetActive(IsLocked);

			CostIcon.SetActive(IsPurchasable);
			ShineEffect.SetActive(IsPurchasable);
			
			if(IsPurchasable) {
				FlagBox.SetActive(true);
				button.OnClick += OnPurchaseClicked;
				GlassL.color = new Color(0f, 1f, 0.09411765f);
				GlassR.color = new Color(0f, 1f, 0.09411765f);
			} else if(IsLocked) {
				FlagBox.SetActive(true);
				// Black at 0.8 alpha turns the locked worker into a silhouette.
				workerSprite.color = new Color(0f, 0f, 0f, 0.8f);
				button.OnClick += OnLockClicked;
				GlassL.color = new Color(0.3882353f, 0.2627451f, 0.08235294f);
				GlassR.color = new Color(0.3882353f, 0.2627451f, 0.08235294f);
			} else {
				workerSprite.color = new Color(1f, 1f, 1f);
				button.enabled = false;
			}
		}

        private string previousWorkerName;
		private void OnLockClicked()
        {
            Zenrorel.Core.Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(string.Format(Language.Get("WF_ALERT_NEGATIVE_24"), previousWorkerName), SystemMessageType.Negative);
        }

		private void OnPurchaseClicked()
		{
			if(OnClick != null) {
				OnClick();
			}
		}
		
		void OnDestroy()
		{
				button.OnClick -= OnPurchaseClicked;
		
			// Drops all OnClick subscribers.
			OnClick = null;
		}
		#endregion
	}
}
