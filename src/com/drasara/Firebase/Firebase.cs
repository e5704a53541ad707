using Firebase.Analytics;

namespace Com.Drasara.Firebase
{
    /// <summary>
    /// Entry point of the analytics wrapper: the platform reports each purchase to the Firebase analytics SDK
    /// as a purchase event with the pack's real-money value.
    /// </summary>
    public static class Firebase
    {
        private static readonly AnalyticsFirebasePlatform mPlatform = new AnalyticsFirebasePlatform();

        internal static IFirebasePlatform Instance
        {
            get { return mPlatform; }
        }

        private class AnalyticsFirebasePlatform : IFirebasePlatform
        {
            public void OnPurchase(InAppInfo info)
            {
                // Through decimal the float gives the value as written (4.99, not 4.98999977...).
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase,
                    new Parameter(FirebaseAnalytics.ParameterValue, (double)(decimal)info.equivalent));
            }
        }
    }
}
