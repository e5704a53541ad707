// The start, lives, shop, paywall, roulette and VK bonus part (jobs J9-J12, J17): the scene values a blank can't
// give to their panels, set on the panel prefab.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class GameStart
{
    static partial void SetUpShopPanels(GUIContainer container)
    {
        // The restore panel's prices sit on their offers, which it shows only while they can be bought.
        RestorePanelUIController restore = container.restorePanelController;
        restore.RestoreLivePriceMesh.transform.parent = restore.restorePanel.transform;
        restore.RestoreExtendLivePriceMesh.transform.parent = restore.upgradePanel.transform;
        restore.RestoreExtendCountMesh.transform.parent = restore.upgradePanel.transform;
        restore.RestoreExtendSlotMesh.transform.parent = restore.upgradePanel.transform;

        // The shop holds one row a coin pack of the defaults file.
        ShopPanelUIController shop = container.shopPanelController;
        CoinPackView[] rows = new CoinPackView[3];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = i < shop.coinPacks.Length ? shop.coinPacks[i] : Host.CreateBlank("coinPack", typeof(CoinPackView)).GetComponent<CoinPackView>();
            rows[i].name = "coinPack" + (i + 1);
            rows[i].transform.parent = shop.transform;
        }
        shop.coinPacks = rows;

        // The purchase loader waits hidden until a purchase starts.
        container.purshareLoaderController.gameObject.SetActive(false);

        // A paywall panel shows a key picture a key the island needs, at a place for 1, 2 or 3 keys.
        container.paywallInactiveController.activeKeysPosition = new Vector2[3];
        SetField(container.paywallController, "m_ActiveKeysPosition", new Vector2[3]);
        foreach (StarView key in container.paywallInactiveController.keys)
            KeyPictures(key);
        foreach (StarView key in (StarView[])FieldOf(container.paywallController, "m_Keys"))
            KeyPictures(key);

        // The wheel makes its sectors from the item prefab, whose prize pictures and texts sit on its content; the
        // respin price is on its button, the time to the next free spin on the message shown while it can't spin;
        // its spell list stays hidden until a spell is won and plays its clips on its own object.
        RouletteViewController wheel = container.roulleteController.roulleteViewController;
        foreach (RoulleteItemView blank in (List<RoulleteItemView>)FieldOf(wheel, "ItemVCs"))
            Object.DestroyImmediate(blank.gameObject);
        SetField(wheel, "ItemVCs", new List<RoulleteItemView>());
        RoulleteItemView item = ((GameObject)FieldOf(wheel, "m_ItemPrefab")).GetComponent<RoulleteItemView>();
        item.icon.transform.parent = item.content.transform;
        item.countMesh.transform.parent = item.content.transform;
        item.nameMesh.transform.parent = item.content.transform;
        ((TextMesh)FieldOf(wheel, "m_RespinButtonMesh")).transform.parent = ((GameObject)FieldOf(wheel, "m_ButtonRespin")).transform;
        wheel.Timer.transform.parent = ((GameObject)FieldOf(wheel, "m_DisabledMessageContainer")).transform;
        RoulleteSpellListController spells = (RoulleteSpellListController)FieldOf(wheel, "m_RoulleteSpellListController");
        spells.gameObject.AddComponent<Animation>();
        spells.gameObject.SetActive(false);

        // The map panel's VK bonus button (it hides itself unless the language is Russian).
        Host.CreateBlank("vkButton", typeof(VKButtonController)).transform.parent = container.mapController.transform;
    }

    static void KeyPictures(StarView key)
    {
        key.takenObject.AddComponent<UISprite>().spriteName = "key";
        key.notTakenObject.AddComponent<UISprite>().spriteName = "no key";
    }
}
