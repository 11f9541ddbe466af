/*
 * Leaderboard access behind one virtual API. The base class's methods are empty, so its callbacks
 * never run and nothing is reported or shown. The Google Play subclass activates the Play Games
 * platform when it is constructed and forwards each call to it. The best-score methods pass a
 * fixed leaderboard id to the general score and leaderboard methods.
 */
using System;
using GooglePlayGames;

namespace Welnora.GamePlatform
{
    /// <summary>
    /// Empty default implementation: it ignores every call and never invokes the callbacks it
    /// receives.
    /// </summary>
    public class GamePlatformManager
    {
        public GamePlatformManager()
        {

        }

        public virtual void Authenticate(Action<bool> callback)
        {
        }

        public virtual void ShowBestScoreLeaderboardUI()
        {
        }

        public virtual void ShowLeaderboardUI(string leaderBoardId)
        {
        }

        public virtual void ReportScore(long score, string leaderBoardId, Action<bool> callback)
        {
        }

        public virtual void ReportBestScore(long score, Action<bool> callback)
        { 
        }
    }

    /// <summary>
    /// Concrete manager; each instance activates the platform again in its constructor.
    /// </summary>
    public class GooglePlayGamesPlatformManager : GamePlatformManager
    {
        const string BestScoreLeaderboardId = "YOUR_LEADERBOARD_ID";

        PlayGamesPlatform _playGames;

        public GooglePlayGamesPlatformManager()
        {
            // Activate must run before Instance is read, so that the cached instance is the
            // platform that Unity's Social API now uses.
            PlayGamesPlatform.Activate();

            _playGames = PlayGamesPlatform.Instance;
        }

        public override void Authenticate(Action<bool> callback)
        {
            _playGames.localUser.Authenticate(callback);  
        }

        public override void ShowLeaderboardUI(string leaderBoardId)
        {
            _playGames.ShowLeaderboardUI(leaderBoardId);   
        }

        /// <summary>
        /// Routes to the general method with the fixed best-score id, so both paths share one call
        /// into Play Games.
        /// </summary>
        public override void ShowBestScoreLeaderboardUI()
        {
            ShowLeaderboardUI (BestScoreLeaderboardId);
        }

        public override void ReportScore(long score, string leaderBoardId, Action<bool> callback)
        {
            _playGames.ReportScore(score, leaderBoardId, callback);   
        }

        /// <summary>
        /// Same routing as ShowBestScoreLeaderboardUI: the callback gets the platform's success
        /// flag for the fixed leaderboard.
        /// </summary>
        public override void ReportBestScore(long score, Action<bool> callback)
        {
            ReportScore(score, BestScoreLeaderboardId, callback);
        }
    }
} // namespace Welnora.GamePlatform
