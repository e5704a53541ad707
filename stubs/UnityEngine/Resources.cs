// Stand-in for UnityEngine's Resources, TextAsset, AsyncOperation/ResourceRequest, WWW and WWWForm (Unity is the
// host and is not here). Text from <data>/Resources/<path>.json|.txt, blank prefabs from Host.RegisterPrefab,
// named placeholders for clips/sprites/textures; WWW reads local files and talks HTTP only to the loopback host;
// UnloadUnusedAssets records the file textures nothing holds any more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string content = "";

        public string text { get { return content; } }

        internal static TextAsset Make(string name, string text)
        {
            return new TextAsset { name = name, content = text };
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// The asset is loaded at once and isDone is already true, so the request finishes in the
        /// same frame instead of over later frames as in Unity.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { asset = Load(path, typeof(T)) };
        }

        // Textures read from files by WWW, with their url, until UnloadUnusedAssets finds that nothing holds them
        // (as Unity, it sweeps what is not reachable: here the garbage collector tells) and records them unloaded.
        internal static List<KeyValuePair<WeakReference, string>> fileTextures = new List<KeyValuePair<WeakReference, string>>();

        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            foreach (KeyValuePair<WeakReference, string> texture in fileTextures.FindAll(t => !t.Key.IsAlive))
            {
                Host.Records.Add("UnloadUnusedAssets " + texture.Value);
                fileTextures.Remove(texture);
            }
            return new AsyncOperation();
        }

        static Object Load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject prefab = Host.Prefab(path);
                if (prefab != null)
                {
                    return prefab;
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in new[] { ".json", ".txt" })
                {
                    string file = Path.Combine(Host.DataPath, "Resources", path + ext);
                    if (File.Exists(file))
                    {
                        return TextAsset.Make(name, File.ReadAllText(file));
                    }
                }
            }
            // These types get a named placeholder for any path, even one with no asset behind it,
            // where Unity's Resources.Load returns null.
            if (type == typeof(AudioClip) || type == typeof(Sprite) || type == typeof(Texture2D))
            {
                Object placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = name;
                return placeholder;
            }
            if (type == typeof(Texture))
            {
                return new Texture2D(0, 0) { name = name };
            }
            return null;
        }
    }

    public sealed class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        Task<byte[]> request;
        byte[] data;
        string failure;
        bool finished;
        Texture2D tex;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            string body = form == null ? null : new FormUrlEncodedContent(form.fields).ReadAsStringAsync().Result;
            Host.Records.Add((form == null ? "GET " : "POST ") + url + (body == null ? "" : " " + body));
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri = new Uri(url);
                if (!uri.IsLoopback)
                {
                    Finish(null, "Cannot resolve destination host (the stand-in sends nothing out): " + uri.Host);
                    return;
                }
                // Unlike Unity's WWW, the constructor waits up to the client timeout for the
                // answer, so for a loopback url isDone is normally true as soon as the object
                // exists.
                request = Task.Run(() => form == null ? client.GetByteArrayAsync(uri) : Post(uri, form));
                // The local server answers within the frame (as it would beside a device's frame), so runs repeat.
                ((IAsyncResult)request).AsyncWaitHandle.WaitOne(client.Timeout);
                return;
            }
            string file = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (File.Exists(file))
            {
                Finish(File.ReadAllBytes(file), null);
            }
            else
            {
                Finish(null, "Couldn't open file " + file);
            }
        }

        static async Task<byte[]> Post(Uri uri, WWWForm form)
        {
            HttpResponseMessage answer = await client.PostAsync(uri, new FormUrlEncodedContent(form.fields));
            answer.EnsureSuccessStatusCode();
            return await answer.Content.ReadAsByteArrayAsync();
        }

        void Finish(byte[] bytes, string error)
        {
            data = bytes;
            failure = error;
            finished = true;
        }

        public string url { get; private set; }

        public bool isDone
        {
            get
            {
                if (!finished && request != null && request.IsCompleted)
                {
                    if (request.IsCompletedSuccessfully)
                    {
                        Finish(request.Result, null);
                    }
                    else
                    {
                        Exception e = request.Exception != null ? request.Exception.GetBaseException() : new TimeoutException();
                        Finish(null, e.Message);
                    }
                }
                return finished;
            }
        }

        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? data : null; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = Texture2D.FromBytes(bytes);
                    tex.name = Path.GetFileNameWithoutExtension(url);
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        Resources.fileTextures.Add(new KeyValuePair<WeakReference, string>(new WeakReference(tex), url));
                    }
                }
                return tex;
            }
        }

        /// <summary>
        /// Unity's Dispose aborts an unfinished request and frees it; here it does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
