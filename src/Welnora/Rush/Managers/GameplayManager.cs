/*
 * Runs one play session of the tile-stepping game: it wires the board manager, hero, enemy, camera
 * mover and input together, turns each left or right input into a one-row step, and ends the run
 * on a collision. Init must run first, because it builds the default tiles, subscribes the
 * listeners and spawns a hidden gem floater. Each input passes through PerformOnInput, which reads
 * the asset at the next row and the shifted column and reacts to its cell type. It then scores the
 * step and creates a tile, and the TileCreatedEvent that OnTileCreated handles moves the camera,
 * hero and enemy through MoveCharacters. GameOver sets _isGameOver, which blocks all later steps
 * and character moves, while the bonus-level methods detach and later reattach the same listeners
 * around a trip through a pipe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Welnora.Core.Utils;
using Welnora.Pool;
using Welnora.Rush.Gameplay;
using Welnora.UI;
using PathologicalGames;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class GameplayManager : MonoBehaviour
    {
        private const float CameraMoveDuration = 0.5f;
        /// <summary>
        /// This value is used twice: as the height an obstacle rises in MoveUpObstacle, and as the
        /// delay in seconds before GameplayIsReady fires.
        /// </summary>
        private const float ObstacleMoveUpDistance = 0.3f;

        /// <summary>
        /// CreateDefaultTiles doubles this in place, so it reads 8 after the first Init, and every
        /// further Init doubles it again.
        /// </summary>
        private int _defaultTileCount = 4;
        /// <summary>
        /// Init raises this in place by 6 on a tutorial turn, so repeated Init calls add up.
        /// </summary>
        private int _heroDistanceFromBoard = 6;

        private bool _isGameStarted;
        /// <summary>
        /// Only GameOver sets this, and nothing here clears it. Once it is true, PerformOnInput and
        /// MoveCharacters return at once.
        /// </summary>
        private bool _isGameOver;
        private int _score;
        private int _gemCount;

        /// <summary>
        /// MoveCharacters writes these two fields. MoveCamera and PrepareForMainLevel use them to
        /// aim the camera again at the last tile.
        /// </summary>
        private int _lastCreatedRow;
        private int _lastCreatedCol;
        /// <summary>
        /// Stored when the hero enters a pipe, and handed back to the hero in PrepareForMainLevel.
        /// </summary>
        private float _pipeZPosition;
        public int heroNextRowIndex;
        public int heroNextColIndex;

        private RushBoardManager _rushBoardManager;
        /// <summary>
        /// These eight directions go to TileCreator.CreateDefaultTiles and lay out the starting
        /// path.
        /// </summary>
        private static readonly List<TileDirection> InitialTileDirections = new List<TileDirection>
        {
            TileDirection.Right,
            TileDirection.Left,
            TileDirection.Left,
            TileDirection.Right,
            TileDirection.Right,
            TileDirection.Left,
            TileDirection.Left,
            TileDirection.Right
        };

        /// <summary>
        /// DontShowEnemyInStart sets these fields. PerformOnInput clears them once the enemy is
        /// revealed.
        /// </summary>
        private bool _isEnemyHiddenInStart;
        private int _enemyHiddenStepsCount;

        private HeroController _heroController;
        private EnemyController _enemyController;
        private SmoothMover _cameraMover;

        private GameObject _floaterGO;
        private GemFloater _floater;

        /// <summary>
        /// Each event starts with an empty handler, so raising it without subscribers does nothing
        /// and needs no null check.
        /// </summary>
        public event Action<int, int, bool> GameOverEvent = (score, collectedGemCount, withDelay) => { };
        public event Action<int> GameScoreChangedEvent = score => { };
        public event Action<int> GemCountChangedEvent = gemCount => { };
        public event Action HeroDiedEvent = () => { };
        public event Action GameplayIsReady = () => { };
        public event Action PipeEnteredEvent = () => { };

        public TileCreator TileCreator { get; set; }
        public bool isEnemyPresented { get; set; }
        public bool IsCollidedWithEnemy { get; private set; }
        /// <summary>
        /// A row offset added to the tile row when the camera target is computed. Awake sets it to
        /// -3 or -2, and the first step changes it to -1 or 0.
        /// </summary>
        public int CameraShift { get; set; }
        
        public bool IsGameStarted
        {
            get { return _isGameStarted; }
        }

        public static GameplayManager Instance { get; set; }

        private void Awake()
        {
            Instance = this;
            // The device model string decides the offset: -3 on iPad models and -2 otherwise.
            if (SystemInfo.deviceModel.Contains("iPad"))
            {
                CameraShift = -3;
            }
            else
            {
                CameraShift = -2;
            }
        }

        public void Init()
        {
            isEnemyPresented = PlayerPrefsUtils.GetIsEnemyPresented();
            // The tutorial waits for the enemy only while the enemy has not yet been presented.
            TutorialManager.Instance.waitingForEnemy = !isEnemyPresented;
            _heroController = HeroController.Instance;
            _enemyController = EnemyController.Instance;
            _rushBoardManager = transform.parent.gameObject.GetChild<RushBoardManager>("RushBoardManager");
            _cameraMover = Camera.main.GetComponent<SmoothMover>();
            
            if(TutorialManager.Instance.IsTutorialTurnToShow())
            {
                _heroDistanceFromBoard += 6;
            }

            _heroController.Init();
            _enemyController.Init();

			SkinManager.Instance.SelectSkin(SkinManager.Instance.CurrentSkinPairId);
			
            // Removing before adding keeps a single handler if Init runs more than once.
            // OnBoardCreated also unsubscribes itself, so it handles one board creation only.
            _rushBoardManager.BoardCreatedEvent -= OnBoardCreated;
            _rushBoardManager.BoardCreatedEvent += OnBoardCreated;
            _rushBoardManager.Init();

            // The tile creator is read only after the board manager's Init. InitListeners and
            // CreateDefaultTiles both depend on it, so these calls must stay in this order.
            TileCreator = _rushBoardManager.BoardCreator.TileCreator;

            InitListeners();
			
            // The listeners are attached first, so any TileCreatedEvent raised while the default
            // tiles are built already reaches OnTileCreated.
            CreateDefaultTiles();

            IsCollidedWithEnemy = false;

            // The floater is spawned from the gem pool, parented to this object and kept inactive
            // until CreateFloater shows it.
            _floaterGO = PoolManager.Pools[PoolNames.Gem].Spawn("GemFloater", transform).gameObject;
            _floater = _floaterGO.GetComponent<GemFloater>();

            _floaterGO.SetActive(false);
        }
        
        private void OnBoardCreated()
        {
            _rushBoardManager.BoardCreatedEvent -= OnBoardCreated;
            
            StartCoroutine(BoardIsCreated());
        }
        
        private IEnumerator BoardIsCreated()
        {
            // Waits 0.3 seconds, the value of ObstacleMoveUpDistance, before it announces that
            // gameplay is ready.
            yield return new WaitForSeconds(ObstacleMoveUpDistance);
            
            GameplayIsReady();
        }

        public void MoveObstaclesUnderBlocker()
        {
            _rushBoardManager.MoveTutorialObstaclesDown();
        }

        public void MoveObstaclesOverTheBlocker()
        {
            _rushBoardManager.MoveTutorialObstaclesUp();
        }

        public void MoveCamera()
        {
            // Points the camera at the last tile created, offset by CameraShift rows.
            _cameraMover.UpdatePosition(BoardCreator.GetTilePositionByRowCol(_lastCreatedRow + CameraShift, _lastCreatedCol), false);
        }

        /// <summary>
        /// Start row from the default values: 7 is odd, so startRow stays 1; the tile count doubles
        /// 4 to 8; 1 + 8 + 6 = 15 gives -15, or -21 in the tutorial run.
        /// </summary>
        private void CreateDefaultTiles()
        {
            int startRow = 1;
            int startCol = 7;
            if(startCol % 2 == 0){ // is even?
                startRow ++;
            }
            _defaultTileCount *= 2;
            startRow = startRow + _defaultTileCount;
            startRow = startRow + _heroDistanceFromBoard;
            startRow = startRow * -1;

            TileCreator.CreateDefaultTiles(startRow, startCol, InitialTileDirections);
        }

        private void InitListeners()
        {
            GameManager.Instance.InputEvent -= OnInput;
            GameManager.Instance.InputEvent += OnInput;

			TileCreator.TileCreatedEvent -= OnTileCreated;
            TileCreator.TileCreatedEvent += OnTileCreated;

            _enemyController.EnemyCollidedWithHeroEvent -= OnEnemyCollidedWithHero;
            _enemyController.EnemyCollidedWithHeroEvent += OnEnemyCollidedWithHero;
            _enemyController.EnemyJumpedEvent -= OnEnemyJumped;
            _enemyController.EnemyJumpedEvent += OnEnemyJumped;

            _heroController.HeroDiedEvent -= OnHeroDied;
            _heroController.HeroDiedEvent += OnHeroDied;
        }

        /// <summary>
        /// Hides the board and detaches every handler that InitListeners attached, so input, tile
        /// creation and character events stop during the bonus level.
        /// </summary>
        public void PrepareForBonusLevel()
        {
            _rushBoardManager.BoardCreator.gameObject.SetActive(false);
            GameManager.Instance.InputEvent -= OnInput;
            TileCreator.TileCreatedEvent -= OnTileCreated;

            _enemyController.EnemyCollidedWithHeroEvent -= OnEnemyCollidedWithHero;
            _enemyController.EnemyJumpedEvent -= OnEnemyJumped;
            _heroController.HeroDiedEvent -= OnHeroDied;

            _enemyController.PrepareForBonusLevel();
            _heroController.PrepareForBonusLevel();
        }

        public void PrepareForMainLevel(int bonusGemCount)
        {
            // Bonus gems add to the run total. For example, 5 gems collected plus a bonus of 3
            // gives 8.
            _gemCount += bonusGemCount;
            GameManager.Instance.SetCollectedGemCountInOneGame(_gemCount);
            _enemyController.PrepareForMainLevel();
            
            _rushBoardManager.BoardCreator.gameObject.SetActive(true);
            _cameraMover.UpdatePosition(BoardCreator.GetTilePositionByRowCol(_lastCreatedRow + CameraShift, _lastCreatedCol), true);
            // InitListeners runs only when the hero invokes this callback, so input stays detached
            // until the hero is back.
            _heroController.PrepareForMainLevel(_pipeZPosition, () => InitListeners());
        }

        public void CreateFloater(int gemCount)
        {
            // A count of zero or less does nothing, and the floater stays hidden.
            if (gemCount > 0)
            {
                _floaterGO.SetActive(true);

                // The screen centre at depth 0 is turned into world space, and the result is then
                // offset by 2.5 up and 5 along z.
                _floaterGO.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0));
                _floaterGO.transform.position += new Vector3(0, 2.5f, 5);
                _floater.Show(gemCount);
            }
        }
        
        public void ShowBufferedObstaclesBottomsAfterTutorial()
        {
            _rushBoardManager.FadeInBufferedObstaclesBottoms();
        }
        
        /// <summary>
        /// The steps value is compared with _score. With the default 0, the enemy reappears on the
        /// first step unless the obstacle tutorial flag is set.
        /// </summary>
        public void DontShowEnemyInStart(int steps = 0)
        {
            _enemyHiddenStepsCount = steps;
            _isEnemyHiddenInStart = true;
            isEnemyPresented = false;
            HideEnemy();
        }
        
        public void HideEnemy()
        {
            _enemyController.enemy.Hide();
            _enemyController.enemy.ForceStopJumping();
        }

		// --- Callbacks 
		private void OnHeroDied()
        {
            HeroDiedEvent();
        }

        private void OnEnemyJumped()
        {
            
        }

        private void RemoveListeners()
        {
            GameManager.Instance.InputEvent -= OnInput;
            TileCreator.TileCreatedEvent -= OnTileCreated;
        }

        private void OnInput(InputType inputType)
        {
            PerformOnInput(inputType);
        }

        /// <summary>
        /// Waits, performs one queued step, and when this is the last queued step subscribes input
        /// again.
        /// </summary>
        private IEnumerator CoPerformOnInput(InputType inputType, float duration, bool enableInput = false)
        {
            yield return new WaitForSeconds(duration);
            PerformOnInput(inputType);
            if (enableInput)
            {
                GameManager.Instance.InputEvent += OnInput;
            }
        }

        private void PerformOnInput(InputType inputType)
        {
            if (_isGameOver)
            {
                return;
            }

            // The integer value of the direction is added to the column, so the enum values act as
            // column offsets.
            TileDirection direction = inputType == InputType.Left ? TileDirection.Left : TileDirection.Right;

            // Every step moves the hero exactly one row forward.
            heroNextRowIndex = _heroController.hero.Row + 1;
            heroNextColIndex = _heroController.hero.Col + (int) direction;

            RushAsset asset = _rushBoardManager.GetAssetAt(heroNextRowIndex, heroNextColIndex);
            View mainView = asset.GetMainView().Key;
            RushCellType rushCellType = asset.GetMainView().Value;
			
            switch (rushCellType)
            {
                // A registered slider replaces the player's single step with a chain. Input is
                // detached, the linked assets are sorted by row, and one input is derived per
                // linked asset. The first input becomes the player's own, and the steps are
                // scheduled 0.05 seconds apart. With three linked assets the steps run at 0, 0.05
                // and 0.10 seconds, and only the third one subscribes input again.
                case RushCellType.Slider:
                    if (_rushBoardManager.Sliders.ContainsKey(asset))
                    {
                        mainView.gameObject.SetActive(false);
                        _rushBoardManager.Sliders[asset] = _rushBoardManager.Sliders[asset].OrderBy(linkedAsset => linkedAsset.Cell.Row).ToList();
                        GameManager.Instance.InputEvent -= OnInput;
                        List<InputType> inputTypes = new List<InputType>();
                        RushAsset currentAsset = asset;
                        for (int i = 0; i < _rushBoardManager.Sliders[asset].Count; i++)
                        {
                            RushAsset nextAsset = _rushBoardManager.Sliders[asset][i];
                            // Each direction comes from comparing with the previous asset's
                            // column. The first comparison, against the slider itself, is then
                            // replaced by the player's input.
                            InputType stepInputType = nextAsset.Cell.Col > currentAsset.Cell.Col ? InputType.Right : InputType.Left;
                            inputTypes.Add(stepInputType);
                            currentAsset = nextAsset;
                        }
                        inputTypes[0] = inputType;
                        _rushBoardManager.Sliders.Remove(asset);
                        for (int i = 0; i < inputTypes.Count; i++)
                        {
                            bool enableInput = i == inputTypes.Count - 1;
                            StartCoroutine(CoPerformOnInput(inputTypes[i], 0.05f * i, enableInput));
                        }
                        AudioPlayer.Instance.PlaySound(GameSound.SliderCollect);
                    }
                    else
                    {
                        // A slider with no entry in Sliders is handled as a plain tile, so a tile
                        // is still created below.
                        rushCellType = RushCellType.Tile;
                    }
                    break;
                // An obstacle ends the run. The return skips scoring, so the fatal step is not
                // counted.
                case RushCellType.Obstacle:
                    AudioPlayer.Instance.PlaySound(GameSound.Hit);
                    if (mainView == null)
                    {
                        GameOver(null, false, Vector2.zero);
                    }
                    else
                    {
                        GameOver(mainView.transform, false, Vector2.zero);
                        _heroController.TurnHero(mainView.transform.position);
                    }

                    return;
                case RushCellType.MovingObstacle:
                case RushCellType.MovingObstacleTransparent:
                    // When the mover has a parent, the parent's mover performs the collision
                    // check.
                    ObstacleMover mover = mainView.GetComponent<ObstacleMover>();
                    if (mover.parent != null)
                    {
                        mover = mover.parent;
                    }
                    // Only a detected hit ends the run. Otherwise the step goes on like a normal
                    // tile step and creates a tile.
                    if (mover.CheckCollidingWithHero(asset))
                    {
                        _heroController.TurnHero(mainView.transform.position);
                        AudioPlayer.Instance.PlaySound(GameSound.Hit);
                        Vector2 alternativePosition = TileCreator.GetPositionByRowAndCol(heroNextRowIndex, heroNextColIndex);
                        Transform obsTransform = asset.View.transform;
                        GameOver(obsTransform, true, alternativePosition);
                        // Disables every other static obstacle view in the same asset, leaving the
                        // obstacle that was hit.
                        foreach (KeyValuePair<View, RushCellType> viewData in asset.ViewData)
                        {
                            if (viewData.Value == RushCellType.Obstacle && viewData.Key.transform != obsTransform)
                            {
                                ((ObstacleView) viewData.Key).Enable(false);
                            }
                        }
                        
                        return;
                    }
                    break;
                case RushCellType.Gem:
                    // The gem is counted, then its view is removed from the asset, and a tile is
                    // added below.
                    CollectGem(mainView.GetComponent<Gem>());
                    asset.Remove(mainView);
                    break;
                // No tile is created for a pipe (see the check below), so MoveCharacters is called
                // directly. Input stays detached until the pipe trip completes.
                case RushCellType.Pipe:
                    GameManager.Instance.InputEvent -= OnInput;
                    PipeGem pipeGem = mainView.transform.gameObject.GetChild<PipeGem>(GONames.PipeGem);
                    pipeGem.Hide();
                    
                    Animator animator = mainView.GetComponent<Animator>();
                    animator.transform.FindChild("PipeAnimation").gameObject.SetActive(true);
                    animator.SetTrigger("PipeEnter");

                    MoveCharacters(heroNextRowIndex, heroNextColIndex);
                    _enemyController.enemy.StopJumping();
                    _pipeZPosition = mainView.transform.position.z;
                    _heroController.HeroEnterPipe(_pipeZPosition, () => {});
                    break;
            }

            AudioPlayer.Instance.PlaySound(GameSound.Step);
            _score++;

            // The first step that survives marks the run as started. It hides the help UI, turns
            // off the event system, stops filtering taps by area and changes the camera offset.
            if (!_isGameStarted)
            {
                _isGameStarted = true;
                UIManager.Instance.HelpUI.gameObject.SetActive(false);
                UIManager.Instance.EventSystemSetActive(false);
                InputManager.Instance.IsRectAreaNeed = false;
                CameraShift = SystemInfo.deviceModel.Contains("iPad") ? -1 : 0;
            }

			// A handled slider creates no tile here because each chained step creates its own
			// tile, and a pipe creates none.
			if (rushCellType != RushCellType.Slider && rushCellType != RushCellType.Pipe)
			{
				View tile = TileCreator.CreateTileWithEvent(heroNextRowIndex, heroNextColIndex).GetComponent<View>();
                asset.Add(tile, RushCellType.Tile);
			}

            // Negative rows belong to the starting path, which begins at -15 or -21, so only rows
            // at 0 or above are checked on the board.
            if (asset.Cell.Row >= 0)
            {
                _rushBoardManager.CheckBoard(asset.Cell.Row);
            }

            GameScoreChangedEvent(_score);

            // The enemy appears once the score reaches the hidden-step count. The obstacle
            // tutorial must not be shown and the enemy must not already be presented.
            if (_isEnemyHiddenInStart && !TutorialManager.Instance.obstacleTutorialIsShown && _score >= _enemyHiddenStepsCount && !isEnemyPresented)
            {
                _enemyController.enemy.Show();
                _enemyController.enemy.ForceStartJumping();
                _isEnemyHiddenInStart = false;
                _enemyHiddenStepsCount = 0;
            }
        }

        public void SendGameOverEvent()
        {
            GameOverEvent(_score, _gemCount, false);
        }

        public void HeroPassThroughPipeFinish()
        {
            _rushBoardManager.PipeEntered();
            PipeEnteredEvent();
        }

        public void MoveUpObstacle(Transform obstacleTransform)
        {
            obstacleTransform.position = new Vector3(obstacleTransform.position.x, obstacleTransform.position.y, obstacleTransform.position.z - 0.000005f);
            // Raises the obstacle by 0.3 units over 0.5 seconds with a bounce ease, just after a
            // very small shift in z.
            obstacleTransform.DOMoveY(obstacleTransform.position.y + ObstacleMoveUpDistance, 0.5f).SetEase(Ease.OutBounce);
        }

        private void CollectGem(Gem gem)
        {
            _gemCount++;
            GemCountChangedEvent(_gemCount);
            gem.Collect();
        }

		private void OnTileCreated(int row, int col)
		{
			MoveCharacters(row, col);
		}

		private void MoveCharacters(int row, int col)
		{
            if (_isGameOver)
            {
                return;
            }

			_lastCreatedRow = row;
			_lastCreatedCol = col;
            
			// The camera target sits CameraShift rows away from the new tile, while the hero and
			// enemy move onto the tile itself.
			MoveCamera(BoardCreator.GetTilePositionByRowCol(row + CameraShift, col));
            _heroController.Move(row, col, _isGameStarted);
            _enemyController.Move(row, col, _isGameStarted);
        }
        
        private void MoveCamera(Vector2 position)
        {
            _cameraMover.UpdatePosition(position);
        }

        private void OnEnemyCollidedWithHero()
        {
            AudioPlayer.Instance.PlaySound(GameSound.Hit);
            // The flag is set before GameOver, so DieHero receives true for an enemy collision.
            IsCollidedWithEnemy = true;
            GameOver(null, false, Vector2.zero);
        }

        private void GameOver(Transform obstacleTransform, bool collidedWithMoving, Vector2 alternativePosition)
        {
            // Only the input and tile listeners are removed. The enemy and hero event handlers
            // stay subscribed after the run ends.
            _isGameStarted = false;
            TutorialManager.Instance.waitingForEnemy = false;
            TutorialManager.Instance.HideEnemyTutorial(false);
            UIManager.Instance.EventSystemSetActive(true);
            _enemyController.DieEnemy();
            _heroController.DieHero(IsCollidedWithEnemy, obstacleTransform, collidedWithMoving, alternativePosition);
            _isGameOver = true;
            RemoveListeners();
        }
    }
}
