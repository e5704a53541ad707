/*
 * Base class for the UI panels. It holds a message receiver, a lazily cached GameObject and a
 * shared Animation. Its virtual show, hide, switch, refresh and back-press hooks do nothing until
 * a subclass overrides them.
 */
using UnityEngine;

public abstract class ParentUIController : MonoBehaviour
{
    /// <summary>
    /// Target GameObject for messages a panel sends, such as the paywall's close request.
    /// </summary>
    public              GameObject reciever;

    private             GameObject _cachedGameObject;
    public              Animation cachedAnimation;

    /// <summary>
    /// Fetches gameObject on first access and returns the stored reference after that.
    /// </summary>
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

    #region For override
    public virtual void OnSwitchShow(System.Action callback)
    { }

    public virtual void OnSwitchHide(System.Action callback)
    { }

    public virtual void OnDefaultShow(System.Action callback)
    { }

    public virtual void OnDefaultHide(System.Action callback)
    { }

    public virtual void UpdateView()
    { }

    public virtual void OnBackPressed()
    { }
    #endregion
}
