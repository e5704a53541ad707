/*
 * Draws a cage cell as separate top and bottom halves that deform while the gem inside is
 * stretched and ease back when it returns. Show and break effects run one at a time through the
 * base class's event queue. Sprites and piece sprites are set once, after both model and picker
 * are assigned. On show, a random pause staggers the appear animation. On destroy, the hide
 * animation plays with a burst of pieces from a pool, and pieces still flying are moved out of the
 * cage before it is destroyed.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CageViewController : CellViewController, GemViewController.IGemStretchListener
{
    #region CageViewController Parameters

    [Header("CageViewController params")]
    public Transform topContainer;
    public Transform bottomContainer;

    public SpriteRenderer topDraw;
    public SpriteRenderer bottomDraw;

    public float minShowPause;
    public float maxShowPause = 0.7f;

    public string showAnimationName;
    public string hideAnimationName;
    public float particleTime = 1f;
    public Vector2 particleForce;

    public GameElementPieceContainer cagePiecesContainer;

    public float stretchMoveCoefficient = 1f;
    public float stretchScaleCoefficient = 2f;
    public float unstretchTimeCoefficient = 1.5f;

    #region STUB
    private bool mSpritesIsSettuped;
    private bool mPiecesIsSettuped;

    /// <summary>
    /// Piece containers launched by this cage; walked and emptied when the cage is destroyed.
    /// </summary>
    private LinkedList<GameElementPieceContainer> mUsedPiecesContainers = new LinkedList<GameElementPieceContainer>();
    /// <summary>
    /// Containers this cage has created, reused when idle; the list belongs to this instance only.
    /// </summary>
    private LinkedList<GameElementPieceContainer> PIECE_CONTAINERS = new LinkedList<GameElementPieceContainer>();

    /// <summary>
    /// True between a stretch callback and the return callback; a running unstretch coroutine stops
    /// as soon as it turns true.
    /// </summary>
    private bool mOnStretch;
    #endregion
    #endregion

    #region GemViewController.IGemStretchListener Methods
    /// <summary>
    /// Splits the stretch offset between the halves. When x and y share a sign, or one is zero, one
    /// half takes the x part and the other takes the y part; with opposite signs, one half takes
    /// the whole offset. Example: offset (0.2, 0.1) with default coefficients moves the top 0.2
    /// along x and scales it to 1.4 on x, and moves the bottom 0.1 along y and scales it to 1.2 on
    /// y.
    /// </summary>
    void GemViewController.IGemStretchListener.OnGemStretched(Vector3 offset)
    {
        mOnStretch = true;

        // Scale uses the absolute offset so a negative pull still enlarges a half, while position
        // follows the signed offset.
        Vector3 moduleOffset = new Vector3(Mathf.Abs(offset.x), Mathf.Abs(offset.y), Mathf.Abs(offset.z));
        Vector3 positionOffsetTop = Vector3.zero;
        Vector3 positionOffsetBottom = Vector3.zero;
        Vector3 scaleOffsetTop = Vector3.zero;
        Vector3 scaleOffsetBottom = Vector3.zero;

        if (offset.x * offset.y >= 0f)
        {
            // Covers x >= 0 with y >= 0, and x = 0 with y < 0; the else branch is x < 0 with y <=
            // 0, where the two halves swap axes.
            if (offset.x >= 0f || offset.y > 0f)
            {
                positionOffsetTop.x = offset.x;
                scaleOffsetTop.x = moduleOffset.x;

                positionOffsetBottom.y = offset.y;
                scaleOffsetBottom.y = moduleOffset.y;
            }
            else
            {
                positionOffsetTop.y = offset.y;
                scaleOffsetTop.y = moduleOffset.y;

                positionOffsetBottom.x = offset.x;
                scaleOffsetBottom.x = moduleOffset.x;
            }
        }
        else
        {
            // Opposite signs: x < 0 means y > 0, so the bottom takes the whole offset; otherwise x
            // > 0 and y < 0, and the top takes it.
            if (offset.x < 0f)
            {
                positionOffsetBottom = offset;
                scaleOffsetBottom = moduleOffset;
            }
            else
            {
                positionOffsetTop = offset;
                scaleOffsetTop = moduleOffset;
            }
        }

        // Values are set from rest (zero position, unit scale), so each callback replaces the
        // previous stretch rather than adding to it.
        topContainer.localPosition = Vector3.zero + positionOffsetTop * stretchMoveCoefficient;
        topContainer.localScale = Vector3.one + scaleOffsetTop * stretchScaleCoefficient;

        bottomContainer.localPosition = Vector3.zero + positionOffsetBottom * stretchMoveCoefficient;
        bottomContainer.localScale = Vector3.one + scaleOffsetBottom * stretchScaleCoefficient;
    }

    /// <summary>
    /// A coroutine cannot be started on an inactive object, so a hidden cage snaps its halves to
    /// rest instead of easing them.
    /// </summary>
    void GemViewController.IGemStretchListener.OnGemReturnToBase()
    {
        mOnStretch = false;
        if (cachedGameObject.activeInHierarchy) StartCoroutine(OnUnstretch());
        else
        {
            topContainer.localScale = Vector3.one;
            topContainer.localPosition = Vector3.zero;
            bottomContainer.localScale = Vector3.one;
            bottomContainer.localPosition = Vector3.zero;
        }
    }
    #endregion

    private void Awake()
    {
        isNeedShowOnPregame = false;
    }

    /// <summary>
    /// Both the picker and model setters call this, so whichever is assigned second triggers the
    /// one-time setup.
    /// </summary>
    protected override void UpdateView(bool withEffects, float duration = 0)
    {
        base.UpdateView(withEffects, duration);

        if (model == null || picker == null) return;

        CheckSprites();
        CheckPieces();
    }

    private void CheckSprites()
    {
        if (mSpritesIsSettuped) return;
        mSpritesIsSettuped = true;

        picker.SetSpriteByName(string.Format("Cell_{0}_top", model.cellBaseIndex), topDraw);
        picker.SetSpriteByName(string.Format("Cell_{0}_bottom", model.cellBaseIndex), bottomDraw);
    }

    private void CheckPieces()
    {
        if (mPiecesIsSettuped) return;
        mPiecesIsSettuped = true;

        if (cagePiecesContainer == null) return;
        for (int i = 0; i < cagePiecesContainer.gameElementPieces.Length; i++)
        {
            if (cagePiecesContainer.gameElementPieces[i] == null) continue;
            // The second argument is the literal "{0}", so cellBaseIndex 3 yields the pattern
            // "Cell_3_{0}", which keeps a placeholder for each piece.
            cagePiecesContainer.gameElementPieces[i].SetSprite(picker, string.Format("Cell_{0}_{1}", model.cellBaseIndex, "{0}"));
        }
    }

    protected override void OnShowCellEvent(bool onPregame, int eventTicket)
    {
        cachedGameObject.SetActive(true);
        StartCoroutine(OnShowing(eventTicket));
    }

    private IEnumerator OnShowing(int ticket)
    {
        while (!localEventManager.CanStart(ticket)) yield return null;
        // Next excludes its upper bound: the defaults 0 and 0.7 give Next(0, 70), a pause of 0.00
        // to 0.69 seconds in 0.01 steps.
        var pause = _RAND.Next((int)(minShowPause * 100f), (int)(maxShowPause * 100f)) * 0.01f;
        yield return new WaitForSeconds(pause);

        cachedAnimation.Play(showAnimationName);

        while (cachedAnimation.IsPlaying(showAnimationName)) yield return null;

        localEventManager.UnsubscribeFromEventQueue(ticket);
    }

    protected override void OnDestroyCellEvent(float duration, int eventTicket)
    {
        StartCoroutine(OnCageDestroying(eventTicket));
    }

    private IEnumerator OnCageDestroying(int eventTicket)
    {
        while (!localEventManager.CanStart(eventTicket)) yield return null;

        SoundManager.instance.Play(aSource);

        cachedAnimation.Play(hideAnimationName);

        PlayParticles();

        while (cachedAnimation.IsPlaying(hideAnimationName)) yield return null;

        // The next node is read before the current one is removed so the walk survives removal;
        // the list is empty afterwards.
        var nextNode = mUsedPiecesContainers.First;
        while (nextNode != null)
        {
            var currentNode = nextNode;
            nextNode = currentNode.Next;
            mUsedPiecesContainers.Remove(currentNode);

            if (currentNode.Value == null || currentNode.Value.masterObject != cachedGameObject) continue;

            while (currentNode.Value.isBusy) yield return null;

            // Moving a container to the cage's parent keeps it alive when the cage and its
            // children are destroyed; ownership is checked again after the wait.
            if (currentNode.Value.masterObject == cachedGameObject) currentNode.Value.cachedTransform.parent = cachedTransform.parent;
        }

        Destroy(cachedGameObject);
    }

    /// <summary>
    /// Reuses the first idle pooled container and drops destroyed entries on the way, since
    /// destroyed Unity objects compare equal to null. If none is idle, it clones the template and
    /// pools the clone. The chosen container is placed at the template's local transform, owned by
    /// this cage, launched and recorded as used.
    /// </summary>
    private void PlayParticles()
    {
        if (cagePiecesContainer == null) return;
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

            nextNode.Value.cachedTransform.parent = cagePiecesContainer.cachedTransform.parent;
            nextNode.Value.cachedTransform.localPosition = cagePiecesContainer.cachedTransform.localPosition;
            nextNode.Value.cachedTransform.localScale = cagePiecesContainer.cachedTransform.localScale;
            nextNode.Value.masterObject = cachedGameObject;
            nextNode.Value.cachedGameObject.SetActive(true);

            nextNode.Value.Play(particleTime, particleForce);
            mUsedPiecesContainers.AddLast(nextNode.Value);

            return;
        }

        var cageContainer = Instantiate(cagePiecesContainer.cachedGameObject).GetComponent<GameElementPieceContainer>();
        cageContainer.cachedTransform.parent = cagePiecesContainer.cachedTransform.parent;
        cageContainer.cachedTransform.localPosition = cagePiecesContainer.cachedTransform.localPosition;
        cageContainer.cachedTransform.localScale = cagePiecesContainer.cachedTransform.localScale;
        cageContainer.masterObject = cachedGameObject;
        cageContainer.cachedGameObject.SetActive(true);

        cageContainer.Play(particleTime, particleForce);

        PIECE_CONTAINERS.AddLast(cageContainer);
        mUsedPiecesContainers.AddLast(cageContainer);
    }

    /// <summary>
    /// Eases both halves toward rest. Each frame lerps from the current value with a growing t, so
    /// the approach speeds up; with a coefficient of 1.5, t passes 1 after about 0.67 seconds. A
    /// final snap covers a loop that exits just short of rest, and a new stretch aborts the easing.
    /// </summary>
    private IEnumerator OnUnstretch()
    {
        var timer = 0f;
        while (timer <= 1f && !mOnStretch)
        {
            topContainer.localScale = Vector3.Lerp(topContainer.localScale, Vector3.one, timer);
            bottomContainer.localScale = Vector3.Lerp(bottomContainer.localScale, Vector3.one, timer);

            topContainer.localPosition = Vector3.Lerp(topContainer.localPosition, Vector3.zero, timer);
            bottomContainer.localPosition = Vector3.Lerp(bottomContainer.localPosition, Vector3.zero, timer);

            timer += Time.deltaTime * unstretchTimeCoefficient;

            yield return null;
        }

        if (!mOnStretch)
        {
            topContainer.localScale = Vector3.one;
            topContainer.localPosition = Vector3.zero;
            bottomContainer.localScale = Vector3.one;
            bottomContainer.localPosition = Vector3.zero;
        }
    }
}
