/*
 * Action attached to an FSM state, with init, enter, update and exit hooks and access to its
 * machine and state.
 */
using UnityEngine;
using PridaTor.FSM.States;

namespace PridaTor.FSM.Actions
{
	public interface IFSMStateAction
	{
		FSMSystem FSM { get; }
		FSMState State { get; }
		void OnInit ();
		void OnEnter ();
		void OnUpdate ();
		void OnExit (); 
	}
}
