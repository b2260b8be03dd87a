/*
 * A Grid whose node factory makes every node a Block, initialised with the owning grid and its
 * coordinate.
 */
using DG.Model;
using DG.Utils;
using PridaTor.AI.PathFinding;
using PridaTor.Utils;

namespace DG.Gameplay
{
    public class DungeonMap : Grid
    {
        public Directions.Direction[] enters;

        public int margin;
        public int activeMargin;

        protected override INode NodeFactory(IGraph grid, TwoDPoint coord)
        {
            Block node = new Block();
            node.Init(grid, coord);
            return node;
        }
    }
}
