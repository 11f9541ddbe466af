using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// The gem badge over a main-level pipe.
    /// </summary>
    public class PipeGem : MonoBehaviour
    {
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
