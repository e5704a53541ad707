/*
 * Animates a gem by writing _OverlayCoefficient into each renderer's material. Update plays random
 * idle blinks. Public methods start destroy and hint effects. Each effect takes a ticket from
 * LocalEventManager, waits until CanStart accepts it, and unsubscribes at the end, so isBusy
 * reports pending effects. Effects turn random blinking off while they run; each restores it at
 * the end. currentOverlay is a base level, pushed to the materials when it changes, and blinks
 * lerp from it.
 */
using UnityEngine;
using System.Collections;
using System;
using Com.Drasara.Match3;
using System.Collections.Generic;

public class GemEffectController : MonoBehaviour {

	public SpriteRenderer[] gemRenderers;
	public ParticleSystem destroyParticleSystem;
	public GameObject gemPiecesContainer;
	public GameElementPieceViewController[] gemPieces;

	public bool isBlinked { get; private set; }
	public float maxPauseBeforeDefaultDestroy = 0.2f;

	/// <summary>
	/// Last applied value of currentOverlay; CheckOverlay compares against it so materials are only
	/// written on change.
	/// </summary>
	private float mCurrentOverlay;
	public float currentOverlay;

	private static System.Random _RAND = new System.Random();
	public float blinkSpeed = 1f;
	private LocalEventManager mLocalEventManager = new LocalEventManager();
	public bool isBusy
	{
		get
		{
			return !mLocalEventManager.eventQueueIsEmpty;
		}
	}

	public bool isPauseEnabledInDefaultDestoy = true;
	public bool isWaitingBlickEndOnDefaultDestroy = true;

	void Start()
	{
		CalculateTimeToNextRandomBlick();
	}

	void Update()
	{
		CheckOverlay();

		if(!mRandomBlickIsEnabled)
		{
			return;
		}

		mTimeToNextBlick -= Time.deltaTime;
		if(mTimeToNextBlick > 0f)
		{
			return;
		}

		CalculateTimeToNextRandomBlick();
		StartCoroutine(OnRandomBlick());
	}

	private void SetSpritesOverlay(float overlay)
	{
		for (int i = 0; i < gemRenderers.Length; i++)
		{
			if(gemRenderers[i] == null)
			{
				continue;
			}
			// Renderer.material gives each renderer its own material instance, so the value
			// affects only this gem.
			gemRenderers[i].material.SetFloat("_OverlayCoefficient", overlay);
		}
	}

	private void CheckOverlay()
	{
		if(mCurrentOverlay == currentOverlay)
		{
			return;
		}
		mCurrentOverlay = currentOverlay;
		SetSpritesOverlay(mCurrentOverlay);
	}

	private IEnumerator OnRandomBlick()
	{
		// The timer runs 0 to 1 and back. Example: blickValue 0.2 and blickTime 0.2 give a speed
		// of 2, so each half takes about 0.5 s.
		float speed = blickValue / (blickTime * 0.5f);
		float timer = 0f;
		while (timer <= 1f)
		{
			timer += Time.deltaTime * speed;
			// Mathf.Lerp clamps t, so a timer past 1 or below 0 still yields the end values.
			SetSpritesOverlay(Mathf.Lerp(mCurrentOverlay, blickValue, timer));
			yield return null;
		}
		while (timer >= 0f)
		{
			timer -= Time.deltaTime * speed;
			SetSpritesOverlay(Mathf.Lerp(mCurrentOverlay, blickValue, timer));
			yield return null;
		}
	}

	public float minBlickTime = 3f;
	public float maxBlickTime = 8f;
	public float blickTime = 0.2f;
	public float blickValue = 0.2f;
	
	private bool mRandomBlickIsEnabled = true;
	private float mTimeToNextBlick = 0f;
	private void CalculateTimeToNextRandomBlick()
	{
		// Random.Next excludes the upper bound. For example, 3 and 8 give 300 to 799, which is
		// 3.00 to 7.99 s.
		mTimeToNextBlick = _RAND.Next((int)(minBlickTime * 100), (int)(maxBlickTime * 100)) / 100f;
	}

	public void SetSprites(SpritePicker picker, int colorNumber)
	{
		if(gemPieces == null)
		{
			return;
		}

		foreach(GameElementPieceViewController item in gemPieces)
		{
			if (item == null)
			{
				continue;
			}
			// The format leaves a literal {0} in the result, for example "Gem_3_{0}" for color 3.
			item.SetSprite(picker, string.Format("Gem_{0}_{1}", colorNumber, "{0}"));
		}
	}

	public void DefaultDestroy(float duration)
	{
		// StartCoroutine fails on an inactive object, so no ticket is taken that nothing would
		// release.
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		
		mRandomBlickIsEnabled = false;
		
		isBlinked = false;
		
		int eventTicket = mLocalEventManager.SubscribeToEventQueue();
		StartCoroutine(OnDefaultDestroying(duration, eventTicket));
	}

	private IEnumerator OnDefaultDestroying(float duration, int eventTicket)
	{
		while(!mLocalEventManager.CanStart(eventTicket))
		{
			yield return null;
		}

		float pause = 0f;
		if(isPauseEnabledInDefaultDestoy)
		{
			// Example: max 0.2 gives Next(20), which is 0 to 19. That is 0 to 0.19 of the
			// duration, so up to 0.19 s for a duration of 1.
			pause = (_RAND.Next((int)(maxPauseBeforeDefaultDestroy * 100))) / 100f * duration;
			yield return new WaitForSeconds(pause);
		}

		if(isWaitingBlickEndOnDefaultDestroy)
		{
			// Either the particles wait for the blink to finish, or they start while it still
			// runs.
			yield return StartCoroutine(OnBlinking());
		}
		else
		{
			StartCoroutine(OnBlinking());
		}
		isBlinked = true;

		destroyParticleSystem.Play();
		// The pieces get the part of the duration left after the pause.
		TryToLaunchGemPieces(duration - pause);

		yield return new WaitForSeconds(destroyParticleSystem.duration);

		// Random blinks resume and the ticket is released only after the particle duration and
		// every piece's movement are over.
		while(IsGemPiecesBusy())
		{
			yield return null;
		}

		mRandomBlickIsEnabled = true;

		mLocalEventManager.UnsubscribeFromEventQueue(eventTicket);
	}
	
	public void DestroyerDestroy(float duration)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		mRandomBlickIsEnabled = false;
		
		isBlinked = false;

		int eventTicket = mLocalEventManager.SubscribeToEventQueue();
		StartCoroutine(OnDestroyerDestroying(eventTicket));
	}

	private IEnumerator OnDestroyerDestroying(int eventTicket)
	{
		// копия эффекта нужна для того, чтобы можно было сделать реинит эффекта без ущерба для проигрывания копии
		ParticleSystem copyParticle = Instantiate<ParticleSystem>(destroyParticleSystem);
		// The copy takes the gem's parent and local position so it plays at the gem's spot. It is
		// destroyed after twice its duration.
		copyParticle.transform.parent = transform.parent;
		copyParticle.transform.localPosition = transform.localPosition;

		while(!mLocalEventManager.CanStart(eventTicket))
		{
			yield return null;
		}

		copyParticle.Play();
		Destroy(copyParticle.gameObject, copyParticle.duration * 2f);
		// ждём завершения мерцания эффекта
		yield return StartCoroutine(OnBlinking());
		
		mRandomBlickIsEnabled = true;
		
		isBlinked = true;
		
		mLocalEventManager.UnsubscribeFromEventQueue(eventTicket);
	}
	
	private void TryToLaunchGemPieces(float time)
	{
		if(gemPiecesContainer == null || gemPieces == null)
		{
			return;
		}
		
		// включить мусор и привязанные к нему модификаторы
		gemPiecesContainer.SetActive(true);

		foreach(GameElementPieceViewController controller in gemPieces)
		{
			if(controller == null)
			{
				continue;
			}

			controller.Move(time, Vector3.zero);
		}
	}

	private bool IsGemPiecesBusy()
	{
		if(gemPiecesContainer == null || gemPieces == null)
		{
			return false;
		}
		
		foreach(GameElementPieceViewController controller in gemPieces)
		{
			// Any one non-null busy piece makes the whole group busy.
			if(controller == null || controller.isBusy == false)
			{
				continue;
			}
			return true;
		}
		return false;
	}

	public void OnCreateLineDestroy(float duration)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		isBlinked = false;
		
		int eventTicket = mLocalEventManager.SubscribeToEventQueue();
		mRandomBlickIsEnabled = false;
		StartCoroutine(OnCreateLineDestroying(duration, eventTicket));
	}

	private IEnumerator OnCreateLineDestroying(float duration, int eventTicket)
	{
		// копия эффекта нужна для того, чтобы можно было сделать реинит эффекта без ущерба для проигрывания копии
		ParticleSystem copyParticle = Instantiate<ParticleSystem>(destroyParticleSystem);
		copyParticle.transform.parent = transform.parent;
		copyParticle.transform.localPosition = transform.localPosition;
		
		while(!mLocalEventManager.CanStart(eventTicket))
		{
			yield return null;
		}
		
		copyParticle.Play();
		Destroy(copyParticle.gameObject, copyParticle.duration * 2f);
		// ждём завершения мерцания эффекта
		yield return StartCoroutine(OnBlinking());

		isBlinked = true;

		mRandomBlickIsEnabled = true;
		
		mLocalEventManager.UnsubscribeFromEventQueue(eventTicket);
	}

	public void OnHelpShow(int count, float time)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		int eventTicket = mLocalEventManager.SubscribeToEventQueue();
		mRandomBlickIsEnabled = false;
		StartCoroutine(OnHelpShowing(eventTicket, count, time));
	}

	private IEnumerator OnHelpShowing(int eventTicket, int count, float time)
	{
		while (!mLocalEventManager.CanStart(eventTicket))
		{
			yield return null;
		}
		
		// OnBlinking spends 1/speed going up and 1/speed going down. Example: time 0.5 gives a
		// speed of 4, so each blink takes about 0.5 s and count blinks run one after another.
		float speed = 2f / time;
		int i = 0;
		while (i < count)
		{
			yield return StartCoroutine(OnBlinking(speed));
			i++;
		}

		mRandomBlickIsEnabled = true;
		mLocalEventManager.UnsubscribeFromEventQueue(eventTicket);
	}
	
	private IEnumerator OnBlinking(float? blinkSpeed = null)
	{
		if(!blinkSpeed.HasValue)
		{
			// The parameter shadows the field, so this reads the inspector value.
			blinkSpeed = this.blinkSpeed;
		}

		float timer = 0f;
		while (timer <= 1f)
		{
			timer += Time.deltaTime * blinkSpeed.Value;
			SetSpritesOverlay(Mathf.Lerp(mCurrentOverlay, 1f, timer));
			yield return null;
		}
		while (timer >= 0f)
		{
			timer -= Time.deltaTime * blinkSpeed.Value;
			SetSpritesOverlay(Mathf.Lerp(mCurrentOverlay, 1f, timer));
			yield return null;
		}
	}

}
