// Stands in for the engine's Social API (Game Center sign-in): the local user is not signed in, and reports and loads answer false.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }
        /// <summary>
        /// Calls back at once, before ReportScore returns, and sends nothing; Unity's Social hands
        /// the score to the active platform, which answers later.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback(new IUserProfile[0]); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
    public enum UserScope { Global, FriendsOnly }
    public enum TimeScope { Today, Week, AllTime }

    public struct Range
    {
        public int from, count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Lacks Unity's Authenticate method, so sign-in cannot even be asked for through this
    /// interface.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void LoadFriends(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
        void ReportScore(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        bool loading { get; }
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
        string title { get; }
        void LoadScores(Action<bool> callback);
        void SetUserFilter(string[] userIDs);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return "0"; } }
        public bool authenticated { get { return false; } }
        public void LoadFriends(Action<bool> callback) { callback(false); }
    }

    public class Leaderboard : ILeaderboard
    {
        public string id { get; set; } = "";
        public UserScope userScope { get; set; }
        public Range range { get; set; } = new Range(1, 10);
        public TimeScope timeScope { get; set; } = TimeScope.AllTime;
        public bool loading { get { return false; } }
        public IScore localUserScore { get { return null; } }
        public uint maxRange { get { return 0; } }
        public IScore[] scores { get { return new IScore[0]; } }
        public string title { get { return ""; } }
        public void LoadScores(Action<bool> callback) { callback(false); }
        public void SetUserFilter(string[] userIDs) { }
    }
}
