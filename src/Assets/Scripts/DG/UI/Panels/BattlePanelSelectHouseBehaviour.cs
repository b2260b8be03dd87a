/*
 * Rebuilds the grid of house tiles for PVP target selection. It clears old tiles and collects
 * every house except the user's own. When the user belongs to a house (HouseId > 0), it adds a
 * houseless entry with id -1. The list is sorted by id and laid out four per row.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Core;
using DG.Model;
using DG.VO;

namespace DG.UI.Panels
{
    public class BattlePanelSelectHouseBehaviour : DGBehaviour
	{
		public BattlePanelHouseItemBehaviour itemPrefab;
        public GameObject content;

        UserModel userModel;
		
		/// <summary>
		/// Called at the start of Init so reopening the panel doesn't stack tiles.
		/// </summary>
		void CleanContent()
		{
			foreach (Transform child in content.transform) 
			{
				Destroy(child.gameObject);
			}
		}
		
		public void Init()
		{
			CleanContent();
			userModel = DataManager.Instance.Get<UserModel>();
			
			List<HouseVO> list = new List<HouseVO>();
            if (userModel.HouseId > 0)
            {
                HouseVO houselessVo = new HouseVO();
                houselessVo.Name = "WF_HOUSE_NAME_10";
                houselessVo.id = -1;
                list.Add(houselessVo);
            }
			var houses = DataManager.Instance.Get<GameModel>().Get<HouseVO>();
			foreach (var house in houses)
			{
				if (house.Value.id != userModel.HouseId)
				{
					list.Add((HouseVO)house.Value);
				}
			}
			
			// Ascending id order, so the houseless entry -1 comes first when present.
			list.Sort(delegate(HouseVO x, HouseVO y) {
			      	return x.id.CompareTo(y.id);
			  });
			
			int width = 165;
			int height = -118;
			for (int i = 0; i < list.Count; i++) 
			{
                GameObject instance = Instantiate(itemPrefab.gameObject);
                instance.transform.parent = content.transform;
				// Columns are 165 apart and rows 118 down: i=5 gives x=165, y=-118.
				int x = width * (i % 4);
                int y = height * (int)Mathf.Floor(i / 4);
                instance.transform.localPosition = new Vector3(x, y, -30);
                // order is set to the sorted position before the tile initializes.
                list[i].order = i;
                instance.GetComponent<BattlePanelHouseItemBehaviour>().Init(list[i]);
			}
		}
    }
}
