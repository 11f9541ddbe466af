/*
 * Keeps the current score and a best score that is read once from PlayerPrefs in the static
 * constructor and written back when beaten; gem balance and gem grants go straight to
 * SoomlaScript.
 */
namespace Welnora.Rush.Managers
{
	using UnityEngine;
	using Assets.Scripts.Soomla;

	public class ScoreManager
	{
		private const string BestScoreKey = "BestScore";

		private static int _bestScore;
		
		static ScoreManager()
		{
			_bestScore = PlayerPrefs.GetInt(BestScoreKey, 0);
		}

		public static int BestScore
		{
			get { return _bestScore; }
		}

		public static int GemsBalance
		{
			get { return SoomlaScript.Instance.GetGemBalance(); }
		}

		public static int Score 
		{
			get; private set; 
		}

		public static void SetScore(int score)
		{
			Score = score;
			// Only a strictly higher score is saved, so ties cause no write.
			if (score > _bestScore)
			{
				_bestScore = score;
				PlayerPrefs.SetInt(BestScoreKey, _bestScore);
			}
		}

		public static void GiveCollectedGems(int collectedGemCount)
		{
			SoomlaScript.Instance.GiveGems(collectedGemCount);
		}
	}
}
