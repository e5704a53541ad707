/*
 * Forwards the platform calls to native functions linked into the iOS player, passing strings
 * unchanged.
 */
using System.Runtime.InteropServices;

namespace Com.Drasara.DwarfRush.Model.VkPlatform
{
    internal class IOsVkPlatform : BaseVkPlatform
    {
		protected override void OnAwake() {}

        protected override void SetUnityCallback(string goName, string methodName)
        {
            vkp_setUnityCallback(goName, methodName);
        }

        protected override void SendBaseParameters(string parameters)
        {
            vkp_sendBaseParameters(parameters);
        }

        public override void Show()
        {
            vkp_show();
        }

        /// <summary>
        /// "__Internal" resolves these functions from code statically linked into the app binary
        /// rather than from a separate library.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void vkp_setUnityCallback(string goName, string methodName);

        [DllImport("__Internal")]
        private static extern void vkp_sendBaseParameters(string parameters);

        [DllImport("__Internal")]
        private static extern void vkp_show();
    }
}
