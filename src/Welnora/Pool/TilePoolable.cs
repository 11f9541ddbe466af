/*
 * Poolable that switches its pool name to Tile in Start; until then it keeps the Default name.
 */
using UnityEngine;
using Welnora.Pool;

namespace Welnora.Pool
{
    public class TilePoolable : Poolable
    {
        void Start()
        {
            poolName = PoolNames.Tile;
        }

        protected override void OnDespawned()
        {
            base.OnDespawned();
        }
    }
}
