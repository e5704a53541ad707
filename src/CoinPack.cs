using SimpleJSON;

/// <summary>
/// In-app coin pack of the shop, from an element of "coin_shop_android" in the defaults file. cost
/// is the store's price text and stays null until the prices come from the store.
/// </summary>
public class CoinPack
{
    public int id;
    public string inAppId;
    public string cost;
    /// <summary>
    /// Coins given for the pack.
    /// </summary>
    public long count;
    /// <summary>
    /// Real-money value of the pack, reported to analytics.
    /// </summary>
    public float equivalent;

    public CoinPack(JSONNode node)
    {
        id = node["id"].AsInt;
        inAppId = node["in_app_id"];
        count = node["count"].AsInt;
        equivalent = node["equivalent"].AsFloat;
    }
}
