using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using DG.Commands.Net;
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.Stats;
using DG.UI;
using DG.View.Mediator;
using DG.VO;

/// <summary>
/// Runs the actions of a tutorial step one after the other. An action that waits for the player
/// (WaitInput, ShowInfo, ShowOnBoarding, EnterName) ends when the expected input comes through one of the hooks
/// that the game calls (tap, build confirmed, block added, upgrade, shop category, train panel, unit produced, worker recruited).
/// When the last action has ended, ActionsCompleted is raised.
/// </summary>
public class ActionManager : MonoBehaviour
{
    /// <summary>
    /// The inputs a WaitInput action can wait for (its first parameter).
    /// </summary>
    private enum InputType
    {
        Tap,
        ConfirmBuild,
        BlockAdded,
        BuildingUpgrade,
        UpgradeComplete,
        ShopCategory,
        TrainPanel,
        UnitProduced,
        WorkerRecruited
    }

    public static ActionManager i;

    public event EventHandler ActionsCompleted;

    private Queue<ActionVO> actions = new Queue<ActionVO>();
    private ActionVO currentAction;
    private InputType expectedInput;
    private GameObject arrow;
    private NameInputBehavior nameInputPopup;

    private void Awake()
    {
        i = this;
    }

    /// <summary>
    /// Runs the actions of a step.
    /// </summary>
    public void ProcessActions(ActionVO[] stepActions)
    {
        actions = new Queue<ActionVO>(stepActions);
        NextAction();
    }

    /// <summary>
    /// Ends the current action (the onboarding screen and the popups call it when they close).
    /// </summary>
    public void ActionCompleted()
    {
        if (currentAction == null)
        {
            return;
        }

        if (arrow != null)
        {
            arrow.SetActive(false);
        }

        NextAction();
    }

    #region Input hooks

    /// <summary>
    /// A tap on a block while the tutorial runs.
    /// </summary>
    /// <returns>True when the game may handle the tap: it is the tap the current action waits for.</returns>
    public bool ReceiveTapInput(Block block)
    {
        if (!IsWaitingFor(InputType.Tap) || block == null)
        {
            return false;
        }

        if (block.Coords.X != IntParam(1) || block.Coords.Y != IntParam(2))
        {
            return false;
        }

        ActionCompleted();
        return true;
    }

    public void ConfirmBuildClicked()
    {
        ReceiveInput(InputType.ConfirmBuild);
    }

    public void OnBlockAdded()
    {
        ReceiveInput(InputType.BlockAdded);
    }

    public void BuildingUpgrade()
    {
        ReceiveInput(InputType.BuildingUpgrade);
    }

    public void UpgradeComplete()
    {
        ReceiveInput(InputType.UpgradeComplete);
    }

    public void ShopCategory()
    {
        ReceiveInput(InputType.ShopCategory);
    }

    public void OnTrainPanelInput()
    {
        ReceiveInput(InputType.TrainPanel);
    }

    /// <summary>
    /// A unit was produced: ends the wait once the units on the field reach the count asked for.
    /// </summary>
    public void UnitProduced(int unitsOnField)
    {
        if (IsWaitingFor(InputType.UnitProduced) && unitsOnField >= IntParam(1))
        {
            ActionCompleted();
        }
    }

    public void WorkerRecruited()
    {
        ReceiveInput(InputType.WorkerRecruited);
    }

    #endregion

    private void ReceiveInput(InputType input)
    {
        if (IsWaitingFor(input))
        {
            ActionCompleted();
        }
    }

    private bool IsWaitingFor(InputType input)
    {
        return currentAction != null && currentAction.Type == SystemAction.WaitInput && expectedInput == input;
    }

    private void NextAction()
    {
        if (actions.Count == 0)
        {
            currentAction = null;
            if (ActionsCompleted != null)
            {
                ActionsCompleted(this, EventArgs.Empty);
            }
            return;
        }

        currentAction = actions.Dequeue();
        Debug.Log("ActionManager - " + currentAction.Type);

        if (Run(currentAction))
        {
            NextAction();
        }
    }

    /// <summary>
    /// Runs an action.
    /// </summary>
    /// <returns>True when the action is over at once, false when it waits for the player.</returns>
    private bool Run(ActionVO action)
    {
        MapModel mapModel = DataManager.Instance.Get<MapModel>();

        switch (action.Type)
        {
            case SystemAction.MoveCamera:
                DungeonGame.Instance.mapGestures.FlyTo(mapModel.GetBlockPosition(IntParam(0), IntParam(1), 1), FloatParam(2));
                return true;

            case SystemAction.FocusBuilding:
                DungeonGame.Instance.mapGestures.FlyTo(mapModel.GetMainBlock(IntParam(0), IntParam(1)).Building.transform.position, FloatParam(2));
                return true;

            case SystemAction.ZoomCamera:
                DungeonGame.Instance.mapGestures.Scale = FloatParam(0);
                DungeonGame.Instance.mapGestures.idealScale = FloatParam(0);
                return true;

            case SystemAction.ShowArrow:
                ShowArrow(mapModel.GetBlockPosition(IntParam(0), IntParam(1), 1));
                return true;

            case SystemAction.ShowInfo:
                PopupManager.Instance.OkClicked += OnPopupOkClicked;
                PopupHelper.DisplayText(PopupManager.PopupButton.Ok, Language.Get(action.Params[1]), Language.Get(action.Params[0]));
                return false;

            case SystemAction.ShowOnBoarding:
                Instantiate(Resources.Load("Prefabs/Popups/OnBoarding"));
                return false;

            case SystemAction.EnterName:
                ShowNamePopup();
                return false;

            case SystemAction.WaitInput:
                expectedInput = (InputType)Enum.Parse(typeof(InputType), action.Params[0]);
                return false;

            case SystemAction.ToggleHud:
                ((HudMediator)FindObjectOfType(typeof(HudMediator))).ToggleButtons(bool.Parse(action.Params[0]));
                return true;

            case SystemAction.FollowWorker:
                UnitModel unitModel = DataManager.Instance.Get<UnitModel>();
                if (unitModel.Workers.Count > 0)
                {
                    DungeonGame.Instance.mapGestures.FlyTo(unitModel.Workers[0].transform.position, FloatParam(0));
                }
                return true;

            case SystemAction.DeselectBuilding:
                DungeonGame.FSM.SendEvent("OnEditModeExit");
                return true;

            case SystemAction.ClosePopup:
                PopupManager.Instance.Close();
                return true;

            case SystemAction.SaveTutorialProgress:
                new UpdateTutorialStepCommand(IntParam(0)).Execute();
                return true;

            case SystemAction.SpawnUnit:
                UserModel userModel = DataManager.Instance.Get<UserModel>();
                mapModel.AddTroop(mapModel.GetBlock(IntParam(1), IntParam(2)), IntParam(0), userModel.UserId, false, false);
                return true;

            case SystemAction.LogEvent:
                FieldInfo analyticsEvent = typeof(AnalyticsManagerEvents).GetField(action.Params[0], BindingFlags.Public | BindingFlags.Static);
                AnalyticsManager.i.LogEvent((AnalyticsVO)analyticsEvent.GetValue(null));
                return true;
        }

        return true;
    }

    private void ShowArrow(Vector3 position)
    {
        if (arrow == null)
        {
            arrow = (GameObject)Instantiate(Resources.Load("Prefabs/TutorialArrow"));
        }
        arrow.transform.position = position;
        arrow.SetActive(true);
    }

    private void ShowNamePopup()
    {
        GameObject content = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/NameInput"));
        nameInputPopup = content.GetComponent<NameInputBehavior>();
        nameInputPopup.OnComplete += OnNameInputComplete;
        PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.None, Language.Get("WF_POPUP_TITLE_11"), content);
    }

    private void OnNameInputComplete()
    {
        nameInputPopup.OnComplete -= OnNameInputComplete;
        PopupManager.Instance.Close();
        ActionCompleted();
    }

    private void OnPopupOkClicked(object sender, EventArgs e)
    {
        PopupManager.Instance.OkClicked -= OnPopupOkClicked;
        ActionCompleted();
    }

    private int IntParam(int index)
    {
        return int.Parse(currentAction.Params[index]);
    }

    private float FloatParam(int index)
    {
        return index < currentAction.Params.Length ? float.Parse(currentAction.Params[index], System.Globalization.CultureInfo.InvariantCulture) : 0f;
    }
}
