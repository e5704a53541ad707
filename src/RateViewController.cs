/*
 * Drives a star-rating dialog. Each RateStarViewController sends its starNumber to its reciever
 * under a configured message name. RateViewController.OnStarPressed takes such an int as
 * selectedStarCount, lights the first that many stars, and then either shows the low-rating
 * buttons or forwards a good-rating message. The later, mail and rate handlers pass their
 * configured message names on to reciever and do nothing while GUIManager.instance.isBlocked is
 * set.
 */
using UnityEngine;

public class RateStarViewController : MonoBehaviour{
	public GameObject reciever;
	public string message;

	public int starNumber;

	public UISprite starSprite;

	public string enabledSpriteName;
	public string disabledSpriteName;

	public void SetEnabled(bool isEnabled){
		starSprite.spriteName = isEnabled ? enabledSpriteName : disabledSpriteName;
	}

	/// <summary>
	/// Runs on NGUI's OnClick message. It passes starNumber as the argument, so the receiving
	/// method must accept an int.
	/// </summary>
	void OnClick(){
		if(reciever != null)
			reciever.SendMessage(message, starNumber);
	}
}

public class RateViewController : MonoBehaviour {

	public GameObject reciever;

	public	string OnLaterRateMessage;
	public	string OnMailMessage;
	public	string OnRateMessage;
	public	string OnGoodRateSelectedMessage;

	public RateStarViewController[] stars;
	public GameObject laterButton;
	public GameObject smallRateButtonsContainer;

	public int selectedStarCount;

	void Start () {
		Reset();
	}

	public void Reset(){
		// Starts with all five stars lit and the later button shown. CheckStars is called directly
		// rather than UpdateView, so no good-rating message is sent on reset.
		selectedStarCount = 5;
		CheckStars();
		laterButton.SetActive(true);
		smallRateButtonsContainer.SetActive(false);
	}

	public void UpdateView(){
		CheckStars();

		// A count of 0 shows the later button and a count of 1 to 3 shows the small buttons.
		// Anything above 3 sends the good-rating message and leaves the buttons as they were; for
		// example, a starNumber of 4 takes that branch. A negative count has already been clamped
		// to 0 by CheckStars.
		if(selectedStarCount == 0){
			laterButton.SetActive(true);
			smallRateButtonsContainer.SetActive(false);
		}else if(selectedStarCount > 0 && selectedStarCount <= 3){
			laterButton.SetActive(false);
			smallRateButtonsContainer.SetActive(true);
		}else{
			if(reciever != null)
				reciever.SendMessage(OnGoodRateSelectedMessage);
		}
	}

	void CheckStars(){
		if(selectedStarCount < 0)
			selectedStarCount = 0;

		for(int i = 0; i < stars.Length; i++){
			if(stars[i] == null)
				continue;

			// Star i is lit when i is below the count, so a count of 3 lights indices 0, 1 and 2,
			// and a count above the array length lights them all.
			stars[i].SetEnabled(i < selectedStarCount);
		}
	}

	void OnStarPressed(int starNumber){
		if(GUIManager.instance.isBlocked)
			return;

		selectedStarCount = starNumber;
		UpdateView();
	}
	
	void OnLaterButtonPressed(){
		if(GUIManager.instance.isBlocked)
			return;

		if(reciever != null)
			reciever.SendMessage(OnLaterRateMessage);
	}
	
	
	void OnMailButtonPressed(){
		if(GUIManager.instance.isBlocked)
			return;
		
		if(reciever != null)
			reciever.SendMessage(OnMailMessage);
	}
	
	void OnRateButtonPressed(){
		if(GUIManager.instance.isBlocked)
			return;

		if(reciever != null)
			reciever.SendMessage(OnRateMessage);
	}
}
