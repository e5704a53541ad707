/*
 * Plays the lock clip, then one random clip from randomPlayController after the lock clip stops.
 */
using UnityEngine;
using System.Collections;

public class PaywallAudioController : MonoBehaviour
{
    public AudioSource aSource;
    public AudioClip lockClip;

    public RandomPlaySoundController randomPlayController;

    public void Play()
    {
        StartCoroutine(OnPlaying());
    }

    private IEnumerator OnPlaying()
    {
        aSource.clip = lockClip;
        aSource.Play();

        // Any stop ends the wait, including one from outside.
        while (aSource.isPlaying)
        {
            yield return null;
        }

        randomPlayController.PlayRandomClip();
    }
}
