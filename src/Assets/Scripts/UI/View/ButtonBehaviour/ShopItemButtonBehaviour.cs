/*
 * Drives one shop card, which shows a building, a shield or a currency pack. Init picks the card
 * state from the data properties, checking building first, then shield, and treating everything
 * else as a currency pack. It then builds the image objects and calls Refresh to fill the face for
 * that state. Building and shield cards can flip: the info button squashes the card to zero width,
 * swaps the front and back content once it is edge-on, and grows it back. Building cards also
 * decide availability by comparing how many of that building exist with the stronghold's
 * allowance, and clicking an unavailable card shows the reason as a negative message.
 */
namespace DG.View.ButtonBehaviour
{
	using Utils;
	using UnityEngine;
	using Core;
	using VO;
	using Holoville.HOTween;
	using Zenrorel;
	using Model;

	public class ShopItemButtonBehaviour : DGBehaviour
	{
		#region components
		public tk2dTextMesh currencyPackTitle;
		public tk2dTextMesh currencyPackPriceLabel;
		public tk2dTextMesh currencyPackAmount;
		public tk2dTextMesh buildingTitle;
		public tk2dTextMesh shieldTitle;
		public tk2dTextMesh buildingBlockLabel;
		public tk2dTextMesh buildingTimeLabel;
		public tk2dTextMesh buildingBuiltLabel;
		public tk2dTextMesh buildingPriceLabel;
		public tk2dTextMesh shieldPriceLabel;
		public tk2dTextMesh buildingExtraInfoLabel;
		public GameObject InfoBanner;
		public tk2dSprite resourceIcon;
		public tk2dUIItem buildingInfoButton;
		public tk2dUIItem shieldInfoButton;
		public tk2dTextMesh backTitle;
		public tk2dTextMesh backInfoLabel;
		public tk2dUIItem backButton;
		public tk2dUIItem button;
		public tk2dSlicedSprite GlassL;
		public tk2dSlicedSprite GlassR;
		public GameObject timerIcon;



		public GameObject buildingState;
		public GameObject shieldState;
		public GameObject currencyPackState;
		public GameObject backState;

		public GameObject hottest;
		public GameObject bestValue;

		public GameObject bonus;
		public tk2dTextMesh bonusLabel;
		#endregion

		#region local vars
		/// <summary>
		/// Parent of the card's images. LoadSprites creates it under the button only when
		/// shopItemData has sprites, and SetCardContent hides it while the back is shown.
		/// </summary>
		GameObject  imageHolder;
		#endregion
		
		#region properties
		public DG.VO.ShopItem shopItemData
		{
			get;
			set;
		}

		public BuildingVO BuildingVO
		{
			get;
			set;
		}

		public ShieldVO ShieldVO
		{
			get;
			set;
		}

		/// <summary>
		/// Index into BuildingVO.ConstructionForStrongholdLevel that gives the current allowance,
		/// so it must lie within that array whenever a building card refreshes.
		/// </summary>
		public int strongHoldLevel
		{
			get;
			set;
		}
		#endregion
		
		#region functions

		/// <summary>
		/// The data properties must be set before this call, and shopItemData must be set in every
		/// state because LoadSprites reads it. Currency pack cards get no click handlers.
		/// LoadSprites runs before Refresh because refreshing a building or shield card toggles
		/// imageHolder.
		/// </summary>
		public void Init()
		{
			if(BuildingVO != null)
			{
				state = ShopItemButtonState.BuildingBox;
				
				buildingInfoButton.OnClick += ShowBack;
				backButton.OnClick += ShowFront;
				button.OnClick += OnClick;
			}
			else if(ShieldVO != null)
			{
				state = ShopItemButtonState.ShieldBox;
				
				shieldInfoButton.OnClick += ShowBack;
				backButton.OnClick += ShowFront;
				button.OnClick += OnClick;
			}
			else
			{
				state = ShopItemButtonState.CurrencyPackBox;
			}
			
			LoadSprites();			
			Refresh();
		}

		/// <summary>
		/// Removing a handler that was never added has no effect on a C# event, so the back and
		/// main button handlers are removed whatever the state.
		/// </summary>
		void OnDestroy()
		{
			if(BuildingVO != null)
			{
				buildingInfoButton.OnClick -= ShowBack;
			}
			else if(ShieldVO != null)
			{
				shieldInfoButton.OnClick -= ShowBack;
			}

			backButton.OnClick -= ShowFront;
			button.OnClick -= OnClick;
		}

		/// <summary>
		/// Available cards do nothing here. For an unavailable card the message is the reason text
		/// that RefreshBuilding left in buildingExtraInfoLabel.
		/// </summary>
		void OnClick()
		{
			if(!isAvailable) {
				Zenrorel.Core.Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(buildingExtraInfoLabel.text ,SystemMessageType.Negative);
			}
		}
		
		/// <summary>
		/// First half of the flip: x scale goes to 0 over 0.3 s while y and z are kept.
		/// OnShowBackComplete swaps in the back content once the card is edge-on.
		/// </summary>
		private void ShowBack()
		{
			TweenParms tp = new TweenParms();
			tp.Prop("localScale",new Vector3(0,1,button.gameObject.transform.localScale.z));
			tp.Ease(EaseType.EaseInSine);
			tp.OnComplete(OnShowBackComplete);

			HOTween.To(button.gameObject.transform, 0.3f, tp);
		}
		
		/// <summary>
		/// Same squash as ShowBack, but its completion handler restores the front content instead.
		/// </summary>
		private void ShowFront()
		{
			TweenParms tp = new TweenParms();
			tp.Prop("localScale",new Vector3(0,1,button.gameObject.transform.localScale.z));
			tp.Ease(EaseType.EaseInSine);
			tp.OnComplete(OnShowFrontComplete);

			HOTween.To(button.gameObject.transform, 0.3f, tp);
		}
		
		/// <summary>
		/// Second half of the flip to the back: while the card is edge-on, the content is swapped
		/// and x scale grows back to 1 over 0.3 s.
		/// </summary>
		private void OnShowBackComplete(TweenEvent p_callbackData)
		{
			SetCardContent(false);
			
			TweenParms tp = new TweenParms();
			tp.Prop("localScale",new Vector3(1,1,button.gameObject.transform.localScale.z));
			tp.Ease(EaseType.EaseInSine);
			
			HOTween.To(button.gameObject.transform,0.3f,tp);
		}
		private void OnShowFrontComplete(TweenEvent p_callbackData)
		{
			SetCardContent(true);
			
			TweenParms tp = new TweenParms();
			tp.Prop("localScale",new Vector3(1,1,button.gameObject.transform.localScale.z));
			tp.Ease(EaseType.EaseInSine);
			
			HOTween.To(button.gameObject.transform,0.3f,tp);
		}

		/// <summary>
		/// Only the current state's own front panel is toggled. Currency pack cards just swap the
		/// images and the back panel.
		/// </summary>
		void SetCardContent(bool isFront)
		{
			switch(state)
			{
				case ShopItemButtonState.BuildingBox:
				buildingState.SetActive(isFront);
				break;
				
				
				case ShopItemButtonState.ShieldBox:
				shieldState.SetActive(isFront);
				break;
			}
			
			imageHolder.SetActive(isFront);
			backState.SetActive(!isFront);
		}

		/// <summary>
		/// Resets the card to its front at full scale, then picks one of three outcomes from
		/// numberOfBuilding and the per-level allowance array.
		/// </summary>
		void RefreshBuilding()
		{
			//remove player's fortress icon timer
			if( Zenrorel.Core.Singleton<DataManager>.Instance.Get<ServerModel>().IsCycle ) {
				timerIcon.SetActive(false);
			}
			
			SetCardContent(true);
			button.gameObject.transform.localScale = new Vector3(1, 1, button.gameObject.transform.localScale.z);

			buildingTitle.text = BuildingVO.LocalizedName();
			
			backTitle.text = BuildingVO.LocalizedName();
			backInfoLabel.text = BuildingVO.LocalizedShortDescription();

			// Stays 100 unless the search in the second branch finds a level.
			requieredStrongHoldLevel = 100;

			// The last allowance entry acts as the cap. With allowances [1,1,2,3], owning 3 marks
			// the card as maxed out and unavailable.
			if(numberOfBuilding == BuildingVO.ConstructionForStrongholdLevel[BuildingVO.ConstructionForStrongholdLevel.Length - 1])
			{
				buildingExtraInfoLabel.text = Language.Get("WF_PANEL_CONTENT_62");

				buildingPriceLabel.transform.parent.gameObject.SetActive(false);
				InfoBanner.SetActive(false);
				SetUnavailable();
			}
			else if(numberOfBuilding >= BuildingVO.ConstructionForStrongholdLevel[strongHoldLevel])
			{
				for(int i = 0; i < BuildingVO.ConstructionForStrongholdLevel.Length; i++)
				{
					if(BuildingVO.ConstructionForStrongholdLevel[i] > numberOfBuilding)  
					{
						requieredStrongHoldLevel = i;
						break;
					}
				}

				// The first stronghold in the map's stronghold category supplies the building name
				// used in the message.
				var strongHoldBehaviour = Zenrorel.Core.Singleton<DataManager>.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.Stronghold][0].Building;

				var buildingExtraInfo = string.Format(Language.Get("WF_PANEL_CONTENT_63"), strongHoldBehaviour.BuildingData.LocalizedName(), requieredStrongHoldLevel); 
                buildingExtraInfoLabel.text = buildingExtraInfo;
				buildingPriceLabel.transform.parent.gameObject.SetActive(false);
				InfoBanner.SetActive(false);
				SetUnavailable();
			}
			else
			{
				buildingExtraInfoLabel.text = string.Empty;
				buildingPriceLabel.transform.parent.gameObject.SetActive(true);
				InfoBanner.SetActive(true);

				SetAvailable();
				
				buildingBlockLabel.text = BuildingVO.Size + "x" + BuildingVO.Size;
				
				// ConstructionTime of the first level is read as seconds.
				var ts = new System.TimeSpan(0, 0, BuildingVO.Levels[0].ConstructionTime);
				buildingTimeLabel.text = Utils.FormatTimeSpan(ts);
 
				// Built count over the current level's allowance, for example 1/2.
				buildingBuiltLabel.text = numberOfBuilding + "/" + BuildingVO.ConstructionForStrongholdLevel[strongHoldLevel];
				
				// The price shows 0 unless a cost is found. Cost index 0 is skipped; the first
				// positive cost among indices 1 to 3 sets both the price and the icon at the same
				// index. For example, costs [0,0,500,0] show 500 with resourceIcons[2].
				buildingPriceLabel.text = 0 + (string.Empty);
				for(int i = 1; i < 4; i++)
				{
					if(BuildingVO.Levels[0].Cost[i] > 0)
					{
						buildingPriceLabel.text = Utils.FormatPrice(BuildingVO.Levels[0].Cost[i]);
						resourceIcon.SetSprite(Zenrorel.Core.Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.resourceIcons[i].spriteId);
						break;
					}
				}
			}
		}

		void RefreshShield()
		{
			SetCardContent(true);
			button.gameObject.transform.localScale = new Vector3(1, 1, button.gameObject.transform.localScale.z);

			shieldTitle.text = ShieldVO.LocalizedName();
			
			backTitle.text = ShieldVO.LocalizedName();
			backInfoLabel.text = ShieldVO.LocalizedShortDescription();
			// Setting maxChars to the text length lets the whole description fit the mesh's
			// character limit.
			backInfoLabel.maxChars = backInfoLabel.text.Length;
			
			shieldPriceLabel.text = ShieldVO.Price.ToString();
			
			// Shield cards are always marked available.
			SetAvailable();
		}
		
		void RefreshCurrencyPack()
		{
			currencyPackTitle.text = shopItemData.LocalizedName();
			currencyPackPriceLabel.text = shopItemData.Price;
			currencyPackAmount.text = Utils.FormatPrice(shopItemData.Amount);

			hottest.SetActive(shopItemData.Hottest);
			bestValue.SetActive(shopItemData.BestValue);
			
			// The bonus badge is only switched on here. A pack with Bonus 15 shows "15%".
			if(shopItemData.Bonus > 0) {
				bonus.SetActive(true);
				bonusLabel.text = shopItemData.Bonus + "%";
			}
		}
		
		
		/// <summary>
		/// Shows only the current state's panel before filling it. The currency pack case also
		/// hides the back panel, since those cards never flip.
		/// </summary>
		public void Refresh()
		{
			switch(state)
			{
				case ShopItemButtonState.BuildingBox:
					currencyPackState.SetActive(false);
					shieldState.SetActive(false);
					buildingState.SetActive(true);
					RefreshBuilding();
					break;
					
				case ShopItemButtonState.ShieldBox:
					currencyPackState.SetActive(false);
					buildingState.SetActive(false);
					shieldState.SetActive(true);
					RefreshShield();
					break;
					
				case ShopItemButtonState.CurrencyPackBox:
					backState.SetActive(false);
					buildingState.SetActive(false);
					shieldState.SetActive(false);
					currencyPackState.SetActive(true);
					RefreshCurrencyPack();
					break;
			}
		}
		
		/// <summary>
		/// Creates one child object per sprite name. Each image sits 0.01 further along z than the
		/// one before (-0.1, -0.09, ...) so they stack in order, and shield images are raised 22
		/// units in y.
		/// </summary>
		void LoadSprites()
		{
			if(shopItemData.Sprites != null)
			{
				imageHolder = new GameObject("Images");
				imageHolder.transform.parent = button.transform; 		
				imageHolder.transform.localPosition = new Vector3(0, 0, 0);

				var imageCount = shopItemData.Sprites.Length;
				for(int i = 0; i < imageCount; i++)
				{
					GameObject spriteObj = new GameObject("Image"+i);
					spriteObj.transform.parent = imageHolder.transform; 
					
					switch(state)
					{
						case ShopItemButtonState.BuildingBox:
							spriteObj.transform.localPosition = new Vector3(0, 0, -0.1f +(i * 0.01f));
							break;

						case ShopItemButtonState.ShieldBox:
							spriteObj.transform.localPosition = new Vector3(0, 22, -0.1f +(i * 0.01f));
							break;
						
						default:
							spriteObj.transform.localPosition = new Vector3(0, 0, -0.1f +(i * 0.01f));
							break;
					}
					
					// Images take the card's layer so layer-based rendering treats them like the
					// card.
					spriteObj.layer = base.gameObject.layer;
					
					// Currency pack images load as Unity sprites from Resources under Textures
					// with an @1x suffix. Other states use tk2dSprites from the named collection,
					// scaled evenly by SpriteScale, and log an error if the collection is not
					// found.
					if(state == ShopItemButtonState.CurrencyPackBox) {
						spriteObj.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Textures/"+shopItemData.Sprites[i]+"@1x");
					} else {
						tk2dSprite sprite = spriteObj.AddComponent<tk2dSprite>();
						var spriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(shopItemData.SpriteCollection);
						if(spriteCollection != null)
						{
							sprite.SetSprite(spriteCollection,shopItemData.Sprites[i]);
							sprite.scale = new Vector3(shopItemData.SpriteScale, shopItemData.SpriteScale, shopItemData.SpriteScale);
						}
						else 
						{
							Debug.LogError("Sprite Collection "+shopItemData.SpriteCollection+ " is Null !");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Starts true, and only SetUnavailable clears it.
		/// </summary>
		bool isAvailable = true;
		public bool IsAvailable {
			get {
				return isAvailable;
			}
		}

		/// <summary>
		/// Count of this building already placed, compared against ConstructionForStrongholdLevel.
		/// It must be set before Refresh.
		/// </summary>
		public int numberOfBuilding {
			get;
			set;
		}

		/// <summary>
		/// Set by RefreshBuilding and shown in the message that asks for a higher stronghold level.
		/// </summary>
		public int requieredStrongHoldLevel {
			get;
			private set;
		}

		/// <summary>
		/// Marks the card unavailable and tints both glass pieces one fixed color; SetAvailable
		/// sets the flag back and applies a second fixed color.
		/// </summary>
		public void SetUnavailable () {
			isAvailable = false;
			GlassL.color = new Color(0.3882353f, 0.2627451f, 0.08235294f);
			GlassR.color = new Color(0.3882353f, 0.2627451f, 0.08235294f);
		}

		public void SetAvailable () {
			isAvailable = true;
			GlassL.color = new Color(0f, 0.6862745f, 1f);
			GlassR.color = new Color(0f, 0.6862745f, 1f);
		}
		#endregion
		
		#region state
		public enum ShopItemButtonState 
		{
			BuildingBox,
			ShieldBox,
			CurrencyPackBox
		};

		/// <summary>
		/// Defaults to BuildingBox until Init chooses the state.
		/// </summary>
		public ShopItemButtonState state = ShopItemButtonState.BuildingBox;
		#endregion
	}
}
