/*
 * Decides on which board of a gameplay a pipe appears. The schedule index and the gameplay of the
 * last pipe entry persist in player prefs. A pipe becomes due once the gameplay count reaches that
 * gameplay plus the scheduled gap, and then a random board from the matching PipeBoards range is
 * chosen. Get is asked per board; Update moves the chosen board forward on a miss, or when seen
 * records the entry and advances the schedule.
 */
using Welnora.Rush.Utils;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class PipeSchedule
    {
        private int _lastGameplayWhenPipeWasEntered;
        private int _currentPipeScheduleIndex;
        private int _totalGameplaysCount;
        private int _boardIndexToShow;

        public PipeSchedule()
        {
            // -1 marks that no board has been chosen yet.
            _boardIndexToShow = -1;

            _currentPipeScheduleIndex = PlayerPrefsUtils.GetCurrentPipeScheduleIndex();
            _lastGameplayWhenPipeWasEntered = PlayerPrefsUtils.GetLastGameplayWhenPipeWasEntered();
            _totalGameplaysCount = PlayerPrefsUtils.GetTotalGameplaysCount();
        }

        public void Update(bool seen)
        {
            if (seen)
            {
                _boardIndexToShow = -1;
                // Storing the current gameplay pushes the next due gameplay out by a full gap, so
                // no new board is picked this gameplay unless that gap is zero.
                _lastGameplayWhenPipeWasEntered = _totalGameplaysCount;
                PlayerPrefsUtils.SetLastGameplayWhenPipeWasEntered(_lastGameplayWhenPipeWasEntered);

                _currentPipeScheduleIndex++;
                PlayerPrefsUtils.SetCurrentPipeScheduleIndex(_currentPipeScheduleIndex);
            }
            else
            {
                _boardIndexToShow++;
            }
        }

        public bool Get(int boardIndex, bool hasPipes)
        {
            // Indexes past the schedule reuse its last entry. An entry of 3 with the last entry at
            // gameplay 5 makes pipes due from gameplay 8.
            var currPipeScheduleIndex = _currentPipeScheduleIndex >= GameSettings.PipeSchedule.Length ? GameSettings.PipeSchedule.Length - 1 : _currentPipeScheduleIndex;

            var timeToShow = GameSettings.PipeSchedule[currPipeScheduleIndex];
            var boardRange = GetPipeBoardsForScheduleIndex(currPipeScheduleIndex);

            timeToShow += _lastGameplayWhenPipeWasEntered;

            if (_totalGameplaysCount >= timeToShow)
            {
                if (_boardIndexToShow == -1)
                {
                    GenerateRandomBoard(boardRange);
                }

                if (boardIndex == _boardIndexToShow)
                {
                    // update indices if there are no pipes on the board picked for this index
                    if (!hasPipes)
                    {
                        // The chosen board had no pipes, so the choice moves on to the following
                        // board index.
                        Update(false);
                    }

                    return hasPipes;
                }
            }

            return false;
        }

        private void GenerateRandomBoard(int[] boardRange)
        {
            // Random.Range with ints excludes the upper bound, so range {2,5} yields 2, 3 or 4.
            _boardIndexToShow = Random.Range(boardRange[0], boardRange[1]);
        }

        private int[] GetPipeBoardsForScheduleIndex(int scheduleIndex)
        {
            if (scheduleIndex >= GameSettings.PipeBoards.Length)
            {
                scheduleIndex = GameSettings.PipeBoards.Length - 1;
            }

            return GameSettings.PipeBoards[scheduleIndex];
        }
    }
}
