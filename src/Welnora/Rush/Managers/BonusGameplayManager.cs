/*
 * Runs the bonus level as a step game: each left or right input moves the hero one row forward and
 * sideways in the chosen direction, and the type of the target cell decides the outcome. Init
 * wires up the bonus board, its tile creator and the input and tile-created listeners, then lays
 * the default tiles; GameplayIsReady fires shortly after the board reports it has been created.
 * For normal steps a tile is requested, and hero and camera follow TileCreatedEvent through
 * MoveCharacters. Obstacles block the step, gems add to the count, sliders replay a chain of steps
 * and pipes hand off through PipeExitedEvent. PrepareForBonusLevel and PrepareForMainLevel switch
 * the board and listeners on and off around the main level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using Welnora.UI;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class BonusGameplayManager : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Height and length of the bounce tween an obstacle gets when the hero walks into it.
        /// </summary>
        private const float ObstacleMoveUpDuration = 0.5f;
        private const float ObstacleMoveUpDistance = 0.3f;
        #endregion

        #region Private fields

        /// <summary>
        /// False until the first step completes; it is passed to HeroController.Move with every
        /// step.
        /// </summary>
        private bool _isGameStarted;
        private int _score;
        private int _gemCount;
        /// <summary>
        /// Target of the most recent MoveCharacters call, reused by the public MoveCamera overload.
        /// </summary>
        private int _lastCreatedRow;
        private int _lastCreatedCol;
        
        private RushBoardManager _rushBoardManager;
        private EnemyController _enemyController;
        private HeroController _heroController;

        private SmoothMover _cameraMover;

        #endregion
        #region Events

        /// <summary>
        /// Empty default handlers let these events be raised without subscribers.
        /// </summary>
        public event System.Action<int> GemCountChangedEvent = gemCount => { };
        public event System.Action GameplayIsReady = () => { };
        public event System.Action PipeExitedEvent = () => { };
        #endregion

        #region Public fields

        /// <summary>
        /// The cell the current input is trying to reach, recomputed on every PerformOnInput.
        /// </summary>
        public int heroNextRowIndex;
        public int heroNextColIndex;
        #endregion
        #region Private static fields

        /// <summary>
        /// Together with the distance below, this feeds the starting row computed in
        /// CreateDefaultTiles.
        /// </summary>
        private int _defaultTileCount = 4;
        private int _heroDistanceFromBoard = 2;
        private static readonly List<TileDirection> InitialTileDirections = new List<TileDirection>();



        #endregion

        #region Properties
        public TileCreator TileCreator { get; set; }
        public int CameraShift { get; set; }
        /// <summary>
        /// Camera row offset before play starts. Each completed step sets it to -1 on iPad and 0
        /// elsewhere, so the view shifts once the run begins.
        /// </summary>
        private void Awake()
        {
            if (SystemInfo.deviceModel.Contains("iPad"))
            {
                CameraShift = -3;
            }
            else
            {
                CameraShift = -2;
            }
        }
        public int GetGemCount
        {
            get { return _gemCount; }
        }
        #endregion

        #region Public methods - Init/register/unregister

        /// <summary>
        /// TileCreator must be assigned before InitListeners and CreateDefaultTiles, because both
        /// use it.
        /// </summary>
        public void Init()
        {
            _enemyController = EnemyController.Instance;
            _heroController = HeroController.Instance;
            _rushBoardManager = Welnora.Core.Utils.Util.GetChild<RushBoardManager>(this.transform.parent.gameObject, "BonusBoardManager");
            _gemCount = 0;

            _cameraMover = Camera.main.GetComponent<SmoothMover>();

            // Set up shader chasing skin
            SkinManager.Instance.SelectSkin(SkinManager.Instance.CurrentSkinPairId);

            // Set up board
            _rushBoardManager.BoardCreatedEvent -= OnBoardCreated;
            // Removing first keeps a repeated Init from adding OnBoardCreated twice.
            _rushBoardManager.BoardCreatedEvent += OnBoardCreated;
            _rushBoardManager.Init();

            // Set up tile creator
            TileCreator = _rushBoardManager.BoardCreator.TileCreator;

            InitListeners();

            CreateDefaultTiles();
        }

       


        /// <summary>
        /// One-shot: the handler unhooks itself before starting the delay.
        /// </summary>
        private void OnBoardCreated()
        {
            _rushBoardManager.BoardCreatedEvent -= OnBoardCreated;
            StartCoroutine(BoardIsCreated());
        }

        private IEnumerator BoardIsCreated()
        {
            // Delays GameplayIsReady by ObstacleMoveUpDistance seconds, that is 0.3.
            yield return new WaitForSeconds(ObstacleMoveUpDistance);

            GameplayIsReady();
        }

        /// <summary>
        /// Centers the camera on the last tile reached, shifted by CameraShift rows.
        /// </summary>
        public void MoveCamera()
       {
            _cameraMover.UpdatePosition( BoardCreator.GetTilePositionByRowCol(_lastCreatedRow+ CameraShift, _lastCreatedCol,true),false);
        }

        private void CreateDefaultTiles()
        {
            var currentRowIndex = 1;
            var currentColIndex = 7;


            // create tiles to not place them just under hero, char must more forward. Only if column is even.
            if (currentColIndex % 2 == 0)
            {
                currentRowIndex++;
            }

            // Twice the tile count, leaving the field as it is, so a second Init starts the tiles
            // on the same row.
            currentRowIndex += _defaultTileCount * 2;
            currentRowIndex += _heroDistanceFromBoard;
            currentRowIndex *= -1;

            // Worked through: -(1 + 4*2 + 2) = -11, so the default tiles start at row -11, column
            // 7.
            TileCreator.CreateDefaultTiles(currentRowIndex, currentColIndex, InitialTileDirections);
        }

        /// <summary>
        /// Each -= before += keeps handlers from stacking, since this runs from both Init and
        /// PrepareForBonusLevel.
        /// </summary>
        private void InitListeners()
        {
            GameManager.Instance.InputEvent -= OnInput;
            GameManager.Instance.InputEvent += OnInput;

            TileCreator.TileCreatedEvent -= OnTileCreated;
            TileCreator.TileCreatedEvent += OnTileCreated;
        }


        public void PrepareForBonusLevel()
        {
            InitListeners();
            _rushBoardManager.BoardCreator.gameObject.SetActive(true);
            // Positions the camera on the hero's row plus CameraShift.
            _cameraMover.UpdatePosition(BoardCreator.GetTilePositionByRowCol(_heroController.hero.Row + CameraShift, _heroController.hero.Col, true), true);

        }

        /// <summary>
        /// Clears and hides the bonus board and detaches the same two handlers as RemoveListeners.
        /// </summary>
        public void PrepareForMainLevel()
        {
            _rushBoardManager.BoardCreator.Clear();
            _rushBoardManager.BoardCreator.gameObject.SetActive(false);
            GameManager.Instance.InputEvent -= OnInput;
            TileCreator.TileCreatedEvent -= OnTileCreated;

        }

        private void RemoveListeners()
        {
            GameManager.Instance.InputEvent -= OnInput;
            TileCreator.TileCreatedEvent -= OnTileCreated;
        }
        #endregion

        #region Event handlers

        private void OnInput(InputType inputType)
        {
            PerformOnInput(inputType);
        }

        /// <summary>
        /// Runs one step after a delay; only the step flagged with enableInput re-attaches the
        /// input handler that was removed when the chain began.
        /// </summary>
        private IEnumerator PerformOnInputCo(InputType inputType, float duration, bool enableInput = false)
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
            // The direction's enum value is added to the column as the sideways offset, and the
            // row always advances by one.
            var direction = inputType == InputType.Left ? TileDirection.Left : TileDirection.Right;

            
            heroNextRowIndex = _heroController.hero.Row + 1;
            heroNextColIndex = _heroController.hero.Col + (int) direction;

            var asset = _rushBoardManager.GetAssetAt(heroNextRowIndex, heroNextColIndex);
            var cellType = asset.Cell.Type;

            switch (cellType)
            {
                case RushCellType.Slider:
                    // A slider fires only while it is still a key in Sliders; otherwise the cell
                    // is treated as a free step.
                    if (_rushBoardManager.Sliders.ContainsKey(asset))
                    {
                        asset.View.gameObject.SetActive(false);

                        // we must sort list by Y because if we won't do this char will be incorrectly moved
                        _rushBoardManager.Sliders[asset] = _rushBoardManager.Sliders[asset].OrderBy(linkedAsset => linkedAsset.Cell.Row).ToList();
                        // Input is detached while the chain plays, so taps cannot interleave with
                        // it.
                        GameManager.Instance.InputEvent -= OnInput;

                        var allDirections = new List<InputType>();
                        var oldAsset = asset;
                        // Each linked asset becomes Right or Left by comparing its column with the
                        // previous one, starting from the slider cell. A slider in column 7 with
                        // linked columns 8, 9, 8 gives Right, Right, Left.
                        for (int q = 0; q < _rushBoardManager.Sliders[asset].Count; q++)
                        {
                            var nextAsset = _rushBoardManager.Sliders[asset][q];
                            var stepInputType = (nextAsset.Cell.Col > oldAsset.Cell.Col) ? InputType.Right : InputType.Left;
                            allDirections.Add(stepInputType);
                            oldAsset = nextAsset;
                        }
                        

                        // The first step always follows the player's own input.
                        allDirections[0] = inputType;

                        // Removed before the steps run: the first replayed step targets this same
                        // cell, finds no entry and moves as a free step instead of restarting the
                        // chain.
                        _rushBoardManager.Sliders.Remove(asset);
                        for (var q = 0; q < allDirections.Count; q++)
                      {
                            bool enableInput = (q == allDirections.Count - 1);
                       // Steps are staggered 0.05 s apart, so three steps run at 0, 0.05 and 0.1
                       // seconds, and only the last one restores input.
                       StartCoroutine(PerformOnInputCo(allDirections[q], 0.05f*q, enableInput));
                        }
                       
                        AudioPlayer.Instance.PlaySound(GameSound.SliderCollect);
                    }
                    else
                    {
                        cellType = RushCellType.Free;
                    }
                    break;
                case RushCellType.Obstacle:
                    AudioPlayer.Instance.PlaySound(GameSound.Hit);
                    if (asset.View != null)
                    {
                        MoveUpObstacle(asset.View.transform);
                    }
                    // Blocked: no step sound, score, tile or move.
                    return;
                case RushCellType.MovingObstacle:
                case RushCellType.MovingObstacleTransparent:
                    var mover = asset.View.GetComponent<ObstacleMover>();

                    // Moving obstacles block only when the mover reports a hit; otherwise the step
                    // goes ahead as normal.
                    if (mover.CheckCollidingWithHero(asset))
                    {
                        AudioPlayer.Instance.PlaySound(GameSound.Hit);
                        return;
                    }

                    break;
                case RushCellType.Gem:
                    CollectGem(asset.View.GetComponent<Gem>());
                    asset.Remove(asset.View);
                    break;
                case RushCellType.Pipe:
                    // The hero is moved here directly because pipe cells get no tile below. Input
                    // stays detached while the hero passes through, and the callback raises
                    // PipeExitedEvent.
                    MoveCharacters(heroNextRowIndex, heroNextColIndex);
                    GameManager.Instance.InputEvent -= OnInput;
                    var animator = asset.View.GetComponent<Animator>();
                    animator.transform.FindChild("PipeAnimation").gameObject.SetActive(true);
                    _heroController.HeroEnterPipe(asset.View.transform.position.z, HeroPassThroughPipeFinish);

                    break;
            }

            AudioPlayer.Instance.PlaySound(GameSound.Step);
            _score++;
            _isGameStarted = true;
            UIManager.Instance.HelpUI.gameObject.SetActive(false);

            if (SystemInfo.deviceModel.Contains("iPad"))
            {

                CameraShift = -1;
            }
            else
            {
                CameraShift = 0;
            }
            
            
            InputManager.Instance.IsRectAreaNeed = false;

            // Slider and pipe cells get no new tile here: slider moves come from the replayed free
            // steps, and the hero was already moved into the pipe above.
            if (cellType != RushCellType.Slider && cellType != RushCellType.Pipe)
            {
                TileCreator.CreateTileWithEvent(heroNextRowIndex, heroNextColIndex);
            }

            // Board checks are skipped for negative rows, such as those of the default tiles
            // starting at -11.
            if (asset.Cell.Row >= 0)
            {
                _rushBoardManager.CheckBoard(asset.Cell.Row);
            }
        }

        private void HeroPassThroughPipeFinish()
        {
            PipeExitedEvent();
        }

        private void MoveUpObstacle(Transform obstacleTransform)
        {
            obstacleTransform.DOMoveY(obstacleTransform.position.y + ObstacleMoveUpDistance, ObstacleMoveUpDuration).SetEase(Ease.OutBounce);
        }

        private void CollectGem(Gem gem)
        {
            // Each gem is worth 3, so two gems bring the count to 6 before the event reports it.
            _gemCount += 3;
            GemCountChangedEvent(_gemCount);
            gem.Collect();
        }

        private void OnTileCreated(int row, int col)
        {
            MoveCharacters(row, col);
        }

        /// <summary>
        /// Records the target for MoveCamera, then moves the camera and the hero to it.
        /// </summary>
        private void MoveCharacters(int row,int col)
        {
            _lastCreatedRow = row;
            _lastCreatedCol = col;
            MoveCamera(BoardCreator.GetTilePositionByRowCol(row + CameraShift, col, true));
            _heroController.Move(row, col, _isGameStarted);
        }

        private void MoveCamera(Vector2 position)
        {
            _cameraMover.UpdatePosition(position, false);
        }
        #endregion
    }
}
