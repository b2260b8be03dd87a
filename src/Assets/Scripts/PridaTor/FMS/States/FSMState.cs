namespace PridaTor.FSM.States
{
    /// <summary>
    /// A state of an FSMSystem, as seen by its actions and transitions.
    /// </summary>
    public class FSMState
    {
    }
}
