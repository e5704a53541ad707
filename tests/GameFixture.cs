using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the start's own code, in a save folder of the test's own.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SavePath = Path.Combine(Path.GetTempPath(), "match3-test-" + Guid.NewGuid().ToString("N"));

    protected const string Accept = "press PregamePanelUIController OnAcceptButtonPressed";

    protected static readonly string[] StartLevelOne = { "island 1", "level 1", Accept, "wait 3" };

    // From a lost level: closes the gift, the result and the level select.
    protected static readonly string[] BackToMap =
    {
        "press LiveGiftPanelController CloseButtonPressed", "press LoosePanelUIController OnCloseButtonPressed",
        "press LevelSelectPanelUIController OnDeclineButtonPressed",
    };

    // A file or folder under example/.
    protected static string Example(params string[] parts)
    {
        return Path.Combine(new[] { Path.GetDirectoryName(GameStart.FindDataPath()), "example" }.Concat(parts).ToArray());
    }

    // Starts from the save of an example folder.
    protected void UseSave(string folder)
    {
        Directory.CreateDirectory(SavePath);
        File.Copy(Example(folder, "save.xml"), Path.Combine(SavePath, "save.xml"), true);
    }

    protected static int Count(string shown, string line)
    {
        return shown.Split('\n').Count(l => l == line);
    }

    protected void Launch(UnityEngine.SystemLanguage language = UnityEngine.SystemLanguage.English, string server = null)
    {
        GameStart.Launch(SavePath, language, server);
    }

    protected string Run(params string[] commands)
    {
        string output = "";
        foreach (string command in commands)
            output += GameStart.Command(command);
        return output;
    }

    // A spell that asks for two gems (no spell of the game does).
    class TwoGemsSpell : Spell
    {
        public TwoGemsSpell() : base(0, "", "", 0, 0) { ActivateParameters = SpellActivateParams.NeedTwoGems; }
        public override Spell Copy() { return this; }
    }

    // A chosen spell that is given a null gem, or too few gems, leaves the board open to moves.
    protected static void AssertSpellWithoutItsGemsLeavesTheBoardOpen(MatchThreeManager gm)
    {
        foreach (Spell spell in new Spell[] { new RemoveCrossSpell(0, 1, "", "", 0, 0, null), new TwoGemsSpell() })
        {
            Assert.True(gm.State.CanMoveNow);
            gm.State.MainPlayer.selectedSpell = spell;
            Assert.False(gm.TickByGemsSelection(new Gem[] { null }));
            Assert.True(gm.State.CanMoveNow);
        }
    }

    public void Dispose()
    {
        UnityEngine.StandIn.Host.Reset();
        if (Directory.Exists(SavePath))
            Directory.Delete(SavePath, true);
    }
}
