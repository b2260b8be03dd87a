/*
 * Builds a house-choice popup: Init lays out one clickable icon per house in a shuffled
 * four-column grid, and clicking an icon highlights it, shows its name and description and reveals
 * the right confirm control. The confirm button then hands the selected house's VO to the
 * HouseBuildingComponent given to Init. Whether confirming is free or paid depends on the user's
 * HouseId, which is read both in Init and on each icon click.
 */
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.UI.Panels.Components;
using DG.Utils;
using DG.VO;
using Zenrorel.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.UI.Panels
{
    public class JoinHousePanelBehaviour : DGBehaviour
    {
        public tk2dTextMesh nameTextMesh;
        public tk2dTextMesh description;
        public HouseIconBehaviour houseIcon;
        public Transform content;
        public tk2dUIItem selectButton;

        public tk2dUIItem paidSelectButton;
        public tk2dTextMesh paidSelectButtonLabel;

        public tk2dTextMesh chooseHouseLabel;

        public tk2dUIScrollableArea scrollableArea;

        private List<HouseVO> houseList;
        /// <summary>
        /// Last icon clicked; the confirm handler does nothing while this is null.
        /// </summary>
        private HouseIconBehaviour selectedItem;

        private HouseBuildingComponent houseBuilding;

        public void Init(List<HouseVO> list, HouseBuildingComponent building)
        {
            // A positive HouseId means the user already belongs to a house, so only the paid
            // button is wired and its label shows the first ChangeHouseCost entry; otherwise only
            // the free button is wired.
            if (DataManager.Instance.Get<UserModel>().HouseId > 0)
            {
                this.paidSelectButton.OnClick += OnHouseSelected;
                this.paidSelectButtonLabel.text = DataManager.Instance.Get<ConfigModel>().GameConfig.ChangeHouseCost[0].ToString();
                this.chooseHouseLabel.text = Language.Get("WF_PANEL_CONTENT_78");

            }
            else
            {
                this.selectButton.OnClick += OnHouseSelected;
                
            }

            this.houseBuilding = building;

            // All confirm controls start hidden and appear only after an icon is clicked.
            this.chooseHouseLabel.gameObject.SetActive(false);
            this.selectButton.gameObject.SetActive(false);
            this.paidSelectButton.gameObject.SetActive(false);

            houseList = list;

            // ToList makes a new list, so houseList keeps the order passed in while the icons
            // follow the shuffled order.
            list = list.Shuffle().ToList();
            int xOffset = 215;
            int yOffset = -160;
            for (int i = 0; i < list.Count; i++)
            {
                GameObject houseItem = GameObject.Instantiate(houseIcon.gameObject);
                houseItem.transform.parent = content.transform;
                // Four columns 215 apart and rows stepping 160 down: icon 5 lands at x 215, y
                // -160.
                int x = xOffset * (i % 4);

                int y = yOffset * (int)Mathf.Floor(i / 4);
                houseItem.transform.localPosition = new Vector3(x, y, -30);
                list[i].order = i;
                houseItem.GetComponent<HouseIconBehaviour>().Init(list[i]);
                houseItem.GetComponent<HouseIconBehaviour>().OnClick += OnHouseSelected;
            }

            this.scrollableArea.ContentLength = this.scrollableArea.MeasureContentLength();
            this.transform.ChangeLayersRecursively("PopupLayer");
        }


        /// <summary>
        /// Confirm handler for both buttons: passes the highlighted house's VO to the building
        /// component.
        /// </summary>
        void OnHouseSelected()
        {
            if (this.selectedItem != null)
            {
                this.houseBuilding.HouseSelected(this.selectedItem.vo);
            }           
        }

        void OnHouseSelected(HouseIconBehaviour item)
        {
            if (this.selectedItem != null)
            {
                this.selectedItem.HideGlow();
            }
            item.ShowGlow();

            // The content length is zeroed before the new name and description are set, then
            // measured again after Commit, minus 50.
            this.scrollableArea.ContentLength = 0;

            this.nameTextMesh.text = item.vo.LocalizedName();
            // maxChars is set to the text length so the whole localized text is shown.
            this.nameTextMesh.maxChars = this.nameTextMesh.text.Length;

            this.description.text = item.vo.LocalizedDescription();
            this.description.maxChars = this.description.text.Length;
            this.description.Commit();

           this.scrollableArea.ContentLength = this.scrollableArea.MeasureContentLength() - 50;
            
            selectedItem = item;

            // Picking the house the user is already in hides every confirm control; any other
            // house shows the label plus the paid button if the user has a house, else the free
            // one.
            if (DataManager.Instance.Get<UserModel>().HouseId == item.vo.id)
            {
                this.chooseHouseLabel.gameObject.SetActive(false);
                this.paidSelectButton.gameObject.SetActive(false);
                this.selectButton.gameObject.SetActive(false);
            }
            else
            {
                this.chooseHouseLabel.gameObject.SetActive(true);
                if (DataManager.Instance.Get<UserModel>().HouseId > 0)
                {
                    this.paidSelectButton.gameObject.SetActive(true);
                }
                else
                {
                    this.selectButton.gameObject.SetActive(true);
                }
            }
        }
    }
}
