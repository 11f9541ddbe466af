using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// Tells when the finger leaves the button. Here a tap is a click, so the release is raised on
    /// the frame after the button's click.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class SelectableButton : MonoBehaviour
    {
        public event Action Released = delegate { };

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => StartCoroutine(RaiseReleased()));
        }

        private IEnumerator RaiseReleased()
        {
            yield return null;
            Released();
        }
    }
}
