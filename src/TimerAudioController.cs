using UnityEngine;
using System.Collections;

public class TimerAudioController : MonoBehaviour
{
    private const float ONE_SECOND = 1f;

    public AudioSource aSource;
    public AudioClip[] tickClips;

    private bool _timerIsEnabled;

    public bool timerIsEnabled
    {
        get
        {
            return _timerIsEnabled;
        }

        private set
        {
            _timerIsEnabled = value;
        }
    }

    /// <summary>
    /// Only a change from off to on starts the coroutine, and a change to off stops it, so there is
    /// never more than one tick loop running.
    /// </summary>
    public void SetTimerEnabled(bool isEnabled)
    {
        if (timerIsEnabled == isEnabled)
            return;

        timerIsEnabled = isEnabled;

        if (timerIsEnabled)
            StartCoroutine(OnTimerWork());
        else
            StopAllCoroutines();
    }

    private IEnumerator OnTimerWork()
    {
        int tickClipNumber = 0;

        while (timerIsEnabled)
        {
            // tickClips must be non-empty, or this index and the modulo fail.
            SoundManager.instance.PlayOneShot(aSource, tickClips[tickClipNumber]);

            // Cycles through the clips, e.g. with 3 clips: 0,1,2,0...
            tickClipNumber = (++tickClipNumber) % tickClips.Length;

            yield return new WaitForSeconds(ONE_SECOND);
        }
    }
}
