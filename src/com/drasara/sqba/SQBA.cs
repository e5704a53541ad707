/*
 * Static front end that forwards calls to an ISQBA implementation once one has loaded. Init puts
 * an AndroidSQBALoader on a persistent object. A CompiledLoader, when its Start runs, stores its
 * sqba and calls OnLoaded, which calls the implementation's Init with the saved callback. Until
 * IsInitiated is true, the forwarders log an error and return without acting, and GetRemoteToken
 * returns null. Push listeners are kept here and notified by OnGotPush, while other listeners go
 * to the implementation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

namespace com.drasara.sqba
{
    internal class SQBAComponentFactory
    {
        public const string gameObjectName = "UnitySQBAPlugin";

        private static GameObject _sqbaGameObject;
        /// <summary>
        /// Created on first use and marked DontDestroyOnLoad, so components put on it survive scene
        /// loads. It is created again if destroyed.
        /// </summary>
        private static GameObject SQBAGameObject
        {
            get
            {
                if (_sqbaGameObject == null)
                {
                    _sqbaGameObject = new GameObject(gameObjectName);
                    GameObject.DontDestroyOnLoad(_sqbaGameObject);
                }
                return _sqbaGameObject;
            }
        }

        /// <summary>
        /// Always adds a new component, even if one of that type exists.
        /// </summary>
        public static T AddComponent<T>() where T : MonoBehaviour
        {
            return SQBAGameObject.AddComponent<T>();
        }

        /// <summary>
        /// Reuses an existing component of type T, so repeated calls do not stack copies.
        /// </summary>
        public static T GetComponent<T>() where T : MonoBehaviour
        {
            var go = SQBAGameObject;
            var component = go.GetComponent<T>();
            if (component == null)
                component = go.AddComponent<T>();
            return component;
        }
    }

    public class SQBA
    {
        internal abstract class CompiledLoader : MonoBehaviour
        {
            protected abstract ISQBA sqba { get; }

            /// <summary>
            /// Start runs after the component is added, not during AddComponent, so setup finishes
            /// after Init has returned. The loader destroys itself once it has handed over.
            /// </summary>
            void Start()
            {
                _SQBA = sqba;
                OnLoaded();
                Destroy(this);
            }
        }
     
        private static ISQBA _SQBA;
        
        private static InitDelegate mInitCallback;
        private static bool mOnInitialising = false;
        private static LinkedList<ISQBAPushListener> mListeners = new LinkedList<ISQBAPushListener> ();

        #region Data

        /// <summary>
        /// Null-safe: false until a loader has stored an implementation and that implementation
        /// reports itself ready.
        /// </summary>
        public static bool IsInitiated
        {
            get
            {
                if (_SQBA == null)
                    return false;
                return _SQBA.IsInitiated;
            }
        }

        private static ISQBA SQBAImplement
        {
            // The log tells apart Init never called and Init still in progress. Both cases return
            // null.
            get 
            {
                if (!IsInitiated)
                {
                    if (!mOnInitialising)
                        Debug.LogError("SQBA not initialised. Call SQBAManager.Init() first.");
                    else
                        Debug.LogError("SQBA initialising is not completed yet.");
                    return null;
                }
                
                return _SQBA;
            }
        }
        
        /// <summary>
        /// Every forwarder checks this first, so SQBAImplement is not null when they use it.
        /// </summary>
        private static bool SQBAIsInitiated()
        {
            if (!IsInitiated)
                Debug.LogError("SQBA NOT INITIALISED!");
            
            return IsInitiated;
        }

        #endregion

        #region Push

        /// <summary>
        /// Null and duplicate listeners are ignored. These are stored locally, so they can be added
        /// before Init.
        /// </summary>
        public static void AddPushListener(ISQBAPushListener listener)
        {
            if (listener == null || mListeners.Contains(listener))
				return;
			else
				mListeners.AddLast (listener);
		}

        public static void RemovePushListener(ISQBAPushListener listener)
        {
            // Removing an absent listener does nothing.
            mListeners.Remove(listener);
		}

        /// <summary>
        /// RegisterForPushes: Регистрация для пушей. Должен быть вызван после Init()
        /// </summary>
        public static void RegisterForPushes()
        {
            if (!SQBAIsInitiated())
                return;

            SQBAImplement.RegisterForPushes();
        }

        #endregion

        #region SQBA


        /// <summary>
        /// Initialize SQBA
        /// </summary>
        public static void Init(InitDelegate initCallback = null)
        {
            // A second call after setup only warns.
            if (IsInitiated)
            {
				Debug.LogWarning("SQBA initialised previously.");
				return;
			}
			
			// A call made while setup is still running also only warns, and its callback is not
			// stored.
			if (mOnInitialising)
            {
				Debug.LogWarning("SQBA is on initialisation process.");
				return;
			}
			
			mOnInitialising = true;
			// Kept until OnLoaded hands it to the implementation's Init.
			mInitCallback = initCallback;
			
			SQBAComponentFactory.GetComponent<AndroidSQBALoader>();
        }


        private static void OnLoaded()
        {
            // A loader that provided no implementation ends setup here with only a log.
            if (_SQBA == null)
            {
                Debug.Log("SQBA INIT ERROR.");               
                return;
            }

            _SQBA.Init(mInitCallback);
        }

        #region Purshare

        /// <summary>
        /// Подписка на события покупки
        /// </summary>
        /// <param name="listener"></param>
        public static void AddPurshareListener(ISQBAPurshareListener listener)
        {
            if (!SQBAIsInitiated())
                return;
			
			// Unlike push listeners, these are held by the implementation, so adding one before
			// setup completes does nothing.
			SQBAImplement.AddPurshareListener(listener);
		}
		
        /// <summary>
        /// Отписка на события покупки
        /// </summary>
        /// <param name="listener"></param>
        public static void RemovePurshareListener(ISQBAPurshareListener listener)
        {
            if (!SQBAIsInitiated())
                return;
			
			SQBAImplement.RemovePurshareListener(listener);
		}

        /// <summary>
        /// Подписка на события получения токена
        /// </summary>
        /// <param name="listener"></param>
        public static void AddTokenListener(ISQBATokenListener listener)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.AddTokenListener(listener);
        }
        
        /// <summary>
        /// Отписка от события получения токена
        /// </summary>
        /// <param name="listener"></param>
        public static void RemoveTokenListener(ISQBATokenListener listener)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.RemoveTokenListener(listener);
        }

        /// <summary>
        /// Запросить путь к файлу с настройками игры
        /// </summary>
        public static void GetDefaultsPath(SQBADelegate callback)
        {
            if (!SQBAIsInitiated())
                return;

            SQBAImplement.GetDefaultsFilePath(callback);
        }

        /// <summary>
        /// Запросить путь к файлу с уровнями игры
        /// </summary>
        public static void GetLevelsPath(SQBADelegate callback)
        {
            if (!SQBAIsInitiated())
                return;

            SQBAImplement.GetLevelsFilePath(callback);
        }

        /// <summary>
        /// Запросить цены на IAP, котоыре участвуют в игре
        /// </summary>
        public static void GetInAppPrices(string[] packs)
        {
            if (!SQBAIsInitiated())
                return;

            SQBAImplement.GetInAppPrices(packs);
        }
			
        /// <summary>
        /// Инициировать покупку
        /// </summary>
        /// <param name="inAppID">In-app identifier.</param>
        public static void InAppPurshareRequest(string inAppID)
        {
            if (!SQBAIsInitiated())
                return;
			
			SQBAImplement.InAppPurshareRequest(inAppID);
		}

        #endregion

        #region Social

        /// <summary>
        /// Запостить на фейсбук
        /// </summary>
        /// <param name="imageName">Название картинки</param>
        /// <param name="text">Текст записи</param>
        /// <param name="callback">Колбек с результатом поста: true = успех, false = неудача</param>
        public static void PostFacebook(string imageName, string text, Action<bool> callback)
        {
            if (!SQBAIsInitiated())
                return;

            SQBAImplement.PostFacebook(imageName, text, callback);
        }

        /// <summary>
        /// Логин в игровой аккаунт в GameCenter
        /// </summary>
        public static void GameCenterLogin()
        {
            if (!SQBAIsInitiated())
                return;
            SQBAImplement.GameCenterLogin();
        }

        /// <summary>
        /// Отправить рекорд в GameCenter
        /// </summary>
        /// <param name="score">Значение рекорда</param>
        /// <param name="leaderboard">Таблица лидеров</param>
        public static void SendToGameCenterNewScore(string score, string leaderboard)
        {
            if (!SQBAIsInitiated())
                return;
            SQBAImplement.SendToGameCenterNewScore(score, leaderboard);
        }

        /// <summary>
        /// Открыть окно GameCenter
        /// </summary>
        public static void OpenGameCenterLeaderboard()
        {
            if (!SQBAIsInitiated())
                return;
            SQBAImplement.OpenGameCenterLeaderboard();
        }

        public static void GenerateSocialNetworkImage(string text, Action<string> callback)
        {
            if (!SQBAIsInitiated())
                return;

            // Forwards to the implementation's GenerateFacebookNetworkImage.
            SQBAImplement.GenerateFacebookNetworkImage(text, callback);
        }
                
        #endregion

        #region Android

        /// <summary>
        /// Узнать, включена ли музыка на данном устройстве.
        /// </summary>
        public static void IsMusicEnabled(Action<bool> callback)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.IsMusicEnabled(callback);
        }

        /// <summary>
        /// Узнать, включены ли звуки на данном устройстве.
        /// </summary>
        public static void IsSoundsEnabled(Action<bool> callback)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.IsSoundsEnabled(callback);
        }
        
        #endregion

        /// <summary>
        /// получить токен. Если операция асинхронна, то токен будет доступен через TokenDelegate
        /// </summary>
        public static string GetRemoteToken()
        {
            // null here means setup has not completed, not that there is no token.
            if (!SQBAIsInitiated())
                return null;
            
            return SQBAImplement.GetRemoteToken();
        }

        public static void PushStatInfo(string key, int value)
        {
            if (!SQBAIsInitiated())
                return;
            
            // A null or empty key sends nothing.
            if (string.IsNullOrEmpty(key))
                return;

            // A one-key SimpleJSON object, serialized to text before it is sent.
            JSONNode data = new JSONClass();
            data[key].AsInt = value;
            
            SQBAImplement.PushStatInfo(data.ToString());
        }
        
        public static void PushStatInfo(string key, long value)
        {
			if (!SQBAIsInitiated())
                return;
			
			if (string.IsNullOrEmpty(key))
				return;

			JSONNode data = new JSONClass();
			// The long is stored as its decimal string through ToString.
			data[key] = value.ToString();
			
			SQBAImplement.PushStatInfo(data.ToString());
		}

        /// <summary>
        /// Открывает системное окно оценки приложения
        /// </summary>
        /// <param name="appId">App identifier.</param>
        public static void OpenRateWindow(string appId)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.OpenRateWindow(appId);
        }
        
        public static void SendMessageRequest(string mailAddress, string topic, string body)
        {
            if (!SQBAIsInitiated())
                return;
            
            // Forwards to the implementation's SendMailMessage.
            SQBAImplement.SendMailMessage(mailAddress, topic, body);
        }

        /// <summary>
        /// Запрос на системное DEBUG-окно с сообщением
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public static void ShowSystemAlert(string title, string message)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.ShowSystemAlert(title, message);
        }

        #endregion


        #region Listeners Implement

        /// <summary>
        /// Not gated on setup, so pushes reach local listeners whenever this is called.
        /// </summary>
        public static void OnGotPush(string push)
		{
			// A copy is walked, so a listener may add or remove listeners in its handler.
			foreach(var l in new List<ISQBAPushListener>(mListeners))
				l.OnGotPush(push);
		}

        #endregion

        #region Local notifications

        public static void AddLocalNotification(com.drasara.notification.NotificationData notification)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.AddLocalNotification(notification);
        }

        public static void RemoveAllLocalNotifications(com.drasara.notification.NotificationData[] allNotifications)
        {
            if (!SQBAIsInitiated())
                return;
            
            SQBAImplement.RemoveAllLocalNotifications(allNotifications);
        }

        #endregion

        #region Other

        public static void CloseApplicationRequest(string title, string message, string okButtonMess, string cancelButtonMess)
        {
            if (!SQBAIsInitiated())
                return;

            SQBAImplement.CloseApplicationRequest(title, message, okButtonMess, cancelButtonMess);
        }
        
        public static void Test()
        {
        }

        #endregion
    }

    /// <summary>
    /// Outcome of a platform request. A new instance has purshareType NotAPurshare, since that
    /// member is 0.
    /// </summary>
    public class SQBAResult
    {
        public enum PurshareEnum
        {
            NotAPurshare = 0,
            PurshareSuccess = 1,
            PurshareError = 2,
            PurshareCanceled = 3
        }

        public PurshareEnum purshareType;
        public string text;
        public string error;
    }
}
