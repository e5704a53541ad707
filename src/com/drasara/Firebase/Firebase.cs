using System.Collections.Generic;
using UnityEngine;

namespace Com.Drasara.Firebase
{
    /// <summary>
    /// Entry point of the analytics wrapper. The analytics SDK is not here, so the platform records
    /// the purchases it is given in Purchases and sends nothing.
    /// </summary>
    public static class Firebase
    {
        private static readonly RecordingFirebasePlatform mPlatform = new RecordingFirebasePlatform();

        internal static IFirebasePlatform Instance
        {
            get { return mPlatform; }
        }

        public static List<InAppInfo> Purchases
        {
            get { return mPlatform.purchases; }
        }

        private class RecordingFirebasePlatform : IFirebasePlatform
        {
            public readonly List<InAppInfo> purchases = new List<InAppInfo>();

            public void OnPurchase(InAppInfo info)
            {
                purchases.Add(info);
                Debug.Log("Firebase purchase: " + info.equivalent);
            }
        }
    }
}
