// Stand-in for UnityEngine's static services (Unity is the host and is not here): Application (settings from
// Host), Screen, Time (fixed step), Input (keys pressed through Host; the mouse stays at 0,0), Debug (console),
// QualitySettings, SystemInfo, and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Application
    {
        public static SystemLanguage systemLanguage { get { return Host.Language; } }
        public static string persistentDataPath { get { return Host.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Host.DataPath, "StreamingAssets"); } }
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Only adds the address to Host.Records in this stub, unlike Unity, which opens it in the
        /// browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.Records.Add("OpenURL " + url);
        }
    }

    public sealed class Screen
    {
        public static int width { get { return Host.ScreenWidth; } }
        public static int height { get { return Host.ScreenHeight; } }
    }

    public sealed class Time
    {
        public static float deltaTime { get { return Host.DeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)Engine.time; } }
    }

    public sealed class Input
    {
        internal static HashSet<KeyCode> next = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// The mouse stays at the origin in this stub, unlike Unity, where this gives the current
        /// mouse position in pixels.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Host.Errors.Add(message + "");
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Host.Errors.Add(exception + "");
            Console.Error.WriteLine("Exception: " + exception);
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public sealed class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Menu = 319
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
