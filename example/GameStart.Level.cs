// The start, level part (jobs J3-J8): the scene values a blank can't give to the panels, gems and effects of a level.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Com.Drasara.Match3.Druids.Controller.LevelItem;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class GameStart
{
    static partial void SetUpLevelPanels(GUIContainer container)
    {
        // The mission box plays its show animation when a level opens; the counters are named for what they count.
        // The panel has one place for the moves or the time left: the step view's text.
        GamePanelUIController game = container.gamePanelController;
        game.missionContainer.AddComponent<Animation>();
        TextMesh moves = ((GameStepCountView)FieldOf(game, "m_StepCountView")).countMesh;
        moves.gameObject.name = "moves";
        UnityEngine.Object.DestroyImmediate(((TextMesh)FieldOf(game, "m_StepCountMesh")).gameObject);
        SetField(game, "m_StepCountMesh", moves);
        game.pointsPanelController.pointsMesh.gameObject.name = "score";
        // The task panel shows the count of the level's task only (points to go, stones, jelly) in its box.
        TaskPanelController task = game.taskPanelController;
        task.pointsMesh.gameObject.name = "pointsToGo";
        task.pointsMesh.transform.SetParent(task.pointsMissionContainer.transform, false);
        task.gemsMesh.transform.SetParent(task.gemMissionContainer.transform, false);
        task.jellyMesh.transform.SetParent(task.jellyMissionContainer.transform, false);

        // The offer of a mini game after a won level (levels 2 and 3) waits hidden in the game panel.
        GameObject offer = ((Component)FieldOf(game, "m_MiniGameRequestController")).gameObject;
        offer.SetActive(false);
        offer.AddComponent<UISprite>().spriteName = "mini game offer";

        // The spell list and the spell's usage message answer to the game panel; a spell's count and the moves-end
        // panel's ad offer text sit in the boxes the code shows and hides.
        game.spellListController.reciever = game.gameObject;
        game.spellUsageInfoController.reciever = game.gameObject;
        SpellUIController spell = game.spellListController.prefab.GetComponent<SpellUIController>();
        spell.countMesh.transform.parent = spell.countContainer.transform;
        ((Component)FieldOf(game.movesEndPanelController, "m_AddStepByAdsTextMesh")).transform.parent =
            ((GameObject)FieldOf(game.movesEndPanelController, "m_BuyStepByAdsContainer")).transform;

        // The level select makes its entries from the level item prefab: three stars as the pregame panel, a lock.
        LevelSelectPanelUIController select = container.LevelSelectPanelController;
        UnityEngine.Object.DestroyImmediate(((Component)FieldOf(select, "m_LevelItemPrefab")).gameObject);
        Host.RegisterPrefab("Prefabs/LevelItem", typeof(LevelItemViewController), item =>
        {
            LevelItemViewController view = item.GetComponent<LevelItemViewController>();
            StarView[] stars = ThreeStars((StarView[])FieldOf(view, "m_Stars"));
            foreach (StarView star in stars)
                StarPictures(star);
            SetField(view, "m_Stars", stars);
            ((GameObject)FieldOf(view, "m_LockedObject")).AddComponent<UISprite>().spriteName = "lock";
        });
        SetField(select, "m_LevelItemPrefab", Resources.Load<GameObject>("Prefabs/LevelItem").GetComponent<LevelItemViewController>());

        // The pregame, win and lose panels show three stars; a star shows one sprite when taken, another when not.
        container.pregamePanelController.stars = ThreeStars(container.pregamePanelController.stars);
        container.winPanelController.stars = ThreeStars(container.winPanelController.stars);
        container.loosePanelController.stars = ThreeStars(container.loosePanelController.stars);
        foreach (StarView star in container.pregamePanelController.stars.Concat(container.winPanelController.stars).Concat(container.loosePanelController.stars))
            StarPictures(star);

        // The main camera shakes when a special gem or spell explodes; the water camera has the water effect.
        Manager.instance.mainCamera.gameObject.AddComponent<CameraShakeController>();
        GUIManager.instance.WaterCamera.gameObject.AddComponent<WaterEffect>();

        // The gem factory and the effect pool of the scene hold prefabs, not objects of the scene.
        GemControllerFactory factory = GemControllerFactory.instance;
        factory.defaultGemPrefab = GemPrefab<GemViewController>(factory.defaultGemPrefab, "Gem");
        factory.horisontalGemPrefab = GemPrefab<LineGemViewController>(factory.horisontalGemPrefab, "HorisontalGem");
        factory.verticalGemPrefab = GemPrefab<LineGemViewController>(factory.verticalGemPrefab, "VerticalGem");
        factory.bombGemPrefab = GemPrefab<BombGemViewController>(factory.bombGemPrefab, "BombGem");
        factory.destroyerGemPrefab = GemPrefab<DestroyerGemViewController>(factory.destroyerGemPrefab, "DestroyerGem");
        factory.stoneGemPrefab = GemPrefab<StoneGemViewController>(factory.stoneGemPrefab, "StoneGem");
        factory.bonusMoneyGemPrefab = GemPrefab<BonusGemViewController>(factory.bonusMoneyGemPrefab, "BonusMoneyGem");
        factory.bonusEnergyGemPrefab = GemPrefab<BonusGemViewController>(factory.bonusEnergyGemPrefab, "BonusEnergyGem");
        factory.bonusSpellGemPrefab = GemPrefab<BonusGemViewController>(factory.bonusSpellGemPrefab, "BonusSpellGem");
        // The particle a destroyer sends to each gem it destroys flies there.
        GameObject particle = factory.destroyerGemPrefab.destroyOtherParticleSystem.gameObject;
        particle.AddComponent<Renderer>();
        particle.AddComponent<StepParticleController>();
        // One explosion effect serves every kind the field asks the pool for.
        GemFxPull fxPull = GemFxPull.instance;
        UnityEngine.Object.DestroyImmediate(fxPull.fxPrefabs[0].gameObject);
        Host.RegisterPrefab("Prefabs/Fx/Explosion", typeof(BigBombExplodeFx));
        fxPull.fxPrefabs = new[] { Resources.Load<GameObject>("Prefabs/Fx/Explosion").GetComponent<BigBombExplodeFx>() };
    }

    // A gem view prefab: its own animation (landing shake), its container's (add, hint, unite clips) and its time icon's.
    static T GemPrefab<T>(T sceneBlank, string name) where T : GemViewController
    {
        if (sceneBlank != null)
            UnityEngine.Object.DestroyImmediate(sceneBlank.gameObject);
        string path = "Prefabs/Gems/" + name;
        Host.RegisterPrefab(path, typeof(T), gem =>
        {
            gem.AddComponent<Animation>();
            gem.GetComponent<T>().container.gameObject.AddComponent<Animation>();
            gem.GetComponent<T>().gemTimeController.gameObject.AddComponent<Animation>();
            // The bomb's glow animator is on the gem; its explode clip's event ends the explosion.
            BombGemViewController bomb = gem.GetComponent<BombGemViewController>();
            if (bomb != null)
            {
                UnityEngine.Object.DestroyImmediate(bomb.bombGlowAnimator.gameObject);
                bomb.bombGlowAnimator = gem.AddComponent<Animator>();
                bomb.bombGlowAnimator.clipEvents["OnExplode"] = "OnExplodeEnd";
            }
        });
        return Resources.Load<GameObject>(path).GetComponent<T>();
    }

    // A cell view plays its clips on its own animation; lava's particles draw on their own layer.
    static void CellPrefab(GameObject cell)
    {
        cell.AddComponent<Animation>();
        LavaViewController lava = cell.GetComponent<LavaViewController>();
        if (lava != null)
            lava.destroyParticleSystem.gameObject.AddComponent<Renderer>();
    }

    static void StarPictures(StarView star)
    {
        star.takenObject.AddComponent<UISprite>().spriteName = "star";
        star.notTakenObject.AddComponent<UISprite>().spriteName = "no star";
    }

    static StarView[] ThreeStars(StarView[] blank)
    {
        StarView[] stars = new StarView[3];
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = Host.CreateBlank("star" + (i + 1), typeof(StarView)).GetComponent<StarView>();
            stars[i].transform.SetParent(blank[0].transform.parent, false);
        }
        UnityEngine.Object.DestroyImmediate(blank[0].gameObject);
        return stars;
    }

    /// <summary>
    /// The game's static generators (gem colours, lava) are `new System.Random()`, which Unity's Mono seeds from the
    /// clock. The stand-in host gives them a fixed seed instead, so a run of typed commands repeats.
    /// </summary>
    static void SeedRandom()
    {
        foreach (FieldInfo field in GameStatics().Where(f => f.FieldType == typeof(System.Random) && !f.IsInitOnly))
            field.SetValue(null, new System.Random(1));
    }
}
