/*
 * Keeps a wrap-around grid of board cells, BoardWidth columns by three times the current diagonal
 * board's double height, and fills one third of it at a time from SaltrBoardManager's current
 * board. Each new third gets gems, pipes, sliders and moving obstacles in the same call. Its
 * static obstacles follow over later frames, and then BoardCreatedEvent fires. CheckBoard is
 * driven by the hero's row. At each part boundary it starts filling the next third; on other rows
 * it enables views a fixed number of rows ahead and returns views and finished movers behind the
 * camera to the pool. _highestRowIndex grows on each wrap, so reused grid rows place their views
 * higher in the world.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnora.Pool;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Welnora.Rush.Managers
{
	public class RushBoardManager : MonoBehaviour
	{
		/// <summary>
		/// Rows ahead of the checked row whose views are enabled, in EnableFirstBoardAssets and
		/// ProcessCamerasTopAssets.
		/// </summary>
		private const int MaxRowCountToShowOnTopOfHero = 20;
		/// <summary>
		/// CreateObstacles yields one frame after every this many obstacles.
		/// </summary>
		private const int AssetCountPerFrame = 10;
		private const int SaltrBoardWidth = 8;
		private const int BoardPartsCount = 3;
		private const float CameraBottomBoundOffset = 0.58f;

		/// <summary>
		/// Rows behind the checked row (plus _highestRowIndex) whose poolable views are returned to
		/// the pool.
		/// </summary>
		public const int MinTileCountToCheckForPool = 27;
		public const int BoardWidth = 15;

		private Camera _mainCamera;
		private SaltrBoardManager _saltrBoardManager;
		private RushAsset[,] _board;
		[SerializeField]
		private List<RushAsset> _poolableAssets;
		private List<ObstacleMover> _poolableMovers;
		private List<ObstacleMover> _previousBoardMovers;
		/// <summary>
		/// Grid height in rows, set once in Init; every grid row index is reduced modulo this
		/// value.
		/// </summary>
		private int _boardFullHeight;
		/// <summary>
		/// Which third of the grid CreateNextAssetBoard fills next, counting 0 to BoardPartsCount.
		/// </summary>
		private int _verticalShiftIndex;
		/// <summary>
		/// World row offset added to grid rows when views are placed; it grows by _boardFullHeight
		/// each time the grid wraps.
		/// </summary>
		private int _highestRowIndex;
		/// <summary>
		/// Last row handled by CheckBoard, or -1 before any row.
		/// </summary>
		private int _lastCheckedRow;
		/// <summary>
		/// Row that triggered the latest board creation; OnObstaclesCreated processes it once
		/// obstacles exist.
		/// </summary>
		private int _checkedRowIndex;

		/// <summary>
		/// Obstacles whose layer order the tutorial changes; set to null once no longer collected.
		/// </summary>
		private List<ObstacleView> _tutorialBoardObstacles = new List<ObstacleView>();
		private List<ObstacleView> _obstacleViewsToFadeInAfterTutorial = new List<ObstacleView>();

		public bool IsBonusLevel;
		/// <summary>
		/// The empty default delegate lets CreateObstaclesAndPipes invoke the event without a null
		/// check.
		/// </summary>
		public event Action BoardCreatedEvent = () => { };

		public BoardCreator BoardCreator { get; private set; }
		/// <summary>
		/// Keyed by the lowest-row slider cell of a board, mapping to every slider cell of that
		/// board.
		/// </summary>
		public Dictionary<RushAsset, List<RushAsset>> Sliders { get; private set; }

		private int _boardIndex;
		private GemSchedule _gemSchedule;
		private SliderSchedule _sliderSchedule;
		private PipeSchedule _pipeSchedule;

		void Awake()
		{
			Sliders = new Dictionary<RushAsset, List<RushAsset>>();
			// IsBonusLevel must already hold its value here, as it selects which scene object
			// supplies BoardCreator.
			if (IsBonusLevel)
			{
				BoardCreator = GameObject.Find("BonusBoard").GetComponent<BoardCreator>();
			}
			else
			{
				BoardCreator = GameObject.Find("RushBoard").GetComponent<BoardCreator>();
			}

			_gemSchedule = new GemSchedule();
			_sliderSchedule = new SliderSchedule();
			_pipeSchedule = new PipeSchedule();
		}

		public int BoardHeight { get { return _boardFullHeight; } }

		// Init board.
		public void Init()
		{
			_mainCamera = Camera.main;

			_poolableMovers = new List<ObstacleMover>();
			_previousBoardMovers = new List<ObstacleMover>();

			_verticalShiftIndex = 0;
			_highestRowIndex = 0;
			_checkedRowIndex = 0;

			_saltrBoardManager = new SaltrBoardManager(IsBonusLevel);
			
			_saltrBoardManager.DiagonalBoardWidth = SaltrBoardWidth;
			// The Saltr board must be advanced before the next line, because the grid height is
			// taken from the current board.
			_saltrBoardManager.MoveToNextSltBoard();

			_boardFullHeight = _saltrBoardManager.CurrentDiagonalBoardDoubleHeight * BoardPartsCount;

			_lastCheckedRow = -1;
			BoardCreator.Init(BoardWidth);
			ThemeManager.Instance.ThemesVisibility = GameSettings.ThemesVisibility;
			ThemeManager.Instance.CustomColors = GameSettings.CustomColors;
			ThemeManager.Instance.Init();

			InitAssetBoards();
			// The event handlers are subscribed after this call and still run for this first
			// board, because CreateObstacles waits one frame before BoardCreatedEvent fires.
			CreateNextAssetBoard();

			BoardCreatedEvent += EnableFirstBoardAssets;
			// Removing before adding keeps OnObstaclesCreated subscribed only once when Init runs
			// again.
			BoardCreatedEvent -= OnObstaclesCreated;
			BoardCreatedEvent += OnObstaclesCreated;
		}

		public void PipeEntered()
		{
			_pipeSchedule.Update(true);
		}

		private float GetOrthographicSizeByBoardWidth()
		{
			const int originalPhysicalPixelTo1 = 100;
			const int initialWidth = 1080;
			float result;
			// 1080 / 180.4 is about 5.99, truncated to 5 and raised to 6 on the next line, so the
			// result is orthographicSize * 7 / 6.
			int originalSaltrBoardWidth = (int)(initialWidth / (1.804f * originalPhysicalPixelTo1));
			originalSaltrBoardWidth++; //to cover one additional capacity spot, which originaly we had.
			result = _mainCamera.orthographicSize * 7 / originalSaltrBoardWidth;
			return result;
		}

		/// <summary>
		/// Check if it is time to create new obstacles and also manage already created
		/// assets, if any of them needs to be placed into a pool.
		/// </summary>
		/// <param name="row"> Browsed row of the character. </param>
		public void CheckBoard(int row)
		{
			// A row lower than the last checked one restarts the walk from row 0.
			if (_lastCheckedRow > row)
			{
				// when body per player was reenabled.
				_lastCheckedRow = -1;
			}

			// Every row from the last checked row up to row is handled once; for example, last 4
			// and row 7 process rows 5, 6 and 7.
			for (int i = _lastCheckedRow + 1; i <= row; i++)
			{
				CheckBoardRow(i);
			}

			_lastCheckedRow = row;
		}

		private void CheckBoardRow(int row)
		{
			// With a part height of 10, a first CheckBoard(0) fills part 1, row 10 fills part 2,
			// and row 20 wraps and refills part 0 one full height higher. Camera processing for
			// such a row is deferred to OnObstaclesCreated.
			if (row % (BoardHeight / BoardPartsCount) == 0)
			{
				_checkedRowIndex = row;
				CreateNextAssetBoard();
			}
			else
			{
				StartCoroutine(ProcessOutOfCameraBoundAssets(row));
			}
		}

		public void FadeInBufferedObstaclesBottoms()
		{
			foreach (var obstacleView in _obstacleViewsToFadeInAfterTutorial)
			{
				obstacleView.FadeInBottomPart();
			}
			_obstacleViewsToFadeInAfterTutorial.Clear();
		}

		public RushAsset GetAssetAt(int row, int col)
		{
			// Rows are folded into the grid; a negative row gives a negative scopedRow, but that
			// case never reads the grid.
			int scopedRow = row % _boardFullHeight;

			// Columns outside the grid report an obstacle and rows below zero report a tile, as
			// new assets that are not stored in the grid.
			if (col < 0 || col >= BoardWidth)
			{
				return new RushAsset(scopedRow, col, RushCellType.Obstacle); // avoid 2 col indent
			}
			if (row < 0)
			{
				return new RushAsset(scopedRow, col, RushCellType.Tile);
			}
			return _board[scopedRow, col];
		}

		void EnableFirstBoardAssets()
		{
			// Runs once, on the first BoardCreatedEvent, and then unsubscribes itself.
			for (int i = 0; i < MaxRowCountToShowOnTopOfHero; i++)
			{
				EnableAssetsByRow(i);
			}
			BoardCreatedEvent -= EnableFirstBoardAssets;
		}

		void OnObstaclesCreated()
		{
			// The Saltr board is advanced only after the delayed obstacle creation has read
			// CurrentBoardObstacles; advancing earlier would place the next board's obstacles.
			_saltrBoardManager.MoveToNextSltBoard();
			
			StartCoroutine(ProcessOutOfCameraBoundAssets(_checkedRowIndex));
		}

		IEnumerator ProcessOutOfCameraBoundAssets(int row)
		{
			yield return StartCoroutine(ProcessCamerasTopAssets(row));
			yield return StartCoroutine(ProcessCamerasBottomAssets(row));
		}

		IEnumerator ProcessCamerasTopAssets(int row)
		{
			yield return null;
			// Wraps into the grid; for example, row 25 on a 30-row grid enables grid row 15.
			int rowToEnable = (row + MaxRowCountToShowOnTopOfHero) % BoardHeight;
			EnableAssetsByRow(rowToEnable);
		}

		/// <summary>
		/// Enable assets by row.
		/// </summary>
		private void EnableAssetsByRow(int row)
		{
			// Only cells where row and col share parity are visited, so cells form a diagonal
			// lattice.
			for (int col = row % 2; col < BoardWidth; col += 2)
			{
				RushAsset rushAsset = _board[row, col];
				if (rushAsset.ViewData != null)
				{
					foreach (KeyValuePair<View, RushCellType> data in rushAsset.ViewData)
					{
						if (data.Value == RushCellType.Obstacle || data.Value == RushCellType.Pipe)
						{
							var obstacleView = data.Key as ObstacleView;
							// An obstacle or pipe bottom is drawn only if at least one of the two
							// diagonal cells in the row below is not an obstacle or pipe.
							var shouldSetEdges = IsLeftEdgeVisible(row, col) || IsRightEdgeVisible(row, col);
							var shouldHideBottom = !GameManager.Instance.CanShowObstaclesBottomParts();
							// While bottoms cannot be shown, the view is buffered so
							// FadeInBufferedObstaclesBottoms can reveal it later.
							if (shouldHideBottom)
							{
								_obstacleViewsToFadeInAfterTutorial.Add(obstacleView);
							}
							obstacleView.isBottomVisible = !shouldHideBottom && shouldSetEdges;
						}
					}
					rushAsset.EnableView(true);
				}
			}
		}

		/// <summary>
		/// Check left diognal cell for obsctale and if there is actually an obstacle it blocks left edge of current cell.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <returns></returns>
		private bool IsLeftEdgeVisible(int row, int col)
		{
			// Row 0 and the left column have no lower-left neighbour, so their edge counts as
			// visible.
			if (col == 0 || row == 0) return true;

			return !CanObstacleBlockBottomView(_board[row - 1, col - 1]);
		}

		/// <summary>
		///Check right diognal cell for obsctale and if there is actually an obstacle it blocks right edge of current cell.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <returns></returns>
		private bool IsRightEdgeVisible(int row, int col)
		{
			if (row == 0 || col == (BoardWidth - 1)) return true;

			return !CanObstacleBlockBottomView(_board[row - 1, col + 1]);

		}

		private bool CanObstacleBlockBottomView(RushAsset asset)
		{
			return 
				asset.Cell.Type == RushCellType.Obstacle ||
                asset.Cell.Type == RushCellType.Pipe;
		}

		IEnumerator ProcessCamerasBottomAssets(int row)
		{
			yield return null;
			// The row this many rows behind; nothing is pooled until it reaches 0.
			int outOfCameraRowIndex = row + _highestRowIndex - MinTileCountToCheckForPool;
			if (outOfCameraRowIndex >= 0)
			{
				for (int col = outOfCameraRowIndex % 2; col < BoardWidth; col += 2)
				{
					var asset = GetAssetAt(outOfCameraRowIndex, col);
					if (asset.ViewData != null)
					{
						foreach (var view in
							asset.ViewData.Where(data => IsPoolableCellType(data.Value)).Select(data => data.Key))
						{
							AddToPool(view.transform);
						}
					}
				}
			}

			yield return null;
			// The second frame releases movers from earlier boards once the highest point of their
			// path is below the camera.
			if (_poolableMovers.Count > 0)
			{
				var moversUnderCamera = _poolableMovers.Where(mover => IsUnderCamerasBottomBound(mover.HighestYPositionOnPath)).ToList();
				foreach (ObstacleMover mover in moversUnderCamera)
				{
					_poolableMovers.Remove(mover);
					// Children include the root mover itself, so the root and its attached
					// children are pooled together.
					foreach (var childMover in mover.Children)
					{
						AddToPool(childMover.transform);
					}
				}
			}
		}

		private bool IsPoolableCellType(RushCellType type)
		{
			// Moving obstacles and tiles are skipped here; moving obstacles are pooled through
			// their movers instead.
			var nonpoolableTypes = new[] { RushCellType.MovingObstacle, RushCellType.MovingObstacleTransparent, RushCellType.Tile };
			return !nonpoolableTypes.Contains(type);
		}

		private bool IsUnderCamerasBottomBound(float highestYPositionOnPath)
		{
			// The camera's bottom edge minus the offset; with camera y 10 and orthographic size 5,
			// positions below 4.42 count as under it.
			return highestYPositionOnPath <
				   _mainCamera.transform.position.y - _mainCamera.orthographicSize - CameraBottomBoundOffset;
		}

		private void AddToPool(Transform transform)
		{
			PoolUtils.AddToPool(transform, transform.tag);
		}

		void CreateNextAssetBoard()
		{
			// After the third part, filling wraps back to part 0 and later views are placed one
			// full grid height higher.
			if (_verticalShiftIndex == BoardPartsCount)
			{
				_highestRowIndex += _boardFullHeight;
				_verticalShiftIndex = 0;
			}

			int verticalShift = _verticalShiftIndex * _saltrBoardManager.CurrentDiagonalBoardDoubleHeight;
			CreateAssets(verticalShift);
			_verticalShiftIndex++;
		}

		private void InitAssetBoards()
		{
			_board = new RushAsset[_boardFullHeight, BoardWidth];
			for (int row = 0; row < _boardFullHeight; row++)
			{
				for (int col = 0; col < BoardWidth; col++)
				{
					_board[row, col] = new RushAsset(row, col, RushCellType.Free);
				}
			}
		}

		/// <summary>
		/// Creates assets of board.
		/// </summary>
		/// <param name="verticalShift">Vertical shift.</param>
		private void CreateAssets(int verticalShift)
		{
			// The target rows are cleared before new views are added, so leftovers from the
			// wrapped part are not kept.
			CleanOldAssets(verticalShift);

			// On tutorial turns, only static obstacles are created for this part.
			if (!TutorialManager.Instance.IsTutorialTurnToShow()) {
				CreateGems(verticalShift);

				bool shouldShowPipes = ShouldShowPipes();
				if (shouldShowPipes) {
					CreatePipes(verticalShift);
				}
				// On non-bonus boards that show pipes, sliders are requested with the skip flag
				// set.
				CreateSliders(verticalShift, shouldShowPipes && !IsBonusLevel);
				CreateMovingObstacle(verticalShift);
			}

			// _boardIndex advances right away, while obstacles arrive over later frames.
			StartCoroutine(CreateObstaclesAndPipes(verticalShift));
			_boardIndex++;
		}

		IEnumerator CreateObstaclesAndPipes(int verticalShift)
		{
			yield return StartCoroutine(CreateObstacles(verticalShift));
			BoardCreatedEvent();
		}

		private void CleanOldAssets(int verticalShift)
		{
			for (int row = verticalShift; row < verticalShift + _saltrBoardManager.CurrentDiagonalBoardDoubleHeight; ++row)
			{
				for (int col = 0; col < BoardWidth; ++col)
				{
					var asset = _board[row, col];
					asset.Clear();
				}
			}
		}

		private void CreateMovingObstacle(int verticalShift)
		{
			// Movers from the board before become poolable only when the next board's movers are
			// built.
			CollectPreviousBoardMovingsForPool();

			var currentMovers = new List<ObstacleMover>();
			foreach (var cell in _saltrBoardManager.CurrentBoardMovingObstacles.Keys)
			{
				var asset = _board[cell.Row + verticalShift, cell.Col];
				var obstacleTransform = BoardCreator.CreateObstacle(asset.Cell.Row + _highestRowIndex, asset.Cell.Col);
				var view = obstacleTransform.GetComponent<ObstacleView>();
				view.isBottomVisible = true;
				asset.Add(view, cell.Type);

				// Check for movings.
				var paths = _saltrBoardManager.CurrentBoardMovingObstacles[cell];
				// An obstacle with no path entries stays static, with no ObstacleMover.
				if (paths.Count > 0)
				{
					var mover = obstacleTransform.gameObject.AddComponent<ObstacleMover>();
					currentMovers.Add(mover);
					mover.Init(cell);
					mover.AddMovingInfo(asset, new MovingObstaclePoint(obstacleTransform.transform.localPosition));
					var currentCell = new Vector2(cell.Col, cell.Row);
					// Paths[0] - first delay.
					float startingPointDelay = -1;
					float startingPointSpeed = 0;
					for (int i = 1; i < paths.Count; i++)
					{
						// A "start" entry adds no points; it only supplies the mover's starting
						// delay and speed.
						if (paths[i].Type == "start")
						{
							startingPointDelay = paths[i].Delay;
							startingPointSpeed = paths[i].SpeedMultiplier;
							continue;
						}

						// The path runs diagonally, one column and one row per step, and stops
						// when the column reaches the target. From col 3 row 2 to col 6 row 5 it
						// adds (4,3), (5,4) and (6,5). With the same column as the target, no
						// point is added.
						int colDirection = currentCell.x < paths[i].Position.x ? 1 : -1;
						int rowDirection = currentCell.y < paths[i].Position.y ? 1 : -1;
						MovingObstaclePoint lastMovingObstaclePoint = null;
						int checkCol = (int)currentCell.x + colDirection;
						int checkRow = (int)currentCell.y + rowDirection;
						while ((colDirection == 1 ? checkCol <= paths[i].Position.x : checkCol >= paths[i].Position.x))
						{
							// Steps past the left or right column end this segment early.
							if (checkCol < 0 || checkCol >= _board.GetLength(1))
							{
								break;
							}
							var pathAsset = _board[checkRow + verticalShift, checkCol];
							var position = BoardCreator.GetTilePositionByRowCol(pathAsset.Cell.Row + _highestRowIndex, pathAsset.Cell.Col);
							lastMovingObstaclePoint = new MovingObstaclePoint(position);
							mover.AddMovingInfo(pathAsset, lastMovingObstaclePoint);
							checkCol += colDirection;
							checkRow += rowDirection;
						}
						currentCell = paths[i].Position;
						// Only the final point of a segment takes that entry's delay, speed and
						// flags.
						if (lastMovingObstaclePoint != null)
						{
							lastMovingObstaclePoint.Delay = paths[i].Delay;
							lastMovingObstaclePoint.SettedDelayFromSaltr = paths[i].SettedDelayFromSaltr;
							lastMovingObstaclePoint.IsResetPoint = paths[i].IsResetPoint;
							lastMovingObstaclePoint.SpeedMultiplier = paths[i].SpeedMultiplier;
							lastMovingObstaclePoint.IsFromSaltr = paths[i].IsFromSaltr;
						}
					}
					// Delays are given in milliseconds; 1500 becomes 1.5 seconds.
					mover.InitialDelay = paths[0].Delay / 1000f;
					mover.StartingPointDelay = startingPointDelay;
					mover.StartingPointSpeedMultiplier = startingPointSpeed;
				}
			}
			//
			// INIT PARENT-CHILDREN
			//

			foreach(var mover in currentMovers)
			{
				// Movers without a parent cell are roots; each one adopts the movers whose parent
				// cell matches its own cell.
				if(mover.parentCell == null)
				{
					//find children
					foreach (var childMover in currentMovers.Where(o => o.parentCell != null && o.parentCell == mover.selfCell))
					{
						mover.AddChildPath(childMover.movingPathAssets);
						childMover.parent = mover;
						mover.AddChild(childMover);
						childMover.transform.SetParent(mover.transform, true);
					}
					// The root adds its own path and itself last, after its children.
					mover.AddChildPath(mover.movingPathAssets);
					mover.AddChild(mover);

					mover.StartMovingWithDelay();

					// Only roots are recorded, so children are pooled through their root's
					// Children.
					_previousBoardMovers.Add(mover);
				}
			}
		}

		private void CollectPreviousBoardMovingsForPool()
		{
			if (_previousBoardMovers.Count > 0)
			{
				_poolableMovers.AddRange(_previousBoardMovers);
				_previousBoardMovers.Clear();
			}
		}

		IEnumerator CreateObstacles(int verticalShift)
		{
			yield return null;
			int count = 0;
			// The list fills only while it is empty; once a board has contributed obstacles, later
			// boards set it to null and stop collecting.
			if ((_tutorialBoardObstacles != null) && _tutorialBoardObstacles.Any()) {
				_tutorialBoardObstacles = null;
			}
			foreach (var cell in _saltrBoardManager.CurrentBoardObstacles)
			{
				var asset = _board[cell.Row + verticalShift, cell.Col];
				var obstacle = BoardCreator.CreateObstacle(asset.Cell.Row + _highestRowIndex, asset.Cell.Col);
				var view = obstacle.GetComponent<View>();
				asset.Add(view, RushCellType.Obstacle);
				// Obstacles are created hidden; EnableAssetsByRow shows them when their row comes
				// near.
				view.Enable(false);
				var obstacleView = obstacle.GetComponent<ObstacleView>();
				if (_tutorialBoardObstacles != null) {
					_tutorialBoardObstacles.Add(obstacleView);
				}
				count++;
				// With 25 obstacles, creation spans three frames: 10, 10 and 5.
				if (count >= AssetCountPerFrame)
				{
					count = 0;
					yield return null;
				}
			}
		}

		private void CreateGems(int verticalIndexShift)
		{
			// Bonus levels place a gem on every gem cell; otherwise the schedule caps the count
			// for this board.
			var gemCount = IsBonusLevel ? int.MaxValue : _gemSchedule.Get(_boardIndex);
			var boardGems = _saltrBoardManager.CurrentBoardGems;
			for (int count = Mathf.Min(boardGems.Count, gemCount); count > 0; --count)
			{
				int randomIndex = Random.Range(0, boardGems.Count);
				var cell = boardGems[randomIndex];
				var asset = _board[cell.Row + verticalIndexShift, cell.Col];
				var gem = BoardCreator.CreateGem(asset.Cell.Row + _highestRowIndex, asset.Cell.Col, IsBonusLevel);
				var view = gem.GetComponent<View>();
				asset.Add(view, RushCellType.Gem);
				view.Enable(false);
				// Removing the picked cell means each cell is chosen at most once; for 5 cells and
				// a count of 2, two distinct random cells get gems.
				boardGems.RemoveAt(randomIndex);
			}
		}

		public void MoveTutorialObstaclesUp()
		{
			if (_tutorialBoardObstacles == null) {
				return;
			}
			foreach (var obstacleView in _tutorialBoardObstacles)
			{
				obstacleView.ChangeOrderInLayer(false);
			}
		}

		public void MoveTutorialObstaclesDown()
		{
			if (_tutorialBoardObstacles == null) {
				return;
			}
			foreach (var obstacleView in _tutorialBoardObstacles) {
				obstacleView.ChangeOrderInLayer(true);
			}
			// After moving down once, the list is dropped, so later up or down calls do nothing.
			_tutorialBoardObstacles = null;
		}

		/// <summary>
		/// Creates sliders.
		/// </summary>
		/// <param name="verticalShift">Vertical shift.</param>
		/// <param name="shouldSkip">If set to <c>true</c> should skip.</param>
		public void CreateSliders(int verticalShift, bool shouldSkip)
		{
			// A board with no slider cells is always treated as skipped.
			shouldSkip = shouldSkip || _saltrBoardManager.CurrentBoardSliders.Count == 0;
			bool shouldShowSliders = IsBonusLevel ? _saltrBoardManager.CurrentBoardSliders.Count != 0 : _sliderSchedule.Get(_boardIndex, !shouldSkip);
			if (shouldShowSliders)
			{
				var group = new List<RushAsset>();
				RushAsset firstAsset = null;
				// Sorted by row, so sliders[0] is the lowest cell; only that cell gets a slider
				// view, and every cell joins the group.
				var sliders = _saltrBoardManager.CurrentBoardSliders.OrderBy(or => or.Row).ToList();
				foreach (var cell in sliders)
				{
					var asset = _board[cell.Row + verticalShift, cell.Col];
					if (cell == sliders[0])
					{
						var slider = BoardCreator.CreateSliderItem(true, asset.Cell.Row + _highestRowIndex, asset.Cell.Col);
						asset.Add(slider.GetComponent<View>(), RushCellType.Slider);
						if (firstAsset == null)
						{
							firstAsset = asset;
						}
					}
					group.Add(asset);
				}
				// An entry with the same first asset, left from the part's earlier use, is
				// replaced.
				if (Sliders.ContainsKey(firstAsset))
				{
					Sliders.Remove(firstAsset);
				}
				Sliders.Add(firstAsset, group);
			}
		}

		private bool ShouldShowPipes()
		{
			// Bonus levels always show pipes; otherwise the schedule decides, given whether this
			// board has any pipe cells.
			return IsBonusLevel ? true : _pipeSchedule.Get(_boardIndex, _saltrBoardManager.CurrentBoardPipes.Count != 0);
		}

		private void CreatePipes(int verticalShift)
		{
			int count = 0;

			foreach(var cell in _saltrBoardManager.CurrentBoardPipes)
			{
				var asset = _board[cell.Row + verticalShift, cell.Col];
				var pipeTransform = BoardCreator.CreatePipe(asset.Cell.Row + _highestRowIndex, asset.Cell.Col, IsBonusLevel);
				var view = pipeTransform.GetComponent<View>();
				asset.Add(view, RushCellType.Pipe);
				view.Enable(false);
				count++;

				if (!IsBonusLevel)
				{
					string pipeGemPrefabPath = "PipeGem_" + (MainLevelProvider.IsSDDevice() ? "sd" : "hd");
					Transform pooledPipeGem = pipeTransform.FindChild(GONames.PipeGem);
					// A pipe that already has a PipeGem child reuses it; otherwise a prefab for
					// the device's sd or hd variant is instantiated.
					var pipeGem = pooledPipeGem != null ? pooledPipeGem.gameObject : Instantiate(Resources.Load(pipeGemPrefabPath)) as GameObject;
					pipeGem.SetActive(true);
					pipeGem.transform.SetParent(pipeTransform);
					pipeGem.transform.localPosition = new Vector3(0, 0.2f, 0);
					pipeGem.name = GONames.PipeGem;
				}

				if (count >= AssetCountPerFrame)
				{
					count = 0;
				}
			}
		}
	}
}
