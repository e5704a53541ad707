using System;
using UnityEngine;
using System.Collections.Generic;

namespace SocialNetwork {
	public class SocialManager : MonoBehaviour, ISocialNetworkAdapterListener {
		public static SocialManager instance {get; private set;}

		public SocialData[] allFriends {get{return this.mAllFriends.ToArray();}}
		List<SocialData> fbFriends {get{return this._fbFriends;}}
		public Dictionary<string,SocialData> facebookFriends{get{return this.mFBFriendsDictionary;}}
		public List<SocialData> vkFriends {get{return this._vkFriends;}}
		public Dictionary<string,SocialData> vkFriendsDictionary { get{return this.mVkFriendsDictionary;} }

		/// <summary>
		/// Указатель на данные пользователя
		/// </summary>
		UserData mUser;

		/// <summary>
		/// Все известные друзья, которые играли в игру
		/// </summary>
		List<SocialData> mAllFriends = new List<SocialData>();
		
		/// <summary>
		/// Все друзья Facebook
		/// </summary>
		List<SocialData> _fbFriends = new List<SocialData>();

		/// <summary>
		/// Словарь для быстрого доступа друзей Facebook по идентификатору
		/// </summary>
		Dictionary<string,SocialData> mFBFriendsDictionary = new Dictionary<string, SocialData> ();

		/// <summary>
		/// Все друзья Facebook,которые только заходили в игру
		/// </summary>
		Dictionary<string,SocialData> mAllFBRecentlyUsers = new Dictionary<string, SocialData>();
		
		/// <summary>
		/// Все друзья Вконтакте
		/// </summary>
		List<SocialData> _vkFriends = new List<SocialData>();
		
		/// <summary>
		/// Словарь быстрого доступа всех друзей Вконтакте
		/// </summary>
		Dictionary<string,SocialData> mVkFriendsDictionary = new Dictionary<string, SocialData>();
		
		/// <summary>
		/// Все друзья Вконтакте, которые только заходили в игру
		/// </summary>
		Dictionary<string,SocialData> mAllVkRecentlyUsers = new Dictionary<string, SocialData>();

		SocialNetworkAdapter mVKAdapter;
		SocialNetworkAdapter mFBAdapter;
		
		#region ISocialNetworkAdapterListener implementation

		void ISocialNetworkAdapterListener.OnUserLoggedIn(SocialNetworkType networkType)
		{
			Manager.instance.OnUserLoggedIn(networkType);
		}

		#endregion

		#region Методы доступа к компонентам соц сетей
		/// <summary>
		/// Получение активного адаптера социальной сети по типу
		/// </summary>
		public SocialNetworkAdapter GetAdapterByType(SocialNetworkType networkType){
			switch(networkType){
			case SocialNetworkType.Facebook:       return mFBAdapter;
			case SocialNetworkType.VK:             return mVKAdapter;
			}
			return null;
		}

		/// <summary>
		/// Each adapter lives on an object named after its class: the native part answers to that name.
		/// </summary>
		T AddAdapter<T>() where T : SocialNetworkAdapter {
			T adapter = new GameObject(typeof(T).Name).AddComponent<T>();
			adapter.transform.parent = transform;
			adapter.AddListener(this);
			adapter.Initialise();
			return adapter;
		}

		/// <summary>
		/// Получает список друзей по типу социальной сети
		/// </summary>
		public List<SocialData> GetFriendListByType(SocialNetworkType networkType){
			switch(networkType){
			case SocialNetworkType.Facebook:       return fbFriends;
			case SocialNetworkType.VK:             return vkFriends;
			}
			return null;
		}

		/// <summary>
		/// Получает колбэки для загрузки друзей определенной соц сети
		/// </summary>
		SocialNetworkAdapter.GetSocialCallback GetFriendsCallback(SocialNetworkType networkType){
			switch(networkType){
			case SocialNetworkType.Facebook:         return this.OnFBFriendsLoaded;
			case SocialNetworkType.VK:               return this.OnVKFriendsLoaded;
			}
			return null;
		}
		#endregion
		void Awake(){
			if(instance != null){
				Destroy(this);
				return;
			}
			instance = this;
			mVKAdapter = AddAdapter<NativeAdapter.NativeVKAdapter>();
			mFBAdapter = AddAdapter<NativeAdapter.NativeFacebookAdapter>();
		}

		void Update () {
			CheckFriendsLoading ();
		}

		/// <summary>
		/// Проверяет и обновляет данные друзей персоонажей из выбранной соц сети
		/// </summary>
		void CheckFriendsLoading(){
			if(PlayerManager.instance.state == null) {
				return;
			}
			if(PlayerManager.instance.state.NetworkLoginedType == SocialNetworkType.Undefined) {
				return;
			}
			// adapter is used below without a null check, so every logged-in network type needs an
			// adapter from GetAdapterByType.
			SocialNetworkAdapter adapter = this.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
			SocialNetworkAdapter.GetSocialCallback friendsCallback = this.GetFriendsCallback(PlayerManager.instance.state.NetworkLoginedType);
			// Runs every frame; friendsLoadedOrOnLoading keeps a request from being sent again
			// while one is pending or after it finished.
			if(adapter.isLoggedIn && !adapter.friendsLoadedOrOnLoading){
				adapter.GetFriends(friendsCallback, false);
			}
		}

		/// <summary>
		/// Обрабатывает событие загрузки друзей Facebook
		/// </summary>
		void OnFBFriendsLoaded(IEnumerable<SocialData> friends){
			if(friends == null){
				return;
			}

			//коллекция хранящая в себе всех друзей, которые с момента последнего обновления друзей Фейсбук перестали быть вашими друзьями
			//(точнее разработчику перестали давать информацию о том, что они ваши друзья).
			//Последующие обработчики будут удалять из этой коллекции друзей те, которые все еще есть среди текущих друзей Фейсбук
			//таким образом, на момент начала обработки полученных друзей из текущей сессии в хранилище FBFriends и FBFriendsDictionary
			//и в каждом из подобных хранилищ этой коллекции данной сессии будут храниться друзья, которые больше не являются друзьями
			HashSet<SocialData> diffFriends = new HashSet<SocialData>(_fbFriends);

			//обрабатываем полученных друзей
			foreach(SocialData friend in friends){
				if(friend == null){
					continue;
				}
				SocialData oldFriend = null;
				//если в системе уже есть друг с таким идентифиатором
				if(mFBFriendsDictionary.TryGetValue(friend.userNetworkID, out oldFriend) && oldFriend != null){
					//удаляем его из списка разности
					diffFriends.Remove(oldFriend);
					//копируем данные в уже имеющийся в системе экземпляр SocialData
					oldFriend.CopyFrom (friend);
				}
				//иначе, если это новый друг
				else{
					//добавляем его в директорию всех друзей
					mAllFriends.Add (friend);
					//и в список и директорию друзей Фейсбук
					_fbFriends.Add (friend);
					mFBFriendsDictionary[friend.userNetworkID] = friend;
					//и в соответственный список и словарь доступа новых друзей
					mAllFBRecentlyUsers[friend.userNetworkID] = friend;
				}
			}

			//теперь обрабатываем старых друзей
			for (int i = 0; i < _fbFriends.Count; i++) {
				//на всякий случай на тот случай если в списке друзей по какой-либо непонятной причине стал храниться null
				if(_fbFriends[i] == null){
					// i-- re-examines the index that the next element has shifted into.
					_fbFriends.RemoveAt(i--);
					continue;
				}
				//если данный друг все еще существует
                if(!diffFriends.Contains(_fbFriends[i])){
					continue;
				}
				//иначе удаляем его из всех хранилищ данных, так как теперь он больше не является другом
				mAllFriends.Remove(_fbFriends[i]);
				mFBFriendsDictionary.Remove(_fbFriends[i].userNetworkID);
				mAllFBRecentlyUsers.Remove(_fbFriends[i].userNetworkID);
				// Removes from the list last, because the lines above still read _fbFriends[i].
				_fbFriends.RemoveAt(i--);
			}
		}

		/// <summary>
		/// Обрабатывает событие загрузки друзей ВК
		/// </summary>
		void OnVKFriendsLoaded(IEnumerable<SocialData> friends){
			if(friends == null){
				return;
			}
			
			//коллекция хранящая в себе всех друзей, которые с момента последнего обновления друзей ВК перестали быть вашими друзьями
			//(точнее разработчику перестали давать информацию о том, что они ваши друзья).
			//Последующие обработчики будут удалять из этой коллекции друзей те, которые все еще есть среди текущих друзей ВК
			//таким образом, на момент начала обработки полученных друзей из текущей сессии в хранилище VkFriends и VkFriendsDictionary
			//и в каждом из подобных хранилищ этой коллекции данной сессии будут храниться друзья, которые больше не являются друзьями
			HashSet<SocialData> diffFriends = new HashSet<SocialData>(_vkFriends);
			
			foreach(SocialData friend in friends){
				if(friend == null){
					continue;
				}
				SocialData oldFriend = null;
				// Reuses the stored instance when the id is already known, so outside references
				// stay current.
				if(mVkFriendsDictionary.TryGetValue(friend.userNetworkID, out oldFriend) && oldFriend != null){
					diffFriends.Remove(oldFriend);
					oldFriend.CopyFrom (friend);
				} else {
					mAllFriends.Add (friend);
					_vkFriends.Add (friend);
					mVkFriendsDictionary[friend.userNetworkID] = friend;
					mAllVkRecentlyUsers[friend.userNetworkID] = friend;
				}
			}
			
			for (int i = 0; i < _vkFriends.Count; i++) {
				if(_vkFriends[i] == null){
					_vkFriends.RemoveAt(i--);
					continue;
				}
				if(!diffFriends.Contains(_vkFriends[i])){
					continue;
				}
				mAllFriends.Remove(_vkFriends[i]);
				mVkFriendsDictionary.Remove(_vkFriends[i].userNetworkID);
				mAllVkRecentlyUsers.Remove(_vkFriends[i].userNetworkID);
				// Removal from the list comes last since the lines above still index it.
				_vkFriends.RemoveAt(i--);
			}
		}
		/// <summary>
		/// Процесс логина
		/// </summary>
		public void Login(SocialNetworkType networkType, Action callback){
			SocialNetworkAdapter adapter = GetAdapterByType(networkType);
			if(adapter != null){
				adapter.Login(callback);
			}
		}

		/// <summary>
		/// Выдать пользователя
		/// </summary>
		public UserData GetUserData(){

			// The profile object is created once and refreshed on every call.
			if(mUser == null){
				mUser = new UserData();
				mUser.isUser = true;
			}
			mUser.SetName(PlayerManager.instance.state.Name);
			SocialNetworkAdapter adapter = GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
			if(adapter != null && adapter.isLoggedIn){
				// socialData is replaced only when the logged-in account id changes, so the name
				// stored in it is not refreshed for the same account.
				if(mUser.socialData == null || mUser.socialData.userNetworkID != adapter.userId){
					mUser.socialData = new SocialData (adapter.userId, adapter.networkType, mUser.fullName);
				}
			}
			// Callers get a copy, so changes they make never reach the cached profile.
			return (UserData)mUser.Clone ();
		}
		/// <summary>
		/// Проверка, является ли пользователь другом
		/// </summary>
		/// <returns><c>true</c> Друг, <c>false</c> В противном случае.</returns>
		/// <param name="socialData">Данные пользователя</param>
		public bool IsFriend(SocialData socialData){
			if(socialData == null){
				return false;
			}
			// An empty id can never match a stored friend.
			if(string.IsNullOrEmpty(socialData.userNetworkID)){
				return false;
			}
			// Networks other than VK and Facebook never count as friends.
			switch(socialData.networkType){
			case SocialNetworkType.VK : 
				return mVkFriendsDictionary.ContainsKey(socialData.userNetworkID);
			case SocialNetworkType.Facebook : 
				return mFBFriendsDictionary.ContainsKey(socialData.userNetworkID);
			}
			return false;
		}
		/// <summary>
		/// Получение аватарки пользователя соц сети по данным пользователя
		/// </summary>
		/// <param name="data">Данные пользователя</param>
		/// <param name="callback">Колбэк</param>
		public void GetAvatarForSocialData (SocialData data, AvatarLoadCallback callback)
		{
			if(callback == null){
				return;
			}
			if(data == null){
				// A null user still gets the callback, with a null texture.
				callback(null, data);
				return;
			}
			// The cache key comes from the user data, so a cached avatar is reused for the same
			// user.
			string filename = CacheManager.instance.GenerateSaveName(data);
			if(CacheManager.instance.HaveFile(filename)){
				CacheManager.instance.GetTexture(filename, callback, data);
			} else {
				SocialNetworkAdapter adapter = GetAdapterByType(data.networkType);
				if(adapter != null){
					// A failed download leaves no file, so the cache answers with a null texture.
					adapter.DownloadAvatarForSocialData(data, CacheManager.instance.GetSavePath(filename), (isSuccess) => CacheManager.instance.GetTexture(filename, callback, data));
				}
			}
		}
		/// <summary>
		/// Обработка события получения данных от соц сети
		/// </summary>
		/// <param name="texture">Аватар</param>
		/// <param name="data">Данные пользователя</param>
		internal void OnDownloadedAvatar(Texture texture, SocialData data){
			if(data == null){
				// The texture is destroyed when there is no user to store it for, so it is not
				// left loaded.
				Destroy (texture);
				return;
			}
			CacheManager.instance.SaveTextureToFileInCache (texture, CacheManager.instance.GenerateSaveName(data));
		}
		/// <summary>
		/// Получение цены поста в соц сети
		/// </summary>
		/// <returns>Цена</returns>
		/// <param name="postingType">Тип поста</param>
		/// <param name="mVKIsPosted">Был ли запощен пост в вконтакте</param>
		/// <param name="mFBIsPosted">Был ли запощен пост в Facerbook</param>
		public int GetPostiongPrice(PostingType postingType, bool mVKIsPosted, bool mFBIsPosted){
			int sharePrice = 0;
			switch(postingType){
			case PostingType.CompleteLevel : 
				// Each network pays only while nothing has been posted to it yet; both posted
				// gives 0, and any other posting type also gives 0.
				sharePrice = (!mVKIsPosted ? Configuration.VK_POST_LEVEL_PRICE : 0) + 
							 (!mFBIsPosted ? Configuration.FB_POST_LEVEL_PRICE : 0);
				break;
			case PostingType.NewIsland : 
				sharePrice = (!mVKIsPosted ? Configuration.VK_POST_ISLAND_PRICE : 0) + 
                             (!mFBIsPosted ? Configuration.FB_POST_ISLAND_PRICE : 0);
				break;
			}
			return sharePrice;
		}
		/// <summary>
		/// Обновление списка друзей по желанию пользователя
		/// </summary>
		/// <param name="callback">Колбэк</param>
		public void UpdateFriends(Action callback){
			if(PlayerManager.instance.state == null) {
				return;
			}
			if(PlayerManager.instance.state.NetworkLoginedType == SocialNetworkType.Undefined) {
				return;
			}
			SocialNetworkAdapter adapter = this.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
			SocialNetworkAdapter.GetSocialCallback updateCallback = this.GetFriendsCallback(PlayerManager.instance.state.NetworkLoginedType);
			// Unlike CheckFriendsLoading this forces a reload (true) even when friends are already
			// loaded; callback runs only if the adapter answers.
			if(adapter.isLoggedIn){
				adapter.GetFriends((IEnumerable<SocialData> friendsData) => {
					if(updateCallback != null){
						updateCallback(friendsData);
					}
					if(callback != null){
						callback();
					}
				}, true);
			}
		}
	}
}
