/*
 * Fills the level-complete panel from model: an island/level label, star states, a friends list,
 * and a rank line built from the server's users for the level. UpdateView requests those users,
 * with the reply going to OnUsersForLevelIsComming. When the player is logged in but friends are
 * not loaded yet, UpdateView sets mWaitFriends so that Update calls UpdateView again once they
 * load. The close and next-level buttons forward model.Id to reciever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinPanelUIController : ParentUIController{
	
	const string YOU_CHAMPION_MESSAGE = "you_champ_mess";
	const string YOUR_PLACE_MESSAGE = "your_place_mess";
    const string CONECT_TO_KNOW_MESSAGE = "conect_to_know";

	
	public TextMesh levelNumberMesh;
	
	public TextMesh points;
	
	public StarView[] stars;
	
	public FriendsListUIController friendsList;    
    
    private const string CLOSE_WIN_PANEL_EVENT = "OnCloseWinPanel";
	private const string SELECT_NEXT_LEVEL = "OnContinueGameRequest";

	private bool mWaitFriends;

	[Header("Animations")]
	/* Animation Keys */
	public string SwitchShowName;
	public string SwitchHideName;


	/* Animation Settings */
	public float starsDelta;

	/// <summary>
	/// UpdateView returns early while this is null, but the close and next-level handlers read
	/// model.Id directly.
	/// </summary>
	public Level model{get; set;}

	#region Animations

	public override void OnSwitchShow(System.Action callback){
		StartCoroutine(OnSwitchShowing(callback));
	}

	public override void OnSwitchHide(System.Action callback){
		StartCoroutine(OnSwitchHiding(callback));
	}


	IEnumerator OnSwitchShowing(System.Action callback){
		while(cachedAnimation.IsPlaying(SwitchShowName)){
			yield return null;
		}

		cachedAnimation.Play(SwitchShowName);

		while(cachedAnimation.IsPlaying(SwitchShowName)){
			yield return null;
		}

		if(callback != null)
			callback();
	}

	IEnumerator OnSwitchHiding(System.Action callback){
		while(cachedAnimation.IsPlaying(SwitchHideName)){
			yield return null;
		}
		
		cachedAnimation.Play(SwitchHideName);
		
		while(cachedAnimation.IsPlaying(SwitchHideName)){
			yield return null;
		}
		
		if(callback != null)
			callback();		
	}
	#endregion

	public override void UpdateView(){
		if(model == null)
			return;

		// For example, island 2 and level 5 show as 2/5.
		levelNumberMesh.text = string.Format("{0}/{1}", model.islandNumber, model.levelNumber);
		
		// Cleared so the previous rank line is not shown while the server reply is pending.
		points.text = string.Empty;
		
		int count = model.starsCollected;
		for(int c = 0; c < stars.Length; c++){
			// The post-decrement makes the first starsCollected stars Taken. With 2 collected and
			// 3 views, indices 0 and 1 are Taken and index 2 is notTaken.
			if(count -- > 0){
				stars[c].state = StarView.StarState.Taken;
			}else{
				stars[c].state = StarView.StarState.notTaken;
			}
		}
		
		friendsList.Model = model;
		friendsList.UpdateView();

		var adapter = SocialNetwork.SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
		
		// The connect button is shown only when there is no adapter or the player is not logged
		// in.
		if(adapter != null && adapter.isLoggedIn)
			friendsList.SetSocialButtonEnabled(false);
		else friendsList.SetSocialButtonEnabled(true);

		mWaitFriends = false;
		if(adapter != null && adapter.isLoggedIn){
			if(!adapter.friendsLoaded)
				mWaitFriends = true;
		}

		// Every UpdateView call, including the one made from Update, issues a fresh request.
		ServerManager.instance.GetUsersForLevel(model.Id, OnUsersForLevelIsComming);
	}

	void OnUsersForLevelIsComming(bool isSuccess, IEnumerable<UserData> users){
		// The rank is 1 plus the number of non-null, non-champion users listed before the player.
		// For example, the list champion, A, player gives rate 2.
		int rate = 1;
		bool isVip = false;
		if(users != null){
			foreach(var item in users){
				if(item == null)
					continue;

				if(item.isUser){
					if(item.isChampion){
						points.text = LanguageManager.GetLangString(YOU_CHAMPION_MESSAGE, false);
						isVip = true;
					}
					else points.text = string.Format(LanguageManager.GetLangString(YOUR_PLACE_MESSAGE, false), rate);
					break;
				}

				if(item.isChampion)
					continue;
				
				rate ++;
			}
		}

		// A champion keeps the champion message.
		if(isVip)
			return;

		var adapter = SocialNetwork.SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
		// A logged-in player keeps the rank text, which stays empty if the player was not in the
		// list. Anyone else gets the connect prompt, even if a rank was found.
		if(adapter != null && adapter.isLoggedIn)
			return;
		
		points.text = string.Format(LanguageManager.GetLangString(CONECT_TO_KNOW_MESSAGE, false));
	}

	void Update(){
		if(!mWaitFriends)
			return;
		var adapter = SocialNetwork.SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
		// UpdateView recomputes mWaitFriends, and with a model set it comes out false now that
		// friends are loaded, which stops the polling.
		if(adapter != null && adapter.friendsLoaded){
			UpdateView();
		}
	}

	void OnCloseButtonPressed(){
		if(reciever != null)
			reciever.SendMessage(CLOSE_WIN_PANEL_EVENT, model.Id, SendMessageOptions.DontRequireReceiver);
	}

	void OnPlayNextLevelButtonPressed(){
		if(reciever != null)
			reciever.SendMessage(SELECT_NEXT_LEVEL, model.Id, SendMessageOptions.DontRequireReceiver);
	}

	public override void OnBackPressed(){
		OnCloseButtonPressed();
	}

	void OnSocialNetworkConnectRequest(){
		if(reciever != null)
			reciever.SendMessage("OnSocialNetworkConnectRequest");
	}
}
