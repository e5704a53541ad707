using System.Collections.Generic;
using SocialNetwork;
using UnityEngine;

/// <summary>
/// In-game race against the level's leaderboard: the player's running score is ranked among the
/// others' best scores, and the rows show the player with the ones just ahead. The panel is hidden
/// while there is nobody to race.
/// </summary>
public class FriendGamePanelViewController : MonoBehaviour
{
    public GameObject container;
    public UserDataUIController[] rows;

    private List<UserData> mUsers = new List<UserData>();
    private UserData mPlayer;

    /// <summary>
    /// The player's own entry in users is replaced by a live one that starts from zero.
    /// </summary>
    public void UpdateView(IEnumerable<UserData> users)
    {
        mUsers.Clear();
        mPlayer = null;

        if (users != null)
        {
            foreach (UserData user in users)
            {
                if (user == null)
                    continue;

                if (user.isUser)
                {
                    mPlayer = (UserData)user.Clone();
                    continue;
                }

                mUsers.Add((UserData)user.Clone());
            }
        }

        if (mUsers.Count > 0)
        {
            if (mPlayer == null)
                mPlayer = SocialManager.instance.GetUserData();

            mPlayer.isUser = true;
            mPlayer.isChampion = false;
            mPlayer.score = 0;
            mUsers.Add(mPlayer);
        }

        Rank();
    }

    public void OnUpdateScore(int score)
    {
        if (mPlayer == null)
            return;

        mPlayer.score = score;
        Rank();
    }

    /// <summary>
    /// On equal scores the player stays behind, since the others made that score first.
    /// </summary>
    private void Rank()
    {
        bool hasOthers = mPlayer != null && mUsers.Count > 1;
        container.SetActive(hasOthers);
        if (!hasOthers)
        {
            foreach (UserDataUIController row in rows)
            {
                if (row == null)
                    continue;

                row.model = null;
                row.UpdateView();
            }
            return;
        }

        mUsers.Remove(mPlayer);
        mUsers.Sort();
        int myIndex = 0;
        while (myIndex < mUsers.Count && mUsers[myIndex].score >= mPlayer.score)
        {
            myIndex++;
        }
        mUsers.Insert(myIndex, mPlayer);

        for (int i = 0; i < mUsers.Count; i++)
        {
            mUsers[i].place = i + 1;
            mUsers[i].isChampion = i == 0;
        }

        // The player is on the last row once lower places are reached, with the ones to beat above.
        int first = myIndex - rows.Length + 1;
        if (first < 0)
            first = 0;

        for (int i = 0; i < rows.Length; i++)
        {
            if (rows[i] == null)
                continue;

            int index = first + i;
            rows[i].model = index < mUsers.Count ? mUsers[index] : null;
            rows[i].UpdateView();
        }
    }
}
