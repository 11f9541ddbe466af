// Replacement for PathologicalGames PoolManager: the registry of spawn pools by name.
using System.Collections.Generic;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        /// <summary>
        /// Throws KeyNotFoundException for a pool that is not registered.
        /// </summary>
        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!_pools.TryGetValue(poolName, out pool))
                {
                    throw new KeyNotFoundException("No SpawnPool named '" + poolName + "' is registered in PoolManager.Pools");
                }
                return pool;
            }
        }

        internal void Add(SpawnPool pool)
        {
            _pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool registered;
            if (_pools.TryGetValue(pool.poolName, out registered) && ReferenceEquals(registered, pool))
            {
                _pools.Remove(pool.poolName);
            }
        }
    }
}
