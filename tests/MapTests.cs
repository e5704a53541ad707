using System.Linq;
using Xunit;

public class MapTests : GameTest
{
    [Fact]
    public void StartReachesTheMapAndIslandOneListsItsLevels()
    {
        Launch();
        string map = Run("show");
        Assert.Contains("moneyCount: 200", map);
        Assert.Contains("life5: life", map);
        Assert.Contains("Island_1: open", map);
        Assert.Contains("Island_3: closed", map);

        string levels = Run("island 1", "show");
        Assert.Contains("m_AltarNameTextMesh: First Island", levels);
        Assert.Contains("m_NumberMesh: 1", levels);
        // Seven entries, each with three stars; only the first is open (the item prefab is no entry).
        Assert.Single(levels.Split('\n'), l => l.StartsWith("m_NumberMesh"));
        Assert.Equal(6, Count(levels, "m_LockedObject: lock"));
        Assert.Equal(21, Count(levels, "notTakenObject: no star"));
    }

    [Fact]
    public void ClosedIslandIsRefused()
    {
        Launch();
        string shown = Run("island 3", "show");
        Assert.DoesNotContain("m_AltarNameTextMesh", shown);
    }
}
