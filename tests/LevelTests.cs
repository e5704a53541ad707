/*
 * Plays levels through the text commands of GameTest.Run and checks the lines that "show" prints,
 * with some tests reaching into the game's managers, controllers and state directly. Field cuts
 * the grid out of a shown screen. Swap tries neighbouring swaps on a copy of that grid and asks
 * HasLine whether each makes a line, and Play feeds such swaps back until the level ends;
 * LoseLevelFour builds on Play to reach a lost level. Tests that build a single component call
 * Host.Reset and move time with Host.Advance instead of launching the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Playing a level from the level select to its result (J3-J8), from the start.</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Pressed on the win panel; LoseLevelFour and the win test use it after a won level to open
    /// the next level's pregame panel.
    /// </summary>
    const string PlayNext = "press WinPanelUIController OnPlayNextLevelButtonPressed";

    // The field `show` prints while a level is open (rows of gem colours, '.' where no plain gem is), or null.
    static string[] Field(string shown)
    {
        // Splits on '\n' only, so the marker line must equal "field:" exactly; the grid is every
        // line after it up to an empty line or the next labelled line (one holding ':'). For
        // "field:\n12.34\n...\nmoves: 10" the rows start at "12.34" and stop before "moves: 10".
        string[] lines = shown.Split('\n');
        int at = Array.IndexOf(lines, "field:");
        // Null when no "field:" line exists; Play takes that as the end of the level, and tests as
        // proof that no board is open.
        return at < 0 ? null : lines.Skip(at + 1).TakeWhile(l => l.Length > 0 && !l.Contains(':')).ToArray();
    }

    /// <summary>
    /// Looks only right and down from each cell, which is enough since every line of three has a
    /// leftmost or topmost cell; char.IsDigit keeps '.' and marks such as 'B' from counting, so
    /// three dots make no line. Longer lines hold a line of three and are found too.
    /// </summary>
    static bool HasLine(char[][] g)
    {
        for (int y = 0; y < g.Length; y++)
            for (int x = 0; x < g[y].Length; x++)
            {
                char c = g[y][x];
                if (char.IsDigit(c) && (x + 2 < g[y].Length && g[y][x + 1] == c && g[y][x + 2] == c
                    || y + 2 < g.Length && g[y + 1][x] == c && g[y + 2][x] == c))
                    return true;
            }
        return false;
    }

    // A swap of two neighbouring plain gems of different colours that makes a line of three (or makes none),
    // searched from the top row down (or from the bottom up).
    static string Swap(string[] field, bool match, bool fromBottom = false)
    {
        for (int i = 0; i < field.Length; i++)
        {
            // With fromBottom each i names a row counted from the end: on 5 rows i = 0 gives y =
            // 4.
            int y = fromBottom ? field.Length - 1 - i : i;
            for (int x = 0; x < field[y].Length; x++)
                foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
                {
                    // Only the right and the lower neighbour are tried, so each pair of cells is
                    // tried once.
                    int x2 = x + d[0], y2 = y + d[1];
                    // Skips a neighbour past the edge or on a shorter row, a cell that is not a
                    // plain gem, and two gems of one colour, whose swap would leave the grid as it
                    // was.
                    if (y2 >= field.Length || x2 >= field[y2].Length || !char.IsDigit(field[y][x])
                        || !char.IsDigit(field[y2][x2]) || field[y][x] == field[y2][x2])
                        continue;
                    // The trial swap is made on a copy of the rows, so field stays as shown for
                    // the next try.
                    char[][] g = field.Select(r => r.ToCharArray()).ToArray();
                    g[y][x] = field[y2][x2];
                    g[y2][x2] = field[y][x];
                    // HasLine checks the whole copy, so a swap that makes no line is only found on
                    // a grid with no line anywhere else.
                    if (HasLine(g) == match)
                        return string.Format("swap {0} {1} {2} {3}", x, y, x2, y2);
                }
        }
        // Null when no pair qualifies; Play then only waits.
        return null;
    }

    static int Number(string shown, string name)
    {
        // The pattern takes a whole line of the name, ": ", then digits, spaces and commas, which
        // the next line strips before parsing: "score: 1,230" gives 1230. A missing line gives -1.
        Match m = Regex.Match(shown, "^" + name + ": ([0-9 ,]+)$", RegexOptions.Multiline);
        return m.Success ? int.Parse(Regex.Replace(m.Groups[1].Value, "[^0-9]", "")) : -1;
    }

    // Plays matching swaps until the level is over (no field) or its moves ran out; the offer of a mini game
    // after a won level is declined. Returns what the screen shows then.
    string Play(bool fromBottom = true)
    {
        // At most 80 turns; a level that runs longer throws with the screen shown at that point.
        for (int turn = 0; turn < 80; turn++)
        {
            string shown = Run("show");
            // This mesh shows on the offer of extra moves after the moves run out, so the lost
            // level is returned before any panel closes.
            if (shown.Contains("m_AddStepTextMesh"))
                return shown;
            if (shown.Contains("mini game offer"))
            {
                // Declines the mini game and waits 5 for the next panel before showing the screen
                // again.
                Run("press GamePanelUIController OnCancelMinigameButtonPressed", "wait 5");
                continue;
            }
            string[] field = Field(shown);
            if (field == null)
                return shown;
            string swap = Swap(field, true, fromBottom);
            // After a swap, wait 3 lets the board settle before the next show; with no matching
            // swap the turn waits 1 and then 3 and looks again.
            Run(swap ?? "wait 1", "wait 3");
        }
        throw new Exception("the level did not end: " + Run("show"));
    }

    // Wins levels 1 to 3 of island 1 and plays level 4 (clear the jelly in 20 moves) away from the jelly at the
    // bottom until its moves run out.
    string LoseLevelFour()
    {
        // StartLevelOne waits 3 after accepting, so the board is open when Play starts.
        Run(StartLevelOne);
        Play();
        // Each turn opens the next level through its pregame panel; levels 2 and 3 are played
        // inside the loop, level 4 only after it.
        for (int level = 2; level <= 4; level++)
        {
            Run(PlayNext, "wait 3", Accept, "wait 3");
            if (level < 4)
                Assert.Contains("levelNumberMesh: 1/" + level, Play());
        }
        string shown = Play(false);
        // Play returns at the extra-moves offer, whose screen still shows the moves at 0.
        Assert.Contains("moves: 0", shown);
        return shown;
    }

    [Fact]
    public void SelectedLevelShowsItsMissionAndStartsWithItsMovesAndScore()
    {
        Launch();
        // Stops at the pregame panel of level 1 without accepting, so its mission and three
        // unearned stars are shown.
        string pregame = Run("island 1", "level 1", "show");
        Assert.Contains("leveNumberMesh: 1/1", pregame);
        Assert.Contains("missionTextMesh: Score 30 points in 10 moves", pregame);
        Assert.Equal(3, Count(pregame, "notTakenObject: no star"));

        string game = Run(Accept, "wait 3", "show");
        Assert.Contains("moves: 10", game);
        Assert.Contains("score: 0", game);
        Assert.Contains("pointsToGo: 30", game);
        // Five rows of five show the 5x5 board of level 1, next to counters that start at the
        // mission's 10 moves and 30 points.
        Assert.Equal(new[] { 5, 5, 5, 5, 5 }, Field(game).Select(r => r.Length));

        // On a score bar 100 wide the divider of the top score sits at its end.
        PointsPanelUIController points = Host.FindActive<GamePanelUIController>().Single().pointsPanelController;
        // One required score makes 30 the top score, so its divider is dividers[0].
        points.maxFillWidth = points.endDivX = 100f;
        points.requiredPoints = new[] { 30 };
        points.UpdateView();
        Assert.Equal(100f, points.dividers[0].localPosition.x);
    }

    [Fact]
    public void StartWithNoLivesOpensTheRestorePanelInstead()
    {
        Launch();
        Run("island 1", "level 1");
        // Each turn spends one life: accepting opens the level, the exit dialog's accept counts as
        // a loss, and restarting from the loss panel returns to the pregame panel for the next
        // Accept.
        for (int life = 5; life > 0; life--)
        {
            Run(Accept, "wait 3", "press GamePanelUIController OnExitButtonPressed",
                "press GameExitPanelUIController OnAcceptButtonPressed", "wait 5",
                "press LiveGiftPanelController CloseButtonPressed", "press LoosePanelUIController OnRestartButtonPressed");
        }
        string none = Run("show");
        for (int life = 1; life <= 5; life++)
            Assert.Contains("life" + life + ": no life", none);

        // Without a life the accept opens no board, so Field gives null, and the restore panel's
        // price line shows instead.
        string refused = Run(Accept, "wait 3", "show");
        Assert.Null(Field(refused));
        Assert.Contains("RestoreLivePriceMesh: 100", refused);
    }

    [Fact]
    public void SwapWithoutMatchIsTakenBackAndSwapWithMatchScores()
    {
        Launch();
        string[] before = Field(Run(StartLevelOne.Concat(new[] { "show" }).ToArray()));

        // After wait 1 the swap without a match has been taken back, so the grid, moves and score
        // equal those before it.
        string back = Run(Swap(before, false), "wait 1", "show");
        Assert.Equal(before, Field(back));
        Assert.Contains("moves: 10", back);
        Assert.Contains("score: 0", back);

        // Swap searches before again, which holds since the grid was restored; one matching swap
        // spends one of the 10 moves and scores at least the mission's 30 points.
        string scored = Run(Swap(before, true), "show");
        Assert.NotEqual(before, Field(scored));
        Assert.Contains("moves: 9", scored);
        Assert.True(Number(scored, "score") >= 30);
    }

    [Fact]
    public void WinShowsItsStarsAndOpensTheNextLevelWhichIsSaved()
    {
        Launch();
        Run(StartLevelOne);
        string won = Play();
        Assert.Contains("levelNumberMesh: 1/1", won);
        Assert.Equal(1, Count(won, "takenObject: star"));
        // A win spends no life: the fifth slot still shows one.
        Assert.Contains("life5: life", won);

        Assert.Contains("leveNumberMesh: 1/2", Run(PlayNext, "wait 3", "show"));
        Run(Accept, "wait 3");
        string second = Play();
        Assert.Contains("levelNumberMesh: 1/2", second);

        // Launching again on the same SavePath restarts from the save, so the stars counted below
        // come from it.
        Launch();
        // back leaves the level's result for the map; the level select then holds the stars of
        // both won levels, and level 3 opens with its own mission.
        string select = Run("back", "island 1", "show");
        Assert.Equal(Count(won, "takenObject: star") + Count(second, "takenObject: star"), Count(select, "takenObject: star"));
        Assert.Contains("missionTextMesh: Score 60 points in 15 moves", Run("level 3", "show"));
    }

    [Fact]
    public void NextLevelStartedAfterAWinReservesALife()
    {
        Launch();
        Run(StartLevelOne);
        Play();
        // Starts the level after level 1 directly, without pressing through the win panel.
        Manager.instance.StartLevelAfter(1);
        Assert.Equal(2, Manager.instance.GameManager.State.Field.Level.Id);
        Assert.Equal(1, PlayerManager.instance.state.ReservedLives);
    }

    [Fact]
    public void ExplodedBombLeavesItsPlaceToTheGemThatFallsIn()
    {
        Launch();
        string[] file = System.IO.File.ReadAllLines(Example("level-bomb.txt"));
        // Runs the example's commands up to its comment line starting "# a match with the bomb",
        // which leave the bomb 'B' in row 4, column 2 of the field.
        string made = Run(file.TakeWhile(l => !l.StartsWith("# a match with the bomb")).ToArray());
        Assert.Equal('B', Field(made)[4][2]);
        // Swaps the gem just left of the bomb with the one in the next printed row; after it no
        // row holds a 'B'.
        string[] blown = Field(Run("swap 1 4 1 5", "wait 3", "show"));
        Assert.DoesNotContain(blown, r => r.Contains('B'));
        // Swapping the bomb's old cell with its left neighbour is taken as a move, so the cell
        // holds a gem that fell in: the move count drops and the grid changes.
        string swapped = Run("swap 2 4 1 4", "wait 3", "show");
        Assert.Contains("moves: 17", swapped);
        Assert.NotEqual(blown, Field(swapped));
    }

    [Fact]
    public void LineGemThreeWideClearsItsLineAndBothNeighbouringLinesButItsOwnCell()
    {
        Launch();
        Run(StartLevelOne);
        MatchThreeManager gm = Manager.instance.GameManager;
        foreach (CrossExplodeGem gem in new CrossExplodeGem[] { new VerticalExplodeGem(0, 1, new GamePoint(2, 2)), new HorisontalExplodeGem(0, 1, new GamePoint(2, 2)) })
        {
            gem.Width = 3;
            // Each cell hit as 10 * its line (the column of a vertical gem, the row of a horizontal one) + its place on it.
            var hit = gem.DestroyGem(gm).StrongExplosion.Select(p => gem is VerticalExplodeGem ? p.x * 10 + p.y : p.y * 10 + p.x);
            Assert.Equal(new[] { 10, 11, 12, 13, 14, 20, 21, 23, 24, 30, 31, 32, 33, 34 }, hit.OrderBy(n => n));
        }
    }

    [Fact]
    public void GemHeldByBricksStaysAndItsFreeNeighbourDriftsIntoTheGap()
    {
        Launch();
        Run(StartLevelOne);
        GameState state = Manager.instance.GameManager.State;
        // Bricks under the empty cell 2 1 and beside its lower left gem: only the lower right gem may drift in.
        foreach (GamePoint brick in new[] { new GamePoint(2, 0), new GamePoint(1, 1) })
        {
            // The gem is removed before the brick is added, so the brick's cell holds no gem.
            state.GemField.Remove(brick);
            state.Field.AddCell(new Brick(brick, 1), brick);
        }
        state.GemField.Remove(new GamePoint(2, 1));
        Gem left = state.GemField[new GamePoint(1, 0)], right = state.GemField[new GamePoint(3, 0)];
        // CheckDrift is not public, so it is called once through reflection on the live manager,
        // without waiting for a frame.
        typeof(MatchThreeManager).GetMethod("CheckDrift", System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Instance).Invoke(Manager.instance.GameManager, null);
        // Assert.Same checks the very objects: the left gem stays in place and the right gem
        // itself moves into 2 1.
        Assert.Same(left, state.GemField[new GamePoint(1, 0)]);
        Assert.Same(right, state.GemField[new GamePoint(2, 1)]);
    }

    [Fact]
    public void LevelLostWhenItsMovesRunOutSpendsALifeAndCanBeRestarted()
    {
        Launch();
        LoseLevelFour();
        // The loss button answers the extra-moves offer; after the gift closes, the result panel
        // of 1/4 shows with one life spent.
        string lost = Run("press GamePanelUIController OnLooseButtonPressed", "wait 5",
            "press LiveGiftPanelController CloseButtonPressed", "show");
        Assert.Contains("levelNumberMesh: 1/4", lost);
        Assert.Contains("life4: life", lost);
        Assert.Contains("life5: no life", lost);

        // Restarting from the loss panel reopens the pregame panel of level 4 rather than the
        // board.
        Assert.Contains("missionTextMesh: Clear all the jelly in 20 moves",
            Run("press LoosePanelUIController OnRestartButtonPressed", "show"));
    }

    [Fact]
    public void LeavingThroughTheExitDialogCountsAsALoss()
    {
        Launch();
        // back during a level opens the exit dialog rather than leaving at once.
        string asked = Run(StartLevelOne.Concat(new[] { "back", "show" }).ToArray());
        Assert.Contains("messageMesh: Leave the level? It counts as a loss.", asked);

        string left = Run("press GameExitPanelUIController OnAcceptButtonPressed", "wait 5",
            "press LiveGiftPanelController CloseButtonPressed", "show");
        // Accepting the dialog closes the board and shows the result of level 1 with the fifth
        // life spent, as a loss by moves does.
        Assert.Null(Field(left));
        Assert.Contains("levelNumberMesh: 1/1", left);
        Assert.Contains("life5: no life", left);
        Assert.Contains("life4: life", left);
    }

    [Fact]
    public void ExtraMovesArePaidWithCoinsOrAnAdAndTooFewCoinsOpenTheShop()
    {
        Launch();
        string lost = LoseLevelFour();
        // The offer of 5 extra moves costs 50 coins; no life line shows while it is open.
        Assert.Contains("m_AddStepTextMesh: +5 moves", lost);
        Assert.DoesNotContain("life1:", lost);
        Assert.Contains("m_PriceTextMesh: 50", lost);

        string bought = Run("press GamePanelUIController OnBuyDefaultStepAfterLosePressed", "wait 3", "show");
        Assert.Contains("moves: 5", bought);

        // Two spells leave 30 coins: too few for the next 5 moves, so the shop opens.
        for (int spell = 0; spell < 2; spell++)
            Run("press SpellUIController OnClick", "press GamePanelUIController OnSpellUsageAccepted", "touch 0 0", "wait 3");
        // Play again runs the 5 bought moves down to 0 and returns at the next offer.
        Assert.Contains("moves: 0", Play(false));
        // With 30 coins the same button opens the shop instead of buying, and the shop's screen
        // shows the 30 coins.
        string shop = Run("press GamePanelUIController OnBuyDefaultStepAfterLosePressed", "wait 3", "show");
        Assert.Contains("moneyCount: 30", shop);
        Assert.Contains("countMesh: 1200", shop);

        // Closing the shop leaves the offer open, and the ad button then buys 3 moves instead of
        // 5.
        string ad = Run("press ShopPanelUIController OnCloseButtonPressed", "wait 3",
            "press GamePanelUIController OnBuyByAdsStepAfterLosePressed", "wait 3", "show");
        Assert.Contains("moves: 3", ad);
    }

    [Fact]
    public void SpellIsPaidAndClearsTheRowAndColumnOfTheTouchedGem()
    {
        Launch();
        // The spell list offers the three spells that work.
        Assert.Equal(3, Run(StartLevelOne.Concat(new[] { "show" }).ToArray()).Split('\n').Count(l => l.StartsWith("foreground: spell_")));
        AssertSpellWithoutItsGemsLeavesTheBoardOpen(Manager.instance.GameManager);
        // A spell asked for while the board settles stays on the level's list.
        GameState state = Manager.instance.GameManager.State;
        // A cross spell is put on the list and requested while CanMoveNow is false, as while the
        // board settles; the request leaves it on the list, and CanMoveNow is set back so the
        // buttons below work.
        Spell cross = new RemoveCrossSpell(1, 1, "", "", 0, 0, null);
        state.MainPlayer.availableSpells.Add(cross);
        state.CanMoveNow = false;
        Manager.instance.GameManager.OnActivateSpellRequest(1);
        Assert.Contains(cross, state.MainPlayer.availableSpells);
        state.CanMoveNow = true;
        // SpellUIController:2 and :1 pick spell buttons by number; declining closes the first
        // offer before the second opens.
        string bomb = Run("press SpellUIController:2 OnClick", "show");
        Assert.Contains("spellDescriptionMesh: Blows up the gems around one gem", bomb);
        string offered = Run("press GamePanelUIController OnSpellUsageDelcined", "press SpellUIController:1 OnClick", "show");
        Assert.Contains("spellDescriptionMesh: Clears a whole row and column", offered);
        Assert.Contains("priceMesh: 60", offered);

        // Accepting spends the 60 coins, 200 down to 140, on the touched gem 2 2; after wait 5 the
        // result of level 1 shows three stars.
        string used = Run("press GamePanelUIController OnSpellUsageAccepted", "touch 2 2", "wait 5", "show");
        Assert.Contains("moneyCount: 140", used);
        Assert.Contains("levelNumberMesh: 1/1", used);
        Assert.Equal(3, Count(used, "takenObject: star"));
    }

    [Fact]
    public void CageViewGoesWhenItsCellIsDestroyedWithNoGemOrPiecesInIt()
    {
        Launch();
        // Builds the cells level of the example up to its comment line starting "# level 6".
        Run(System.IO.File.ReadAllLines(Example("level-cells.txt")).TakeWhile(l => !l.StartsWith("# level 6")).ToArray());
        CageViewController cage = Host.FindActive<CageViewController>().First();
        // With no pieces container and no gem at its point, the cage view has nothing to break
        // apart when its cell is destroyed.
        cage.cagePiecesContainer = null;
        Manager.instance.GameManager.State.GemField.Remove(cage.model.point);
        Host.FindActive<FieldViewController>().Single().DestroyCell(cage.model);
        Run("wait 3");
        // == null is true for a destroyed Unity object, so the view is gone; Host.Errors, which
        // Debug.LogError and LogException fill, stays empty.
        Assert.True(cage == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TwoGemSelectionTakesANeighbourWithoutSwappingIt()
    {
        Launch();
        string[] before = Field(Run(StartLevelOne.Concat(new[] { "show" }).ToArray()));
        // With two-gem selection on, the swap command only picks the two gems: the board and the
        // 10 moves stay, though the swap would match.
        Host.FindActive<FieldViewController>().Single().NeedTwoGemsRequest();
        string after = Run(Swap(before, true), "wait 1", "show");
        Assert.Equal(before, Field(after));
        Assert.Contains("moves: 10", after);
    }

    [Fact]
    public void DestroyerSendsItsParticleToTheCellItDestroys()
    {
        Launch();
        Run(StartLevelOne);
        // Its only destroyed point is cell 4 4, the corner opposite its place 0 0.
        DestroyerGem gem = new DestroyerGem(999, 0, new GamePoint(0, 0));
        gem.allDestroyedPoints.AddLast(new GamePoint(4, 4));
        // GemAdded makes the gem's view, found after a frame as the one active
        // DestroyerGemViewController.
        Host.FindActive<FieldViewController>().Single().GemAdded(gem);
        Run("wait 1");
        DestroyerGemViewController view = Host.FindActive<DestroyerGemViewController>().Single();
        // Starts the unite animation with 0.1; the wait of 0.4 below gives it time to send the
        // particle.
        view.StartUniteAnimation(0.1f);
        Run("wait 0.4");
        // Cell 4 4 of the 5x5 field, in the field's space.
        Assert.Equal(new Vector3(1, -3), Host.FindActive<StepParticleController>().Single(p => p.transform.parent == view.transform.parent).transform.localPosition);
    }

    // An effect that ends a frame after its launch and, as its own listener, launches itself again from its first end.
    class RelaunchedFx : AbstractGemFx, IGemFxListener
    {
        public int ends;

        protected override void Launching()
        {
            // Ends one frame later through a coroutine, so LaunchFx returns before End runs.
            StartCoroutine(EndNextFrame());
        }

        IEnumerator EndNextFrame()
        {
            yield return null;
            End();
        }

        public void OnFxIsEnded(AbstractGemFx fx)
        {
            // Relaunches only on the first end, with itself again as listener, so the second end
            // stops the chain at two.
            if (++ends == 1)
                LaunchFx(mStartPoint, new LinkedList<GemViewController>(), null, this, cachedTransform.parent);
        }
    }

    [Fact]
    public void EffectRelaunchedFromItsEndRunsToItsOwnEnd()
    {
        // No Launch: Host.Reset clears the host, and the effect runs on bare GameObjects.
        Host.Reset();
        RelaunchedFx fx = new GameObject("fx").AddComponent<RelaunchedFx>();
        fx.LaunchFx(new GamePoint(0, 0), new LinkedList<GemViewController>(), null, fx, new GameObject("field").transform);
        // 0.2 seconds of frames cover both one-frame runs; after the second end the effect's
        // object is inactive.
        Host.Advance(0.2f);
        Assert.Equal(2, fx.ends);
        Assert.False(fx.gameObject.activeSelf);
    }

    [Fact]
    public void WaterStarsComeBackWhenTimeRisesAgainThoughOneTimeHasNoStarView()
    {
        Host.Reset();
        WaterStarsViewController water = new GameObject("water").AddComponent<WaterStarsViewController>();
        water.stars = new[] { new GameObject("star").AddComponent<StarDropView>() };
        // Two times, 5 and 3, against a single star view: the second time has no view.
        water.PrepareView(10, 0, 10, new[] { 5, 3 });
        // Time 2 is under both, and after a second of frames the star is hidden; rising to 6 shows
        // it again.
        water.OnUpdateTime(2);
        Host.Advance(1);
        Assert.False(water.stars[0].gameObject.activeSelf);
        water.OnUpdateTime(6);
        Assert.True(water.stars[0].gameObject.activeSelf);
    }

    [Fact]
    public void SpellTheSaveHoldsNoCountForIsOfferedAtItsPrice()
    {
        Launch();
        // Clears the saved spell counts, so the offer must come from the spell's price alone.
        PlayerManager.instance.state.SpellsDescription.Clear();
        string offered = Run(StartLevelOne.Concat(new[] { "press SpellUIController:1 OnClick", "show" }).ToArray());
        Assert.Contains("priceMesh: 60", offered);
        Assert.Empty(Host.Errors);
    }
}
