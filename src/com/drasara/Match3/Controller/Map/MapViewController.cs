using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Com.Drasara.Match3.Controller.Map
{
    /// <summary>
    /// Root of the Map prefab, which holds the island views. A touched island goes to the message reciever as
    /// "OnIslandSelected"; a paywall island also opens its panel through "OnPaywallSelected" on the GUI.
    /// </summary>
    public class MapViewController : MonoBehaviour, IMapViewController
    {
        private const float MoveTime = 0.5f;

        private List<IslandViewController> m_IslandViews = new List<IslandViewController>();
        private bool m_IsEnabled = true;

        public GameObject GameObject { get { return gameObject; } }
        public GameObject MessageReciever { get; set; }
        public IEnumerable<IIslandViewController> IslandViewControllers { get { return m_IslandViews; } }
        public bool TouchIsBlocked { get; set; }

        void Awake()
        {
            foreach (Transform child in transform)
            {
                IslandViewController view = child.GetComponent<IslandViewController>();
                if (view == null)
                    continue;
                view.Init(this);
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

        /// <summary>
        /// Scrolls the map (in y) until the island stands at y 0, where the map's art loaders measure from.
        /// </summary>
        public void MoveToIsland(int islandId, bool smooth, Action callback)
        {
            IslandViewController island = m_IslandViews.Find(view => view.IslandKey == islandId);
            Vector3 target = transform.position - new Vector3(0, island == null ? 0 : island.transform.position.y, 0);
            if (smooth)
            {
                StartCoroutine(Moving(target, callback));
                return;
            }
            transform.position = target;
            if (callback != null)
                callback();
        }

        IEnumerator Moving(Vector3 target, Action callback)
        {
            Vector3 start = transform.position;
            for (float t = 0; t < 1; t += Time.deltaTime / MoveTime)
            {
                transform.position = Vector3.Lerp(start, target, t);
                yield return null;
            }
            transform.position = target;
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

        // The map is not dragged by the player, so there is no scroll range for the block position to limit.
        public void SetMapBlockPosition(float blockPosition)
        {
        }

        // The island art pieces of the prefab (AssetTextureLoader, TexturePositionLoader) tell the map when a sprite
        // comes or goes; the map has nothing to redraw for it.
        void OnArtChanged()
        {
        }
    }
}
