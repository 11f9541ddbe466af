using UnityEngine;

namespace Welnora.Pool
{
    public static class PoolExtensions
    {
        public static void AddToPool(this Transform pooledTransform, string poolName, float seconds = 0)
        {
            PoolUtils.AddToPool(pooledTransform, poolName, seconds);
        }
    }
}
