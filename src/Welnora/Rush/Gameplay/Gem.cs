/*
 * Shows a gem's point sprite rising and fading when the gem is collected, then returns the gem to
 * the pool. The Animator's IsEnabled flag mirrors the attached View through its EnableEvent, which
 * is subscribed in OnEnable and removed in Clear. Collect runs ShowPoint, whose sequence ends in
 * HidePoint, which resets the sprite and pools the object.
 */
using DG.Tweening;
using DG.Tweening.Core;
using Welnora.Pool;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    public class Gem : MonoBehaviour
    {
        public SpriteRenderer point;

        private Vector3 _defaultPos;
        private Animator _animator;
        private View _view;

        /// <summary>
        /// Static, so every gem uses the same timing: 1.5s to fade in and rise, then 0.15s (1.5 /
        /// 10) to fade out, 1.65s in all.
        /// </summary>
        private static float animDuration = 1.5f;

        private Sequence _sequence;

        private void Start()
        {
            // Captures the sprite's resting position, which HidePoint restores after the 3-unit
            // rise.
            _defaultPos = point.transform.localPosition;
            point.enabled = false;
        }

        private void OnEnable()
        {
            if (_view == null)
            {
                _view = GetComponent<View>();
            }
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            // Clear removes this handler on disable, so repeated enable and disable cycles do not
            // stack subscriptions.
            _view.EnableEvent += ViewOnEnable;
            // Syncs the Animator with the View's current state right away instead of waiting for
            // the next event.
            ViewOnEnable(_view.IsEnabled);
        }

        private void ViewOnEnable(bool isEnabled)
        {
            _animator.SetBool("IsEnabled", isEnabled);
        }

        public void Collect()
        {
            ShowPoint();

            AudioPlayer.Instance.PlaySound(GameSound.GemCollect);
        }

        private void ShowPoint()
        {
            point.enabled = true;

            _animator.SetTrigger("Collect");

            _sequence = DOTween.Sequence();

            _sequence.Append(point.DOFade(1, animDuration));
            _sequence.Join(point.transform.DOLocalMoveY(_defaultPos.y + 3, animDuration).SetEase(Ease.OutBack));
            _sequence.Append(point.DOFade(0, animDuration / 10));
            _sequence.OnComplete(HidePoint);
        }

        private void HidePoint()
        {
            point.transform.localPosition = _defaultPos;
            // Keeps the colour and zeroes alpha, so the next fade starts from invisible.
            point.color = new Color(point.color.r, point.color.g, point.color.b, 0);

            transform.AddToPool(PoolNames.Gem);
        }

        private void OnDespawned()
        {
            Clear();

            _view.Renderer.color = new Color(1, 1, 1, 1);
        }

        private void OnDisable()
        {
            Clear();
        }

        private void OnDestroy()
        {
            Clear();
        }

        private void Clear()
        {
            _sequence.Kill();

            _view.EnableEvent -= ViewOnEnable;
        }
    }
}
