/*
 * Hands out numbered turns in a queue. CanStart is true only for the number at the head, and
 * unsubscribing removes that number.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalEventManager {
	private LinkedList<int> mEventQueue = new LinkedList<int>();

	public bool eventQueueIsEmpty {
		get {
			return mEventQueue.Count == 0;
		}
	}

	public int SubscribeToEventQueue() {
		// Numbering restarts at 0 whenever the queue has emptied.
		if(mEventQueue.Count == 0) {
			mEventQueue.AddLast(0);
		} else {
			mEventQueue.AddLast(mEventQueue.Last.Value + 1);
		}

		return mEventQueue.Last.Value;
	}

	public void UnsubscribeFromEventQueue(int queueNumber) {
		mEventQueue.Remove(queueNumber);
	}

	public bool CanStart(int queueNumber) {
		// On an empty queue First is null, so this call throws.
		return mEventQueue.First.Value == queueNumber;
	}
}
