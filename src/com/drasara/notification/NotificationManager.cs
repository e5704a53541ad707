/*
 * Schedules and clears local notifications and tracks the remote push token. Awake makes the
 * component a singleton that survives scene loads and registers it with SaveManager. Once the save
 * is loaded, the next Update registers for pushes, builds the lives template and clears pending
 * notifications. OnTokenUpdate stores any new token, updates the server and saves. When the app
 * pauses or quits, the configured notifications and a lives-restore notice are scheduled, and on
 * resume they are removed.
 */
using com.drasara.sqba;
using UnityEngine;

namespace com.drasara.notification
{
    public class NotificationManager : MonoBehaviour, ISQBATokenListener, ISaveManagerListener
    {
        private const string LIVE_RESTORE_KEY = "live_full_restore_notif";
        private static NotificationManager _instance;

        /// <summary>
        /// Holds IsNotInitialised, the enum default, until the save has loaded; until then Update
        /// and OnApplicationPause do nothing.
        /// </summary>
        private NotificationManagerGlobalState mGlobalState;

        private NotificationState mState;
        private NotificationData mEnergyNotification;

        void ISaveManagerListener.OnSaveManagerIsLoaded(SaveState state)
        {
            // With no save state the manager stays IsNotInitialised.
            if(state == null){
                return;
            }

            // Creates an empty state when the save has none, so mState is set from here on.
            if(state.notificationState == null){
                state.notificationState = new NotificationState();
            }

            mState = state.notificationState;
            mGlobalState = NotificationManagerGlobalState.TokenIsNotRequested;
        }

        void ISaveManagerListener.OnCheckParamsAfterPause()
        {
        }

        void ISQBATokenListener.OnTokenUpdate(string token)
		{
		    // The state advances even when the token is unchanged. Only a different token turns
		    // notifications on, is stored, is sent through UpdateUser and is saved.
		    mGlobalState = NotificationManagerGlobalState.TokenAnswerIsTaken;

            if(mState.remoteToken != token){

                Debug.Log("newToken");

                mState.isNotificationEnabled = true;
                mState.remoteToken = token;

                ServerManager.instance.UpdateUser ();
                SaveManager.instance.Save ();
            }
		}

        public static NotificationManager instance
        {
            get
            {
                return _instance;
            }
        }

        private bool TryToInitSingleton()
        {
            if (_instance != null && _instance != this) {
                Destroy(this);
                return false;
            }
            
            _instance = this;
            
            // Keeps the manager across scene loads. A duplicate removes only its own component.
            DontDestroyOnLoad(gameObject);
            return true;
        }

        public INotificationState state
        {
            get
            {
                return mState;
            }
        }

        private void Awake()
        {
            if(!TryToInitSingleton())
                return;

            SaveManager.instance.AddSaveManagerListener(this);
        }

 	    private void OnApplicationPause(bool isPaused)
		{
		    if(mGlobalState == NotificationManagerGlobalState.IsNotInitialised){
		        return;
		    }

		    if (isPaused) {
		        AddLocalNotifications();
		    } else
		    {
		        RemoveAllLocalNotifications();
		    }
		}
        
 		private void OnApplicationQuit()
 		{
            // Removes before adding, so the notifications left pending at quit are the ones built
            // here.
            RemoveAllLocalNotifications();
 		    AddLocalNotifications();
 		}

        private void AddLocalNotifications()
        {
            CheckLivesNotification();

			NotificationData[] nD = Configuration.GetAllNotifications();

			if(nD == null){
				return;
			}

			for (int i = 0; i < nD.Length; i++) {
				nD[i].CheckLocalization();
				SQBA.AddLocalNotification (nD[i]);
			}
        }

        private void CheckLivesNotification()
        {
            // Adds no lives notification when lives are already full.
            if(PlayerManager.instance.state.Lives >= PlayerManager.instance.state.MaxLives){
                return;
            }

            // Seconds until lives are full, truncated, so 125.9 becomes 125.
            int time = (int)PlayerManager.instance.state.TimeToFullLiveRestore;

            // Uses id 0, the same id as mEnergyNotification.
            NotificationData fullLivesNotification = new NotificationData(0, NotificationData.AddIntervalType.second, time, LanguageManager.GetLangString(LIVE_RESTORE_KEY, false), LanguageManager.GetLangString(Configuration.DEFAULT_NOTIFICATION_TITLE, false), LanguageManager.GetLangString(Configuration.DEFAULT_NOTIFICATION_TICKER, false), NotificationData.RepeatIntervalType.none);
            SQBA.AddLocalNotification (fullLivesNotification);
        }

        private void RemoveAllLocalNotifications()
		{
            // A null configuration list is treated as empty. The copy gets one extra slot for
            // mEnergyNotification, so 3 configured notifications give 4 entries.
            NotificationData[] nD = Configuration.GetAllNotifications() ?? new NotificationData[0];
            NotificationData[] dataForRemove = new NotificationData[nD.Length + 1];

            nD.CopyTo(dataForRemove, 0);
            dataForRemove[dataForRemove.Length - 1] = mEnergyNotification;

		    SQBA.RemoveAllLocalNotifications (dataForRemove);
		}
        
        private void Update()
        {
			switch(mGlobalState){
			    case NotificationManagerGlobalState.IsNotInitialised:
			        return;
			    case NotificationManagerGlobalState.TokenIsNotRequested:
			        
			        SQBA.AddTokenListener (this);
			        SQBA.RegisterForPushes ();

                    // A lives template with zero delay, kept so that each later removal request
                    // includes it.
                    mEnergyNotification = new NotificationData(0, NotificationData.AddIntervalType.second, 0, LanguageManager.GetLangString(LIVE_RESTORE_KEY, false), LanguageManager.GetLangString(Configuration.DEFAULT_NOTIFICATION_TITLE, false), LanguageManager.GetLangString(Configuration.DEFAULT_NOTIFICATION_TICKER, false), NotificationData.RepeatIntervalType.none);

                    RemoveAllLocalNotifications ();

			        // Leaves this state, so this registration block runs once. TokenIsOnRequest
			        // and TokenAnswerIsTaken do nothing in Update.
			        mGlobalState = NotificationManager.NotificationManagerGlobalState.TokenIsOnRequest;
			        break;
			    case NotificationManagerGlobalState.TokenIsOnRequest:
			        return;
			    case NotificationManagerGlobalState.TokenAnswerIsTaken:
			        return;
			}
        }

        private enum NotificationManagerGlobalState : byte
        {
            IsNotInitialised,
            TokenIsNotRequested,
            TokenIsOnRequest,
            TokenAnswerIsTaken,
        }
    }
}
