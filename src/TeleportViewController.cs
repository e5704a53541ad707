/*
 * Draws a teleport as an entry marker and an exit marker placed at two grid points of the model,
 * each with a glow animation, and plays a sound for each teleport.
 */
using UnityEngine;

public class TeleportViewController : CellViewController
{
	private const string START_TELEPORT_SPRITE_NAME = "teleport_in";
	private const string END_TELEPORT_SPRITE_NAME = "teleport_out";

	public SpriteRenderer DrawStart;
	public SpriteRenderer DrawEnd;
	public Animation startGlowAnimation;
	public Animation endGlowAnimation;
	public Transform startContainer;
	public Transform endContainer;
	public AudioClip teleportClip;
	
	private void Awake()
	{
		pregameShowNumber = 0;
		isNeedShowOnPregame = true;
	}

	/// <summary>
	/// Skips the base positioning: the view stays at the origin and each container is placed with
	/// GenerateRealPosition, so both markers sit in field space. A model that is not a
	/// TeleportCell, including null, hides both markers.
	/// </summary>
	protected override void UpdateView(bool withEffects, float duration = 0)
	{
		var teleportCell = model as TeleportCell;
		if (teleportCell == null)
		{
			startContainer.gameObject.SetActive(false);
			endContainer.gameObject.SetActive(false);
			return;
		}

		transform.localPosition = Vector3.zero;
		startContainer.localPosition = GenerateRealPosition(teleportCell.point);
		endContainer.localPosition = GenerateRealPosition(teleportCell.TeleportPoint);

		startContainer.gameObject.SetActive(true);
		endContainer.gameObject.SetActive(true);

		picker.SetSpriteByName(START_TELEPORT_SPRITE_NAME, DrawStart);
		picker.SetSpriteByName(END_TELEPORT_SPRITE_NAME, DrawEnd);
		startGlowAnimation.Play();
		endGlowAnimation.Play();
	}

	public void OnTeleport()
	{
		SoundManager.instance.PlayOneShot(aSource, teleportClip);
	}

	protected override void OnShowCellEvent(bool onPregame, int eventTicket)
	{
		cachedGameObject.SetActive(true);
		localEventManager.UnsubscribeFromEventQueue(eventTicket);
	}

	protected override void OnDestroyCellEvent(float duration, int eventTicket)
	{
		// Destroyed at once, with no animation.
		Destroy(cachedGameObject);
	}
}
