/*
 * Replays an Animation at random positions around a centre point, waiting a random delay between
 * plays. The delay counts down only while the clip is not playing. When it runs out, a new delay
 * is drawn, the transform jumps to a new random spot and the clip restarts.
 */
using System;
using UnityEngine;

public class RandomPositionAnimationPlayer : MonoBehaviour
{
    static System.Random RAND = new System.Random();
    public Vector2 centerPos;
    public Vector2 offset;

    public float minTimeAnimation;
    public float maxTimeAnimation;

    public Transform trans;
    public Animation anim;

    float mTimeToNextAnimation;
    void Start()
    {
        // The delay is drawn in hundredths of a second with an exclusive upper bound: min 1 and
        // max 3 give Next(100, 300), that is 1.00 to 2.99 seconds.
        mTimeToNextAnimation = (RAND.Next((int)(minTimeAnimation * 100), (int)(maxTimeAnimation * 100))) / 100.0f;
    }
    void Update()
    {
        if (anim.isPlaying)
        {
            return;
        }

        mTimeToNextAnimation -= Time.deltaTime;
        if (mTimeToNextAnimation > 0.0f)
        {
            return;
        }
        mTimeToNextAnimation = (RAND.Next((int)(minTimeAnimation * 100), (int)(maxTimeAnimation * 100))) / 100.0f;
        // On each axis the offset is a random fraction from 0 to 0.99 of offset, with a random
        // sign; z is kept.
        trans.localPosition = new Vector3(centerPos.x + offset.x * RAND.Next(100) / 100.0f * (RAND.Next(2) % 2 == 0 ? 1 : -1),
                                          centerPos.y + offset.y * RAND.Next(100) / 100.0f * (RAND.Next(2) % 2 == 0 ? 1 : -1),
                                          trans.localPosition.z);
        anim.Play();
    }
}
