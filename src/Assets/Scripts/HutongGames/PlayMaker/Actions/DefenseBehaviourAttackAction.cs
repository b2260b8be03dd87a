namespace HutongGames.PlayMaker.Actions
{
    using System;
    using System.Collections.Generic;
    using DG.Gameplay;
    using DG.UI;

    /// <summary>
    /// Runs one attack on the unit's current target. Target-destroyed and enemy-out events that
    /// come before the first hit are held back and sent after it.
    /// </summary>
    [ActionCategory("DungeonPark/Items/Units")]
    public class DefenseBehaviourAttackAction : FsmStateAction
    {
        /// <summary>
        /// Movement success flag.
        /// </summary>
        /// <remarks>Target destroyed and Enemy out may occur but move animation stops when reachable distance is reached so we need to store these events.</remarks>
        private bool movementEnded;
        /// <summary>
        /// Events raised before the first TargetHit, replayed in arrival order once the hit lands.
        /// </summary>
        private Queue<FsmEvent> eventsToSend;

        private UnitBehaviour unit;

        public FsmEvent targetDestroyedEvent;
        public FsmEvent enemyOutEvent;
        
        public override void OnEnter()
        {
            //Get unit owner
            unit = Owner.GetComponent<UnitBehaviour>();
            eventsToSend = new Queue<FsmEvent>();

            movementEnded = false;

            //Listen unit events
            unit.OffensiveComponent.TargetDestroyed += OnTargetDestroyed;
            unit.OffensiveComponent.TargetHit += OnOffensiveComponentAttackMovementEnded;
            unit.EnnemyOutOfAttackRange += OnEnnemyOut;

            // An out-of-range target is cleared and the state leaves through enemyOutEvent without
            // attacking.
            if (unit.DetectionComponent.InAttackRange(unit.OffensiveComponent.Target))
            {
                //Start attack
                unit.OffensiveComponent.Attack();                
            }
            else
            {
                unit.ShowInterogativeIcon();

                unit.OffensiveComponent.Target = null;

                Fsm.Event(enemyOutEvent);
            }

            //Exit state
            Finish();
        }        

        /// <summary>
        /// Bound to TargetHit. Replays deferred events, then sets the flag so later events go
        /// straight to the FSM.
        /// </summary>
        void OnOffensiveComponentAttackMovementEnded(object sender, EventArgs e)
        {
            //When attack finished recheck conditions
            foreach (FsmEvent fsmEvent in eventsToSend)
            {
                Fsm.Event(fsmEvent);
            }

            //Change flag; Next time no need to wait for attack.
            movementEnded = true;
        }

        public override void OnExit()
        {
            //Remove listeners from unit events
            unit.OffensiveComponent.TargetDestroyed -= OnTargetDestroyed;
            unit.OffensiveComponent.TargetHit -= OnOffensiveComponentAttackMovementEnded;
            unit.EnnemyOutOfAttackRange -= OnEnnemyOut;
        }

        private void OnTargetDestroyed(object sender, EventArgs e)
        {
            //Remove attack reference
            unit.OffensiveComponent.Target = null;

            // Before the first hit the event is deferred, not sent.
            if(movementEnded)
            {
                //Send target destroyed event
                Fsm.Event(targetDestroyedEvent);    
            }
            else
            {
                eventsToSend.Enqueue(targetDestroyedEvent);
            }
        }

        private void OnEnnemyOut(object sender, ItemEventArgs e)
        {
            //Stop unit attack
            unit.OffensiveComponent.CancelAttack(false);

            //Remove attack reference
            unit.OffensiveComponent.Target = null;

            // Same deferral rule as OnTargetDestroyed.
            if (movementEnded)
            {
                //Notify FSM that ennemy is out
                Fsm.Event(enemyOutEvent);
            }
            else
            {
                eventsToSend.Enqueue(enemyOutEvent);
            }
        }
    }
}
