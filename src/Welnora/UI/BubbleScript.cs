using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// Speech bubble above the hero or the enemy of the skin preview.
    /// </summary>
    public class BubbleScript : MonoBehaviour
    {
        public void Show(string text)
        {
            transform.FindChild("Text").GetComponent<Text>().text = text;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
