using UnityEngine;

namespace DG.Gameplay
{
    /// <summary>
    /// Base class of the item components updated at a fixed rate (movement, detection...).
    /// </summary>
    public abstract class BaseItemUpdatableComponent : BaseItemComponent
    {
        /// <summary>
        /// Delay in seconds between two updates of the component.
        /// </summary>
        protected float updateRate;

        private float elapsedTime;

        protected virtual void Update()
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= updateRate)
            {
                float delta = elapsedTime;
                elapsedTime = 0;
                UpdateComponent(delta);
            }
        }

        /// <summary>
        /// Updates the component.
        /// </summary>
        /// <param name="delta">Time elapsed since the last update.</param>
        protected abstract void UpdateComponent(float delta);
    }
}
