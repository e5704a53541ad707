/*
 * Wraps Unity's Social API for Play Games. It maps inspector keys to leaderboard and achievement
 * ids and tracks activation and authentication. IsWorking is derived from those two and recomputed
 * whenever either changes. Each of the three state properties raises its event only on an actual
 * change, so listeners learn when the service becomes usable. Score reports pass through only
 * while the service is working and only for known keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace Com.Drasara.Match3.GooglePlayGames
{
    public class GooglePlayGameServiceManager : MonoBehaviour, IGooglePlayGameServiceManager
    {
        #region "constants"

        private const bool IS_AVAILABLE = true;

        #endregion

        #region "editor fields"

        [SerializeField]
        private string[] m_AchievementKeys;
        [SerializeField]
        private string[] m_AchievementIds;

        [SerializeField]
        private string[] m_LeaderboardKeys;
        [SerializeField]
        private string[] m_LeaderboardIds;

        #endregion

        #region "internal fields"

        private bool m_IsActivated = false;
        /// <summary>
        /// True while a sign-in request is pending, so repeat calls don't start another.
        /// </summary>
        private bool _onAuthentication = false;
        private bool m_IsAuthenticated = false;
        private bool m_IsWorking = false;

        private Dictionary<string, string> m_AchievementKeyToId = new Dictionary<string, string>();
        private Dictionary<string, string> m_LeaderboardKeyToId = new Dictionary<string, string>();

        #endregion

        #region "IGooglePlayGameServiceManager implement"

        public event Action<bool> OnActivateChanged;
        public event Action<bool> OnAuthenticateChanged;
        public event Action<bool> OnWorkingChanged;

        public bool IsActivated
        {
            get
            {
                return m_IsActivated;
            }
            private set
            {
                // Setting the same value again raises no event.
                if (m_IsActivated == value)
                    return;

                m_IsActivated = value;
                if (OnActivateChanged != null)
                    OnActivateChanged(value);
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                return m_IsAuthenticated;
            }
            private set
            {
                if (m_IsAuthenticated == value)
                    return;

                m_IsAuthenticated = value;
                if (OnAuthenticateChanged != null)
                    OnAuthenticateChanged(value);
            }
        }

        public bool IsWorking
        {
            get
            {
                return m_IsWorking;
            }
            private set
            {
                if (m_IsWorking == value)
                    return;

                m_IsWorking = value;
                if (OnWorkingChanged != null)
                    OnWorkingChanged(value);
            }
        }

        private void CheckWorking()
        {
            // Working requires both flags, so being authenticated but not activated stays false.
            IsWorking = IsActivated && IsAuthenticated;
        }

        private void Awake()
        {
            // Заполняем словари переводов для ачивок и лидербордов.
            for (int i = 0; i < m_AchievementKeys.Length; ++i)
            {
                // Keys and ids pair by index. Keys beyond the id array are skipped, and a repeated
                // key keeps its last id.
                if (m_AchievementIds.Length <= i)
                    break;

                m_AchievementKeyToId[m_AchievementKeys[i]] = m_AchievementIds[i];
            }

            for (int i = 0; i < m_LeaderboardKeys.Length; ++i)
            {
                if (m_LeaderboardIds.Length <= i)
                    break;

                m_LeaderboardKeyToId[m_LeaderboardKeys[i]] = m_LeaderboardIds[i];
            }


            // Подписываемся на действия сервиса, чтобы корректно учитывать их при проверке
            // работоспособности сервера.
            Action<bool> a = x => CheckWorking();
            // IsWorking is wired to the other two events before any change can occur, so it tracks
            // them from startup.
            OnActivateChanged += a;
            OnAuthenticateChanged += a;

            // Sets the initial value, which stays false because both flags start false, so no
            // event fires.
            CheckWorking();
        }

        public void Activate()
        {
            // The first activation raises OnActivateChanged through the setter, which recomputes
            // IsWorking.
            IsActivated = true;
        }

        public void Authenticate()
        {
            if (_onAuthentication || IsAuthenticated)
                return;
            _onAuthentication = true;
            // The callback may run later. Success sets IsAuthenticated. Failure leaves it false
            // and clears the pending flag, so sign-in can be retried.
            Social.localUser.Authenticate(success =>
            {
                _onAuthentication = false;
                IsAuthenticated = success;
            });
        }


        public void UnlockAchievement(string achievementName)
        {
        }

        public void ReportScore(string leaderboardName, long score)
        {
            string id;
            // Reports are skipped without notice when the service is not working or the key has no
            // id, and the callback ignores the outcome.
            if (IsWorking && m_LeaderboardKeyToId.TryGetValue(leaderboardName, out id))
                Social.ReportScore(score, id, x => { });
        }

        public void ShowAchievements()
        {
        }

        public void ShowLeaderboard(string leaderboardName = null)
        {
        }

        #endregion
    }
}
