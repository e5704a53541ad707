/*
 * Turns a points total into one of three clips and plays the clips one after another on a single
 * source. A local event queue makes each request wait until earlier ones finish. The private clip
 * setters take the first clip of a sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GamePointsAudioController : MonoBehaviour 
{
	public AudioSource aSource;
    [Header("Audio Clips")]
    public AudioClip smallPointsAudioClip;
    public AudioClip mediumPointsAudioClip;
    public AudioClip largePointsAudioClip;
	
	private LocalEventManager mEventManager = new LocalEventManager();
	
	public void OnPointsCollected(int points)
	{
        AudioClip clipToPlay = GetRightClip(points);
        if (clipToPlay == null)
            return;

        StartCoroutine(PlayClip(clipToPlay));
    }

    /// <summary>
    /// Thresholds are checked from low to high. Points below COLLECTED_POINTS_SMALL_VALUE get no
    /// clip, and points at or above COLLECTED_POINTS_LARGE_VALUE get the large clip.
    /// </summary>
    private AudioClip GetRightClip(int points)
    {
        if (points < Configuration.COLLECTED_POINTS_SMALL_VALUE)
            return null;
        
        if (points < Configuration.COLLECTED_POINTS_MEDIUM_VALUE)
            return smallPointsAudioClip;
        
        if (points < Configuration.COLLECTED_POINTS_LARGE_VALUE)
            return mediumPointsAudioClip;

        return largePointsAudioClip;
    }
	
	private IEnumerator PlayClip(AudioClip clip) 
    {
		// Sound being off is checked before queuing, so a muted request never holds a place in the
		// queue.
		if (clip == null || !SoundManager.instance.soundEnabled)
            yield break;
		
		int queueNumber = mEventManager.SubscribeToEventQueue();
		while (!mEventManager.CanStart(queueNumber))
		{
			yield return null;
		}
		
		aSource.clip = clip;
		aSource.Play();
		
		while (aSource.isPlaying)
		{
			yield return null;
		}
		
		// Releasing the ticket only after playback ends is what lets the next queued clip start.
		mEventManager.UnsubscribeFromEventQueue(queueNumber);
	}

    /// <summary>
    /// Their single IEnumerable parameter matches the list SoundsLocalizedLoader sends by
    /// SendMessage. An empty or null sequence keeps the current clip.
    /// </summary>
    private void SetSmallClip(IEnumerable<AudioClip> clips)
    {
        if (clips == null)
            return;
        IEnumerator<AudioClip> enumerator = clips.GetEnumerator();
        if (!enumerator.MoveNext())
            return;

        smallPointsAudioClip = enumerator.Current;
    }

    private void SetMediumClip(IEnumerable<AudioClip> clips)
    {
        if (clips == null)
            return;
        IEnumerator<AudioClip> enumerator = clips.GetEnumerator();
        if (!enumerator.MoveNext())
            return;

        mediumPointsAudioClip = enumerator.Current;
    }

    private void SetLargeClip(IEnumerable<AudioClip> clips)
    {
        if (clips == null)
            return;
        IEnumerator<AudioClip> enumerator = clips.GetEnumerator();
        if (!enumerator.MoveNext())
            return;

        largePointsAudioClip = enumerator.Current;
    }
}
