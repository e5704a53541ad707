/*
 * Controls the map screen's sound toggle and roulette timer, sending button presses to the
 * receiver as SendMessage events. The sound sprite mirrors SoundManager's setting at Start and
 * after each toggle. OnRoulleteOpened and OnUpdateRoulleteTime switch between the rotating
 * background and a countdown label; the default show and hide play named animations before calling
 * back.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapPanelUIController : ParentUIController
{
	private const string ON_SWITCH_SOUND_EVENT = "OnSwitchSoundRequest";
	private const string ON_OPEN_ROULLETE_EVENT = "OnOpenRoulleteRequest";
	private const string ON_CLOSE_GAME_REQUEST = "OnCloseGameRequest";

	public GameObject timerContainer;
	public TextMesh timerToRoulleteActivation;
	public FxRotatedBackground rotateBackground;

	[Header("Animations")]
	public string DefaultShowName;
	public string DefaultHideName;

	[Header("Sounds")]
	[SerializeField]
	private string soundOnSpriteName;
	[SerializeField]
	private string soundOffSpriteName;
	[SerializeField]
	private UISprite soundSprite;

	#region Overriding functions
	public override void OnDefaultShow(Action callback)
	{
		StartCoroutine(OnDefaultShowing(callback));
	}
	
	public override void OnDefaultHide(Action callback)
	{
		StartCoroutine(OnDefaultHiding(callback));
	}
	#endregion

	#region Unity functions
	/// <summary>
	/// The sound sprite is set once here and otherwise only after the toggle button.
	/// </summary>
	private void Start()
	{
		CheckSound();
	}
	#endregion
	#region Private functions

	private void CheckSound()
	{
		soundSprite.spriteName = SoundManager.instance.soundEnabled ? soundOnSpriteName : soundOffSpriteName;
	}
	
	#region Animation states
	private IEnumerator OnDefaultShowing(Action callback)
	{
		while (cachedAnimation.IsPlaying(DefaultShowName))  {
			yield return null;
		}
		
		cachedAnimation.Play(DefaultShowName);
		
		while (cachedAnimation.IsPlaying(DefaultShowName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	private IEnumerator OnDefaultHiding(Action callback)
	{
		while (cachedAnimation.IsPlaying(DefaultHideName))  {
			yield return null;
		}
		
		cachedAnimation.Play(DefaultHideName);
		
		while (cachedAnimation.IsPlaying(DefaultHideName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	#endregion
	#endregion

	#region Public functions

	#region Public functions for roullete

	/// <summary>
	/// Hides the countdown and shows the rotating background.
	/// </summary>
	public void OnRoulleteOpened()
	{
		timerContainer.SetActive (false);

		rotateBackground.gameObject.SetActive (true);
		rotateBackground.isShowed = true;
	}
	public void OnUpdateRoulleteTime(System.DateTime roulleteCreateTime)
	{
		// Clears isShowed but leaves the background object active.
		if(rotateBackground.isShowed)
			rotateBackground.isShowed = false;

		timerContainer.SetActive (true);

		// Time left until roulleteCreateTime; only its hours, minutes and seconds are shown, so 1
		// day 2 h 5 min reads "02:05:00".
		var timeToNow = roulleteCreateTime - System.DateTime.UtcNow;
		var timeLabel = string.Format("{0:D2}:{1:D2}:{2:D2}", timeToNow.Hours, timeToNow.Minutes, timeToNow.Seconds);
		timerToRoulleteActivation.text = timeLabel;
	}
	#endregion

	#endregion

	#region BUTTON CLICKS

	/// <summary>
	/// Sent without options, so Unity's default requires a handler on the receiver.
	/// </summary>
	private void OnRoulleteButtonPressed ()
	{
		if(reciever != null)
			reciever.SendMessage(ON_OPEN_ROULLETE_EVENT);
	}

	private void OnSoundSwitchButtonPressed()
	{
		if(reciever != null)
			reciever.SendMessage(ON_SWITCH_SOUND_EVENT);

		// SendMessage runs the receiver's handler synchronously, so this reads the state after the
		// toggle.
		CheckSound();
	}

	#endregion

	/// <summary>
	/// Back asks the receiver to close the game rather than closing the panel.
	/// </summary>
	public override void OnBackPressed ()
	{
		if(reciever != null)
			reciever.SendMessage(ON_CLOSE_GAME_REQUEST);
	}
}
