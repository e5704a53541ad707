// Stand-in for the part of Unity that hosts the game (Unity is the host and is not here): settings, the scene
// and prefab builders, the player loop, input, native plug-ins and native answers. Used by the start and tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        static Dictionary<string, KeyValuePair<Type, Action<GameObject>>> prefabTable =
            new Dictionary<string, KeyValuePair<Type, Action<GameObject>>>();
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, object> natives = new Dictionary<string, object>();
        static List<string[]> nativeAnswers = new List<string[]>();
        static int sceneMark;

        public static string DataPath;
        public static string PersistentDataPath;
        public static SystemLanguage Language;
        public static int ScreenWidth;
        public static int ScreenHeight;
        public static float DeltaTime;

        // What the stand-ins were given (web requests, ads, URLs, social reports) and every logged error.
        public static List<string> Records = new List<string>();
        public static List<string> Errors = new List<string>();

        static Host()
        {
            Reset();
        }

        public static void Reset()
        {
            Engine.Reset();
            prefabTable.Clear();
            prefabs.Clear();
            natives.Clear();
            nativeAnswers.Clear();
            Records.Clear();
            Resources.fileTextures.Clear();
            Errors.Clear();
            Input.next.Clear();
            Input.down.Clear();
            Random.Reset();
            Social.Reset();
            global::AppMetrica.ReportedEvents.Clear();
            global::Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Clear();
            DataPath = Directory.GetCurrentDirectory();
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "standin-persistent");
            Language = SystemLanguage.English;
            ScreenWidth = 720;
            ScreenHeight = 1280;
            DeltaTime = 1f / 30f;
        }

        public static void RegisterPrefab(string resourcesPath, Type rootComponent, Action<GameObject> setup = null)
        {
            prefabTable[resourcesPath] = new KeyValuePair<Type, Action<GameObject>>(rootComponent, setup);
            prefabs.Remove(resourcesPath);
        }

        // The blank prefab of a registered path, built once (it takes no part in the player loop).
        internal static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject made))
            {
                return made;
            }
            if (!prefabTable.TryGetValue(path, out KeyValuePair<Type, Action<GameObject>> entry))
            {
                return null;
            }
            Engine.buildingPrefab++;
            try
            {
                made = Blanks.Build(Path.GetFileName(path), new[] { entry.Key });
                prefabs[path] = made;
                if (entry.Value != null)
                {
                    entry.Value(made);
                }
            }
            finally
            {
                Engine.buildingPrefab--;
            }
            return made;
        }

        public static void BeginScene()
        {
            sceneMark = Engine.Hold();
        }

        public static void EndScene()
        {
            Engine.Release(sceneMark);
        }

        public static GameObject CreateBlank(string name, params Type[] components)
        {
            return Blanks.Create(name, components);
        }

        // One frame: native answers queued since the last frame arrive first (as Unity delivers them), then
        // Start, Update, LateUpdate, coroutines and the pending destroys.
        public static void Frame()
        {
            List<string[]> answers = new List<string[]>(nativeAnswers);
            nativeAnswers.Clear();
            foreach (string[] a in answers)
            {
                GameObject target = Engine.objects.Find(o => o.activeInHierarchy && o.name == a[0]);
                if (target == null)
                {
                    Debug.LogError("UnitySendMessage: no active GameObject named " + a[0]);
                    continue;
                }
                target.SendMessage(a[1], a[2]);
            }
            HashSet<KeyCode> keys = Input.down;
            Input.down = Input.next;
            Input.next = keys;
            Input.next.Clear();
            Engine.Frame(DeltaTime);
            Input.down.Clear();
        }

        public static void Advance(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / DeltaTime - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static List<T> FindActive<T>()
        {
            return Find<T>(true);
        }

        public static List<T> AllObjects<T>()
        {
            return Find<T>(false);
        }

        static List<T> Find<T>(bool activeOnly)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || activeOnly && !go.activeInHierarchy)
                {
                    continue;
                }
                found.AddRange(go.GetComponents<T>());
            }
            return found;
        }

        public static void PressKey(KeyCode key)
        {
            Input.next.Add(key);
        }

        public static void RegisterNative(string javaClassName, object impl)
        {
            natives[javaClassName] = impl;
        }

        internal static object Native(string javaClassName)
        {
            return natives.TryGetValue(javaClassName, out object impl) ? impl : null;
        }

        // A native plug-in's answer: SendMessage(method, arg) to the active GameObject of that name, delivered at
        // the start of the next frame as Unity does.
        public static void UnitySendMessage(string gameObjectName, string method, string arg)
        {
            nativeAnswers.Add(new[] { gameObjectName, method, arg });
        }
    }
}
