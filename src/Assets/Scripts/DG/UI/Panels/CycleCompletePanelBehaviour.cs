/*
 * Shows the carry-over totals from a CycleCompleteReponse and counts down to the next cycle once
 * per second. The start button stays hidden until the countdown reaches zero. At that point the
 * info text is hidden and the button appears, and clicking it closes the popup and reloads the
 * game. The click handler is attached only while the panel is enabled.
 */
namespace DG.UI.Panels
{
	using Core;
	using DataStructures;
	using Utils;
    using System;
    using UnityEngine;

	public class CycleCompletePanelBehaviour : DGBehaviour
	{
	    public tk2dTextMesh		nextCycleTimerLabel;
		public tk2dTextMesh		carryOverGemsLabel;
		public tk2dTextMesh		carryOverPVELabel;
		public tk2dTextMesh		carryOverWorkersLabel;
		public tk2dTextMesh		carryOverQuestsLabel;
		public tk2dTextMesh		carryOverFriendsLabel;
		public tk2dTextMesh		carryOverLikesLabel;
        public tk2dUIItem       startButton;

        public GameObject       infoTextZone;

        private int             remainingTime;

        void Awake()
        {
            remainingTime = 0;
        }

	    private void OnEnable()
	    {
            startButton.OnClick += OnStartButtonClick;
        }

	    private void OnDisable()
	    {
	        startButton.OnClick -= OnStartButtonClick;
        }

	    private void OnStartButtonClick()
	    {
	        PopupManager.Instance.Close();
	        GameManager.Instance.ReloadGame();
	    }

	    public void Init(CycleCompleteReponse cycleCompleteReponse)
	    {
	        remainingTime = cycleCompleteReponse.RemainingTime;
	        // Runs UpdateCycleTimer at once and then every second until that method cancels
	        // itself.
	        InvokeRepeating("UpdateCycleTimer", 0, 1);
	        startButton.gameObject.SetActive(false);

            // Resources[0] supplies the gem count, so the array must have at least one element.
            carryOverGemsLabel.text = string.Format(Language.Get("WFC_GENERAL_UI_9"), cycleCompleteReponse.Resources[0]);
            carryOverPVELabel.text = string.Format(Language.Get("WFC_GENERAL_UI_12"), cycleCompleteReponse.PVEsCount);
            carryOverWorkersLabel.text = string.Format(Language.Get("WFC_GENERAL_UI_10"), cycleCompleteReponse.WorkersCount);
            carryOverQuestsLabel.text = string.Format(Language.Get("WFC_GENERAL_UI_13"), cycleCompleteReponse.QuestsCount);
            carryOverFriendsLabel.text = Language.Get("WFC_GENERAL_UI_11");
            carryOverLikesLabel.text = string.Format(Language.Get("WFC_GENERAL_UI_14"), cycleCompleteReponse.LikesCount);
        }

	    /// <summary>
	    /// The span is taken before the decrement, so the label shows the value for this tick. With
	    /// remainingTime 2, the ticks show 2 s, then 1 s, then 0 s, and the last tick cancels the
	    /// repeat and reveals the start button.
	    /// </summary>
	    private void UpdateCycleTimer()
	    {
	        int timeMinutes = 0;
	        int timeSeconds = 0;
	        TimeSpan remainingTimeSpan = TimeSpan.FromSeconds(remainingTime);
	        if (remainingTime > 0)
	        {
	            timeMinutes = (int)remainingTimeSpan.TotalMinutes;
	            timeSeconds = remainingTimeSpan.Seconds;
	            remainingTime--;
	        }
	        else
	        {
	            // Also runs when Init was given zero or a negative time, so the button appears on
	            // the first tick.
	            CancelInvoke("UpdateCycleTimer");
	            startButton.gameObject.SetActive(true);
	            infoTextZone.SetActive(false);
	        }

	        nextCycleTimerLabel.text = Utils.FormatTimeSpan(remainingTimeSpan);
	    }
	}
}
