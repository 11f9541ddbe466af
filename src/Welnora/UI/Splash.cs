using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// The splash image carried over from the loader scene until the first data load.
    /// </summary>
    public class Splash : MonoBehaviour
    {
        public void UnloadSpriteAndDestroy()
        {
            GetComponent<Image>().sprite = null;
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
    }
}
