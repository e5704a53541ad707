using UnityEngine;

/// <summary>
/// Moves left in the level; the counter switches to its warning look when few moves remain.
/// </summary>
public class GameStepCountView : MonoBehaviour
{
    public TextMesh countMesh;
    public int fewStepsCount = 5;
    public GameObject fewStepsObject;
    public Animation stepAnimation;

    private int mStepCount = -1;

    public int stepCount
    {
        get
        {
            return mStepCount;
        }
        set
        {
            bool isDecreased = mStepCount >= 0 && value < mStepCount;
            mStepCount = value;

            countMesh.text = (value < 0 ? 0 : value).ToString();

            if (fewStepsObject != null)
                fewStepsObject.SetActive(value <= fewStepsCount);

            if (isDecreased && stepAnimation != null)
                stepAnimation.Play();
        }
    }
}
