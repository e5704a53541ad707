using UnityEngine;

namespace Com.Drasara.Match3.Controller.Map
{
    /// <summary>
    /// One island on the map: a sprite on it shows whether the island is open or closed. A touch on it (NGUI's
    /// OnClick) is handed to the map view.
    /// </summary>
    public class IslandViewController : MonoBehaviour, IIslandViewController
    {
        [SerializeField] private int m_IslandKey;
        [SerializeField] private UISprite m_StateSprite;
        [SerializeField] private string m_OpenSpriteName;
        [SerializeField] private string m_ClosedSpriteName;

        private MapViewController m_Map;

        public int IslandKey { get { return m_IslandKey; } }
        public Island Island { get; set; }

        public void Init(MapViewController map)
        {
            m_Map = map;
        }

        // The map manager binds the island after the map is made, so the view first shows it here.
        void Start()
        {
            UpdateView();
        }

        public void UpdateView()
        {
            if (Island != null)
                m_StateSprite.spriteName = Island.isOpen ? m_OpenSpriteName : m_ClosedSpriteName;
        }

        // The island view holds no level views to animate.
        public void AnimateLevelViewWithId(int levelId)
        {
        }

        void OnClick()
        {
            m_Map.OnIslandTouched(Island);
        }
    }
}
