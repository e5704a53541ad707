/*
 * Converts a coin pack into purchase info carrying only its equivalent value.
 */
namespace Com.Drasara.Match3.Firebase
{
    using Com.Drasara.Firebase;

    internal static class FirebaseConnectorHelper
    {
        internal static InAppInfo ToInAppInfo(this CoinPack pack)
        {
            return new InAppInfo(pack.equivalent);
        }
    }
}
