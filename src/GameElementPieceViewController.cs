/*
 * Animates one piece flying from a start position toward a random point while fading out. Move
 * activates the object, marks it busy and places it. A coroutine then gives the piece a random
 * rotation, interpolates its position over the given time, drifts it by the force each frame, and
 * fades its colour to transparent white. The busy flag clears when the fade finishes.
 */
using UnityEngine;
using System.Collections;

public class GameElementPieceViewController : MonoBehaviour
{
    #region Cached

    private GameObject _cachedGameObject;

    public GameObject cachedGameObject
    {
        get
        {
            if (_cachedGameObject == null)
            {
                _cachedGameObject = gameObject;
            }
            return _cachedGameObject;
        }
    }

    private Transform _cachedTransform;

    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    #endregion

    /// <summary>
    /// A single generator shared by all pieces supplies their rotations and end points.
    /// </summary>
    private static System.Random _RANDOM = new System.Random();
    private static Color STOP_COLOR = new Color(1, 1, 1, 0);

    public SpriteRenderer sprite;

    public int pieceNumber;

    public float maxDistance = 1f;

    private bool mIsBusy;

    public bool isBusy
    {
        get
        {
            return mIsBusy;
        }
    }

    public void Awake()
    {
        sprite.material.SetFloat("_OverlayCoefficient", 0.5f);
    }

    public void SetSprite(SpritePicker picker, string formatString)
    {
        if (picker == null || sprite == null)
        {
            return;
        }
        picker.SetSpriteByName(string.Format(formatString, pieceNumber), sprite);
    }

    public void Move(float time, Vector3 pos)
    {
        // Does nothing when the object stays inactive in the hierarchy; in that case isBusy is not
        // set either.
        if (!PrepareForMoving(pos))
        {
            return;
        }
        // This overload passes zero force, so the piece travels straight to its random end point.
        StartCoroutine(OnMoving(time, Vector3.zero));
    }

    public void Move(float time, Vector3 pos, Vector3 force)
    {
        if (!PrepareForMoving(pos))
        {
            return;
        }
        StartCoroutine(OnMoving(time, force));
    }

    private bool PrepareForMoving(Vector3 pos)
    {
        cachedGameObject.SetActive(true);
        // SetActive only affects this object, so activeInHierarchy stays false under an inactive
        // parent, and a coroutine cannot be started on an inactive object.
        if (cachedGameObject.activeInHierarchy == false)
        {
            return false;
        }
        mIsBusy = true;
        cachedTransform.localPosition = pos;
        return true;
    }

    private IEnumerator OnMoving(float time, Vector2 force)
    {
        cachedTransform.rotation = Quaternion.Euler(0, 0, _RANDOM.Next(360));

        // The timer climbs from 0 to 1 at 1/time per second, so the flight and fade last about
        // time seconds.
        float speed = 1f / time;
        float timer = 0;
        Vector3 startPoint = cachedTransform.localPosition;
        // Each coordinate is a random step of 0.01 in [-maxDistance, maxDistance): with
        // maxDistance 1, Next(200) yields 0..199, giving -1.00..0.99.
        Vector2 endPoint = new Vector2(
            _RANDOM.Next((int)(maxDistance * 200)) / 100f - maxDistance,
             _RANDOM.Next((int)(maxDistance * 200)) / 100f - maxDistance);

        sprite.color = Color.white;
        while (timer < 1)
        {
            timer += Time.deltaTime * speed;
            // Converting to Vector2 drops z, so the piece's local z becomes 0.
            Vector2 pos = Vector3.Lerp(startPoint, endPoint, timer);
            pos += force * Time.deltaTime;
            // Shifting endPoint makes the drift build up through the lerp over frames, while the
            // term added to pos contributes only this frame's push.
            endPoint += force * Time.deltaTime;
            cachedTransform.localPosition = pos;
            sprite.color = Color.Lerp(Color.white, STOP_COLOR, timer);
            yield return null;
        }
        // Forces the fully transparent end colour before the piece is marked idle.
        sprite.color = STOP_COLOR;
        mIsBusy = false;
        yield break;
    }
}
