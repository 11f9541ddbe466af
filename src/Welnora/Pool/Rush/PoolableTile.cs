/*
 * When a tile is despawned, broadcasts a color-reset message to it and its children. Objects
 * without a receiver for that message are ignored.
 */
using UnityEngine;
using Welnora.Pool;

namespace Welnora.Pool.Rush
{
    public class PoolableTile : Poolable
    {
        const string TileResetColorMessage = "ResetColorMessage";

        protected override void OnDespawned()
        {
            base.OnDespawned();

            gameObject.BroadcastMessage(TileResetColorMessage, SendMessageOptions.DontRequireReceiver);
        }
    }
}
