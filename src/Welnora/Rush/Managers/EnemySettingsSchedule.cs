/*
 * Picks one of several setting-group strings by where the stored gameplay count falls in a
 * schedule of range lengths. Counts past the schedule, and indexes past the groups, fall back to
 * the last group.
 */
using System.Linq;

namespace Welnora.Rush.Managers
{
    public class EnemySettingsSchedule
    {
        public EnemySettingsSchedule()
        {
        }

        public static string Get(int[] schedule, string[] settingGroups)
        {
            var gamePlayIndex = PlayerPrefsUtils.GetTotalGameplaysCount();

            var tmpGamePlayIndexSum = 0;

            var currentGamePlayRangeIndex = -1;

            schedule.TakeWhile(bi =>
            {
                if (tmpGamePlayIndexSum <= gamePlayIndex)
                {
                    currentGamePlayRangeIndex++;
                    tmpGamePlayIndexSum += bi;
                    return true;
                }

                return false;

            }).ToList();

            // An empty schedule leaves the index at -1, which also takes the last group.
            if (currentGamePlayRangeIndex != -1 && currentGamePlayRangeIndex < settingGroups.Length)
            {
                return settingGroups[currentGamePlayRangeIndex];
            }

            return settingGroups[settingGroups.Length - 1];
        }
    }
}
