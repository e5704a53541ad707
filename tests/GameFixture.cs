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

    public void Dispose()
    {
        UnityEngine.StandIn.Host.Reset();
        if (Directory.Exists(SavePath))
            Directory.Delete(SavePath, true);
    }
}
