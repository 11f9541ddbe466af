// The schedules that decide, from the play count and the board index, which packs, gems, pipes,
// sliders and enemy settings a run gets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;
using Xunit;

namespace Rush.Tests.Rules
{
    /// <summary>
    /// Pins each schedule class to small hand-set GameSettings arrays and a known play count, then
    /// reads what it returns. Played builds a Game with TotalGameplaysCount preset. The settings
    /// are assigned inside that scope, after the Game exists and before a schedule is built or
    /// queried. PipeSchedule keeps its progress in PlayerPrefs, and the pipe test reads that back
    /// and then overrides the play count there.
    /// </summary>
    public class ScheduleTests
    {
        static int[] Ints(string csv)
        {
            // An empty string gives an empty array, so "" means nothing is excluded.
            return csv.Length == 0 ? new int[0] : csv.Split(',').Select(int.Parse).ToArray();
        }

        static Game Played(int gameplays)
        {
            return new Game("\"TotalGameplaysCount\":\"i:" + gameplays + "\"");
        }

        [Theory]
        [InlineData(0, "2,1")]
        [InlineData(100, "")]
        public void LevelsScheduleExcludesThePacksOfRangesNotReached(int gameplays, string excluded)
        {
            using (Played(gameplays))
            {
                // At 0 plays only the first range is reached, so packs 2 and 1 are excluded,
                // highest first; at 100 none are.
                GameSettings.LevelAvailabilityGamePlaySchedule = new[] { 0, 50, 100 };
                GameSettings.LevelAvailabilityPackIndexSchedule = new[] { 0, 1, 2 };

                Assert.Equal(Ints(excluded), LevelsSchedule.Get());
            }
        }

        [Theory]
        [InlineData(-1, 0)]
        [InlineData(0, 3)]
        [InlineData(40, 4)]
        public void GemScheduleGivesTheCountOfTheBoardsRangeClampedToTheLast(int board, int gems)
        {
            using (new Game())
            {
                // Index -1 gets 0, board 0 gets the first count 3, and board 40, far past the last
                // bound, is clamped to the last count 4.
                GameSettings.GemDensityBoardSchedule = new[] { 5, 7, 10 };
                GameSettings.GemDensityGemCountPerBoard = new[] { 3, 4 };

                Assert.Equal(gems, new GemSchedule().Get(board));
            }
        }

        [Fact]
        public void PipeScheduleShowsOnePipeBoardPerRangeCountedFromTheLastPipe()
        {
            using (Played(3))
            {
                GameSettings.PipeSchedule = new[] { 3, 5 };
                GameSettings.PipeBoards = new[] { new[] { 2, 3 }, new[] { 1, 2 } };

                var schedule = new PipeSchedule();
                Assert.False(schedule.Get(1, true));
                // The picked board has no pipes: the pick moves to the next board.
                Assert.False(schedule.Get(2, false));
                Assert.True(schedule.Get(3, true));

                // Records the pipe: the range index advances to 1 and play 3 is remembered.
                schedule.Update(true);
                Assert.Equal(1, PlayerPrefsUtils.GetCurrentPipeScheduleIndex());
                Assert.Equal(3, PlayerPrefsUtils.GetLastGameplayWhenPipeWasEntered());
                // The next range counts 5 plays from play 3.
                Assert.False(new PipeSchedule().Get(1, true));

                // 3 plus 5 gives 8 plays, which reaches the second range, whose boards 1..2
                // include board 1.
                PlayerPrefs.SetInt("TotalGameplaysCount", 8);
                var later = new PipeSchedule();
                Assert.True(later.Get(1, true));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SliderScheduleShowsOneSliderBoardPerRangeAfterTheLastSeen(bool firstPickHasSliders)
        {
            using (new Game())
            {
                // The ranges count boards from 1, while Get takes a zero-based index.
                GameSettings.SliderSchedule = new[] { new[] { 3, 4 }, new[] { 2, 3 } };
                var schedule = new SliderSchedule();

                Assert.False(schedule.Get(0, true));
                // Board index 2 is board 3, the only pick of the range 3..4.
                Assert.Equal(firstPickHasSliders, schedule.Get(2, firstPickHasSliders));
                // The board that showed sliders: 3 if the first pick had them, else 4 after the
                // pick moved on.
                int seen = firstPickHasSliders ? 3 : 4;
                if (!firstPickHasSliders)
                {
                    Assert.True(schedule.Get(3, true));
                }
                // The next range is 2..3 after the seen board.
                Assert.False(schedule.Get(seen, true));
                Assert.True(schedule.Get(seen + 1, true));
            }
        }

        [Theory]
        [InlineData("2,3", 0, "A")]
        [InlineData("2,3", 2, "B")]
        [InlineData("", 0, "C")]
        [InlineData("1,1,1,1", 3, "C")]
        public void EnemySettingsScheduleNamesTheGroupOfThePlayCount(string schedule, int gameplays, string group)
        {
            using (Played(gameplays))
            {
                // With 2,3 the spans end after 2 and 5 plays: 0 plays is in A and 2 is in B. An
                // empty schedule, or an index past the names as with 3 plays on 1,1,1,1, gives the
                // last name, C.
                Assert.Equal(group, EnemySettingsSchedule.Get(Ints(schedule), new[] { "A", "B", "C" }));
            }
        }

        [Theory]
        [InlineData(3, true, true, 30)]
        [InlineData(4, true, true, 15)]
        [InlineData(5, false, true, 15)]
        [InlineData(5, true, false, 15)]
        public void EnemyStaysHiddenWhileTheScheduleRunsOrUntilPresented(int gameplays, bool presented, bool hidden, int hiddenSteps)
        {
            using (Played(gameplays))
            {
                // The spans end after 2, 4 and 5 plays: 3 plays falls in the second span (30
                // steps) and 4 in the third (15). At 5 only the presented flag decides.
                GameSettings.EnemyInvisibilitySchedule = new[] { 2, 2, 1 };
                GameSettings.EnemyInvisibilityShowAfterScores = new[] { 50, 30, 15 };
                EnemyInvisibilitySchedule.SetEnemyPresented(presented);

                Assert.Equal(hidden, EnemyInvisibilitySchedule.GetIsEnemyInvisible());
                Assert.Equal(hiddenSteps, EnemyInvisibilitySchedule.EnemyHiddenStepsCount);
            }
        }
    }
}
