/*
 * Copies island art bundle folders into a versioned cache under the persistent data path and loads
 * their PNG images as textures or sprites. The singleton is made on first access of instance and
 * kept across scene loads. A caller checks IsAssetBundleCached, copies with
 * LoadBundleFromServerRequest, then reads with LoadBundleFromCache. All three find the folder
 * through BundleFolder, so a resource bundle is read where it is, and any other bundle lives in a
 * folder named after its source folder and version.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace com.drasara.core.assetBundle
{
    /// <summary>
    /// Keeps island art bundles in a cache folder under the persistent data path, copies them there
    /// from their address (a local folder, normally in StreamingAssets) and loads their images.
    /// Created on first use.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Folder under the persistent data path that holds one subfolder per bundle and version.
        /// </summary>
        private const string CACHE_FOLDER = "AssetBundles";
        /// <summary>
        /// Each asset name is looked up as a file with this extension, so the name "sea" reads
        /// "sea.png".
        /// </summary>
        private const string ASSET_EXTENSION = ".png";
        private const string FILE_SCHEME = "file://";

        private static AssetBundleManager _instance;
        public static AssetBundleManager instance
        {
            get
            {
                // DontDestroyOnLoad keeps the object, and the coroutines it runs, alive across
                // scene loads.
                if (_instance == null)
                {
                    GameObject go = new GameObject("AssetBundleManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<AssetBundleManager>();
                }
                return _instance;
            }
        }

        public void IsAssetBundleCached(BundleInfo info, Action<bool> callback)
        {
            // Answers at once, and a null info is answered false; only the folder is checked, not
            // the files in it.
            callback(info != null && Directory.Exists(BundleFolder(info)));
        }

        /// <summary>
        /// Copies the bundle's files into the cache folder of its version.
        /// </summary>
        public void LoadBundleFromServerRequest(BundleInfo info, EventHandler<LoadFromServerEventArgs> callback)
        {
            LoadFromServerEventArgs args = new LoadFromServerEventArgs();
            // A null info leaves source null, so it takes the warning branch and the callback gets
            // isBundleSuccessfullyLoaded false.
            string source = info == null ? null : LocalPath(info.url);
            if (source != null && Directory.Exists(source))
            {
                string target = BundleFolder(info);
                // For a resource bundle BundleFolder returns this same local path, so nothing is
                // copied and the bundle still counts as loaded.
                if (target != source)
                {
                    Directory.CreateDirectory(target);
                    foreach (string file in Directory.GetFiles(source))
                    {
                        // Existing files are overwritten, and only the top-level files of the
                        // source folder are copied.
                        File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                    }
                }
                args.isBundleSuccessfullyLoaded = true;
            }
            else
            {
                Debug.LogWarning("Bundle is not loaded: " + (info == null ? "no bundle" : info.url));
            }
            callback(this, args);
        }

        /// <summary>
        /// Loads the named images of a cached bundle as textures, or as sprites when a Sprite is
        /// asked for.
        /// </summary>
        public void LoadBundleFromCache(BundleInfo info, EventHandler<LoadFromCacheEventArgs> callback, Type assetType, string[] assetNames)
        {
            // A missing folder is answered during this call, before the first yield; otherwise the
            // callback comes on a later frame.
            StartCoroutine(LoadingFromCache(info, callback, assetType, assetNames));
        }

        private IEnumerator LoadingFromCache(BundleInfo info, EventHandler<LoadFromCacheEventArgs> callback, Type assetType, string[] assetNames)
        {
            LoadFromCacheEventArgs args = new LoadFromCacheEventArgs();
            string folder = info == null ? null : BundleFolder(info);
            if (folder == null || !Directory.Exists(folder))
            {
                args.result = LoadFromCacheEventArgs.ResultTypes.NotCached;
                callback(this, args);
                yield break;
            }

            // A name with no file or an unreadable image is skipped, so args.assets holds only the
            // images that were read, and the result is still Complete.
            foreach (string assetName in assetNames)
            {
                string file = Path.Combine(folder, assetName + ASSET_EXTENSION);
                if (!File.Exists(file))
                    continue;

                // Images are read one after another, each waited for in turn.
                WWW www = new WWW(FILE_SCHEME + file);
                yield return www;
                Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
                www.Dispose();
                if (texture == null)
                    continue;

                if (assetType == typeof(Sprite))
                {
                    // The sprite covers the whole texture with a centred pivot; a 256x128 image
                    // gives Rect(0, 0, 256, 128) and pivot (0.5, 0.5).
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = assetName;
                    args.assets[assetName] = sprite;
                }
                else
                {
                    texture.name = assetName;
                    args.assets[assetName] = texture;
                }
            }
            args.result = LoadFromCacheEventArgs.ResultTypes.Complete;
            callback(this, args);
        }

        private static string LocalPath(string url)
        {
            return url.StartsWith(FILE_SCHEME) ? url.Substring(FILE_SCHEME.Length) : url;
        }

        private static string BundleFolder(BundleInfo info)
        {
            if (info.isResource)
                return LocalPath(info.url);
            string name = Path.GetFileName(LocalPath(info.url).TrimEnd('/', '\\'));
            return Path.Combine(Path.Combine(Application.persistentDataPath, CACHE_FOLDER), name + "_" + info.version);
        }
    }
}
