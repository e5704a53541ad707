using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The two mini games offered after a won level (jobs J13, J14), played from the start.</summary>
public class MiniGameTests : GameTest
{
    // Runs the typed commands of an example file (levels 1 to 3 are won there with the same swaps each run) on a
    // new save, up to the comment line that starts with `until`, and returns what the screen shows then. Given
    // `from`, it goes on in the same game from that comment line instead.
    string Play(string file, string until = null, string from = null)
    {
        string[] lines = File.ReadAllLines(Example(file));
        if (from == null)
        {
            if (Directory.Exists(SavePath))
                Directory.Delete(SavePath, true);
            Launch();
        }
        Run(lines.SkipWhile(l => from != null && !l.StartsWith("# " + from))
            .TakeWhile(l => until == null || !l.StartsWith("# " + until)).ToArray());
        return Run("show");
    }

    [Fact]
    public void MatchThreeMiniGamePaysTheBonusGemsBroughtDownAndIsNotOfferedAgain()
    {
        // The mini game panel shows the lives (the top panel is hidden).
        Assert.Contains("life5: life", Play("minigame-match3.txt", "Three gems under"));
        AssertSpellWithoutItsGemsLeavesTheBoardOpen((MatchThreeManager)Manager.instance.miniGameManager);
        SoundManager.instance.soundEnabled = false;
        string won = Play("minigame-match3.txt", "The free spell is", "Three gems under");
        Assert.Contains("Advertisement.Show ", Host.Records);
        Assert.Contains("levelNumberMesh: 1/2", won);
        Assert.Contains("moneyCount: 220", won);
        Assert.Equal(220, PlayerManager.instance.state.Money);
        Assert.Equal(1, PlayerManager.instance.state.SpellsDescription.Sum(s => s.count));
        Assert.True(PlayerManager.instance.state.LevelInformation.First(l => l.Id == 2).miniIsCompleted);
        Assert.True(SoundManager.instance.miniGameWinSource.mute);
    }

    [Fact]
    public void MemoryGamePaysTheCoinsLeftAndNothingWhenTheyRunOut()
    {
        string won = Play("minigame-memory.txt");
        Assert.Contains("Advertisement.Show ", Host.Records);
        Assert.Contains("levelNumberMesh: 1/3", won);
        Assert.Contains("moneyCount: 210", won);
        Assert.Equal(210, PlayerManager.instance.state.Money);

        string lost = Play("minigame-memory-lost.txt");
        Assert.Contains("levelNumberMesh: 1/3", lost);
        Assert.Contains("moneyCount: 200", lost);
        Assert.Equal(200, PlayerManager.instance.state.Money);
    }
}
