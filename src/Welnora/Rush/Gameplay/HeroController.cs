using System;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// Drives the hero for the gameplay managers: places it on the first tile, then hops it tile to
    /// tile, plays its deaths and pipe moves, and keeps its main-level tile during a bonus level.
    /// </summary>
    public class HeroController : MonoBehaviour
    {
        public Hero hero;

        private bool _isFirstMove;
        private int _mainLevelRow;
        private int _mainLevelCol;

        public event Action HeroDiedEvent = () => { };

        public static HeroController Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void Init()
        {
            hero = Hero.Instance;
            _isFirstMove = true;
        }

        /// <summary>
        /// Row and Col change at once, before the hop is played.
        /// </summary>
        public void Move(int row, int col, bool isGameStarted)
        {
            if (_isFirstMove)
            {
                _isFirstMove = false;
                hero.MoveTo(row, col);
            }
            else
            {
                hero.JumpToPosition(row, col);
            }
        }

        public void TurnHero(Vector2 position)
        {
            hero.TurnHeroSkin(position);
        }

        public void HeroEnterPipe(float pipeZPosition, Action finishCallback)
        {
            hero.EnterPipe(pipeZPosition, finishCallback);
        }

        /// <summary>
        /// Without an obstacle the hero was caught by the enemy or hit a side wall.
        /// </summary>
        public void DieHero(bool isCollidedWithEnemy, Transform obstacleTransform, bool collidedWithMoving, Vector2 alternativePosition)
        {
            if (obstacleTransform == null)
            {
                hero.Die(isCollidedWithEnemy, SendHeroDiedEvent);
            }
            else
            {
                hero.PlayHitObstacleAnimation(obstacleTransform, collidedWithMoving, alternativePosition);
            }
        }

        public void SendHeroDiedEvent()
        {
            HeroDiedEvent();
        }

        /// <summary>
        /// Keeps the main-level tile; the bonus strip places the hero again, visible after the pipe.
        /// </summary>
        public void PrepareForBonusLevel()
        {
            _mainLevelRow = hero.Row;
            _mainLevelCol = hero.Col;
            _isFirstMove = true;
            hero.Show();
            hero.ResetZOrder();
        }

        /// <summary>
        /// Puts the hero back on its main-level pipe and lets it come out of it.
        /// </summary>
        public void PrepareForMainLevel(float pipeZPosition, Action finishCallback)
        {
            hero.MoveTo(_mainLevelRow, _mainLevelCol);
            hero.Show();
            hero.ExitPipe(pipeZPosition, () =>
            {
                hero.ResetZOrder();
                finishCallback();
            });
        }
    }
}
