/*
 * Base behaviour for map items: it caches the sibling item components, switches them on and off
 * together, gives the item a seeded random generator and records timed actions that can be turned
 * into request data. Awake fills the component properties, so it must run before IsActive,
 * OnEnable or DeactivateComponents touch them. Recording is bracketed by StartRecording and
 * StopRecording; each RecordAction overload adds a RecordableAction stamped with seconds since
 * StartRecording, and RecordableAction and MoveAction convert themselves with ToServerData.
 */
using System;
using System.Collections.Generic;
using DG.Core;
using DG.Utils;
using UnityEngine;
using HutongGames.PlayMaker;
using Zenrorel.Net;

namespace DG.Gameplay
{
    [RequireComponent(typeof(MapPositionComponent))]
    [RequireComponent(typeof(StatsComponent))]
    public abstract class ItemBehaviour : DGBehaviour
    {
        protected bool isActive;

        private float startRecordingTime;

        /// <summary>
        /// Setting it enables or disables each cached component that exists; Detection, Defensive
        /// and Offensive may be absent, so all five are null-checked.
        /// </summary>
        public virtual bool IsActive
        {
            get { return isActive; }
            set
            {
                if (StatsComponent != null)
                {
                    StatsComponent.enabled = value;
                }
                
                if (MapPositionComponent != null)
                {
                    MapPositionComponent.enabled = value;
                }

                if (DetectionComponent != null)
                {
                    DetectionComponent.enabled = value;
                }

                if (DefensiveComponent != null)
                {
                    DefensiveComponent.enabled = value;
                }

                if (OffensiveComponent != null)
                {
                    OffensiveComponent.enabled = value;
                }

                isActive = value;
            }
        }

        public abstract int SortingOrder { get; }
        public bool IsRecording { get; private set; }
        public List<RecordableAction> Recording { get; private set; }
        /// <summary>
        /// Seeded from the instance id in Awake and reseeded from ownerId's hash on every stats
        /// change, so items sharing an owner id draw the same sequence after a change.
        /// </summary>
        public DG.Utils.Random Random { get; private set; }

        public StatsComponent StatsComponent { get; private set; }
        public MapPositionComponent MapPositionComponent { get; private set; }
        public DetectionComponent DetectionComponent { get; private set; }
        public DefensiveComponent DefensiveComponent { get; private set; }
        public OffensiveComponent OffensiveComponent { get; private set; }

        protected virtual void Awake()
        {
            StatsComponent = GetComponent<StatsComponent>();
            MapPositionComponent = GetComponent<MapPositionComponent>();
            DetectionComponent = GetComponent<DetectionComponent>();
            DefensiveComponent = GetComponent<DefensiveComponent>();
            OffensiveComponent = GetComponent<OffensiveComponent>();
            Random = new DG.Utils.Random(gameObject.GetInstanceID());

            IsRecording = false;
            Recording = new List<RecordableAction>();

            // Goes through the setter so every cached component starts enabled.
            IsActive = true;
        }

        protected virtual void OnEnable()
        {
            if (DefensiveComponent != null)
            {
                DefensiveComponent.Destroyed += DefensiveComponentDestroyed;
            }

            // StatsComponent is required by the class attributes, so it is subscribed without a
            // null check.
            StatsComponent.StatsChanged += StatsComponentChanged;
        }

        protected virtual void OnDisable()
        {
            if (DefensiveComponent != null)
            {
                DefensiveComponent.Destroyed -= DefensiveComponentDestroyed;
            }

            StatsComponent.StatsChanged -= StatsComponentChanged;
        }

        /// <summary>
        /// Losing the defensive component shuts the item down; an override replaces this unless it
        /// calls the base method.
        /// </summary>
        protected virtual void DefensiveComponentDestroyed(object sender, EventArgs e)
        {
            DeactivateComponents();
        }
        
        private void StatsComponentChanged(object sender, EventArgs e)
        {
            Random = new DG.Utils.Random(StatsComponent.ownerId.GetHashCode());
        }

        /// <summary>
        /// Disables the PlayMaker FSM, if there is one, and every BaseItemComponent on the object;
        /// isActive itself is left unchanged.
        /// </summary>
        protected void DeactivateComponents()
        {
            PlayMakerFSM playMaker = gameObject.GetComponent<PlayMakerFSM>();
            if (playMaker != null)
            {
                playMaker.enabled = false;
            }

            BaseItemComponent[] components = gameObject.GetComponents<BaseItemComponent>();
            for (int i = 0, l = components.Length; i < l; i++)
            {
                components[i].enabled = false;
            }
        }
        
        public void StartRecording()
        {
            IsRecording = true;

            // Action times are measured from this moment; StopRecording keeps the collected list
            // and ClearRecording empties it.
            startRecordingTime = Time.timeSinceLevelLoad;
        }

        public void StopRecording()
        {
            IsRecording = false;
        }

        public void ClearRecording()
        {
            Recording.Clear();
        }

        public void RecordAction(string actionName, MoveAction[] moveActions)
        {
            if (IsRecording)
            {
                // Every overload does nothing while recording is off, and the time is seconds
                // since StartRecording, e.g. 3.5 for an action 3.5 s in.
                Recording.Add(new RecordableAction() { ActionName = actionName, MoveActions = moveActions, Time = Time.timeSinceLevelLoad - startRecordingTime });
            }
        }

        public void RecordAction(string actionName)
        {
            if (IsRecording)
            {
                Recording.Add(new RecordableAction() { ActionName = actionName, Time = Time.timeSinceLevelLoad - startRecordingTime });
            }
        }

        public void RecordAction(string actionName, int targetUnitId)
        {
            if (IsRecording)
            {
                Recording.Add(new RecordableAction() { ActionName = actionName, LinkedItemId = targetUnitId, Time = Time.timeSinceLevelLoad - startRecordingTime });
            }
        }

        public void RecordCancelAttackAction(string actionName, bool cancelAttack)
        {
            if (IsRecording)
            {
                Recording.Add(new RecordableAction() { ActionName = actionName, CancelAttack = cancelAttack, Time = Time.timeSinceLevelLoad - startRecordingTime });
            }
        }
    }

    /// <summary>
    /// One recorded action with its time; the constructor's defaults let ToServerData convert
    /// actions that set only some fields, such as an empty MoveActions list for a non-move action.
    /// </summary>
    public class RecordableAction
    {
        public RecordableAction()
        {
            ActionName = string.Empty;
            MoveActions = new MoveAction[0];
            LinkedItemId = 0;
            CancelAttack = false;
            Time = 0;
        }

        public string ActionName { get; set; }
        public MoveAction[] MoveActions { get; set; }
        public int LinkedItemId { get; set; }
        public bool CancelAttack { get; set; }
        public float Time { get; set; }

        /// <summary>
        /// Iterates without a null check, so MoveActions must hold an array, which the
        /// constructor's empty default guarantees.
        /// </summary>
        IList<IServerRequestData> ComputeServerDataList(MoveAction[] array)
        {
            IList<IServerRequestData> list = new List<IServerRequestData>();
            for (int i = 0, l = array.Length; i < l; i++)
            {
                list.Add(array[i].ToServerData());
            }
            return list;
        }

        public IServerRequestData ToServerData()
        {
            ServerRequestData rValue = new ServerRequestData();
            rValue.AddString("ActionName", ActionName);
            rValue.AddObjectList("MoveActions", ComputeServerDataList(MoveActions));
            rValue.AddNumber("LinkedItemId", LinkedItemId);
            rValue.AddBoolean("CancelAttack", CancelAttack);
            rValue.AddNumber("Time", Time);
            return rValue;
        }
    }

    /// <summary>
    /// Grid coordinates as two numbers and a world offset as three, matching what RecordMoveAction
    /// writes and PlayMoveAction reads back.
    /// </summary>
    public class MoveAction
    {
        public MoveAction() {}

        public float[] Coords { get; set; }
        public float[] Offset { get; set; }

        public IServerRequestData ToServerData()
        {
            ServerRequestData rValue = new ServerRequestData();
            rValue.AddNumberList("Coords", Coords);
            rValue.AddNumberList("Offset", Offset);
            return rValue;
        }
    }
}
