/*
 * Adds a separately toggled bottom sprite to View, plus a fade-in for it, sorting and fade-out of
 * the main renderer, an optional particle effect and a call through to GameplayManager's
 * pipe-finish handler.
 */
using DG.Tweening;
using Welnora.Rush.Managers;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    public class ObstacleView : View
    {
        private SpriteRenderer _viewBottom;
        public ParticleSystem particles;
        public bool isBottomVisible { get; set; }

        /// <summary>
        /// The bottom part starts visible. Enable can only hide it, and once hidden it stays hidden
        /// until FadeInBottomPart.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _viewBottom = transform.FindChild(GONames.ObstacleViewBottom).GetComponent<SpriteRenderer>();
            isBottomVisible = true;
        }

        public override void Enable(bool isEnabled)
        {
            base.Enable(isEnabled);

            EnableBottom(isBottomVisible && isEnabled);
        }

        private void EnableBottom(bool isEnabled)
        {
            isBottomVisible = isEnabled;
            _viewBottom.enabled = isEnabled;
        }

        public void FadeInBottomPart()
        {
            // Alpha is zeroed before the sprite is shown, so the 0.3 s fade always runs from fully
            // transparent to opaque.
            _viewBottom.color = new Color(_viewBottom.color.r, _viewBottom.color.g, _viewBottom.color.b, 0);
            EnableBottom(true);
            _viewBottom.DOFade(1, 0.3f);
        }
			
		public void ChangeOrderInLayer (bool underBlocker)
		{
			// Under a blocker the sorting order is -3; otherwise it is 1.
			if (underBlocker) {
				_view.sortingOrder = -3;
			}
			else {
				_view.sortingOrder = 1;
			}
		}

		public Tweener FadeOut(float duration)
		{
			return _view.DOFade (0, duration);
		}

        public void PlayParticleAnim()
        {
            // Particles are optional, and nothing plays when none are assigned.
            if (particles)
            {
                particles.gameObject.SetActive(true);
                particles.Play();
            }
        }

        public void RunScreenFade()
        {
            GameplayManager.Instance.HeroPassThroughPipeFinish();
        }
	}
}
