using System;

namespace Welnora.GamePlatform
{
    /// <summary>
    /// Signs the player in to Google Play Games and keeps the best-score leaderboard.
    /// </summary>
    public class GameAchievementManager
    {
        private static GameAchievementManager _instance;

        private GamePlatformManager _platformManager;

        public event Action<bool> GameUserAuthentication = isAuthenticated => { };

        public static GameAchievementManager Instance
        {
            get { return _instance ?? (_instance = new GameAchievementManager()); }
        }

        /// <summary>
        /// Runs once; later calls do nothing.
        /// </summary>
        public void Init()
        {
            if (_platformManager != null)
            {
                return;
            }

            _platformManager = new GooglePlayGamesPlatformManager();
            _platformManager.Authenticate(isAuthenticated => GameUserAuthentication(isAuthenticated));
        }

        public void ShowLeaderBoard()
        {
            _platformManager.ShowBestScoreLeaderboardUI();
        }

        public void AddBestScore(int score, Action<bool> done)
        {
            _platformManager.ReportBestScore(score, done);
        }
    }
}
