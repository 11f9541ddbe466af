/*
 * Holds default game settings as static fields, together with the string keys under which each
 * setting is named. The fields are public and mutable, so any code can replace them.
 * EnemyController copies the array references at Init, so it reads whichever arrays are assigned
 * at that moment.
 */
using System.Collections.Generic;
using Welnora.Rush.Gameplay;

namespace Welnora.Rush.Utils
{
	public static class GameSettings
	{

		/// <summary>
		/// Several token values equal the name of the static field that carries the same setting,
		/// such as ShowRateUsAfterPlayCount.
		/// </summary>
		public const string ShowRateUsAfterPlayCountToken = "ShowRateUsAfterPlayCount";
		public const string GetAppDataIntervalToken = "GetAppDataInterval";
		public const string WatchAdIntervalToken = "WatchAdInterval";
		public const string ThemesVisibilityToken = "ThemesVisibility";
		public const string CustomColorsToken = "CustomColors";
		public const string AdBannersEnabledToken = "AdBannersEnabled";



		public static string GemPack1Iap = "com.example.versus.gempack1";
		public static int GemPack1Ammount = 500;
		public static string GemPack2Iap = "com.example.versus.gempack2";
		public static int GemPack2Ammount = 2000;
		/// <summary>
		/// The save percentages are whole-number percentages stored as floats: 25 and 50.
		/// </summary>
		public static float BuyGemsSaveSecondItemsPercent = 25;
		public static string GemPack3Iap = "com.example.versus.gempack3";
		public static int GemPack3Ammount = 5000;
		public static float BuyGemsSaveThirdItemsPercent = 50;
		public static string NoAdsProductId = "com.example.versus.noads";
		public static int ShowRateUsAfterPlayCount = 12;
		public static int GetAppDataInterval = 10;
		public static int SlowDevicePoolSize = 10;
		public static int SlowDeviceLevelsPerLoad = 4;
		public static int FastDevicePoolSize = 30;
		public static int FastDeviceLevelsPerLoad = 10;

		public static int RewardedVideoGemCount = 25;
		public static int RewardedVideoFrequency = 4;

		public const string GemDensitySliderScheduleToken = "SliderSchedule";
		public const string GemDensityBoardScheduleToken = "BoardSchedule";
		public const string LevelAvailabilityGameplayScheduleToken = "Gameplay";
		public const string LevelAvailabilityPackIndexScheduleToken = "PackIndex";
		public const string GemDensityGemCountToken = "GemCount";
		public const string GemDensity = "GemDensity";
		public const string LevelAvailability = "LevelAvailability";
		/// <summary>
		/// RewardedVideoGemCountToken and GemDensityGemCountToken both hold "GemCount", and several
		/// tokens below hold "Schedule". These keys cannot be told apart in one flat dictionary.
		/// </summary>
		public const string RewardedVideoGemCountToken = "GemCount";
		public const string RewardedVideoFrequencyToken = "Frequency";
		public const string PrizeScheduleToken = "PrizeSchedule";
		public const string PrizeValuesToken = "PrizeValues";
		/// <summary>
		/// The invisibility, gem density and level availability arrays each hold three entries.
		/// </summary>
		public static int[] EnemyInvisibilitySchedule = new int[] { 2, 2, 1 };
		public static int[] EnemyInvisibilityShowAfterScores = new int[] { 50, 30, 15 };
		public static int[] GemDensityBoardSchedule = new int[] { 5, 7, 10 };
		public static int[] GemDensityGemCountPerBoard = new int[] { 3, 4, 5 };
		public static int[] LevelAvailabilityGamePlaySchedule = new int[] { 50, 50, 100 };
		public static int[] LevelAvailabilityPackIndexSchedule = new int[] { 1, 2, 3 };
		/// <summary>
		/// EnemyController indexes this list with its speed step. That step reaches at most 9 with
		/// the ten-entry animation list, so the last two entries are not read there.
		/// </summary>
		public static int[] EnemyDistanceList = new int[] { 9, 8, 7, 6, 5, 5, 5, 5, 5, 5, 5, 5 };
		public static int[][] SliderSchedule = new int[3][] { new int[] { 3, 5 }, new int[] { 4, 7 }, new int[] { 5, 7 } };
		/// <summary>
		/// PipeSchedule has seven entries and PipeBoards has seven pairs.
		/// </summary>
		public static int[] PipeSchedule = new int[] {6, 10, 10, 10, 20, 20, 30};
		public static int[][] PipeBoards = new int[7][] { new int[] { 0, 0 }, new int[] { 0, 1 }, new int[] { 0, 2 }, new int[] { 1, 3 }, new int[] { 2, 4 }, new int[] { 2, 5 }, new int[] { 2, 9 } };

		public static float EnemyMaxDistanceLimit = 6;
		public static int EnemyJumpCountToChangeMax = 200;

		public static int IncentivizedAdGemsCount = 20;
		public static bool IsBannersAdsDisabledForSlowDevices = true;

		/// <summary>
		/// The keys run from "0" to "15" and are all set to true. The values are stored as object,
		/// so readers must cast them.
		/// </summary>
		public static Dictionary<string, object> ThemesVisibility = new Dictionary<string, object>(){
			{"0", true},
			{"1", true},
			{"2", true},
			{"3", true},
			{"4", true},
			{"5", true},
			{"6", true},
			{"7", true},
			{"8", true},
			{"9", true},
			{"10", true},
			{"11", true},
			{"12", true},
			{"13", true},
			{"14", true},
			{"15", true}
		};

		/// <summary>
		/// Only seven keys have a color, and they are not in order; any other key has no entry.
		/// </summary>
		public static Dictionary<string, object> CustomColors = new Dictionary<string, object>() {
			{"5", "#a43db1"},
			{"1", "#69790f"},
			{"4", "#a94622"},
			{"2", "#883b40"},
			{"7", "#557512"},
			{"10", "#316906"},
			{"12", "#046866"}
		};

		/// <summary>
		/// Seventeen language names are mapped to the order values 0 to 16.
		/// </summary>
		public static Dictionary<string, object> LanguageOrderDictionary = new Dictionary<string, object>() {
			{"English", 0},
			{"Spanish", 1},
			{"Korean", 2},
			{"Chinese", 3},
			{"French", 4},
			{"German", 5},
			{"Italian", 6},
			{"Portuguese", 7},
			{"PortugueseBr", 8},
			{"Armenian", 9},
			{"Danish", 10},
			{"Thai", 11},
			{"Russian", 12},
			{"Bulgarian", 13},
			{"Ukrainian", 14},
			{"Turkish", 15},
			{"Japanese", 16}
		};

		/// <summary>
		/// In EnemyController, speed steps 1 to 9 begin at the cumulative jumps 30, 50, 70, 90,
		/// 110, 150, 200, 250 and 490. At jump 1489 the step index passes the ten-entry duration
		/// list, and max speed is flagged.
		/// </summary>
		public static int[] ChasingAccelerationSchedule = new int[] { 30, 20, 20, 20, 20, 40, 50, 50, 240, 999 };
		/// <summary>
		/// Every step uses the same 0.2 delay and 0.1 duration. With these defaults, the steps
		/// change only the enemy distance.
		/// </summary>
		public static float[] ChasingDelayList = new float[] { .2f, .2f, .2f, .2f, .2f, .2f, .2f, .2f, .2f, .2f };
		public static float[] ChasingAnimDurationList = new float[] { .1f, .1f, .1f, .1f, .1f, .1f, .1f, .1f, .1f, .1f};
		public static float EnemyMaxDistanceFromHero = 8;
		/// <summary>
		/// Null by default, so readers must handle the unset case.
		/// </summary>
		public static Dictionary<string, object> Heroes = null;
		public static bool IsBugsnagDisabled = false;
		/// <summary>
		/// Both mapping defaults are pipe-separated pairs: "5|5" and "Settings1|DefaultSettings".
		/// </summary>
		public static string GameplayMappingSchedule = "5|5";
		public const string IsBugsnagDisabledToken = "BugSnagDisabled";
		public const string IsBannerDisabledToken = "BannerDisabled";

		public const string DistanceSettingsToken = "Distance";
		public const string DistanceScheduleToken = "Schedule";
		public const string MaxDistancesListToken = "MaxDistances";


		public const string SlowDevicePoolSizeToken = "SlowDevicePoolSize";
		public const string SlowDeviceLevelsPerLoadToken = "SlowDeviceLevelsPerLoad";
		public const string FastDevicePoolSizeToken = "FastDevicePoolSize";
		public const string FastDeviceLevelsPerLoadToken = "FastDeviceLevelsPerLoad";

		public const string BonusSettingGameplaySchedule = "GameplaySchedule";
		public const string BonusSettingsPipeBoards = "PipeBoards";
		public const string PipeDensity = "PipeDensity";


		public const string GemPacksToken = "GemPacks";
		public const string GemPackIapsToken = "PacksIAP";
		public const string GemPack1Token = "Pack1";
		public const string GemPack2Token = "Pack2";
		public const string GemPackPercentToken = "DiscountPercent";
		public const string GemPackAmmountToken = "Amount";

		public const string NoAdsToken = "NoAds";
		public const string NoAdsIAPIDToken = "IAP";

		public const string SpeedSettingsToken = "Speed";
		public const string SpeedSettingsAccScheduleToken = "Schedule";
		public const string SpeedSettingsAnimDurationList = "JumpDurations";
		public const string SpeedSettingsDelayList = "Delays";
		public const string EnemyInvisibleGameplayCountToken = "EnemyInvisibleGameplayCount";

		public const string GameplayMappingsToken = "GameplayMappings";
		public const string InvisibilityMappingToken = "InvisibilityMapping";
		public const string InvisibilityMappingScheduleToken = "Schedule";
		public const string InvisibilityMappingShowAfterScoreToken = "ShowAfterScore";
		public const string GameplayMappingsScheduleToken = "Schedule";
		public const string GameplayMappingsSettingGroupsToken = "SettingGroups";
		public static string GameplayMappingSettingGroups = "Settings1|DefaultSettings";
	}
}
