/*
 * Result of copying a bundle into the cache: success or not.
 */
using System;

namespace com.drasara.core.assetBundle
{
    public class LoadFromServerEventArgs : EventArgs
    {
        public bool isBundleSuccessfullyLoaded;
    }
}
