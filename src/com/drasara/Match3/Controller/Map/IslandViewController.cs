using UnityEngine;

namespace Com.Drasara.Match3.Controller.Map
{
    /// <summary>
    /// One island on the map; a touch on it (NGUI's OnClick) is handed to the map view.
    /// </summary>
    public class IslandViewController : MonoBehaviour, IIslandViewController
    {
        private MapViewController m_Map;

        public int IslandKey { get; private set; }
        public Island Island { get; set; }
        public bool IsOpen { get; private set; }
        public int AnimatedLevelId { get; private set; }

        public void Init(MapViewController map, int islandKey)
        {
            m_Map = map;
            IslandKey = islandKey;
        }

        public void UpdateView()
        {
            IsOpen = Island != null && Island.isOpen;
        }

        public void AnimateLevelViewWithId(int levelId)
        {
            AnimatedLevelId = levelId;
        }

        void OnClick()
        {
            m_Map.OnIslandTouched(Island);
        }
    }
}
