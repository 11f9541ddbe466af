/*
 * Keeps a bounded pool of main-game levels. GetRandomLevelsForPool picks a random batch of
 * unpooled levels outside excluded packs, plus a reserve when needed; UpdateNewLevels moves loaded
 * ones to the pool front, falls back to the reserve if nothing is pooled, and trims the oldest;
 * RemoveOutdateLevelsFromPool drops pooled levels that no longer match the level list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using JalteVex.Domain.Model;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;

public class MainLevelProvider : LevelProvider
{
    public const string LevelCollectionFeatureToken = "GameLevels";
    /// <summary>
    /// The reserve is drawn from GlobalIndex 0 to 11, and a batch holding any such level needs no
    /// reserve.
    /// </summary>
    private const int LevelsCountInIPA = 12;
    private RushSaltr _rushSaltr;
    private SLTLevel _reserveLevel;

    public MainLevelProvider()
    {
    }

    private static int GetLoadedLevelsPoolCountLimit()
    {
        // IsSlowDevice returns true, so both limits resolve to the slow-device settings.
        return MainLevelProvider.IsSlowDevice() ? GameSettings.SlowDevicePoolSize : GameSettings.FastDevicePoolSize;
    }

    private static int GetPerReloadLevelsCountLimit()
    {
        return MainLevelProvider.IsSlowDevice() ? GameSettings.SlowDeviceLevelsPerLoad : GameSettings.FastDeviceLevelsPerLoad;
    }

    public static bool IsSDDevice()
    {
        //enable SD for all devices
        return true;
    }

    public static bool IsSlowDevice()
    {
        return true;
    }

    public static bool IsSmallScreenDevice()
    {
        return false;
    }

    public override List<SLTLevel> GetRandomLevelsForPool(List<SLTLevel> allLevels)
    {
        List<int> levelPacksIndexesToExclude = LevelsSchedule.Get();

        var resultLevels = allLevels
            .Where(l => !LoadedLevelsPool.Any(llp => llp.GlobalIndex == l.GlobalIndex) && !levelPacksIndexesToExclude.Contains(l.PackIndex))
            .OrderBy(x => Guid.NewGuid())
            .Take(GetPerReloadLevelsCountLimit())
            .ToList();

        if (IsThereNeedForReserveLevel(resultLevels))
        {
            PrepareReserveLevel(allLevels);
            resultLevels.Add(_reserveLevel);
        }
        return resultLevels;
    }

    private void PrepareReserveLevel(List<SLTLevel> allLevels)
    {
        int randomLevelIndex = UnityEngine.Random.Range(0, LevelsCountInIPA);
        // Single throws unless exactly one level has the drawn GlobalIndex.
        _reserveLevel = allLevels.Where(l => l.GlobalIndex == randomLevelIndex).Single();
    }

    private bool IsThereNeedForReserveLevel(List<SLTLevel> levelsToLoad)
    {
        if (LoadedLevelsPool.Count > 0)
        {
            return false;
        }

        bool thereAreAnyLevelsInIPAUpdate = levelsToLoad.Any(l => l.GlobalIndex < LevelsCountInIPA);
        return !thereAreAnyLevelsInIPAUpdate;
    }

    public override void UpdateNewLevels(List<SLTLevel> levels)
    {
        levels.ForEach(l =>
        {
            // The reserve is skipped here so it enters the pool only through the empty-pool
            // fallback; inserting at 0 keeps the newest levels in front.
            if (l.Content != null && l != _reserveLevel)
                LoadedLevelsPool.Insert(0, l);
        });

        if (LoadedLevelsPool.Count == 0)
        {
            //this should happen only when there are no downloaded levels in the pool
            //and we couldn't load any new from server
            //so reserve level is used
            LoadedLevelsPool.Insert(0, _reserveLevel);
        }

        // With 7 levels pooled and a limit of 5, the excess is 2 and RemoveRange(5, 2) drops the
        // two oldest at the end.
        int exceededNumberOfLevelsInPool = LoadedLevelsPool.Count - GetLoadedLevelsPoolCountLimit();
        if (exceededNumberOfLevelsInPool > 0)
        {
            LoadedLevelsPool.RemoveRange(LoadedLevelsPool.Count - exceededNumberOfLevelsInPool, exceededNumberOfLevelsInPool);
        }
    }

    public override void RemoveOutdateLevelsFromPool(List<SLTLevel> allLevels = null)
    {
        List<SLTLevel> pooledLevelsToRemove = GetPooledLevelsWhichAreMissingInNewAppDataOrVersionsDoesntMatch(allLevels);
        foreach (var level in pooledLevelsToRemove)
        {
            LoadedLevelsPool.Remove(level);
        }
    }

    private List<SLTLevel> GetPooledLevelsWhichAreMissingInNewAppDataOrVersionsDoesntMatch(List<SLTLevel> allLevels)
    {
        // A pooled level stays only if the list has an entry with its GlobalIndex and a Version
        // equal to its Content.Version.
        return LoadedLevelsPool.Where(llp => !allLevels.Any(al => llp.GlobalIndex == al.GlobalIndex && llp.Content.Version == al.Version)).ToList();
    }
}
