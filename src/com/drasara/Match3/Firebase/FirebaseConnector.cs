/*
 * Reports each coin pack purchase announced by Manager to the analytics service as in-app purchase
 * info; null packs are ignored.
 */
namespace Com.Drasara.Match3.Firebase
{
    using UnityEngine;
    using Com.Drasara.Firebase;

    public class FirebaseConnector : MonoBehaviour
    {
        private void Start()
        {
            Manager.instance.OnCoinPackBuyed += CoinPackBuyed;
        }

        private void CoinPackBuyed(CoinPack pack)
        {
            if (pack == null)
            {
                return;
            }

            Com.Drasara.Firebase.Firebase.Instance.OnPurchase(pack.ToInAppInfo());
        }
    }
}
