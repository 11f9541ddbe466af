/*
 * Extends the SaltrUnity client to turn remote feature properties into GameSettings values and to
 * fill the main and bonus level pools. LoadLevels reads all feature settings first, then loads
 * main level contents. The main success handler fills the main pool and starts the bonus load,
 * whose handler fills the bonus pool and raises DataLoaded. Both loads share the one
 * LoadMultipleLevelContentsSuccess event, so each handler detaches itself, which keeps the main
 * handler from running on the bonus result. Most settings arrive as strings of '|'-separated
 * integers, sometimes with '-'-separated inner groups, and are parsed into arrays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnora.Rush;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;
using JalteVex.Domain.Model;

public class RushSaltr : JalteVex.SaltrUnity
{
    #region Settings
    const string BugsnagFeatureName = "Bugsnag";
    const string RateUsFeatureName = "RATEUS";
    const string GameSettingsFeatureToken = "GameSettings";
    const string LevelSettingsFeatureToken = "LevelSettings";
    const string EnemySettingsFeatureToken = "EnemySettings";
    const string ThemeSettingsFeatureToken = "ThemeSettings";
    const string HeroesFeatureToken = "Heroes";
    public const string RewardedVideoFeatureToken = "RewardedVideo";
    public const string BoardSequencePropertyName = "Sequences";
    public const string LanguageSettingsToken = "LanguageSettings";
    public const string LanguageOrderGroupToken = "LanguageOrder";
    public const string CommonSettingsToken = "CommonSettings";
    public const string LevelPoolsSettingsToken = "LevelPoolsSettings";
    public const string BonusSettingsToken = "BonusSettings";
    #endregion

    List<string> Languages = new List<string>()
    {
        "English",
        "Spanish",
        "Korean",
        "Chenese",
        "French",
        "German",
        "Italian",
        "Portuguese",
        "PortugueseBr",
        "Armenian",
        "Danish",
        "Thai",
        "Russian",
        "Bulgarian",
        "Ukrainian",
        "Turkish",
        "Japanese"
    };

    /// <summary>
    /// Created in InitInstance and null until then, so LoadLevels and GetLevelProvider need the
    /// instance initialised first.
    /// </summary>
    LevelProvider _mainLevelsPool;
    LevelProvider _bonusLevelsPool;

    /// <summary>
    /// Starts with an empty handler, so CheckLevelsLoaded can invoke it with no subscribers and no
    /// null check.
    /// </summary>
    public event Action DataLoaded = () => { };

    #region Instance methods

    public RushSaltr()
        : base()
    {
    }

    public new static RushSaltr Instance
    {
        get
        {
            // Yields null when the base singleton is not a RushSaltr, because the cast uses as.
            return JalteVex.SaltrUnity.Instance as RushSaltr;
        }
    }
    #endregion
    protected override void InitInstance()
    {
        base.InitInstance();
        // Copies the experiments once at start; the GetAppDataSuccess handler copies them again
        // after each app data fetch, so RushAnalytics holds the latest set.
        UpdateAnalyticsExperiments();
        GetAppDataSuccess += OnGetAppDataSuccess;
        _mainLevelsPool = new MainLevelProvider();
        _bonusLevelsPool = new BonusLevelProvider();
    }
    private void OnGetAppDataSuccess(SLTAppData appData)
    {
        UpdateAnalyticsExperiments();
    }
    private void UpdateAnalyticsExperiments()
    {
        RushAnalytics.Instance.Experiments = Experiments;
    }

    void OnApplicationPause(bool pause)
    {
    }

    /// <summary>
    /// Settings are read synchronously before any level request. DataLoaded is raised only from the
    /// bonus success handler, which runs after the main load has succeeded.
    /// </summary>
    public void LoadLevels()
    {
        GetFeaturesProperties();
        LoadMainLevels();
    }
    void LoadBonusLevels()
    {
        // Removing before adding keeps at most one subscription, even if an earlier bonus load
        // never completed and left the handler attached.
        LoadMultipleLevelContentsSuccess -= OnLoadBonusMultipleLevelContentsSuccess;
        LoadMultipleLevelContentsSuccess += OnLoadBonusMultipleLevelContentsSuccess;
        List<SLTLevel> levels = GetLevels(BonusLevelProvider.BonusLevelCollectionFeatureToken);
        // The pool is pruned against the current level list before the random pick, and only the
        // picked levels are requested.
        _bonusLevelsPool.RemoveOutdateLevelsFromPool(levels);
        levels = _bonusLevelsPool.GetRandomLevelsForPool(levels);
        LoadMultipleLevelContents(BonusLevelProvider.BonusLevelCollectionFeatureToken, levels);
    }
    void OnLoadBonusMultipleLevelContentsSuccess(List<SLTLevel> levels)
    {
        // Detaches first because the success event is shared with main loads; staying attached
        // would run this handler on later main results.
        LoadMultipleLevelContentsSuccess -= OnLoadBonusMultipleLevelContentsSuccess;

        _bonusLevelsPool.UpdateNewLevels(levels);

        CheckLevelsLoaded();
    }
    void LoadMainLevels()
    {
        // Same remove-then-add guard as the bonus load, for the main handler.
        LoadMultipleLevelContentsSuccess -= OnLoadMainMultipleLevelContentsSuccess;
        LoadMultipleLevelContentsSuccess += OnLoadMainMultipleLevelContentsSuccess;
        List<SLTLevel> levels = GetLevels(MainLevelProvider.LevelCollectionFeatureToken);
        _mainLevelsPool.RemoveOutdateLevelsFromPool(levels);
        levels = _mainLevelsPool.GetRandomLevelsForPool(levels);
        LoadMultipleLevelContents(MainLevelProvider.LevelCollectionFeatureToken, levels);
    }
    void OnLoadMainMultipleLevelContentsSuccess(List<SLTLevel> levels)
    {
        // Detached before LoadBonusLevels attaches the bonus handler, so the bonus result reaches
        // only that handler.
        LoadMultipleLevelContentsSuccess -= OnLoadMainMultipleLevelContentsSuccess;

        _mainLevelsPool.UpdateNewLevels(levels);

        // Chaining here means bonus loading starts only after the main pool has its new levels.
        LoadBonusLevels();
    }

    List<SLTLevel> GetLevels(string collectionToken)
    {
        return base.GetGameFeatureLevels(collectionToken);
    }

    public LevelProvider GetLevelProvider(bool isBonusLevelPool)
    {
        return isBonusLevelPool ? _bonusLevelsPool : _mainLevelsPool;
    }

    /// <summary>
    /// Returns null when the content has no Sequences property. Otherwise it returns a map from
    /// sequence key to board tokens, with invalid sequences dropped; for example, the value "A|B|A"
    /// becomes [A, B, A].
    /// </summary>
    public Dictionary<string, List<string>> GetBoardSequences(SLTLevelContent content)
    {
        Dictionary<string, List<string>> boardSequences = null;
        if (content.PropertyObjects != null && content.PropertyObjects.ContainsKey(BoardSequencePropertyName))
        {
            boardSequences = ConvertBoardSequences(content.PropertyObjects[BoardSequencePropertyName]);
            ValidateBoardSequences(boardSequences, content.MatrixBoards.Keys.ToList());
        }

        return boardSequences;
    }

    void ValidateBoardSequences(Dictionary<string, List<string>> boardSequences, List<string> matrixBoardsTokens)
    {
        // Keys are collected first because removing entries while enumerating the dictionary would
        // throw. Example: boards {A, B} and sequences {s1: "A|B", s2: "A|C"} keep s1 and drop s2,
        // since C is not a board key.
        List<string> filteredBoardKeys = boardSequences.Where(bs => bs.Value.Except(matrixBoardsTokens).Any()).Select(bs => bs.Key).ToList();

        // ToList forces the lazy Select to run so the removals happen; the Remove results are
        // discarded.
        filteredBoardKeys.Select(ik => boardSequences.Remove(ik)).ToList();
    }

    Dictionary<string, List<string>> ConvertBoardSequences(Dictionary<string, object> boardSequences)
    {
        // Each value is stringified and split on '|', keeping its order and duplicates.
        return boardSequences.ToDictionary(s => s.Key, s => s.Value.ToString().Split('|').ToList());
    }

    public void CheckLevelsLoaded()
    {
        DataLoaded.Invoke();
      
    }

    #region Methods to get Feature

    void GetFeaturesProperties()
    {
        // The calls share one try, so a parse, cast or key failure in one setter skips every
        // setter after it. Only the caught exception's stack trace goes into the message reported
        // to Bugsnag, and loading then continues.
        try
        {
            GetGameSettings();
            GetLevelSettings();
            GetCommonSettings();
            GetEnemySettings();
            GetNoAdsSettings();
            GetRewardedVideoSettings();
            GetGemsSettings();
            GetThemeSettings();
            GetBonusSettings();
        }
        catch (Exception e)
        {
            Bugsnag.Notify(new Exception("Error in RushSaltr.GetFeaturesProperties " + e.StackTrace));
        }
        // Outside the try, so hero settings are read even when an earlier setter threw; an
        // exception here propagates out of LoadLevels.
        GetHeroesSettings();
    }

    void GetLanguageSettings()
    {
        Dictionary<string, object> languageSettings = GetFeatureProperties(LanguageSettingsToken, RushFeaturesValidator.ValidateLanguageSettings);

        // Kept as the raw dictionary; a missing key or a value of another type throws.
        GameSettings.LanguageOrderDictionary = (Dictionary<string, object>)languageSettings[LanguageOrderGroupToken];
    }


    void GetBonusSettings()
    {
        Dictionary<string, object> bonusSettings = GetFeatureProperties(BonusSettingsToken, RushFeaturesValidator.ValidateBonusSettings);

        Dictionary<string, object> pipeDensityFeature = (Dictionary<string, object>)bonusSettings[GameSettings.PipeDensity];
        // Example: "3|5|8" becomes [3, 5, 8].
        GameSettings.PipeSchedule = pipeDensityFeature[GameSettings.BonusSettingGameplaySchedule].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
        // Builds a jagged array with one row per '|' group, e.g. "1-2|3-4-5" becomes [[1, 2], [3,
        // 4, 5]].
        GameSettings.PipeBoards = pipeDensityFeature[GameSettings.BonusSettingsPipeBoards].ToString().Split('|').Select(rc => rc.Split('-').Select(rcn => int.Parse(rcn)).ToArray()).ToArray();
    }

    void GetLevelSettings()
    {
        Dictionary<string, object> levelSettings = GetFeatureProperties(LevelSettingsFeatureToken, RushFeaturesValidator.ValidateLevelSettings);

        Dictionary<string, object> levelAvailabilityFeature = (Dictionary<string, object>)levelSettings[GameSettings.LevelAvailability];
        GameSettings.LevelAvailabilityGamePlaySchedule = levelAvailabilityFeature[GameSettings.LevelAvailabilityGameplayScheduleToken].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
        GameSettings.LevelAvailabilityPackIndexSchedule= levelAvailabilityFeature[GameSettings.LevelAvailabilityPackIndexScheduleToken].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
    }
    void GetGameSettings()
    {
        Dictionary<string, object> gameSettings = GetFeatureProperties(GameSettingsFeatureToken, RushFeaturesValidator.ValidateGameSettings);
        Dictionary<string, object> GemDensityFeature = (Dictionary<string, object>)gameSettings[GameSettings.GemDensity];
        // Language settings are read between fetching GemDensity and parsing it, so a failure
        // there leaves the gem and slider schedules unset.
        GetLanguageSettings();
        GameSettings.GemDensityBoardSchedule = GemDensityFeature[GameSettings.GemDensityBoardScheduleToken].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
        GameSettings.GemDensityGemCountPerBoard = GemDensityFeature[GameSettings.GemDensityGemCountToken].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
        // SliderSchedule is read from the top level of the feature, not from GemDensity, and uses
        // the same '|' and '-' layout as PipeBoards.
        GameSettings.SliderSchedule = gameSettings["SliderSchedule"].ToString().Split('|').Select(rc => rc.Split('-').Select(rcn => int.Parse(rcn)).ToArray()).ToArray();

    }
    

    void GetCommonSettings()
    {
        Dictionary<string, object> commonSettings = GetFeatureProperties(CommonSettingsToken, RushFeaturesValidator.ValidateCommonSettings);
        // The feature nests a group under the same CommonSettings key, next to a
        // LevelPoolsSettings group.
        Dictionary<string, object> commonSettingsFeature = (Dictionary<string, object>)commonSettings[CommonSettingsToken];

        GameSettings.ShowRateUsAfterPlayCount = int.Parse(commonSettingsFeature[GameSettings.ShowRateUsAfterPlayCountToken].ToString());
        GameSettings.GetAppDataInterval = int.Parse(commonSettingsFeature[GameSettings.GetAppDataIntervalToken].ToString());
        // Zero or negative intervals fall back to 10, so 0 or -5 both give 10, while a positive 30
        // is kept.
        GameSettings.GetAppDataInterval = GameSettings.GetAppDataInterval > 0 ? GameSettings.GetAppDataInterval : 10;
        // bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace, and
        // throws on anything else.
        GameSettings.IsBugsnagDisabled = bool.Parse(commonSettingsFeature[GameSettings.IsBugsnagDisabledToken].ToString());
        GameSettings.IsBannersAdsDisabledForSlowDevices = bool.Parse(commonSettingsFeature[GameSettings.IsBannerDisabledToken].ToString());

        Dictionary<string, object> levelPoolsSettingsFeature = (Dictionary<string, object>)commonSettings[LevelPoolsSettingsToken];
        GameSettings.SlowDevicePoolSize = int.Parse(levelPoolsSettingsFeature[GameSettings.SlowDevicePoolSizeToken].ToString());
        GameSettings.SlowDeviceLevelsPerLoad = int.Parse(levelPoolsSettingsFeature[GameSettings.SlowDeviceLevelsPerLoadToken].ToString());
        GameSettings.FastDevicePoolSize = int.Parse(levelPoolsSettingsFeature[GameSettings.FastDevicePoolSizeToken].ToString());
        GameSettings.FastDeviceLevelsPerLoad = int.Parse(levelPoolsSettingsFeature[GameSettings.FastDeviceLevelsPerLoadToken].ToString());
    }
    void GetEnemySettings()
    {
        Dictionary<string, object> enemySettings = GetFeatureProperties(EnemySettingsFeatureToken, RushFeaturesValidator.ValidateEnemySettings);
        Dictionary<string, object> enemySettingsFeature = (Dictionary<string, object>)enemySettings[GameSettings.GameplayMappingsToken];
        // The schedule and the group names come from parallel '|' lists. EnemySettingsSchedule.Get
        // returns one group name, and that group's dictionary in the same feature then supplies
        // every speed and distance list below.
        int[] enemySettingsOrder = enemySettingsFeature[GameSettings.GameplayMappingsScheduleToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();
        string[] enemySettingsName = enemySettingsFeature[GameSettings.GameplayMappingsSettingGroupsToken].ToString().Split('|');
        string enemySettingForCurrentBoard = EnemySettingsSchedule.Get(enemySettingsOrder, enemySettingsName);
        // The chosen name must also be a key of the feature, or the indexer throws
        // KeyNotFoundException.
        Dictionary<string, object> enemySetting = (Dictionary<string, object>)enemySettings[enemySettingForCurrentBoard];
        GameSettings.ChasingAccelerationSchedule = enemySetting[GameSettings.SpeedSettingsAccScheduleToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();
        // The data writes decimals with a dot whatever the device's culture.
        GameSettings.ChasingAnimDurationList = enemySetting[GameSettings.SpeedSettingsAnimDurationList].ToString().Split('|').Select(accs => float.Parse(accs, CultureInfo.InvariantCulture)).ToArray();
        GameSettings.ChasingDelayList = enemySetting[GameSettings.SpeedSettingsDelayList].ToString().Split('|').Select(accs => float.Parse(accs, CultureInfo.InvariantCulture)).ToArray();
        GameSettings.EnemyDistanceList = enemySetting[GameSettings.MaxDistancesListToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();

        // Invisibility settings come from their own group, independent of the group chosen above.
        Dictionary<string, object> enemyInvisibilityFeature = (Dictionary<string, object>)enemySettings[GameSettings.InvisibilityMappingToken];
        GameSettings.EnemyInvisibilitySchedule = enemyInvisibilityFeature[GameSettings.InvisibilityMappingScheduleToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();
        GameSettings.EnemyInvisibilityShowAfterScores = enemyInvisibilityFeature[GameSettings.InvisibilityMappingShowAfterScoreToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();
    }
    void GetNoAdsSettings()
    {
        Dictionary<string, object> noAdsSettings = GetFeatureProperties("NoAds", RushFeaturesValidator.ValidateNoAdsSettings);
        GameSettings.NoAdsProductId = noAdsSettings["IAP"].ToString();
    }
    void GetRewardedVideoSettings()
    {
        Dictionary<string, object> RewardedVideoSettings = GetFeatureProperties(RewardedVideoFeatureToken, RushFeaturesValidator.ValidateRewardedVideoSettings);
        GameSettings.RewardedVideoFrequency = int.Parse(RewardedVideoSettings[GameSettings.RewardedVideoFrequencyToken].ToString());
        GameSettings.RewardedVideoGemCount = int.Parse(RewardedVideoSettings[GameSettings.RewardedVideoGemCountToken].ToString());
    }
    void GetGemsSettings()
    {
        Dictionary<string, object> GemsFeature = GetFeatureProperties("GemPacks", RushFeaturesValidator.ValidateGemsSettings);

        Dictionary<string, object> GemsPack2Feature = (Dictionary<string, object>)GemsFeature["Pack1"];
        GameSettings.GemPack1Iap = GemsPack2Feature["Pack1_IAP"].ToString();
        GameSettings.GemPack1Ammount = int.Parse(GemsPack2Feature["Amount"].ToString());

        Dictionary<string, object> GemsPack2Feature1 = (Dictionary<string, object>)GemsFeature["Pack2"];
        GameSettings.GemPack2Iap = GemsPack2Feature1["Pack2_IAP"].ToString();
        GameSettings.GemPack2Ammount = int.Parse(GemsPack2Feature1["Amount"].ToString());
        // Convert.ToString with the invariant culture keeps a dot separator when the value arrives
        // as a number, and float.Parse reads it back the same way, so 0.25 stays 0.25 on a
        // comma-decimal device.
        GameSettings.BuyGemsSaveSecondItemsPercent = float.Parse(Convert.ToString(GemsPack2Feature1["DiscountPercent"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

        Dictionary<string, object> GemsPack3Feature = (Dictionary<string, object>)GemsFeature["Pack3"];
        GameSettings.GemPack3Iap = GemsPack3Feature["Pack3_IAP"].ToString();
        GameSettings.GemPack3Ammount = int.Parse(GemsPack3Feature["Amount"].ToString());
        GameSettings.BuyGemsSaveThirdItemsPercent = float.Parse(Convert.ToString(GemsPack3Feature["DiscountPercent"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }
    void GetThemeSettings()
    {
        Dictionary<string, object> themeSettings = GetFeatureProperties(ThemeSettingsFeatureToken, RushFeaturesValidator.ValidateThemeSettings);
        // Both groups are stored as raw dictionaries for later lookups.
        GameSettings.ThemesVisibility = (Dictionary<string, object>)themeSettings[GameSettings.ThemesVisibilityToken];
        GameSettings.CustomColors = (Dictionary<string, object>)themeSettings[GameSettings.CustomColorsToken];
    }

    void GetHeroesSettings()
    {
        // Stores the whole Heroes property map unparsed.
        GameSettings.Heroes = GetFeatureProperties(HeroesFeatureToken,RushFeaturesValidator.ValidateHeroesSettings);
    }
    #endregion
}
