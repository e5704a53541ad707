using UnityEngine;

/// <summary>
/// Moves left in the level.
/// </summary>
public class GameStepCountView : MonoBehaviour
{
    public TextMesh countMesh;

    public int stepCount
    {
        set
        {
            countMesh.text = (value < 0 ? 0 : value).ToString();
        }
    }
}
