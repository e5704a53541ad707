using System.IO;
using System.Linq;
using Servers;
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
            string output = Run("island 1", "level 1", "press PregamePanelUIController OnSocialNetworkConnectRequest",
                                "press SocialNetworkSelectPanelUIController " + button, "wait 61");

            Assert.Equal("", output);
            Assert.Equal(new[] { network + " login", network + " friends" }, GameStart.SocialCore.Requests);
            Assert.Contains(server.Requests, r => r.StartsWith("update player_id=1 nick=Local Player ")
                                                  && r.Contains(" network=" + network + " soc_id=" + network + "-local "));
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
        adapter.gameObject.SendMessage("OnGetFriends", "{\"error\":\"Code=1 no token\"}");
        Assert.True(answered);
    }

    [Fact]
    public void SharingALevelWonOnTheFifthTryPostsThroughEachNetworksAdapter()
    {
        Launch();
        Run(StartLevelOne);
        for (int i = 0; i < 4; i++)
            Run("back", "press GameExitPanelUIController OnAcceptButtonPressed", "wait 3", "press LiveGiftPanelController CloseButtonPressed",
                "wait 2", "press LoosePanelUIController OnRestartButtonPressed", "wait 3", Accept, "wait 3");

        Assert.Contains("priceCountText: 20", Run("swap 1 0 2 0", "wait 5", "press WinPanelUIController OnCloseButtonPressed", "wait 3", "show"));
        Assert.Contains("priceCountText: 10", Run("press SocialButtonUIController:vkButtonController OnClick", "wait 1", "show"));
        // Nobody is signed in to Facebook: the post is refused and the panel still asks 10 for it.
        Assert.Contains("priceCountText: 10", Run("press SocialButtonUIController:facebookButtonController OnClick", "wait 3", "show"));
        Assert.Equal(new[] { "vk login", "vk post 1 I passed a level! vk_post_image", "fb post 1 I passed a level! fb_def_post refused" },
                     GameStart.SocialCore.Requests);
    }

    [Fact]
    public void RegistrationIsKeptAcrossStartsAndTheNextStartOnlyUpdates()
    {
        string players = Path.Combine(SavePath, "gameserver.json");
        using (GameServer server = new GameServer(players))
        {
            Launch(server: server.Url);
            Assert.Equal("register", server.Requests[0].Split(' ')[0]);
            Assert.StartsWith("update player_id=1 ", server.Requests[1]);

            Launch(server: server.Url);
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
            server.AddPlayer("Rival", 1, 100);
            Launch(server: server.Url);
            string pregame = Run("island 1", "level 1", "press PregamePanelUIController OnSocialNetworkConnectRequest",
                                 "press SocialNetworkSelectPanelUIController OnVKSocialNetworkSelected", "show");
            Assert.Contains("firstNameMesh: Rival", pregame);
            Assert.Contains("scoreMesh: 100", pregame);

            string won = Run(Accept, "wait 3", "swap 2 0 3 0", "wait 5", "show");
            Assert.Contains("points: Your place: 1", won);
            Assert.Contains("firstNameMesh: Local", won);
            Assert.Contains(server.Requests, r => r.StartsWith("result player_id=2 level=1 score=30 star=1 "));
            Assert.Contains("Social.ReportScore leaderboard_stars 1", Run("records ReportScore"));
            Assert.Contains("vk avatar vk-local", GameStart.SocialCore.Requests);
            Assert.True(File.Exists(Path.Combine(SavePath, "AvatarCache", "VK_vk-local.png")));

            // The race panel of level 2: once the player overtakes the rival, the player's row is the champion's
            // (no place shown) and the rival's shows its place.
            server.AddPlayer("Second", 2, 100);
            string race = Run("press WinPanelUIController OnPlayNextLevelButtonPressed", "wait 3",
                              Accept, "wait 3", "swap 3 5 4 5", "wait 3",
                              "swap 4 4 4 5", "show");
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
                Assert.Equal(3, other.Requests.Count(r => r.StartsWith("result player_id=1 level=1 ")));
            }

            Launch(server: server.Url);
            server.Unavailable = false;
            Run("wait 10");
            Assert.Single(server.Requests, r => r.StartsWith("result player_id=1 level=1 score=30 star=1 "));
            Launch(server: server.Url);
            Assert.Single(server.Requests, r => r.StartsWith("result"));
        }
    }
}
