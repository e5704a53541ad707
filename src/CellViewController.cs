/*
 * Base for cell views. It holds the cell model and sprite picker, and redraws when either is set.
 * It turns show and destroy requests into one call each, passing a ticket from a per-view event
 * queue that subclasses wait on and release.
 */
using System;
using UnityEngine;

public abstract class CellViewController : MonoBehaviour
{
    private SpritePicker _picker;

    /// <summary>
    /// Setting the picker redraws without effects; subclasses skip their sprite setup until both
    /// picker and model are set.
    /// </summary>
    public SpritePicker picker
    {
        get { return _picker; }
        set
        {
            _picker = value;
            UpdateView(false);
        }
    }

    public AudioSource aSource;

    /// <summary>
    /// A single generator shared by every cell view for random pauses and timings.
    /// </summary>
    protected static System.Random _RAND = new System.Random();

    private GameObject _cachedGameObject;
    public GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null) _cachedGameObject = gameObject;
            return _cachedGameObject;
        }
    }

    private Transform _cachedTransform;
    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null) _cachedTransform = transform;
            return _cachedTransform;
        }
    }

    private Animation _cachedAnimation;
    public Animation cachedAnimation
    {
        get
        {
            if (_cachedAnimation == null) _cachedAnimation = GetComponent<Animation>();
            return _cachedAnimation;
        }
    }

    /// <summary>
    /// Each view has its own queue, so tickets order only this view's show, hide and destroy steps.
    /// </summary>
    private LocalEventManager _localEventManager = new LocalEventManager();
    protected LocalEventManager localEventManager { get { return _localEventManager; } }
    private bool _showIsCalled;
    protected bool mShowIsCalled { get { return _showIsCalled; } private set { _showIsCalled = value; } }
    private bool mDestroyIsCalled;

    public Cell model
    {
        get { return _model; }
        set
        {
            _model = value;
            UpdateView(false);
        }
    }

    protected Cell _model;

    public bool isNeedShowOnPregame { get; protected set; }
    public int pregameShowNumber { get; protected set; }

    protected abstract void OnShowCellEvent(bool onPregame, int eventTicket);
    protected abstract void OnDestroyCellEvent(float duration, int eventTicket);

    public void UpdateView(float time)
    {
        UpdateView(true, time);
    }

    protected virtual void UpdateView(bool withEffects, float duration = 0)
    {
        if (_model != null && _model.point != null) cachedTransform.localPosition = GenerateRealPosition(_model.point);
    }

    /// <summary>
    /// Later calls are ignored; only the first call takes a ticket and reaches the subclass.
    /// </summary>
    public void ShowCell(bool onPregame)
    {
        if (mShowIsCalled) return;
        mShowIsCalled = true;

        var eventTicket = localEventManager.SubscribeToEventQueue();
        OnShowCellEvent(onPregame, eventTicket);
    }

    public void DestroyCell(float duration)
    {
        if (mDestroyIsCalled) return;
        mDestroyIsCalled = true;

        var eventTicket = localEventManager.SubscribeToEventQueue();
        OnDestroyCellEvent(duration, eventTicket);
    }

    /// <summary>
    /// Maps grid coordinates to local space: x shifts by 3, and y is flipped against the field
    /// height and then shifted by 3. Example: height 9 and point (4, 2) give (1, 3). A null point
    /// gives the origin.
    /// </summary>
    protected Vector3 GenerateRealPosition(GamePoint point)
    {
        if (point == null) return Vector3.zero;

        return new Vector3(point.x - 3, (Manager.instance.GameManager.State.Field.Height - 1 - point.y) - 3);
    }
}
