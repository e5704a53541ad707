using System;

/// <summary>
/// Cached server leaderboard of one level; kept for the session only.
/// </summary>
public class ServerLevelInfo
{
    public Int32 levelId;
    public Boolean needUpdate;
    public Boolean isRequestedWithFriends;
    public DateTime lastUpdateDateTime;
    public UserData[] usersData;

    /// <summary>
    /// Marks the entry for update once more than the given seconds have passed since it was
    /// fetched.
    /// </summary>
    public void CheckRelevance(int timeBetweenUpdates)
    {
        if ((DateTime.UtcNow - lastUpdateDateTime).TotalSeconds > timeBetweenUpdates)
            needUpdate = true;
    }
}
