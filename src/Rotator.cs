/*
 * Spins the transform about z in the negative direction at Speed full turns per second; the rate
 * is fixed in Start, so later changes to Speed have no effect.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float Speed = 1f;

    private float anglePerSec;
    private Transform objectTransform;

    void Start()
    {
        anglePerSec = 360 * Speed;

        objectTransform = transform;
    }

    void Update()
    {
        objectTransform.Rotate(0, 0, -anglePerSec * Time.deltaTime);
    }
}
