/*
 * Runs one expedition button. init stores the expedition and the player's level, and Refresh fills
 * in the name, icon, duration and price. Refresh then wires the button by level: it either raises
 * ExpeditionSelected with the stored expedition, or shows a negative message with the required
 * level and the name of building VO 13. OnDestroy drops every ExpeditionSelected listener.
 */
using System;
using UnityEngine;
using DG.Core;
using DG.VO;
using DG.Model;

namespace DG.View.ButtonBehaviour
{
	public class ExpeditionButtonBehaviour : DGBehaviour
	{
		public delegate void ExpeditionSelectedHandler(object sender, ExpeditionSelectedEventArgs args);

		public event ExpeditionSelectedHandler ExpeditionSelected;

		public tk2dTextMesh infoLabel;
		public tk2dTextMesh timeLbl;
		public tk2dTextMesh priceLbl;
		public tk2dUIItem button;
		public tk2dSprite priceIcon;
		public GameObject icon;
		public tk2dTextMesh nameLabel;

		private ExpeditionVO data;
		private int level;		

		void OnExpeditionSelected()
		{
			if (ExpeditionSelected!=null)
				ExpeditionSelected(this,new ExpeditionSelectedEventArgs(data));
		}

		void ExpeditionNotAvailable()
		{
			DataManager.Instance.Get<GameModel>().DisplayMessage(
				string.Format(Language.Get("WF_PANEL_CONTENT_3"),data.RequiredHatcheryLevel,DataManager.Instance.Get<GameModel>().Get<BuildingVO>(13).LocalizedName()),
				SystemMessageType.Negative);
		}

		public void init(ExpeditionVO vo, int level)
		{
			data = vo;
			this.level = level;
			Refresh();
		}

		public void Refresh()
		{
			nameLabel.text = data.LocalizedName();
			icon.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Textures/expedition_" + data.id + "_small");
			timeLbl.text = Utils.Utils.FormatTimeSpan(System.TimeSpan.FromSeconds(data.Time));
			// Every resource index with a positive cost overwrites the icon and label, so the last
			// one wins. For example, Cost {0, 250, 0} shows resourceIcons[1] and the ToPrice text
			// of 250.
			for(int i=0;i<data.Cost.Length;i++)
			{
				if (data.Cost[i]>0)
				{
					priceIcon.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[i].spriteId);
					priceLbl.text = data.Cost[i].ToPrice();
				}
			}
			// A level equal to the requirement counts as met. With level 3 and
			// RequiredHatcheryLevel 4 the button is greyed out and explains the requirement.
			if (level>=data.RequiredHatcheryLevel)
				Activate();
			else
				Deactivate();
		}

		void Deactivate()
		{
			icon.GetComponent<SpriteRenderer>().color = new Color(0.5f,0.5f,0.5f);
			infoLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_3"),data.RequiredHatcheryLevel,DataManager.Instance.Get<GameModel>().Get<BuildingVO>(13).LocalizedName());
			infoLabel.gameObject.SetActive(true);
			button.OnClick += ExpeditionNotAvailable;
		}

		void Activate()
		{
			infoLabel.gameObject.SetActive(false);
			button.OnClick += OnExpeditionSelected;
		}

		void OnDestroy()
		{
			ExpeditionSelected = null;
			button.OnClick -= OnExpeditionSelected;
		}
	}
}
