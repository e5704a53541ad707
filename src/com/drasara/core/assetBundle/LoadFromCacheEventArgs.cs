using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace com.drasara.core.assetBundle
{
    /// <summary>
    /// Assets loaded from a cached bundle, by asset name; only the names found are present.
    /// </summary>
    public class LoadFromCacheEventArgs : EventArgs
    {
        public enum ResultTypes : byte
        {
            Complete,
            NotCached
        }

        public ResultTypes result;
        public IDictionary<string, Object> assets = new Dictionary<string, Object>();
    }
}
