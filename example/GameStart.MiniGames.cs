// The start, mini game part (jobs J13, J14): the scene values a blank can't give to the mini game panels.
using UnityEngine;

public static partial class GameStart
{
    static partial void SetUpMiniGamePanels(GUIContainer container)
    {
        // The memory panel holds a card view for each place of the memory field (memory_field_w x memory_field_h of
        // the defaults file: 4 x 3). A card view is named for its place, card_X_Y, and shows its sprite on itself.
        MemoryPanelUIController memory = container.memoryPanelUIController;
        foreach (MemoryCardViewController blank in memory.cards)
            Object.DestroyImmediate(blank.gameObject);
        memory.cards.Clear();
        for (int y = 0; y < 3; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                GameObject card = new GameObject("card_" + x + "_" + y);
                card.transform.parent = memory.cardsPanel;
                MemoryCardViewController view = card.AddComponent<MemoryCardViewController>();
                view.cardSprite = card.AddComponent<UISprite>();
                view.viewPosition = new Vector2(x, y);
                memory.cards.Add(view);
            }
        }
        // The money left at the end flies to the top panel on a curve.
        memory.curveMoveScoreMesh.gameObject.AddComponent<CurveMover>();

        // The match-3 mini game panel shows one sprite a life, as the top panel.
        MatchThreeMiniGameUIController match3 = container.matchThreeMiniGamePanelController;
        foreach (UISprite blank in match3.energy)
            Object.DestroyImmediate(blank.gameObject);
        match3.energy = LifeSprites(match3.transform);
        match3.energyEnabledSpriteName = "life";
        match3.energyDisabledSpriteName = "no life";
    }
}
