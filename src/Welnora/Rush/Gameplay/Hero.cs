/*
 * Moves the hero between board tiles and plays its jump, slide, death and pipe animations with
 * DOTween, turning the skin left or right toward each target. Row and Col hold the logical tile:
 * JumpToPosition and MoveTo set them and move the transform, while SetRowCol sets only the tile.
 * Instance is set in Awake, so the most recent Awake wins. _tweenSequence holds the latest jump or
 * pipe-exit sequence, and EnterPipe attaches its work to that sequence's completion. Death
 * animations end by raising the game-over event and then calling the given callback.
 */
using DG.Tweening;
using Welnora.Pool;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    public class Hero : MonoBehaviour
    {
        private const float DieAnimationDuration = 1f;
        private const float PipeEnterDistance = 2f;
        private const float PipeExitDistance = 2.2f;

        private const float PipeEnterDuration = 1.5f;
        private const float PipeExitDuration = 0.4f;

        private const float PipeExitDelay = 0.6f;

        private Sequence _tweenSequence;
        private SkinChanger _skin;

        public int Row { get; private set; }

        public int Col { get; private set; }

        public static Hero Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            _skin = GetComponent<SkinChanger>();
        }

        public void JumpToPosition(int row, int col)
        {
            Row = row;
            Col = col;

            var heroPosition = (Vector2)BoardCreator.GetTilePositionByRowCol(row, col);

            TurnHeroSkin(heroPosition);

            // Stops an unfinished jump so two tweens do not drive the position at once.
            if (_tweenSequence != null)
            {
                _tweenSequence.Kill();
            }

            // One jump of height 0.5 lasting 0.3s.
            _tweenSequence = transform.DOJump(heroPosition, 0.5f, 1, 0.3f);
        }

        public void SetRowCol(int row, int col)
        {
            Row = row;
            Col = col;
        }

        public void MoveTo(int row, int col)
        {
            Row = row;
            Col = col;

            var heroPosition = (Vector2)BoardCreator.GetTilePositionByRowCol(row, col);

            transform.position = heroPosition;
        }

        private IEnumerator PlayFallingSound()
        {
            yield return new WaitForSeconds(0.20f);

            AudioPlayer.Instance.PlaySound(GameSound.HeroFall);
        }

        public void TurnHeroSkin(Vector2 position)
        {
            // Compares against the current position before moving: from x = 2 to x = 1 gives Left;
            // an equal x gives Right.
            var skinType = transform.position.x > position.x ? SkinType.Left : SkinType.Right;

            if (skinType != _skin.SkinType)
            {
                _skin.TurnSkin(skinType);
            }
        }

        public void MoveHeroUnderBlocker()
        {
            _skin.ChangeSortingLayer(-1);
        }

        public void MoveHeroOverBlocker()
        {
            _skin.ChangeSortingLayer(0);
        }

        /// <summary>
        /// When dontMoveUpObstacle is false the hero jumps onto the obstacle, which is moved up
        /// before the death; otherwise the hero jumps to alternativePosition and dies without
        /// touching the obstacle.
        /// </summary>
        public void PlayHitObstacleAnimation(Transform obstacleTransform, bool dontMoveUpObstacle, Vector2 alternativePosition)
        {
            var sequence = DOTween.Sequence();

            if (!dontMoveUpObstacle)
            {
                sequence
                    .Append(transform.DOJump(obstacleTransform.position, 0.5f, 1, 0.3f))
                    .OnComplete(() =>
                    {
                        if (!dontMoveUpObstacle)
                        {
                            GameplayManager.Instance.MoveUpObstacle(obstacleTransform);
                        }

                        Die(false, HeroController.Instance.SendHeroDiedEvent);
                    });
            }
            else
            {
                sequence
                    .Append(transform.DOJump(alternativePosition, 0.5f, 1, 0.3f))
                    .OnComplete(() =>
                    {
                        Die(false, HeroController.Instance.SendHeroDiedEvent);
                    });
            }
        }

        public void Die(bool isCollidedWithEnemy, Action deadCallback)
        {
            // Knock-back points away from the enemy's previous column: enemy col 5 and hero col 3
            // give -1, pushing toward negative x.
            var direction = Enemy.Instance.PreviousCol > Col ? -1f : 1f;

            StartCoroutine(PlayFallingSound());

            var dieAnimSequence = DOTween.Sequence();
            // The death motion waits 0.07s; the falling sound starts 0.2s after the call.
            dieAnimSequence.SetDelay(0.07f);

            if (isCollidedWithEnemy)
            {
                // On enemy contact the hero pops 0.65 up and 0.65 sideways over 0.2s, then is
                // pushed 2 units along z.
                dieAnimSequence.Append(transform.DOMoveY(transform.position.y + 0.65f, 0.2f));
                dieAnimSequence.Join(transform.DOMoveX(transform.position.x + direction * 0.65f, 0.2f));

                dieAnimSequence.Append(transform.DOMoveZ(transform.position.z + 2, 0.01f));
            }
            else
            {
                dieAnimSequence.Append(transform.DOMoveY(transform.position.y + 4f, 0.3f)).SetEase(Ease.Linear);
            }

            // Targets are read when the sequence is built, so the fall ends 12 below the starting
            // y, not below the peak: from y = 0 the hero rises to 4 and then drops to -12.
            dieAnimSequence.Append(transform.DOMoveY(transform.position.y - 12f, 0.35f)).SetEase(Ease.Linear);
            dieAnimSequence.OnComplete(() =>
            {
                GameplayManager.Instance.SendGameOverEvent();
                deadCallback();
            });
        }

        public void SlideToPosition(List<Vector3> path, Action finishCallback)
        {
            // 0.07s per waypoint, so a 10-point path takes 0.7s.
            var duration = path.Count * 0.07f;

            var pathTween = transform.DOPath(path.ToArray(), duration, PathType.Linear, PathMode.Full3D, 10);

            pathTween.OnComplete(() =>
            {
                finishCallback();
            });

            pathTween.OnWaypointChange((i) => OnWaypointChange(i, path));
        }

        private void OnWaypointChange(int index, List<Vector3> path)
        {
            // On each waypoint the hero faces the next one; the last waypoint has no next, so the
            // facing stays.
            if (index + 1 < path.Count)
            {
                TurnHeroSkin(path[index + 1]);
            }
        }

        internal void ChangeSkin(SkinItem skinItem)
        {
            _skin.ChangeSkin(skinItem);
        }

        public override string ToString()
        {
            return GetHashCode().ToString();
        }

        public void Hide()
        {
            _skin.viewRenderer.enabled = false;
        }

        public void Show()
        {
            _skin.viewRenderer.enabled = true;
            // Restores full alpha, undoing the fade to 0 done by DoDelayedFade during EnterPipe.
            _skin.viewRenderer.DOFade(1f, 0.01f);
        }

        public void EnterPipe(float pipeZPos, Action finishCallback)
        {
            // The fade runs on its own timer, 0.4s after the call, independent of when the current
            // jump ends.
            StartCoroutine(DoDelayedFade(PipeExitDuration));

            // Sets the completion callback of the sequence already in progress, so a jump or exit
            // must have been started before this call.
            _tweenSequence.OnComplete(() =>
            {
                AudioPlayer.Instance.PlaySound(GameSound.EnterPipe);

                // Moves to the pipe's z and sorting order -3 so the hero is drawn behind the pipe
                // as it sinks 2 units over 0.4s.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, pipeZPos);
                _skin.viewRenderer.sortingOrder = -3;
                _skin.viewRenderer.transform.localPosition = Vector3.zero;

                transform.DOLocalMoveY(transform.localPosition.y - PipeEnterDistance, PipeExitDuration)
                  .OnComplete(() =>
                  {
                      if (finishCallback != null)
                      {
                          finishCallback();
                      }
                  });
            });
        }

        private IEnumerator DoDelayedFade(float delay)
        {
            yield return new WaitForSeconds(delay);

            _skin.viewRenderer.DOFade(0f, 0.1f);
        }

        public void ExitPipe(float pipeZPos, Action finishCallback)
        {
            _skin.viewRenderer.enabled = true;

            // Starts 2 units below the current spot, inside the pipe. Example: from y = 5 this
            // sets y = 3; after the 0.6s delay the hero rises to 5.2 in 0.32s, then settles to 5
            // in 0.08s, because the second target is 3 + 2 computed at build time.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - PipeEnterDistance, pipeZPos);
            _skin.viewRenderer.sortingOrder = -3;
            _skin.viewRenderer.transform.localPosition = Vector3.zero;

            // The sound comes at 0.7s, shortly after the rise begins at 0.6s.
            StartCoroutine(PlayExitSound());

            _tweenSequence = DOTween.Sequence();
            _tweenSequence.Append(transform.DOLocalMoveY(transform.localPosition.y + PipeExitDistance, 0.32f).SetDelay(PipeExitDelay));
            _tweenSequence.Append(transform.DOLocalMoveY(transform.localPosition.y + PipeEnterDistance, 0.08f).SetEase(Ease.InSine));
            _tweenSequence.OnComplete(() =>
            {
                if (finishCallback != null)
                {
                    finishCallback();
                }
            });
        }

        private IEnumerator PlayExitSound()
        {
            yield return new WaitForSeconds(0.7f);

            AudioPlayer.Instance.PlaySound(GameSound.ExitPipe);
        }

        public void ResetZOrder()
        {
            // Undoes the pipe settings: sorting order back to 0 and the view moved back from z 0
            // to z -2.
            _skin.viewRenderer.sortingOrder = 0;
            _skin.viewRenderer.transform.localPosition = new Vector3(0f, 0f, -2f);
        }
    }
}
