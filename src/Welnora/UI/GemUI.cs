/*
 * Runs a gem counter panel: Init must run first, publishing the instance and caching the
 * CanvasGroup and the TxtGemCount text, which the other methods use to toggle, fade in, and set or
 * increment the count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Welnora.UI
{
    public class GemUI : MonoBehaviour
    {
        private Text _textGemCount;
        private Animator _animator;
        private CanvasGroup _group;

        public static GemUI Instance
        {
            get;
            set;
        }

        public void Init()
        {
            Instance = this;

            _group = GetComponent<CanvasGroup>();
            _textGemCount = transform.FindChild("TxtGemCount").GetComponent<Text>();
        }

        public void Show()
        {
            gameObject.SetActive( true );
        }

        public void FadeIn()
        {
            const float EndAlpha = 1.0f;
            const float FadeInTime = 0.7f;

            // Zeroed before activation so the panel never flashes at full opacity, then tweened to
            // 1 over 0.7 seconds.
            _group.alpha = 0f;
            Show();

            //フェードインアニメーション
            DOTween.To(() => 0f, newAlpha => _group.alpha = newAlpha, EndAlpha, FadeInTime);
        }

        public void Hide()
        {
            gameObject.SetActive( false );
        }

        public void UpdateGemCountText( int gemCount )
        {
            _textGemCount.text = gemCount.ToString();
        }

        public void AddGemCountText( int gemCount )
        {
            // The text is the count's only store: adding 5 to "12" shows 17, and non-numeric text
            // makes int.Parse throw.
            int current = int.Parse( _textGemCount.text );
            current += gemCount;
            UpdateGemCountText( current );
        }
    }
}
