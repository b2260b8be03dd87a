/*
 * Shows a localized message with a one-second countdown to the end of the cycle, then reveals the
 * popup's OK button, which reloads the game. Awake reads the remaining seconds from the server
 * model and starts the repeating tick. Each tick formats the value and counts it down; at zero it
 * stops itself and hooks OK.
 */
using UnityEngine;
using DG.UI;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.Utils;
using System;

namespace DG.UI
{
    public class PreventCycleConnectionContentBehaviour : MonoBehaviour
    {

        public tk2dTextMesh text;

        public tk2dTextMesh timer;

        private int remainingTime;

        void Awake()
        {
            ServerModel model = DataManager.Instance.Get<ServerModel>();
            string txt = Language.Get("WFC_POPUP_CONTENT_3");
            text.text = txt;
            text.maxChars = txt.Length;
            // Clamped at zero, so a cycle that has already ended starts at 0 and unlocks OK on the
            // first tick.
            remainingTime = Mathf.Max(0, model.Cycle.EndTime - model.UTCTime);

            InvokeRepeating("UpdateCycleTimer", 0, 1f);
        }

        private void UpdateCycleTimer()
        {
            // Taken before the decrement, so a start of 3 shows 3, 2, 1, 0 on the ticks at 0, 1, 2
            // and 3 seconds.
            TimeSpan timeToDisplay = TimeSpan.FromSeconds(remainingTime);

            if (remainingTime > 0)
            {
                remainingTime--;
            }
            else
            {
                CancelInvoke("UpdateCycleTimer");
                // OK starts hidden because PopupHelper shows this content with no buttons.
                // PopupManager closes the popup before it raises OkClicked.
                PopupManager.Instance.OkClicked += OnOkClicked;
                PopupManager.Instance.EnableButtons(PopupManager.PopupButton.Ok, true);
            }


            timer.text = Utils.Utils.FormatTimeSpan(timeToDisplay);
        }

        private void OnOkClicked(object sender, System.EventArgs e)
        {
            GameManager.Instance.ReloadGame();
        }
    }
}
