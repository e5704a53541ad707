using UnityEngine;

/// <summary>
/// Star marker on the in-game score bar; lights up and plays its clip when it becomes taken.
/// </summary>
public class PointsPanelStarView : MonoBehaviour
{
    public GameObject takenObject;
    public GameObject notTakenObject;
    public Animation takeAnimation;

    private bool mStarIsTaken;
    private bool mIsInitialised;

    public bool starIsTaken
    {
        get
        {
            return mStarIsTaken;
        }
        set
        {
            // Repeated sets of the same value change nothing, so the clip plays once per take.
            if (mIsInitialised && mStarIsTaken == value)
                return;

            bool justTaken = mIsInitialised && value;
            mIsInitialised = true;
            mStarIsTaken = value;

            if (takenObject != null)
                takenObject.SetActive(value);

            if (notTakenObject != null)
                notTakenObject.SetActive(!value);

            if (justTaken && takeAnimation != null)
                takeAnimation.Play();
        }
    }
}
