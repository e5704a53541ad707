/*
 * View of a single board gem that turns model changes into animations. Each public Start method
 * takes a ticket from mEventManager and starts a coroutine. That coroutine waits until CanStart
 * accepts the ticket, plays its step and releases the ticket, so the steps for one gem pass
 * through that queue; drop-ins and moves also line up in mMoveEventTickets. Merging first waits
 * for isUniteEnabled and then picks an animation by the kind of special gem being created. Removal
 * waits for an empty queue before destroying the object, and mouse callbacks report to Listener
 * and drive the optional stretch.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(GemEffectController))]
public class GemViewController : MonoBehaviour {

    /// <summary>
    /// Receives the clamped drag offset while stretching, and a notice when the gem snaps back on
    /// release.
    /// </summary>
    public interface IGemStretchListener
    {
        void OnGemStretched(Vector3 offset);
        void OnGemReturnToBase();
    }

    /// <summary>
    /// Sorting order given to the main renderer during a destroyer merge, with the extra renderer
    /// drawn one above it.
    /// </summary>
    public int uniteLayerNumber = 6;
    public bool blinkOnDestroyIsEnabled = true;

    private int debugNumber;
    private static int debugCounter = 0;

    /// <summary>
    /// OnStartingUnite polls this every frame and starts no merge animation while it is false;
    /// AbstractGemFx.End and BigBombExplodeFx set it back to true.
    /// </summary>
    private bool _isUniteEnabled = true;
    private GameObject _cachedGameObject;
    public GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null)
            {
                _cachedGameObject = gameObject;
            }
            return _cachedGameObject;
        }
    }

    private Transform _cachedTransform;
    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    /// <summary>
    /// Shared by every gem: line and bomb merges advance their curve timer this many times faster
    /// than real time.
    /// </summary>
    public static float UNITE_MOVE_SPEED_COEFFICIENT = 2;
    /// <summary>
    /// Units per second squared added to the fall speed during drops and vertical moves.
    /// </summary>
    public static float MOVE_GEM_ACCELERATION = 75;
    //ANIMATIONS PART

    [Header ("Base Gem Parameters")]
    protected static System.Random _RANDOM = new System.Random();
    protected Animation mGemAnimation;
    protected Animation mContainerAnimation;
    public Transform container;
    public Transform innerContainer;
    public SpriteRenderer GemMainRenderer;
    public SpriteRenderer GemAddRenderer;

    public AudioSource aSource;
    public AudioClip uniteClip;
    public AudioClip swapClip;

    public string shakeAnimName;
    public string hintAnimationName;
    public string addAnimationName;
    public string uniteAnimationName;

    public int defaultLayerNumber;

    public GemEffectController effectController;

    public bool isUniteEnabled
    {
        get
        {
            return _isUniteEnabled;
        }
        set
        {
            _isUniteEnabled = value;
        }
    }

    public IGameViewControllerListener Listener;
    public GemTimeViewController gemTimeController;

    public bool isStretchEnabled = false;

    public float maxStretch = 0.04f;
    public float stretchCoeff = 0.001f;

    public IGemStretchListener stretchListener;

    /// <summary>
    /// Per-gem animation queue; each coroutine that waits on a ticket releases it at its end.
    /// </summary>
    protected LocalEventManager mEventManager = new LocalEventManager();

    private Vector3 mClickPosition;
    private Gem _model;
    /// <summary>
    /// Setting either the model or the sprite picker refreshes the view, so the two may be assigned
    /// in either order.
    /// </summary>
    public Gem model { get { return _model; } 
        set { 
            _model = value;
            UpdateView(); 
        } 
    }
    protected SpritePicker _spritePicker;
    public SpritePicker spritePicker { get { return _spritePicker; } 
        set
        {
            _spritePicker = value;
            UpdateView();
        } 
    }


    /// <summary>
    /// Tickets of drop-ins and moves, in the order they started; OnMoveAnimation runs only when its
    /// own ticket is at the head.
    /// </summary>
    private LinkedList<int> mMoveEventTickets = new LinkedList<int>();

    protected virtual void Awake() {
        debugNumber = debugCounter++;
        mGemAnimation = GetComponent<Animation>();
        // container must be assigned, because its Animation is read here.
        mContainerAnimation = container.GetComponent<Animation>();
        if (effectController == null) {
            effectController = GetComponent<GemEffectController>();
        }
    }

    protected virtual void Update() {
    }

    protected virtual void OnDestroy() {
        // Clip names are gathered first and removed afterwards, since removing clips while
        // enumerating the Animation's states would change the collection being enumerated.
        if (mContainerAnimation != null) {
            mContainerAnimation.Stop();
            LinkedList<string> clipsNames = new LinkedList<string>();
            foreach (AnimationState state in mContainerAnimation) {
                clipsNames.AddLast(state.clip.name);
            }
            foreach (string name in clipsNames) {
                mContainerAnimation.RemoveClip(name);
            }
            clipsNames.Clear();
        }
        if (mGemAnimation != null) {
            mGemAnimation.Stop();
            LinkedList<string> clipsNames = new LinkedList<string>();
            foreach (AnimationState state in mGemAnimation) {
                clipsNames.AddLast(state.clip.name);
            }
            foreach (string name in clipsNames) {
                mGemAnimation.RemoveClip(name);
            }
            clipsNames.Clear();
        }
    }
    protected virtual void UpdateView() {
        // Without both a model and a picker, the whole object is hidden.
        if (model == null ||  _spritePicker == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            GemAddRenderer.gameObject.SetActive(true);
            // The main sprite is looked up as "Gem_" followed by the model's gem index.
            _spritePicker.SetSpriteByName(string.Format("Gem_{0}", model.GemIndex()), GemMainRenderer);
            effectController.SetSprites(_spritePicker, model.ColorIndex);
            // The time badge is only switched on here; a later refresh does not switch it off.
            if (model.CanAddTime)
            {
                gemTimeController.EnableTime();
            }
        }

    }

    public void StartAddAnimation(float duration) {
        int eventTicket = mEventManager.SubscribeToEventQueue();
        // Activated before the coroutine starts, since StartCoroutine needs an active object and
        // UpdateView may have hidden it.
        cachedGameObject.SetActive(true);
        // Gems with a start point fall in from it; others appear in place with the add animation.
        if (model.StartPoint == null) {
            StartCoroutine(OnDefaultAdding(duration, eventTicket));
        }
        else {
            StartCoroutine(OnDropAdding(duration, eventTicket));
        }
    }

    public void EnableHint(int count, float time) {
        // An inactive gem cannot run coroutines, so the hint is skipped and no ticket is taken.
        if (!gameObject.activeInHierarchy) {
            return;
        }
        int eventTicket = mEventManager.SubscribeToEventQueue();
        StartCoroutine(OnHint(eventTicket, count, time));
    }

    private IEnumerator OnHint(int eventTicket, int count, float time) {
        while (!mEventManager.CanStart(eventTicket)) {
            yield return null;
        }
        effectController.OnHelpShow(count, time);
        // Playback speed is 1/time, so a time of 0.5 plays the clip at twice normal speed on each
        // of the count repeats.
        mContainerAnimation[hintAnimationName].speed = 1f / time;
        for (int i = 0; i < count; i++) {
            mContainerAnimation.Play(hintAnimationName);
            while (mContainerAnimation.IsPlaying(hintAnimationName)) {
                yield return null;
            }
        }
        mEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    private IEnumerator OnDropAdding(float duration, int eventNumber) {
        // Added before the first yield, so this ticket lines up with moves in the order the calls
        // were made.
        mMoveEventTickets.AddLast(eventNumber);
        while (!mEventManager.CanStart(eventNumber))
        {
            yield return null;
        }
        OnAddingStarted(duration);
        // With zero duration the gem just snaps to its cell.
        if (duration == 0) {
            transform.localPosition = CalculateGemPosition(model.Point);
        } else {
            transform.localPosition = CalculateGemPosition(model.Point);
            // The container is offset upward by the number of rows fallen; e.g. start row -2 and
            // target row 3 begin 5 units above the cell.
            container.localPosition = new Vector3(0, _model.Point.y - _model.StartPoint.y);
            // Speed is field height plus one rows per duration; e.g. height 8 over 0.5 s gives 18
            // units per second before acceleration.
            float speed = (Manager.instance.GameManager.State.Field.Height + 1) / duration;
            if (model.startMoveDelay > 0) {
                // Delay in rows divided by speed gives the seconds spent hidden; 2 rows at 18
                // units per second is about 0.11 s.
                float timeToStart = model.startMoveDelay / speed;
                container.gameObject.SetActive(false);
                yield return new WaitForSeconds(timeToStart);
            }
            container.gameObject.SetActive(true);
            while (container.localPosition.y > 0) {
                float yf = container.localPosition.y - speed * Time.deltaTime;
                speed += MOVE_GEM_ACCELERATION * Time.deltaTime;

                // Clamped so the last step lands exactly on the cell.
                yf = yf < 0 ? 0 : yf;
                container.localPosition = new Vector3(0, yf);
                yield return null;
            }
            // The landing shake is scaled to the same duration.
            mGemAnimation[shakeAnimName].speed = 1f / duration;
            mGemAnimation.Play(shakeAnimName);
        }
        OnAddingIsEnded();
        mMoveEventTickets.RemoveFirst();
        mEventManager.UnsubscribeFromEventQueue(eventNumber);
    }

    protected virtual void OnAddingStarted(float duration)
    {
        
    }

    private IEnumerator OnDefaultAdding(float duration, int eventNumber) {
        while (!mEventManager.CanStart(eventNumber))
        {
            yield return null;
        }
        OnAddingStarted(duration);
        if (duration == 0) {
            transform.localPosition = CalculateGemPosition(model.Point);
        }
        else {
            container.gameObject.SetActive(false);
            transform.localPosition = CalculateGemPosition(model.Point);
            // A random wait of 0 to 0.29 s staggers gems that appear together; the container stays
            // hidden in the meantime.
            float offset = _RANDOM.Next(30) / 100f;
            yield return new WaitForSeconds(offset);
            container.gameObject.SetActive(true);
            // The add clip plays at speed 1/duration; e.g. 0.25 s plays it four times faster.
            float speed = (1f) / duration;
            mContainerAnimation[addAnimationName].speed = speed;
            mContainerAnimation.Play(addAnimationName);
            while (mContainerAnimation.IsPlaying(addAnimationName)) {
                yield return null;
            }
        }
        OnAddingIsEnded();
        mEventManager.UnsubscribeFromEventQueue(eventNumber);
    }

    protected virtual void OnAddingIsEnded() {

    }
    public void StartMoveAnimation(float duration)
    {
        int eventTicket = mEventManager.SubscribeToEventQueue();
        StartCoroutine(OnMoveAnimation(duration, _model.Point, eventTicket));
    }

    public void StartUniteAnimation(float duration) {
        int eventTicket = mEventManager.SubscribeToEventQueue();
        CheckUniteGemTime();
		StartCoroutine(OnStartingUnite(duration, eventTicket));
    }

    protected virtual IEnumerator OnStartingUnite(float duration, int ticket) {
        // Polled every frame; no ticket is waited on until merging is allowed.
        while (! isUniteEnabled) {
            yield return null;
        }
        // Falls back to the plain merge unless this gem is part of a combo that creates a special
        // gem at a known cell.
        if (model == null || !model.isInSpecGemCreateCombo || model.specGemPoint == null) {
			StartCoroutine(OnDefaultUniteAnimation(duration, ticket));
        }
        else {
            switch (model.specGemType) {
                case Gem.GemType.Cross:
                case Gem.GemType.Horisontal:
                case Gem.GemType.Vertical:
                    StartCoroutine(OnCreateLineUniteAnimation(duration, ticket));
                    break;
                case Gem.GemType.Bomb:
                    StartCoroutine(OnCreateBombUniteAnimation(duration, ticket));
                    break;
                case Gem.GemType.Destroyer:
                    StartCoroutine(OnCreateDestroyerUniteAnimation(duration, ticket));
                    break;
                default:
				StartCoroutine(OnDefaultUniteAnimation(duration, ticket));
                    break;
            }
        }
    }
    public virtual void StartActivateAnimation(float duration) {
    }
    public void SetHelpEnabled (bool isEnabled) {
    }
    /// <summary>
    /// Requires a model. When the model can add time, the time object is reparented to this gem's
    /// parent before TakeAndDestroy, so it no longer sits under this gem's transform.
    /// </summary>
    protected void CheckUniteGemTime() {
        if (model.CanAddTime)
        {
            gemTimeController.transform.parent = cachedTransform.parent;
            gemTimeController.TakeAndDestroy();
        }
    }
    public void GemRemoved() {
        StartCoroutine(OnRemove());
    }

    public void StartTeleportAnimation(float duration) {
        int eventTicket = mEventManager.SubscribeToEventQueue();
        StartCoroutine(OnTeleportAnimation(duration, eventTicket));
    }
    /// <summary>
    /// Runs OnTeleporting once the ticket is accepted, then calls the hook, then releases the
    /// ticket.
    /// </summary>
    private IEnumerator OnTeleportAnimation (float duration, int eventNumber) {
        while (!mEventManager.CanStart(eventNumber))
        {
            yield return null;
        }
        yield return StartCoroutine(OnTeleporting(duration));
        OnTeleportingIsEnded();
        mEventManager.UnsubscribeFromEventQueue(eventNumber);
    }

    protected virtual IEnumerator OnTeleporting(float duration)
    {
        // Alpha changes by 2/duration per second, so fading out takes half the duration and fading
        // back in takes the other half.
        float speed = 2f / duration;
        while (GemMainRenderer.color.a > 0)
        {
            float r = GemMainRenderer.color.a - Time.deltaTime * speed;
            r = r < 0 ? 0 : r;
            // The color is reset to white with only alpha varying, so any other tint on the main
            // renderer is replaced.
            GemMainRenderer.color = new Color(1, 1, 1, r);
            yield return null;
        }
        // The jump to the new cell happens while the gem is fully transparent.
        transform.localPosition = CalculateGemPosition(model.Point);
        while (GemMainRenderer.color.a < 1)
        {
            float r = GemMainRenderer.color.a + Time.deltaTime * speed;
            r = r > 1 ? 1 : r;
            GemMainRenderer.color = new Color(1, 1, 1, r);
            yield return null;
        }
    }
    protected virtual void OnTeleportingIsEnded()
    {
        
    }

    private IEnumerator OnRemove() {
        // Destruction waits until every queued animation on this gem has released its ticket.
        while (!mEventManager.eventQueueIsEmpty) {
            yield return null;
        }
        Destroy(gameObject);
    }


    private IEnumerator OnDefaultUniteAnimation (float duration, int eventTicket){
        while (!mEventManager.CanStart(eventTicket))
        {
            yield return null;
        }
        OnUnitingIsStarted();
        TryToPlayUniteSound();
        // The effect controller starts first. The merge clip waits until it reports isBlinked, and
        // the ticket is held until it is no longer busy.
        effectController.DefaultDestroy(duration);
        while (!effectController.isBlinked) {
            yield return null;
        }
        mContainerAnimation[uniteAnimationName].speed = 1f / duration;
        mContainerAnimation.Play(uniteAnimationName);
        while (effectController.isBusy) {
            yield return null;
        }
        OnUnitingIsEnded();
        mEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    private IEnumerator OnCreateLineUniteAnimation(float duration, int eventTicket)
    {
        // The start point and curve are fixed when the coroutine starts, before the queue wait,
        // and the line effect also begins at once.
        Vector3 p0 = transform.localPosition;
        effectController.OnCreateLineDestroy (duration);
        Vector3 p2 = CalculateGemPosition(model.specGemPoint);
        // The control point lies behind the start, opposite the target, so the path pulls back
        // before swinging in; e.g. p0 (0,0) and p2 (2,0) give p1 (-1.4,0).
        Vector3 p1 = p0 - (p2 - p0) * .7f;
        QuadraticBezierCurve curve = new QuadraticBezierCurve(p0, p1, p2, duration, false);
        while (!mEventManager.CanStart(eventTicket))
        {
            yield return null;
        }
        OnUnitingIsStarted();
        TryToPlayUniteSound();
        float timer = 0;
        while (timer < duration)
        {
            // The timer runs UNITE_MOVE_SPEED_COEFFICIENT times faster than real time, so with the
            // default of 2 the motion takes half the duration.
            timer += Time.deltaTime * UNITE_MOVE_SPEED_COEFFICIENT;
            cachedTransform.localPosition = curve.GetValue(timer);
            yield return null;
        }
        // Final snap, since the last sampled time need not be exactly the end of the curve.
        cachedTransform.localPosition = p2;
        mEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    /// <summary>
    /// Same arc as the line merge, but no effect is started on the effect controller.
    /// </summary>
    private IEnumerator OnCreateBombUniteAnimation(float duration, int eventTicket)
    {
        Vector3 p0 = transform.localPosition;
        Vector3 p2 = CalculateGemPosition(model.specGemPoint);
        Vector3 p1 = p0 - (p2 - p0) * .7f;
        QuadraticBezierCurve curve = new QuadraticBezierCurve(p0, p1, p2, duration, false);
        while (!mEventManager.CanStart(eventTicket))
        {
            yield return null;
        }
        OnUnitingIsStarted();
        TryToPlayUniteSound();
        float timer = 0;
        while (timer < duration)
        {
            timer += Time.deltaTime * UNITE_MOVE_SPEED_COEFFICIENT;
            cachedTransform.localPosition = curve.GetValue(timer);
            yield return null;
        }
        cachedTransform.localPosition = p2;
        mEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    private IEnumerator OnCreateDestroyerUniteAnimation(float duration, int eventTicket)
    {
        Vector3 p0 = transform.localPosition;
        effectController.DestroyerDestroy(duration);
        Vector3 p2 = CalculateGemPosition(model.specGemPoint);
        // A unit side offset built from the signs of dy and dx; a zero difference counts as
        // negative.
        Vector3 add = new Vector3 (p2.y - p0.y > 0 ? 1 : -1, p2.x - p0.x > 0 ? 1 : -1);
        // The control point overshoots past the target and off to the side; e.g. p0 (0,0) and p2
        // (1,0) give add (-1,1) and p1 (0,2).
        Vector3 p1 = p2 + (p2 - p0) + add * 2;
        QuadraticBezierCurve curve = new QuadraticBezierCurve(p0, p1, p2, duration, false);
        while (!mEventManager.CanStart(eventTicket))
        {
            yield return null;
        }
        OnUnitingIsStarted();
        TryToPlayUniteSound();
        float timer = 0;
        Vector3 startScale = container.localScale;
        // Scale reaches 0.8 at half the duration and holds there, because Vector3.Lerp clamps t
        // above 1.
        float scaleSpeed = 2 / duration;
        Vector3 endScale = Vector3.one * .8f;
        // Raised sorting orders draw this gem above its neighbours while it travels.
        GemMainRenderer.sortingOrder = uniteLayerNumber;
        GemAddRenderer.sortingOrder = uniteLayerNumber + 1;
        while (timer < duration)
        {
            // The timer advances in real time here, unlike in the line and bomb merges.
            timer += Time.deltaTime;
            cachedTransform.localPosition = curve.GetValue(timer);
            yield return null;
            container.transform.localScale = Vector3.Lerp(startScale, endScale, timer * scaleSpeed);
        }
        cachedTransform.localPosition = p2;
        mEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    protected virtual void OnUnitingIsStarted() {

    }

    protected virtual void OnUnitingIsEnded() {
        
    }

    protected IEnumerator OnMoveAnimation(float duration, GamePoint point, int eventNumber)
    {
        mMoveEventTickets.AddLast(eventNumber);
        // Waits its turn in mMoveEventTickets rather than in mEventManager, but still releases its
        // ticket there at the end.
        while (mMoveEventTickets.First.Value != eventNumber)
        {
            yield return null;
        }
        // A running landing shake is cut off before the next move starts.
        if (mGemAnimation.IsPlaying(shakeAnimName))
        {
            mGemAnimation.Stop(shakeAnimName);
        }
        if (model.onSwap)
        {
            SoundManager.instance.PlayOneShot(aSource, swapClip);
        }
        // Same mapping as CalculateGemPosition, since Height - 4 - y equals Height - 1 - y - 3.
        Vector3 newPoint = new Vector3(point.x - 3, Manager.instance.GameManager.State.Field.Height - 4 - point.y);
        Vector3 old = transform.localPosition;
        // The transform jumps to the target while the container takes the old offset, so the gem
        // looks unmoved until the container slides back to zero.
        transform.localPosition = new Vector3(newPoint.x, newPoint.y);
        container.localPosition = new Vector3(old.x - newPoint.x, old.y - newPoint.y);
        // The signs give the slide direction on each axis; 0 means no motion on that axis.
        int xCoeff = container.localPosition.x > 0 ? 1 : (container.localPosition.x < 0 ? -1 : 0);
        int yCoeff = container.localPosition.y > 0 ? 1 : (container.localPosition.y < 0 ? -1 : 0);
        // Only moves with a vertical part accelerate; pure horizontal moves keep a constant speed.
        bool needAcelerate = yCoeff != 0;
        float speed = 1;
        if (duration != 0)
        {
            // Same rows-per-duration speed as drops; with zero duration it starts at 1 unit per
            // second.
            speed = (Manager.instance.GameManager.State.Field.Height + 1) / duration;
        }
        while (container.localPosition.x * xCoeff > 0 || container.localPosition.y * yCoeff > 0) {
            float xf = container.localPosition.x - speed * Time.deltaTime * xCoeff;
            float yf = container.localPosition.y - speed * Time.deltaTime * yCoeff;
            if(needAcelerate) {
                speed += MOVE_GEM_ACCELERATION * Time.deltaTime;
            }

            // Each axis clamps to 0 once it reaches or passes zero, and the loop ends when both
            // have done so.
            xf = xf * xCoeff <= 0 ? 0 : xf;
            yf = yf * yCoeff <= 0 ? 0 : yf;
            container.localPosition = new Vector3(xf, yf);
            yield return null;
        }
        // The shake plays only after a straight fall, where the container started above; e.g. old
        // (0,2) to new (0,0) gives yCoeff 1.
        if (xCoeff == 0 && yCoeff == 1)
        {
            mGemAnimation[shakeAnimName].speed = 1f / duration;
            mGemAnimation.Play(shakeAnimName);
        }
        OnMovingIsEnded();
        mMoveEventTickets.RemoveFirst();
        mEventManager.UnsubscribeFromEventQueue(eventNumber);
    }

    protected virtual void OnMovingIsEnded()
    {
    }
    protected virtual void TryToPlayUniteSound ()
    {
        if (aSource == null || uniteClip == null)
        {
            return;
        }
        SoundManager.instance.PlayOneShot(aSource, uniteClip);
    }

    void OnMouseDown()
    {
        if (Listener != null) {
            Listener.OnGemSelected(this);
        }
        // Drag offsets are measured from this press position.
        mClickPosition = Input.mousePosition;
    }

    void OnMouseDrag()
    {
        // Drags are ignored while any animation on this gem is queued or playing.
        if (!mEventManager.eventQueueIsEmpty) {
            return;
        }
        if (!isStretchEnabled)
        {
            if (container.localPosition != Vector3.zero)
            {
                container.localPosition = Vector3.zero;
            }
        }
        else
        {
            Vector3 offset = (Input.mousePosition - mClickPosition) * stretchCoeff;
            bool isPositive = offset.x > 0;
            // Each axis clamps to plus or minus maxStretch; e.g. a 100 pixel drag times 0.001
            // gives 0.1, which is cut to 0.04.
            offset.x = offset.x * (isPositive? 1 : -1) > maxStretch ? maxStretch * (isPositive ?1 : -1) : offset.x;
            isPositive = offset.y > 0;
            offset.y = offset.y * (isPositive? 1 : -1) > maxStretch ? maxStretch * (isPositive ? 1 : -1) : offset.y;
            container.localPosition = Vector3.zero + offset;
            if (stretchListener != null)
            {
                stretchListener.OnGemStretched(offset);
            }
        }
    }

    void OnMouseUp()
    {
        if (Listener != null)
        {
            Listener.OnGemUnselected(this);
        }
        if (isStretchEnabled)
        {
            // The snap back is skipped while animations are queued, leaving the container to them.
            if (!mEventManager.eventQueueIsEmpty)
            {
                return;
            }
            container.localPosition = Vector3.zero;
            if (stretchListener != null)
            {
                stretchListener.OnGemReturnToBase();
            }
        }
    }
    void OnMouseEnter()
    {
        if (Listener != null)
        {
            Listener.OnGemEnter(this);
        }
    }
    void OnMouseExit()
    {
        // Exit only resets the main material tint; unlike enter, it does not notify Listener.
        GemMainRenderer.material.color = Color.white;
    }

    protected Vector3 CalculateGemPosition(GamePoint point)
    {
        // Column x moves left by 3 and rows flip against the field height; e.g. height 8 and point
        // (3,4) give (0,0).
        return new Vector3(point.x - 3, Manager.instance.GameManager.State.Field.Height - 1 - point.y - 3);
    }

    public Vector2 localPosition
    {
        get
        {
            if (_model == null)
            {
                return Vector2.zero;
            }
            // Same mapping as CalculateGemPosition for the model's cell, or zero when there is no
            // model.
            return new Vector2(_model.Point.x - 3, Manager.instance.GameManager.State.Field.Height - 1 - _model.Point.y - 3);
        }
    }
}
