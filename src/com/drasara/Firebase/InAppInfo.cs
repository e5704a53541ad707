namespace Com.Drasara.Firebase
{
    /// <summary>
    /// Purchase reported to analytics: the real-money value of what was bought.
    /// </summary>
    public class InAppInfo
    {
        public readonly float equivalent;

        public InAppInfo(float equivalent)
        {
            this.equivalent = equivalent;
        }
    }
}
