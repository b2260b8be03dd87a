using DG.Utils;

using PridaTor.Utils;

using System;

namespace DG.Gameplay
{
    /// <summary>
    /// Event args for map position event.
    /// </summary>
    public class MapPositionEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only the previous coordinates; the current ones are read from the sender.
        /// </summary>
        public MapPositionEventArgs(TwoDPoint oldCoords)
        {
            OldCoords = oldCoords;
        }
        /// <summary>
        /// Gets the old block coordinates.
        /// </summary>
        /// <value>The old block coords.</value>
        public TwoDPoint OldCoords { get; private set; }
    }

    /// <summary>
    /// Component that manages spatial coordinates on <see cref="Map"/> and orientation of item.
    /// </summary>
    public class MapPositionComponent : BaseItemComponent
    {
        #region Variables Declaration
        /// <summary>
        /// Coordinates of node occupied by behaviour.
        /// </summary>
        private TwoDPoint blockCoords;

        /// <summary>
        /// Item orientation.
        /// </summary>
        public Directions.Direction directions;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the coords.
        /// </summary>
        /// <value>The coords.</value>
        public TwoDPoint NodeCoords
        {
            get { return blockCoords; }
            set
            {
                // BlockChanged is raised only when the value differs, so assigning the same
                // coordinates each frame raises nothing.
                if (value != blockCoords)
                {
                    // The old value is kept for the event args, and handlers reading NodeCoords
                    // already see the new value.
                    TwoDPoint oldBlockCoords = blockCoords;
                    blockCoords = value;
                    if (BlockChanged != null)
                    { BlockChanged(this, new MapPositionEventArgs(oldBlockCoords)); }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when block is changed.
        /// </summary>
        public event EventHandler<MapPositionEventArgs> BlockChanged;

        #endregion

        #region Methods

        protected override void InitComponent()
        {

        }

        #endregion
    }
}
