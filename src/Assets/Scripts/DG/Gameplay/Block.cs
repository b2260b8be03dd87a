/*
 * Represents one map grid cell that serves both as a pathfinding node and as the anchor for
 * objects placed on the map. When a building, pit, video building or barbarian camp is attached,
 * the top-left block becomes the ParentNode of the whole Size×Size square, and the other cells are
 * stored in Dependencies at index yOffset*Size + xOffset - 1. Walkability, inner and outer ring
 * tests, spreading, center lookups and coloring all read that layout. Visual work goes through an
 * optional Path that only InitPath creates, so most visual calls do nothing before it exists. Init
 * must run after construction, because the attach, walkable and spread methods look cells up
 * through the stored map.
 */
using System.Collections.Generic;
using PridaTor.Utils;
using PridaTor.Utils.Pooling;
using PridaTor.AI.PathFinding;

using UnityEngine;
using DG.Model;
using DG.Core;
using DG.VO;
using Direction = DG.Utils.Directions.Direction;
using DG.Gameplay.Items.Pits;
using Zenrorel.Core;

namespace DG.Gameplay
{
	/// <summary>
	/// Used to represent a pathfinding node but also used for physical interaction (Dungeon editor, instanciate buildings, etc)
	/// </summary>
	public class Block : Node
    {
        /// <summary>
        /// Fetched once in the constructor from the DataManager singleton and reused by the attach,
        /// unit and spawn methods.
        /// </summary>
        private DG.Model.UserModel userModel;
        private DG.Model.MapModel mapModel;
        private DG.Model.UnitModel unitModel;
        private DungeonMap map;
        /// <summary>
        /// Stays null until InitPath runs; every method that touches it checks for null first, so a
        /// block without a path has no visuals and reports Direction.None.
        /// </summary>
        private Path path;
        /// <summary>
        /// Per-direction step counters for GetNextSpreadBlock, indexed 0 North, 1 West, 2 South, 3
        /// East, as that method uses them.
        /// </summary>
        private int[] spreadIndexByDirections;
        /// <summary>
        /// Same per-direction counters, used by GetNextSpreadOffset and kept separate from the
        /// spread-block counters.
        /// </summary>
        private int[] spreadOffsetIndexByDirections;
        /// <summary>
        /// Remembers the direction of the last spread step, so GetNextSpreadBlock never takes the
        /// same direction twice in a row.
        /// </summary>
        private Direction lastSpreadDirection;
        private Direction lastSpreadOffsetDirection;
        /// <summary>
        /// While true, the next GetNextSpreadBlock call only primes every counter to 1 and returns
        /// the block at this block's own offset.
        /// </summary>
        private bool firstSpread = true;

        /// <summary>
        /// Only Activated blocks can be walkable; Deactivated is the state after construction and
        /// after Reset.
        /// </summary>
        public enum BlockState
		{
            Activated,
            Deactivated,
            Simulated,
		}

        /// <summary>
        /// Objects smaller than this have no outer ring: every covered cell counts as inner, and
        /// spawning or random walkable picks return null.
        /// </summary>
        static int MINIMUM_BUILDING_SIZE_TO_SPAWN = 3;

        /// <summary>
        /// Spread-offset counters are reset to 0 once they reach this value, and the offset length
        /// is counter / this value, so with 2 the only non-zero length is 0.5.
        /// </summary>
        static int MAX_SPREAD_OFFSET_SIZE = 2;

        #region public properties
        /// <summary>
        /// Read from the path and written through UpdateDirections; Direction.None when no path
        /// exists.
        /// </summary>
        public Direction Directions
        {
            get
            {
                if (path != null)
                {
                    return path.Directions;
                }
                return Direction.None;
            }
        }
        /// <summary>
        /// Indicate if this Block is an original 1x1 Block or rather a dependency of a bigger block
        /// </summary>
        public bool IsMain
        {
            // True both for a plain 1x1 block and for the anchor of a multi-cell object, because
            // dependencies point their ParentNode at the anchor and every other block points at
            // itself.
            get
            {
                return ParentNode == this;
            }
        }
        /// <summary>
        /// Indicates how many Blocks our this Block is composed of.
        /// </summary>
        public int Size { get; set; } 
        public DG.Gameplay.BuildingBehaviour Building { get; private set; }
        public SpawnFlagBehaviour Flag { get; set; }
        public DG.Gameplay.PitBehaviour Pit { get; private set; }
        public DG.Gameplay.Items.Pits.VideoBuildingBehaviour VideoBuilding { get; private set; }
        public DG.Gameplay.RubbleBehaviour Rubble { get; private set; }
        public DG.Gameplay.BarbarianCampBehaviour BarbarianCamp { get; private set; }
        /// <summary>
        /// Will tell us if the current block is a targetable building.
        /// </summary>
        /// <value>
        /// The attackable.
        /// </value>
        public bool IsAttackable
        {
            get
            {
                // Short-circuits on a null Building; it also needs a defensive component, positive
                // health and a state other than Destroyed.
                return Building != null && Building.DefensiveComponent != null && Building.StatsComponent.health > 0 && Building.State != BuildingBehaviour.BuildingState.Destroyed;
            }
        }
        /// <summary>
        /// Building can span on more than 1 block. Those other blocks depend on current block.
        /// </summary>
        /// <value>The dependencies.</value>
        public Block[] Dependencies { get; private set; }
        /// <summary>
        /// The outer ring of a large building stays walkable while its inner cells do not, and an
        /// inactive cell is never walkable.
        /// </summary>
        public override bool IsWalkable {
            get
            {
                return State == BlockState.Activated && !IsInnerBuildingBlock;
            }
        }

        public bool IsSpawnPoint { get; set; }

        public BlockState State { get; private set; }
        public bool IsInnerBuildingBlock
        {
            get
            {
                // For a parent of Size 4, offsets 1..2 on both axes are inner, so 4 cells are
                // blocked and the 12 ring cells are not. For Size 3 only (1,1) is inner. Below
                // size 3, every cell is inner, including the anchor itself, because its ParentNode
                // is itself and it holds the building.
                Block parent = ParentNode as Block;
                if (parent != null && parent.Building != null)
                {
                    if (parent.Size < MINIMUM_BUILDING_SIZE_TO_SPAWN)
                    {
                        return true;
                    }
                    int xOffset = Coords.X - parent.Coords.X;
                    int yOffset = Coords.Y - parent.Coords.Y;
                    return (0 < xOffset && xOffset < parent.Size - 1) && (0 < yOffset && yOffset < parent.Size - 1);
                }
                return false;
            }
        }

        public bool IsOuterBuildingBlock
        {
            get
            {
                // Mirrors IsInnerBuildingBlock: for buildings smaller than 3 cells there is no
                // outer ring, so the result is false.
                Block parent = ParentNode as Block;
                if (parent != null && parent.Building != null)
                {
                    if (parent.Size < MINIMUM_BUILDING_SIZE_TO_SPAWN)
                    {
                        return false;
                    }
                    int xOffset = Coords.X - parent.Coords.X;
                    int yOffset = Coords.Y - parent.Coords.Y;
                    return IsOuterBuildingBlockOffset(xOffset, yOffset, parent.Size);
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Leaves the block deactivated and 1x1 with zeroed spread counters; map and coordinates
        /// are still unset until Init is called.
        /// </summary>
        public Block()
        {
            userModel = Singleton<DG.Core.DataManager>.Instance.Get<DG.Model.UserModel>();
            mapModel = Singleton<DataManager>.Instance.Get<DG.Model.MapModel>();
            unitModel = Singleton<DataManager>.Instance.Get<DG.Model.UnitModel>();
            State = BlockState.Deactivated;
            spreadIndexByDirections = new int[4];
            spreadOffsetIndexByDirections = new int[4];
            for (int i = 0; i < 4; i++)
            {
                spreadIndexByDirections[i] = 0;
                spreadOffsetIndexByDirections[i] = 0;
            }
            Size = 1;
            IsSpawnPoint = false;
            Flag = null;
        }

		/// <summary>
		/// Hands the grid and coordinates to the Node base, and keeps the map that later GetNode
		/// lookups rely on.
		/// </summary>
		public void Init(PridaTor.AI.PathFinding.IGraph grid, TwoDPoint coords, DungeonMap map)
		{
            base.Init(grid, coords);
			this.map = map;
		}

        /// <summary>
        /// Instanciate path, if needed.
        /// </summary>
        public void InitPath()
        {
            // Idempotent: the first call builds the Path from this block's layer and coordinates,
            // and later calls keep that Path.
            if (path == null)
            {
                path = new Path(Layer, Coords.X, Coords.Y);
            }
        }

        /// <summary>
        /// Attached the specified buildingInstance to our Block. Updates every blocks related to the provided building's size.
        /// </summary>
        /// <param name="buildingInstance">Building instance.</param>
        public void AttachBuilding(DG.Gameplay.BuildingBehaviour buildingInstance)
        {
            // Null input is ignored. If the building's recorded NodeCoords differ from this block,
            // it is being moved: units spawned from the old block are re-pointed here and the old
            // block is cleared before the dependencies are rebuilt.
            if (buildingInstance != null)
            {
                Block block = this;
                // The same building could be moved
                if (buildingInstance.MapPositionComponent.NodeCoords != Coords)
                {
                    // We get the old block
                    block = mapModel.GetBlock(buildingInstance.MapPositionComponent.NodeCoords.X, buildingInstance.MapPositionComponent.NodeCoords.Y);
                    List<UnitBehaviour> units = GetAllUnitsOfSpawnBlock(block);
                    UpdateUnitsSpawnBlock(units, this);
                    // We reset the old block, as no building is attached to it
                    block.ResetBuilding();
                }
                // Update the block's dependencies if the building if more than 1x1
                Size = buildingInstance.BuildingData.Size;
                if (Size > 1)
                {
                    // The anchor is excluded, so there are Size*Size-1 entries. For Size 2:
                    // (1,0)→0, (0,1)→1, (1,1)→2.
                    Dependencies = new Block[Size * Size - 1];
                    Block tmpBlock;
                    for (int i = 0; i < Size; i++)
                    {
                        for (int k = 0; k < Size; k++)
                        {
                            if (i != 0 || k != 0)
                            {
                                // Every covered cell must resolve to a Block; if the lookup yields
                                // anything else, the cast gives null and the ParentNode assignment
                                // throws.
                                tmpBlock = map.GetNode(Coords.X + i, Coords.Y + k) as Block;
                                Dependencies[k * Size + i - 1] = tmpBlock;
                                tmpBlock.ParentNode = this;
                            }
                        }
                    }
                }
                // Update the building's informations
                buildingInstance.gameObject.transform.position = mapModel.GetBlockPosition(Coords.X, Coords.Y, Size);
                buildingInstance.gameObject.name = "Building " + buildingInstance.BuildingData.LocalizedName() + " " + Coords.X + "x" + Coords.Y;
                // Reparents the object under the game object of this block's layer, so it follows
                // that layer.
                buildingInstance.gameObject.transform.parent = map.layers[Layer].gameObject.transform;
                buildingInstance.UpdateLayerSorting();
                // True on a first attach here and on a move. A move still matches here because
                // NodeCoords has not been updated yet, so coordinates, path visual and colors are
                // refreshed in both cases.
                if (Building == null || buildingInstance.MapPositionComponent.NodeCoords != Coords)
                {
                    buildingInstance.MapPositionComponent.NodeCoords = Coords;
                    if (path != null)
                    {
                        path.UpdateVisual();
                    }

                    // Reset the block's color to its original color
                    ResetColor();
                    
                }
                Building = buildingInstance;
                // Updated the building's count
                mapModel.UpdateBuildingCategories(Building.BuildingData.Category, block , this);
                // DetachBuilding, Reset and ResetBuilding remove this handler, so the building
                // must leave through one of them to drop the subscription.
                Building.DefensiveComponent.Destroyed += BuildingDefensiveComponentDestroyed;
            }
        }

        /// <summary>
        /// Only for Loot pits and items pits
        /// </summary>
        public void AttachPit(PitBehaviour pitInstance)
        {
            // Uses the same dependency layout as AttachBuilding, with the size taken from PitData.
            // Unlike AttachBuilding, it does not handle moves, reparent the object or reset
            // colors, and it always overwrites NodeCoords.
            if (pitInstance != null)
            {
                // Update the block's dependencies if the building if more than 1x1
                Size = pitInstance.PitData.Size;
                if (Size > 1)
                {
                    Dependencies = new Block[Size * Size - 1];
                    Block tmpBlock;
                    for (int i = 0; i < Size; i++)
                    {
                        for (int k = 0; k < Size; k++)
                        {
                            if (i != 0 || k != 0)
                            {
                                tmpBlock = map.GetNode(Coords.X + i, Coords.Y + k) as Block;
                                Dependencies[k * Size + i - 1] = tmpBlock;
                                tmpBlock.ParentNode = this;
                            }
                        }
                    }
                }
                // Update the building's informations
                pitInstance.gameObject.transform.position = DG.Core.DataManager.Instance.Get<DG.Model.MapModel>().GetBlockPosition(Coords.X, Coords.Y, Size);
                pitInstance.gameObject.name = "Pit " + pitInstance.PitData.LocalizedName() + " " + Coords.X + "x" + Coords.Y;

                pitInstance.MapPositionComponent.NodeCoords = Coords;
                if (path != null)
                {
                    path.UpdateVisual();
                }
                Pit = pitInstance;
            }
        }

        /// <summary>
        /// Same footprint setup as AttachPit, with the size read from the behaviour's own size
        /// field.
        /// </summary>
        public void AttachVideoBuilding(VideoBuildingBehaviour videoBehaviour)
        {
            if (videoBehaviour != null)
            {
                // Update the block's dependencies if the building if more than 1x1
                Size = videoBehaviour.size;
                if (Size > 1)
                {
                    Dependencies = new Block[Size * Size - 1];
                    Block tmpBlock;
                    for (int i = 0; i < Size; i++)
                    {
                        for (int k = 0; k < Size; k++)
                        {
                            if (i != 0 || k != 0)
                            {
                                tmpBlock = map.GetNode(Coords.X + i, Coords.Y + k) as Block;
                                Dependencies[k * Size + i - 1] = tmpBlock;
                                tmpBlock.ParentNode = this;
                            }
                        }
                    }
                }
                // Update the building's informations
                videoBehaviour.gameObject.transform.position = DG.Core.DataManager.Instance.Get<DG.Model.MapModel>().GetBlockPosition(Coords.X, Coords.Y, Size);
                videoBehaviour.gameObject.name = "Video Building " + Coords.X + "x" + Coords.Y;

                videoBehaviour.MapPositionComponent.NodeCoords = Coords;
                if (path != null)
                {
                    path.UpdateVisual();
                }
                VideoBuilding = videoBehaviour;
            }
        }

        /// <summary>
        /// Leaves Size and Dependencies untouched, so the rubble is positioned using whatever
        /// footprint the block currently has.
        /// </summary>
        public void AttachRubble(RubbleBehaviour rubbleInstance)
        {
            if (rubbleInstance != null)
            {
                // Update the building's informations
                rubbleInstance.gameObject.transform.position = DG.Core.DataManager.Instance.Get<DG.Model.MapModel>().GetBlockPosition(Coords.X, Coords.Y, Size);
                rubbleInstance.gameObject.name = "Rubble  " + Coords.X + "x" + Coords.Y;
                // The sort order grows by 69 per row plus the column, so coordinates (3,2) give
                // 69*2 + 3 + 2 = 143.
                rubbleInstance.sprite.SortingOrder = 69 * Coords.Y + Coords.X + 2;
                rubbleInstance.MapPositionComponent.NodeCoords = Coords;
                if (path != null)
                {
                    path.UpdateVisual();
                }
                Rubble = rubbleInstance;
                Rubble.ResetColor();
            }
        }

        /// <summary>
        /// The camp always covers 5x5 cells, so 24 dependencies are filled and the Size &gt; 1
        /// branch is always taken. Unlike the other attach methods, it does not refresh the path
        /// visual.
        /// </summary>
        public void AttachBarbarianCamp(BarbarianCampBehaviour barbarianCamp)
        {
			if (barbarianCamp != null)
			{
                // Update the block's dependencies if the building if more than 1x1
                Size = 5;
                if (Size > 1)
                {
                    Dependencies = new Block[Size * Size - 1];
                    Block tmpBlock;
                    for (int i = 0; i < Size; i++)
                    {
                        for (int k = 0; k < Size; k++)
                        {
                            if (i != 0 || k != 0)
                            {
                                tmpBlock = map.GetNode(Coords.X + i, Coords.Y + k) as Block;
                                Dependencies[k * Size + i - 1] = tmpBlock;
                                tmpBlock.ParentNode = this;
                            }
                        }
                    }
                }
				// Update the building's informations
				barbarianCamp.gameObject.transform.position = DG.Core.DataManager.Instance.Get<DG.Model.MapModel>().GetBlockPosition(Coords.X, Coords.Y, Size);
				barbarianCamp.gameObject.name = "BarbarianCamp " + Coords.X + "x" + Coords.Y;

				barbarianCamp.MapPositionComponent.NodeCoords = Coords;
				BarbarianCamp = barbarianCamp;
			}
        }

        /// <summary>
        /// Also destroy the pit - which will cause a fall
        /// </summary>
        public void DetachPit()
        {
            // Destroys the pit through its PitsComponent before dropping the reference; Size and
            // Dependencies are left as they were.
            if (Pit != null)
            {
                Pit.gameObject.GetComponent<Items.Pits.PitsComponent>().Destroy();
            }
            Pit = null;
        }

        public void DetachRubble()
        {
            // Only forgets the reference; the rubble game object itself is not touched.
            Rubble = null;
        }

        /// <summary>
        /// Re-points each listed unit's SpawnBlock, so units spawned from a moved building follow
        /// it to the new anchor.
        /// </summary>
        void UpdateUnitsSpawnBlock(List<UnitBehaviour> units, Block newBlock)
        {
            int l = units.Count;
            for (int i = 0; i < l; i++)
            {
                units[i].DefensiveComponent.SpawnBlock = newBlock;
            }
        }

        /// <summary>
        /// Also called when building is destroyed. We need to reset all the blocks (dependencies' parent)
        /// </summary>
        /// <returns>The building of this Block</returns>
        public BuildingBehaviour DetachBuilding()
        {
            // Returns the detached building, or null, so the caller can reuse it. The dependency
            // cells get their own parentage back, but the Dependencies array and Size are kept,
            // unlike ResetBuilding.
            BuildingBehaviour building = Building;
            if (Building != null)
            {
                ResetDependencies();
                Building.DefensiveComponent.Destroyed -= BuildingDefensiveComponentDestroyed;
                Building = null;
            }
            return building;
        }

        /// <summary>
        /// Only the path and the building's game object are toggled; pits, rubble and other
        /// attachments keep their visibility.
        /// </summary>
        public void SetVisibility(bool visibility)
		{
			if (path != null)
			{
                path.SetVisibility(visibility);
			}
            if (Building != null)
            {
                Building.gameObject.SetActive(visibility);
            }
		}

        /// <summary>
        /// When taping a block for example
        /// </summary>
        public void BounceUp()
        {
            if (path != null)
            {
                path.BounceUp();
            }
        }

        /// <summary>
        /// When untaping a block for example
        /// </summary>
        public void BounceDown()
        {
            if (path != null)
            {
                path.BounceDown();
            }
        }

        /// <summary>
        /// Visibility is forced on only when the state actually changes; Deactivate and Simulate
        /// always apply the requested visibility.
        /// </summary>
        public void Activate()
        {
            if (State != BlockState.Activated)
            {
                State = BlockState.Activated;
                SetVisibility(true);
            }
        }

        public void Deactivate(bool visibility)
        {
            if (State != BlockState.Deactivated)
            {
                State = BlockState.Deactivated;
            }
            SetVisibility(visibility);
        }

        public void Simulate(bool visibility)
        {
            if (State != BlockState.Simulated)
            {
                State = BlockState.Simulated;
            }
            SetVisibility(visibility);
        }

        /// <summary>
        /// Each dependency is reset first through its own Reset. ResetColor runs after Dependencies
        /// is cleared but while Building is still set, so the path and building return to white
        /// here and the dependencies are whitened by their own Reset. Parent, separate from
        /// ParentNode, is also cleared. Pit, rubble, video building, camp, spawn flag and
        /// IsSpawnPoint are left unchanged.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if (Dependencies != null)
            {
                int l = Dependencies.Length;
                for (int i = 0; i < l; i++)
                {
                    Dependencies[i].Reset();
                }
            }
            if (path != null)
            {
                path.SetVisibility(false);
            }
            
            Dependencies = null;
            State = BlockState.Deactivated;
            ResetColor();
            ParentNode = this;
            if (Building != null)
            {
                Building.DefensiveComponent.Destroyed -= BuildingDefensiveComponentDestroyed;
            }
            Building = null;
            Parent = null;
            Size = 1;
        }

		/// <summary>
		/// Scans the full Size×Size square, anchor included, and keeps the walkable cells. The
		/// capacity is the ring count, for Size 4: 16 - 4 = 12. Returns null below the minimum
		/// spawn size.
		/// </summary>
		private List<INode> GetWalkableBlocks()
		{
            if (Size >= MINIMUM_BUILDING_SIZE_TO_SPAWN)
            {
                int dimension = Size * Size - (Size - 2) * (Size - 2);
                List<INode> walkableOuterBuildingBlock = new List<INode>(dimension);
                INode node;
                for (int i = 0; i < Size; i++)
                {
                    for (int k = 0; k < Size; k++)
                    {
                        node = map.GetNode(Coords.X + i, Coords.Y + k);
                        if (node.IsWalkable)
                        {
                            walkableOuterBuildingBlock.Add(node);
                        }
                    }
                }
                return walkableOuterBuildingBlock;
            }
            return null;
		}

        /// <summary>
        /// Complement of GetWalkableBlocks over the same square, with the same ring-sized capacity
        /// and the same null result for small objects.
        /// </summary>
        private List<INode> GetNonWalkableBlocks()
        {
            if (Size >= MINIMUM_BUILDING_SIZE_TO_SPAWN)
            {
                int dimension = Size * Size - (Size - 2) * (Size - 2);
                List<INode> nonWalkableOuterBuildingBlock = new List<INode>(dimension);
                INode node;
                for (int i = 0; i < Size; i++)
                {
                    for (int k = 0; k < Size; k++)
                    {
                        node = map.GetNode(Coords.X + i, Coords.Y + k);
                        if (!node.IsWalkable)
                        {
                            nonWalkableOuterBuildingBlock.Add(node);
                        }
                    }
                }
                return nonWalkableOuterBuildingBlock;
            }
            return null;
        }

        /// <summary>
        /// Picks a cell with the building's own Random, or index 0 when no building is attached. If
        /// no cell in the square is walkable, the list is empty and indexing it throws.
        /// </summary>
        public INode GetRandomWalkableBlock()
        {
            if (Size >= MINIMUM_BUILDING_SIZE_TO_SPAWN)
            {
                List<INode> walkableBlocks = GetWalkableBlocks();
                int index = 0;
                if (Building != null)
                {
                    index = Building.Random.Next(0, walkableBlocks.Count);
                }
                return walkableBlocks[index];
            }
            return null;
        }

        /// <summary>
        /// Offsets are relative to the anchor. For size 3, (0,2) and (2,1) lie on the ring, (1,1)
        /// is inner, and (3,0) is outside the square.
        /// </summary>
        bool IsOuterBuildingBlockOffset(int xOffset, int yOffset, int buildingSize)
        {
            return ((xOffset == 0 || xOffset == buildingSize - 1) && (0 <= yOffset && yOffset <= buildingSize - 1) || ((yOffset == 0 || yOffset == buildingSize - 1) && 0 <= xOffset && xOffset <= buildingSize - 1));
        }

		/// <summary>
		/// Steps along the parent's outer ring using only the directions set on the path, trying
		/// North, West, South, East in that order. A direction is skipped if its candidate cell
		/// leaves the ring or if it was the last one used. Each step advances that direction's
		/// counter and sets it back to 0 once the next step would leave the square, so the
		/// following candidate is this block again.
		/// </summary>
		public INode GetNextSpreadBlock()
		{
            Block parent = ParentNode as Block;
		    if (parent != null)
			{
                int x = Coords.X - ParentNode.Coords.X;
                int y = Coords.Y - ParentNode.Coords.Y;
                int xFin = x;
                int yFin = y;
                if (firstSpread)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        spreadIndexByDirections[i] = 1;
                    }
                    firstSpread = false;
                }
                else
                {
                    bool isNorth = (Direction.North & Directions) == Direction.North;
                    bool isWest = (Direction.West & Directions) == Direction.West;
                    bool isSouth = (Direction.South & Directions) == Direction.South;
                    bool isEast = (Direction.East & Directions) == Direction.East;
                    // Example for a parent of Size 3, this block at offset (2,1), counter 1: the
                    // candidate (2,0) is on the ring, so Dependencies[0*3 + 2 - 1] =
                    // Dependencies[1] is returned. The counter becomes 2, and since 1 - 2 < 0 it
                    // is reset to 0.
                    if (isNorth && IsOuterBuildingBlockOffset(x, y - spreadIndexByDirections[0], parent.Size) && lastSpreadDirection != Direction.North)
                    {
                        yFin = y - spreadIndexByDirections[0];
                        lastSpreadDirection = Direction.North;
                        spreadIndexByDirections[0]++;
                        if (y - spreadIndexByDirections[0] < 0)
                        {
                            spreadIndexByDirections[0] = 0;
                        }
                    }
                    else if (isWest && IsOuterBuildingBlockOffset(x + spreadIndexByDirections[1], y, parent.Size) && lastSpreadDirection != Direction.West)
                    {
                        xFin = x + spreadIndexByDirections[1];
                        lastSpreadDirection = Direction.West;
                        spreadIndexByDirections[1]++;
                        if (x + spreadIndexByDirections[1] >= parent.Size)
                        {
                            spreadIndexByDirections[1] = 0;
                        }
                    }
                    else if (isSouth && IsOuterBuildingBlockOffset(x, y + spreadIndexByDirections[2], parent.Size) && lastSpreadDirection != Direction.South)
                    {
                        yFin = y + spreadIndexByDirections[2];
                        lastSpreadDirection = Direction.South;
                        spreadIndexByDirections[2]++;
                        if (y + spreadIndexByDirections[2] >= parent.Size)
                        {
                            spreadIndexByDirections[2] = 0;
                        }
                    }
                    else if (isEast && IsOuterBuildingBlockOffset(x - spreadIndexByDirections[3], y, parent.Size) && lastSpreadDirection != Direction.East)
                    {
                        xFin = x - spreadIndexByDirections[3];
                        lastSpreadDirection = Direction.East;
                        spreadIndexByDirections[3]++;
                        if (x - spreadIndexByDirections[3] < 0)
                        {
                            spreadIndexByDirections[3] = 0;
                        }
                    }
                }

                // Offset (0,0) has no Dependencies entry, so this block is returned in that case,
                // as it is when no parent exists.
                if (xFin != 0 || yFin != 0)
				{
                    return parent.Dependencies[yFin * parent.Size + xFin - 1];
				}			       
			}
		    return this;
		}

        /// <summary>
        /// Produces a display offset for the same ring directions, a quarter of a block scaled by
        /// counter / MAX_SPREAD_OFFSET_SIZE. A direction only moves things once its counter is
        /// above 0.
        /// </summary>
        public Vector3 GetNextSpreadOffset()
        {
            Block parent = ParentNode as Block;
            if (parent != null)
            {
                int x = Coords.X - ParentNode.Coords.X;
                int y = Coords.Y - ParentNode.Coords.Y;
                float xOffset = 0;
                float yOffset = 0;
                // Integer division, so a blockWidth of 90 gives a step of 22, not 22.5.
                int xSpreadBlockSize = map.blockWidth / 4;
                int ySpreadBlockSize = map.blockHeight / 4;
                bool isNorth = (Direction.North & Directions) == Direction.North;
                bool isWest = (Direction.West & Directions) == Direction.West;
                bool isSouth = (Direction.South & Directions) == Direction.South;
                bool isEast = (Direction.East & Directions) == Direction.East;
                // Sign per direction: North (-x, +y), West (-x, -y), South (+x, -y), East (+x,
                // +y). With a step of 25 and counter 1, North yields (-12.5, +12.5 scaled to
                // height).
                if (isNorth && IsOuterBuildingBlockOffset(x, y - spreadOffsetIndexByDirections[0], parent.Size) && lastSpreadOffsetDirection != Direction.North)
				{
                    if (spreadOffsetIndexByDirections[0] > 0)
                    {
                        float length = (float)spreadOffsetIndexByDirections[0] / (float)MAX_SPREAD_OFFSET_SIZE;
                        xOffset = -xSpreadBlockSize * length;
                        yOffset = ySpreadBlockSize * length;
                        lastSpreadOffsetDirection = Direction.North;
                        spreadOffsetIndexByDirections[0]++;
                    }
                }
                else if (isWest && IsOuterBuildingBlockOffset(x + spreadOffsetIndexByDirections[1], y, parent.Size) && lastSpreadOffsetDirection != Direction.West)
                {
                    if (spreadOffsetIndexByDirections[1] > 0)
                    {
                        float length = (float)spreadOffsetIndexByDirections[1] / (float)MAX_SPREAD_OFFSET_SIZE;
                        xOffset = -xSpreadBlockSize * length;
                        yOffset = -ySpreadBlockSize * length;
                        lastSpreadOffsetDirection = Direction.West;
                        spreadOffsetIndexByDirections[1]++;
                    }
                }
                else if (isSouth && IsOuterBuildingBlockOffset(x, y + spreadOffsetIndexByDirections[2], parent.Size) && lastSpreadOffsetDirection != Direction.South)
                {
                    if (spreadOffsetIndexByDirections[2] > 0)
                    {
                        float length = (float)spreadOffsetIndexByDirections[2] / (float)MAX_SPREAD_OFFSET_SIZE;
                        xOffset = xSpreadBlockSize * length;
                        yOffset = -ySpreadBlockSize * length;
                        lastSpreadOffsetDirection = Direction.South;
                        spreadOffsetIndexByDirections[2]++;
                    }
                }
                else if (isEast && IsOuterBuildingBlockOffset(x - spreadOffsetIndexByDirections[3], y, parent.Size) && lastSpreadOffsetDirection != Direction.East && spreadOffsetIndexByDirections[3] > 0)
                {
                    float length = (float)spreadOffsetIndexByDirections[3] / (float)MAX_SPREAD_OFFSET_SIZE;
                    xOffset = xSpreadBlockSize * length;
                    yOffset = ySpreadBlockSize * length;
                    lastSpreadOffsetDirection = Direction.East;
                    spreadOffsetIndexByDirections[3]++;
                }
                // While no offset direction has been recorded, every counter is primed to 1, so
                // the next call can produce a half-length offset.
                if (lastSpreadOffsetDirection == Direction.None)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        spreadOffsetIndexByDirections[i] = 1;
                    }
                }
                // After a counter is used at 1 it is incremented to 2, and it returns to 0 here,
                // so each direction alternates between an offset step and a pause.
                for (int i = 0; i < 4; i++)
                {
                    if (spreadOffsetIndexByDirections[i] >= MAX_SPREAD_OFFSET_SIZE)
                    {
                        spreadOffsetIndexByDirections[i] = 0;
                    }
                }
                return new Vector3(xOffset, yOffset, 0);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Writes the directions that the Directions property and both spread methods read back.
        /// </summary>
        public void UpdateDirections(Direction directions)
        {
            if (path != null)
            {
                path.UpdateDirections(directions);
            }
        }

        #region color management
        /// <summary>
        /// Makes the block, its dependencies, its building and its path returning to the original color.
        /// For example : After a block was targeted and deselected.
        /// </summary>
        public void ResetColor()
        {
            SetColor(Color.white);
        }

        /// <summary>
        /// Changes the specified color for the block itself, its dependencies, its building and its path
        /// </summary>
        /// <param name="color">Color.</param>
        public void SetColor(Color color)
		{
            // Recurses into every dependency, so each covered cell's path takes the color, then
            // tints this block's path and its building.
            if (Dependencies != null)
            {
                int l = Dependencies.Length;
                for (int i = 0; i < l; i++)
                {
                    Dependencies[i].SetColor(color);
                }
            }
            if (path != null)
            {
                path.SetColor(color);
            }
            if (Building != null)
            {
                AssetsColoration.ColorGameObject(Building.gameObject, color);
            }
		}

        /// <summary>
        /// Same as SetColor but will make dependencies blink, used in UI edition to show that they needs to be removed.
        /// </summary>
        /// <param name="color">Color.</param>
        public void SetBlinkColor(Color color)
        {
            // Same traversal as SetColor, but uses the blinking variants on the path and on the
            // building coloration.
            if (Dependencies != null)
            {
                int l = Dependencies.Length;
                for (int i = 0; i < l; i++)
                {
                    Dependencies[i].SetBlinkColor(color);
                }
            }
            if (path != null)
            {
                path.SetBlinkColor(color);
            }
            if (Building != null)
            {
                AssetsColoration.ColorGameObject(Building.gameObject, color, true);
            }
        }
        #endregion

        public void SetPathEditable(bool editable)
        {
            if (path != null)
            {
                path.SetEditable(editable);
            }
        }

        #region helper methods
        public void UpdatePathVisual()
        {
            if (path != null)
            {
                path.UpdateVisual();
            }
        }

        public void ShowPlus(bool visibility)
        {
            if (path != null)
            {
                path.ShowPlus(visibility);
            }
        }

        public void ShowMinus(bool visibility)
        {
            if (path != null)
            {
                path.ShowMinus(visibility);
            }
        }
        #endregion

        /// <summary>
		/// Returns a list of central blocks to help for rendering. A 4x4 building will return the 4 central blocks 6,6 | 7,6 | 6,7 | 7,7 .
        /// This method is for the battle replay where the level of each unit is displayed in the middle of central blocks.
		/// </summary>
        public List<Block> GetCenterBlocks()
        {
            // Empty without a building. For an even Size, the 2x2 center starts at offset
            // Size/2-1; for Size 4 it yields offsets (1,1), (1,2), (2,1), (2,2), which are
            // Dependencies 4, 8, 5, 9. For Size 2 the block at (0,0) is this block itself.
            List<Block> centerBlocks = new List<Block>();
            if (Building != null)
			{
                if (Size > 1)
				{
                    if ((Size & 1) == 0)
					{
                        int gridTopLeftCornerOffsetCoordinate = Size / 2 - 1;
                        int gridBottomRightCornerOffsetCoordinate = gridTopLeftCornerOffsetCoordinate + 2;
                        for (int x = gridBottomRightCornerOffsetCoordinate, i = gridTopLeftCornerOffsetCoordinate; i < x; ++i)
						{
                            for (int y = gridTopLeftCornerOffsetCoordinate; y < x; ++y)
							{
                                centerBlocks.Add(i == 0 && y == 0 ? this : Dependencies[y * Size + i - 1]);
							}
						}
					}
                    else
					{
                        // For an odd Size the single middle cell is used. Size 3 gives offset 1,
                        // so Dependencies[1*3 + 1 - 1] = Dependencies[3], the cell at (1,1).
                        int topLeftCornerOffsetCoordinate = (Size - 1) / 2;
                        centerBlocks.Add(Dependencies[topLeftCornerOffsetCoordinate * Size + topLeftCornerOffsetCoordinate - 1]);
					}
				}
                else
				{
                    centerBlocks.Add(this);
				}
			}
            return centerBlocks;
		}

		/// <summary>
        /// The main method who creates a defensive unit then attach it to the most central block. 
        /// Note that if method call is made by a building (see DefensiveComponent), computeRandomBlock has to be false.
		/// </summary>
        /// <param name="unitId">Unit's ID</param>
        /// <param name="ownerId">Owner's ID</param>
        /// <param name="computeRandomBlock">If set to <c>true</c> compute random block that is not the current.</param>
        public GameObject AddUnit(int unitId, string ownerId, bool computeRandomBlock, bool isBattle)
        {
            // Spawns from the "DefensiveUnits" pool. AttachUnit makes this block the unit's
            // SpawnBlock only when Size is at least 3.
            GameObject unit = PoolManager.Get("DefensiveUnits").Spawn(DG.Core.DataManager.Instance.Get<DG.Model.PrefabModel>().UnitPrefabs[unitId]);
            UnitBehaviour behaviour = unit.GetComponent<UnitBehaviour>();
            AttachUnit(behaviour);
            Block currentBlock = this;
            if (computeRandomBlock)
            {
                // The random pick can be this same anchor cell, and it is null when Size is below
                // 3, so the unit is then initialised with no block.
                currentBlock = GetRandomWalkableBlock() as Block;
            }

            // In a replay battle the unit is driven as a Bot; otherwise it is a Defense unit. Its
            // level comes from the user model.
            behaviour.Init(isBattle
                && DG.Core.DataManager.Instance.Get<DG.Model.BattleModel>().Type == BattleModel.BattleType.Replay
                ? UnitBehaviour.UnitBehaviourType.Bot
				: UnitBehaviour.UnitBehaviourType.Defense,
                            unitId,
                            userModel.GetUnitLevel(unitId),
                            ownerId,
                            currentBlock,
                            true);
            return unit;
        }

        /// <summary>
        /// Attaches the specified unitBehaviour to the block. It means that this is its SpawnBlock.
        /// </summary>
        /// <param name="unitBehaviour">Unit behaviour.</param>
        public void AttachUnit(UnitBehaviour unitBehaviour)
        {
            // Smaller objects have no walkable ring to spawn from, so their units keep whatever
            // SpawnBlock they had.
            if (Size >= MINIMUM_BUILDING_SIZE_TO_SPAWN)
            {
                unitBehaviour.DefensiveComponent.SpawnBlock = this;
            }
        }

        /// <summary>
        /// Check if byGameObject can attack our current block du to the type of it's parent (1x2 block if no parent, same checking 2x2)
        /// </summary>
        /// <returns><c>true</c>, if attackable building block was ised, <c>false</c> otherwise.</returns>
        /// <param name="byGameObject">The GameObject which can perhaps attack us</param>
        /// <param name="parentBlock">The parent that could be attackable by byGameObject</param>
        public bool IsAttackableBuildingBlock(GameObject byGameObject, out Block parentBlock)
        {
            // The out parameter is set even when false is returned. A unit's own building is
            // excluded by comparing instance IDs, and the remaining test matches
            // IsInnerBuildingBlock.
            parentBlock = ParentNode as Block;
            if (parentBlock != null
                && parentBlock.IsAttackable
                && parentBlock.Building.gameObject.GetInstanceID() != byGameObject.GetInstanceID())
            {
                if (parentBlock.Size < MINIMUM_BUILDING_SIZE_TO_SPAWN)
                {
                    return true;
                }
                int xOffset = Coords.X - parentBlock.Coords.X;
                int yOffset = Coords.Y - parentBlock.Coords.Y;
                return (0 < xOffset && xOffset < parentBlock.Size - 1) && (0 < yOffset && yOffset < parentBlock.Size - 1);
            }
            return false;
        }

        /// <summary>
        /// Uses only the argument, not this block: a linear scan of every unit in the model,
        /// matching SpawnBlock by reference. Returns an empty list when none match.
        /// </summary>
        public List<UnitBehaviour> GetAllUnitsOfSpawnBlock(Block spawnBlock)
        {
            List<UnitBehaviour> units = new List<UnitBehaviour>();
            int unitsCount = unitModel.Units.Count;
            for (int i = 0; i < unitsCount; i++)
            {
                if (unitModel.Units[i].DefensiveComponent.SpawnBlock == spawnBlock)
                {
                    units.Add(unitModel.Units[i]);
                }
            }
            return units;
        }

        /// <summary>
        /// When the building is destroyed, its dependency cells become their own parents, which
        /// makes them walkable again if activated. Building and the Dependencies array stay on the
        /// anchor.
        /// </summary>
        void BuildingDefensiveComponentDestroyed(object sender, ItemEventArgs e)
        {
            if (Building != null)
            {
                ResetDependencies();
            }
        }

        /// <summary>
        /// Only parentage is undone; the array itself stays for callers that clear it separately.
        /// </summary>
        void ResetDependencies()
        {
            if (Dependencies != null)
            {
                int l = Dependencies.Length;
                for (int i = 0; i < l; i++)
                {
                    Dependencies[i].ParentNode = Dependencies[i];
                }
            }
        }

        /// <summary>
        /// Full clear used on a building's previous block during a move. Unlike DetachBuilding, it
        /// also drops the Dependencies array, Size, spawn point and flag. Nothing happens when no
        /// building is attached.
        /// </summary>
        void ResetBuilding()
        {
            if (Building != null)
            {
                ResetDependencies();
                Building.DefensiveComponent.Destroyed -= BuildingDefensiveComponentDestroyed;
                Dependencies = null;
                Building = null;
                Size = 1;
                IsSpawnPoint = false;
                Flag = null;
            }
        }
    }
}
