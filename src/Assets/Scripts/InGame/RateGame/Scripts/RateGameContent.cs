/*
 * Content for the rate-the-game popup that shows the configured reward in its texts and, once Init
 * has supplied the current time, wires its two buttons. Declining pushes the next prompt one day
 * ahead. Accepting runs RateCommand; when it completes, the handler sets the next prompt after the
 * configured delay, closes the popup and opens the store page.
 */
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.UI;
using DG.Commands.Net;
using DG.Utils;

public class RateGameContent : MonoBehaviour {

    public tk2dTextMesh text;
    public tk2dUIItem yesButton;
    public tk2dTextMesh yesButtonText1;
    public tk2dTextMesh yesButtonText2;
    public tk2dUIItem noButton;

    private int now;

    void Awake()
    {
        text.text = string.Format( Language.Get("WF_OS_RATE_2"), DataManager.Instance.Get<ConfigModel>().GameConfig.RateMeReward);
        text.maxChars = text.text.Length;

        yesButtonText1.text = Language.Get("WF_OS_RATE_3");
        yesButtonText2.text = string.Format( Language.Get("WF_OS_RATE_3_BIS"), DataManager.Instance.Get<ConfigModel>().GameConfig.RateMeReward);
    }

    /// <summary>
    /// The buttons have no handlers until this runs; PopupHelper.DisplayRateGame calls it right
    /// after instantiating the prefab. The value is the base for the next prompt time.
    /// </summary>
    public void Init(int now)
    {
        this.now = now;

        yesButton.OnClick += YesClicked;
        noButton.OnClick += NoClicked;
    }

    void OnDestroy()
    {
        yesButton.OnClick -= YesClicked;
        noButton.OnClick -= NoClicked;
    }

    private void NoClicked()
    {
        // 24*60*60 = 86400, one day when now is in seconds.
        PlayerConfig.Instance.NextRatePopupPrompt = now + 24*60*60;
        PopupManager.Instance.CloseButtonClicked();
    }

    private void YesClicked()
    {
        RateCommand command = new RateCommand();
        command.Completed += rateCommand_Completed;
        command.Execute();
    }

    void rateCommand_Completed(object sender, System.EventArgs e)
    {
        (sender as RateCommand).Completed -= rateCommand_Completed;

        // Uses the configured delay, not NoClicked's one day. The popup closes before the external
        // page opens.
        PlayerConfig.Instance.NextRatePopupPrompt = now + DataManager.Instance.Get<ConfigModel>().GameConfig.RateMePopupDelay;
        PopupManager.Instance.CloseButtonClicked();

        DG.Utils.Utils.OpenURL("https://play.google.com/store/apps/details?id=com.example.strategy.winterforts");

    }
    
}
