/*
 * Plays one combination sound per frame, chosen by match size, where a larger match overrides a
 * smaller one. The flags record which sources started since this component's last Update, which
 * clears them.
 */
using UnityEngine;

public class CombinationAudioController : MonoBehaviour 
{
    public AudioSource threeGemSource;
    public AudioSource fourGemSource;
    public AudioSource fiveGemSource;

    private bool mThreeSourceActivated = false;
    private bool mFourSourceActivated = false;
    private bool mFiveSourceActivated = false;

    void Update()
    {
        mThreeSourceActivated = false;
        mFourSourceActivated = false;
        mFiveSourceActivated = false;
    }

    public void OnUnitedGems(int combinationCount)
    {
        // Sizes below 3 play nothing.
        if (combinationCount == 3)
        {

            // Blocked once any combination sound has started in this frame.
            if (!mThreeSourceActivated && !mFourSourceActivated && !mFiveSourceActivated)
            {
                mThreeSourceActivated = true;
                SoundManager.instance.Play(threeGemSource);
            }
        }
        else if (combinationCount == 4)
        {
            if (!mFourSourceActivated && !mFiveSourceActivated)
            {
                // A 4-match in the same frame cuts off a 3-match sound that already started.
                if (mThreeSourceActivated)
                    threeGemSource.Stop();

                mFourSourceActivated = true;
                SoundManager.instance.Play(fourGemSource);
            }
        }
        else if (combinationCount >= 5)
        {
            // For example, a 3 then a 5 in one frame plays the 3 sound, stops it, then plays the 5
            // sound. A later 4 in that frame is ignored.
            if (!mFiveSourceActivated)
            {
                if (mThreeSourceActivated)
                    threeGemSource.Stop();

                if (mFourSourceActivated)
                    fourGemSource.Stop();

                mFiveSourceActivated = true;
                // An earlier 5 sound that is still playing is not restarted.
                if (!fiveGemSource.isPlaying)
                    SoundManager.instance.Play(fiveGemSource);
            }
        }
    }

}
