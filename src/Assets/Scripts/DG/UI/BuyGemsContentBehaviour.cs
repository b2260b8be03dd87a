/*
 * Popup content shown when the player lacks gems. Init starts an endless spinner rotation and logs
 * the Prompted event. The buy button logs Complete with the same origin and missing count, then
 * opens the treasure panel in a large popup. Init must run before any click, or Complete is logged
 * with a null origin and zero gems.
 */
using DG.Stats;
using DG.UI.Panels;

using Holoville.HOTween;

using UnityEngine;

namespace DG.UI
{
	public class BuyGemsContentBehaviour : MonoBehaviour
	{
		public tk2dUIItem buyButton;
		public tk2dTextMesh textLbl;
		
		public Transform spiner;
        string analyticsPopupOrigin;
        int analyticsMissingGems;


		void Start ()
		{
			textLbl.text = Language.Get ("WF_POPUP_CONTENT_5");

			buyButton.OnClick += ProcessClick;
		}

        public void Init (string origin, int misingGems)
		{
			Vector3 shake = new Vector3(0, 0, -15);
			// Loops(-1, Incremental) repeats forever, adding another -15 degrees on z each second
			// until OnDestroy kills the tween.
			HOTween.To(spiner, 1, new TweenParms().Prop("localRotation", shake).Ease(EaseType.Linear).Loops(-1, LoopType.Incremental));
            analyticsPopupOrigin = origin;
            analyticsMissingGems = misingGems;
			DG.Stats.AnalyticsManager.i.LogBuyGems(analyticsPopupOrigin, analyticsMissingGems, AnalyticsManager.PopupEventType.Prompted);
		}

		private void ProcessClick ()
		{
            DG.Stats.AnalyticsManager.i.LogBuyGems(analyticsPopupOrigin, analyticsMissingGems, AnalyticsManager.PopupEventType.Complete);
            GameObject treasurePanelGo = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/TreasurePanel"));
			treasurePanelGo.GetComponent<TreasuresPanelBehaviour>().Init();
			PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get ("WF_PANEL_CONTENT_64"), treasurePanelGo, new Color());
		}

		void OnDestroy ()
		{
			HOTween.Kill(spiner);
			buyButton.OnClick -= ProcessClick;
		}
	}
}
