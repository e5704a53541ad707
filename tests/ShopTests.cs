/*
 * Drives the game through GameTest's Launch and Run commands and checks panel text from "show",
 * the player state and recorded requests. The areas covered are lives and their restore timer,
 * buying lives and coins, the prize wheel, the VK bonus, paywalls, and a curve mover. RewriteSave
 * edits save.xml between a pause and the next Launch so that start loads an older saved time. Spin
 * and AssertPrizeAdded compare the player state before and after a spin. Field and Rolls reach
 * private fields and fix the wheel's random draws. Tests that read game state call Launch first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Lives (J9), shop (J10), paywall (J11), roulette (J12) and the VK bonus (J17), from the start.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Enters level 1, accepts the pregame panel, then quits through the exit button and its
    /// confirmation, which the tests count as a lost level costing one life. Skip(2) drops the
    /// island and level steps so the rest can be replayed straight after the loss panel's restart.
    /// </summary>
    static readonly string[] LeaveLevelOne =
    {
        "island 1", "level 1", Accept, "wait 3",
        "press GamePanelUIController OnExitButtonPressed", "press GamePanelUIController OnExitAcceptButtonPressed", "wait 5",
    };

    /// <summary>
    /// RewriteSave reads and writes this path, so edits made after a "pause" are what the next
    /// Launch loads.
    /// </summary>
    string SaveFile
    {
        get { return Path.Combine(SavePath, "save.xml"); }
    }

    // The save as the game wrote it, with one element's text replaced (a saved time, say).
    void RewriteSave(string element, string text)
    {
        string save = File.ReadAllText(SaveFile);
        // [^<]* matches only an element holding plain text, and every such occurrence is replaced.
        // The element name goes into the pattern as it is, so callers pass plain names. If the
        // element is absent, the file is written back unchanged.
        File.WriteAllText(SaveFile, Regex.Replace(save, "<" + element + ">[^<]*</" + element + ">", "<" + element + ">" + text + "</" + element + ">"));
    }

    static string Time(DateTime time)
    {
        // RoundtripKind keeps the DateTime's kind: a local time such as DateTime.Now is written
        // with its offset and a UTC one with a trailing Z, so the game reads back the same instant
        // whichever clock the caller used.
        return XmlConvert.ToString(time, XmlDateTimeSerializationMode.RoundtripKind);
    }

    [Fact]
    public void LostLifeComesBackAfterTheRestoreTime()
    {
        Launch();
        Run(LeaveLevelOne);
        Run(BackToMap);
        string lost = Run("show");
        Assert.Contains("life4: life", lost);
        Assert.Contains("life5: no life", lost);
        // The restore timer starts just under five minutes; [45] lets it read 4:4x or 4:5x
        // depending on how long the steps took.
        Assert.Matches("timerMesh: 4:[45]", lost);

        // Still missing after 290 s, back after 300 s: the restore time falls between the two.
        Assert.Contains("life5: no life", Run("wait 290", "show"));
        Assert.Contains("life5: life", Run("wait 10", "show"));
    }

    [Fact]
    public void LivesComeBackForTheTimeTheGameWasClosed()
    {
        Launch();
        Run(LeaveLevelOne);
        // Closing the gift panel instead of taking it keeps the first life lost, and a second loss
        // then leaves two missing (life4 and life5).
        Run("press LiveGiftPanelController CloseButtonPressed", "press LoosePanelUIController OnRestartButtonPressed");
        Run(LeaveLevelOne.Skip(2).ToArray());
        Run(BackToMap);
        Run("pause");
        Assert.Contains("life4: no life", Run("show"));

        // Closed for 400 seconds: one life for the running timer, the rest starts the next one.
        RewriteSave("lastSaveTime", Time(DateTime.Now.AddSeconds(-400)));
        Launch();
        string back = Run("show");
        Assert.Contains("life4: life", back);
        Assert.Contains("life5: no life", back);
        // If the running timer had about 290 s left, the other 110 s go into the next life's wait
        // of about 300 s, leaving about 3:10. The pattern accepts 2:xx or 3:xx.
        Assert.Matches("timerMesh: [23]:", back);
    }

    [Fact]
    public void GiftIsOfferedAfterALossOnlyWhenDue()
    {
        Launch();
        Run(LeaveLevelOne);
        // After the first loss a gift panel offers one life, and taking it fills life5 again.
        // After the second loss no gift text is shown and the life stays lost.
        Assert.Contains("m_LivesCountText: 1", Run("show"));
        Assert.Contains("life5: life", Run("press LiveGiftPanelController GetLiveGiftButtonPressed", "show"));

        Run("press LoosePanelUIController OnRestartButtonPressed");
        Run(LeaveLevelOne.Skip(2).ToArray());
        string second = Run("show");
        Assert.DoesNotContain("m_LivesCountText", second);
        Assert.Contains("levelNumberMesh: 1/1", second);
        Assert.Contains("life5: no life", second);
    }

    [Fact]
    public void RestoreTakesCoinsAndShortMoneyOpensTheShop()
    {
        Launch();
        Run(LeaveLevelOne);
        Run(BackToMap);
        string offer = Run("press TopPanelUIController OnBuyLivesButtonPressed", "show");
        // The player starts with 200 coins. The restore at 100 leaves 100, too few for the
        // extended offer at 150. That offer is refused, the coins and lives are unchanged, and the
        // coin shop opens instead, as its 1200 pack shows.
        Assert.Contains("RestoreLivePriceMesh: 100", offer);
        Assert.Contains("RestoreExtendLivePriceMesh: 150", offer);

        string restored = Run("press RestorePanelUIController OnRestoreButtonPressed", "show");
        Assert.Contains("moneyCount: 100", restored);
        Assert.Contains("life5: life", restored);

        string refused = Run("press TopPanelUIController OnBuyLivesButtonPressed", "press RestorePanelUIController OnRestoreExtendButtonPressed", "show");
        Assert.Contains("moneyCount: 100", refused);
        Assert.DoesNotContain("life6", refused);
        Assert.Contains("countMesh: 1200", refused);
    }

    [Fact]
    public void ExtendedLivesAreBoughtOnce()
    {
        Launch();
        string extended = Run("press TopPanelUIController OnBuyLivesButtonPressed", "press RestorePanelUIController OnRestoreExtendButtonPressed", "show");
        // 200 − 150 = 50, and a seventh life slot appears. A second visit no longer offers the
        // extension.
        Assert.Contains("moneyCount: 50", extended);
        Assert.Contains("life7: life", extended);

        string again = Run("press TopPanelUIController OnBuyLivesButtonPressed", "show");
        Assert.DoesNotContain("RestoreExtendLivePriceMesh", again);
    }

    [Fact]
    public void PurchaseAnsweredUnpaidAddsNoCoins()
    {
        Launch();
        string shop = Run("press TopPanelUIController OnBuyMoneyButtonPressed", "show");
        // Each pack shows the price the store holds for its own in-app id.
        Assert.Contains("countMesh: 100\npriceMesh: 0.99 USD\ncountMesh: 550\npriceMesh: 4.99 USD\ncountMesh: 1200\npriceMesh: 9.99 USD\n", shop);

        // GameStart.Sqba answers unpaid unless AnswerPaid is set, so the coins stay at 200, the
        // loader panel closes and nothing is sent to Firebase.
        Run("press CoinPackView:coinPack1 OnClick");
        Assert.Contains("purchase com.example.match3.coins_100", GameStart.Sqba.Requests);
        Assert.Contains("moneyCount: 200", Run("show"));
        Assert.Empty(Host.FindActive<PurshareLoaderController>());
        Assert.Equal("", Run("records firebase"));
        // A typed command reaches the GUI only: it can't answer for the store.
        Assert.Equal("no active AndroidSQBA\n", Run("press AndroidSQBA OnPurshareSuccess {\"iap\":\"com.example.match3.coins_1200\"}"));
        Assert.Equal(200, PlayerManager.instance.state.Money);
    }

    [Fact]
    public void PaidPurchaseAddsThePackCoinsAndIsRecorded()
    {
        Launch();
        Run("press TopPanelUIController OnBuyMoneyButtonPressed");
        // With a paid answer, pack 2 adds its 550 coins to the 200 held (750), and the recorded
        // purchase value is that pack's 4.99 price.
        GameStart.Sqba.AnswerPaid = true;

        Run("press CoinPackView:coinPack2 OnClick");
        Assert.Contains("moneyCount: 750", Run("show"));
        Assert.Equal("firebase ecommerce_purchase value=4.99\n", Run("records firebase"));
    }

    // Spins the wheel and returns the prize it took (the sector it emptied) with what the player had before.
    static RoulleteItem Spin(out long money, out int spells)
    {
        IPlayerState state = PlayerManager.instance.state;
        // The clone copies the array of item references, so the spin emptying a cell in
        // state.RoulleteItems leaves before intact.
        RoulleteItem[] before = (RoulleteItem[])state.RoulleteItems.Clone();
        money = state.Money;
        spells = state.SpellsDescription.Sum(s => s.count);
        // Press and release start the spin; wait 8 lets it stop and hand out the prize.
        GameStart.Command("press RouletteViewController OnPress true");
        GameStart.Command("press RouletteViewController OnPress false");
        GameStart.Command("wait 8");
        // The prize is the one cell that held an item before and is empty after. Single throws if
        // the spin emptied none or more than one.
        return before.Where((item, i) => item != null && state.RoulleteItems[i] == null).Single();
    }

    static void AssertPrizeAdded(RoulleteItem prize, long money, int spells)
    {
        IPlayerState state = PlayerManager.instance.state;
        // Only a money prize changes Money and only a spell prize changes the spell total; for any
        // other item type both must be unchanged.
        Assert.Equal(money + (prize.itemType == RoulleteItem.ItemType.money ? prize.count : 0), state.Money);
        Assert.Equal(spells + (prize.itemType == RoulleteItem.ItemType.spell ? prize.count : 0), state.SpellsDescription.Sum(s => s.count));
    }

    [Fact]
    public void FreeSpinAddsThePrizeAndARespinCostsCoins()
    {
        Launch();
        Run("press MapPanelUIController OnRoulleteButtonPressed");
        // A fresh wheel shows six prize counts, and after a spin five, because the taken sector is
        // emptied.
        Assert.Equal(6, Run("show").Split('\n').Count(l => l.StartsWith("countMesh:")));

        long money;
        int spells;
        RoulleteItem prize = Spin(out money, out spells);
        AssertPrizeAdded(prize, money, spells);
        string wheel = Run("show");
        Assert.Equal(5, wheel.Split('\n').Count(l => l.StartsWith("countMesh:")));
        Assert.Contains("m_RespinButtonMesh: 30", wheel);

        money = PlayerManager.instance.state.Money;
        Run("press RouletteViewController OnRespinPressed");
        // The respin costs the 30 coins shown on its button.
        Assert.Equal(money - 30, PlayerManager.instance.state.Money);
        prize = Spin(out money, out spells);
        AssertPrizeAdded(prize, money, spells);

        // Both spins are spent: the wheel closes and stays shut until the timeout has passed.
        Assert.Contains("timerToRoulleteActivation: 23:59:", Run("show"));
        Assert.DoesNotContain("countMesh", Run("press MapPanelUIController OnRoulleteButtonPressed", "show"));
    }

    [Fact]
    public void WheelDrawsNoTakenPrizeAndCountsTheEmptyCellsBeforeTheFirstFromTheLast()
    {
        Roullete wheel = new Roullete(30, 1, 1f, 2) { Items = new[] {
            new RoulleteItem(RoulleteItem.ItemType.money, 1, 0, 20, 1000), new RoulleteItem(RoulleteItem.ItemType.money, 2, 0, 50, 1), null } };
        // The first prize weighs 1000 of 1001: every draw lands on it while it is there.
        Assert.Equal(0, wheel.GenerateReward());
        // Taking the reward empties cell 0, and the bought respin allows another draw, which can
        // only land on cell 1 since cells 0 and 2 are empty.
        wheel.GetReward();
        wheel.OnRespinIsBought(true);
        Assert.Equal(1, wheel.GenerateReward());
        // Before the first cell come the last (empty), then the second prize.
        Assert.Equal(1, wheel.GetEmptyCellsBefore(0));
    }

    [Fact]
    public void WheelOpensByItselfOnALaterStartOnceTheTimeoutHasPassed()
    {
        Launch();
        // A spin taken and saved by pause leaves the timeout running, so the next start opens no
        // wheel.
        Run("press MapPanelUIController OnRoulleteButtonPressed", "press RouletteViewController OnPress true", "press RouletteViewController OnPress false", "wait 8");
        Run("press RouletteViewController OnTakePressed", "pause");
        Launch();
        Assert.Empty(Host.FindActive<RoulletePanelUIController>());

        // Moving the creation time one second into the past, in UTC, makes the following start
        // open the wheel panel on its own; OnStartForceSpin then spins it.
        RewriteSave("NewRoulleteCreateTime", Time(DateTime.UtcNow.AddSeconds(-1)));
        Launch();
        Assert.Single(Host.FindActive<RoulletePanelUIController>());
        long money;
        int spells;
        Run("press RoulletePanelUIController OnStartForceSpin");
        AssertPrizeAdded(Spin(out money, out spells), money, spells);
    }

    [Fact]
    public void VkBonusCreditsWhatTheConnectorGivesInRussianOnly()
    {
        Launch();
        // In English the sound switch is on the map but the VK button is not active.
        Assert.Contains("soundSprite", Run("show"));
        Assert.Contains("no active VKButtonController", Run("press VKButtonController OnOpenVKRequest"));

        // A later start opens the wheel by itself first.
        Launch(SystemLanguage.Russian);
        Run("back");
        Run("press VKButtonController OnOpenVKRequest");
        // The first request shows the connector once and credits nothing (still 200). After
        // MoneyToGive is set, the next request adds 100 and the prize panel shows it.
        Assert.Equal(1, GameStart.Vk.Shows);
        Assert.Contains("moneyCount: 200", Run("show"));

        GameStart.Vk.MoneyToGive = 100;
        Run("press VKButtonController OnOpenVKRequest");
        string prize = Run("show");
        Assert.Contains("moneyCount: 300", prize);
        Assert.Contains("m_PrizeTextMesh: 100", prize);
        Run("press VKPrizePanelUIController OnCloseRequest");
        Assert.Empty(Host.FindActive<VKPrizePanelUIController>());
    }

    [Fact]
    public void CurveMoveEndsOnTheWorldPointItIsSentToAndACubicCurveOnItsEnd()
    {
        Host.Reset();
        Transform parent = new GameObject("parent").transform;
        parent.position = new Vector3(5, 0);
        CurveMover item = new GameObject("item").AddComponent<CurveMover>();
        item.transform.parent = parent;
        // The parent sits at x 5, so the item starts at world x 6. Ending at world x 8 shows the
        // target is taken as a world point; as a local point it would end at 13.
        item.transform.localPosition = new Vector3(1, 0);
        item.MoveTo(new Vector2(8, 0), 0.1f);
        Host.Advance(0.2f);
        Assert.Equal(new Vector3(8, 0), item.transform.position);

        CubicBezierCurve curve = new CubicBezierCurve(Vector2.zero, new Vector2(0.2f, 0.8f), new Vector2(0.5f, 1), Vector2.one, 1, false);
        // At t = 1 the curve returns its end point (1, 1).
        Assert.Equal(Vector2.one, curve.GetValue(1));
    }

    [Fact]
    public void PaywallNeedingNoKeyShowsItsPanelAndPrice()
    {
        Launch();
        foreach (bool open in new[] { false, true })
        {
            Island gate = new Island(2, 2, "paywall_1", Island.IslandType.Paywall, 0, new int[0], Vector2.zero, 0, 0) { isOpen = open };
            GUIManager.instance.gameObject.SendMessage("OnPaywallSelected", gate);
            string shown = Run("show", "back");
            Assert.Empty(Host.Errors);
            // The price panel with 500 appears only for the open gate; the closed one shows no
            // price and logs no error.
            Assert.Equal(open, shown.Contains("m_BuyPaywallPriceMesh: 500"));
        }
    }

    [Fact]
    public void KeyCountChangingBeforeAPaywallIslandIsSetShowsNothing()
    {
        Launch();
        // A blank PaywallOpenController has no island set when the key count changes after it.
        Host.CreateBlank("paywallKeys", typeof(PaywallOpenController));
        Run("wait 1");
        ((PlayerState)PlayerManager.instance.state).Keys = 1;
        Assert.Empty(Host.Errors);
    }

    static object Field(object target, string name)
    {
        // GetField returns null for an unknown name, and GetValue on it then throws
        // NullReferenceException.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    // A generator that gives the samples it was made with, then 0.5.
    class Rolls : System.Random
    {
        /// <summary>
        /// System.Random's NextDouble and Next(max) are built on Sample, so overriding it sets
        /// their results: the queued values in order, then 0.5 for good.
        /// </summary>
        readonly Queue<double> samples;

        public Rolls(params double[] given)
        {
            samples = new Queue<double>(given);
        }

        protected override double Sample()
        {
            return samples.Count > 0 ? samples.Dequeue() : 0.5;
        }
    }

    // Spins the free spin and checks the wheel stopped within the half sector around the prize's sector.
    static void AssertWheelStopsInThePrizeSector()
    {
        RouletteViewController wheel = Host.FindActive<RouletteViewController>().Single();
        long money;
        int spells;
        Spin(out money, out spells);
        // On a wheel spun once the emptied cell is the only null, so IndexOf finds the prize's
        // sector.
        int sector = Array.IndexOf(PlayerManager.instance.state.RoulleteItems, null);
        float stop = ((GameObject)Field(wheel, "m_Field")).transform.eulerAngles.z;
        // Sector i is centred at i × 60 degrees (six sectors); the stop must lie within 30 either
        // side. For example, sector 5 is at 300, and a stop at 320 gives Turn −20.
        Assert.InRange(Turn(stop, sector * 60f), -30f, 30f);
    }

    [Fact]
    public void WheelStopsInThePrizeSector()
    {
        // Sector views the wheel holds before it first shows get their sectors' angles too (the prize drawn is the
        // last sector's).
        Launch();
        // AllObjects also finds the wheel while it is inactive, before it has shown.
        RouletteViewController wheel = Host.AllObjects<RouletteViewController>().Single();
        List<RoulleteItemView> views = (List<RoulleteItemView>)Field(wheel, "ItemVCs");
        for (int i = 0; i < 6; i++)
            views.Add(UnityEngine.Object.Instantiate((GameObject)Field(wheel, "m_ItemPrefab")).GetComponent<RoulleteItemView>());
        typeof(Roullete).GetField("_RAND", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new Rolls(0.999));
        Run("press MapPanelUIController OnRoulleteButtonPressed");
        AssertWheelStopsInThePrizeSector();

        // An empty stop rolled for a prize with no empty sector before it is an ordinary stop, however far it is
        // shifted (a new player again, with the free spin).
        Directory.Delete(SavePath, true);
        Launch();
        typeof(RouletteViewController).GetField("_RAND", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new Rolls(0, 0.99, 0, 0.99));
        Run("press MapPanelUIController OnRoulleteButtonPressed");
        AssertWheelStopsInThePrizeSector();
    }

    [Fact]
    public void DragAcrossTheTopOfTheWheelSpinsItTheWayItWasDragged()
    {
        Launch();
        Run("press MapPanelUIController OnRoulleteButtonPressed");
        RouletteViewController wheel = Host.FindActive<RouletteViewController>().Single();
        Transform field = ((GameObject)Field(wheel, "m_Field")).transform;
        // From just left of the top to just right of it: the drag turns the wheel by -10 degrees.
        Touch(95f);
        wheel.gameObject.SendMessage("OnPress", true);
        Touch(85f);
        // From 95 to 85 degrees the touch moves clockwise across the top, a negative turn.
        wheel.gameObject.SendMessage("OnDrag");
        float turned = 0f, z = field.eulerAngles.z;
        wheel.gameObject.SendMessage("OnPress", false);
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            // Summing per-frame turns, each kept within ±180 by Turn, keeps a pass through 0/360
            // from counting as a full circle.
            turned += Turn(z, field.eulerAngles.z);
            z = field.eulerAngles.z;
        }
        Assert.True(turned < 0f, "turned " + turned);
    }

    // Touches the screen at that angle (degrees from the x axis) around the centre of the GUI camera.
    static void Touch(float degrees)
    {
        Camera camera = UICamera.currentCamera;
        double a = degrees * Math.PI / 180;
        // Degrees become radians; the point lies 100 units from the camera position in the world
        // XY plane and is projected to screen pixels for the touch.
        UICamera.currentTouch.pos = camera.WorldToScreenPoint(camera.transform.position + new Vector3((float)Math.Cos(a), (float)Math.Sin(a), 0f) * 100f);
    }

    // The shortest turn from one angle to another, in degrees (-180 to 180).
    static float Turn(float from, float to)
    {
        // C#'s % keeps the dividend's sign, so (to − from) % 360 lies between −360 and 360. Adding
        // 540 makes it positive, and % 360 − 180 maps it to −180 up to (but not including) 180.
        // For example, from 350 to 10: 20 + 540 = 560, 560 % 360 = 200, 200 − 180 = 20.
        return ((to - from) % 360f + 540f) % 360f - 180f;
    }
}
