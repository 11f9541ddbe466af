using UnityEngine;

namespace Welnora.Core
{
    /// <summary>
    /// A plain script for hidden objects that only run coroutines; MonoBehaviour itself cannot be added.
    /// </summary>
    internal class CoroutineHost : MonoBehaviour
    {
    }
}
