/*
 * Checks the map and the level select from a fresh start, through the commands of GameTest.Run and
 * the printed screen, and through calls on the live controllers found with Host.FindActive.
 */
using System.Linq;
using Com.Drasara.Match3.Controller.Map;
using Com.Drasara.Match3.Druids.Controller.LevelItem;
using UnityEngine.StandIn;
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
        // A closed island opens no level select, so no altar name is printed.
        string shown = Run("island 3", "show");
        Assert.DoesNotContain("m_AltarNameTextMesh", shown);
    }

    [Fact]
    public void LevelSelectListsTheLevelsFoundInTheConfigurationOnceEach()
    {
        Launch();
        Run("island 1");
        Island first;
        Configuration.TryGetIsland(1, out first);
        // The island's list names a level the configuration lacks (999) between two it has.
        Island listed = new Island(first.id, first.number, first.name, first.type, first.valueCount, new[] { 1, 999, 2 }, first.position, 0, 0);
        Host.FindActive<LevelSelectPanelUIController>().Single().SetData(listed, false);
        Run("wait 1");
        // Items without a level, such as the prefab, are left out; the others keep the list's
        // order with 999 dropped.
        Assert.Equal(new[] { 1, 2 }, Host.FindActive<LevelItemViewController>().Where(i => i.Level != null).Select(i => i.Level.Id));
    }

    [Fact]
    public void TheMapLeftForALevelIsNoLongerBlockedOrUnblocked()
    {
        Launch();
        MapViewController map = Host.FindActive<MapViewController>().Single();
        // The map is taken before the level starts; afterwards == null shows it destroyed, while
        // its C# object can still be read.
        Run(StartLevelOne);
        Assert.True(map == null);
        bool left = map.TouchIsBlocked;
        // Blocking and unblocking activity leaves the destroyed map's flag where it was.
        EventManager.instance.BlockActivity();
        Assert.Equal(left, map.TouchIsBlocked);
        EventManager.instance.UnblockActivity();
        Assert.Equal(left, map.TouchIsBlocked);
    }
}
