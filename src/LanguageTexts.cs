/*
 * Maps fixed localization keys to the current language's strings for the game's screens. Every
 * property and method passes its key to the shared static languageManager and returns what it
 * gives back, fetching anew on each read instead of caching, so text follows a language switch as
 * soon as the manager changes. The nested static classes only group keys by screen: common
 * prompts, tutorial hints, popups and character names. languageManager starts as null and has to
 * be assigned before any text is read.
 */
using UnityEngine;
using SmartLocalization;
using Welnora.Rush.Skin;

public class LanguageTexts {
	
	/// <summary>
	/// Shared by every nested class; while it is still null, any property read below throws a
	/// NullReferenceException when it calls GetTextValue.
	/// </summary>
	public static LanguageManager languageManager = null;
	
	/// <summary>
	/// Each entry pairs a private key constant with a read-only property, so callers never handle
	/// raw keys and a renamed key changes in one place.
	/// </summary>
	public static class Common {
		private const string CommonVS = "Common_VS";
		/// <summary>
		/// The key is looked up on every read, so a stored copy of the returned string keeps the
		/// language active at that moment.
		/// </summary>
		public static string VS { get { return languageManager.GetTextValue (CommonVS); } }

		private const string CommonLoadingTitleToken = "Common_LoadingTitle";
		public static string LoadingTitle { get { return languageManager.GetTextValue (CommonLoadingTitleToken); } }

		private const string CommonShareMessageToken = "Common_ShareMessage";
		public static string ShareMessage { get { return languageManager.GetTextValue (CommonShareMessageToken); } }

		private const string CommonRateMessageToken = "Common_RateMessage";
		public static string RateMessage { get { return languageManager.GetTextValue (CommonRateMessageToken); } }

		private const string CommonRateTitleToken = "Common_RateTitle";
		/// <summary>
		/// These three rating prompts repeat the class prefix in their property names, so callers
		/// write Common.CommonRateTitle and so on.
		/// </summary>
		public static string CommonRateTitle { get { return languageManager.GetTextValue (CommonRateTitleToken); } }

		private const string CommonRateNoThanksToken = "Common_RateNoThanks";
		public static string CommonRateNoThanks { get { return languageManager.GetTextValue (CommonRateNoThanksToken); } }

		private const string CommonRateNowToken = "Common_RateNow";
		public static string CommonRateNow { get { return languageManager.GetTextValue (CommonRateNowToken); } }

		/// <summary>
		/// The key and the property name differ; callers go by the property, while the language
		/// data must hold the key as written here.
		/// </summary>
		private const string CommonItemsAreRestoredToken = "Common_RestoreIAP";
		public static string CommonItemsAreRestored { get { return languageManager.GetTextValue (CommonItemsAreRestoredToken); } }

		private const string CommonItemsRestoreCloseToken = "Common_RestoreClose";
		public static string CommonItemsRestoreClose { get { return languageManager.GetTextValue (CommonItemsRestoreCloseToken); } }
	}

	/// <summary>
	/// Hints shown while the player learns controls and level types, each resolved like the Common
	/// entries.
	/// </summary>
	public static class TutorialTexts {
		private const string TapRightSideToken = "Tutorial_TapRightSide";
		public static string TapRightSide { get { return languageManager.GetTextValue (TapRightSideToken); } }

		private const string TapLeftSideToken = "Tutorial_TapLeftSide";
		public static string TapLeftSide { get { return languageManager.GetTextValue (TapLeftSideToken); } }

		private const string TapToPlayToken = "Tutorial_TapToPlay";
		public static string TapToPlay { get { return languageManager.GetTextValue (TapToPlayToken); } }

		private const string RunMessageToken = "Tutorial_RunMessage";
		public static string RunMessage { get { return languageManager.GetTextValue (RunMessageToken); } }

		/// <summary>
		/// The last three properties carry a Text suffix and keep the underscore from their keys,
		/// unlike the earlier ones in this class.
		/// </summary>
		private const string Tutorial_BonusLevelToken = "Tutorial_BonusLevel";
		public static string Tutorial_BonusLevelText { get { return languageManager.GetTextValue (Tutorial_BonusLevelToken); } }

		private const string Tutorial_ObstaclesToken = "Tutorial_Obstacles";
		public static string Tutorial_ObstaclesText { get { return languageManager.GetTextValue (Tutorial_ObstaclesToken); } }

		private const string Tutorial_EnemyToken = "Tutorial_Enemy";
		public static string Tutorial_EnemyText { get { return languageManager.GetTextValue (Tutorial_EnemyToken); } }
	}

	/// <summary>
	/// Keys here share a Popup prefix naming their popup, and the comments inside split the entries
	/// by that popup.
	/// </summary>
	public static class PopupTexts {
		// Settings
		private const string SettingsTitleToken = "PopupSettings_Title";
		public static string SettingsTitle  { get { return languageManager.GetTextValue (SettingsTitleToken); } }

		// Skin Preview
		private const string SkinPreviewUnlockedOutOfToken = "PopupSkinPreview_UnlockedOutOf";
		/// <summary>
		/// Returned as stored in the language data; filling in any counts is left to the caller.
		/// </summary>
		public static string SkinPreviewUnlockedOutOf { get { return languageManager.GetTextValue (SkinPreviewUnlockedOutOfToken); } }

		private const string SkinPreviewProcessingToken = "PopupSkinPreview_Processing";
		public static string SkinPreviewProcessing { get { return languageManager.GetTextValue (SkinPreviewProcessingToken); } }

		private const string SkinPreviewLikeWelnoraToken = "PopupSkinPreview_LikeWelnora";
		public static string SkinPreviewLikeWelnora { get { return languageManager.GetTextValue (SkinPreviewLikeWelnoraToken); } }

		private const string SkinPreviewLikeTelbetorToken = "PopupSkinPreview_LikeTelbetor";
		public static string SkinPreviewLikeTelbetor { get { return languageManager.GetTextValue (SkinPreviewLikeTelbetorToken); } }

		private const string SkinPreviewFollowTelbetorToken = "PopupSkinPreview_FollowTelbetor";
		public static string SkinPreviewFollowTelbetor { get { return languageManager.GetTextValue (SkinPreviewFollowTelbetorToken); } }

		private const string SkinPreviewFollowWelnoraToken = "PopupSkinPreview_FollowWelnora";
		public static string SkinPreviewFollowWelnora { get { return languageManager.GetTextValue (SkinPreviewFollowWelnoraToken); } }

		private const string SkinPreviewLikeButtonToken = "PopupSkinPreview_BtnLike";
		public static string SkinPreviewLikeButton { get { return languageManager.GetTextValue (SkinPreviewLikeButtonToken); } }

		private const string SkinPreviewFollowButtonToken = "PopupSkinPreview_BtnFollow";
		public static string SkinPreviewFollowButton { get { return languageManager.GetTextValue (SkinPreviewFollowButtonToken); } }

		private const string PopupSkinPreviewPlayToken = "PopupSkinPreview_Play";
		public static string SkinPreviewPlay { get { return languageManager.GetTextValue (PopupSkinPreviewPlayToken); } }

		/// <summary>
		/// This constant lacks the Token suffix used elsewhere but is used the same way.
		/// </summary>
		private const string PopupSkinPreviewNotAvailable = "PopupSkinPreview_NotAvailable";
		public static string SkinPreviewNotAvailable { get { return languageManager.GetTextValue (PopupSkinPreviewNotAvailable); } }

		// BuyGems
		private const string BuyGemsTitleToken = "PopupBuyGems_Title";
		public static string BuyGemsTitle  { get { return languageManager.GetTextValue (BuyGemsTitleToken); } }

		private const string BuyGemsSaveToken = "PopupBuyGems_Discount";
		public static string BuyGemsSave  { get { return languageManager.GetTextValue (BuyGemsSaveToken); } }

		//no ads purchase text
		private const string BuyGemsNoAdsTextToken = "PopupBuyGems_Notification";
		/// <summary>
		/// Its key sits under the BuyGems popup, so this text is edited with the other gem purchase
		/// entries.
		/// </summary>
		public static string BuyGemsNoAdsText  { get { return languageManager.GetTextValue (BuyGemsNoAdsTextToken); } }

		private const string BuyGemsTxtGemsToken = "PopupBuyGems_Gems";
		public static string BuyGemsTxtGems  { get { return languageManager.GetTextValue (BuyGemsTxtGemsToken); } }

		// Level End
		private const string LevelEndBestScoreToken = "PopupLevelEnd_BestScore";
		public static string LevelEndBest  { get { return languageManager.GetTextValue (LevelEndBestScoreToken); } }

		private const string LevelEndTapToReplayToken = "PopupLevelEnd_TapToReplay";
		public static string LevelEndTapToReplay  { get { return languageManager.GetTextValue (LevelEndTapToReplayToken); } }
		
		private const string LevelEndNewHighscoreToken = "PopupLevelEnd_NewHighscore";
		public static string LevelEndNewHighscore  { get { return languageManager.GetTextValue (LevelEndNewHighscoreToken); } }
		
		private const string LevelEndEarnFreeGemsToken = "PopupLevelEnd_EarnGems";
		public static string LevelEndEarnFreeGems  { get { return languageManager.GetTextValue (LevelEndEarnFreeGemsToken); } }

		private const string LevelEndGemHeapMessageToken = "PopupLevelEnd_ThanksMessage";
		public static string LevelEndGemHeapMessage  { get { return languageManager.GetTextValue (LevelEndGemHeapMessageToken); } }

		/// <summary>
		/// Listed after the level end entries, but its key belongs to the languages popup.
		/// </summary>
		private const string LanguageTitleToken = "PopupLanguages_Title";
		public static string LanguageTitle  { get { return languageManager.GetTextValue (LanguageTitleToken); } }
	}

	/// <summary>
	/// Character names have no fixed properties: the key is built at call time from a prefix and
	/// the skin id, so each new skin needs matching entries in the language data.
	/// </summary>
	public static class Characters {
		private const string Char = "Hero_";
		private const string CharAlt = "HeroAlt_";

		public static string GetCharacterName (SkinId skinId) {
			// The key is Hero_ followed by skinId.ToString(), so whatever that string is for a
			// skin must appear after the prefix in the language data.
			return languageManager.GetTextValue(Char + skinId.ToString ());  
		}

		/// <summary>
		/// Same lookup as GetCharacterName with the HeroAlt_ prefix, so each skin needs a second
		/// key for its alternate name.
		/// </summary>
		public static string GetCharacterAlterName (SkinId skinId) {
			return languageManager.GetTextValue(CharAlt + skinId.ToString ()); 
		}
	}
}
