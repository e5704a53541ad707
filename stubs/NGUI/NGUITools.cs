// Stand-in for NGUI 2.x's NGUITools: only the sound volume that NGUI's own sounds would play at (none here).
public static class NGUITools
{
    static float mSoundVolume = 1f;

    public static float soundVolume
    {
        get { return mSoundVolume; }
        set { mSoundVolume = value; }
    }
}
