/*
 * Formats the localized share template with the score as {0} and a newline plus the store link as
 * {1}, then shares a screenshot with that text and link.
 */
namespace Welnora.Rush.Managers
{
	using Utils;

	public class SharingManager
	{
		public static void ShareScreenshot(int score)
		{
			string shareMessage = LanguageTexts.Common.ShareMessage;
			string playUrl = GetUrl();
			string message = string.Format(shareMessage, score, "\n"+playUrl);
			UserActivity.Instance.ShareScreenshot(message, playUrl);
		}

		private static string GetUrl()
		{						
			string url = string.Empty;
			
			url = "http://play.google.com/store/apps/details?id=com.example.versusrun";
			
			return url;
		}
	}
}
