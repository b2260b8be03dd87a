/*
 * Transition that moves the state machine to TargetState when the named event fires.
 */
using PridaTor.FSM.States;

namespace PridaTor.FSM.Actions
{
	public interface IFSMTransition
	{
		string EventName { get; }
		FSMState TargetState { get; }
	}
}
