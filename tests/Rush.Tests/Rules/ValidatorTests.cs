// RushFeaturesValidator: each settings section passes only when every field the game reads is there
// and parses; a failure is reported to Bugsnag under the section's name.
using System;
using System.Collections.Generic;
using JalteVex.Utils.Json;
using Newtonsoft.Json;
using UnityEngine;
using Welnora.Rush;
using Xunit;

namespace Rush.Tests.Rules
{
    /// <summary>
    /// Feeds each RushFeaturesValidator method a small JSON section and checks both its verdict and
    /// that a failure leaves exactly one matching error in EngineHost.Errors. Validators maps the
    /// section names used in the cases to the methods. Parse turns the single-quoted test JSON into
    /// nested dictionaries, and SaltrTests reuses it for feature properties. The error list is
    /// cleared before each case, so counts start from zero.
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// Each key must be the name the validator writes before ValidationFailed, because the
        /// assertion searches for that text.
        /// </summary>
        static readonly Dictionary<string, Func<Dictionary<string, object>, bool>> Validators = new Dictionary<string, Func<Dictionary<string, object>, bool>>
        {
            ["LanguageSettings"] = RushFeaturesValidator.ValidateLanguageSettings,
            ["LevelSettings"] = RushFeaturesValidator.ValidateLevelSettings,
            ["GameSettings"] = RushFeaturesValidator.ValidateGameSettings,
            ["CommonSettings"] = RushFeaturesValidator.ValidateCommonSettings,
            ["EnemySettings"] = RushFeaturesValidator.ValidateEnemySettings,
            ["NoAdsSettings"] = RushFeaturesValidator.ValidateNoAdsSettings,
            ["RewardedVideoSettings"] = RushFeaturesValidator.ValidateRewardedVideoSettings,
            ["GemsSettings"] = RushFeaturesValidator.ValidateGemsSettings,
            ["ThemeSettings"] = RushFeaturesValidator.ValidateThemeSettings,
            ["HeroesSettings"] = RushFeaturesValidator.ValidateHeroesSettings,
            ["BonusSettings"] = RushFeaturesValidator.ValidateBonusSettings
        };

        public static Dictionary<string, object> Parse(string json)
        {
            // Every single quote becomes a double quote, so test JSON cannot hold a literal
            // apostrophe.
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json.Replace('\'', '"'), new SLTNestedDictionaryConverter());
        }

        /// <summary>
        /// The cases fix these rules. Pipe lists must match in length and have no empty item ('1|'
        /// fails). LanguageOrder values must be integers, and duplicates pass. 'TRUE' passes as a
        /// boolean but '1' does not. Each slider range needs two ends ('8' fails), while a pipe
        /// group may have more ('4-5-6'). Frequency must be whole, but a discount may be
        /// fractional. Each enemy group needs lists as long as its Schedule and must exist under
        /// the name it is mapped by, yet InvisibilityMapping's '2|2' passes against one score.
        /// </summary>
        [Theory]
        [InlineData("LanguageSettings", "{'LanguageOrder':{'English':0,'Spanish':0}}", true)]
        [InlineData("LanguageSettings", "{'Order':{'English':0}}", false)]
        [InlineData("LanguageSettings", "{'LanguageOrder':{'English':'first'}}", false)]
        [InlineData("LevelSettings", "{'LevelAvailability':{'Gameplay':'1|5|12','PackIndex':'0|1|2'}}", true)]
        [InlineData("LevelSettings", "{'LevelAvailability':{'Gameplay':'1|5','PackIndex':'0'}}", false)]
        [InlineData("LevelSettings", "{'LevelAvailability':{'Gameplay':'1|','PackIndex':'0|1'}}", false)]
        [InlineData("GameSettings", "{'GemDensity':{'BoardSchedule':'5|7','GemCount':'3|4'},'SliderSchedule':'3-10|8-20'}", true)]
        [InlineData("GameSettings", "{'GemDensity':{'BoardSchedule':'5|7','GemCount':'3'},'SliderSchedule':'3-10'}", false)]
        [InlineData("GameSettings", "{'GemDensity':{'BoardSchedule':'5','GemCount':'3'},'SliderSchedule':'3-10|8'}", false)]
        [InlineData("CommonSettings", "{'CommonSettings':{'ShowRateUsAfterPlayCount':3,'BugSnagDisabled':'TRUE','BannerDisabled':false,'GetAppDataInterval':5},"
            + "'LevelPoolsSettings':{'SlowDevicePoolSize':1,'SlowDeviceLevelsPerLoad':1,'FastDevicePoolSize':1,'FastDeviceLevelsPerLoad':1}}", true)]
        [InlineData("CommonSettings", "{'CommonSettings':{'ShowRateUsAfterPlayCount':3,'BugSnagDisabled':'1','BannerDisabled':false,'GetAppDataInterval':5},"
            + "'LevelPoolsSettings':{'SlowDevicePoolSize':1,'SlowDeviceLevelsPerLoad':1,'FastDevicePoolSize':1,'FastDeviceLevelsPerLoad':1}}", false)]
        [InlineData("EnemySettings", "{'GameplayMappings':{'Schedule':'5','SettingGroups':'A'},'A':{'Schedule':'1|2','Delays':'0.5|0.2','JumpDurations':'0.1|0.1',"
            + "'MaxDistances':'9|8'},'InvisibilityMapping':{'Schedule':'2|2','ShowAfterScore':'50'}}", true)]
        [InlineData("EnemySettings", "{'GameplayMappings':{'Schedule':'5','SettingGroups':'A|B'},'A':{'Schedule':'1','Delays':'0.5','JumpDurations':'0.1',"
            + "'MaxDistances':'9'},'B':{'Schedule':'1','Delays':'0.5','JumpDurations':'0.1','MaxDistances':'9'},'InvisibilityMapping':{'Schedule':'2','ShowAfterScore':'50'}}", false)]
        [InlineData("EnemySettings", "{'GameplayMappings':{'Schedule':'5','SettingGroups':'B'},'A':{'Schedule':'1','Delays':'0.5','JumpDurations':'0.1',"
            + "'MaxDistances':'9'},'InvisibilityMapping':{'Schedule':'2','ShowAfterScore':'50'}}", false)]
        [InlineData("EnemySettings", "{'GameplayMappings':{'Schedule':'5','SettingGroups':'A'},'A':{'Schedule':'1|2','Delays':'0.5','JumpDurations':'0.1|0.1',"
            + "'MaxDistances':'9|8'},'InvisibilityMapping':{'Schedule':'2','ShowAfterScore':'50'}}", false)]
        [InlineData("NoAdsSettings", "{'IAP':''}", true)]
        [InlineData("NoAdsSettings", "{'Iap':'x'}", false)]
        [InlineData("RewardedVideoSettings", "{'Frequency':4,'GemCount':25}", true)]
        [InlineData("RewardedVideoSettings", "{'Frequency':2.5,'GemCount':25}", false)]
        [InlineData("GemsSettings", "{'Pack1':{'Pack1_IAP':'a','Amount':1},'Pack2':{'Pack2_IAP':'b','Amount':2,'DiscountPercent':2.5},"
            + "'Pack3':{'Pack3_IAP':'c','Amount':3,'DiscountPercent':5}}", true)]
        [InlineData("GemsSettings", "{'Pack1':{'Pack1_IAP':'a','Amount':1},'Pack2':{'Pack1_IAP':'b','Amount':2,'DiscountPercent':2},"
            + "'Pack3':{'Pack3_IAP':'c','Amount':3,'DiscountPercent':5}}", false)]
        [InlineData("ThemeSettings", "{'ThemesVisibility':{'0':true,'old':false},'CustomColors':{'0':'#GGGGGG'}}", true)]
        [InlineData("ThemeSettings", "{'ThemesVisibility':{},'CustomColors':{}}", false)]
        [InlineData("ThemeSettings", "{'ThemesVisibility':{'new':true},'CustomColors':{}}", false)]
        [InlineData("ThemeSettings", "{'ThemesVisibility':{'0':true},'CustomColors':{'0':'#FF88'}}", false)]
        [InlineData("HeroesSettings", "{'A':{'Index':0,'Status':'Reversed','FBLikeReward':'Welnora','GemPrice':'free'},'B':{'Index':1,'Status':'Removed','Tags':'x|y'}}", true)]
        [InlineData("HeroesSettings", "{}", false)]
        [InlineData("HeroesSettings", "{'A':{'Index':0,'Status':'Locked'}}", false)]
        [InlineData("HeroesSettings", "{'A':{'Index':0,'Status':'Normal','TwitterFollowReward':'ketchapp'}}", false)]
        [InlineData("HeroesSettings", "{'A':{'Index':0,'Status':'Normal','GemPrice':'free'}}", false)]
        [InlineData("BonusSettings", "{'PipeDensity':{'GameplaySchedule':'1|10','PipeBoards':'2-3|4-5-6'}}", true)]
        [InlineData("BonusSettings", "{'PipeDensity':{'GameplaySchedule':'1|10','PipeBoards':'2-3'}}", false)]
        [InlineData("BonusSettings", "{'PipeDensity':{'GameplaySchedule':'1','PipeBoards':'2-x'}}", false)]
        public void SectionPassesOnlyWhenEveryFieldParses(string section, string json, bool valid)
        {
            // EngineHost.Errors is shared static state that the SaltrTests cases also fill.
            EngineHost.Errors.Clear();

            // Theme keys need at least one numeric key ('old' beside '0' passes, 'new' alone
            // fails), and '#GGGGGG' passes where '#FF88' fails. A hero's Status may be Reversed or
            // Removed but not Locked, and extra keys that pass with Reversed fail with Normal.
            // Each gem pack must name its own IAP key, and NoAds needs the exact key IAP, even
            // when its value is empty.
            Assert.Equal(valid, Validators[section](Parse(json)));

            string report = section + "ValidationFailed";
            // A failure must be reported exactly once, not once per bad field, and a pass leaves
            // no report.
            Assert.Equal(valid ? 0 : 1, EngineHost.Errors.FindAll(e => e.Contains(report)).Count);
        }
    }
}
