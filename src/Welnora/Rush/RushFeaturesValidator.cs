//-----------------------------
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Welnora.Rush.Utils;
//-----------------------------

namespace Welnora.Rush
{
    /// <summary>
    /// Checks that each section of a downloaded settings tree has the keys and value formats the
    /// game reads, and keeps none of the parsed values. The tree is held as nested string-keyed
    /// dictionaries. Every method starts from true and turns false when parallel lists differ in
    /// length or a value breaks a format rule. Any missing key, failed cast or failed parse throws
    /// into a catch that also turns the result false. A failed check sends one Bugsnag report named
    /// after the section before the bool is returned. The methods share no state, so they can be
    /// called in any order.
    /// </summary>
    public static class RushFeaturesValidator
    {
        #region Settings Validation Methods

        public static bool ValidateLanguageSettings(Dictionary<string, object> languageSettings)
        {
            var validationSuccess = true;

            // ----  dictionary variables for code optimization  ----
            // none
            // -------------------------------------------------------

            try
            {
                // This null check makes a null argument fail directly; the other methods reach the
                // same result through the NullReferenceException their catch absorbs.
                if(languageSettings != null && languageSettings.ContainsKey(RushSaltr.LanguageOrderGroupToken))
                {
                    // The order group must itself be a nested dictionary; any other value type
                    // throws InvalidCastException and lands in the catch.
                    var langOrder = (Dictionary<string, object>)languageSettings[RushSaltr.LanguageOrderGroupToken];

                 // Only the values are checked, and each must read as an integer; an empty order
                 // dictionary passes because the loop never runs.
                 foreach (var order in langOrder.Values) { int.Parse(order.ToString()); }
                }
                else {
                    validationSuccess = false;
                   }

            }
            catch
            {
                validationSuccess = false;
            }

            // There is one report per call even when several checks failed, so the message names
            // the section but not the key at fault.
            if (!validationSuccess) Bugsnag.Notify(new Exception("LanguageSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateLevelSettings(Dictionary<string, object> levelSettings)
        {
            var validationSuccess = true;

            try
            {
                // ----  dictionary variables for code optimization  ----
                var availSettings = (Dictionary<string, object>)levelSettings[GameSettings.LevelAvailability];
                // Both schedules are pipe-separated integer lists; an empty string splits into one
                // empty entry, which int.Parse rejects, so an empty schedule fails.
                var levelsIDs = availSettings[GameSettings.LevelAvailabilityGameplayScheduleToken].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
                // The two lists pair up by position, so "0|5|9" with "1|1|2" passes, while "0|5"
                // with "1|1|2" fails the length check below.
                var packsIDs = availSettings[GameSettings.LevelAvailabilityPackIndexScheduleToken].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
                // -------------------------------------------------------

                if (levelsIDs.Length != packsIDs.Length) validationSuccess = false;
            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("LevelSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateGameSettings(Dictionary<string, object> gameSettings)
        {
            var validationSuccess = true;

            try
            {
                // ----  dictionary variables for code optimization  ----  
                var denSettings = (Dictionary<string, object>)gameSettings[GameSettings.GemDensity];
                // Board schedule and gem counts follow the same pairing: each board index needs a
                // matching gem count at the same position.
                var denBoards = denSettings[GameSettings.GemDensityBoardScheduleToken].ToString().Split('|').Select(arc => int.Parse(arc)).ToArray();
                var denGems = denSettings[GameSettings.GemDensityGemCountToken].ToString().Split('|').Select(arc => int.Parse(arc)).ToArray();
                // -------------------------------------------------------

                if (denBoards.Length != denGems.Length) validationSuccess = false;
                // SliderSchedule is read by a literal key; each pipe-separated entry is a
                // dash-separated integer pair, as in "1-3|4-8".
                var sliderSchedule = gameSettings["SliderSchedule"].ToString().Split('|').Select(rs => rs.Split('-').Select(arc => int.Parse(arc)).ToArray()).ToArray();
                // Array.ForEach cannot return a result, so an entry with other than two parts
                // throws and the catch turns that into failure; "1-2-3" fails here, while "x-2"
                // already fails in the parse above.
                Array.ForEach(sliderSchedule, ss => { if (ss.Length != 2) throw new Exception(); });

            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("GameSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateCommonSettings(Dictionary<string, object> commonSettings)
        {
            var validationSuccess = true;

            try
            {
                // ----  dictionary variables for code optimization  ----
                var commonSettingsFeature = (Dictionary<string, object>)commonSettings[RushSaltr.CommonSettingsToken];

                // Only parseability is checked; no parsed value is compared with a range, so a
                // zero or negative count still passes.
                var rateShowFreq = int.Parse(commonSettingsFeature[GameSettings.ShowRateUsAfterPlayCountToken].ToString());

                // bool.Parse accepts "true" or "false" in any letter case; values such as "1" or
                // "yes" throw.
                var bugsnagDisabled = bool.Parse(commonSettingsFeature[GameSettings.IsBugsnagDisabledToken].ToString());
                var bannerDisabled = bool.Parse(commonSettingsFeature[GameSettings.IsBannerDisabledToken].ToString());

                var getAppDataInterval = int.Parse(commonSettingsFeature[GameSettings.GetAppDataIntervalToken].ToString());

                // The pool settings sit beside the common group at the top level of
                // commonSettings, not inside it.
                var availPoolsSettings = (Dictionary<string, object>)commonSettings[RushSaltr.LevelPoolsSettingsToken];

                // Slow and fast devices each need both a pool size and a levels-per-load integer;
                // any of the four missing fails the whole section.
                var slDevicePoolSize = int.Parse(availPoolsSettings[GameSettings.SlowDevicePoolSizeToken].ToString());
                var slDeviceLevelsPerLoad = int.Parse(availPoolsSettings[GameSettings.SlowDeviceLevelsPerLoadToken].ToString());

                var fsDevicePoolSize = int.Parse(availPoolsSettings[GameSettings.FastDevicePoolSizeToken].ToString());
                var fsDeviceLevelsPerLoad = int.Parse(availPoolsSettings[GameSettings.FastDeviceLevelsPerLoadToken].ToString());
                // -------------------------------------------------------
            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("CommonSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateEnemySettings(Dictionary<string, object> enemySettings)
        {
            var validationSuccess = true;

            try
            {
                // ----  dictionary variables for code optimization  ----
                var basicSettings = (Dictionary<string, object>)enemySettings[GameSettings.GameplayMappingsToken];
                // Each schedule entry must be an integer, and its count must match the number of
                // group names read next.
                var basicScheduleSequence = basicSettings[GameSettings.GameplayMappingsScheduleToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();
                // Group names stay strings because each one is looked up below as a key of
                // enemySettings itself.
                var basicGroupsSequence = basicSettings[GameSettings.GameplayMappingsSettingGroupsToken].ToString().Split('|');
                // -------------------------------------------------------

                if (basicScheduleSequence.Length != basicGroupsSequence.Length) validationSuccess = false;

                // A length mismatch above does not stop the loop, so every named group is still
                // visited and a missing group still fails through the catch.
                foreach (var group in basicGroupsSequence)
                {
                    // A group name that appears twice in the sequence is checked twice.
                    var settings = (Dictionary<string, object>)enemySettings[group];

                    // Acceleration schedule entries are integers, in the same pipe-separated form
                    // as the other lists.
                    var schedule = settings[GameSettings.SpeedSettingsAccScheduleToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();

                    // Decimals are read with a dot on every device, so "0.5" parses where the
                    // culture's separator is a comma too.
                    var delays = settings[GameSettings.SpeedSettingsDelayList].ToString().Split('|').Select(sl => float.Parse(sl, CultureInfo.InvariantCulture)).ToArray();
                    // Within one group the four lists pair up by index: schedule "0|10" with
                    // delays "0.5|0.4", durations "0.2|0.2" and distances "3|4" passes, while
                    // dropping one distance fails.
                    var jumpDurations = settings[GameSettings.SpeedSettingsAnimDurationList].ToString().Split('|').Select(sl => float.Parse(sl, CultureInfo.InvariantCulture)).ToArray();
                    var distances = settings[GameSettings.MaxDistancesListToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();

                    // The chained comparisons force all four lengths to be equal.
                    if ((schedule.Length != delays.Length) || (delays.Length != jumpDurations.Length) || (jumpDurations.Length != distances.Length))
                        validationSuccess = false;
                }

                // The invisibility mapping must be present as a nested dictionary even though none
                // of its values is compared.
                var invisibilityMap = (Dictionary<string, object>)enemySettings[GameSettings.InvisibilityMappingToken];
                // Only the schedule entries are parsed as integers.
                var invisibilityScheduleSequence = invisibilityMap[GameSettings.InvisibilityMappingScheduleToken].ToString().Split('|').Select(accs => int.Parse(accs)).ToArray();
                // The show-after-score entries are only split, so any text passes, and their count
                // is not compared with the schedule's.
                var invisibilityShowScoresSequence = invisibilityMap[GameSettings.InvisibilityMappingShowAfterScoreToken].ToString().Split('|');

            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("EnemySettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateNoAdsSettings(Dictionary<string, object> noAdsSettings)
        {
            var validationSuccess = true;

            // ----  dictionary variables for code optimization  ----  
            // none
            // -------------------------------------------------------

            try
            {
                // The identifier key must be present with a non-null value; any value type passes
                // because only ToString is called.
                var IAPid = noAdsSettings["IAP"].ToString();
            }
            catch 
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("NoAdsSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateRewardedVideoSettings(Dictionary<string, object> rewardedVideoSettings)
        {
            var validationSuccess = true;

            // ----  dictionary variables for code optimization  ----  
            // none
            // -------------------------------------------------------

            try
            {
                // Frequency and gem count must both read as integers; no range is enforced, so
                // zero passes.
                var frequency = int.Parse(rewardedVideoSettings[GameSettings.RewardedVideoFrequencyToken].ToString());
                var videobonus = int.Parse(rewardedVideoSettings[GameSettings.RewardedVideoGemCountToken].ToString());
            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("RewardedVideoSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateGemsSettings(Dictionary<string, object> gemsSettings)
        {
            var validationSuccess = true;

            try {
                // ----  dictionary variables for code optimization  ----
                Dictionary<string, object> fGem = (Dictionary<string, object>)gemsSettings["Pack1"];
                 string fIAP = fGem["Pack1_IAP"].ToString();
                 int fAmnt = int.Parse(fGem["Amount"].ToString());

                Dictionary<string, object> sGem = (Dictionary<string, object>)gemsSettings["Pack2"];
                    string sIAP = sGem["Pack2_IAP"].ToString();
                    int sAmnt = int.Parse(sGem["Amount"].ToString());
                    // Convert.ToString with the invariant culture turns a boxed number such as
                    // 12.5 into "12.5" on every device, and parsing with the same culture keeps
                    // the dot; Pack1 carries no discount to check.
                    float secondDCNT = float.Parse(Convert.ToString(sGem["DiscountPercent"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                Dictionary<string, object> tGem = (Dictionary<string, object>)gemsSettings["Pack3"];
                    string tIAP = tGem["Pack3_IAP"].ToString();
                    int tAmnt = int.Parse(tGem["Amount"].ToString());
                    float thirdDCNT = float.Parse(Convert.ToString(tGem["DiscountPercent"], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                // -------------------------------------------------------
            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("GemsSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateThemeSettings(Dictionary<string, object> themeSettings)
        {
            var validationSuccess = true;

            try
            {
                // ----  dictionary variables for code optimization  ----
                Dictionary<string, object> themesVisibility = (Dictionary<string, object>)themeSettings[GameSettings.ThemesVisibilityToken];
                // -------------------------------------------------------

                if (themesVisibility.Keys.Count == 0) validationSuccess = false;

                // Every visibility value must be a real bool, so a string "true" fails the cast.
                // Only keys marked true must be integer theme ids, so { "3": true, "old": false }
                // passes.
                foreach (string key in themesVisibility.Keys)
                {
                    var value = (bool)themesVisibility[key];
                    if (value) int.Parse(key);
                }

                // The custom colors dictionary must exist, but it may be empty; its keys are not
                // checked.
                Dictionary<string, object> customColors = (Dictionary<string, object>)themeSettings[GameSettings.CustomColorsToken];

                foreach (string key in customColors.Keys)
                {
                    string colorKey = customColors[key].ToString();
                    // Only the leading '#' and a total length of seven are checked, so "#1A2B3C"
                    // passes and "#FFF" fails; the six characters after '#' are not tested as hex
                    // digits.
                    if (!colorKey.StartsWith("#") || colorKey.Length != 7) validationSuccess = false;
                }

            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("ThemeSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateHeroesSettings(Dictionary<string, object> heroSettings)
        {
            var validationSuccess = true;

            // These are the two accepted reward names, compared by List.Contains with exact,
            // case-sensitive string equality.
            List<string> constReward = new List<string> { "Ketchapp", "Welnora" };

            try
            {
                // Every top-level entry is treated as a hero and must be a nested dictionary with
                // an integer Index and a Status.
                foreach (string key in heroSettings.Keys)
                {
                    Dictionary<string, object> heroData = (Dictionary<string, object>)heroSettings[key];
                    int index = int.Parse(heroData["Index"].ToString());

                    string fbLikeReward = null;
                    // Reward keys are optional, but when present their value must be one of
                    // constReward.
                    if (heroData.ContainsKey("FBLikeReward"))
                    {
                        fbLikeReward = heroData["FBLikeReward"].ToString();
                        if (!constReward.Contains(fbLikeReward)) validationSuccess = false;
                    }


                    string twitterFollowReward = null;
                    if (heroData.ContainsKey("TwitterFollowReward"))
                    {
                        twitterFollowReward = heroData["TwitterFollowReward"].ToString();
                        if (!constReward.Contains(twitterFollowReward)) validationSuccess = false;
                    }

                    // A missing Status throws into the catch; the switch below accepts only the
                    // four listed spellings.
                    string status = heroData["Status"].ToString();
                    switch (status)
                    {
                        case "Reversed": break;
                        case "Disabled": break;
                        case "Removed": break;
                        case "Normal": break;
                        default: validationSuccess = false; break;
                    }

                    // GemPrice is parsed only for heroes without an FBLikeReward entry, so a hero
                    // with both keys passes even when its price is not a number.
                    if (fbLikeReward == null && heroData.ContainsKey("GemPrice"))
                    {
                        int priceData = int.Parse(heroData["GemPrice"].ToString());
                    }

                    if (heroData.ContainsKey("Tags"))
                    {
                        // Splitting cannot fail, so Tags only needs a non-null value.
                        string[] tagsData = heroData["Tags"].ToString().Split('|');
                    }
                }

                // This runs after the loop, so an empty hero set skips every iteration and fails
                // here.
                if (heroSettings.Keys.Count == 0) validationSuccess = false;
            }
            catch(Exception)
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("HeroesSettingsValidationFailed"));

            return validationSuccess;
        }

        public static bool ValidateBonusSettings(Dictionary<string, object> bonusSettings) 
        {
            var validationSuccess = true;

            try
            {
                // ----  dictionary variables for code optimization  ----
                Dictionary<string,object> density = (Dictionary<string,object>)bonusSettings[GameSettings.PipeDensity];
                // Board schedule entries are integers, one per density entry.
                int[] boardsData = density[GameSettings.BonusSettingGameplaySchedule].ToString().Split('|').Select(rc => int.Parse(rc)).ToArray();
                // Each density entry is a dash-separated integer group of any size; GetLength(0)
                // on this jagged array is its outer length, so "1|5" with "2-3|4" passes, since
                // inner sizes are not compared.
                int[][] densityData = density[GameSettings.BonusSettingsPipeBoards].ToString().Split('|').Select(rc => rc.Split('-').Select(rcn => int.Parse(rcn)).ToArray()).ToArray();
                // -------------------------------------------------------

                if (boardsData.Length != densityData.GetLength(0)) validationSuccess = false; 
            }
            catch
            {
                validationSuccess = false;
            }

            if (!validationSuccess) Bugsnag.Notify(new Exception("BonusSettingsValidationFailed"));

            return validationSuccess;
        }

        #endregion
    }
}
