// Stand-in of Google Play Games (a sign-in service): a local player signs in at once; achievements, increments and scores are kept in memory; loaded scores arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();

        private bool signedIn;
        private readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        private readonly Dictionary<string, int> increments = new Dictionary<string, int>();
        private readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        static PlayGamesPlatform() { Engine.Resetting += () => Instance = new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return signedIn; } }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            callback(true);
        }

        public void SignOut() { signedIn = false; }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (signedIn) achievements[achievementID] = Math.Max(progress, achievements.GetValueOrDefault(achievementID));
            callback(signedIn);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (signedIn) increments[achievementID] = increments.GetValueOrDefault(achievementID) + steps;
            callback(signedIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn) scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
            callback(signedIn);
        }

        /// <summary>
        /// Only the player's own best on the board comes back; start, rowCount, collection and
        /// timeSpan are ignored, where the plugin loads the requested page of scores.
        /// </summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // As from the server, the scores arrive on a later frame.
            long score = scores.GetValueOrDefault(leaderboardId);
            Engine.later.Add(() => callback(new LeaderboardScoreData { PlayerScore = new Score(score) }));
        }

        public void ShowAchievementsUI()
        {
            // Only logs the entries it keeps; the plugin opens the achievements screen instead, as
            // it opens the leaderboards below.
            Debug.Log("Achievements: " + string.Join(", ", achievements.Keys.Concat(increments.Select(i => i.Key + " +" + i.Value))));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
        }

        private class Score : IScore
        {
            private readonly long value;
            public Score(long value) { this.value = value; }
            public string formattedValue { get { return value.ToString(); } }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores, PlayerCentered }
    public enum LeaderboardCollection { Public, Social }
    public enum LeaderboardTimeSpan { Daily, Weekly, AllTime }

    public class LeaderboardScoreData
    {
        public IScore PlayerScore;
    }
}
