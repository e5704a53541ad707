using UnityEngine;

/// <summary>
/// Star (or key) icon of the win, lose, pregame and paywall panels: shows the taken or the empty
/// picture.
/// </summary>
public class StarView : MonoBehaviour
{
    public enum StarState : byte
    {
        notTaken = 0,
        Taken = 1
    }

    public GameObject takenObject;
    public GameObject notTakenObject;

    private StarState mState = StarState.notTaken;

    /// <summary>
    /// Setting the state switches the two pictures, so only one of them is active.
    /// </summary>
    public StarState state
    {
        get
        {
            return mState;
        }
        set
        {
            mState = value;

            if (takenObject != null)
                takenObject.SetActive(mState == StarState.Taken);

            if (notTakenObject != null)
                notTakenObject.SetActive(mState == StarState.notTaken);
        }
    }
}
