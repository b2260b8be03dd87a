/*
 * Holds the dungeon grid for the current session and fills it in stages. InitMap lays out and
 * activates blocks, Load then places paths, buildings, pits, rubble and other content from a saved
 * map, and server messages later add troops or pits. Block activation drives the path network:
 * ComputeDirections and UpdateNeighbours link each activated interior block to its activated
 * neighbours, and IsAllLinkedToEnter flood-fills those links from the first enter. Placed
 * buildings and pits are indexed in BuildingsByCategory and Pits, which ResetModel empties.
 * InitModel must run before the map is used, InitMap must run before Load, and many methods assume
 * Map is already set.
 */
using UnityEngine;
using System;
using DG.Gameplay.Items.Units;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using DG.VO;
using DG.Core;
using Zenrorel.IO;
using Direction = DG.Utils.Directions.Direction;
using DG.Gameplay;
using DG.DataStructures;
using DG.Managers;
using PridaTor.Utils;
using PridaTor.Utils.Pooling;
using GameSparks.Core;
using DG.Gameplay.Items.Pits;

namespace DG.Model
{
    using Eppy;
    /// <summary>
    /// The grid has three zones. The interior runs from margin to mapWidth - margin and holds paths
    /// and buildings. The outermost band is activeMargin blocks thick. A band lies between the two.
    /// The interior test x &gt;= margin &amp;&amp; x &lt; mapWidth - margin recurs throughout.
    /// </summary>
    public class MapModel : BaseModel
    {
        /// <summary>
        /// Scratch grid for IsAllLinkedToEnter, reallocated at full map size by each InitCoroutine.
        /// Each cell collects the Direction bits of edges the flood fill has already walked.
        /// </summary>
        private Direction[,] blocksLinks;

        private UserModel userModel;
        private UnitModel unitModel;
        private ConfigModel configModel;

        /// <summary>
        /// The edit mode events are raised only through the public OnEnterEditMode and
        /// OnExitEditMode methods; nothing in this class calls them itself.
        /// </summary>
        public event EventHandler EnterEditMode;
        public event EventHandler ExitEditMode;
        public event EventHandler MapInitiated;
        /// <summary>
        /// Raised by AddBuilding after the block and the category lists are updated, so handlers
        /// see the building already indexed.
        /// </summary>
        public event SetBuildingHandler BuildingAdded;
        public delegate void SetBuildingHandler(object sender, SetBuildingEventArgs args);

        public DungeonMap Map { get; private set; }

        /// <summary>
        /// Has one key for each BuildingCategory integer value from -1 to 9, as created in
        /// InitModel. The None list collects every added building's block next to its own category
        /// list.
        /// </summary>
        public Dictionary<BuildingCategory, IList<Block>> BuildingsByCategory { get; private set; }

        /// <summary>
        /// Blocks that received a pit through SetPit, in placement order; LoadCoroutine walks it to
        /// start pit collection.
        /// </summary>
        public IList<Block> Pits { get; private set; }


        public MapModel() : base()
        {

        }


        public void OnMapInitiated()
        {
            if (MapInitiated != null)
                MapInitiated(this, EventArgs.Empty);
        }


        public void OnEnterEditMode()
        {
            if (EnterEditMode != null)
                EnterEditMode(this, EventArgs.Empty);
        }


        public void OnExitEditMode()
        {
            if (ExitEditMode != null)
                ExitEditMode(this, EventArgs.Empty);
        }


        private void OnBuildingAdded(BuildingBehaviour building)
        {
            if (BuildingAdded != null)
                BuildingAdded(this, new SetBuildingEventArgs(building));
        }


        /// <summary>
        /// Fetches the sibling models once and caches them for the message handler and the loading
        /// code.
        /// </summary>
        public override void InitModel()
        {
            userModel = DataManager.Instance.Get<UserModel>();
            unitModel = DataManager.Instance.Get<UnitModel>();
            configModel = DataManager.Instance.Get<ConfigModel>();

            BuildingsByCategory = new Dictionary<BuildingCategory, IList<Block>>();
            Pits = new List<Block>();
            // One empty list per integer value from -1 to 9, so AddBuilding with a category
            // outside that range throws KeyNotFoundException.
            for (int i = -1, max = 10; i < max; ++i)
                BuildingsByCategory.Add((BuildingCategory)i, new List<Block>());

            // Subscribed here and removed in OnDisable; OnMessageReceived ignores messages until a
            // map is loaded and owned by the local user.
            GameManager.Instance.MessageReceived += OnMessageReceived;
        }


        /// <summary>
        /// Detaches the server-message handler added in InitModel so no further message reaches
        /// this model after it is disabled.
        /// </summary>
        void OnDisable()
        {
            GameManager.Instance.MessageReceived -= OnMessageReceived;
        }


        /// <summary>
        /// Spawns a defensive unit from the DefensiveUnits pool and attaches it to the first house
        /// block. It initialises the unit at block (x, y) with the current user's level for that
        /// unit. Throws when no house exists, and adds nothing when the pool returns null.
        /// </summary>
        public void AddTroopFromMessage(int x, int y, int unitId)
        {
            IList<Block> blocks;
            if (BuildingsByCategory.TryGetValue(BuildingCategory.HouseBuilding, out blocks) && blocks.Count > 0)
            {
                // The unit id is used directly as the prefab index, so unitId must be a valid
                // index into UnitPrefabs.
                var unit = PoolManager.Get("DefensiveUnits").Spawn(DataManager.Instance.Get<PrefabModel>().UnitPrefabs[unitId]);
                if (unit != null)
                {
                    var unitBehaviour = unit.GetComponent<UnitBehaviour>();
                    blocks[0].AttachUnit(unitBehaviour);
                    var block = DataManager.Instance.Get<MapModel>().GetBlock(x, y);
                    unitBehaviour.Init(UnitBehaviour.UnitBehaviourType.Defense, unitId, userModel.GetUnitLevel(unitId), userModel.UserId, block, true);
                    unitModel.AddUnit(unitBehaviour);
                }
            }
            else
                throw new System.Exception("No House Building available");
        }


        /// <summary>
        /// Handles a message only when the local user owns the loaded map and Map is set; anything
        /// else is dropped before the payload is read.
        /// </summary>
        private void OnMessageReceived(object sender, ServiceMessageEventArgs args)
        {
            if (!isMapOwner)
                return;

            if (Map == null)
                return;

            if (args.Message.Type == ServiceMessageType.DefenderHand)
            {
                // DefenderHand uses the payload's From coordinates as the unit's starting block;
                // AddTroopFromMessage throws if the map has no house.
                var messageData = StringSerializationAPI.Deserialize<SpawnHouseUnitData>(args.Message.Data.ToString());
                AddTroopFromMessage(messageData.FromX, messageData.FromY, messageData.UnitId);
            }
            else
            if (args.Message.Type == ServiceMessageType.ResourceFound)
            {
                var messageData = StringSerializationAPI.Deserialize<GetNewPitCommandData>(args.Message.Data.ToString());

                // Entries with a null Pit are skipped. Each new pit is attached through SetPit
                // under the local user's id, then a localized alert naming the pit and a sound
                // follow for each one.
                var newPits = new List<MapBlock>(messageData.NewPits);
                for (int i = 0, max = newPits.Count; i < max; ++i)
                {
                    var pitBlock = newPits[i];
                    if (pitBlock.Pit != null)
                    {
                        SetPit(pitBlock.X, pitBlock.Y, pitBlock.Pit, DataManager.Instance.Get<UserModel>().UserId);

                        var msg = new StringBuilder();
                        PitVO pitData = DataManager.Instance.Get<GameModel>().Get<PitVO>(pitBlock.Pit.Id);
                        msg.AppendFormat(Language.Get("WF_ALERT_POSITIVE_8"), pitData.LocalizedName());

                        DataManager.Instance.Get<GameModel>().DisplayMessage(msg.ToString(), SystemMessageType.Positive);

                        SoundManager.i.PlaySound(SoundManager.i.sfx_pit_complete);
                    }
                }

                // Removed pits only detach the pit from the block; coordinates that give no block
                // are skipped.
                var deletedPits = new List<MapBlock>(messageData.RemovedPits);
                for (int i = 0, max = deletedPits.Count; i < max; ++i)
                {
                    var pitBlock = deletedPits[i];
                    if (pitBlock.Pit != null)
                    {
                        Block block = GetBlock(pitBlock.X, pitBlock.Y);
                        if (block != null)
                            block.DetachPit();
                    }
                }
            }
            else
            if (args.Message.Type == ServiceMessageType.RequestTroops)
            {
                // RequestTroops sets the user flag, then shows the icon on the first house, which
                // throws when BuildingsByCategory holds no house.
                userModel.HasTroopsRequests = true;

                ShowTroopRequestIcon();
            }
        }


        /// <summary>
        /// Returns the spawned paths and rubbles to their pools before rebuilding. Unity runs a
        /// started coroutine up to its first yield at once, so Map and all blocks are set by the
        /// time InitMap returns.
        /// </summary>
        public void InitMap(DungeonMap map)
        {
            // Load paths
            PoolManager.Get("Paths").RecycleAllPrefabPools();
            PoolManager.Get("Rubbles").RecycleAllPrefabPools();

            StartCoroutine(InitCoroutine(map));
        }


        /// <summary>
        /// Initialises every block, then sorts it into a zone. Interior blocks get InitPath, blocks
        /// in the outer activeMargin band are activated, and the band between them is only
        /// initialised. Each enter then gets a corridor through that band. All work happens before
        /// the single yield, so MapInitiated fires synchronously.
        /// </summary>
        public IEnumerator InitCoroutine(DungeonMap map)
        {
			Map = map;
            // Sized to the full map because IsAllLinkedToEnter indexes it with map coordinates.
            blocksLinks = new Direction[Map.mapWidth, Map.mapHeight];

            for (int x = 0; x < Map.mapWidth; x++)
            {
                for (int y = 0; y < Map.mapHeight; y++)
                {
                    Block block = GetBlock(x, y);
                    block.Init(Map, new TwoDPoint(x, y), Map);

                    // Example with mapWidth 20, margin 3 and activeMargin 1: x 3 to 16 is
                    // interior, x 0 and 19 are activated, and x 1, 2, 17 and 18 are only
                    // initialised.
                    if (x >= Map.margin && x < Map.mapWidth - Map.margin && y >= Map.margin && y < Map.mapHeight - Map.margin)
                    {
                        block.InitPath();
                    }
                    else if ((x >= 0 && x < Map.activeMargin) || (x >= Map.mapWidth - Map.activeMargin && x < Map.mapWidth) || (y >= 0 && y < Map.activeMargin) || (y >= Map.mapHeight - Map.activeMargin && y < Map.mapHeight))
                    {
                        block.Activate();
                    }
                }
            }

            Block enterBlock;
            int xMult, yMult;


            // Enters
            int entersCount = Map.enters.Length;
            // One more than the number of corridor steps, because the loop below runs j from 1 to
            // margin - activeMargin.
            int blockToActivateCount = Map.margin - Map.activeMargin + 1;

            for (int i = 0; i < entersCount; ++i)
            {
                xMult = 0;
                yMult = 0;

                enterBlock = ComputeEnterBlock(Map.enters[i]);

                // The multipliers point from the enter block outward toward the nearer edge. A
                // West enter sits on the high-x interior edge and steps +x, while an East enter
                // sits at x = margin and steps -x; North and South do the same on y.
                switch (Map.enters[i])
                {
                    case Direction.West:
                        xMult = 1;
                        yMult = 0;
                        break;
                    case Direction.South:
                        xMult = 0;
                        yMult = 1;
                        break;
                    case Direction.East:
                        xMult = -1;
                        yMult = 0;
                        break;
                    case Direction.North:
                        xMult = 0;
                        yMult = -1;
                        break;
                }

                // West enter with mapWidth 20, margin 3 and activeMargin 1: the enter is at x 16
                // and blockToActivateCount is 3. So x 17 and 18 are activated, and the corridor
                // meets x 19, which the outer band already activated.
                for (int j = 1; j < blockToActivateCount; ++j)
                {
                    var blockToActivate = GetBlock(enterBlock.Coords.X + (j * xMult), enterBlock.Coords.Y + (j * yMult));
                    blockToActivate.Activate();
                }
            }

            OnMapInitiated();

            yield return null;
        }


        /// <summary>
        /// Reports whether this direction is among the map's enters and returns that enter's block;
        /// the first match wins, and block stays null on false.
        /// </summary>
        public bool HasEnter(Direction direction, out Block block)
        {
            block = null;
            for (int i = 0, max = Map.enters.Length; i < max; ++i)
            {
                if (Map.enters[i] == direction)
                {
                    block = ComputeEnterBlock(Map.enters[i]);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// An enter sits on the last interior row or column, at the midpoint of the other axis.
        /// West is on the high-x edge, East at x = margin, North at y = margin and South on the
        /// high-y edge. Any other direction gives null. Example: mapWidth 20, mapHeight 15 and
        /// margin 3 put West at (16, 7) and North at (10, 3).
        /// </summary>
        public Block ComputeEnterBlock(Direction direction)
        {
            switch (direction)
            {
                case Direction.West: return GetBlock(Map.mapWidth - Map.margin -1, Map.mapHeight / 2);
                case Direction.South: return GetBlock(Map.mapWidth / 2 , Map.mapHeight - Map.margin - 1);
                case Direction.East: return GetBlock(Map.margin, Map.mapHeight / 2);
                case Direction.North: return GetBlock(Map.mapWidth / 2, Map.margin);
            }
            return null;
        }


        /// <summary>
        /// Recomputes every enter block on each call. UpdateNeighbours uses it to refresh nothing
        /// around an enter.
        /// </summary>
        public bool IsEnter(int x, int y)
        {
            for (int i = 0, max = Map.enters.Length; i < max; ++i)
            {
                var block = ComputeEnterBlock(Map.enters[i]);
                if (block.Coords.X == x && block.Coords.Y == y)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Maps any cell of a footprint to its parent node; returns null when the cell is off the
        /// map or its ParentNode is not a Block.
        /// </summary>
        public Block GetMainBlock(int x, int y)
        {
            Block block = GetBlock(x, y);
            if (block != null)
            {
                block = block.ParentNode as Block;
            }

            return block;
        }


        /// <summary>
        /// Tests whether the size-by-size footprint with top-left corner (x, y) fits the interior,
        /// or the whole map when checkInMargin is true. Example: mapWidth 20, margin 3 and size 2
        /// accept x 3 to 15, since x + 1 must stay below 17. Returns false while no map is loaded.
        /// </summary>
        public bool BlockExists(int x, int y, int size = 1, bool checkInMargin = false)
        {
            if (Map != null)
            {
                int minX, maxX, minY, maxY;
                if (checkInMargin)
                {
                    minX = 0;
                    maxX = Map.mapWidth;
                    minY = 0;
                    maxY = Map.mapHeight;
                }
                else
                {
                    minX = Map.margin;
                    maxX = Map.mapWidth - Map.margin;
                    minY = Map.margin;
                    maxY = Map.mapHeight - Map.margin;
                }

                return (minX <= x && x + (size-1) < maxX) && (minY <= y && y + (size-1) < maxY);
            }
            else
                return false;
        }


        /// <summary>
        /// Returns null before a map is set and whenever the node is not a Block.
        /// </summary>
        public Block GetBlock(int x, int y)
        {
            if (Map == null)
                return null;

            return Map.GetNode(x, y) as Block;
        }


        /// <summary>
        /// Lowers the node position by half the footprint height in integer arithmetic: size 3 with
        /// blockHeight 5 gives a delta of -7, because 15 / 2 truncates.
        /// </summary>
        public Vector3 GetBlockPosition(int x, int y, int size)
        {
            int delta = - (size * Map.blockHeight / 2);
            Vector3 pos = Map.GetNodePosition(x, y);
            pos.y += delta;
            return pos;
        }


        /// <summary>
        /// Probes the four world positions range units away, in the order up, right, left, down,
        /// and returns on the first activated block. The out coordinates keep the last probed node,
        /// or 0,0 when range is not positive, even when the result is false.
        /// </summary>
        public bool GetBlockAtRange(Vector3 position, int range, out int blockX, out int blockY)
        {
            blockX = blockY = 0;
            if (range > 0)
            {
                // Check up neighbour
                if (Map.GetNodeAtPosition(new Vector2(position.x, position.y + range), out blockX, out blockY))
                {
                    var block = GetBlock(blockX, blockY);

                    if (block != null && block.State == Block.BlockState.Activated)
                        return true;
                }

                // Check right neighbour
                if (Map.GetNodeAtPosition(new Vector2(position.x + range, position.y), out blockX, out blockY))
                {
                    var block = GetBlock(blockX, blockY);
                    if (block != null && block.State == Block.BlockState.Activated)
                        return true;
                }

                // Check left neighbour
                if (Map.GetNodeAtPosition(new Vector2(position.x - range, position.y), out blockX, out blockY))
                {
                    var block = GetBlock(blockX, blockY);
                    if (block != null && block.State == Block.BlockState.Activated)
                        return true;
                }

                // Check down neighbour
                if (Map.GetNodeAtPosition(new Vector2(position.x, position.y - range), out blockX, out blockY))
                {
                    var block = GetBlock(blockX, blockY);
                    if (block != null && block.State == Block.BlockState.Activated)
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Keeps the block at (x, y) when it exists and is not deactivated. Otherwise it falls back
        /// to GetBlockAtRange and takes the main block of the activated neighbour found. If that
        /// search fails, the original block, possibly null, is returned, and the out coordinates
        /// hold whatever GetBlockAtRange left.
        /// </summary>
        public Block GetMainBlockAtRange(Vector3 position, int x, int y, int range, out int blockX, out int blockY)
        {
            blockX = x;
            blockY = y;
            var block = GetMainBlock(x, y);
            if (block == null || block.State == Block.BlockState.Deactivated)
            {

                if(GetBlockAtRange(position, range, out blockX, out blockY))
                {
                    block = GetMainBlock(blockX, blockY);
                }
            }
            return block;
        }


        /// <summary>
        /// Scans x in the outer loop and y in the inner loop and returns the first top-left corner
        /// that IsBuildable accepts. The loop bounds already keep the footprint inside the
        /// interior. The outputs stay 0,0 when nothing fits.
        /// </summary>
        public bool GetNextBlockToBuild(int size, out int blockX, out int blockY)
        {
            blockX = blockY = 0;
            for (int x = Map.margin; x < Map.mapWidth - Map.margin - size + 1; x++)
            {
                for (int y = Map.margin; y < Map.mapHeight - Map.margin - size + 1; y++)
                {
                    if (GetConstructableNeighbours(x, y, size, out blockX, out blockY))
                        return true;
                }
            }
            return false;
        }


        private bool GetConstructableNeighbours(int x, int y, int size, out int blockX, out int blockY)
        {
            blockX = blockY = 0;
            if (IsBuildable(x, y, size))
            {
                blockX = x;
                blockY = y;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Deactivates the block, then for each cell of its footprint refreshes the activated
        /// neighbours named by block.Directions, so their links are recomputed against the block's
        /// new state.
        /// </summary>
        public void ClearBlock(Block block)
        {
            int size = block.Size;

            block.Deactivate(false);

            for (int i = 0; i < size; ++i)
            {
                for (int j = 0; j < size; ++j)
                    UpdateNeighbours(block.Coords.X + i, block.Coords.Y + j, block.Directions);
            }
        }


        /// <summary>
        /// Only activated blocks get new directions; missing or non-activated blocks are left as
        /// they are.
        /// </summary>
        private void UpdateBlock(int x, int y)
        {
            var block = GetBlock(x, y);
            if (block != null && block.State == Block.BlockState.Activated)
            {
                var directions = ComputeDirections(block.Coords.X, block.Coords.Y);
                block.UpdateDirections(directions);
            }
        }


        /// <summary>
        /// A footprint is buildable only if it lies in the interior and every cell in it is
        /// activated, holds no building and is a main block.
        /// </summary>
        public bool IsBuildable(int x, int y, int size)
        {
            if (BlockExists(x, y, size, false))
            {
                for (int i = 0; i < size; i++)
                {
                    for (int j = 0; j < size; j++)
                    {
                        var block = GetBlock(x + i, y + j);
                        if (block.State != Block.BlockState.Activated || block.Building != null || !block.IsMain)
                            return false;
                    }
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Unlike IsBuildable, this does no bounds check, so every cell of the footprint must exist
        /// on the map. SetBuilding calls it only for forced placement.
        /// </summary>
        public bool IsBlocksActivated(int x, int y, int size)
        {
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    int blockX = x + i, blockY = y + j;
                    if (GetBlock(blockX, blockY).State != Block.BlockState.Activated)
                        return false;
                }
            }

            return true;
        }


        // Check all blocks of the inner matrix (= after the margin)
        public bool IsAllLinkedToEnter()
        {
            // Clears the interior links and flood-fills from the first enter only, then fails on
            // the first activated interior block the fill never reached. Requires blocksLinks from
            // InitCoroutine and at least one enter.
            for (int x = Map.margin; x < Map.mapWidth - Map.margin; x++)
            {
                for (int y = Map.margin; y < Map.mapHeight - Map.margin; y++)
                {
                    blocksLinks[x, y] = Direction.None;
                }
            }

            var enterBlock = ComputeEnterBlock(Map.enters[0]);
            IsLinkedToEnter(enterBlock.Coords.X, enterBlock.Coords.Y, ref blocksLinks);

            for (int x = Map.margin; x < Map.mapWidth - Map.margin; x++)
            {
                for (int y = Map.margin; y < Map.mapHeight - Map.margin; y++)
                {
                    if (GetBlock(x, y).State == Block.BlockState.Activated && blocksLinks[x, y] == Direction.None)
                        return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Depth-first flood fill over activated interior blocks, writing into the blocksLinks
        /// field. Each edge is marked on both cells before recursing, so an edge is walked at most
        /// once and the recursion ends. The depth can grow with the length of the connected path.
        /// Following these masks, North is y - 1, West is x + 1, South is y + 1 and East is x - 1.
        /// </summary>
        private void IsLinkedToEnter(int x, int y, ref Direction[,] buildingsLinked)
        {
            // convert int to 1, 2, 4 or 8 (enum Direction) (binary)
            bool northDir = (1 & (int)blocksLinks[x, y]) == 1;
            bool westDir = (2 & (int)blocksLinks[x, y]) == 2;
            bool southDir = (4 & (int)blocksLinks[x, y]) == 4;
            bool eastDir = (8 & (int)blocksLinks[x, y]) == 8;

            int newX, newY;

            // check North
            newY = y - 1;
            if (!northDir && newY >= Map.margin && newY < Map.mapHeight - Map.margin && Map.NodeExists(x, newY) && GetBlock(x, newY).State == Block.BlockState.Activated)
            {
                // The opposite bit set on the neighbour stops it from walking straight back along
                // the same edge.
                blocksLinks[x, y] |= Direction.North;
                blocksLinks[x, newY] |= Direction.South;
                IsLinkedToEnter(x, newY, ref buildingsLinked);
            }

            // check West
            newX = x + 1;
            if (!westDir && newX >= Map.margin && newX < Map.mapWidth - Map.margin && Map.NodeExists(newX, y) && GetBlock(newX, y).State == Block.BlockState.Activated)
            {
                blocksLinks[x, y] |= Direction.West;
                blocksLinks[newX, y] |= Direction.East;
                IsLinkedToEnter(newX, y, ref buildingsLinked);
            }

            // check South
            newY = y + 1;
            if (!southDir && newY >= Map.margin &&  newY < Map.mapHeight - Map.margin && Map.NodeExists(x, newY) && GetBlock(x, newY).State == Block.BlockState.Activated)
            {
                blocksLinks[x, y] |= Direction.South;
                blocksLinks[x, newY] |= Direction.North;
                IsLinkedToEnter(x, newY, ref buildingsLinked);
            }

            // check East
            newX = x - 1;
            if (!eastDir && newX >= Map.margin && newX < Map.mapWidth - Map.margin && Map.NodeExists(newX, y) && GetBlock(newX, y).State == Block.BlockState.Activated)
            {
                blocksLinks[x, y] |= Direction.East;
                blocksLinks[newX, y] |= Direction.West;
                IsLinkedToEnter(newX, y, ref buildingsLinked);
            }
        }


        /// <summary>
        /// Same footprint test as BlockExists without checkInMargin, but it reads Map directly and
        /// so needs a loaded map.
        /// </summary>
        public bool IsBlockMovable(int x, int y, int size)
        {
            return (Map.margin <= x && x + (size - 1) < Map.mapWidth - Map.margin) && (Map.margin <= y && y + (size - 1) < Map.mapHeight - Map.margin);
        }


        /// <summary>
        /// Places the saved building when space allows, or always when force is true. The return
        /// value only reports whether space existed. A forced placement on unsuitable cells still
        /// creates the building but returns false, and LoadCoroutine then skips that building's
        /// troops, queue, expedition and workers.
        /// </summary>
        bool SetBuilding(int x, int y, MapBlockBuilding buildingInfo, string ownerId, bool force, out Block block, bool isBattle)
        {
            block = null;

            var buildingData = DataManager.Instance.Get<GameModel>().Get<BuildingVO>(buildingInfo.Id);

            // With force, the footprint only needs activated cells, so cells that already hold a
            // building still pass. IsBlocksActivated is evaluated only when force is true.
            bool spaceExists = ((force && IsBlocksActivated(x, y, buildingData.Size)) || IsBuildable(x, y, buildingData.Size));

            if (force || spaceExists)
            {
                block = Map.GetNode(x, y) as Block;

                var building = DataManager.Instance.Get<PrefabModel>().BuildingPrefabs[buildingData.id];

                var buildingBehaviour = (GameObject.Instantiate(building)).GetComponent<BuildingBehaviour>();
                // Seconds left until construction ends. An end time of 1000 with server time 940
                // gives 60, and a finished building gives zero or less.
                int remainingTimeInSeconds = buildingInfo.EndConstructionTime - DataManager.Instance.Get<ServerModel>().UTCTime;
                AddBuilding(buildingBehaviour, buildingData, block, buildingInfo.Level, remainingTimeInSeconds, ownerId, isBattle);

                // Storages whose saved data reports pending resources are flagged so the pending
                // state carries over.
                if (buildingBehaviour.BuildingData.Category == BuildingCategory.ResourceBuilding && buildingInfo.PendingResources > 0)
                {
                    buildingBehaviour.gameObject.GetComponent<StorageComponent>().hasResourcesPending = true;
                }
            }

            return spaceExists;
        }


        /// <summary>
        /// Replay battles run buildings as Bot and every other case as Defense. The block is
        /// indexed twice, in the None list and in its own category, before BuildingAdded is raised.
        /// </summary>
        public void AddBuilding(BuildingBehaviour building, BuildingVO buildingData, Block block, int level, int constructionTime, string ownerId, bool isBattle)
        {
            building.Init(isBattle && DataManager.Instance.Get<BattleModel>().Type == BattleModel.BattleType.Replay ? BuildingBehaviour.BuildingBehaviourType.Bot :
                                                    BuildingBehaviour.BuildingBehaviourType.Defense, buildingData, level, constructionTime, ownerId, block);
            block.AttachBuilding(building);

            BuildingsByCategory[BuildingCategory.None].Add(block);
            BuildingsByCategory[buildingData.Category].Add(block);

            OnBuildingAdded(building);
        }


        /// <summary>
        /// Activates the block and gives it links to its activated interior neighbours or to its
        /// enter side, then refreshes those neighbours so the links go both ways.
        /// </summary>
        public void SetPath(Block block)
        {
            block.Activate();
            /* /!\ Magic Code
             * Only for the first initialisation of the map. When we loaded the dungeon the entrances blocks are not setted.
             */
            var directions = ComputeDirections(block.Coords.X, block.Coords.Y);
            block.UpdateDirections(directions);
            UpdateNeighbours(block.Coords.X, block.Coords.Y, directions);
        }

        /// <summary>
        /// Loads the chest prefab from Resources on every call and places it at the block's
        /// position as a size 1 footprint.
        /// </summary>
        public void SetTreasureChest(MapBlock mapBlock, int x, int y)
        {
            var chest = (GameObject.Instantiate(Resources.Load("Prefabs/TreasureChest")) as GameObject);
            chest.transform.localPosition = GetBlockPosition(x, y, 1);
            chest.GetComponent<TreasureChestBehaviour>().Init(mapBlock, x, y);
        }


        /// <summary>
        /// A pit id of 0 means no pit. A pit is placed only when x or y lies in the band outside
        /// the interior. With mapWidth 20 and margin 3, an x of 1, 2, 18 or 19 qualifies, while 0
        /// and 17 do not. Meeting the test on either axis is enough.
        /// </summary>
        public bool SetPit(int x, int y, MapBlockPit pit, string ownerId)
        {
            if (pit.Id == 0)
                return false;

            PitVO pitData = DataManager.Instance.Get<GameModel>().Get<PitVO>(pit.Id);

            if ((x > 0 && x < Map.margin) || (x > Map.mapWidth - Map.margin && x < Map.mapWidth) ||
            (y > 0 && y < Map.margin) || (y > Map.mapHeight - Map.margin && y < Map.mapHeight))
            {
                Block block = GetBlock(x, y);
                // The prefab is always the one at index 1; the pit's own data comes from pitData
                // and pit.
                var pitPrefab = DataManager.Instance.Get<PrefabModel>().PitPrefabs[1];
                var obj = GameObject.Instantiate(pitPrefab);
                var pitBehaviour = obj.GetComponent<PitBehaviour>();
                pitBehaviour.Init(pitData, pit.Time, pit.StartCollectingTime, pit.EndCollectingTime, ownerId, block, pit);
                block.AttachPit(pitBehaviour);
                // Only successful placements are recorded here, and LoadCoroutine later calls
                // CheckCollect on them.
                Pits.Add(block);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Uses the same band test as SetPit; outside the band nothing is created and the caller is
        /// not told.
        /// </summary>
        public void SetBarbarianCamp(int x, int y, MapBlockBarbarian barbarianBlock, string ownerId)
        {
            if ((x > 0 && x < Map.margin) || (x > Map.mapWidth - Map.margin && x < Map.mapWidth) ||
            (y > 0 && y < Map.margin) || (y > Map.mapHeight - Map.margin && y < Map.mapHeight))
            {
                Block block = GetBlock(x, y);
                var barbarianPrefab = DataManager.Instance.Get<PrefabModel>().BarbarianCampPrefabs[1];
                var obj = GameObject.Instantiate(barbarianPrefab);
                var barbarianCampBehaviour = obj.GetComponent<BarbarianCampBehaviour>();
                barbarianCampBehaviour.Init(ownerId, block, barbarianBlock);

                block.AttachBarbarianCamp(barbarianCampBehaviour);
            }
        }


        /// <summary>
        /// Same band test as SetPit, returning whether the building was placed. LoadCoroutine calls
        /// it once with the coordinates from GameConfig.
        /// </summary>
        public bool SetVideoBuilding(int x, int y, string ownerId)
        {
            if ((x > 0 && x < Map.margin) || (x > Map.mapWidth - Map.margin && x < Map.mapWidth) ||
            (y > 0 && y < Map.margin) || (y > Map.mapHeight - Map.margin && y < Map.mapHeight))
            {
                Block block = GetBlock(x, y);
                var videoBuildingPrefab = DataManager.Instance.Get<PrefabModel>().VideoBuildingPrefabs[1];
                var obj = GameObject.Instantiate(videoBuildingPrefab);
                var videoBuildingBehaviour = obj.GetComponent<VideoBuildingBehaviour>();
                videoBuildingBehaviour.Init(block);

                block.AttachVideoBuilding(videoBuildingBehaviour);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Spawns from the Rubbles pool that InitMap recycles. It does no position test and always
        /// returns true.
        /// </summary>
        public bool SetRubble(int x, int y, MapBlockRubble rubble, string ownerId)
        {
            RubbleVO rubbleData = DataManager.Instance.Get<GameModel>().Get<RubbleVO>(rubble.Id);

            Block block = GetBlock(x, y);
            ObjectsPool rubblesPool = PoolManager.Get("Rubbles");
            var rubblePrefab = DataManager.Instance.Get<PrefabModel>().RubblePrefabs[1];
            RubbleBehaviour rubbleBehaviour;

            rubbleBehaviour = rubblesPool.Spawn(rubblePrefab).GetComponent<RubbleBehaviour>();
            rubbleBehaviour.Init(rubbleData, ownerId, block, rubble);
            block.AttachRubble(rubbleBehaviour);

            return true;
        }


        /// <summary>
        /// Refreshes the neighbour on each side whose bit is set in directions; nothing is
        /// refreshed when (x, y) is an enter block.
        /// </summary>
        private void UpdateNeighbours(int x, int y, Direction directions)
        {
            if (!IsEnter(x, y))
            {
                // convert int to 1, 2, 4 or 8 (enum Direction) (binary)
                bool northDir = (1 & (int)directions) == 1;
                bool westDir = (2 & (int)directions) == 2;
                bool southDir = (4 & (int)directions) == 4;
                bool eastDir = (8 & (int)directions) == 8;

                if (northDir)
                    UpdateBlock(x, y - 1);

                if (westDir)
                    UpdateBlock(x + 1, y);

                if (southDir)
                    UpdateBlock(x, y + 1);

                if (eastDir)
                    UpdateBlock(x - 1, y);
            }
        }


        /// <summary>
        /// Builds the Direction bits for a block. A side is set when the neighbour there is an
        /// activated interior block, or when this block is the enter on that side. The bounds tests
        /// keep margin neighbours out, so only the enter rule links a block outward. Example: the
        /// North enter at y = margin fails y &gt; margin but matches HasEnter(North), so it gets
        /// the North bit.
        /// </summary>
        private Direction ComputeDirections(int x, int y)
        {
            Direction dir = Direction.None;

            Block block;

            if ((y > Map.margin && GetBlock(x, y - 1).State == Block.BlockState.Activated) || 
                (HasEnter(Direction.North, out block) && block.Coords.X == x && block.Coords.Y == y))
                dir |= Direction.North;

            if ((x < Map.mapWidth - Map.margin - 1 && GetBlock(x + 1, y).State == Block.BlockState.Activated)||
                (HasEnter(Direction.West, out block) && block.Coords.X == x && block.Coords.Y == y))
                dir |= Direction.West;

            if ((y < Map.mapHeight - Map.margin - 1 && GetBlock(x, y + 1).State == Block.BlockState.Activated)||
                (HasEnter(Direction.South, out block) && block.Coords.X == x && block.Coords.Y == y))
                dir |= Direction.South;

            if ((x > Map.margin && GetBlock(x - 1, y).State == Block.BlockState.Activated)||
                (HasEnter(Direction.East, out block) && block.Coords.X == x && block.Coords.Y == y))
                dir |= Direction.East;

            return dir;
        }


        /// <summary>
        /// Set at the start of LoadCoroutine by comparing ownerId with the local user id;
        /// OnMessageReceived drops messages while it is false.
        /// </summary>
        public bool isMapOwner { get; private set; }


        /// <summary>
        /// Needs InitMap to have set Map first. callback is invoked without a null check once
        /// loading ends.
        /// </summary>
        public void Load(Map map, bool hasTroopsRequests, string ownerId, bool isBattle, Action callback)
        {
            StartCoroutine(LoadCoroutine(map, hasTroopsRequests, ownerId, isBattle, callback));
        }


        /// <summary>
        /// Loads a saved map into the current grid in a fixed order. The order is enter paths,
        /// saved paths, buildings with their contents, pits, rubble, the pathfinding graph,
        /// construction timers, pit collection, chests, barbarian camps and the video building.
        /// </summary>
        IEnumerator LoadCoroutine(Map map, bool hasTroopsRequests, string ownerId, bool isBattle, Action callback)
        {
            UserModel userModel = DataManager.Instance.Get<UserModel>();
            isMapOwner = userModel.UserId == ownerId;

            int blocksCount = map.Blocks.Length;

            // Centres a smaller saved map in the current one: Map.Width 30 and map.Width 20 give
            // an xDelta of 5, so saved x 0 lands on x 5.
            int xDelta = (Map.Width - map.Width) / 2;
            int yDelta = (Map.Height - map.Height) / 2;

            int i = 0;
            int entersCount = Map.enters.Length;
            for (i = 0; i < entersCount; ++i)
                SetPath(ComputeEnterBlock(Map.enters[i]));


            IList<Tuple<MapBlock, TwoDPoint>> pathsBlocks = new List<Tuple<MapBlock, TwoDPoint>>();
            IList<Tuple<MapBlock, TwoDPoint>> buildingsBlocks = new List<Tuple<MapBlock, TwoDPoint>>();
            IList<Tuple<MapBlock, TwoDPoint>> pitsBlocks = new List<Tuple<MapBlock, TwoDPoint>>();
            IList<Tuple<MapBlock, TwoDPoint>> chestsBlocks = new List<Tuple<MapBlock, TwoDPoint>>();
            IList<Tuple<MapBlock, TwoDPoint>> barbarianBlocks = new List<Tuple<MapBlock, TwoDPoint>>();
            IList<Tuple<MapBlock, TwoDPoint>> rubblesBlocks = new List<Tuple<MapBlock, TwoDPoint>>();
            IList<Tuple<MapBlock, TwoDPoint>> videoBuildingBlocks = new List<Tuple<MapBlock, TwoDPoint>>();

            for (i = 0; i < blocksCount; ++i)
            {
                int xCoord, yCoord;
                if (IsLoadableBlock(map.Blocks[i], xDelta, yDelta, out xCoord, out yCoord))
                {
                    // The path flag is recorded on its own. The other contents are exclusive, in
                    // the priority building, pit, rubble, treasure, barbarian, so a block with
                    // both a building and a pit only gets the building.
                    if (map.Blocks[i].Path == true)
                        pathsBlocks.Add(new Tuple<MapBlock, TwoDPoint>(map.Blocks[i], new TwoDPoint(xCoord, yCoord)));
                    if (map.Blocks[i].Building != null)
                        buildingsBlocks.Add(new Tuple<MapBlock, TwoDPoint>(map.Blocks[i], new TwoDPoint(xCoord, yCoord)));
                    else if (map.Blocks[i].Pit != null)
                        pitsBlocks.Add(new Tuple<MapBlock, TwoDPoint>(map.Blocks[i], new TwoDPoint(xCoord, yCoord)));
                    else if (map.Blocks[i].Rubble != null)
                        rubblesBlocks.Add(new Tuple<MapBlock, TwoDPoint>(map.Blocks[i], new TwoDPoint(xCoord, yCoord)));
                    else if (map.Blocks[i].Treasure != null)
                        chestsBlocks.Add(new Tuple<MapBlock, TwoDPoint>(map.Blocks[i], new TwoDPoint(xCoord, yCoord)));
                    else if (map.Blocks[i].Barbarian != null)
                        barbarianBlocks.Add(new Tuple<MapBlock, TwoDPoint>(map.Blocks[i], new TwoDPoint(xCoord, yCoord)));
                }
            }

            int pathsCount = pathsBlocks.Count;
            for (i = 0; i < pathsCount; ++i)
            {
                var mapBlock = pathsBlocks[i].Item1;
                var newCoords = pathsBlocks[i].Item2;

                if (Map.NodeExists(newCoords.X, newCoords.Y))
                {
                    var block = GetBlock(newCoords.X, newCoords.Y);

                    // Only deactivated blocks become paths, and a saved block that maps outside
                    // the grid throws with its saved coordinates.
                    if (block.State == Block.BlockState.Deactivated)
                    {
                        SetPath(block);
                    }
                }
                else
                    throw new Exception("Map loading Error Block " + pathsBlocks[i].Item1.X + "x" + pathsBlocks[i].Item1.Y);
            }

            Block newBlock;

            int buildingsCount = buildingsBlocks.Count;
            for (i = 0; i < buildingsCount; ++i)
            {
                var mapBlock = buildingsBlocks[i].Item1;
                var newCoords = buildingsBlocks[i].Item2;

                // Buildings are placed with force, so saved layouts are restored even on cells
                // IsBuildable would reject.
                if (SetBuilding(newCoords.X, newCoords.Y, mapBlock.Building, ownerId, true, out newBlock, isBattle))
                {
                    if (mapBlock.Building.Units != null)
                        AddTroops(mapBlock.Building, newBlock, ownerId, isBattle);

                    // Only the owner gets a training queue. Its start time is the first queue item
                    // of the first training entry.
                    if (isMapOwner && mapBlock.Building.TroopTraining != null && mapBlock.Building.TroopTraining.Length > 0)
                        SetTrainingQueue(newBlock, new List<TroopTraining>(mapBlock.Building.TroopTraining), mapBlock.Building.TroopTraining[0].Queue[0].StartTrainingTime);

                    if (mapBlock.Building.Expedition != null)
                    {
                        newBlock.Building.GetComponent<HatcheryComponent>().SetExpedition(mapBlock.Building.Expedition.EndExpeditionTime, mapBlock.Building.Expedition.Id, mapBlock.Building.Expedition.Reward.UnitId, isMapOwner);
                    }
                    
                    // Workers are spawned only at house buildings, map.Workers of them per house.
                    if (newBlock.Building.BuildingData.Category == BuildingCategory.HouseBuilding)
                        AddWorkers(newBlock, ownerId, map.Workers, isBattle);
                }
            }

            // Pits are created only in Game mode and only when the local user owns the map.
            if (DungeonGame.Instance.gameMode == DungeonGame.GameMode.Game && isMapOwner)
            {
                int pitsCount = pitsBlocks.Count;
                for (i = 0; i < pitsCount; ++i)
                {
                    var mapBlock = pitsBlocks[i].Item1;
                    var newCoords = pitsBlocks[i].Item2;

                    SetPit(newCoords.X, newCoords.Y, mapBlock.Pit, ownerId);
                }
            }

            int rubblesCount = rubblesBlocks.Count;
            for (i = 0; i < rubblesCount; ++i)
            {
                var mapBlock = rubblesBlocks[i].Item1;
                var newCoords = rubblesBlocks[i].Item2;

                SetRubble(newCoords.X, newCoords.Y, mapBlock.Rubble, ownerId);
            }

            // The pathfinding graph is rebuilt only after every path, building, pit and rubble has
            // been placed.
            UpdatePathFindingGraph();


            // The None list holds every building added since the last ResetModel, so one walk
            // covers all categories.
            IList<Block> loadedBuildings = BuildingsByCategory[BuildingCategory.None];
            int loadedBuildingsCount = loadedBuildings.Count;
            for (i = 0; i < loadedBuildingsCount; ++i)
            {
                loadedBuildings[i].Building.StartConstruction();
            }

            int loadedPitsCount = Pits.Count;
            for (i = 0; i < loadedPitsCount; ++i)
            {
                Pits[i].Pit.CheckCollect();
            }

            if (!isBattle && isMapOwner)
            {
                int chestsCount = chestsBlocks.Count;
                for (i = 0; i < chestsCount; ++i)
                {
                    var mapBlock = chestsBlocks[i].Item1;
                    var newCoords = chestsBlocks[i].Item2;

                    SetTreasureChest(mapBlock, newCoords.X, newCoords.Y);
                }
            }

            // Barbarian camps need the owner, and either no battle or an AutoAttack battle.
            if (!isBattle || DataManager.Instance.Get<BattleModel>().Type == BattleModel.BattleType.AutoAttack)
            {
                if (isMapOwner)
                {
                    int barbarianBlocksCount = barbarianBlocks.Count;
                    for (i = 0; i < barbarianBlocksCount; ++i)
                    {
                        var mapBlock = barbarianBlocks[i].Item1;
                        var newCoords = barbarianBlocks[i].Item2;

                        SetBarbarianCamp(newCoords.X, newCoords.Y, mapBlock.Barbarian, ownerId);
                    }
                }
            }

            if (DungeonGame.Instance.gameMode == DungeonGame.GameMode.Game && isMapOwner)
                SetVideoBuilding(configModel.GameConfig.VideoBuildingCoords[0], configModel.GameConfig.VideoBuildingCoords[1], ownerId);

            // Waits one frame before showing the troop request icon and calling the callback.
            yield return null;

            if (hasTroopsRequests)
                ShowTroopRequestIcon();

            callback();
        }


        /// <summary>
        /// Uses the first house block and throws when none has been added.
        /// </summary>
        void ShowTroopRequestIcon()
        {
            Block houseBlock = BuildingsByCategory[BuildingCategory.HouseBuilding][0];
            var houseComponent = houseBlock.Building.GetComponent<HouseBuildingComponent>();
            houseComponent.ShowTroopRequestIcon();
        }


        /// <summary>
        /// Covers the whole map, except in PVP and PVE battles, where the rect drops the
        /// activeMargin band on every side. Width 30 with activeMargin 1 gives a rect at (1, 1) of
        /// width 28. The cache is cleared before the abstract graph is rebuilt.
        /// </summary>
        public void UpdatePathFindingGraph()
        {
            TwoDRect graphRect = new TwoDRect(0, 0, Map.Width, Map.Height);

            switch (DungeonGame.Instance.gameMode)
            {
                case DungeonGame.GameMode.Battle:

                    switch (DataManager.Instance.Get<BattleModel>().Type)
                    {
                        case BattleModel.BattleType.PVP:
                        case BattleModel.BattleType.PVE:
                            graphRect = new TwoDRect(Map.activeMargin, Map.activeMargin, Map.Width - (Map.activeMargin * 2), Map.Height - (Map.activeMargin * 2));
                            break;
                    }

                    break;
            }

            PathFinderManager.Instance.ClearCache();
            PathFinderManager.Instance.BuildAbstractGraph(graphRect);
        }


        /// <summary>
        /// Applies the centring offset, then accepts coordinates anywhere on the full map, margin
        /// included.
        /// </summary>
        private bool IsLoadableBlock(MapBlock mapBlock, int xDelta, int yDelta, out int newX, out int newY)
        {
            newX = mapBlock.X;
            newY = mapBlock.Y;

            if (xDelta != 0 || yDelta != 0)
            {
                newX += xDelta;
                newY += yDelta;
            }

            return (newX >= 0 && newX < Map.Width) && (newY >= 0 && newY < Map.Height);
        }


        /// <summary>
        /// The first troop's remaining time is its level-0 training time minus the seconds since
        /// startTime. A 120 second training started at 1000, with server time 1090, leaves 30; the
        /// value goes negative once overdue.
        /// </summary>
        private void SetTrainingQueue(Block block, List<TroopTraining> queue, int startTime)
        {
            TrainComponent trainComponent = block.Building.GetComponent<TrainComponent>();
            trainComponent.queue = queue;

            int trainingDuration = DataManager.Instance.Get<ServerModel>().UTCTime - startTime;

            if (queue.Count > 0)
            {
                trainComponent.currentTroopRemainingTime = DataManager.Instance.Get<GameModel>().Get<UnitVO>(queue[0].UnitId).Levels[0].TrainingTime - trainingDuration;
            }
        }


        /// <summary>
        /// Spawns count workers at the house by calling AddUnit with unit id 200 and
        /// computeRandomBlock set, and registers each with UnitModel.
        /// </summary>
        private void AddWorkers(Block block, string ownerId, int count, bool isBattle)
        {
            for (int i = 0; i < count; ++i)
            {
                var worker = block.AddUnit(200, ownerId, true, isBattle);
                unitModel.AddUnit(worker.GetComponent<WorkerBehaviour>());
            }
        }


        /// <summary>
        /// Each Units entry adds Count troops of its Id, one at a time through AddTroop, with
        /// computeRandomBlock set.
        /// </summary>
        private void AddTroops(MapBlockBuilding mapBlockBuilding, Block block, string ownerId, bool isBattle)
        {
            for (int i = 0, length = mapBlockBuilding.Units.Length; i < length; ++i)
            {
                for (int j = 0, count = mapBlockBuilding.Units[i].Count; j < count; ++j)
                {
                    AddTroop(block, mapBlockBuilding.Units[i].Id, ownerId, true, isBattle);
                }
            }
        }


        /// <summary>
        /// Skips ids with no UnitVO, and skips house troops in battles; any other unit is spawned
        /// at the block and registered with UnitModel.
        /// </summary>
        public void AddTroop(Block block, int id, string ownerId, bool computeRandomBlock, bool isBattle)
        {
            UnitVO unit = DataManager.Instance.Get<GameModel>().Get<UnitVO>(id);
            var addTroop = true;
            if (unit == null || (unit.Category == (int)UnitCategory.HouseTroop && isBattle))
            {
                addTroop = false;
            }

            if (addTroop)
            {
                var trooper = block.AddUnit(id, ownerId, computeRandomBlock, isBattle);
                unitModel.AddUnit(trooper.GetComponent<UnitBehaviour>());
            }
        }


        /// <summary>
        /// Resets every block, margin included. BuildingsByCategory and Pits are not touched here;
        /// ResetModel empties them.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < Map.mapWidth; ++i)
            {
                for (int j = 0; j < Map.mapHeight; ++j)
                    GetBlock(i, j).Reset();
            }
        }


        /// <summary>
        /// When a building moves, replaces the first entry in that category's list whose
        /// coordinates match the old block. Nothing changes when the coordinates are equal, and
        /// only that category's list is changed.
        /// </summary>
        public void UpdateBuildingCategories(BuildingCategory buildingCategory, Block oldBlock, Block newBlock)
        {
           // update the building list
           if (oldBlock.Coords != newBlock.Coords)
           {
                
                IList<Block> blocks = BuildingsByCategory[buildingCategory];
                for (int i = 0, max = blocks.Count; i < max; ++i)
                {
                    if (blocks[i].Coords == oldBlock.Coords)
                    {
                        blocks[i] = newBlock;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Searches only the interior and returns every block whose Building has this id, with x in
        /// the outer loop. The Unity object test on Building also treats destroyed buildings as
        /// absent.
        /// </summary>
        public List<Block> FindBlocksByBuildingId(int buildingId)
        {
            List<Block> blocks = new List<Block>();
            // check only the inside part, no blocks in the margin
            for (int x = Map.margin; x < Map.mapWidth - Map.margin; x++)
            {
                for (int y = Map.margin; y < Map.mapHeight - Map.margin; y++)
                {
                    Block block = GetBlock(x, y);
                    if (block.Building && block.Building.BuildingData.id == buildingId)
                    {
                        blocks.Add(block);
                    }
                }
            }
            return blocks;
        }


        /// <summary>
        /// Drops the map and empties each category list and Pits but keeps the dictionary keys, so
        /// InitModel does not need to run again.
        /// </summary>
        public override void ResetModel()
        {
            Map = null;

            for (int i = -1, max = 10; i < max; ++i)
                BuildingsByCategory[(BuildingCategory)i].Clear();

            Pits.Clear();
        }
    }
}
