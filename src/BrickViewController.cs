/*
 * Drives the on-screen state of one brick cell. UpdateView refreshes its sprite and, when effects
 * are on, plays a sound and a burst of pieces. A destroy event waits its turn in the local event
 * queue, then plays sound, pieces and an animation, and finally destroys the brick. Piece
 * containers come from a static pool shared by every brick and are reused when not busy. Each
 * brick also remembers the containers it used, so it can detach them before it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrickViewController : CellViewController
{
    [Header("BrickViewContoller configs")]
    public SpriteRenderer sprite;
    public string destroyAnimationName;

    public GameElementPieceContainer brickPiecesContainer;
    public Vector3 piecesForce;
	public float particleTime = 1f;
	
	/// <summary>
	/// One pool for all bricks. Containers are only ever added here and are dropped only once Unity
	/// reports them destroyed (null).
	/// </summary>
	private static LinkedList<GameElementPieceContainer> PIECE_CONTAINERS = new LinkedList<GameElementPieceContainer>();
	/// <summary>
	/// Containers this brick started. OnBrickDestroying empties this list while detaching them.
	/// </summary>
	private LinkedList<GameElementPieceContainer> usedPiecesContainers = new LinkedList<GameElementPieceContainer>();
	/// <summary>
	/// Set on the first CheckPieces call, so piece sprites are assigned at most once per brick.
	/// </summary>
	private bool mPiecesIsSettuped = false;
	
	void Awake()
	{
		pregameShowNumber = 0;
		isNeedShowOnPregame = true;
	}

    protected override void UpdateView(bool withEffects, float duration = 0)
    {
        base.UpdateView(withEffects, duration);

        if (model == null || picker == null)
            return;
        
        // Runs before the livesCount check, so piece sprites are ready even for a brick whose last
        // life is already gone.
        CheckPieces();

        // With no lives left the sprite is not changed. The destroy event then plays the effects
        // instead.
        if (_model.livesCount == 0)
            return;
        
        if (withEffects)
        {
            UpdateSprite();
            // Coroutines and effects need an active object, so an inactive brick only gets its
            // sprite.
            if (cachedGameObject.activeInHierarchy)
            {
                SoundManager.instance.Play(aSource);
                PlayParticles();
            }
        }
        else 
        {
            UpdateSprite();
        }
    }

    public void UpdateSprite ()
    {
        // For example, cellIndex 5 selects the sprite named "Cell_5".
        picker.SetSpriteByName(string.Format("Cell_{0}", model.cellIndex), sprite);
    }
	
	private void PlayParticles()
	{
		LinkedListNode<GameElementPieceContainer> nextNode = null, node = PIECE_CONTAINERS.First;
		while (node != null)
		{
			// The next node is read before this one may be removed, so removing a node does not
			// break the walk.
			nextNode = node;
			node = nextNode.Next;

			// A pooled container whose object was destroyed compares equal to null and is pruned
			// here.
			if (nextNode.Value == null)
			{
				PIECE_CONTAINERS.Remove(nextNode);
				continue;
			}

			if (nextNode.Value.isBusy)
				continue;
			
			// The reused container copies the template's parent, position and scale, so it bursts
			// where this brick's own pieces sit.
			nextNode.Value.cachedTransform.parent = brickPiecesContainer.cachedTransform.parent;
			nextNode.Value.cachedTransform.localPosition = brickPiecesContainer.cachedTransform.localPosition;
			nextNode.Value.cachedTransform.localScale = brickPiecesContainer.cachedTransform.localScale;
			nextNode.Value.masterObject = cachedGameObject;
			
			nextNode.Value.cachedGameObject.SetActive(true);
			nextNode.Value.Play(particleTime, piecesForce);
			
			usedPiecesContainers.AddLast(nextNode.Value);
			// Only one container is used per call. The first free one found ends the search.
			return;
		}

        // No free container exists, so the inspector template is cloned and placed the same way.
        GameElementPieceContainer newPieces = ((GameObject)GameObject.Instantiate(brickPiecesContainer.cachedGameObject)).GetComponent<GameElementPieceContainer>();
		
		newPieces.cachedTransform.parent = brickPiecesContainer.cachedTransform.parent;
		newPieces.cachedTransform.localPosition = brickPiecesContainer.cachedTransform.localPosition;
		newPieces.cachedTransform.localScale = brickPiecesContainer.cachedTransform.localScale;
		newPieces.masterObject = cachedGameObject;
		
		newPieces.cachedGameObject.SetActive(true);
		newPieces.Play(particleTime, piecesForce);
		
		// The clone joins the shared pool, so later bricks can reuse it once it is no longer busy.
		PIECE_CONTAINERS.AddLast(newPieces);
		usedPiecesContainers.AddLast(newPieces);
	}
	
	private void CheckPieces()
	{
		if (mPiecesIsSettuped)
			return;
		
		// The flag is set before the null check, so a brick without a template is not checked
		// again.
		mPiecesIsSettuped = true;

        if (brickPiecesContainer == null)
			return;
		
		for (int i = 0; i < brickPiecesContainer.gameElementPieces.Length; i++) 
        {
			if (brickPiecesContainer.gameElementPieces[i] == null)
				continue;
			
			// The "{0}" stays literal for SetSprite. For example, cellBaseIndex 3 yields
			// "Cell_3_{0}".
			brickPiecesContainer.gameElementPieces[i].SetSprite(picker, "Cell_" + model.cellBaseIndex + "_" + "{0}");
		}
	}
	
	protected override void OnShowCellEvent(bool onPregame, int eventTicket)
	{
		cachedGameObject.SetActive(true);
        // Showing is instant, so the ticket is released at once and the queue can move on.
        localEventManager.UnsubscribeFromEventQueue(eventTicket);
	}
	
	protected override void OnDestroyCellEvent(float duration, int eventTicket)
	{
		// The duration argument is not used. Timing comes from the queue and the destroy
		// animation.
		StartCoroutine(OnBrickDestroying(eventTicket));
	}

    private IEnumerator OnBrickDestroying(int eventTicket)
    {
        // Waits until the event manager lets this ticket start, one frame at a time.
        while (!localEventManager.CanStart(eventTicket))
        {
            yield return null;
        }

        SoundManager.instance.Play(aSource);
		
		PlayParticles();

		cachedAnimation.Play(destroyAnimationName);

        while (cachedAnimation.IsPlaying(destroyAnimationName))
        {
            yield return null;
        }
			
		LinkedListNode<GameElementPieceContainer> nextNode = null, node = usedPiecesContainers.First;
		while (node != null)
		{
			nextNode = node;
			node = nextNode.Next;
			
			usedPiecesContainers.Remove(nextNode);
			// A container whose masterObject is another brick has been reused by that brick and is
			// left alone.
			if (nextNode.Value == null || nextNode.Value.masterObject != cachedGameObject)
				continue;
			
			// Waits for the burst to finish before moving the container.
			while (nextNode.Value.isBusy)
			{
				yield return null;
			}
			
			// The owner is checked again after waiting, because another brick may have taken the
			// container during the wait.
			if (nextNode.Value.masterObject == cachedGameObject)
			{
				// Moving it under cachedTransform's parent keeps it out of whatever Destroy
				// removes below this object.
				nextNode.Value.cachedTransform.parent = cachedTransform.parent;
			}
		}

        Destroy(cachedGameObject);
    }
}
