/*
 * Google Play Games service contract with three status flags, each paired with a change event that
 * carries the new bool, plus achievement and leaderboard calls. The leaderboard name passed to
 * ShowLeaderboard defaults to null.
 */
using System;

namespace Com.Drasara.Match3.GooglePlayGames
{
    public interface IGooglePlayGameServiceManager
    {
        bool IsActivated { get; }
        bool IsAuthenticated { get; }
        bool IsWorking { get; }

        void UnlockAchievement(string achievementName);
        void ReportScore(string leaderboardName, long score);
        void ShowAchievements();
        void ShowLeaderboard(string leaderboardName = null);

        event Action<bool> OnActivateChanged;
        event Action<bool> OnAuthenticateChanged;
        event Action<bool> OnWorkingChanged;
    }
}
