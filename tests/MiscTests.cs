using System.IO;
using System.Linq;
using Com.Drasara.Match3.Controller.Map;
using com.drasara.notification;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Notifications, sound, language, save, statistics, exit and map art (jobs J18 to J26).</summary>
public class MiscTests : GameTest
{
    static readonly string[] WinLevelOne =
    {
        "island 1", "level 1", Accept, "wait 3", "swap 0 2 1 2", "wait 3",
    };

    static readonly string[] LeaveLevelEarly =
    {
        Accept, "wait 3", "back",
        "press GameExitPanelUIController OnAcceptButtonPressed", "wait 3",
    };

    [Fact]
    public void PauseAddsTheLocalNotificationsAndResumeRemovesThem()
    {
        Launch();
        Assert.Equal(GameStart.Sqba.Token, NotificationManager.instance.state.remoteToken);

        Run("pause");
        Assert.Equal(new[] { 1, 2 }, GameStart.Sqba.Notifications.Keys.OrderBy(k => k));
        Assert.Contains("The wheel of prizes is waiting for you!", GameStart.Sqba.Notifications[1]);
        Run("resume");
        Assert.Empty(GameStart.Sqba.Notifications);

        // With a life missing the "lives full" reminder comes too, due when the lives are full again.
        Run("island 1", "level 1");
        Run(LeaveLevelEarly);
        Run("pause");
        Assert.Contains("Your lives are full", GameStart.Sqba.Notifications[0]);
        Run("resume");
        Assert.Empty(GameStart.Sqba.Notifications);

        // Closing the game (as at the end of input) adds them again.
        Run("quit");
        Assert.Equal(new[] { 0, 1, 2 }, GameStart.Sqba.Notifications.Keys.OrderBy(k => k));
    }

    [Fact]
    public void SoundSwitchTurnsMusicAndSoundsOffAndIsSaved()
    {
        Launch();
        Assert.Contains("soundSprite: sound off", Run("press MapPanelUIController OnSoundSwitchButtonPressed", "show"));
        Assert.False(SoundManager.instance.soundEnabled);
        Assert.False(MusicManager.instance.soundEnabled);
        SoundManager.instance.OnKeyIsTaken();
        Assert.True(SoundManager.instance.keyTakenAudioSource.mute);

        Launch();
        Assert.False(SoundManager.instance.soundEnabled);
        // A second start opens the daily wheel first; back closes it.
        Run("back", "press MapPanelUIController OnSoundSwitchButtonPressed");
        Assert.True(MusicManager.instance.soundEnabled);
    }

    [Fact]
    public void TheTimerTurnedOffAndOnWithinASecondTicksOnce()
    {
        Launch();
        TimerAudioController timer = SoundManager.instance.timerAudioController;
        timer.SetTimerEnabled(true);
        Run("wait 0.5");
        timer.SetTimerEnabled(false);
        timer.SetTimerEnabled(true);
        // Each tick applies the sound setting to the source: no tick comes half a second after this one.
        timer.aSource.mute = true;
        Run("wait 0.7");
        Assert.True(timer.aSource.mute);
    }

    [Fact]
    public void APushListenerMayRemoveItselfAndTheNextStillGetsThePush()
    {
        PushListener first = new PushListener(), second = new PushListener();
        com.drasara.sqba.SQBA.AddPushListener(first);
        com.drasara.sqba.SQBA.AddPushListener(second);
        com.drasara.sqba.SQBA.OnGotPush("gift");
        Assert.Equal("gift", first.push);
        Assert.Equal("gift", second.push);
    }

    class PushListener : com.drasara.sqba.ISQBAPushListener
    {
        public string push;

        public void OnGotPush(string push)
        {
            this.push = push;
            com.drasara.sqba.SQBA.RemovePushListener(this);
        }
    }

    // Starts on example/rate-save (island 1 finished, 600 coins), buys the open paywall and presses rate panel buttons.
    void BuyPaywallAndPress(params string[] ratePanelButtons)
    {
        UseSave("rate-save");
        Launch();
        Run("back", "island 2", "press PaywallPanelUIController OnBuyPaywallPressed");
        Assert.Equal("", Run(ratePanelButtons.Select(b => "press " + b).ToArray()));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RatePanelAfterAPaywallSendsAMailOrOpensTheStoreRateWindowOnce()
    {
        BuyPaywallAndPress("RateStarViewController:star2 OnClick", "RateViewController OnMailButtonPressed");
        Assert.Contains("mail support@example.com Match-3 feedback", GameStart.Sqba.Requests);
        Assert.True(PlayerManager.instance.state.CanRateGame);

        BuyPaywallAndPress("RateStarViewController:star5 OnClick");
        Assert.Contains("rate com.example.match3", GameStart.Sqba.Requests);
        Assert.False(PlayerManager.instance.state.CanRateGame);
        // The paywall took 500 of the 600 coins and opened the island behind it.
        string map = Run("show");
        Assert.Contains("moneyCount: 100", map);
        Assert.Contains("Island_3: open", map);
    }

    // What the save keeps of the player: lives, coins, stars, open levels, free spells and the sound switch.
    static string Progress()
    {
        IPlayerState state = PlayerManager.instance.state;
        return "lives " + state.Lives + ", coins " + state.Money + ", stars " + string.Join(" ", Configuration.LEVELS.Values
            .Where(l => l.isOpen).Select(l => l.Id + ":" + l.starsCollected)) + ", spells "
            + string.Join(" ", state.SpellsDescription.Select(d => d.id + ":" + d.count)) + ", sound " + state.SoundOn;
    }

    [Fact]
    public void SecondStartRestoresLivesCoinsStarsOpenLevelsAndSpells()
    {
        Launch();
        string[] spin = { "press RouletteViewController OnPress true", "press RouletteViewController OnPress false", "wait 8" };
        Run("press MapPanelUIController OnRoulleteButtonPressed");
        Run(spin);
        Run("press RouletteViewController OnRespinPressed");
        Run(spin);
        Run(WinLevelOne);
        Run("press WinPanelUIController OnPlayNextLevelButtonPressed", "wait 1");
        Run(LeaveLevelEarly);
        Run(BackToMap);
        Run("press MapPanelUIController OnSoundSwitchButtonPressed");
        string progress = Progress();
        Assert.StartsWith("lives 4, coins ", progress);
        Assert.Contains("stars 1:1 2:0, spells ", progress);
        Assert.EndsWith("sound False", progress);

        Launch();
        Assert.Equal(progress, Progress());
    }

    [Fact]
    public void TextsComeFromTheSystemLanguageFileOrTheDefaultOne()
    {
        Launch(SystemLanguage.Russian);
        Assert.Contains("m_AltarNameTextMesh: Первый остров", Run("island 1", "show"));

        // A new player again (a returning one first gets the daily wheel); German has no file of its own.
        Directory.Delete(SavePath, true);
        Launch(SystemLanguage.German);
        Assert.Contains("m_AltarNameTextMesh: First Island", Run("island 1", "show"));
    }

    [Fact]
    public void BackOnTheMapAsksSqbaToCloseTheGameOnlyWhenNoPanelIsOpen()
    {
        Launch();
        Run("island 1", "back");
        Assert.DoesNotContain(GameStart.Sqba.Requests, r => r.StartsWith("close"));
        Run("back");
        Assert.Contains("close Exit: Do you really want to quit the game? [Quit] [Cancel]", GameStart.Sqba.Requests);
    }

    [Fact]
    public void LevelEndsPostStatsToThisMachineAndAWinIsReportedToAppMetrica()
    {
        Launch();
        Run(WinLevelOne);
        Run("press WinPanelUIController OnPlayNextLevelButtonPressed", "wait 1");
        Run(LeaveLevelEarly);

        string[] stats = Host.Records.Where(r => r.Contains("stats")).ToArray();
        Assert.Equal(2, stats.Length);
        Assert.StartsWith("POST http://127.0.0.1:", stats[0]);
        Assert.EndsWith("level=1&user_score=30&level_score=30&level_type=1", stats[0]);
        Assert.EndsWith("level=2&user_score=0&level_score=60&level_type=1", stats[1]);
        Assert.Single(AppMetrica.ReportedEvents);
        Assert.Equal("Level complete", AppMetrica.ReportedEvents[0].Key);
        Assert.Equal(1, AppMetrica.ReportedEvents[0].Value["Level id"]);
        Assert.All(Host.Records.Where(r => r.Contains("http")), r => Assert.Contains("//127.0.0.1:", r));
    }

    [Fact]
    public void MapOpensOnTheLastOpenIslandAndMovesToAnotherLoadingItsArtAndDroppingTheArtLeft()
    {
        // The save of example/island3-save: islands 1 to 3 open, so the map opens on island 3.
        UseSave("island3-save");
        Launch();
        string map = Run("back", "wait 1", "show");
        Assert.Contains("Island_1: open", map);
        Assert.Contains("Island_3: open", map);
        Assert.True(File.Exists(Path.Combine(SavePath, "AssetBundles", "island_1_1", "ground.png")));
        Assert.Equal(new[] { "island_1 art: none", "island_2 art: none", "island_3 art: ground" }, IslandArt());

        // The gate (island 2, its key given): the map scrolls to it, loads its art and drops island 3's.
        Run("island 2", "wait 1");
        Assert.Equal(new[] { "island_1 art: none", "island_2 art: ground", "island_3 art: none" }, IslandArt());
        Assert.Contains("UnloadUnusedAssets file://" + Path.Combine(SavePath, "AssetBundles", "island_3_1", "ground.png"), Run("records png"));
        Assert.Equal("sea", Host.FindActive<TexturePositionLoader>().Single().spriteRenderer.sprite.name);
        Assert.Empty(Host.Errors);

        // Back to island 3 and away again while its art is still loading: on the next visit it loads.
        MapViewController view = Host.FindActive<MapViewController>().Single();
        view.MoveToIsland(3, false, null);
        Host.Frame();
        view.MoveToIsland(2, false, null);
        Run("wait 1");
        view.MoveToIsland(3, false, null);
        Run("wait 1");
        Assert.Contains("island_3 art: ground", IslandArt());
    }

    static string[] IslandArt()
    {
        return Host.FindActive<AssetTextureLoader>()
            .Select(a => a.transform.parent.name + ": " + (a.GetComponent<SpriteRenderer>().sprite == null ? "none" : a.GetComponent<SpriteRenderer>().sprite.name))
            .OrderBy(s => s).ToArray();
    }
}
