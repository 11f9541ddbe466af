/*
 * Lists the level pack indexes still locked for the stored gameplay count.
 * LevelAvailabilityGamePlaySchedule holds gameplay thresholds, and
 * LevelAvailabilityPackIndexSchedule holds the pack tied to each threshold; every pack after the
 * last threshold reached is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Utils;
using JalteVex.Domain;
using JalteVex.Domain.Model;
using SmartLocalization;
using UnityEngine;

namespace Welnora.Rush.Managers
{
    public class LevelsSchedule
    {
        public LevelsSchedule()
        {
        }

        public static List<int> Get()
        {
            var gamePlayIndex = PlayerPrefsUtils.GetTotalGameplaysCount();
            var currentPack = -1;

            // The loop stops at the first unmet threshold, so a later entry counts only if all
            // earlier ones are met. Thresholds {0,10,25} with count 12 give 1.
            for (int i = 0; i < GameSettings.LevelAvailabilityGamePlaySchedule.Length; i++)
            {
                if (gamePlayIndex >= GameSettings.LevelAvailabilityGamePlaySchedule[i])
                {
                    currentPack = i;
                }
                else
                {
                    break;
                }
            }

            return GetPackIndexesToExclude(currentPack);
        }

        private static List<int> GetPackIndexesToExclude(int currentScheduleRangeIndex)
        {
            var result = new List<int>();

            // Walks from the last range down to just past the current one. A current index of -1
            // locks every pack, and an empty list means all packs are open.
            for (int rangeIndex = GameSettings.LevelAvailabilityGamePlaySchedule.Length - 1; rangeIndex > currentScheduleRangeIndex && rangeIndex >= 0; rangeIndex--)
            {
                if (rangeIndex < GameSettings.LevelAvailabilityPackIndexSchedule.Length)
                {
                    result.Add(GameSettings.LevelAvailabilityPackIndexSchedule.ElementAt(rangeIndex));
                }
            }

            return result;
        }
    }
}
