/*
 * Picks boards from the loaded levels of a level provider and turns the chosen board's rectangular
 * cell grid into a diagonal board. It fills public lists of obstacles, moving obstacles with their
 * paths, pipes, sliders and gems. MoveToNextSltBoard is the entry point: it either continues the
 * current board sequence or picks a random board, possibly in another level, then orders the
 * board's layers and rebuilds every item list. Sequence state carries over between calls, so
 * sequences play in order and repeats are avoided. DiagonalBoardWidth must be set before the first
 * call, because the grid mapping depends on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnora.Core.Utils;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Utils;
using JalteVex.Domain;
using JalteVex.Domain.InternalModel.Matrix;
using JalteVex.Domain.Model;
using JalteVex.Domain.Model.Matrix;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class SaltrBoardManager
    {
        private RushSaltr _rushSaltr;
        /// <summary>
        /// Indexed [row, column], so GetLength(0) is the height and GetLength(1) the width.
        /// </summary>
        private SLTCell[,] _currentSltBoardCells;
        private Dictionary<string, Dictionary<string, object>> _currentSltBoardProperties;
        /// <summary>
        /// Layer tokens of the current board, in the order each cell's layers are scanned.
        /// </summary>
        private List<string> _boardLayerTokens;
        private int _currentSltBoardHeight;
        private int _currentSltBoardSmallEdgeSize;
        private int _currentDiagonalBoardHeight;
        private int _currentLevelIndex;
        private string _currentBoardToken;
        /// <summary>
        /// Board tokens of the entered sequence still to play. When it is null or empty, the next
        /// board is picked at random.
        /// </summary>
        private List<string> _currentSequence;
        /// <summary>
        /// Key of the sequence last entered in the current level. It is kept after the sequence
        /// ends, so that sequence's first board is skipped on the next random pick, and it is
        /// cleared on a level switch.
        /// </summary>
        private string _currentSequenceId;
        private LevelProvider _levelsPool;

        private const string BoardObstaclesLayerToken = "obstacles";
        private const string BoardMovingTilesLayerToken = "movingTiles";
        private const string BoardGemsLayerToken = "gems";
        private const string BoardSliderLayerToken = "slider";
        private const string BoardPipeLayerToken = "pipes";

        private const float DelayBeforeLevelLoading = 5f;

        private const string AssetTokenObstacle = "obstacle";
        private const string AssetTokenPipe = "pipe";
        private const string AssetTokenMovingObstacleCollider = "moverCollider";
        private const string AssetTokenMovingObstacle = "mover";
        private const string AssetTokenGem = "gem_tile";
        private const string AssetTokenSlider = "slider";

        /// <summary>
        /// Number of full diagonal columns. Together with the grid's smaller edge it fixes the
        /// diagonal height: smaller edge minus this width plus one.
        /// </summary>
        public int DiagonalBoardWidth { get; set; }
        /// <summary>
        /// Diagonal rows advance by 2 per cell, with full strips on even rows and offset strips on
        /// odd ones, so the row span is twice the height.
        /// </summary>
        public int CurrentDiagonalBoardDoubleHeight { get { return 2 * _currentDiagonalBoardHeight; } }
        /// <summary>
        /// Keyed by obstacle cell. Each path starts with a "default" point and a "start" point at
        /// the origin, followed by the points from the board data.
        /// </summary>
        public Dictionary<RushCell, List<MovingObstaclePoint>> CurrentBoardMovingObstacles { get; private set; }
        public Dictionary<RushCell, float> CurrentBoardMovingObstacleDelays { get; private set; }
        public List<RushCell> CurrentBoardObstacles { get; private set; }
        public List<RushCell> CurrentBoardPipes { get; private set; }
        public List<RushCell> CurrentBoardSliders { get; private set; }
        public List<RushCell> CurrentBoardGems { get; private set; }

        public static void ShuffleArray<T>(T[] array)
        {
            // Each index is swapped with a random one at or after it, a uniform shuffle; an empty
            // array leaves the loop body unrun.
            var len = array.Length;

            for (var i = 0; i < len; i++)
            {
                var r = UnityEngine.Random.Range(i, len);

                var temp = array[r];
                array[r] = array[i];
                array[i] = temp;
            }
        }

        public SaltrBoardManager(bool isBonusLevel)
        {
            _rushSaltr = RushSaltr.Instance;
            _levelsPool = _rushSaltr.GetLevelProvider(isBonusLevel);
            // -1 makes the first random pick choose a level.
            _currentLevelIndex = -1;
        }

        #region SaltrBoardsManagement

        public void MoveToNextSltBoard()
        {
            SLTMatrixBoard nextBoard = null;

            // A random pick can enter a sequence, and the remaining boards of that sequence then
            // come from GetNextBoardInSequence on the following calls.
            if (_currentSequence.IsNullOrEmpty())
            {
                nextBoard = GetNextRandomBoard();
            }
            else
            {
                nextBoard = GetNextBoardInSequence();
            }

            _currentSltBoardCells = nextBoard.Cells;
            _currentSltBoardProperties = nextBoard.PropertyObjects;

            // Layer order must be ready before SetCurrentSltBoardItems, which scans each cell
            // through _boardLayerTokens.
            PrepareBoardLayerTokens(nextBoard.LayerTokens);
            SetCurrentSltBoardItems();
        }

        private void PrepareBoardLayerTokens(List<string> allLayerTokens)
        {
            // Layers whose token begins with "slider" are alternatives. All of them are dropped
            // and one chosen at random is put back, so a board uses a single slider layer.
            var sliderLayerTokens = allLayerTokens.Where(l => l.IndexOf(BoardSliderLayerToken) == 0).ToList();

            _boardLayerTokens = allLayerTokens.Where(l => !(l.IndexOf(BoardSliderLayerToken) == 0)).ToList();

            if (sliderLayerTokens.Count > 0)
            {
                _boardLayerTokens.Add(sliderLayerTokens.ElementAt(UnityEngine.Random.Range(0, sliderLayerTokens.Count)));
            }

            // IndexOf gives -1 when the word is absent, so sorting descending puts layers
            // containing "pipes" first, then slider, obstacles, movingTiles and gems layers. For
            // example, gems, obstacles, pipes become pipes, obstacles, gems. The gem case in
            // SetItemsFromDiagonalColumn relies on this order.
            _boardLayerTokens = _boardLayerTokens.OrderByDescending(l => l.IndexOf(BoardPipeLayerToken))
                .ThenByDescending(l => l.IndexOf(BoardSliderLayerToken))
                .ThenByDescending(l => l.IndexOf(BoardObstaclesLayerToken))
                .ThenByDescending(l => l.IndexOf(BoardMovingTilesLayerToken))
                .ThenByDescending(l => l.IndexOf(BoardGemsLayerToken))
                .ToList();
        }

        private void OnRushSaltrLoadLevelConnectFail(SLTErrorStatus obj)
        {
        }

        private SLTMatrixBoard GetNextBoardInSequence()
        {
            // Uses the level chosen by the random pick that entered the sequence.
            var level = _levelsPool.LoadedLevelsPool.ElementAt(_currentLevelIndex);
            var levelContent = level.Content;

            _currentBoardToken = _currentSequence.First();
            // Removing the board empties the list as the sequence plays, after which
            // MoveToNextSltBoard returns to random picks.
            _currentSequence.Remove(_currentBoardToken);

            level.RegenerateBoard(_currentBoardToken);

            return levelContent.MatrixBoards[_currentBoardToken];
        }

        private void SwitchToNextRandomLevelIfPossible()
        {
            // randomize Level (only if there is more than 1 level)
            var loadedLevelsCount = _levelsPool.LoadedLevelsPool.Count;

            // With exactly one level already in use, the level, board token and sequence id stay
            // as they are, so GetTokensToSkip can still avoid repeating the last board.
            if (_currentLevelIndex == -1 || loadedLevelsCount != 1)
            {
                // -1 is never drawn, so the first pick can land on any index.
                _currentLevelIndex = RandomRangeExcept(0, loadedLevelsCount, _currentLevelIndex);

                // reset board & sequence
                _currentBoardToken = null;
                _currentSequenceId = null;
            }
        }

        private SLTMatrixBoard GetNextRandomBoard()
        {
            SwitchToNextRandomLevelIfPossible();

            var level = _levelsPool.LoadedLevelsPool.ElementAt(_currentLevelIndex);
            var levelContent = level.Content;

            var boardSequences = _rushSaltr.GetBoardSequences(levelContent);
            // Boards that appear in a sequence other than as its first are never picked at random,
            // so a sequence can only be entered at its start.
            var tokensToSkip = GetTokensToSkip(boardSequences, levelContent.MatrixBoards.Count);
            _currentBoardToken = GetRandomBoardToken(levelContent.MatrixBoards, tokensToSkip);

            if (boardSequences != null)
            {
                // SingleOrDefault throws if the token appears in more than one sequence, so each
                // board may belong to at most one.
                _currentSequenceId = GetSequenceIdOrNull(boardSequences, _currentBoardToken);

                // When the picked board starts a sequence, that sequence becomes current and the
                // picked board is removed from it, so the next calls play the rest in order.
                if (_currentSequenceId != null)
                {
                    _currentSequence = boardSequences[_currentSequenceId];
                    _currentSequence.Remove(_currentBoardToken);
                }
            }

            level.RegenerateBoard(_currentBoardToken);

            return levelContent.MatrixBoards[_currentBoardToken];
        }

        private HashSet<string> GetTokensToSkip(Dictionary<string, List<string>> boardSequences, int boardsCountInLevel)
        {
            var result = new HashSet<string>();

            if (boardSequences != null)
            {
                // add all boards, except the first one in the sequence, to excluded tokens
                result = new HashSet<string>(boardSequences.Values.SelectMany(x => x.Skip(1)).ToList());

                // Each further exclusion is added only while at least one board stays pickable
                // after it. With 4 boards and one 3-board sequence, the skip set holds 2, the
                // finished sequence's head makes 3, and the current board can then no longer be
                // added.
                if (!string.IsNullOrEmpty(_currentSequenceId) && IsCollectionSizeLessThanCountMinusOne(result, boardsCountInLevel))
                {
                    result.Add(boardSequences[_currentSequenceId].First());
                }
            }

            if (_currentBoardToken != null && IsCollectionSizeLessThanCountMinusOne(result, boardsCountInLevel))
            {
                result.Add(_currentBoardToken);
            }

            return result;
        }

        /// <summary>
        /// True when one more token can be skipped while one board is left; with 5 boards the set
        /// may grow to 4.
        /// </summary>
        private bool IsCollectionSizeLessThanCountMinusOne(HashSet<string> collection, int count)
        {
            return collection.Count < count - 1;
        }

        private string GetSequenceIdOrNull(Dictionary<string, List<string>> boardSequences, string boardToken)
        {
            return boardSequences
                .Where(sd => sd.Value.Contains(boardToken))
                .Select(sd => sd.Key)
                .SingleOrDefault();
        }

        private string GetRandomBoardToken(Dictionary<string, SLTMatrixBoard> boards, HashSet<string> tokensToSkip)
        {
            var availableBoards = boards.Keys.Except(tokensToSkip).ToList();

            // Random.Range with ints excludes the count, so any remaining key can be drawn.
            return availableBoards.ElementAt(UnityEngine.Random.Range(0, availableBoards.Count));
        }

        private static int RandomRangeExcept(int min, int max, int except)
        {
            var result = UnityEngine.Random.Range(min, max);

            // On a hit the neighbour above is taken, or the one below when already at the top;
            // RandomRangeExcept(0, 3, 2) drawing 2 returns 1.
            if (result == except)
            {
                result = (result + 1 == max ? result - 1 : result + 1);
            }

            return result;
        }

        private void SetCurrentSltBoardItems()
        {
            // Walks the grid in diagonal strips. A 5x5 grid with DiagonalBoardWidth 3 has diagonal
            // height 3, and its passes start at (2,0), (3,1) and (4,2).
            var sltBoardWidth = _currentSltBoardCells.GetLength(1);

            _currentSltBoardHeight = _currentSltBoardCells.GetLength(0);
            _currentSltBoardSmallEdgeSize = Mathf.Min(sltBoardWidth, _currentSltBoardHeight);

            CurrentBoardSliders = new List<RushCell>();
            CurrentBoardGems = new List<RushCell>();
            CurrentBoardObstacles = new List<RushCell>();
            CurrentBoardPipes = new List<RushCell>();
            CurrentBoardMovingObstacles = new Dictionary<RushCell, List<MovingObstaclePoint>>();

            _currentDiagonalBoardHeight = _currentSltBoardSmallEdgeSize - DiagonalBoardWidth + 1;

            int diagonalBoardColIndex = 0;
            int sltBoardStartingRowIndex = _currentSltBoardHeight - DiagonalBoardWidth;
            int sltBoardStartingColIndex = 0;

            for (int widthPass = 0; widthPass < DiagonalBoardWidth; widthPass++)
            {
                SetItemsFromDiagonalColumn(sltBoardStartingRowIndex, sltBoardStartingColIndex, diagonalBoardColIndex++, false);

                // Each pass except one starting on the bottom row adds an offset strip one cell to
                // the right. Full strips take even diagonal column indexes and offset strips odd
                // ones, giving 5 columns in the 5x5 example.
                if (sltBoardStartingRowIndex < _currentSltBoardHeight - 1)
                    SetItemsFromDiagonalColumn(sltBoardStartingRowIndex, sltBoardStartingColIndex + 1, diagonalBoardColIndex++, true);

                sltBoardStartingColIndex += 1;
                sltBoardStartingRowIndex += 1;
            }
        }

        private void SetItemsFromDiagonalColumn(int sltBoardStartingRowIndex, int sltBoardStartingColIndex, int diagonalBoardColIndex, bool isLessRow)
        {
            // Offset strips start on odd diagonal rows; with the step of 2 below, the two kinds of
            // strip interleave.
            int diagonalBoardRowIndex = isLessRow ? 1 : 0;

            var sltBoardRowIndex = sltBoardStartingRowIndex;
            var sltBoardColIndex = sltBoardStartingColIndex;

            // row/col from sltBoard are decimals. NOT integers!
            while (sltBoardRowIndex > sltBoardStartingRowIndex - _currentDiagonalBoardHeight)
            {
                // The strip runs up and to the right for _currentDiagonalBoardHeight cells; from
                // (2,0) it visits (2,0), (1,1) and (0,2) at diagonal rows 0, 2 and 4.
                var sltCell = _currentSltBoardCells[sltBoardRowIndex, sltBoardColIndex];

                // Stays empty until some layer of this cell holds an asset. The gem case reads it
                // to drop a gem lying under an item found on an earlier layer.
                string previousLayerToken = string.Empty;
                // Every layer is checked, so one cell can yield several items, such as an obstacle
                // and a pipe.
                foreach (var currentLayerToken in _boardLayerTokens)
                {
                    var asset = sltCell.GetAssetByLayerToken(currentLayerToken);

                    if (asset != null)
                    {
                        switch (asset.Token)
                        {
                            case AssetTokenObstacle:
                                var obstacle = new RushCell(diagonalBoardRowIndex, diagonalBoardColIndex, RushCellType.Obstacle);
                                CurrentBoardObstacles.Add(obstacle);
                                break;
                            case AssetTokenMovingObstacle:
                            case AssetTokenMovingObstacleCollider:
                                // A mover becomes a moving obstacle only when at least one
                                // alternate position has tags and none of them is exactly "tile";
                                // otherwise the asset adds nothing.
                                if (asset.AltPositions != null && asset.AltPositions.Any() &&
                                    asset.AltPositions.Where(item => item.Tags != null && !item.Tags.Contains("tile")).Count() > 0)
                                {
                                    var mObstacleCoords = new List<Vector2>();
                                    // The collider token gives the transparent type.
                                    var mObstacleType = asset.Token == AssetTokenMovingObstacleCollider ? RushCellType.MovingObstacleTransparent : RushCellType.MovingObstacle;
                                    var mObstacle = new RushCell(diagonalBoardRowIndex, diagonalBoardColIndex, mObstacleType, asset.Name);

                                    var listOfMovingObstacles = new List<MovingObstaclePoint>();
                                    var defaultPoint = new MovingObstaclePoint(new Vector2(mObstacle.Row, mObstacle.Col));
                                    defaultPoint.Type = "default";
                                    defaultPoint.SpeedMultiplier = 0f;
                                    listOfMovingObstacles.Add(defaultPoint);

                                    // The start point sits at the origin. Its speed and delay come
                                    // only from the tags of an alternate position tagged
                                    // "default".
                                    var startPoint = new MovingObstaclePoint(Vector3.zero);
                                    startPoint.Type = "start";
                                    startPoint.SpeedMultiplier = 0f;
                                    listOfMovingObstacles.Add(startPoint);

                                    for (int i = 0; i < asset.AltPositions.Count; i++)
                                    {
                                        // Grid offsets turn into diagonal offsets: one column
                                        // right adds 1 to both row and column, and one row up adds
                                        // 1 to the row and subtracts 1 from the column. From
                                        // (2,0), position (1,1) gives row +2 and column +0,
                                        // matching the strip step. The int cast truncates
                                        // fractional coordinates.
                                        var cellY = diagonalBoardRowIndex + (int)(asset.AltPositions[i].Col - sltCell.Col + (sltCell.Row - asset.AltPositions[i].Row));
                                        var cellX = diagonalBoardColIndex + (int)(asset.AltPositions[i].Col - sltCell.Col - (sltCell.Row - asset.AltPositions[i].Row));
                                        var speedMultiplier = 0f;
                                        // -1 marks that no pause tag was found.
                                        var pauseTime = -1f;
                                        var isResetPoint = false;
                                        var isBounceTile = false;


                                        try
                                        {
                                            foreach (string altPositionTag in asset.AltPositions[i].Tags)
                                            {
                                                // A tag containing "tile", in any case, marks the
                                                // position as a tile that moves along with the
                                                // obstacle, not as a path point.
                                                if (altPositionTag.ToLower().Contains("tile"))
                                                {
                                                    isBounceTile = true;
                                                    mObstacleCoords.Add(new Vector2(cellX, cellY));
                                                }
                                                else
                                                {
                                                    if (altPositionTag.ToLower().Contains("reset"))
                                                    {
                                                        isResetPoint = true;
                                                    }

                                                    if (altPositionTag.ToLower().Contains("speed_"))
                                                    {
                                                        var parts = altPositionTag.Split('_');
                                                        // A tag like "speed_150" gives 150; a fraction
                                                        // is written with a dot on every device.
                                                        speedMultiplier = float.Parse(parts[1], CultureInfo.InvariantCulture);
                                                    }

                                                    // When this position is also tagged exactly
                                                    // "default", its speed_, pause_ and init_ tags set
                                                    // the start point's speed and delay and the default
                                                    // point's delay, in place of a pause for this point.
                                                    // They are reread for each non-tile tag, with the
                                                    // same result.
                                                    if (asset.AltPositions[i].Tags.Any(w => w == "default"))
                                                    {
                                                        foreach (string tag in asset.AltPositions[i].Tags)
                                                        {
                                                            if (tag.ToLower().Contains("speed_"))
                                                            {
                                                                var parts = tag.Split('_');
                                                                startPoint.SpeedMultiplier = float.Parse(parts[1], CultureInfo.InvariantCulture);
                                                            }

                                                            if (tag.ToLower().Contains("pause"))
                                                            {
                                                                var parts = tag.Split('_');
                                                                startPoint.Delay = int.Parse(parts[1]);
                                                                startPoint.SettedDelayFromSaltr = true;
                                                            }

                                                            if (tag.ToLower().Contains("init"))
                                                            {
                                                                var parts = tag.Split('_');
                                                                defaultPoint.Delay = int.Parse(parts[1]);
                                                                defaultPoint.SettedDelayFromSaltr = true;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (altPositionTag.ToLower().Contains("pause"))
                                                        {
                                                            var parts = altPositionTag.Split('_');
                                                            // "pause_2" gives 2.
                                                            pauseTime = int.Parse(parts[1]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Reached when a tag has no part after "_" or a
                                            // non-numeric one. Later tags of the position are
                                            // skipped, values parsed so far stay, the point is
                                            // still built below, and the stack trace goes to
                                            // Bugsnag.
                                            Bugsnag.Notify(new Exception("Error in AltPosition Tags " + e.StackTrace));
                                        }

                                        // Tile positions add no path point; they are only
                                        // collected in mObstacleCoords.
                                        if (!isBounceTile)
                                        {
                                            var newMovingObstaclePoint = new MovingObstaclePoint(new Vector2(cellX, cellY));
                                            newMovingObstaclePoint.IsResetPoint = isResetPoint;
                                            newMovingObstaclePoint.Type = "Normal";
                                            newMovingObstaclePoint.SpeedMultiplier = speedMultiplier;
                                            newMovingObstaclePoint.IsFromSaltr = true;
                                            if (pauseTime != -1)
                                            {
                                                newMovingObstaclePoint.Delay = pauseTime;
                                                newMovingObstaclePoint.SettedDelayFromSaltr = true;
                                            }

                                            listOfMovingObstacles.Add(newMovingObstaclePoint);
                                        }
                                    }

                                    // Each tile becomes its own cell tagged with the main
                                    // obstacle, with the whole path moved so it sits relative to
                                    // the tile instead of the main cell. The copies keep type and
                                    // delay, but not speed, reset or source flags.
                                    foreach (var point in mObstacleCoords)
                                    {
                                        // Row comes from y and column from x, matching how cellY
                                        // and cellX were stored.
                                        var mObstacleMainTile = new RushCell((int)point.y, (int)point.x, mObstacle.Type);
                                        mObstacleMainTile.Tag = mObstacle;

                                        var localListOfMovingObstacles = new List<MovingObstaclePoint>();
                                        foreach (MovingObstaclePoint movingObstaclePoint in listOfMovingObstacles)
                                        {
                                            var vertDist = movingObstaclePoint.Position.y - mObstacle.Row;
                                            var horDist = movingObstaclePoint.Position.x - mObstacle.Col;

                                            var newMovingObstaclePoint = new MovingObstaclePoint(new Vector2(point.x + horDist, point.y + vertDist));
                                            newMovingObstaclePoint.Type = movingObstaclePoint.Type;
                                            newMovingObstaclePoint.Delay = movingObstaclePoint.Delay;
                                            newMovingObstaclePoint.SettedDelayFromSaltr = movingObstaclePoint.SettedDelayFromSaltr;
                                            localListOfMovingObstacles.Add(newMovingObstaclePoint);
                                        }

                                        CurrentBoardMovingObstacles.Add(mObstacleMainTile, localListOfMovingObstacles);
                                    }

                                    // The main obstacle goes in after its tiles, keyed by its own
                                    // cell, with the unshifted list.
                                    CurrentBoardMovingObstacles.Add(mObstacle, listOfMovingObstacles);
                                }
                                break;
                            case AssetTokenPipe:
                                var pipe = new RushCell(diagonalBoardRowIndex, diagonalBoardColIndex, RushCellType.Pipe);
                                CurrentBoardPipes.Add(pipe);
                                break;
                            case AssetTokenSlider:
                                var slider = new RushCell(diagonalBoardRowIndex, diagonalBoardColIndex, RushCellType.Slider);
                                CurrentBoardSliders.Add(slider);
                                break;
                            case AssetTokenGem:
                                // A gem is kept only when no earlier layer of this cell held an
                                // asset. Because gem layers sort after the other item layers, a
                                // gem under a pipe, slider, obstacle or mover is dropped.
                                if (previousLayerToken == string.Empty)
                                {
                                    var gem = new RushCell(diagonalBoardRowIndex, diagonalBoardColIndex, RushCellType.Gem);
                                    CurrentBoardGems.Add(gem);
                                }
                                break;
                        }
                        // Set after any asset, so later layers of this cell see that something was
                        // found.
                        previousLayerToken = currentLayerToken;
                        continue;
                    }
                }

                // One grid step up and right moves two diagonal rows along the same column.
                diagonalBoardRowIndex += 2;
                sltBoardRowIndex -= 1;
                sltBoardColIndex += 1;
            }
        }
        #endregion
    }
}
