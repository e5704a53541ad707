/*
 * Plays one clip picked at random from clips through a local event queue. With needWait, requests
 * wait their turn. Without it, a request that cannot start at once is dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RandomPlaySoundController : MonoBehaviour
{
    public bool needWait;
    public AudioSource aSource;
    [Header("Audio Clips")]
    public AudioClip[] clips;

	/// <summary>
	/// Static, so all instances share one generator.
	/// </summary>
	private static System.Random RANDOM = new System.Random();
	private LocalEventManager mEventManager = new LocalEventManager();

    public void PlayRandomClip()
    {
        if (clips == null || clips.Length == 0)
            return;

        // Next(n) returns 0 to n−1, so any index is valid for the non-empty array.
        int randomIndex = RANDOM.Next(clips.Length);
        AudioClip clipToPlay = clips[randomIndex];
        StartCoroutine(PlayClip(clipToPlay));
    }
    
    private IEnumerator PlayClip(AudioClip clip) 
    {
        if (clip == null)
            yield break;
		
		int queueNumber = mEventManager.SubscribeToEventQueue();
		if (needWait)
		{
			while (!mEventManager.CanStart(queueNumber))
			{
				yield return null;
			}
		}
		else
		{
			if (!mEventManager.CanStart(queueNumber))
			{
				// The ticket is released before giving up, so a dropped request leaves the queue
				// free.
				mEventManager.UnsubscribeFromEventQueue(queueNumber);
				yield break;
			}
		}
        
        aSource.clip = clip;
        aSource.Play();
        
        while (aSource.isPlaying)
        {
            yield return null;
        }
		
		mEventManager.UnsubscribeFromEventQueue(queueNumber);
    }

    private void SetClips(IEnumerable<AudioClip> clips)
    {
        if (clips == null)
            return;

        List<AudioClip> clipList = new List<AudioClip>(clips);
        // Copies the sequence into a new array and replaces any earlier clips.
        this.clips = clipList.ToArray();
    }
}
