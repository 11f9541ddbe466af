/*
 * Moves an obstacle back and forth along its path points with a DOTween sequence, and keeps the
 * grid slots occupied by its child movers' views in step with that motion. Setup runs Init, then
 * AddMovingInfo once per point, then AddChild and AddChildPath, then StartMovingWithDelay; the
 * sequence only starts on a mover whose parent is null. Each step is a delayed callback that
 * claims the children's next assets, followed by a linear move whose completion releases the
 * assets they left. At the end of a pass the mover reverses, or jumps back to the first point when
 * the final point is a reset point and the start is free. A blocked step trims the path and turns
 * the mover around, and CheckCollidingWithHero lets gameplay pull a root mover onto a covered
 * asset or make it snap back.
 */
using DG.Tweening;
using Welnora.Core.Utils;
using Welnora.Rush.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    public class ObstacleMover : MonoBehaviour
    {
        /// <summary>
        /// Move time in seconds for one step at a speed multiplier of 100. ApplyProperSpeed
        /// computes Duration * 100 / multiplier, so a multiplier of 50 gives 0.3 s and 200 gives
        /// 0.075 s.
        /// </summary>
        private const float Duration = 0.15f;
        /// <summary>
        /// Point delays are in milliseconds, and StartMoving divides them by this value to get
        /// seconds. It is also the default one-second pause at the path ends.
        /// </summary>
        private const float DefaultDelay = 1000f;

        /// <summary>
        /// A value of -1 means unset, and CalculateDelay then uses DefaultDelay for the first
        /// point.
        /// </summary>
        public float StartingPointDelay { private get; set; }
        public float InitialDelay { private get; set; }
        /// <summary>
        /// Applies only to the forward step that leaves the first point. At zero or below, that
        /// step uses Duration.
        /// </summary>
        public float StartingPointSpeedMultiplier { get; set; }

        private Sequence _sequence;

        public List<ObstacleMover> Children { get; private set; }

        public RushCell selfCell;
        public RushCell parentCell;
        public ObstacleMover parent;

        public List<RushAsset> movingPathAssets;
        public List<MovingObstaclePoint> movingPathPositions;

        /// <summary>
        /// Index of the path point the mover is leaving or has just claimed. It indexes this
        /// mover's positions and every child's asset list alike.
        /// </summary>
        [SerializeField]
        private int _stepPointer;
        private int _stepDirection;
        /// <summary>
        /// Set to 80% of the gap between the first two points. A position closer than this to a
        /// point counts as covering that point.
        /// </summary>
        private float _unitDistanceBetweenPoints;
        private bool _isBackward;
        private float _tweenDuration;

        /// <summary>
        /// Child asset lists whose indexes match movingPathPositions. IsAssetFree reads them, and
        /// CutFromPaths trims them together with the positions.
        /// </summary>
        private List<List<RushAsset>> _childrenPaths;

        private Transform _viewTransform;
        private Transform _viewBottomTransform;
        private View _view;
        private RushCellType _type;

        private RushAsset _currentAsset;
        private RushAsset _nextAsset;

        private float _startDelayIfForward;
        private float _startDelayIfBackward;
        /// <summary>
        /// Set once the hotfix has padded the child paths. It makes UnsetResetPoint_HOTFIX halve
        /// the delay.
        /// </summary>
        private bool _isFixed;

        public float HighestYPositionOnPath { get; private set; }

        // Setup.

        public void Init(RushCell cell)
        {
            // Must run before AddMovingInfo, AddChild and AddChildPath, because those append to
            // the lists created here.
            Children = new List<ObstacleMover>();
            _childrenPaths = new List<List<RushAsset>>();

            movingPathAssets = new List<RushAsset>();
            movingPathPositions = new List<MovingObstaclePoint>();

            _viewTransform = Util.GetChild(gameObject, GONames.View).transform;
            _viewBottomTransform = Util.GetChild(gameObject, GONames.ObstacleViewBottom).transform;
            _viewBottomTransform.GetComponent<SpriteRenderer>().enabled = true;
            _view = GetComponent<View>();

            _type = cell.Type;

            selfCell = cell;
            // The parent cell comes from Tag, and is null when Tag is not a RushCell.
            parentCell = cell.Tag as RushCell;

            HighestYPositionOnPath = 0f;
        }

        public void AddMovingInfo(RushAsset asset, MovingObstaclePoint point)
        {
            movingPathAssets.Add(asset);
            movingPathPositions.Add(point);

            // The first asset becomes the starting current asset. The second point sets the
            // coverage distance, so points 1 unit apart give 0.8.
            if (movingPathAssets.Count == 1)
            {
                _currentAsset = movingPathAssets[0];
            }
            else if (movingPathAssets.Count == 2)
            {
                _unitDistanceBetweenPoints = (movingPathPositions[0].Position - movingPathPositions[1].Position).magnitude * 0.8f;
            }

            if (HighestYPositionOnPath < point.Position.y) { 
                HighestYPositionOnPath = point.Position.y; }
        }

        // Moving interface methods, called from code.

        public void StartMovingWithDelay()
        {
            // Children must already be registered, because their paths are padded before the first
            // sequence is built.
            FixPathIfLastIsResetWithDelay_HOTFIX();
            StartCoroutine(StartMovingWithDelayCo(InitialDelay));
        }

        /// <summary>
        /// When the last point resets after a delay, each child gets one extra point at the same
        /// position with no delay, plus its own last asset again. This keeps child paths one entry
        /// longer than before, and _isFixed records that.
        /// </summary>
        private void FixPathIfLastIsResetWithDelay_HOTFIX()
        {
            MovingObstaclePoint lastPathPosition = movingPathPositions.Last();
            if (lastPathPosition.IsResetPoint && lastPathPosition.Delay > 0)
            {
                foreach (ObstacleMover child in Children)
                {
                    MovingObstaclePoint childLastPathPosition = child.movingPathPositions.Last();
                    MovingObstaclePoint childLastPathPositionWithoutDelay = new MovingObstaclePoint(childLastPathPosition.Position);

                    child.movingPathPositions.Add(childLastPathPositionWithoutDelay);

                    child.movingPathAssets.Add(child.movingPathAssets.Last());
                }

                _isFixed = true;
            }
        }

        /// <summary>
        /// Clears the reset flag for good, so later passes treat this point as an ordinary
        /// turnaround. After the hotfix the delay is also halved, so 2000 ms becomes 1000 ms (1 s).
        /// </summary>
        private void UnsetResetPoint_HOTFIX(int movingPointIndex)
        {
            if (_isFixed)
            {
                movingPathPositions[movingPointIndex].Delay /= 2f;
            }

            movingPathPositions[movingPointIndex].IsResetPoint = false;
        }

        // Moving methods.

        private IEnumerator MoveUp()
        {
            // MoveTowardsAsset starts this coroutine only after its 0.1 s snap tween has finished.
            yield return new WaitForSeconds(0.1f);

            GameplayManager.Instance.MoveUpObstacle(_viewTransform);
            GameplayManager.Instance.MoveUpObstacle(_viewBottomTransform);
        }

        private IEnumerator StartMovingWithDelayCo(float delay)
        {
            yield return new WaitForSeconds(delay);

            // Only root movers build sequences. A child's asset claims are driven by its parent's
            // callbacks instead.
            if (parent == null)
            {
                CalculateDelay();
                StartMoving(isInitial: true);                      
            }
        }

        private bool CanMoveToCell(RushCellType cellType)
        {
            // Tiles block every mover. A MovingObstacle mover is also blocked by obstacles and
            // other moving obstacles, while other mover types pass those.
            if (cellType == RushCellType.Tile) { return false; }

            if (_type == RushCellType.MovingObstacle)
            {
                if (cellType == RushCellType.MovingObstacle || cellType == RushCellType.Obstacle) { return false; }
            }

            return true;
        }

        private void CalculateDelay()
        {
            // Both ends fall back to one second: the start when StartingPointDelay is -1, and the
            // end when its point lacks SettedDelayFromSaltr.
            _startDelayIfForward = StartingPointDelay == -1 ? DefaultDelay : StartingPointDelay;
            _startDelayIfBackward = movingPathPositions.Last().SettedDelayFromSaltr ? movingPathPositions.Last().Delay : DefaultDelay;

            UpdatePathEdgesDelays();
        }

        private void UpdatePathEdgesDelays()
        {
            movingPathPositions.First().Delay = _startDelayIfForward;
            movingPathPositions.Last().Delay = _startDelayIfBackward;
        }

        private void StartMoving(bool isInitial = false)
        {
            // Backward starts at the last point and targets Count-2 down to 0. Forward starts at 0
            // and targets 1 to Count-1, so with 4 points it targets 1, 2 and 3.
            _stepDirection = -1;
            _stepPointer = movingPathPositions.Count - 1;
            int startIndex = movingPathPositions.Count - 2;
            int endIndex = 0;

            if (!_isBackward)
            {
                _stepDirection = 1;
                _stepPointer = 0;
                startIndex = 1;
                endIndex = movingPathPositions.Count;
            }

            _sequence = DOTween.Sequence();

            for (int i = startIndex; _isBackward ? i >= endIndex : i < endIndex; i += _stepDirection)
            {
                // The wait uses the delay of the point being left, converted to seconds, so 500
                // gives 0.5 s. The first step of the initial start has no wait, and any wait of
                // zero or below becomes 0.001 s.
                float delay = i == startIndex && isInitial ? 0f : movingPathPositions[i - _stepDirection].Delay / DefaultDelay;
                if (delay <= 0f) { delay = 0.001f; }

                // OnDelayTweenComplete claims the next assets before the move tween starts. During
                // a move, each child view therefore sits in both its current and its next asset.
                _sequence.Append(DOVirtual.DelayedCall(delay, OnDelayTweenComplete));

                // _tweenDuration is read here while the sequence is built, so each step's duration
                // is fixed when the sequence is created.
                ApplyProperSpeed(i);

                Vector3 targetPosition = movingPathPositions[i].Position;
                Tweener moveTween = transform.DOLocalMove(targetPosition, _tweenDuration).SetEase(Ease.Linear);
                moveTween.OnComplete(OnMoveTweenStepComplete);

                _sequence.Append(moveTween);
            }

            // After the last move, a short wait runs and then SequenceCompletedCallback decides
            // whether to reset or reverse.
            _sequence.Append(DOVirtual.DelayedCall(0.001f, DummyDelayCallback));
            _sequence.AppendCallback(SequenceCompletedCallback);
        }

        private void DummyDelayCallback()
        {
        }

        private void ApplyProperSpeed(int index)
        {
            // Speed comes from the point being left. A step that is neither the forward first step
            // nor from an IsFromSaltr point keeps the previous step's _tweenDuration.
            int pointIndex = index - _stepDirection;
            MovingObstaclePoint point = movingPathPositions[pointIndex];
            float speedMultiplier = movingPathPositions[pointIndex].SpeedMultiplier;

            if (index == 1 && !_isBackward)
            {
                if (StartingPointSpeedMultiplier > 0f)
                {
                    speedMultiplier = StartingPointSpeedMultiplier;
                    _tweenDuration = Duration * (1f / speedMultiplier * 100f);
                }
                else
                {
                    _tweenDuration = Duration;
                }
            }
            else if (point.IsFromSaltr)
            {
                _tweenDuration = Duration;

                if (speedMultiplier > 0f)
                {
                    _tweenDuration = Duration * (1f / speedMultiplier * 100f);
                }
                else
                {
                    _tweenDuration = Duration;
                }
            }
        }

        private void SequenceCompletedCallback()
        {
            // Only the path's final point is checked, whichever way this pass ran. Going back to
            // the start needs asset 0 free in every child path; otherwise the reset flag is
            // dropped and the mover reverses.
            if (movingPathPositions[movingPathPositions.Count - 1].IsResetPoint)
            {
                if (IsAssetFree(0))
                {
                    ResetMoving();
                }
                else
                {
                    UnsetResetPoint_HOTFIX(movingPathPositions.Count - 1);
                    ReverseMoving();
                }
            }
            else
            {
                ReverseMoving();
            }
        }

        private void ReverseMoving()
        {
            // Flips the direction and builds a new sequence over the current path.
            _isBackward = !_isBackward;
            StartMoving();
        }

        private void MoveToInitialPosition()
        {
            // Teleports to the first point, and moves each child view from its current asset
            // directly to its first asset.
            transform.localPosition = movingPathPositions[0].Position;

            foreach (ObstacleMover child in Children)
            {
                child._currentAsset.Remove(child._view);
                child.movingPathAssets[0].Add(child._view, _type);
                child._currentAsset = child.movingPathAssets[0];
            }
        }

        private void ResetMoving()
        {
            StopMoving();
            MoveToInitialPosition();
            StartMoving();
        }
        
        private bool CheckForReset()
        {
            return movingPathPositions[_stepPointer].IsResetPoint;
        }

        private void OnDelayTweenComplete()
        {
            // Runs before each move, while _stepPointer is still on the point being left. A reset
            // point there sends the mover back to the start when that is possible.
            if (CheckForReset())
            {
                if (IsAssetFree(0))
                {
                    ResetMoving();
                    return;
                }
                else
                {
                    UnsetResetPoint_HOTFIX(_stepPointer);
                }
            }

            _stepPointer += _stepDirection;

            // If every child can enter the next slot, the slot is claimed now. Otherwise the
            // sequence is killed and the path is trimmed, so the mover turns around at this point.
            if (IsNextAssetFree())
			{
				foreach (ObstacleMover child in Children) {
					RushAsset nextAsset = child.movingPathAssets[_stepPointer];
                    child._nextAsset = nextAsset;
                    nextAsset.Add(child._view, _type); } // Next
			} else
			{
				StopMoving();
				ReinitMoving();
			}
        }

        private void OnMoveTweenStepComplete()
        {
			// Releases the slot each child has just left, which completes the hand-over begun in
			// OnDelayTweenComplete.
			foreach (ObstacleMover child in Children) {
				child._currentAsset.Remove(child._view);
				child._currentAsset = child._nextAsset;
                child._nextAsset = null; } // Current.
        }

        private bool IsNextAssetFree()
        {
            return IsAssetFree(_stepPointer);
        }

        private bool IsAssetFree(int pointer)
        {
            bool isFree = true;

            // A blocking slot still counts as free when its top view belongs to one of this
            // mover's own children. With no child paths registered, every index is free.
            foreach (List<RushAsset> childPath in _childrenPaths)
            {
                RushAsset childAsset = childPath[pointer];

                if (!CanMoveToCell(childAsset.Cell.Type))
                {
                    if(childAsset.View == null || (childAsset.View != null && !Children.Contains(childAsset.View.GetComponent<ObstacleMover>())))
                    {
                        isFree = false;
                        break;
                    }
                }
            }

            return isFree;
        }

        public bool CheckCollidingWithHero(RushAsset asset)
        {
            // Each root mover with a view on the hero's asset is tested. The first root that
            // covers the asset takes the hero and ends the search.
            List<ObstacleMover> parents = asset.GetAllParentMovingObstacleViews();

            foreach (ObstacleMover parent in parents)
            {
                int coveredAssetIndex = 0;
                ObstacleMover coveredMover = null;

                var isAssetCovered = parent.GetCoveredAsset(asset, ref coveredAssetIndex, ref coveredMover);

                if (isAssetCovered)
                {
                    parent.MoveTowardsAsset(coveredAssetIndex, coveredMover);
                    return true;
                }

                // A root that has only claimed this asset for its next step backs off instead.
                if (parent.IsNext(asset))
                {
                    parent.SnapBack();
                }
            }

            return false;
        }

        private bool GetCoveredAsset(RushAsset asset, ref int coveredAssetIndex, ref ObstacleMover coveredMover)
        {
            // coveredAssetIndex is the asset's index in that mover's own list. It is then checked
            // against this root's positions, which share the same indexes.
            List<ObstacleMover> ownMovers = asset.GetAllMovingObstacles(this);

            foreach (ObstacleMover mover in ownMovers)
            {
                coveredMover = mover;
                coveredAssetIndex = coveredMover.movingPathAssets.IndexOf(asset);
                if (IsAssetCovered(coveredAssetIndex))
                {
                    return true;
                }
            }

            return false;
        }

        private void MoveTowardsAsset(int assetIndex, ObstacleMover moverToMoveUp)
        {
            StopMoving();
            // Snaps to the covered point in 0.1 s and then lifts the covered mover's views. No new
            // sequence is started here.
            transform.DOLocalMove(movingPathPositions[assetIndex].Position, 0.1f).OnComplete(() => StartCoroutine(moverToMoveUp.MoveUp()));
        }

        private void SnapBack()
        {
            // Undoes the pending claims made by the last delay callback, returns to the current
            // point and turns around.
            StopMoving();
            foreach (ObstacleMover child in Children)
            {
                child._nextAsset.Remove(child._view);
                child._nextAsset = null;
            }

            int currentAssetIndex = movingPathAssets.IndexOf(_currentAsset);
            transform.localPosition = movingPathPositions[currentAssetIndex].Position;           

            ReinitMoving();
        }

        private bool IsNext(RushAsset asset)
        {
            foreach (ObstacleMover child in Children)
            {
                if (asset == child._nextAsset) { return true; }
            }

            return false;
        }

        private bool IsAssetCovered(int assetIndex)
        {
            float dist = Vector3.Distance(transform.localPosition, movingPathPositions[assetIndex].Position);

            // With points 1 unit apart the threshold is 0.8, so a position 0.5 away from the point
            // covers it.
            return dist < _unitDistanceBetweenPoints;
        }

        private void StopMoving()
        {
            _sequence.Kill();
        }

        private void ReinitMoving()
        {
            // The path shrinks permanently, and both ends then get the default one-second delay.
            CutPathFromStepPointer();

            _startDelayIfForward = DefaultDelay;
            _startDelayIfBackward = DefaultDelay;
            UpdatePathEdgesDelays();

            // With one point or none left, the mover stays still.
            if (movingPathPositions.Count > 1) { ReverseMoving(); }
        }

        private void CutPathFromStepPointer()
        {
            // Forward with 5 entries and _stepPointer 3, this removes indexes 3 and 4, leaving the
            // mover on the new last point. Backward with _stepPointer 1, it removes indexes 0 and
            // 1, so the old index 2 becomes the new first point.
            int removeIndex = _isBackward ? 0 : _stepPointer;
            int removeCount = _isBackward ? _stepPointer + 1 : movingPathAssets.Count - _stepPointer;

            CutFromPaths(removeIndex, removeCount);
        }

        private void CutFromPaths(int removeIndex, int removeCount)
        {
            movingPathPositions.RemoveRange(removeIndex, removeCount);

            // Child paths are trimmed by the same range, so their indexes stay aligned with the
            // positions.
            foreach (List<RushAsset> childPath in _childrenPaths) { childPath.RemoveRange(removeIndex, removeCount); }
        }

        // Others.

        private void OnDespawned()
        {
            // Removes only this component, not its GameObject.
            Destroy(this);
        }

        public void OnDestroy()
        {
            // Kills the sequence so its callbacks do not run after this component is gone.
            _sequence.Kill();
        }

        /// <summary>
        /// Children drive the asset hand-over, while the child paths drive the free-slot checks.
        /// </summary>
        public void AddChildPath(List<RushAsset> childPath) { _childrenPaths.Add(childPath); }
        public void AddChild(ObstacleMover child) { Children.Add(child); }
    }
}
