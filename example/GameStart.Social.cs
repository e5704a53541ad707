// The start, social and leaderboard part (jobs J15, J16, J23): the scene values a blank can't give to the friends
// leaderboards, the race panel of a level and the share panels, and the stars leaderboard of the scene.
using System.Collections.Generic;
using System.Linq;
using Com.Drasara.Match3.Druids.Leaderboard;
using Com.Drasara.Match3.GooglePlayGames;
using SocialNetwork;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class GameStart
{
    static partial void SetUpSocialPanels(GUIContainer container)
    {
        // The friends leaderboards of the pregame and win panels: a list four rows wide.
        SetUpFriendsList(container.pregamePanelController.friendsController.listView);
        SetUpFriendsList(container.winPanelController.friendsList.listView);

        // The race panel of a level shows the player and the two just ahead.
        FriendGamePanelViewController race = container.gamePanelController.friendPanelController;
        Object.DestroyImmediate(race.rows[0].gameObject);
        race.rows = new[] { Row(race.container.transform, "row1"), Row(race.container.transform, "row2"), Row(race.container.transform, "row3") };

        // Each share panel posts its own kind; a button posts to its network, and both posted close the panel.
        SetUpSharePanel(container.shareLevelController, PostingType.CompleteLevel);
        SetUpSharePanel(container.shareIslandController, PostingType.NewIsland);
    }

    static void SetUpFriendsList(HorisontalListView list)
    {
        list.itemWidth = 100f;
        list.panel.clipRange = new Vector4(0f, 0f, 400f, 100f);
        foreach (ListViewElement blank in list.elements.Concat(list.unusedElements).Concat(list.usedElements).ToList())
            Object.DestroyImmediate(blank.gameObject);
        list.unusedElements.Clear();
        list.usedElements.Clear();
        list.elements = new List<ListViewElement>();
        for (int i = 1; i <= 4; i++)
            list.elements.Add(Row(list.panel.transform, "row" + i));
    }

    // A leaderboard row: its one colourable text has the player's colour and the others'.
    static UserDataUIController Row(Transform parent, string name)
    {
        UserDataUIController row = Host.CreateBlank(name, typeof(UserDataUIController)).GetComponent<UserDataUIController>();
        row.transform.parent = parent;
        row.isUserTextColor = new[] { Color.white };
        row.isNotUserTextColor = new[] { Color.black };
        return row;
    }

    static void SetUpSharePanel(SharePanelUIController share, PostingType type)
    {
        SocialPostingPanelUIController posting = share.postingController;
        posting.postingType = type;
        posting.socialNetworkCount = 2;
        Object.DestroyImmediate(posting.eventReciever);
        posting.eventReciever = share.gameObject;
        posting.allNetworkIsPostedEvent = "OnCloseRequest";
        SetUpSocialButton(posting.vkButtonController, SocialNetworkType.VK, posting);
        SetUpSocialButton(posting.facebookButtonController, SocialNetworkType.Facebook, posting);
    }

    static void SetUpSocialButton(SocialButtonUIController button, SocialNetworkType network, SocialPostingPanelUIController posting)
    {
        button.networkType = network;
        Object.DestroyImmediate(button.reciever);
        button.reciever = posting.gameObject;
        button.gameObject.AddComponent<BoxCollider>();
    }

    // The scene's stars leaderboard reports to the Google Play Games board "stars".
    static void SetUpStarsLeaderboard(Manager manager, GameObject stars)
    {
        SetField(stars.GetComponent<StarsLeaderboardManager>(), "m_LeaderboardName", "stars");
        GooglePlayGameServiceManager services = (GooglePlayGameServiceManager)manager.GooglePlayServiceManager;
        SetField(services, "m_LeaderboardKeys", new[] { "stars" });
        SetField(services, "m_LeaderboardIds", new[] { "leaderboard_stars" });
    }
}
