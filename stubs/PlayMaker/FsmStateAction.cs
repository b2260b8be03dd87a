// Stand-in for PlayMaker's FsmStateAction (HutongGames.PlayMaker): the base of every action run by a state.
// The owning Fsm calls OnEnter when its state is entered, OnUpdate each frame until Finish() is called,
// and OnExit when the state is left.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }

        public FsmState State { get; internal set; }

        public GameObject Owner
        {
            get { return Fsm != null ? Fsm.GameObject : null; }
        }

        public bool Finished { get; internal set; }

        internal bool Entered { get; set; }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        public void Finish()
        {
            Finished = true;
            Fsm.ActionFinished(this);
        }

        internal FsmStateAction Copy()
        {
            return (FsmStateAction)MemberwiseClone();
        }
    }
}
