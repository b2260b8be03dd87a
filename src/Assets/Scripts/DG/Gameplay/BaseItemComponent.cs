using UnityEngine;

namespace DG.Gameplay
{
    /// <summary>
    /// Base class of the components of an item (building, unit, projectile...).
    /// The component is initialized in Awake, before its OnEnable.
    /// </summary>
    public abstract class BaseItemComponent : MonoBehaviour
    {
        private ItemBehaviour itemBehaviour;

        /// <summary>
        /// Gets the item which owns this component.
        /// </summary>
        public ItemBehaviour ItemBehaviour
        {
            get
            {
                if (itemBehaviour == null)
                {
                    itemBehaviour = GetComponent<ItemBehaviour>();
                }
                return itemBehaviour;
            }
        }

        protected virtual void Awake()
        {
            InitComponent();
        }

        /// <summary>
        /// Initializes the component references and variables.
        /// </summary>
        protected abstract void InitComponent();
    }
}
