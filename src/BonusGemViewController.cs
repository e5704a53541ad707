/*
 * Flies a bonus gem along a curve to a given position once its event-queue turn comes, playing the
 * unite sound immediately. The ticket is held for the whole flight, and the callback is handed to
 * the curve mover.
 */
using UnityEngine;
using System.Collections;
using System;

public class BonusGemViewController : StoneGemViewController
{
    public CurveMover curveMover;
    [Header("Bonus Gem params")]
    public float duration = 1.2f;
    public void UniteToPos(Vector3 position, Action callback)
    {
        SoundManager.instance.PlayOneShot(aSource, uniteClip);
        int ticket = mEventManager.SubscribeToEventQueue();
        StartCoroutine(OnMovingToRandomPoint(position, callback, ticket));
    }

    private IEnumerator OnMovingToRandomPoint(Vector3 pos, Action callback, int eventNumber)
    {
        while (!mEventManager.CanStart(eventNumber))
        {
            yield return null;
        }

        curveMover.MoveTo(pos, duration, callback, true);
        // Keeps the ticket until the mover reports it has stopped moving.
        while (curveMover.onMoving)
        {
            yield return null;
        }


        mEventManager.UnsubscribeFromEventQueue(eventNumber);
    }
}
