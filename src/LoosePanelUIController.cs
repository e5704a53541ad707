/*
 * Shows the failed level's island and level numbers and its collected stars, and forwards restart
 * or close requests to the receiver with SendMessage. Show and hide transitions wait out the named
 * animation, play it and call back when it stops.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoosePanelUIController : ParentUIController {

	private const string CLOSE_LOSE_PANEL_EVENT = "OnLosePanelClosePressed";
	private const string START_LEVEL_AGAIN_EVENT = "OnRestartLevel";

	public TextMesh levelNumberMesh;
	public StarView[] stars;

	/// <summary>
	/// Must be set before UpdateView, which does nothing while it is null.
	/// </summary>
	public Level model { get; set; }

	#region Overriding functions

	[Header("Animations")]
	public string SwitchShowName;
	public string SwitchHideName;

	public override void OnSwitchShow(Action callback)
	{
		StartCoroutine(OnSwitchShowing(callback));
	}
	public override void OnSwitchHide(Action callback)
	{
		StartCoroutine(OnSwitchHiding(callback));
	}
	
	private IEnumerator OnSwitchShowing(Action callback)
	{
		while (cachedAnimation.IsPlaying(SwitchShowName))  {
			yield return null;
		}
		
		cachedAnimation.Play(SwitchShowName);
		
		while (cachedAnimation.IsPlaying(SwitchShowName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	private IEnumerator OnSwitchHiding(Action callback)
	{
		while (cachedAnimation.IsPlaying(SwitchHideName))  {
			yield return null;
		}
		
		cachedAnimation.Play(SwitchHideName);
		
		while (cachedAnimation.IsPlaying(SwitchHideName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	
	public override void UpdateView()
	{
		if(model == null)
			return;

		// Text reads island number, a slash, then level number.
		levelNumberMesh.text = string.Format ("{0}/{1}", model.islandNumber, model.levelNumber);
		int starsCount = model.starsCollected;
		// starsCount is decremented on each pass, so the first starsCollected views are Taken:
		// with 2 stars and 3 views, views 0 and 1 are Taken and view 2 notTaken; stars beyond the
		// array length are dropped.
		for (int i = 0; i < stars.Length; i++) {
			if(starsCount-- > 0)
				stars[i].state = StarView.StarState.Taken;
			else{
				stars[i].state = StarView.StarState.notTaken;
			}
		}
	}
	#endregion

	/// <summary>
	/// Sends the level id with the restart event so the receiver knows which level to start again.
	/// </summary>
	private void OnRestartButtonPressed()
	{
		if(reciever != null)
			reciever.SendMessage(START_LEVEL_AGAIN_EVENT, model.Id, SendMessageOptions.DontRequireReceiver);
	}

	private void OnCloseButtonPressed()
	{
		if(reciever != null)
			reciever.SendMessage(CLOSE_LOSE_PANEL_EVENT, SendMessageOptions.DontRequireReceiver);
	}

	public override void OnBackPressed ()
	{
		OnCloseButtonPressed();
	}
}
