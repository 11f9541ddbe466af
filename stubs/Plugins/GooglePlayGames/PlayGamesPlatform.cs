// Stand-in for the Google Play Games plugin (sign-in and leaderboards service): signs in at once and keeps the best score per leaderboard in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        public static PlayGamesPlatform Activate()
        {
            Debug.Log("PlayGames: activated");
            return Instance;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!_bestScores.TryGetValue(board, out best) || score > best)
            {
                _bestScores[board] = score;
            }
            Debug.Log("PlayGames: score " + score + " reported to " + board);
            callback(true);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            long best;
            Debug.Log("PlayGames: leaderboard " + leaderboardId + ", best score: "
                + (_bestScores.TryGetValue(leaderboardId, out best) ? best.ToString() : "none"));
        }
    }

    public class PlayGamesLocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("PlayGames: signed in");
            // Signs in at once and always reports success here; the real plugin's callback comes
            // after the sign-in flow and can report false.
            callback(true);
        }
    }
}
