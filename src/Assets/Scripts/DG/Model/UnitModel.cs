/*
 * Tracks every unit on the map, split by owner and by kind, and raises events when units come and
 * go or when workers change task. AddUnit and RemoveUnit are the only paths that fill the lists.
 * Each unit is classed as the main user's or the opponent's by comparing its owner id with
 * MainUserId, and workers are kept apart from troops. The getters that take a user id pick between
 * the two sides, so any id other than MainUserId gets the opponent's view. InitModel must run
 * before any other call, since it creates the lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrorel.Core;
using DG.DataStructures;
using DG.Gameplay;
using DG.Gameplay.Items.Units;
using System.Linq;

namespace DG.Model
{
    public class UnitModel : BaseModel
    {
        private UserModel userModel;

        /// <summary>
        /// Troops are non-worker units. The four side lists are live and handed out as they are by
        /// the getters below, so callers see later additions and removals.
        /// </summary>
        private IList<UnitBehaviour> userTroops;
        private IList<UnitBehaviour> enemyTroops;
        /// <summary>
        /// The unit lists hold both troops and workers of one side, unlike the troop lists, which
        /// never receive workers.
        /// </summary>
        private IList<UnitBehaviour> userUnits;
        private IList<UnitBehaviour> enemyUnits;

        public UnitModel()
        {
        }

        public event EventHandler<AddTroopEventArgs> TroopAdded;
        public event EventHandler<AddTroopEventArgs> TroopRemoved;
        public event EventHandler WorkerAdded;
        public event EventHandler WorkerRemoved;
        public event EventHandler WorkerActionChanged;

        /// <summary>
        /// Owner id that counts as the user when sorting units. It must be set before AddUnit,
        /// since a unit added while it is wrong lands on the other side.
        /// </summary>
        public string MainUserId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets all units spawned on the map.
        /// </summary>
        /// <value>All units.</value>
        public IList<UnitBehaviour> Units
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the workers.
        /// </summary>
        /// <value>The workers.</value>
        public IList<WorkerBehaviour> Workers
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the troops spawned in the current user's house.
        /// </summary>
        /// <value>The house troops.</value>
        public List<UnitBehaviour> HouseTroops
        {
            get;
            private set;
        }

        public override void InitModel()
        {
            this.userTroops = new List<UnitBehaviour>();
            this.enemyTroops = new List<UnitBehaviour>();
            this.userUnits = new List<UnitBehaviour>();
            this.enemyUnits = new List<UnitBehaviour>();

            this.Units = new List<UnitBehaviour>();
            this.Workers = new List<WorkerBehaviour>();
            this.HouseTroops = new List<UnitBehaviour>();
        }

        public void AddUnit(UnitBehaviour unit)
        {
            // Workers also join the Workers list and their side's unit list, but never a troop
            // list, and they raise WorkerAdded with no payload.
            if (unit is WorkerBehaviour)
            {
                this.Workers.Add(unit as WorkerBehaviour);
                if (unit.StatsComponent.ownerId == this.MainUserId)
                {
                    this.userUnits.Add(unit);
                }
                else
                {
                    this.enemyUnits.Add(unit);
                }

                this.Units.Add(unit);
                this.OnWorkerAdded();
            }
            else
            {
                // Only the main user's troops whose category is HouseTroop enter HouseTroops;
                // opponent house troops stay only in the enemy lists.
                if (unit.StatsComponent.ownerId == this.MainUserId)
                {
                    this.userTroops.Add(unit);
                    this.userUnits.Add(unit);

                    if (unit.UnitData.Category == (int)UnitCategory.HouseTroop)
                    {
                        this.HouseTroops.Add(unit);
                    }
                }
                else
                {
                    this.enemyTroops.Add(unit);
                    this.enemyUnits.Add(unit);
                }

                this.Units.Add(unit);
                // Listeners run after every list already holds the unit, so handlers can query the
                // model consistently.
                this.OnTroopAdded(unit);
            }
        }

        /// <summary>
        /// The side is decided from the owner id at removal time, so it has to match the id the
        /// unit had when added. A unit missing from a list leaves that list unchanged, because
        /// List.Remove just returns false.
        /// </summary>
        public void RemoveUnit(UnitBehaviour unit)
        {
            if (unit is WorkerBehaviour)
            {
                this.Workers.Remove(unit as WorkerBehaviour);
                if (unit.StatsComponent.ownerId == this.MainUserId)
                {
                    this.userUnits.Remove(unit);
                }
                else
                {
                    this.enemyUnits.Remove(unit);
                }

                this.Units.Remove(unit);
                this.OnWorkerRemoved();
            }
            else
            {
                if (unit.StatsComponent.ownerId == this.MainUserId)
                {
                    this.userTroops.Remove(unit);
                    this.userUnits.Remove(unit);
                    // Removal from HouseTroops is unconditional, because a troop that is not a
                    // house troop is simply not found there.
                    this.HouseTroops.Remove(unit);
                }
                else
                {
                    this.enemyTroops.Remove(unit);
                    this.enemyUnits.Remove(unit);
                }

                this.Units.Remove(unit);
                this.OnTroopRemoved(unit);
            }
        }

        /// <summary>
        /// Example: with MainUserId "a", GetUserTroops("a") returns the user troops and
        /// GetUserTroops("b") returns the enemy troops; GetEnemyTroops mirrors this.
        /// </summary>
        public IList<UnitBehaviour> GetUserTroops(string userId)
        {
            if (this.MainUserId == userId)
            {
                return this.userTroops;
            }
            else
            {
                return this.enemyTroops;
            }
        }

        public IList<UnitBehaviour> GetEnemyTroops(string userId)
        {
            if (this.MainUserId == userId)
            {
                return this.enemyTroops;
            }
            else
            {
                return this.userTroops;
            }
        }

        /// <summary>
        /// Makes the same two-sided choice as the troop getters, but over lists that also contain
        /// workers.
        /// </summary>
        public IList<UnitBehaviour> GetUserUnits(string userId)
        {
            if (this.MainUserId == userId)
            {
                return this.userUnits;
            }
            else
            {
                return this.enemyUnits;
            }
        }

        public IList<UnitBehaviour> GetEnemyUnits(string userId)
        {
            if (this.MainUserId == userId)
            {
                return this.enemyUnits;
            }
            else
            {
                return this.userUnits;
            }
        }

        /// <summary>
        /// Starts a worker with the desired task.
        /// </summary>
        /// <param name="worker">The worker</param>
        /// <param name="action">The task</param>
        /// <param name="target">The block to target</param>
        public void UseWorker(WorkerBehaviour worker, WorkerBehaviour.UnitAction action, MonoBehaviour target)
        {
            // Convenience form that always raises WorkerActionChanged.
            UseWorker(worker, action, target, true);
        }

        /// <summary>
        /// Passing false starts the action without raising WorkerActionChanged, so listeners are
        /// not told of this change.
        /// </summary>
        public void UseWorker(WorkerBehaviour worker, WorkerBehaviour.UnitAction action, MonoBehaviour target, bool dispatchEvent)
        {
            worker.StartAction(action, target);
            if (dispatchEvent)
            {
                this.OnWorkerActionChanged();
            }
        }

        /// <summary>
        /// Releases the worker from its task.
        /// </summary>
        /// <param name="worker"></param>
        public void ReleaseWorker(WorkerBehaviour worker)
        {
            // Stops the worker through its own StopAction and always raises WorkerActionChanged.
            worker.StopAction();
            this.OnWorkerActionChanged();
        }

        /// <summary>
        /// Determines if there is a worker available
        /// </summary>
        /// <returns><c>true</c> if the worker is available; otherwise, <c>false</c>.</returns>
        public bool HasAvailableWorker(out WorkerBehaviour worker)
        {
            // Returns the first worker, in insertion order, whose Action is None. The worker stays
            // null when none is idle, including when there are no workers at all.
            worker = null;
            for (int i = 0, count = this.Workers.Count; i < count; i++)
            {
                if (this.Workers[i].Action == WorkerBehaviour.UnitAction.None)
                {
                    worker = this.Workers[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts idle workers by the same Action None test as HasAvailableWorker, so a positive
        /// count means that call returns true.
        /// </summary>
        public int GetAvailableWorkersCount()
        {
            int res = 0;
            for (int i = 0, count = this.Workers.Count; i < count; i++)
            {
                if (this.Workers[i].Action == WorkerBehaviour.UnitAction.None)
                    res++;
            }

            return res;
        }

        /// <summary>
        /// Each raiser checks for subscribers first, because invoking a null event delegate throws.
        /// Troop events wrap the unit in AddTroopEventArgs, on removal as well as on addition.
        /// </summary>
        private void OnTroopAdded(UnitBehaviour unit)
        {
            if (this.TroopAdded != null)
            {
                this.TroopAdded(this, new AddTroopEventArgs(unit));
            }
        }

        private void OnTroopRemoved(UnitBehaviour unit)
        {
            if (this.TroopRemoved != null)
            {
                this.TroopRemoved(this, new AddTroopEventArgs(unit));
            }
        }

        private void OnWorkerAdded()
        {
            if (this.WorkerAdded != null)
            {
                this.WorkerAdded(this, EventArgs.Empty);
            }
        }

        private void OnWorkerRemoved()
        {
            if (this.WorkerRemoved != null)
            {
                this.WorkerRemoved(this, EventArgs.Empty);
            }
        }

        private void OnWorkerActionChanged()
        {
            if (this.WorkerActionChanged != null)
            {
                this.WorkerActionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the existing list instances rather than replacing them, so lists handed out
        /// earlier become empty too. MainUserId keeps its value.
        /// </summary>
        public override void ResetModel()
        {
            this.userTroops.Clear();
            this.enemyTroops.Clear();
            this.userUnits.Clear();
            this.enemyUnits.Clear();
            this.Units.Clear();
            this.Workers.Clear();
            this.HouseTroops.Clear();
        }
    }
}
