/*
 * Shows one selectable house icon: Init stores the HouseVO, sets sprite "house_<id>" and starts
 * with the glow hidden, and each button click is forwarded as OnClick with this icon as the
 * argument. ShowGlow and HideGlow toggle the highlight.
 */
using System;
using UnityEngine;
using DG.Core;
using DG.VO;

namespace DG.UI.Panels.Components
{
	public class HouseIconBehaviour : DGBehaviour
	{
		public event Action<HouseIconBehaviour> OnClick;

		public tk2dUIItem button;
		public tk2dSprite icon;
		public tk2dSprite glow;

		public HouseVO vo;

		public void Init(HouseVO vo)
		{
			this.vo = vo;
			this.button.OnClick += Click;

			this.icon.SetSprite("house_"+vo.id);

			this.HideGlow();
		}

		public void Click()
		{
			if(this.OnClick != null)
				this.OnClick(this);
		}

		private void OnDestroy()
		{
			this.button.OnClick -= Click;
			this.OnClick = null;
		}

		public void ShowGlow()
		{
			this.glow.gameObject.SetActive(true);
		}

		public void HideGlow()
		{
			this.glow.gameObject.SetActive(false);
		}
	}
}
