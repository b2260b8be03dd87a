// Stand-in for PlayMaker's PlayMakerFSM component (global namespace): runs an Fsm on its GameObject.
// The host builds the graph in code (AddState, AddTransition, StartState), as the FSM asset did.
// Start enters the start state; each frame the unfinished actions of the active state get OnUpdate;
// disabling the component leaves the active state (OnExit), enabling it again restarts from the start state.
// An instantiated clone gets its own copy of the graph and of its actions.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    private Fsm fsm;
    private bool started;

    public Fsm Fsm
    {
        get
        {
            if (fsm == null)
            {
                fsm = new Fsm(this);
            }
            return fsm;
        }
    }

    public string StartState
    {
        get { return Fsm.StartState; }
        set { Fsm.StartState = value; }
    }

    public string ActiveStateName
    {
        get { return Fsm.ActiveStateName; }
    }

    public void AddState(string name, params FsmStateAction[] actions)
    {
        Fsm.AddState(name, actions);
    }

    public void AddTransition(string fromState, string eventName, string toState)
    {
        Fsm.AddTransition(fromState, eventName, toState);
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    private void Awake()
    {
        started = false;
        if (fsm != null)
        {
            fsm = fsm.CopyFor(this);
        }
    }

    private void OnEnable()
    {
        if (started)
        {
            Fsm.Start();
        }
    }

    private void Start()
    {
        started = true;
        Fsm.Start();
    }

    private void Update()
    {
        Fsm.Update();
    }

    private void OnDisable()
    {
        Fsm.Stop();
    }
}
