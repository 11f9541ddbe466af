using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// A title-screen character that jumps when tapped.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class CharacterTapJumping : MonoBehaviour
    {
        private const float JumpPower = 46f;
        private const float JumpDuration = 0.2f;

        private bool _isJumping;

        public event Action JumpingAnimStarted = delegate { };
        public event Action JumpingAnimEnded = delegate { };

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Jump);
        }

        private void Jump()
        {
            if (_isJumping)
            {
                return;
            }
            _isJumping = true;
            JumpingAnimStarted();

            Hop(transform).OnComplete(() =>
            {
                _isJumping = false;
                JumpingAnimEnded();
            });
        }

        /// <summary>
        /// One hop up and back down, as the characters of the title screen and the skin preview do.
        /// </summary>
        public static Sequence Hop(Transform target)
        {
            float startY = target.localPosition.y;
            Sequence sequence = DOTween.Sequence();
            sequence.Append(target.DOLocalMoveY(startY + JumpPower, JumpDuration / 2).SetEase(Ease.OutQuad));
            sequence.Append(target.DOLocalMoveY(startY, JumpDuration / 2).SetEase(Ease.InQuad));
            return sequence;
        }
    }
}
