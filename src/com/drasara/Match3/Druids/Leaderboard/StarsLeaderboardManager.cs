/*
 * Reports the player's star count to a named leaderboard. It follows the game-started and Play
 * Games working signals. While the game is started it stays subscribed to star count changes.
 * Whenever both signals are true it pushes the current count, and each later change reports again.
 */
using Com.Drasara.Match3.GooglePlayGames;
using UnityEngine;

namespace Com.Drasara.Match3.Druids.Leaderboard
{
    public class StarsLeaderboardManager : MonoBehaviour
    {
        [SerializeField]
        private string m_LeaderboardName;

        #region unity methods

        private void Start()
        {
            Manager.instance.GameStartedValueChanged += OnGameStarted;
            Manager.instance.GooglePlayServiceManager.OnWorkingChanged += OnGPGSWorking;

            // Covers the case where either signal already held before this component subscribed.
            TryToStart(Manager.instance.GameStarted, Manager.instance.GooglePlayServiceManager.IsWorking);
        }

        #endregion //monobehaviour

        #region private methods

        private void OnGameStarted(bool isStarted)
        {
            TryToStart(isStarted, Manager.instance.GooglePlayServiceManager.IsWorking);
        }

        private void OnGPGSWorking(bool isWorking)
        {
            TryToStart(Manager.instance.GameStarted, isWorking);
        }

        private bool _subscribedToPlayerState = false;
        /// <summary>
        /// The flag stops the star handler from being added twice when both signals fire while the
        /// game is started.
        /// </summary>
        private void TryToStart(bool isGameStarted, bool isGPGSWorking)
        {
            if (isGameStarted && !_subscribedToPlayerState)
            {
                PlayerManager.instance.state.OnStarsCountChanged += StarsUpdated;

                _subscribedToPlayerState = true;
            }
            else if (!isGameStarted && _subscribedToPlayerState)
            {
                PlayerManager.instance.state.OnStarsCountChanged -= StarsUpdated;
                _subscribedToPlayerState = false;
            }

            if (isGameStarted && isGPGSWorking)
            {
                StarsUpdated(PlayerManager.instance.state.StarsCount);
            }
        }

        // Вызывается при изменении количества звезд
        private void StarsUpdated(long starsCount)
        {
            // Runs on every change, and the service manager drops the report while it is not
            // working.
            Manager.instance.GooglePlayServiceManager.ReportScore(m_LeaderboardName, starsCount);
        }

        #endregion
    }
}
