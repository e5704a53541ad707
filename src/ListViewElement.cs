/*
 * Marks a pooled list-view item: it caches its GameObject and Transform on first access and stores
 * the slot coordinate a list view last placed it at, which the list later uses to find it again.
 */
using UnityEngine;

public class ListViewElement : MonoBehaviour
{
    private GameObject _elementGameObject;
    public GameObject elementGameObject
    {
        get
        {
            if (_elementGameObject == null)
            {
                _elementGameObject = gameObject;
            }
            return _elementGameObject;
        }
    }

    private Transform _elementTransform;
    public Transform elementTransform
    {
        get
        {
            if (_elementTransform == null)
            {
                _elementTransform = transform;
            }
            return _elementTransform;
        }
    }

    /// <summary>
    /// Holds the slot x in a horizontal list or the slot y in a vertical one, and is compared
    /// exactly when the element is freed.
    /// </summary>
    public float position;
}
