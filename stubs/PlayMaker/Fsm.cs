// Stand-in for PlayMaker's Fsm (HutongGames.PlayMaker): the state machine run by a PlayMakerFSM.
// The graph (states, actions, transitions) came from FSM assets that are not in the source: the host adds it
// through PlayMakerFSM.AddState/AddTransition.
// Entering a state calls OnEnter of its actions in order; an event sent while entering leaves the state at once
// (the remaining actions are not entered). When every action of the active state has called Finish(), the
// FINISHED event is sent. Leaving a state calls OnExit of the actions that were entered.
// An event sent before the FSM has started (a script's Init right after Instantiate, before the component's Start)
// is held and followed once the start state is entered.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        private readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
        private readonly List<string> heldEvents = new List<string>();
        private FsmState enteringState;
        private int switchCount;
        private bool started;

        public Fsm(PlayMakerFSM component)
        {
            FsmComponent = component;
        }

        public PlayMakerFSM FsmComponent { get; private set; }

        public GameObject GameObject
        {
            get { return FsmComponent != null ? FsmComponent.gameObject : null; }
        }

        public string StartState { get; set; }

        public FsmState ActiveState { get; private set; }

        public string ActiveStateName
        {
            get { return ActiveState != null ? ActiveState.Name : null; }
        }

        public void AddState(string name, FsmStateAction[] actions)
        {
            FsmState state = new FsmState(name, actions);
            foreach (FsmStateAction action in actions)
            {
                action.Fsm = this;
                action.State = state;
            }
            states[name] = state;
            if (StartState == null)
            {
                StartState = name;
            }
        }

        public void AddTransition(string fromState, string eventName, string toState)
        {
            states[fromState].Transitions[eventName] = toState;
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null)
            {
                Event(fsmEvent.Name);
            }
        }

        public void Event(string eventName)
        {
            if (ActiveState == null)
            {
                if (!started)
                {
                    heldEvents.Add(eventName);
                }
                return;
            }
            string target;
            // Only the active state's own transitions are looked up here; PlayMaker also follows
            // global transitions, which fire from any state.
            if (!ActiveState.Transitions.TryGetValue(eventName, out target))
            {
                return;
            }
            SwitchState(states[target]);
        }

        internal void Start()
        {
            if (ActiveState == null && StartState != null)
            {
                started = true;
                SwitchState(states[StartState]);
                List<string> events = new List<string>(heldEvents);
                heldEvents.Clear();
                foreach (string eventName in events)
                {
                    Event(eventName);
                }
            }
        }

        internal void Stop()
        {
            ExitActiveState();
        }

        internal void Update()
        {
            FsmState state = ActiveState;
            if (state == null)
            {
                return;
            }
            int switches = switchCount;
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Finished)
                {
                    action.OnUpdate();
                }
                if (switchCount != switches)
                {
                    return;
                }
            }
        }

        internal void ActionFinished(FsmStateAction action)
        {
            if (action.State == ActiveState && ActiveState != enteringState && AllFinished(ActiveState))
            {
                Event(FsmEvent.Finished);
            }
        }

        // A copy of the graph with fresh actions for another PlayMakerFSM (an instantiated clone):
        // FsmFloat variables shared by the actions stay shared inside the copy.
        internal Fsm CopyFor(PlayMakerFSM component)
        {
            Fsm copy = new Fsm(component);
            copy.StartState = StartState;
            Dictionary<object, object> variables = new Dictionary<object, object>();
            foreach (FsmState state in states.Values)
            {
                FsmStateAction[] actions = new FsmStateAction[state.Actions.Length];
                for (int i = 0; i < actions.Length; i++)
                {
                    actions[i] = CopyAction(state.Actions[i], variables);
                }
                copy.AddState(state.Name, actions);
                foreach (KeyValuePair<string, string> transition in state.Transitions)
                {
                    copy.AddTransition(state.Name, transition.Key, transition.Value);
                }
            }
            return copy;
        }

        private static FsmStateAction CopyAction(FsmStateAction action, Dictionary<object, object> variables)
        {
            FsmStateAction copy = action.Copy();
            copy.Entered = false;
            copy.Finished = false;
            for (System.Type type = copy.GetType(); type != typeof(FsmStateAction); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType != typeof(FsmFloat))
                    {
                        continue;
                    }
                    FsmFloat variable = (FsmFloat)field.GetValue(copy);
                    if (variable == null)
                    {
                        continue;
                    }
                    object shared;
                    if (!variables.TryGetValue(variable, out shared))
                    {
                        shared = new FsmFloat(variable.Value);
                        variables[variable] = shared;
                    }
                    field.SetValue(copy, shared);
                }
            }
            return copy;
        }

        private void SwitchState(FsmState state)
        {
            ExitActiveState();
            switchCount++;
            int switches = switchCount;
            ActiveState = state;
            enteringState = state;
            foreach (FsmStateAction action in state.Actions)
            {
                action.Finished = false;
                action.Entered = false;
            }
            foreach (FsmStateAction action in state.Actions)
            {
                action.Entered = true;
                action.OnEnter();
                if (switchCount != switches)
                {
                    return;
                }
            }
            enteringState = null;
            if (AllFinished(state))
            {
                Event(FsmEvent.Finished);
            }
        }

        private void ExitActiveState()
        {
            FsmState state = ActiveState;
            if (state == null)
            {
                return;
            }
            ActiveState = null;
            enteringState = null;
            foreach (FsmStateAction action in state.Actions)
            {
                if (action.Entered)
                {
                    action.Entered = false;
                    action.OnExit();
                }
            }
        }

        private static bool AllFinished(FsmState state)
        {
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Finished)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
