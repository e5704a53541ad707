/*
 * Sets up and drives the island map scene. Awake switches to the map camera, instantiates the Map
 * prefab and gives each island view its Island from Configuration. It then registers for
 * player-state and game events and moves to the last played island, or to the last opened one.
 * Event callbacks refresh the island views. BlockActivity and UnblockActivity gate selection and
 * touch. Destroy undoes the listener registration.
 */
using UnityEngine;
using Com.Drasara.Match3.Controller.Map;
using System;

public class MapManager : MonoBehaviour, IEventManagerListener, IPlayerStateListener
{
    #region PublicFields

    public Com.Drasara.Match3.Controller.Map.IMapViewController map;

    #endregion

    #region ProtectedMethods

    void Awake()
    {
        // Only the map camera's z is kept, so both the map and fx cameras start at the x/y origin
        // with the same orthographic size and frame the same area.
        Vector3 cameraPosition = Manager.instance.mapCamera.transform.position;
        Vector3 deviceCameraPosition = new Vector3(0, 0, cameraPosition.z);

        Manager.instance.mainCamera.gameObject.SetActive(false);
        Manager.instance.mapCamera.gameObject.SetActive(true);

        Manager.instance.mapCamera.transform.position = deviceCameraPosition;
        Manager.instance.fxCamera.transform.position = deviceCameraPosition;
        Manager.instance.mapCamera.orthographicSize = OrthoSizeCalculator.OrthoSize;
        Manager.instance.fxCamera.orthographicSize = Manager.instance.mapCamera.orthographicSize;

        GameObject mapGO = Resources.Load("Prefabs/Map") as GameObject;
        map = (Instantiate(mapGO) as GameObject).GetComponent<IMapViewController>();
        map.GameObject.transform.position = Vector3.zero;
        map.MessageReciever = gameObject;

        foreach (IIslandViewController island in map.IslandViewControllers)
        {
            Island islandObject;
            // The TryGetIsland result is ignored, so a failed lookup leaves the view with whatever
            // the out value holds; OnLevelSelected skips views whose Island is null.
            Configuration.TryGetIsland(island.IslandKey, out islandObject);
            island.Island = islandObject;
        }

        #region Listeners

        PlayerManager.instance.AddStateListener(this);
        EventManager.instance.AddListener(this);

        #endregion

        // 0 means no island was played yet, so the map falls back to the last opened island; this
        // first move is not animated and has no callback.
        int islandId = Manager.instance.GetLastPlayedIslandId();

        if (islandId == 0)
        {
            islandId = Manager.instance.GetLastOpenedIslandId(false);
        }
        map.MoveToIsland(islandId, false, null);

        // The block position is applied after the view is placed and after the island data is
        // bound.
        RecalculateMapBlockPosition();
    }

    void Start()
    {
        GUIManager.instance.OnMapLoaded();
    }


    /// Sends event if island was selected.
    void OnIslandSelected(Island island)
    {
        // While BlockActivity is in effect, selections are ignored.
        if (mIsBlocked)
        {
            return;
        }

        if (island == null)
        {
            return;
        }

        GUIManager.instance.OnIslandSelected(island);
    }

    #endregion

    #region PublicMethods

    /// <summary>
    /// Enabling blur disables the map and disabling blur enables it; before a map exists, the call
    /// does nothing.
    /// </summary>
    public void SetBlurEnabled(bool isBlurEnabled, Boolean isEnableRightNow)
    {
        if (map == null)
        {
            return;
        }

        map.SetEnabled(!isBlurEnabled, isEnableRightNow);
    }

    void CanEnableBlur(bool canEnable)
    {
        // Does nothing if the map camera has no BlurEffect.
        BlurEffect blurEffect = Manager.instance.mapCamera.GetComponent<BlurEffect>();
        if (blurEffect == null)
        {
            return;
        }
        blurEffect.enabled = canEnable;
    }

    public void ScrollToIsland(int islandId, System.Action callback = null)
    {
        map.MoveToIsland(islandId, true, callback);
    }

    public void ShowKeyGiving(int islandId, Action callback)
    {
        map.ShowKeyGiving(islandId, callback);
    }

    public void ScrollWithKeyToPaywall(Action callback)
    {
        map.ScrollWithKeyToPaywall(callback);
    }

    public void OnLevelSelected(int islandId, int levelId)
    {
        // Only the first view whose island id matches animates the level; if none matches, nothing
        // happens.
        foreach (IIslandViewController island in map.IslandViewControllers)
        {
            if (island == null || island.Island == null)
            {
                continue;
            }

            if (island.Island.id != islandId)
            {
                continue;
            }
            
            island.AnimateLevelViewWithId(levelId);
            
            break;
        }
    }

    /// <summary>
    /// Removes the player-state and event-manager listeners added in Awake.
    /// </summary>
    public void Destroy()
    {
        #region Listeners

        // Listeners are removed first so the managers stop calling this component. The
        // one-argument Destroy calls below go to UnityEngine.Object.Destroy, not to this method.
        PlayerManager.instance.RemoveStateListener(this);
        EventManager.instance.RemoveListener(this);
        
        #endregion

        Destroy(map.GameObject);
        Destroy(this);
    }

    #endregion

    #region ProtectedMethods

    void RecalculateMapBlockPosition()
    {
        // The player state's MapBlockPosition is passed unchanged to the map view.
        var mapBlockPercents = PlayerManager.instance.state.MapBlockPosition;
        map.SetMapBlockPosition(mapBlockPercents);
    }
    #endregion

    #region IEventManagerListener

    public void OnUpdateLiveTime() { }

    public void OnLivesUpdated() { }

    public void OnMoneyUpdated() { }

    public void OnIslandOpened(Island island, bool justOpened)
    {
        RecalculateMapBlockPosition();

        // Every island view is refreshed, not only the opened one.
        foreach (IIslandViewController islandViewController in map.IslandViewControllers)
        {
            islandViewController.UpdateView();
        }
    }

    public void OnLevelOpened()
    {
        foreach (IIslandViewController islandViewController in map.IslandViewControllers)
        {
            islandViewController.UpdateView();
        }
    }

    public void OnLevelCompleted(int levelID, int completeTryCount)
    {
        
    }

    public void OnUpdateRoulleteTimerEvent(System.DateTime newRoulleteCreateTime) { }

    public void OnRoulleteOpenEvent() { }

    public void OnSpellUpdatedEvent(int spellId) { }

    bool mIsBlocked = false;
    public void BlockActivity()
    {
        // mIsBlocked stops OnIslandSelected, and TouchIsBlocked stops input on the map itself.
        mIsBlocked = true;
        map.TouchIsBlocked = true;
    }

    public void UnblockActivity()
    {
        mIsBlocked = false;
        map.TouchIsBlocked = false;
    }

    #endregion
}
