/*
 * Drives the chasing enemy. Move feeds it tile positions, each landing is checked against the
 * hero's tile, and every jump counts toward the next speed step. Init needs the Enemy and Hero
 * singletons to exist; it copies the speed tables from GameSettings and applies step 0. The speed
 * stops changing once the animation-duration list runs out.
 */
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;
using UnityEngine;
using System.Collections;
using System;

public class EnemyController : MonoBehaviour
{
    public Enemy enemy;
    private Hero hero;
    public float[] _enemyChasingDelayList;
    public float[] _enemyChasingAnimationDurationList;
    public int[] _enemyChasingDistanceList;
    /// <summary>
    /// Jumps needed per speed step. An entry below 1 is never reached, because the counter is
    /// compared with ==.
    /// </summary>
    private int[] _enemyChasingAccSchedule;
    private int _accelerationScheduleIndex;
    private int _chasingSpeedIndex;
    private int _enemyJumpCountDuringSchedule;
    private bool _enemyReachedMaxSpeed;
    private bool _isFirstMove;
    private bool _isHeroStartedMoving;

    /// <summary>
    /// The empty default handlers let these events be raised when nobody listens.
    /// </summary>
    public event Action EnemyCollidedWithHeroEvent = () => { };
    public event Action EnemyJumpedEvent = () => { };

    public static EnemyController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        enemy = Enemy.Instance;
        hero = Hero.Instance;
        _isHeroStartedMoving = false;
        _isFirstMove = true;
        enemy.Init();
        InitListeners();
        _enemyChasingDelayList = GameSettings.ChasingDelayList;
        _enemyChasingAnimationDurationList = GameSettings.ChasingAnimDurationList;
        _enemyChasingDistanceList = GameSettings.EnemyDistanceList;
        _enemyChasingAccSchedule = GameSettings.ChasingAccelerationSchedule;
        _accelerationScheduleIndex = 0;
        _chasingSpeedIndex = 0;
        _enemyJumpCountDuringSchedule = 0;
        _enemyReachedMaxSpeed = false;
        enemy.JumpAnimationDuration = _enemyChasingAnimationDurationList[_accelerationScheduleIndex];
        enemy.JumpStepDelay = _enemyChasingDelayList[_accelerationScheduleIndex];
        enemy.MaxTileCountFromHero = _enemyChasingDistanceList[_accelerationScheduleIndex];
    }

    private void InitListeners()
    {
        // Removing the handler first keeps a single subscription when Init runs again.
        enemy.JumpedEvent -= OnEnemyJumped;
        enemy.JumpedEvent += OnEnemyJumped;
    }

    public void DieEnemy()
    {
        StartCoroutine(DieEnemyCo());
        enemy.StopJumping();
    }

    private IEnumerator DieEnemyCo()
    {
        yield return new WaitForSeconds(1.05f);
        enemy.Hide();
    }

    private void OnEnemyJumped(Vector2 position)
    {
        // A hit needs the exact row and column. The jump event is raised either way.
        if (enemy.Row == hero.Row && enemy.Col == hero.Col)
        {
            enemy.PlayKickAnimation();
            EnemyCollidedWithHeroEvent();
        }
        EnemyJumpedEvent();
        if (!_enemyReachedMaxSpeed)
        {
            ChangeEnemySpeed();
        }
    }

    private void ChangeEnemySpeed()
    {
        _enemyJumpCountDuringSchedule++;

        // With a schedule of {30, 20, ...}, the 30th jump starts step 1 and the 50th jump starts
        // step 2. Each step restarts the count at 0.
        if (_enemyJumpCountDuringSchedule == _enemyChasingAccSchedule[_accelerationScheduleIndex])
        {
            _accelerationScheduleIndex++;
            // Clamped so that a schedule shorter than the speed lists keeps reusing its last
            // count.
            _accelerationScheduleIndex = (_enemyChasingAccSchedule.Length - 1) < _accelerationScheduleIndex ? (_enemyChasingAccSchedule.Length - 1) : _accelerationScheduleIndex;
            _enemyJumpCountDuringSchedule = 0;
            _chasingSpeedIndex++;
            // Only the animation list bounds the step, so the delay and distance lists need at
            // least as many entries. Past the end, the max flag stops further calls.
            if ((_enemyChasingAnimationDurationList.Length - 1) < _chasingSpeedIndex)
            {
                _enemyReachedMaxSpeed = true;
                return;
            }
            enemy.JumpAnimationDuration = _enemyChasingAnimationDurationList[_chasingSpeedIndex];
            enemy.JumpStepDelay = _enemyChasingDelayList[_chasingSpeedIndex];
            enemy.MaxTileCountFromHero = _enemyChasingDistanceList[_chasingSpeedIndex];
        }
    }

    public void PrepareForMainLevel()
    {
        _isHeroStartedMoving = false;
        enemy.Show();
    }

    public void PrepareForBonusLevel()
    {
        enemy.StopJumping();
        enemy.Hide();
    }

    public void Move(int row, int col, bool isGameStarted)
    {
        if (isGameStarted && !_isHeroStartedMoving)
        {
            _isHeroStartedMoving = true;
            enemy.StartJumpingByPath();
        }
        // The first position places the enemy directly, and later ones are queued as path points.
        // Path jumping starts once the game has started and only once, until Init or
        // PrepareForMainLevel clears the flag.
        if (_isFirstMove)
        {
            _isFirstMove = false;
            enemy.MoveTo(row, col);
        }
        else
        {
            enemy.AddJumpingPath(new Vector2(row, col));
        }
    }
}
