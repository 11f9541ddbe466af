/*
 * Keeps a horizontal ScrollRect on whole pages. Init counts the content's children as pages,
 * clamps startingPage and jumps there with no animation. OnFocusToItem tweens the normalised
 * position to another page and raises PageChangedEvent. The buttons call OnFocusToItem with the
 * page on either side of currentPage, so Init must run before any click or call.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// Horizontal ScrollRect that snaps to whole pages, one page per child of its content. The
    /// optional previous/next buttons turn the pages.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnapRect : MonoBehaviour
    {
        private const float SnapDuration = 0.25f;

        public Button prevButton;
        public Button nextButton;
        public int startingPage;

        private ScrollRect _scrollRect;
        private bool _isButtonsWired;
        private Tween _tween;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action PageChangedEvent = delegate { };

        public int currentPage { get; private set; }
        public int pageCount { get; private set; }

        /// <summary>
        /// Counts the pages and jumps to the starting page without an event.
        /// </summary>
        public void Init()
        {
            _scrollRect = GetComponent<ScrollRect>();
            pageCount = _scrollRect.content.childCount;
            // The upper bound never drops below 0, so with no children currentPage is 0.
            currentPage = Mathf.Clamp(startingPage, 0, Mathf.Max(pageCount - 1, 0));
            // Stops any snap tween that is still running, which would otherwise overwrite the jump
            // below.
            KillTween();
            _scrollRect.horizontalNormalizedPosition = GetPagePosition(currentPage);

            // Init may run more than once; the flag keeps each button from getting a second
            // listener.
            if (!_isButtonsWired)
            {
                _isButtonsWired = true;
                if (prevButton != null)
                {
                    // currentPage is read at click time, not when the listener is added.
                    // OnFocusToItem drops pages outside 0..pageCount-1.
                    prevButton.onClick.AddListener(() => OnFocusToItem(currentPage - 1));
                }
                if (nextButton != null)
                {
                    nextButton.onClick.AddListener(() => OnFocusToItem(currentPage + 1));
                }
            }
        }

        public void OnFocusToItem(int page)
        {
            // Turning pages follows the same switch as sliding.
            if (!_scrollRect.enabled || page < 0 || page >= pageCount || page == currentPage)
            {
                return;
            }

            // Set before the tween finishes, so a quick second click counts from the new page.
            currentPage = page;
            KillTween();
            _tween = DOTween.To(() => _scrollRect.horizontalNormalizedPosition,
                position => _scrollRect.horizontalNormalizedPosition = position,
                GetPagePosition(page), SnapDuration);
            PageChangedEvent();
        }

        private float GetPagePosition(int page)
        {
            // Page i of n sits at i/(n-1). For example, with 5 pages, page 3 is at 0.75. With one
            // page or none the position is 0, which also avoids a division by zero.
            return pageCount > 1 ? (float)page / (pageCount - 1) : 0f;
        }

        private void KillTween()
        {
            if (_tween != null)
            {
                _tween.Kill();
                _tween = null;
            }
        }
    }
}
