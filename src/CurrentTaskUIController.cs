using UnityEngine;

/// <summary>
/// One goal row of the in-game task panel. Its completion clip moves and scales the row and shows
/// the done mark; Reset puts the row back the way it was first seen.
/// </summary>
public class CurrentTaskUIController : MonoBehaviour
{
    public GameObject completeMark;

    private bool mIsInitialised;
    private Vector3 mStartLocalPosition;
    private Vector3 mStartLocalScale;

    void Awake()
    {
        CacheStartState();
    }

    /// <summary>
    /// The first state is also taken here, because Reset can come before Awake while the row is
    /// inactive.
    /// </summary>
    private void CacheStartState()
    {
        if (mIsInitialised)
            return;

        mIsInitialised = true;
        mStartLocalPosition = transform.localPosition;
        mStartLocalScale = transform.localScale;
    }

    public void Reset()
    {
        CacheStartState();

        transform.localPosition = mStartLocalPosition;
        transform.localScale = mStartLocalScale;

        if (completeMark != null)
            completeMark.SetActive(false);
    }
}
