/*
 * Computes a camera orthographic size that fits the game field. On the first call, the screen's
 * width-to-height ratio is matched to the nearest of five reference ratios. That ratio's reference
 * height is then cached for the rest of the run, so later screen changes are not picked up. The
 * size is half the given height, scaled by the reference height and divided by the field height.
 */
using UnityEngine;

public static class GameOrthoSizeCalculator
{
    private const float SCREEN_2X3 = 0.66666666666f;
    private const float SCREEN_3X4 = 0.75f;
    private const float SCREEN_3X5 = 0.6f;
    private const float SCREEN_9X16 = 0.5625f;
    private const float SCREEN_10X16 = 0.625f;

    private const int SCREEN_RES_2X3 = 1920;
    private const int SCREEN_RES_3X4 = 1640;
    private const int SCREEN_RES_3X5 = 2100;
    private const int SCREEN_RES_9X16 = 2272;
    private const int SCREEN_RES_10X16 = 2000;

    private static int? CALCULATED_SCREEN_HEIGHT = null;

    public static float GetOrthoSize(int height, float gameFieldHeight)
    {
        if (!CALCULATED_SCREEN_HEIGHT.HasValue)
        {
            float aspectRatio = ((float)Screen.width) / Screen.height;
            float delta1 = Mathf.Abs(aspectRatio - SCREEN_2X3);
            float delta2 = Mathf.Abs(aspectRatio - SCREEN_3X4);
            float delta3 = Mathf.Abs(aspectRatio - SCREEN_3X5);
            float delta4 = Mathf.Abs(aspectRatio - SCREEN_9X16);
            float delta5 = Mathf.Abs(aspectRatio - SCREEN_10X16);

            // When two deltas are equal, the earlier branch in the if chain wins.
            float smallestDelta = Mathf.Min(delta1, delta2, delta3, delta4, delta5);

            if (smallestDelta == delta1)
            {
                CALCULATED_SCREEN_HEIGHT = SCREEN_RES_2X3;
            }
            else if (smallestDelta == delta2)
            {
                CALCULATED_SCREEN_HEIGHT = SCREEN_RES_3X4;
            }
            else if (smallestDelta == delta3)
            {
                CALCULATED_SCREEN_HEIGHT = SCREEN_RES_3X5;
            }
            else if (smallestDelta == delta4)
            {
                CALCULATED_SCREEN_HEIGHT = SCREEN_RES_9X16;
            }
            else if (smallestDelta == delta5)
            {
                CALCULATED_SCREEN_HEIGHT = SCREEN_RES_10X16;
            }
        }


        // For example, a 1080x1920 screen gives 0.5625, the 9:16 entry, so the reference height is
        // 2272. With height 10 and field height 2000, the result is 10 * 0.5 * 2272 / 2000 = 5.68.
        float result = height * 0.5f;
        result *= CALCULATED_SCREEN_HEIGHT.Value;
        result /= gameFieldHeight;

        Debug.Log("WIDTH:!!! " + height);
        Debug.Log("SCREENWIDTH:!!! " + Screen.height);
        Debug.Log("GAMEFIELDWIDTH:!!! " + gameFieldHeight);

        Debug.Log("RESULT:!!! " + result);

        return result;
    }
}
