using System;
using System.Collections;
using UnityEngine;

namespace Com.Drasara.Match3.Druids.Controller.LevelItem
{
    /// <summary>
    /// One level button of the level-select list: the level number (hidden while the level is
    /// closed), the lock and the stars earned. A press on an open level is passed to the selection
    /// listeners.
    /// </summary>
    public class LevelItemViewController : MonoBehaviour
    {
        [SerializeField]
        private TextMesh m_NumberMesh;
        [SerializeField]
        private GameObject m_Content;
        [SerializeField]
        private GameObject m_LockedObject;
        [SerializeField]
        private StarView[] m_Stars;
        [SerializeField]
        private Animation m_Animation;

        [SerializeField]
        [Header("Animations")]
        private string m_ShowName;
        [SerializeField]
        private string m_SelectionName;
        /// <summary>
        /// Seconds between the appearance of one item and the next, so the list comes in one by
        /// one.
        /// </summary>
        [SerializeField]
        private float m_ShowDelay = 0.05f;

        private event Action<Level> m_LevelSelected;
        private IEnumerator m_Showing;

        public Level Level { get; private set; }

        public void AddLevelSelectionListener(Action<Level> listener)
        {
            m_LevelSelected += listener;
        }

        public void RemoveLevelSelectionListener(Action<Level> listener)
        {
            m_LevelSelected -= listener;
        }

        /// <summary>
        /// With forceShow the item appears at once; otherwise it comes in after the items before
        /// it, by its index.
        /// </summary>
        public void SetData(int levelIndex, Level level, bool forceShow)
        {
            Level = level;
            UpdateView(levelIndex);

            if (forceShow || !gameObject.activeInHierarchy)
            {
                ForceShow();
                return;
            }

            StopShowing();
            m_Content.SetActive(false);
            m_Showing = OnShowing(levelIndex * m_ShowDelay);
            StartCoroutine(m_Showing);
        }

        public void ForceShow()
        {
            StopShowing();
            m_Content.SetActive(true);
        }

        public void AnimateSelection(Action callback)
        {
            ForceShow();

            if (!gameObject.activeInHierarchy)
            {
                if (callback != null)
                    callback();
                return;
            }

            StartCoroutine(OnSelecting(callback));
        }

        private void UpdateView(int levelIndex)
        {
            bool isOpen = Level != null && Level.isOpen;
            int stars = Level != null && Level.isCompleted ? Level.starsCollected : 0;

            m_NumberMesh.text = (levelIndex + 1).ToString();
            m_NumberMesh.gameObject.SetActive(isOpen);
            m_LockedObject.SetActive(!isOpen);

            for (int i = 0; i < m_Stars.Length; i++)
            {
                if (m_Stars[i] == null)
                    continue;

                m_Stars[i].state = i < stars ? StarView.StarState.Taken : StarView.StarState.notTaken;
            }
        }

        private void StopShowing()
        {
            if (m_Showing == null)
                return;

            StopCoroutine(m_Showing);
            m_Showing = null;
        }

        private IEnumerator OnShowing(float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            m_Content.SetActive(true);
            if (!string.IsNullOrEmpty(m_ShowName))
                m_Animation.Play(m_ShowName);

            m_Showing = null;
        }

        private IEnumerator OnSelecting(Action callback)
        {
            if (!string.IsNullOrEmpty(m_SelectionName))
            {
                m_Animation.Play(m_SelectionName);

                while (m_Animation.IsPlaying(m_SelectionName))
                {
                    yield return null;
                }
            }

            if (callback != null)
                callback();
        }

        /// <summary>
        /// NGUI sends OnClick to the pressed button; a closed level does nothing.
        /// </summary>
        void OnClick()
        {
            if (Level == null || !Level.isOpen)
                return;

            if (m_LevelSelected != null)
                m_LevelSelected(Level);
        }
    }
}
