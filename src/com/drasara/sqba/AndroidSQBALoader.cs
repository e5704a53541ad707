namespace com.drasara.sqba
{
    /// <summary>
    /// Loader that SQBA.Init adds: hands SQBA the Android bridge, a component on the plugin's
    /// GameObject so the native answers (UnitySendMessage to "UnitySQBAPlugin") reach it.
    /// </summary>
    internal class AndroidSQBALoader : SQBA.CompiledLoader
    {
        protected override ISQBA sqba
        {
            get
            {
                return SQBAComponentFactory.GetComponent<AndroidSQBA>();
            }
        }
    }
}
