using UnityEngine;

/// <summary>
/// One coin pack row of the shop. A press sends OnBuyCoinPack with the pack id to reciever; a row
/// with no pack is switched off.
/// </summary>
public class CoinPackView : MonoBehaviour
{
    private const string BUY_COIN_PACK_EVENT = "OnBuyCoinPack";

    public GameObject reciever;

    public TextMesh countMesh;
    public TextMesh priceMesh;

    private CoinPack mModel;

    /// <summary>
    /// The price is the store's text for the pack and stays empty until the prices have come.
    /// </summary>
    public CoinPack model
    {
        get
        {
            return mModel;
        }
        set
        {
            mModel = value;

            if (mModel == null)
            {
                gameObject.SetActive(false);
                return;
            }

            countMesh.text = mModel.count.ToString();
            priceMesh.text = mModel.cost ?? string.Empty;
            gameObject.SetActive(true);
        }
    }

    void OnClick()
    {
        if (mModel == null || reciever == null)
            return;

        reciever.SendMessage(BUY_COIN_PACK_EVENT, mModel.id);
    }
}
