using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the start's own code, in a save folder of the test's own.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SavePath = Path.Combine(Path.GetTempPath(), "match3-test-" + Guid.NewGuid().ToString("N"));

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
