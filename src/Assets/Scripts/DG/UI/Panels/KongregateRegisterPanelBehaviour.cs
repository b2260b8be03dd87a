/*
 * Opens the Kongregate registration box when the login button is clicked, subscribing only while
 * the panel is enabled so the handler is attached once per enable.
 */
using UnityEngine;
using DG.Core;
using Zenrorel.Net.Auth.Kongregate;
using Zenrorel.Core;

namespace DG.UI.Panels
{
    public class KongregateRegisterPanelBehaviour : DGBehaviour
    {
        public tk2dUIItem loginButton;

        void OnEnable()
        {
            this.loginButton.OnClick += OnLoginButtonClick;
        }

        void OnDisable()
        {
            this.loginButton.OnClick -= OnLoginButtonClick;
        }

        void OnLoginButtonClick()
        {
            KongregateApi.Instance.ShowRegistrationBox();
        }
    }
}
