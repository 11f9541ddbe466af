/*
 * Picks one bonus level per refresh and keeps the pool holding just that level.
 * RemoveOutdateLevelsFromPool empties the pool and reads the schedule index.
 * GetRandomLevelsForPool then chooses an expected level and a reserve, and UpdateNewLevels pools
 * the expected level if its content arrived, else the reserve. Both picks live in fields between
 * calls, so the calls must come in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using JalteVex.Domain.Model;

public class BonusLevelProvider : LevelProvider
{
    public const string BonusLevelCollectionFeatureToken = "BonusLevels";
    /// <summary>
    /// The reserve is drawn from local indexes 0 to 5 of the random pack.
    /// </summary>
    private const int LevelsCountInRandomPackInIPA = 6;
    private const int SequentialLevelsPackIndex = 0;
    private const int RandomLevelsPackIndex = 1;
    private SLTLevel _expectedLevel;
    private SLTLevel _reserveLevel;
    private int _scheduledLevelIndex;

    public override List<SLTLevel> GetRandomLevelsForPool(List<SLTLevel> allLevels)
    {
        _expectedLevel = SelectLevelFromSequentialLevelsPack(allLevels);
        if (_expectedLevel == null)
        {
            _expectedLevel = SelectLevelFromRandomLevelsPack(allLevels);
        }
        ReserveRandomLevelThatExistsInIPA(allLevels);

        return new List<SLTLevel>
            {
                _expectedLevel,
                _reserveLevel
            };
    }

    private SLTLevel SelectLevelFromSequentialLevelsPack(List<SLTLevel> allLevels)
    {
        // SingleOrDefault gives null when no sequential level sits at the schedule index, which
        // sends the caller to the random pack; it throws if two levels match.
        return allLevels.Where(l => l.PackIndex == SequentialLevelsPackIndex && l.LocalIndex == _scheduledLevelIndex).SingleOrDefault();
    }

    private SLTLevel SelectLevelFromRandomLevelsPack(List<SLTLevel> allLevels)
    {
        int levelsInRandomLevelsPack = allLevels.Where(l => l.PackIndex == RandomLevelsPackIndex).Count();
        int randomLevelIndex = Random.Range(0, levelsInRandomLevelsPack);
        return allLevels.Where(l => l.PackIndex == RandomLevelsPackIndex && l.LocalIndex == randomLevelIndex).SingleOrDefault();
    }

    private void ReserveRandomLevelThatExistsInIPA(List<SLTLevel> allLevels)
    {
        int randomLevelIndex = Random.Range(0, LevelsCountInRandomPackInIPA);
        // Single throws unless exactly one level in the random pack has the drawn local index.
        _reserveLevel = allLevels.Where(l => l.PackIndex == RandomLevelsPackIndex && l.LocalIndex == randomLevelIndex).Single();
    }

    public override void UpdateNewLevels(List<SLTLevel> levels)
    {
        if (_expectedLevel.Content != null)
        {
            LoadedLevelsPool.Insert(0, _expectedLevel);
        }
        else
        {
            LoadedLevelsPool.Insert(0, _reserveLevel);
        }
    }

    public override void RemoveOutdateLevelsFromPool(List<SLTLevel> allLevels = null)
    {
        LoadedLevelsPool.Clear();
        _scheduledLevelIndex = PlayerPrefsUtils.GetCurrentPipeScheduleIndex();
    }
}
