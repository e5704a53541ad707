/*
 * Hole cell view that shows at pregame step 0 by activating at once; on destroy it releases its
 * ticket before destroying itself, so queued events are not held.
 */
using UnityEngine;

public class HoleViewController : CellViewController
{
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
        localEventManager.UnsubscribeFromEventQueue(eventTicket);
        Destroy(cachedGameObject);
    }
}
