/*
 * Returns objects to PathologicalGames spawn pools. A transform's pool comes from its Poolable
 * component, or is passed in directly. Despawning reparents the object under the pool's own
 * transform. DespawnAllSpawnPools clears every named pool at once.
 */
using UnityEngine;
using PathologicalGames;
using Welnora.Core.Utils;

namespace Welnora.Pool
{
    public class PoolUtils
    {
        /// <summary>
        /// Walks the hierarchy depth-first and handles children before their parent. Despawning a
        /// parent therefore never moves children that have not been visited yet.
        /// </summary>
        public static void AddToPoolRecursively(Transform targetTransform)
        {
            foreach (Transform child in targetTransform.GetChildList())
            {
                AddToPoolRecursively(child);
            }

            AddToPoolIfPoolable(targetTransform);
        }

        /// <summary>
        /// Objects without a Poolable component are skipped, so mixed hierarchies can be passed in.
        /// </summary>
        private static void AddToPoolIfPoolable(Transform targetTransform)
        {
            bool isPoolable = targetTransform.GetComponent<Poolable>() != null;

            if (isPoolable)
            {
                AddToPool(targetTransform);
            }
        }

        /// <summary>
        /// Requires a Poolable on the transform, because the pool name is read from that component.
        /// </summary>
        public static void AddToPool(Transform pooledTransform)
        {
            string poolName = PoolNames.Default;

            Poolable poolable = pooledTransform.GetComponent<Poolable>();
            poolName = poolable.poolName;

            AddToPool(pooledTransform, poolName);
        }

        /// <summary>
        /// A seconds value of exactly 0 despawns at once; any other value uses the pool's delayed
        /// despawn. In both cases the pool transform is the new parent.
        /// </summary>
        public static void AddToPool(Transform pooledTransform, string poolName, float seconds = 0)
        {
            SpawnPool spawnPool = PoolManager.Pools[poolName];
            if (seconds == 0)
            {
                spawnPool.Despawn(pooledTransform, spawnPool.transform);
            }
            else
            {
                spawnPool.Despawn(pooledTransform, seconds, spawnPool.transform);
            }

            // Sets the parent directly as well, so the object sits under the pool even before a
            // delayed despawn fires.
            pooledTransform.parent = spawnPool.transform;
        }

        /// <summary>
        /// Clears the six pools named in PoolNames, in a fixed order; each one must already be
        /// registered with PoolManager.
        /// </summary>
        public static void DespawnAllSpawnPools()
        {
            PoolManager.Pools[PoolNames.Default].DespawnAll();
            PoolManager.Pools[PoolNames.Tile].DespawnAll();
            PoolManager.Pools[PoolNames.Gem].DespawnAll();
            PoolManager.Pools[PoolNames.Obstacle].DespawnAll();
            PoolManager.Pools[PoolNames.Slider].DespawnAll();
            PoolManager.Pools[PoolNames.Pipe].DespawnAll();
        }
    }
}
