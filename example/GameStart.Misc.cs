// Scene values of the misc part that a blank can't give: the sound button's sprites and the rate panel on the panel
// prefab, and the island art pieces of the map prefab.
using Com.Drasara.Match3.Controller.Map;
using UnityEngine;

public static partial class GameStart
{
    static partial void SetUpMiscPanels(GUIContainer container)
    {
        // The map panel's sound button shows one sprite for sound on and one for off.
        SetField(container.mapController, "soundOnSpriteName", "sound on");
        SetField(container.mapController, "soundOffSpriteName", "sound off");

        // The rate panel's view sends its buttons to the panel; its five stars send their number to the view.
        RateViewController rate = container.rateController.rateController;
        Object.DestroyImmediate(rate.reciever);
        rate.reciever = container.rateController.gameObject;
        rate.OnLaterRateMessage = "OnRateLaterRequest";
        rate.OnMailMessage = "OnSendMessageRequest";
        rate.OnRateMessage = "OnRateRequest";
        rate.OnGoodRateSelectedMessage = "OnOpenStoreRequest";
        foreach (RateStarViewController blank in rate.stars)
            Object.DestroyImmediate(blank.gameObject);
        rate.stars = new RateStarViewController[5];
        for (int i = 0; i < rate.stars.Length; i++)
        {
            RateStarViewController star = rate.stars[i] = new GameObject("star" + (i + 1)).AddComponent<RateStarViewController>();
            star.transform.parent = rate.transform;
            star.starSprite = star.gameObject.AddComponent<UISprite>();
            star.enabledSpriteName = "star";
            star.disabledSpriteName = "no star";
            star.reciever = rate.gameObject;
            star.message = "OnStarPressed";
            star.starNumber = i + 1;
        }
    }

    // Each island's ground comes from its bundle of the defaults file (island_bundle_data); the sea is a Resources
    // sprite. A piece shows its art while within 15 units (in y) of the map's start, so island 3 (y 20) stays bare.
    static partial void SetUpMapArt(GameObject map)
    {
        string[] bundles = { "island_1", "island_2", "island_3" };
        for (int i = 0; i < bundles.Length; i++)
        {
            GameObject piece = new GameObject(bundles[i] + " art");
            piece.transform.parent = map.transform;
            piece.transform.localPosition = new Vector3(0, 10 * i, 0);
            AssetTextureLoader ground = new GameObject("ground").AddComponent<AssetTextureLoader>();
            ground.transform.parent = piece.transform;
            SetField(ground, "reciever", map);
            SetField(ground, "onLoadMessage", "OnArtChanged");
            SetField(ground, "onUnloadMessage", "OnArtChanged");
            SetField(ground, "_assetName", "ground");
            BundleTextureLoader loader = piece.AddComponent<BundleTextureLoader>();
            SetField(loader, "m_ConfigBundleId", bundles[i]);
            SetField(loader, "m_AssetLoaders", new[] { ground });
            SetField(loader, "m_ReactionPath", 15);
        }
        TexturePositionLoader sea = new GameObject("sea").AddComponent<TexturePositionLoader>();
        sea.transform.parent = map.transform;
        sea.spriteRenderer = sea.gameObject.AddComponent<SpriteRenderer>();
        sea.pathToImage = "Map/sea";
        sea.reactionPath = 15;
        sea.reciever = map;
        sea.onLoadMessage = "OnArtChanged";
        sea.onUnloadMessage = "OnArtChanged";
    }
}
