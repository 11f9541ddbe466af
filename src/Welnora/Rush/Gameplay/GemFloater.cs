using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// Shows "+N" for the gems brought back from the bonus level, floats up and hides itself.
    /// </summary>
    public class GemFloater : MonoBehaviour
    {
        private const float FloatDistance = 1f;
        private const float FloatDuration = 1.5f;

        public void Show(int gemCount)
        {
            GetComponentInChildren<Text>().text = "+" + gemCount;
            transform.DOMoveY(transform.position.y + FloatDistance, FloatDuration).OnComplete(() => gameObject.SetActive(false));
        }
    }
}
