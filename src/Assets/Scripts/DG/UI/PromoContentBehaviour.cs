/*
 * Content for a promo-code popup. The OK button sends the typed code through RedeemACodeCommand,
 * and one of two callbacks reports the outcome as a system message and closes the popup. On
 * success the server's resource array replaces the user's resources. The click handler is attached
 * in Awake and removed in OnDestroy.
 */
using UnityEngine;
using tk2dRuntime;
using tk2dRuntime.TileMap;
using Zenrorel.Core;
using DG.UI;
using DG.Core;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Net;
using Zenrorel;
using DG.Commands.Net;
using DG.Utils;
using Zenrorel.IO;

namespace DG.UI
{
    public class PromoContentBehaviour : MonoBehaviour
    {
        public tk2dUIItem okButton;
        public tk2dUITextInput input;
        // Use this for initialization

        void Awake()
        {
            okButton.OnClick += OnClick;
        }

        void OnClick()
        {
            RedeemACodeCommand command = new RedeemACodeCommand(input.Text, OnRedeemSuccess, OnRedeemError);
            command.Execute();
        }

        void OnRedeemSuccess(CommandResponse response)
        {
            RedeemResult result = StringSerializationAPI.Deserialize<RedeemResult>(response.OriginalData);
            // The gain is the first returned resource minus the user's current Diamond count, read
            // before SetResources updates the model; with 50 held and 80 returned, the message
            // shows 30.
            string text = string.Format(Language.Get("WF_ALERT_POSITIVE_17"), result.Resources[0] - DataManager.Instance.Get<UserModel>().GetResource(Resource.Diamond));
            DataManager.Instance.Get<GameModel>().DisplayMessage(text, SystemMessageType.Positive);

            DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
            PopupManager.Instance.CloseButtonClicked();
        }

        void OnRedeemError(string error)
        {
            // The error string is used as a language key, so the server's error code selects the
            // localized text.
            DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get(error), SystemMessageType.Negative);

            PopupManager.Instance.CloseButtonClicked();
        }


        void OnDestroy()
        {
            okButton.OnClick -= OnClick;
        }
    }
}
