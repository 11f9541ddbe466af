using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// The chaser: hops along the hero's tiles, one every JumpStepDelay, and raises JumpedEvent with
    /// its (row, col) after each landing. It never stays more than MaxTileCountFromHero tiles behind.
    /// </summary>
    public class Enemy : MonoBehaviour
    {
        private const float JumpPower = 0.5f;

        public SpriteRenderer view;

        private readonly Queue<Vector2> _path = new Queue<Vector2>();
        private SkinChanger _skin;
        private Coroutine _jumping;
        private bool _isInAir;
        private bool _isForceStopped;
        private bool _isTutorialStarted;

        public event Action<Vector2> JumpedEvent = rowCol => { };

        public static Enemy Instance { get; private set; }

        public float JumpAnimationDuration { get; set; }
        public float JumpStepDelay { get; set; }
        public int MaxTileCountFromHero { get; set; }

        public int Row { get; private set; }
        public int Col { get; private set; }
        public int PreviousCol { get; private set; }

        private void Awake()
        {
            Instance = this;
            _skin = GetComponent<SkinChanger>();
        }

        public void Init()
        {
            view = _skin.viewRenderer;
            StopJumping();
            _path.Clear();
            _isForceStopped = false;
            _isTutorialStarted = false;
        }

        public void ChangeSkin(SkinItem skinItem)
        {
            _skin.ChangeSkin(skinItem);
        }

        public void MoveTo(int row, int col)
        {
            Row = row;
            Col = col;
            PreviousCol = col;
            transform.position = (Vector2)BoardCreator.GetTilePositionByRowCol(row, col);
        }

        /// <summary>
        /// rowCol.x is the row and rowCol.y the column. Tiles beyond MaxTileCountFromHero are skipped;
        /// a standing enemy is carried along to the oldest kept one.
        /// </summary>
        public void AddJumpingPath(Vector2 rowCol)
        {
            _path.Enqueue(rowCol);
            while (_path.Count > MaxTileCountFromHero)
            {
                Vector2 skipped = _path.Dequeue();
                if (_jumping == null)
                {
                    MoveTo((int)skipped.x, (int)skipped.y);
                }
            }
        }

        /// <summary>
        /// Does not start an enemy held by ForceStopJumping.
        /// </summary>
        public void StartJumpingByPath()
        {
            if (!_isForceStopped)
            {
                StartJumping();
            }
        }

        /// <summary>
        /// While the enemy tutorial is on its way (started by Show), the tutorial starts the enemy
        /// itself once it is dismissed.
        /// </summary>
        public void ForceStartJumping()
        {
            if (TutorialManager.Instance.waitingForEnemy)
            {
                return;
            }

            _isForceStopped = false;
            StartJumping();
        }

        /// <summary>
        /// A hop in the air still lands, but raises no JumpedEvent.
        /// </summary>
        public void StopJumping()
        {
            if (_jumping != null)
            {
                StopCoroutine(_jumping);
                _jumping = null;
            }
        }

        public void ForceStopJumping()
        {
            _isForceStopped = true;
            StopJumping();
        }

        public void PlayKickAnimation()
        {
            transform.DOJump(transform.position, JumpPower, 1, JumpAnimationDuration);
        }

        public void Hide()
        {
            view.enabled = false;
        }

        /// <summary>
        /// The first showing while the enemy was never presented starts the enemy tutorial.
        /// </summary>
        public void Show()
        {
            view.enabled = true;

            if (TutorialManager.Instance.waitingForEnemy && !_isTutorialStarted)
            {
                _isTutorialStarted = true;
                StartCoroutine(TutorialManager.Instance.ShowEnemyTutorial(transform.position));
            }
        }

        private void StartJumping()
        {
            if (_jumping == null)
            {
                _jumping = StartCoroutine(JumpByPath());
            }
        }

        private IEnumerator JumpByPath()
        {
            while (true)
            {
                yield return new WaitForSeconds(JumpStepDelay);

                while (_isInAir || _path.Count == 0)
                {
                    yield return null;
                }

                Vector2 rowCol = _path.Dequeue();
                Jump((int)rowCol.x, (int)rowCol.y);
            }
        }

        private void Jump(int row, int col)
        {
            Vector2 position = BoardCreator.GetTilePositionByRowCol(row, col);
            _skin.TurnSkin(transform.position.x > position.x ? SkinType.Left : SkinType.Right);

            _isInAir = true;
            transform.DOJump(position, JumpPower, 1, JumpAnimationDuration).OnComplete(() => Land(row, col));
        }

        private void Land(int row, int col)
        {
            _isInAir = false;
            PreviousCol = Col;
            Row = row;
            Col = col;

            if (_jumping != null)
            {
                JumpedEvent(new Vector2(row, col));
            }
        }
    }
}
