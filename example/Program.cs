// The start: `dotnet run --project example [-- --save DIR] [--lang Russian] [--server URL] < commands.txt`
// (without --server it runs the stand-in game server of stubs/GameServer, its players kept in the save folder)
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string save = Path.Combine(Path.GetTempPath(), "match3-save");
        SystemLanguage language = SystemLanguage.English;
        string server = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--save")
                save = args[i + 1];
            else if (args[i] == "--lang")
                language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[i + 1]);
            else if (args[i] == "--server")
                server = args[i + 1];
        }
        // Without --server the start runs the stand-in game server on 127.0.0.1 and prints what it answers; it keeps
        // its players in the save folder, so a second start with the same --save is known to it.
        if (server == null)
            server = new Servers.GameServer(Path.Combine(save, "gameserver.json")) { Log = Console.Out }.Url;
        GameStart.Launch(save, language, server);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.Write(GameStart.Command(line));
        }
        // Input has ended: the game is closed as Unity closes it.
        GameStart.Quit();
    }
}
