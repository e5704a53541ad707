/*
 * Animates a transform's scale toward a target over `time` seconds on press and back on release,
 * driven by mouse events or by ScaleOn/ScaleOff, optionally after a delay. Each call starts a
 * Scale coroutine, and a running one stops at its next step once the shared isPressed flag no
 * longer matches its own value. Targets alternate: each Scale call uses the current `scale` field
 * as its target and swaps it with waitingScale. So a press moves to the configured scale, and a
 * release returns to the previously stored one, Vector3.one at first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scaler : MonoBehaviour
{
    public Vector3 scale;
    public Transform scaledTransform;

	bool isPressed;

	public float time = 0.3f;

    Vector3 waitingScale = Vector3.one;

    void Start()
    {
        if (scaledTransform == null)
        {
            scaledTransform = transform;
        }
    }

    public void ScaleOn()
    {
        OnPress(true);
    }

    public void ScaleOn(float pause)
    {
        if (pause > 0)
        {
            // The method group resolves to the parameterless ScaleOn overload.
            StartCoroutine(WaitAndCall(pause, ScaleOn));
        }
        else
        {
            ScaleOn();
        }
    }

    public void ScaleOff()
    {
        OnPress(false);
    }
    public void ScaleOff(float pause)
    {
        if (pause > 0)
        {
            StartCoroutine(WaitAndCall(pause, ScaleOff));
        }
        else
        {
            ScaleOff();
        }
    }
    IEnumerator WaitAndCall(float pause, System.Action action)
    {
        if (action == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(pause);
        action();
    }

    void OnPress(bool isPressed)
    {
        this.isPressed = isPressed;
        StartCoroutine(Scale(scale, isPressed));
    }

    void OnMouseDown()
    {
        OnPress(true);
    }

    void OnMouseUp()
    {
        OnPress(false);
    }

    IEnumerator Scale(Vector3 scale, bool pressValue)
    {
        // Speeds are per second, so the full change takes `time` seconds: going from 1 to 1.2 over
        // 0.3 s gives about 0.667 per second. The sign coefficient tells the clamp below which
        // direction counts as overshoot.
        float speedX = (scale.x - scaledTransform.localScale.x) / time;
        int xCoeff = speedX > 0 ? 1 : -1;
        float speedY = (scale.y - scaledTransform.localScale.y) / time;
        int yCoeff = speedY > 0 ? 1 : -1;

        Vector3 curScale = scaledTransform.localScale;

        this.scale = waitingScale;
        waitingScale = scale;

        float endTime = time;

        // Ends after time seconds or when the press state flips; after the full time the target
        // scale is then set directly, while a flip leaves the scale to the new animation.
        while (isPressed == pressValue && endTime > 0f)
        {
            curScale = scaledTransform.localScale;
            curScale.x += speedX * Time.deltaTime;
            curScale.y += speedY * Time.deltaTime;

            // Clamps at the target on either side, so a large frame step never overshoots it.
            if (curScale.x * xCoeff >= scale.x * xCoeff)
            {
                curScale.x = scale.x;
            }
            if (curScale.y * yCoeff >= scale.y * yCoeff)
            {
                curScale.y = scale.y;
            }
            
            scaledTransform.localScale = curScale;

            endTime -= Time.deltaTime;

            yield return null;
        }
        if (isPressed == pressValue)
            scaledTransform.localScale = scale;
    }
}
