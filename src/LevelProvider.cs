/*
 * Base for level providers: each owns a LoadedLevelsPool, created empty here, which subclasses
 * fill and trim through the three abstract refresh steps.
 */
using System.Collections.Generic;
using UnityEngine;
using JalteVex.Domain.Model;

public abstract class LevelProvider
{
    public List<SLTLevel> LoadedLevelsPool { get; private set; }

    public LevelProvider()
    {
        LoadedLevelsPool = new List<SLTLevel>();
    }

    public abstract List<SLTLevel> GetRandomLevelsForPool(List<SLTLevel> allLevels);
    public abstract void UpdateNewLevels(List<SLTLevel> levels);
    public abstract void RemoveOutdateLevelsFromPool(List<SLTLevel> allLevels = null);

}
