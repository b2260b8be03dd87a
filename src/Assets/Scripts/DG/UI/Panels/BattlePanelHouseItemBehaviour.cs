/*
 * Shows one toggleable house tile in the PVP target list. Init reads the PlayerPrefs key
 * "House_<id>", creating it as 0 if it is missing, then fills the icon and name and subscribes the
 * click handler. Each click flips the selection, saves it as 1 or 0, and updates the look.
 * BattlePanelBehaviour.OnPVP reads these saved flags to choose target houses.
 */
using UnityEngine;

using DG.Core;
using DG.VO;
using DG.UI.Panels.Components;

namespace DG.UI.Panels
{
    public class BattlePanelHouseItemBehaviour : DGBehaviour
	{
		public tk2dTextMesh nameLabel;
		public tk2dUIItem button;
        public tk2dSprite icon;
        public tk2dSprite glow;
        public tk2dSprite knifeIcon;

        /// <summary>
        /// Kept so OnClick can build the PlayerPrefs key.
        /// </summary>
        public HouseVO vo;

		bool isSelected = false;

        public void Init(HouseVO vo)
		{
            if (PlayerPrefs.HasKey("House_" + vo.id))
            {
                isSelected = PlayerPrefs.GetInt("House_" + vo.id) == 0 ? false : true;
            }
            else
            {
                PlayerPrefs.SetInt("House_" + vo.id, 0);
                isSelected = false;
            }

            this.vo = vo;
            // Real houses get icon "house_<id>" and name key offset by 10: id 3 gives
            // WF_HOUSE_NAME_13. Ids <= 0, such as the houseless entry -1, keep the prefab icon.
            if (vo.id > 0)
            {
                icon.SetSprite("house_" + vo.id);

                nameLabel.text = Language.Get("WF_HOUSE_NAME_" + (vo.id + 10));
            }
            else
            {
                nameLabel.text = Language.Get("WF_HOUSE_NAME_10");
            }
			
			button.OnClick += OnClick;
            UpdateVisual();
		}
		
		void OnClick()
		{
			isSelected = !isSelected;
			
			if (isSelected)
			{
                PlayerPrefs.SetInt("House_" + vo.id, 1);
			}
			else
			{
                PlayerPrefs.SetInt("House_" + vo.id, 0);
			}
			
			UpdateVisual();
		}

        void UpdateVisual()
        {
            // Glow and knife appear only when selected; unselected tiles are tinted gray.
            glow.gameObject.SetActive(isSelected);
            knifeIcon.gameObject.SetActive(isSelected);
			
			if (isSelected)
			{
				knifeIcon.color = Color.white;
	            icon.color = Color.white;
	            nameLabel.color = Color.white;
			}
			else
			{
                knifeIcon.color = Color.gray;
				icon.color = Color.gray;
				nameLabel.color = Color.gray;
			}
        }
		
		void OnDestroy()
		{
			button.OnClick -= OnClick;
		}
    }
}
