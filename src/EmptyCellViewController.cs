/*
 * Empty cell view that appears at pregame step 0 by activating and releasing its ticket at once,
 * and is destroyed immediately on request.
 */
using UnityEngine;

public class EmptyCellViewController : CellViewController
{
    private void Awake()
    {
        pregameShowNumber = 0; //Empty cells are showing after 0 step in pregame
        isNeedShowOnPregame = true;
    }

    protected override void OnShowCellEvent(bool onPregame, int eventTicket)
    {
        cachedGameObject.SetActive(true);
        localEventManager.UnsubscribeFromEventQueue(eventTicket);
    }

    protected override void OnDestroyCellEvent(float duration, int eventTicket)
    {
        Destroy(cachedGameObject);
    }
}
