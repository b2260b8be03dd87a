/*
 * Periodically scans the map blocks around this item and tracks the enemy buildings and attackable
 * enemy units inside its detection and attack ranges, raising enter, stay and exit events as they
 * change. UpdateComponent runs at the 0.1 s rate set in InitComponent and first copies each
 * tracked list into a to-remove list. CheckDetection then visits every offset in range; each item
 * it finds is added or kept through UpdateDetectionRange or UpdateAttackRange and struck from its
 * to-remove list. Whatever is left in a to-remove list after the scan leaves the matching range
 * list and gets an exit event.
 */
using System;
using System.Collections.Generic;
using DG.Core;
using DG.Model;
using DG.VO;
using Zenrorel.Core;

namespace DG.Gameplay
{
    [UnityEngine.RequireComponent(typeof(StatsComponent))]
    [UnityEngine.RequireComponent(typeof(MapPositionComponent))]
    public class DetectionComponent : BaseItemUpdatableComponent
    {
        public event EventHandler<ItemEventArgs> DetectionRangeEnter;
        public event EventHandler<ItemEventArgs> DetectionRangeStay;
        public event EventHandler<ItemEventArgs> DetectionRangeExit;
        public event EventHandler<ItemEventArgs> AttackRangeEnter;
        public event EventHandler<ItemEventArgs> AttackRangeStay;
        public event EventHandler<ItemEventArgs> AttackRangeExit;

        public bool avoidCorners;
        
        private GameModel gameModel;
        private MapModel mapModel;
        private UnitModel unitModel;
        private StatsComponent statsComponent;
        private MapPositionComponent mapPositionComponent;
        private OffensiveComponent offensiveComponent;
        /// <summary>
        /// Scratch fields that CheckDetection reuses for the scanned block and the main block of
        /// the building it belongs to; they hold only the last block checked.
        /// </summary>
        private Block mainNeighborBlock;
        private Block neighborNode;
        
        //all stuff inside here is INSIDE detection range!
        private List<ItemBehaviour> buildingsInDetectionRange;
        private List<ItemBehaviour> buildingsInAttackRange;
        private List<ItemBehaviour> unitsInDetectionRange;
        private List<ItemBehaviour> unitsInAttackRange;
        
        //as we don't know if something is outside range when we update
        //we put everything in a remove list and those are removed 
        private List<ItemBehaviour> buildingsInDetectionRangeToRemove;
        private List<ItemBehaviour> buildingsInAttackRangeToRemove;
        private List<ItemBehaviour> unitsInDetectionRangeToRemove;
        private List<ItemBehaviour> unitsInAttackRangeToRemove;
                
        /// <summary>
        /// These starting capacities double as hard caps. UpdateDetectionRange and
        /// UpdateAttackRange add only while Count is below Capacity, so the lists never grow, and
        /// at most 10 buildings and 100 units are tracked per list; extra items are ignored until a
        /// slot frees.
        /// </summary>
        private static int MAX_BUILDINGS_DETECTION = 10;
        private static int MAX_UNITS_DETECTION = 100;
        
        protected override void InitComponent()
        {
            gameModel = Singleton<DataManager>.Instance.Get<GameModel>();
            mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
            unitModel = Singleton<DataManager>.Instance.Get<UnitModel>();
            statsComponent = gameObject.GetComponent<StatsComponent>();
            mapPositionComponent = gameObject.GetComponent<MapPositionComponent>();
            offensiveComponent = gameObject.GetComponent<OffensiveComponent>();
            
            buildingsInDetectionRange = new List<ItemBehaviour>(MAX_BUILDINGS_DETECTION);
            buildingsInAttackRange = new List<ItemBehaviour>(MAX_BUILDINGS_DETECTION);
            unitsInDetectionRange = new List<ItemBehaviour>(MAX_UNITS_DETECTION);
            unitsInAttackRange = new List<ItemBehaviour>(MAX_UNITS_DETECTION);
            
            buildingsInDetectionRangeToRemove = new List<ItemBehaviour>(MAX_BUILDINGS_DETECTION);
            buildingsInAttackRangeToRemove = new List<ItemBehaviour>(MAX_BUILDINGS_DETECTION);
            unitsInDetectionRangeToRemove = new List<ItemBehaviour>(MAX_UNITS_DETECTION);
            unitsInAttackRangeToRemove = new List<ItemBehaviour>(MAX_UNITS_DETECTION);
            
            updateRate = 0.1f;
        }
        
        /// <summary>
        /// Drops the references held by all eight lists.
        /// </summary>
        void OnDestroy()
        {
            buildingsInDetectionRange.Clear();
            buildingsInAttackRange.Clear();
            unitsInDetectionRange.Clear();
            unitsInAttackRange.Clear();
            
            buildingsInDetectionRangeToRemove.Clear();
            buildingsInAttackRangeToRemove.Clear();
            unitsInDetectionRangeToRemove.Clear();
            unitsInAttackRangeToRemove.Clear();
        }
        
        /// <summary>
        /// Picks the list by the item's type; an item that is neither a unit nor a building is
        /// never reported as in range.
        /// </summary>
        public bool InAttackRange(ItemBehaviour item)
        {
            if (item is UnitBehaviour)
            {
                return unitsInAttackRange.Contains(item);
            }
            else if (item is BuildingBehaviour)
            {
                return buildingsInAttackRange.Contains(item);
            }
            return false;
        }
        
        public bool InDetectionRange(ItemBehaviour item)
        {
            if (item is UnitBehaviour)
            {
                return unitsInDetectionRange.Contains(item);
            }
            else if (item is BuildingBehaviour)
            {
                return buildingsInDetectionRange.Contains(item);
            }
            return false;
        }
        
        protected override void UpdateComponent(float delta)
        {
            // While health is zero or below no scan runs, so the lists keep their last contents
            // and no exit events fire.
            if (statsComponent.health > 0)
            {
                buildingsInDetectionRangeToRemove.Clear();
                buildingsInAttackRangeToRemove.Clear();
                unitsInDetectionRangeToRemove.Clear();
                unitsInAttackRangeToRemove.Clear();

                // Every tracked item starts as a removal candidate, and CheckDetection strikes out
                // each one it finds again.
                buildingsInDetectionRangeToRemove.AddRange(buildingsInDetectionRange);
                buildingsInAttackRangeToRemove.AddRange(buildingsInAttackRange);
                unitsInDetectionRangeToRemove.AddRange(unitsInDetectionRange);
                unitsInAttackRangeToRemove.AddRange(unitsInAttackRange);

                // Offsets are relative to the item's node and span its footprint plus the range on
                // each side, with the end excluded: detectionRange 3 and size 2 give offsets -3 to
                // 4 and a rangeSize of 8.
                int detectionStart = -statsComponent.detectionRange;
                int detectionEnd = statsComponent.detectionRange + statsComponent.size;
                int attackStart = -statsComponent.attackRange;
                int attackEnd = statsComponent.attackRange + statsComponent.size;
                
                int rangeSize = detectionEnd - detectionStart;
                // A RangeVO stored under this size supplies a block pattern to scan; without one,
                // the whole square of offsets is scanned.
                RangeVO rangeVO = gameModel.Get<RangeVO>(rangeSize);
                
                if (rangeVO != null)
                {
                    int rangeLength = rangeVO.Blocks.Length;
                    for (int i = 0; i < rangeLength; i++)
                    {
                        // Pattern coordinates are shifted by detectionStart, so with
                        // detectionStart -3 a pattern block (0, 0) becomes offset (-3, -3).
                        int x = rangeVO.Blocks[i].X + detectionStart;
                        int y = rangeVO.Blocks[i].Y + detectionStart;
                        
                        CheckDetection(x, y, attackStart, attackEnd);
                    }
                }
                else
                {
                    for (int i = detectionStart; i < detectionEnd; i++)
                    {
                        for (int j = detectionStart; j < detectionEnd; j++)
                        {
                            CheckDetection(i, j, attackStart, attackEnd);
                        }
                    }
                }
                
                // Exits are raised only after the whole scan, for items that no offset confirmed
                // this pass.
                int numBuildingsRemove = buildingsInDetectionRangeToRemove.Count;

                for (int i = 0; i < numBuildingsRemove; i++)
                {
                    buildingsInDetectionRange.Remove(buildingsInDetectionRangeToRemove[i]);
                    OnDetectionRangeExit(buildingsInDetectionRangeToRemove[i]);
                }

                numBuildingsRemove = buildingsInAttackRangeToRemove.Count;

                for (int i = 0; i < numBuildingsRemove; i++)
                {
                    buildingsInAttackRange.Remove(buildingsInAttackRangeToRemove[i]);
                    OnAttackRangeExit(buildingsInAttackRangeToRemove[i]);
                }

                int numUnitsRemove = unitsInDetectionRangeToRemove.Count;

                for (int i = 0; i < numUnitsRemove; i++)
                {
                    unitsInDetectionRange.Remove(unitsInDetectionRangeToRemove[i]);
                    OnDetectionRangeExit(unitsInDetectionRangeToRemove[i]);
                }
                
                numUnitsRemove = unitsInAttackRangeToRemove.Count;

                for (int i = 0; i < numUnitsRemove; i++)
                {
                    unitsInAttackRange.Remove(unitsInAttackRangeToRemove[i]);
                    OnAttackRangeExit(unitsInAttackRangeToRemove[i]);
                }
            }
        }
        
        /// <summary>
        /// Checks one offset (i, j) from the item's node. It skips offsets in the blind zone and
        /// offsets off the map, then records an enemy building whose block is attackable and each
        /// attackable enemy unit standing on that node. The attack test uses the same end-excluded
        /// bounds on both axes and applies only when an OffensiveComponent is present. A building
        /// covering several scanned blocks is met once per block, so its stay events fire that many
        /// times per update.
        /// </summary>
        private void CheckDetection(int i, int j, 
                                    int startAttackRange, int endAttackRange)
        {
            if (!InBlindRange(i, j))
            {
                if (mapModel.Map.NodeExists(mapPositionComponent.NodeCoords.X + i, 
                                            mapPositionComponent.NodeCoords.Y + j))
                {
                    neighborNode = mapModel.GetBlock(mapPositionComponent.NodeCoords.X + i, 
                                                     mapPositionComponent.NodeCoords.Y + j);
                    if (neighborNode != null)
                    {                        
                        //if block with building, see if its enemy...
                        if (neighborNode.IsAttackableBuildingBlock(this.gameObject, out mainNeighborBlock) &&
                            mainNeighborBlock.Building.StatsComponent.ownerId != statsComponent.ownerId)
                        {
                            UpdateDetectionRange(buildingsInDetectionRange, mainNeighborBlock.Building);
                            buildingsInDetectionRangeToRemove.Remove(mainNeighborBlock.Building);

                            if (offensiveComponent != null && 
                                startAttackRange <= i && i < endAttackRange && 
                                startAttackRange <= j && j < endAttackRange)
                            {
                                //...its in attack range too
                                UpdateAttackRange(buildingsInAttackRange, mainNeighborBlock.Building);
                                buildingsInAttackRangeToRemove.Remove(mainNeighborBlock.Building);
                            }
                        }

                        //check if other units are in this block
                        IList<UnitBehaviour> units = unitModel.GetEnemyUnits(ItemBehaviour.StatsComponent.ownerId);
                        // Enemy units are fetched again for each scanned block and matched by node
                        // coordinates, so a unit counts only at the node its MapPositionComponent
                        // reports.
                        for (int l = units.Count, k = 0; k < l; k++)
                        {
                            if (units[k].MapPositionComponent.NodeCoords == neighborNode.Coords &&
                                units[k].IsAttackable(ItemBehaviour))
                            {
                                UpdateDetectionRange(unitsInDetectionRange, units[k]);
                                unitsInDetectionRangeToRemove.Remove(units[k]);

                                if (offensiveComponent != null &&
                                    startAttackRange <= i && i < endAttackRange && 
                                    startAttackRange <= j && j < endAttackRange)
                                {
                                    UpdateAttackRange(unitsInAttackRange, units[k]);
                                    unitsInAttackRangeToRemove.Remove(units[k]);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// A blindRange of zero or more marks a square around the footprint that is not scanned,
        /// with the same end-excluded bounds as the ranges. blindRange 0 and size 2 skip offsets 0
        /// to 1, the item's own blocks, while a negative blindRange turns the check off.
        /// </summary>
        private bool InBlindRange(int xOffset, int yOffset)
        {
            return (statsComponent.blindRange >= 0 && 
                    -statsComponent.blindRange <= xOffset && xOffset < 
                     statsComponent.blindRange + statsComponent.size && 
                    -statsComponent.blindRange <= yOffset && yOffset < 
                     statsComponent.blindRange + statsComponent.size);
        }
        
        /// <summary>
        /// Adds the item only while the list is under its cap, and only if some detection event has
        /// a subscriber; with no subscribers the lists stay empty and InDetectionRange returns
        /// false. Enter fires once, when the item is first added, and stay fires on every call for
        /// a tracked item, the first one included.
        /// </summary>
        private void UpdateDetectionRange(List<ItemBehaviour> detectionArray, ItemBehaviour item)
        {
            //check if this block isn't already added to not dispatch enter event twice
            bool contains = detectionArray.Contains(item);
            if (detectionArray.Count < detectionArray.Capacity || contains)
            {
                bool detection = DetectionRangeEnter != null || 
                                 DetectionRangeStay != null || 
                                 DetectionRangeExit != null;
                
                if (detection)
                {
                    if (!contains)
                    {
                        detectionArray.Add(item);
                    }
                    if (!contains)
                    {
                        OnDetectionRangeEnter(item);
                    }
                    OnDetectionRangeStay(item);
                }
            }
        }
        
        /// <summary>
        /// Works like UpdateDetectionRange, but for the attack lists and the attack events.
        /// </summary>
        private void UpdateAttackRange(List<ItemBehaviour> detectionArray, ItemBehaviour item)
        {
            bool contains = detectionArray.Contains(item);
            if (detectionArray.Count < detectionArray.Capacity || contains)
            {
                bool detection = AttackRangeEnter != null || 
                                 AttackRangeStay != null || 
                                 AttackRangeExit != null;
                
                if (detection)
                {
                    if (!contains)
                    {
                        detectionArray.Add(item);
                    }
                    if (!contains)
                    {
                        OnAttackRangeEnter(item);
                    }
                    OnAttackRangeStay(item);
                }
            }
        }
        
        /// <summary>
        /// Each raise helper skips the call when the event has no subscribers and wraps the item in
        /// new ItemEventArgs.
        /// </summary>
        private void OnDetectionRangeEnter(ItemBehaviour item)
        {
            if (DetectionRangeEnter != null)
            {
                DetectionRangeEnter(this, new ItemEventArgs(item));
            }
        }
        
        private void OnDetectionRangeStay(ItemBehaviour item)
        {
            if (DetectionRangeStay != null)
            {
                DetectionRangeStay(this, new ItemEventArgs(item));
            }
        }
        
        private void OnDetectionRangeExit(ItemBehaviour item)
        {
            if (DetectionRangeExit != null)
            {
                DetectionRangeExit(this, new ItemEventArgs(item));
            }
        }
        
        private void OnAttackRangeEnter(ItemBehaviour item)
        {
            if (AttackRangeEnter != null)
            {
                AttackRangeEnter(this, new ItemEventArgs(item));
            }
        }
        
        private void OnAttackRangeStay(ItemBehaviour item)
        {
            if (AttackRangeStay != null)
            {
                AttackRangeStay(this, new ItemEventArgs(item));
            }
        }
        
        private void OnAttackRangeExit(ItemBehaviour item)
        {
            if (AttackRangeExit != null)
            {
                AttackRangeExit(this, new ItemEventArgs(item));
            }
        }
    }
}
