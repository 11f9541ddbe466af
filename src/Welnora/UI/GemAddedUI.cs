/*
 * Counts gems added and shows them. AddCount accumulates a total, ShowGemsAdded either fades in
 * the gem UI through UIManager or writes the running total and triggers the animator, and
 * ResetCounter sets the total back to +0. The most recent instance to wake becomes the static
 * Instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    public class GemAddedUI : MonoBehaviour
    {
        Text _text;
        Animator _animator;
        int _counter;
        public static GemAddedUI Instance { get; set; }
        void Awake()
        {
            Instance = this;
        }
        // Use this for initialization
        void Start()
        {
            _animator = GetComponent<Animator>();
            _text = transform.FindChild("TextGemCount").GetComponent<Text>();
            _counter = 0;
        }

        public void ShowGem()
        {
            UIManager.Instance.GemUI.FadeIn();
        }

        public void HideGem()
        {
            UIManager.Instance.GemUI.Hide();
        }

        /// <summary>
        /// A zero count only shows the gem UI. Otherwise the text becomes "+N" (+5 after
        /// AddCount(5)) before the ShowGemsAdded trigger fires. This relies on Start having already
        /// fetched the text and animator.
        /// </summary>
        public void ShowGemsAdded()
        {
            if (_counter == 0)
            {
                ShowGem();
            }
            else
            {
                UpdateCounter();
                _animator.SetTrigger("ShowGemsAdded");
            }
        }

        public void Idle()
        {
            _animator.SetTrigger("Idle");
        }

        public void ResetCounter()
        {
            _counter = 0;
            _text.text = "+0";
        }

        public void AddCount(int count)
        {
            _counter += count;
        }

        void UpdateCounter()
        {
            _text.text = string.Format("+{0}", _counter);
        }
    }
}
