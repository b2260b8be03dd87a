/*
 * Relays a tap on the attack button to OnClick listeners and then closes the current popup; the
 * handler unsubscribes itself first, so any later tap runs nothing.
 */
using DG.Gameplay;
using DG.Model;

using System;

using UnityEngine;

namespace DG.UI
{
	public class BarbarianContentBehaviour : MonoBehaviour
	{
		public event Action OnClick;

		public tk2dUIItem AttackButton;

		// Use this for initialization
		void Start ()
		{
			AttackButton.OnClick += OnAttackClicked;
		}
		
		private void OnAttackClicked ()
		{
			AttackButton.OnClick -= OnAttackClicked;
			ProcessClick ();
			PopupManager.Instance.Close ();
		}
		
		private void ProcessClick ()
		{
			if (OnClick != null)
			{
				OnClick ();
			}
		}

		void OnDestroy ()
		{
			AttackButton.OnClick -= OnAttackClicked;
			OnClick = null;
		}
	}
}
