/*
 * Wall cell view that appears at pregame step 0. When destroyed, it waits its turn, plays its
 * break animation to the end, releases its ticket and destroys itself.
 */
using System.Collections;

using UnityEngine;

public class WallViewController : CellViewController
{
	public SpriteRenderer MainDraw;

	private void Awake()
	{
		pregameShowNumber = 0;
		isNeedShowOnPregame = true;
	}

	protected override void OnShowCellEvent(bool onPregame, int eventTicket)
	{
		cachedGameObject.SetActive(true);
		localEventManager.UnsubscribeFromEventQueue(eventTicket);
	}

	protected override void OnDestroyCellEvent(float duration, int eventTicket)
	{
		StartCoroutine(OnWallDestroying(eventTicket));
	}

	#region Timed Stub
	private IEnumerator OnWallDestroying(int eventTicket)
	{
		while (!localEventManager.CanStart(eventTicket)) yield return null;

		cachedAnimation.Play("UniteGemAnimation");

		while (cachedAnimation.IsPlaying("UniteGemAnimation")) yield return null;

		// Released before Destroy so the next queued event can start.
		localEventManager.UnsubscribeFromEventQueue(eventTicket);
		Destroy(cachedGameObject);
	}
	#endregion
}
