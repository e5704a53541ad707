/*
 * Shows the configured gift lives count; the take button asks PlayerManager for the gift and then
 * closes the panel by sending the close event to the receiver, as the back button does.
 */
using UnityEngine;

public class LiveGiftPanelController : ParentUIController {

	#region Events
	
	private const string GET_LIVE_GIFT_EVENT = "GetLiveGift";
	private const string CLOSE_LIVE_GIFT_PANEL_EVENT = "CloseLiveGiftPanel";

	#endregion

	[SerializeField]
	private TextMesh m_LivesCountText;

	public int LevelId { get; set; }

	public override sealed void UpdateView ()
	{
		base.UpdateView ();

		m_LivesCountText.text = Configuration.GIFT_LIVES_COUNT.ToString();
	}

	/// <summary>
	/// Closes the panel whatever TryToTakeLivesGift does.
	/// </summary>
	private void GetLiveGiftButtonPressed()
	{
		PlayerManager.instance.TryToTakeLivesGift ();
		CloseButtonPressed ();
	}

	private void CloseButtonPressed()
	{
		if(reciever != null)
			reciever.SendMessage (CLOSE_LIVE_GIFT_PANEL_EVENT, SendMessageOptions.DontRequireReceiver);
	}

	public override void OnBackPressed ()
	{
		CloseButtonPressed ();
	}
}
