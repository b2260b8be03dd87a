using System.Collections.Generic;
using UnityEngine;

namespace PridaTor.Utils.Pooling
{
    /// <summary>
    /// The instances of one prefab in a pool, and how many of them the pool makes.
    /// </summary>
    public class PrefabPool
    {
        public Object prefab;

        /// <summary>
        /// Instances made at once by ObjectsPool.Preload.
        /// </summary>
        public int preloadAmount;

        /// <summary>
        /// With limitInstances, no more than limitAmount instances are spawned at the same time.
        /// </summary>
        public bool limitInstances;
        public int limitAmount;

        internal List<GameObject> spawned = new List<GameObject>();
        internal List<GameObject> despawned = new List<GameObject>();

        /// <summary>
        /// Forgets the instances destroyed since (a scene change destroys them).
        /// </summary>
        internal void RemoveDestroyed()
        {
            // Unity's == null is true for destroyed objects, so this drops them.
            spawned.RemoveAll(instance => instance == null);
            despawned.RemoveAll(instance => instance == null);
        }

        /// <summary>
        /// All the spawned instances are deactivated and can be spawned again.
        /// </summary>
        internal void Recycle()
        {
            // Runs first so that SetActive is never called on a destroyed instance.
            RemoveDestroyed();
            for (int i = 0; i < spawned.Count; ++i)
            {
                spawned[i].SetActive(false);
            }
            despawned.AddRange(spawned);
            spawned.Clear();
        }

        internal GameObject Spawn()
        {
            RemoveDestroyed();
            GameObject instance;
            // Reuses the most recently recycled instance. Once the limit is reached (limitAmount 2
            // with 2 spawned) it returns null, even if instances wait in despawned.
            if (despawned.Count > 0 && !(limitInstances && spawned.Count >= limitAmount))
            {
                instance = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
            }
            else if (limitInstances && spawned.Count >= limitAmount)
            {
                return null;
            }
            else
            {
                // The prefab must be a GameObject, or the cast gives null.
                instance = Object.Instantiate(prefab) as GameObject;
            }
            instance.SetActive(true);
            spawned.Add(instance);
            return instance;
        }

        internal void Preload()
        {
            RemoveDestroyed();
            // Spawned instances count too, so preloadAmount is the total: 2 spawned and 1
            // despawned with preloadAmount 5 make 2 more. Instances made here stay inactive.
            while (spawned.Count + despawned.Count < preloadAmount)
            {
                GameObject instance = Object.Instantiate(prefab) as GameObject;
                instance.SetActive(false);
                despawned.Add(instance);
            }
        }
    }
}
