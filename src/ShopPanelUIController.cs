/*
 * Runs the coin shop panel. Awake points each CoinPackView's reciever at this object, and
 * OnBuyCoinPack forwards a pack id on to this controller's own reciever. UpdateView binds
 * Configuration.COIN_PACKS to the views by position, picks a header by whether buyCallback is set,
 * and asks Manager.instance to check prices. Each of the four show and hide overrides starts a
 * coroutine that waits out any running play of its named clip, plays it, waits for it to end and
 * then invokes the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ShopPanelUIController : ParentUIController {

	private const string ANIMATOR_KEY_SWITCH_SHOW = "OnSwitchShow";
	private const string ANIMATOR_KEY_SWITCH_HIDE = "OnSwitchHide";


	private const string BUY_COIN_PACK_EVENT = "OnBuyCoinPack";
	private const string CLOSE_SHOP_PANEL_EVENT = "OnCloseShopPanel";



	public CoinPackView[] coinPacks;

	public GameObject playerOpenHeader;
	public GameObject gameOpenHeader;

	/* Animation Keys */
	[Header("Animations")]
	public string DefaultShowName;
	public string DefaultHideName;
	public string SwitchShowName;
	public string SwitchHideName;

	/// <summary>
	/// Within this class only its null-ness is used: set means the shop was opened from the game,
	/// which selects gameOpenHeader.
	/// </summary>
	public Manager.BuyDelegate buyCallback;


	private void Awake(){
		foreach(CoinPackView item in coinPacks){
			if(item == null)
				continue;

			item.reciever = gameObject;
		}
	}

	public override void OnDefaultShow(System.Action callback){
		StartCoroutine(OnDefaultShowing(callback));
	}

	public override void OnDefaultHide(System.Action callback){
		StartCoroutine(OnDefaultHiding(callback));
	}

	public override void OnSwitchShow(System.Action callback){
		StartCoroutine(OnSwitchingShow(callback));
	}

	public override void OnSwitchHide(System.Action callback){
		StartCoroutine(OnSwitchingHide(callback));
	}



	IEnumerator OnDefaultShowing(System.Action callback){
		// The first loop lets a play already in progress finish before the clip is started. The
		// second holds the callback until the new play has ended.
		while(cachedAnimation.IsPlaying(DefaultShowName)){
			yield return null;
		}
		
		cachedAnimation.Play(DefaultShowName);
		
		while(cachedAnimation.IsPlaying(DefaultShowName)){
			yield return null;
		}

		if(callback != null)
			callback();
	}

	IEnumerator OnDefaultHiding(System.Action callback){
		while(cachedAnimation.IsPlaying(DefaultHideName)){
			yield return null;
		}
		
		cachedAnimation.Play(DefaultHideName);
		
		while(cachedAnimation.IsPlaying(DefaultHideName)){
			yield return null;
		}
		
		if(callback != null)
			callback();
	}


	IEnumerator OnSwitchingShow(System.Action callback){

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
	
	IEnumerator OnSwitchingHide(System.Action callback){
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


	public override void UpdateView(){
		CoinPack[] packs = Configuration.COIN_PACKS;

		playerOpenHeader.SetActive(buyCallback == null);
		gameOpenHeader.SetActive(buyCallback != null);

		// Views past the end of the configured packs get a null model, and packs past the number
		// of views are not shown. For example, with 4 views and 3 packs, view 3 gets null.
		for(int c = 0; c < coinPacks.Length; c++){
			if(c >= packs.Length)
				coinPacks[c].model = null;
			else coinPacks[c].model = packs[c];
		}

		Manager.instance.NeedCheckPrices();
	}

	public void OnBuyCoinPack(int coinPackId){
		// Uses default SendMessage options, so Unity reports an error if reciever has no
		// OnBuyCoinPack method. The close event below does not require a receiver.
		if(reciever != null) 
			reciever.SendMessage(BUY_COIN_PACK_EVENT, coinPackId);
	}
	

	public void OnCloseButtonPressed(){
		if(reciever != null)
			reciever.SendMessage(CLOSE_SHOP_PANEL_EVENT, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The back action behaves exactly like the close button.
	/// </summary>
	public override void OnBackPressed(){
		OnCloseButtonPressed();
	}
}
