using System.Collections.Generic;
using UnityEngine;

namespace PridaTor.Utils.Pooling
{
    /// <summary>
    /// A named pool of GameObjects: spawning reuses the instances recycled before, else makes new ones.
    /// An instance stays spawned (even once deactivated) until its pool recycles it.
    /// </summary>
    public class ObjectsPool
    {
        private List<PrefabPool> prefabPools = new List<PrefabPool>();

        /// <summary>
        /// A prefab without a pool gets one on its first spawn, with no preloading and no limit.
        /// </summary>
        public GameObject Spawn(Object prefab)
        {
            return GetPrefabPool(prefab).Spawn();
        }

        public GameObject Spawn(Object prefab, Vector3 position, Quaternion rotation)
        {
            // Null when the prefab's limit is reached; position and rotation are then left alone.
            GameObject instance = Spawn(prefab);
            if (instance != null)
            {
                instance.transform.position = position;
                instance.transform.rotation = rotation;
            }
            return instance;
        }

        /// <summary>
        /// Sets the pool of a prefab: its instances are recycled and made up to the preload amount.
        /// </summary>
        public void Preload(PrefabPool prefabPool)
        {
            PrefabPool current = FindPrefabPool(prefabPool.prefab);
            if (current != null)
            {
                // The old pool's instances are deactivated and handed to the new pool, so
                // replacing a pool keeps its instances. With 3 of them and preloadAmount 5,
                // Preload makes 2 new ones.
                current.Recycle();
                prefabPool.despawned.AddRange(current.despawned);
                prefabPools.Remove(current);
            }
            prefabPools.Add(prefabPool);
            prefabPool.Preload();
        }

        public void RecycleAllPrefabPools()
        {
            for (int i = 0; i < prefabPools.Count; ++i)
            {
                prefabPools[i].Recycle();
            }
        }

        /// <summary>
        /// The number of instances of the prefab spawned and not recycled.
        /// </summary>
        public int SpawnedAmount(GameObject prefab)
        {
            PrefabPool prefabPool = FindPrefabPool(prefab);
            if (prefabPool == null)
            {
                return 0;
            }
            // Destroyed instances are dropped first so they are not counted.
            prefabPool.RemoveDestroyed();
            return prefabPool.spawned.Count;
        }

        private PrefabPool FindPrefabPool(Object prefab)
        {
            for (int i = 0; i < prefabPools.Count; ++i)
            {
                // Compares the same object reference. Preload and GetPrefabPool keep at most one
                // pool per prefab, so the first match is the only one.
                if (prefabPools[i].prefab == prefab)
                {
                    return prefabPools[i];
                }
            }
            return null;
        }

        private PrefabPool GetPrefabPool(Object prefab)
        {
            PrefabPool prefabPool = FindPrefabPool(prefab);
            if (prefabPool == null)
            {
                prefabPool = new PrefabPool();
                prefabPool.prefab = prefab;
                prefabPools.Add(prefabPool);
            }
            return prefabPool;
        }
    }
}
