using System;
using DG.Tweening;
using UnityEngine;

namespace Welnora.UI
{
    /// <summary>
    /// Base of every popup. Show activates the object and animates it in; Hide animates it out and
    /// leaves the deactivation to the caller's callback. Both callbacks are always called, also
    /// when the popup is already hidden or a newer animation cuts the running one short.
    /// </summary>
    public abstract class Popup : MonoBehaviour
    {
        private const float FadeDuration = 0.3f;
        private const float ScaleDuration = 0.2f;

        /// <summary>
        /// The animation of Show(Action) and Hide(Action).
        /// </summary>
        public PopupAnimationType animationType = PopupAnimationType.Fade;

        private Tween _tween;
        private CanvasGroup _canvasGroup;

        protected CanvasGroup Group
        {
            get
            {
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                    if (_canvasGroup == null)
                    {
                        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return _canvasGroup;
            }
        }

        public void Show(Action onShown = null)
        {
            ShowAnimated(animationType, onShown);
        }

        public void Hide(Action onHidden = null)
        {
            HideAnimated(animationType, onHidden);
        }

        public void ShowFast()
        {
            KillTween();
            gameObject.SetActive(true);
            Group.alpha = 1f;
            transform.localScale = Vector3.one;
        }

        public void HideFast()
        {
            KillTween();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Appears at once and then grows in from zero height.
        /// </summary>
        public void ShowFastWithAnim(Action onShown)
        {
            ShowFast();
            ShowAnimated(PopupAnimationType.Scale, onShown);
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        protected void ShowAnimated(PopupAnimationType animType, Action onShown)
        {
            KillTween();
            bool wasActive = gameObject.activeSelf;
            gameObject.SetActive(true);

            switch (animType)
            {
                case PopupAnimationType.Fade:
                    transform.localScale = Vector3.one;
                    // A popup already on screen fades on from where it is, without a flicker.
                    if (!wasActive)
                    {
                        Group.alpha = 0f;
                    }
                    StartTween(Group.DOFade(1f, FadeDuration), onShown);
                    break;
                case PopupAnimationType.Scale:
                    Group.alpha = 1f;
                    transform.localScale = new Vector3(1, 0, 1);
                    StartTween(transform.DOScaleY(1f, ScaleDuration), onShown);
                    break;
                default:
                    Group.alpha = 1f;
                    transform.localScale = Vector3.one;
                    Call(onShown);
                    break;
            }
        }

        protected void HideAnimated(PopupAnimationType animType, Action onHidden)
        {
            KillTween();

            // A hidden popup has nothing to animate, but its caller still waits for the callback.
            if (!gameObject.activeInHierarchy)
            {
                Call(onHidden);
                return;
            }

            switch (animType)
            {
                case PopupAnimationType.Fade:
                    StartTween(Group.DOFade(0f, FadeDuration), onHidden);
                    break;
                case PopupAnimationType.Scale:
                    StartTween(transform.DOScaleY(0f, ScaleDuration), onHidden);
                    break;
                default:
                    Call(onHidden);
                    break;
            }
        }

        private void StartTween(Tweener tween, Action callback)
        {
            _tween = tween;
            tween.OnComplete(() =>
            {
                if (_tween == tween)
                {
                    _tween = null;
                }
                Call(callback);
            });
        }

        /// <summary>
        /// Completes the running animation, so its callback runs before the next one starts.
        /// </summary>
        private void KillTween()
        {
            Tween tween = _tween;
            _tween = null;
            if (tween != null)
            {
                tween.Kill(true);
            }
        }

        private static void Call(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }
    }
}
