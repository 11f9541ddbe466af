/*
 * Marks an object as poolable and names its pool; subclasses override the despawn and spawn hooks.
 */
using UnityEngine;
using Welnora.Core.Utils;

namespace Welnora.Pool 
{
    public class Poolable : MonoBehaviour
    {
        public string poolName = PoolNames.Default;

        protected virtual void OnSpawned() { }
        protected virtual void OnDespawned() { }
    }
}
