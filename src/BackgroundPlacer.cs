/*
 * Leapfrogs two background tiles vertically. Each frame the tile nearer CheckPosition stays put,
 * and the other is moved one BackgroundItemHeight past it, on the side where CheckPosition lies.
 */
using UnityEngine;

public class BackgroundPlacer : MonoBehaviour {

    public float BackgroundItemHeight;
    public Vector3 CheckPosition;
    public Transform firstBackground;
    public Transform secondBackground;

    void Update()
    {
        float firstDist = Mathf.Abs(firstBackground.position.y - CheckPosition.y);
        float secondDist = Mathf.Abs(secondBackground.position.y - CheckPosition.y);
				Transform activeBackgound = firstDist < secondDist ? firstBackground : secondBackground;
				Transform disabledBackground = firstDist < secondDist ? secondBackground : firstBackground;

				float newDisabledBackgroundPos;
				// Example: the active tile is at y 5, the check is at 0 and the height is 10, so
				// the other tile goes to -5. On equal distances the second tile counts as active.
				if(activeBackgound.position.y > CheckPosition.y)
				{
						newDisabledBackgroundPos = activeBackgound.position.y - BackgroundItemHeight;
				}
				else
				{
						newDisabledBackgroundPos = activeBackgound.position.y + BackgroundItemHeight;
				}
				if(disabledBackground.position.y != newDisabledBackgroundPos)
        {
						disabledBackground.position = new Vector3(disabledBackground.position.x, newDisabledBackgroundPos, disabledBackground.position.z);
        }
    }
}
