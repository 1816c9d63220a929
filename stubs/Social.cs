// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and for the Play
// Games plugin (GooglePlayGames, GooglePlayGames.BasicApi). There is no sign-in server and no
// leaderboard service: the platform keeps each user's best score per board in memory and answers at
// once. Sign-in succeeds unless a test has set refusesSignIn; a test may add other players.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        InternalError = -2,
        NotAuthorized = -3,
        Timeout = -5
    }

    public enum LeaderboardStart { TopScores }

    public enum LeaderboardCollection { Public }

    public enum LeaderboardTimeSpan { AllTime }

    public class LeaderboardScoreData
    {
        /// <summary>
        /// Best first, ranks from 1.
        /// </summary>
        public IScore[] Scores;

        /// <summary>
        /// The local user's score; rank 0 when unranked.
        /// </summary>
        public IScore PlayerScore;
    }
}

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
        }

        public string id { get; }
        public string userName { get; }
    }

    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        internal static PlayGamesPlatform instance;
        readonly Dictionary<string, string> userNames = new Dictionary<string, string> { ["local"] = "Player" };
        readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        public static void Activate() { Social.Active = Instance; }

        /// <summary>
        /// Set only by a test's own call: sign-in then answers false.
        /// </summary>
        public bool refusesSignIn;

        /// <summary>
        /// Set only by a test's own call: scores then fail to load, as with no network, and come
        /// back with no entries and no player score.
        /// </summary>
        public bool scoresFailToLoad;

        public ILocalUser localUser => this;
        public string id => "local";
        public string userName => userNames[id];
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !refusesSignIn;
            callback(authenticated);
        }

        /// <summary>
        /// Keeps the better of the user's scores on that board.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated)
            {
                AddPlayer(id, userName, board, score);
            }
            callback(authenticated);
        }

        /// <summary>
        /// A null name is a player whose profile the user lookup no longer finds.
        /// </summary>
        public void AddPlayer(string playerId, string displayName, string board, long score)
        {
            userNames[playerId] = displayName;
            if (!boards.ContainsKey(board))
            {
                boards[board] = new Dictionary<string, long>();
            }
            boards[board][playerId] = Math.Max(score, boards[board].GetValueOrDefault(playerId, long.MinValue));
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            callback(userIDs.Where(userID => userNames.GetValueOrDefault(userID) != null).Select(userID => (IUserProfile)new PlayGamesUserProfile(userNames[userID], userID, "")).ToArray());
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            if (scoresFailToLoad)
            {
                callback(new LeaderboardScoreData { Scores = new IScore[0] });
                return;
            }
            var ranked = boards.GetValueOrDefault(leaderboardId, new Dictionary<string, long>()).OrderByDescending(entry => entry.Value)
                .Select((entry, index) => (IScore)new Score(entry.Key, entry.Value, index + 1)).ToArray();
            callback(new LeaderboardScoreData
            {
                Scores = ranked.Take(rowCount).ToArray(),
                PlayerScore = ranked.FirstOrDefault(score => score.userID == id) ?? new Score(id, 0, 0)
            });
        }

        class Score : IScore
        {
            public Score(string userID, long value, int rank)
            {
                this.userID = userID;
                this.value = value;
                this.rank = rank;
            }

            public string userID { get; }
            public long value { get; }
            public int rank { get; }
        }
    }
}
