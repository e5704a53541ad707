/*
 * Picks a fixed resolution value for the current screen. It compares the width-to-height ratio
 * with five portrait ratios, chooses the nearest one and returns that ratio's value. The choice is
 * cached in a static field for the rest of the run.
 */
using UnityEngine;

public static class OrthoSizeCalculator
{
    private const float SCREEN_2X3 = 2 / 3f;
    private const float SCREEN_3X4 = 3 / 4f;
    private const float SCREEN_3X5 = 3 / 5f;
    private const float SCREEN_9X16 = 9 / 16f;
    private const float SCREEN_10X16 = 10 / 16f;

    private const int SCREEN_RES_2X3 = 960;
    private const int SCREEN_RES_3X4 = 820;
    private const int SCREEN_RES_3X5 = 1050;
    private const int SCREEN_RES_9X16 = 1136;
    private const int SCREEN_RES_10X16 = 1000;

    /// <summary>
    /// Stays null until the first read of OrthoSize. Later screen or orientation changes are not
    /// picked up.
    /// </summary>
    private static int? CALCULATED_SCREEN_RES;

    public static int OrthoSize{
        get {
            int result = 0;

            if(!CALCULATED_SCREEN_RES.HasValue) {
                // Width over height, so portrait screens give ratios below 1. For example,
                // 1080x1920 gives 0.5625, which equals 9/16 and selects 1136, and 1536x2048 gives
                // 0.75 and selects 820.
                float screenRatio = (float)Screen.width / Screen.height;

                float diff_2x3 = Mathf.Abs(screenRatio - SCREEN_2X3);
                float diff_3x4 = Mathf.Abs(screenRatio - SCREEN_3X4);
                float diff_3x5 = Mathf.Abs(screenRatio - SCREEN_3X5);
                float diff_9x16 = Mathf.Abs(screenRatio - SCREEN_9X16);
                float diff_10x16 = Mathf.Abs(screenRatio - SCREEN_10X16);

                float minimalManeuver = Mathf.Min(diff_2x3, diff_3x4, diff_3x5, diff_9x16, diff_10x16);

                // The chain checks in declaration order, so on an exact tie the earlier ratio
                // wins.
                if(minimalManeuver == diff_2x3)
                    CALCULATED_SCREEN_RES = SCREEN_RES_2X3;
                else if(minimalManeuver == diff_3x4)
                    CALCULATED_SCREEN_RES = SCREEN_RES_3X4;
                else if(minimalManeuver == diff_3x5)
                    CALCULATED_SCREEN_RES = SCREEN_RES_3X5;
                else if(minimalManeuver == diff_9x16)
                    CALCULATED_SCREEN_RES = SCREEN_RES_9X16;
                else if(minimalManeuver == diff_10x16)
                    CALCULATED_SCREEN_RES = SCREEN_RES_10X16;

                Debug.Log(string.Format("SELECTED SCREEN RATIO = {0}", screenRatio));
            }

            result = CALCULATED_SCREEN_RES.Value;
            // Logs on every read, not only on the first.
            Debug.Log(string.Format("SELECTED SCREEN RES = {0}", result));
            return result;
        }
    }
}
