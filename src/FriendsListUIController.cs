using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leaderboard of a level on the pregame and win panels: the players and friends the server knows
/// for Model, shown in a pooled horizontal list of UserDataUIController rows, scrolled to the
/// player's own row. The connect button is shown while no social network is logged in.
/// </summary>
public class FriendsListUIController : MonoBehaviour, IListViewListener
{
    public HorisontalListView listView;
    public GameObject socialButton;

    private UserData[] mUsers = new UserData[0];

    public Level Model { get; set; }

    public void UpdateView()
    {
        listView.listener = this;
        ShowUsers(null);

        if (Model == null)
            return;

        // An answer for a level shown earlier is dropped when it comes after the model changed.
        Level requested = Model;
        ServerManager.instance.GetUsersForLevel(requested.Id, (isSuccess, users) =>
        {
            if (requested != Model)
                return;

            ShowUsers(isSuccess ? users : null);
        });
    }

    public void SetSocialButtonEnabled(bool enabled)
    {
        socialButton.SetActive(enabled);
    }

    private void ShowUsers(IEnumerable<UserData> users)
    {
        List<UserData> list = new List<UserData>();
        int myPosition = -1;
        if (users != null)
        {
            foreach (UserData user in users)
            {
                if (user == null)
                    continue;

                if (user.isUser)
                    myPosition = list.Count;

                list.Add(user);
            }
        }
        mUsers = list.ToArray();

        // Reset hides every row; the list fills the visible slots again on its next Update.
        listView.itemsCount = mUsers.Length;
        listView.Reset();

        if (myPosition >= 0)
            listView.MoveToPosition(myPosition);
    }

    #region IListViewListener

    public void OnItemInPositionVisible(int position, ListViewElement viewElement)
    {
        UserDataUIController row = viewElement as UserDataUIController;
        if (row == null)
            return;

        row.model = position >= 0 && position < mUsers.Length ? mUsers[position] : null;
        row.UpdateView();
    }

    #endregion
}
