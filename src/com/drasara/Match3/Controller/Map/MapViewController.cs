using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.Drasara.Match3.Controller.Map
{
    /// <summary>
    /// Root of the Map prefab: one island view for each configured island. A touched island goes to
    /// the message reciever as "OnIslandSelected"; a paywall island also opens its panel through
    /// "OnPaywallSelected" on the GUI.
    /// </summary>
    public class MapViewController : MonoBehaviour, IMapViewController
    {
        private List<IIslandViewController> m_IslandViews = new List<IIslandViewController>();
        private bool m_IsEnabled = true;

        public GameObject GameObject { get { return gameObject; } }
        public GameObject MessageReciever { get; set; }
        public IEnumerable<IIslandViewController> IslandViewControllers { get { return m_IslandViews; } }
        public bool TouchIsBlocked { get; set; }
        public int CurrentIslandId { get; private set; }
        public float MapBlockPosition { get; private set; }

        void Awake()
        {
            foreach (Island island in Configuration.GetAllIslands())
            {
                GameObject islandGO = new GameObject("Island_" + island.id);
                islandGO.transform.parent = transform;
                IslandViewController view = islandGO.AddComponent<IslandViewController>();
                view.Init(this, island.id);
                m_IslandViews.Add(view);
            }
        }

        public void OnIslandTouched(Island island)
        {
            if (TouchIsBlocked || !m_IsEnabled || island == null || MessageReciever == null)
                return;

            MessageReciever.SendMessage("OnIslandSelected", island);
            if (island.type == Island.IslandType.Paywall)
                GUIManager.instance.gameObject.SendMessage("OnPaywallSelected", island);
        }

        public void MoveToIsland(int islandId, bool smooth, Action callback)
        {
            CurrentIslandId = islandId;
            if (callback != null)
                callback();
        }

        public void SetEnabled(bool enabled, bool isEnableRightNow)
        {
            m_IsEnabled = enabled;
        }

        public void ShowKeyGiving(int islandId, Action callback)
        {
            MoveToIsland(islandId, true, callback);
        }

        public void ScrollWithKeyToPaywall(Action callback)
        {
            foreach (IIslandViewController view in m_IslandViews)
            {
                if (view.Island != null && view.Island.type == Island.IslandType.Paywall && !view.Island.keyIsGiven)
                {
                    MoveToIsland(view.IslandKey, true, callback);
                    return;
                }
            }
            if (callback != null)
                callback();
        }

        public void SetMapBlockPosition(float blockPosition)
        {
            MapBlockPosition = blockPosition;
        }

        // The island art pieces of the prefab (AssetTextureLoader, TexturePositionLoader) tell the map when a sprite
        // comes or goes; the map has nothing to redraw for it.
        void OnArtChanged()
        {
        }
    }
}
