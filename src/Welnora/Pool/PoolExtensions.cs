/*
 * Lets a transform be returned to a named pool with extension-method syntax.
 */
using UnityEngine;

namespace Welnora.Pool
{
    public static class PoolExtensions
    {
        public static void AddToPool(this Transform pooledTransform, string poolName)
        {
            PoolUtils.AddToPool(pooledTransform, poolName);
        }
    }
}
