using System.Collections.Generic;
using PridaTor.Utils;

namespace DG.Gameplay
{
    /// <summary>
    /// A node of the map where paths meet or turn, with the way points it leads to in a straight line.
    /// </summary>
    public class WayPoint
    {
        /// <summary>
        /// Coordinates of the way points reached from this one, one entry per target.
        /// </summary>
        private List<TwoDPoint> links;

        public WayPoint(TwoDPoint coords)
        {
            Coords = coords;
            links = new List<TwoDPoint>();
        }

        public TwoDPoint Coords { get; private set; }

        /// <summary>
        /// Already linked coordinates are ignored, so repeated scans toward the same neighbour add
        /// it once.
        /// </summary>
        public void AddLink(TwoDPoint coords)
        {
            if (!links.Contains(coords))
            {
                links.Add(coords);
            }
        }
    }
}
