/*
 * Decides whether the enemy stays hidden in the coming gameplay, based on the total gameplay count
 * stored in player prefs. It also sets EnemyHiddenStepsCount to the show-after score that goes
 * with the current schedule range. Schedule entries are range lengths in gameplays, summed until
 * the running sum passes the count; the range reached selects a score, clamped to the last one.
 */
using System.Linq;
using Welnora.Rush.Utils;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public static class EnemyInvisibilitySchedule
    {
        public static int EnemyHiddenStepsCount = 0;

        public static bool GetIsEnemyInvisible()
        {
            // Reset first so no value from an earlier call survives.
            EnemyHiddenStepsCount = 0;

            var tmpGamePlayIndexSum = 0;
            var currentShowAfterScoreRangeIndex = -1;
            var gameplayIndex = PlayerPrefsUtils.GetTotalGameplaysCount();

            // TakeWhile is lazy, so ToList only forces the walk. With schedule {3,5} and count 4
            // the sums are 3 then 8 and the index ends at 1; with count 10 the walk ends at 8,
            // which is not past 10.
            GameSettings.EnemyInvisibilitySchedule.TakeWhile(bi =>
            {
                if (tmpGamePlayIndexSum <= gameplayIndex)
                {
                    currentShowAfterScoreRangeIndex++;
                    tmpGamePlayIndexSum += bi;
                    return true;
                }

                return false;

            }).ToList();
           
            // The enemy is hidden while the count is inside a range, or at any count while it has
            // not been presented yet. Past the schedule with the enemy already presented, the last
            // score is used and the enemy shows.
            if (tmpGamePlayIndexSum > gameplayIndex || !PlayerPrefsUtils.GetIsEnemyPresented())
            {
                EnemyHiddenStepsCount = GetShowAfterScoreFromConfig(currentShowAfterScoreRangeIndex);
                return true;
            }

            EnemyHiddenStepsCount = GetShowAfterScoreFromConfig(GameSettings.EnemyInvisibilityShowAfterScores.Length - 1);

            return false;
        }

        public static void SetEnemyPresented(bool isEnemyPresented)
        {
            PlayerPrefsUtils.SetIsEnemyPresented(isEnemyPresented);
        }

        private static int GetShowAfterScoreFromConfig(int index)
        {
            if (index != -1)
            {
                if (index >= GameSettings.EnemyInvisibilityShowAfterScores.Length)
                {
                    index = GameSettings.EnemyInvisibilityShowAfterScores.Length - 1;
                }
                return GameSettings.EnemyInvisibilityShowAfterScores.ElementAt(index);
            }

            return 0;
        }
    }
}
