using System.Collections.Generic;

namespace PridaTor.Utils.Pooling
{
    /// <summary>
    /// The pools of the game, by name. A pool is made the first time it is asked for.
    /// </summary>
    public static class PoolManager
    {
        /// <summary>
        /// The pools outlive scene changes; PrefabPool forgets the instances a scene change
        /// destroys.
        /// </summary>
        private static Dictionary<string, ObjectsPool> pools = new Dictionary<string, ObjectsPool>();

        public static ObjectsPool Get(string poolName)
        {
            ObjectsPool pool;
            // The same name always returns the same pool; a null name throws.
            if (!pools.TryGetValue(poolName, out pool))
            {
                pool = new ObjectsPool();
                pools.Add(poolName, pool);
            }
            return pool;
        }
    }
}
