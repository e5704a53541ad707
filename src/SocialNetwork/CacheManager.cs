using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SocialNetwork
{
    /// <summary>
    /// Avatar cache: textures are kept in memory and as PNG files in a folder under the persistent
    /// data path, so they survive restarts. Created on first use.
    /// </summary>
    public class CacheManager : MonoBehaviour
    {
        private const string CACHE_FOLDER = "AvatarCache";

        private static CacheManager _instance;
        public static CacheManager instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("CacheManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<CacheManager>();
                }
                return _instance;
            }
        }

        private Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

        private static string CacheFolder
        {
            get { return Path.Combine(Application.persistentDataPath, CACHE_FOLDER); }
        }

        /// <summary>
        /// One file per network account, e.g. VK_12345.png.
        /// </summary>
        public string GenerateSaveName(SocialData data)
        {
            return string.Format("{0}_{1}.png", data.networkType, data.userNetworkID);
        }

        public string GetSavePath(string fileName)
        {
            return Path.Combine(CacheFolder, fileName);
        }

        public bool HaveFile(string fileName)
        {
            return mTextures.ContainsKey(fileName) || File.Exists(Path.Combine(CacheFolder, fileName));
        }

        /// <summary>
        /// Answers from memory at once, otherwise after reading the file; a texture that cannot be
        /// read is answered as null.
        /// </summary>
        public void GetTexture(string fileName, AvatarLoadCallback callback, object metadata)
        {
            Texture texture;
            if (mTextures.TryGetValue(fileName, out texture) && texture != null)
            {
                callback(texture, metadata);
                return;
            }
            StartCoroutine(LoadingTexture(fileName, callback, metadata));
        }

        private IEnumerator LoadingTexture(string fileName, AvatarLoadCallback callback, object metadata)
        {
            WWW www = new WWW("file://" + Path.Combine(CacheFolder, fileName));
            yield return www;
            Texture texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
            www.Dispose();
            if (texture != null)
                mTextures[fileName] = texture;
            callback(texture, metadata);
        }

        public void SaveTextureToFileInCache(Texture texture, string fileName)
        {
            if (texture == null)
                return;
            mTextures[fileName] = texture;

            Texture2D texture2D = texture as Texture2D;
            if (texture2D == null)
                return;
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllBytes(Path.Combine(CacheFolder, fileName), texture2D.EncodeToPNG());
        }
    }
}
