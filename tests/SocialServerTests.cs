/*
 * Runs the game against a local GameServer and the social core held by GameStart, and checks the
 * requests each one receives: sign-in and friends, posts, registration and updates, and level
 * results. GameServer is disposed at the end of each using block. It logs every request it takes
 * as a text line, sometimes with its answer after "->". Tests pass its Url to Launch, and can seed
 * players or mark the server unavailable. The last tests build bare objects after Host.Reset and
 * advance time to check the price drop, the mover and list views.
 */
using System.IO;
using System.Linq;
using Servers;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Social sign-in and posting (J15), the level leaderboards (J16) and the game server sync (J23).</summary>
public class SocialServerTests : GameTest
{
    [Theory]
    [InlineData("OnVKSocialNetworkSelected", "vk")]
    [InlineData("OnFBSocialNetworkSelected", "fb")]
    public void ChoosingANetworkSignsInLoadsFriendsAndSendsTheAccountToTheServer(string button, string network)
    {
        using (GameServer server = new GameServer())
        {
            Launch(server: server.Url);
            // The 61 s wait leaves time for the login, the friends load and the server update to
            // appear before the asserts.
            string output = Run("island 1", "level 1", "press PregamePanelUIController OnSocialNetworkConnectRequest",
                                "press SocialNetworkSelectPanelUIController " + button, "wait 61");

            // Empty output means every typed command found its target.
            Assert.Equal("", output);
            Assert.Equal(new[] { network + " login", network + " friends" }, GameStart.SocialCore.Requests);
            Assert.Contains(server.Requests, r => r.StartsWith("update player_id=1 nick=Local Player ")
                                                  && r.Contains(" network=" + network + " soc_id=" + network + "-local "));
            // The network select panel is closed once a network is chosen.
            Assert.Equal("no active SocialNetworkSelectPanelUIController\n", Run("press SocialNetworkSelectPanelUIController OnCancelButtonSelected"));
        }
    }

    [Theory]
    [InlineData(SocialNetworkType.VK)]
    [InlineData(SocialNetworkType.Facebook)]
    public void AFriendsRequestAnsweredWithAnErrorStillAnswersItsCaller(SocialNetworkType network)
    {
        Launch();
        SocialNetworkAdapter adapter = SocialNetwork.SocialManager.instance.GetAdapterByType(network);
        bool answered = false;
        adapter.GetFriends(friends => answered = true, true);
        // SendMessage delivers the error answer synchronously, so the callback passed to
        // GetFriends must already have run.
        adapter.gameObject.SendMessage("OnGetFriends", "{\"error\":\"Code=1 no token\"}");
        Assert.True(answered);
    }

    [Fact]
    public void SharingALevelWonOnTheFifthTryPostsThroughEachNetworksAdapter()
    {
        Launch();
        Run(StartLevelOne);
        // Four rounds of quitting, closing the gift and restarting make the following win the
        // fifth try.
        for (int i = 0; i < 4; i++)
            Run("back", "press GameExitPanelUIController OnAcceptButtonPressed", "wait 3", "press LiveGiftPanelController CloseButtonPressed",
                "wait 2", "press LoosePanelUIController OnRestartButtonPressed", "wait 3", Accept, "wait 3");

        // The win opens the share panel asking 20; a VK post lowers it to 10.
        Assert.Contains("priceCountText: 20", Run("swap 1 0 2 0", "wait 5", "press WinPanelUIController OnCloseButtonPressed", "wait 3", "show"));
        Assert.Contains("priceCountText: 10", Run("press SocialButtonUIController:vkButtonController OnClick", "wait 1", "show"));
        // Nobody is signed in to Facebook: the post is refused and the panel still asks 10 for it.
        Assert.Contains("priceCountText: 10", Run("press SocialButtonUIController:facebookButtonController OnClick", "wait 3", "show"));
        // Requests stay in order: VK signs in before its post, and the Facebook post goes out
        // without a sign-in and is refused.
        Assert.Equal(new[] { "vk login", "vk post 1 I passed a level! vk_post_image", "fb post 1 I passed a level! fb_def_post refused" },
                     GameStart.SocialCore.Requests);
    }

    [Fact]
    public void RegistrationIsKeptAcrossStartsAndTheNextStartOnlyUpdates()
    {
        // The players file lives under SavePath, so a new GameServer made with it knows the
        // players an earlier one registered.
        string players = Path.Combine(SavePath, "gameserver.json");
        using (GameServer server = new GameServer(players))
        {
            Launch(server: server.Url);
            Assert.Equal("register", server.Requests[0].Split(' ')[0]);
            Assert.StartsWith("update player_id=1 ", server.Requests[1]);

            Launch(server: server.Url);
            // The second start sends no new register, only updates.
            Assert.Single(server.Requests, r => r.StartsWith("register"));
        }
        // The next start's server reads its players back: the player is known and the update answered.
        using (GameServer server = new GameServer(players))
        {
            Launch(server: server.Url);
            Assert.StartsWith("update player_id=1 ", server.Requests[0]);
            Assert.EndsWith("-> {\"error_code\":0,\"response\":{}}", server.Requests[0]);
        }
    }

    [Fact]
    public void AWinIsSentToTheServerAndTheWinPanelShowsThePlaceAmongThePlayers()
    {
        using (GameServer server = new GameServer())
        {
            // The rival is seeded before launch so the pregame leaderboard has a row to show.
            server.AddPlayer("Rival", 1, 100);
            Launch(server: server.Url);
            // Rows whose avatar is a UITexture, with no SpriteRenderer, show it there.
            foreach (UserDataUIController row in Host.AllObjects<UserDataUIController>())
                row.avatarRenderer = null;
            string pregame = Run("island 1", "level 1", "press PregamePanelUIController OnSocialNetworkConnectRequest",
                                 "press SocialNetworkSelectPanelUIController OnVKSocialNetworkSelected", "show");
            Assert.Contains("firstNameMesh: Rival", pregame);
            Assert.Contains("scoreMesh: 100", pregame);

            string won = Run(Accept, "wait 3", "swap 2 0 3 0", "wait 5", "show");
            Assert.Contains("points: Your place: 1", won);
            Assert.Contains("firstNameMesh: Local", won);
            // The local player registers after the rival, so its results go out as player 2.
            Assert.Contains(server.Requests, r => r.StartsWith("result player_id=2 level=1 score=30 star=1 "));
            Assert.Contains("Social.ReportScore leaderboard_stars 1", Run("records ReportScore"));
            Assert.Contains("vk avatar vk-local", GameStart.SocialCore.Requests);
            Assert.True(File.Exists(Path.Combine(SavePath, "AvatarCache", "VK_vk-local.png")));
            UserDataUIController local = Host.FindActive<UserDataUIController>().Single(r => r.firstNameMesh.text == "Local");
            Assert.NotNull(local.avatarTexture.mainTexture);
            // The avatar lands on the UITexture, and no SpriteRenderer is added to the row.
            Assert.Null(local.avatarTextureObject.GetComponent<SpriteRenderer>());

            // The race panel of level 2: once the player overtakes the rival, the player's row is the champion's
            // (no place shown) and the rival's shows its place.
            server.AddPlayer("Second", 2, 100);
            string race = Run("press WinPanelUIController OnPlayNextLevelButtonPressed", "wait 3",
                              Accept, "wait 3", "swap 3 5 4 5", "wait 3",
                              "swap 4 4 4 5", "show");
            // "2. " followed by a line break shows the rival's row with place 2 and nothing after
            // it.
            Assert.Contains("placeMesh: 2. \n", race);
            Assert.DoesNotContain("placeMesh: 1.", race);
        }
    }

    [Fact]
    public void AResultTheServerCouldNotTakeStaysQueuedOverARestartAndGoesOnceWhenItAnswers()
    {
        using (GameServer server = new GameServer())
        {
            Launch(server: server.Url);
            // With the server unavailable the win's result can't be delivered, and it stays queued
            // across the restart.
            server.Unavailable = true;
            Run(StartLevelOne);
            Run("swap 2 0 3 0", "wait 10");
            Launch(server: server.Url);
            Run("wait 10");
            Assert.DoesNotContain(server.Requests, r => r.StartsWith("result"));
            // A server that does not know player 1 refuses it (error_code 1): it goes again only after the 5 s pause.
            using (GameServer other = new GameServer())
            {
                Launch(server: other.Url);
                Run("wait 12");
                // Three sends within 12 s: the first, then one after each 5 s pause.
                Assert.Equal(3, other.Requests.Count(r => r.StartsWith("result player_id=1 level=1 ")));
            }

            Launch(server: server.Url);
            server.Unavailable = false;
            Run("wait 10");
            // Once the server answers, the queued result goes exactly once, and a further start
            // sends nothing more.
            Assert.Single(server.Requests, r => r.StartsWith("result player_id=1 level=1 score=30 star=1 "));
            Launch(server: server.Url);
            Assert.Single(server.Requests, r => r.StartsWith("result"));
        }
    }

    // Drops the coin price of the posting panel from start to target and returns the times its callback ran.
    static int DropTo(Drop drop, Vector3 start, Vector3 target)
    {
        int calls = 0;
        drop.transform.position = start;
        // The callback increments calls, so the count shows how often it ran within the 2 s
        // advanced.
        drop.DropTo(target, () => calls++);
        Host.Advance(2);
        return calls;
    }

    [Fact]
    public void PriceDropAndMoverEndOnTheirTargets()
    {
        Host.Reset();
        Drop drop = new GameObject("price").AddComponent<Drop>();
        // With scales between 1 and 2, a zero drop time with a target below leaves the scale
        // between 2 and 2.2.
        drop.minScale = 1;
        drop.maxScale = 2;
        // A target above: the callback runs once, at once.
        Assert.Equal(1, DropTo(drop, Vector3.zero, new Vector3(0, 1)));
        // A target at the same height is reached across too.
        Assert.Equal(1, DropTo(drop, Vector3.zero, new Vector3(2, 0)));
        Assert.Equal(new Vector3(2, 0), drop.transform.position);
        // No drop time, below zero: the scale ends at maxScale (a frame's fall past it aside).
        drop.DropTime = 0;
        Assert.Equal(1, DropTo(drop, Vector3.zero, new Vector3(3, -1)));
        Assert.Equal(new Vector3(3, -1), drop.transform.position);
        Assert.InRange(drop.transform.localScale.x, 2, 2.2f);

        Mover mover = new GameObject("mover").AddComponent<Mover>();
        mover.transform.position = new Vector3(0, 0, 5);
        mover.moveMode = Mover.MoveMode.global;
        mover.movePosition = new Vector3(1, 2, 5);
        Host.Advance(3);
        Assert.Equal(new Vector3(1, 2, 5), mover.transform.position);
        // A global mover reaches its world target within 3 s and then disables itself.
        Assert.False(mover.enabled);
    }

    [Fact]
    public void ListsWithoutOffsetPiecesShowTheirItems()
    {
        // A row with a right offset but neither offset piece, and a column with no top piece.
        HorisontalListView row = Host.CreateBlank("row", typeof(HorisontalListView)).GetComponent<HorisontalListView>();
        row.leftOffsetTransform = row.rightOffsetTransform = null;
        row.rightOffset = 10f;
        row.itemWidth = 100f;
        row.itemsCount = 1;
        // clipRange is (x, y, width, height): 400 wide holds the 100-wide item, and the column is
        // 400 tall for its 100-high item.
        row.panel.clipRange = new Vector4(0f, 0f, 400f, 100f);
        VerticalListView column = Host.CreateBlank("column", typeof(VerticalListView)).GetComponent<VerticalListView>();
        column.topOffsetTransform = null;
        column.itemHeight = 100f;
        column.itemsCount = 1;
        column.panel.clipRange = new Vector4(0f, 0f, 100f, 400f);

        // 0.2 s of frames lets both lists lay out and activate their first element.
        Host.Advance(0.2f);
        Assert.True(row.elements[0].gameObject.activeSelf);
        Assert.True(column.elements[0].gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
