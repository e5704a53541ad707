/*
 * Draws a jelly cell that plays damage effects, blinks at random intervals, and can be hidden and
 * shown by animation. Damage and destruction play a sound, an animation and a burst of pieces from
 * a pool shared by all jellies. Show, hide and destroy steps run one at a time through the event
 * queue. Before the jelly is destroyed, flying pieces it still owns are moved out of its
 * hierarchy.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class JellyViewController : CellViewController
{
    [Header("JellyView Parameters")]
    public SpriteRenderer sprite;
    public GameElementPieceContainer jellyPiecesContainer;
    public string jellyDamageAnimation, jellyDestroyAnimation;
    public string jellyShowAnimationName;
    public string jellyHideAnimationName;

    /// <summary>
    /// Static: an idle container launched by one jelly may be reused by another, which then takes
    /// ownership through masterObject.
    /// </summary>
    private static LinkedList<GameElementPieceContainer> PIECE_CONTAINERS = new LinkedList<GameElementPieceContainer>();
    private LinkedList<GameElementPieceContainer> usedPiecesContainers = new LinkedList<GameElementPieceContainer>();

    private float mTimeToNextBlick;

    private bool mPiecesIsSettuped;

    private bool _isShowing = true;
    /// <summary>
    /// Compared against the settled state, which changes only when an animation ends, and each
    /// differing set queues a coroutine. Setting false twice before the hide ends queues two hides;
    /// the second finds the jelly already hidden and just releases its ticket.
    /// </summary>
    public bool isShowing
    {
        get { return _isShowing; }
        set
        {
            if (_isShowing == value) return;

            var eventTicket = localEventManager.SubscribeToEventQueue();
            if (value) StartCoroutine(OnShowing(eventTicket));
            else StartCoroutine(OnHiding(eventTicket));
        }
    }

    private void Awake()
    {
        pregameShowNumber = 0;
        isNeedShowOnPregame = true;
    }

    public float particleTime = 1f;
    public float minBlickTime = 10f;
    public float maxBlickTime = 15f;
    public float blickTime = .2f;
    public float blickValue = .2f;
    public Vector3 piecesForce = new Vector3(0f, -1f, 0f);
    public float updatePauseCoefficient = 0.4f;
    public float destroyPauseCoefficient = 0.4f;

    private bool mRandomBlickIsEnabled = true;

    /// <summary>
    /// mTimeToNextBlick starts at zero, so the first blink begins on the first frame; each blink
    /// then schedules the next.
    /// </summary>
    private void Update()
    {
        if (!mRandomBlickIsEnabled) return;

        mTimeToNextBlick -= Time.deltaTime;
        if (mTimeToNextBlick > 0f) return;

        CalculateTimeToNextRandomBlick();
        StartCoroutine(OnRandomBlick());
    }

    private void CalculateTimeToNextRandomBlick()
    {
        // Next excludes its upper bound: the defaults 10 and 15 give Next(1000, 1500) / 100, a
        // wait of 10.00 to 14.99 seconds.
        mTimeToNextBlick = _RAND.Next((int)(minBlickTime * 100f), (int)(maxBlickTime * 100)) / 100f;
    }

    /// <summary>
    /// Raises the shader overlay from 0 to blickValue and back. The rate is blickValue / (blickTime
    /// / 2), so the defaults give 2 and each half takes about half a second. Lerp clamps t, so
    /// overshooting past 1 or below 0 holds the end value.
    /// </summary>
    private IEnumerator OnRandomBlick()
    {
        var speed = blickValue / (blickTime * 0.5f);

        var timer = 0f;
        while (timer <= 1f)
        {
            timer += Time.deltaTime * speed;
            sprite.material.SetFloat("_OverlayCoefficient", Mathf.Lerp(0f, blickValue, timer));
            yield return null;
        }

        while (timer >= 0f)
        {
            timer -= Time.deltaTime * speed;
            sprite.material.SetFloat("_OverlayCoefficient", Mathf.Lerp(0f, blickValue, timer));
            yield return null;
        }
    }

    /// <summary>
    /// Pieces are set up on the first call that has both model and picker; nothing further happens
    /// once livesCount is 0.
    /// </summary>
    protected override void UpdateView(bool withEffects, float duration = 0)
    {
        base.UpdateView(withEffects, duration);

        if (model == null || picker == null) return;

        CheckPieces();
        if (_model.livesCount == 0) return;

        if (withEffects)
        {
            // A coroutine cannot start on an inactive object, so the damage effects play at once
            // there. Otherwise they wait duration * updatePauseCoefficient, for example 0.5 * 0.4
            // = 0.2 seconds.
            if (!cachedGameObject.activeInHierarchy && isShowing)
            {
                SoundManager.instance.Play(aSource);
                PlayParticles();
                cachedAnimation.Play(jellyDamageAnimation);
            }
            else StartCoroutine(LateUpdating(duration * updatePauseCoefficient));
        }
        else UpdateSprite();
    }

    private IEnumerator LateUpdating(float pause)
    {
        yield return new WaitForSeconds(pause);

        SoundManager.instance.Play(aSource);
        PlayParticles();
        cachedAnimation.Play(jellyDamageAnimation);
    }

    public void UpdateSprite()
    {
        // Example: cellIndex 4 picks "Cell_4".
        picker.SetSpriteByName(string.Format("Cell_{0}", model.cellIndex), sprite);
    }

    /// <summary>
    /// Reuses the first idle container in the shared pool and prunes destroyed entries, or clones
    /// the template and pools the clone. The chosen container is placed at the template's local
    /// transform, owned by this jelly, launched with piecesForce and recorded as used.
    /// </summary>
    private void PlayParticles()
    {
        LinkedListNode<GameElementPieceContainer> nextNode = null;
        LinkedListNode<GameElementPieceContainer> currentNode = PIECE_CONTAINERS.First;

        while (currentNode != null)
        {
            nextNode = currentNode;
            currentNode = nextNode.Next;

            if (nextNode.Value == null)
            {
                PIECE_CONTAINERS.Remove(nextNode);
                continue;
            }

            if (nextNode.Value.isBusy) continue;

            nextNode.Value.cachedTransform.parent = jellyPiecesContainer.cachedTransform.parent;
            nextNode.Value.cachedTransform.localPosition = jellyPiecesContainer.cachedTransform.localPosition;
            nextNode.Value.cachedTransform.localScale = jellyPiecesContainer.cachedTransform.localScale;
            nextNode.Value.masterObject = cachedGameObject;
            nextNode.Value.cachedGameObject.SetActive(true);

            nextNode.Value.Play(particleTime, piecesForce);
            usedPiecesContainers.AddLast(nextNode.Value);

            return;
        }

        var jellyContainer = Instantiate(jellyPiecesContainer.cachedGameObject).GetComponent<GameElementPieceContainer>();
        jellyContainer.cachedTransform.parent = jellyPiecesContainer.cachedTransform.parent;
        jellyContainer.cachedTransform.localPosition = jellyPiecesContainer.cachedTransform.localPosition;
        jellyContainer.cachedTransform.localScale = jellyPiecesContainer.cachedTransform.localScale;
        jellyContainer.masterObject = cachedGameObject;
        jellyContainer.cachedGameObject.SetActive(true);

        jellyContainer.Play(particleTime, piecesForce);

        PIECE_CONTAINERS.AddLast(jellyContainer);
        usedPiecesContainers.AddLast(jellyContainer);
    }

    private void CheckPieces()
    {
        if (mPiecesIsSettuped) return;
        mPiecesIsSettuped = true;

        if (jellyPiecesContainer == null) return;
        for (int i = 0; i < jellyPiecesContainer.gameElementPieces.Length; i++)
        {
            if (jellyPiecesContainer.gameElementPieces[i] == null) continue;
            // With "{0}" as the second argument, cellBaseIndex 2 gives each piece the pattern
            // "Cell_2_{0}".
            jellyPiecesContainer.gameElementPieces[i].SetSprite(picker, string.Format("Cell_{0}_{1}", model.cellBaseIndex, "{0}"));
        }
    }

    /// <summary>
    /// Activates the jelly and releases the ticket at once; the animated show goes through
    /// isShowing instead.
    /// </summary>
    protected override void OnShowCellEvent(bool onPregame, int eventTicket)
    {
        cachedGameObject.SetActive(true);
        localEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    /// <summary>
    /// Rechecks the state after waiting its turn, since an earlier queued step may already have
    /// shown the jelly.
    /// </summary>
    private IEnumerator OnShowing(int ticket)
    {
        while (!localEventManager.CanStart(ticket)) yield return null;
        if (_isShowing)
        {
            localEventManager.UnsubscribeFromEventQueue(ticket);
            yield break;
        }

        cachedAnimation.Play(jellyShowAnimationName);

        while (cachedAnimation.IsPlaying(jellyShowAnimationName)) yield return null;

        _isShowing = true;
        localEventManager.UnsubscribeFromEventQueue(ticket);
    }

    private IEnumerator OnHiding(int ticket)
    {
        while (!localEventManager.CanStart(ticket)) yield return null;
        if (!_isShowing)
        {
            localEventManager.UnsubscribeFromEventQueue(ticket);
            yield break;
        }

        cachedAnimation.Play(jellyHideAnimationName);

        while (cachedAnimation.IsPlaying(jellyHideAnimationName)) yield return null;

        _isShowing = false;
        localEventManager.UnsubscribeFromEventQueue(ticket);
    }

    protected override void OnDestroyCellEvent(float duration, int eventTicket)
    {
        StartCoroutine(OnJellyDestroying(duration, eventTicket));
    }

    /// <summary>
    /// After its turn and a pause of duration * destroyPauseCoefficient, plays the sound, plays the
    /// destroy animation only while showing, then plays pieces and hands off the pieces it owns.
    /// </summary>
    private IEnumerator OnJellyDestroying(float duration, int eventTicket)
    {
        while (!localEventManager.CanStart(eventTicket)) yield return null;

        yield return new WaitForSeconds(duration * destroyPauseCoefficient);

        SoundManager.instance.Play(aSource);

        if (isShowing)
        {
            cachedAnimation.Play(jellyDestroyAnimation);
            while (cachedAnimation.IsPlaying(jellyDestroyAnimation)) yield return null;
        }

        PlayParticles();

        var nextNode = usedPiecesContainers.First;
        while (nextNode != null)
        {
            var currentNode = nextNode;
            nextNode = currentNode.Next;
            usedPiecesContainers.Remove(currentNode);

            // Another jelly may have reused a container from the shared pool, so only those still
            // owned by this one are waited on and moved.
            if (currentNode.Value == null || currentNode.Value.masterObject != cachedGameObject) continue;

            while(currentNode.Value.isBusy) yield return null;

            // Reparenting to this cell's parent keeps the container alive when this object and its
            // children are destroyed.
            if (currentNode.Value.masterObject == cachedGameObject) currentNode.Value.cachedTransform.parent = cachedTransform.parent;
        }

        Destroy(cachedGameObject);
    }

}
