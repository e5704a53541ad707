/*
 * Android side of the platform bridge. OnAwake looks up the Java connector class and fetches its
 * shared instance through getInstance, and each override forwards its arguments to the matching
 * Java method on that instance. OnAwake must run before the other calls, since they all use
 * connectorInstance.
 */
using UnityEngine;

namespace Com.Drasara.DwarfRush.Model.VkPlatform {
	internal sealed class AndroidVkPlatform : BaseVkPlatform {
		private AndroidJavaObject connectorInstance;

		protected override void OnAwake() {
			AndroidJavaClass connector = new AndroidJavaClass("com.drasara.vkSocialPlatform.VkSocialUnityConnector");
			connectorInstance = connector.CallStatic<AndroidJavaObject>("getInstance");
		}
		protected override void SetUnityCallback(string goName, string methodName) {
			connectorInstance.Call("setUnityCallback", goName, methodName);
		}
		protected override void SendBaseParameters(string parameters) {
			connectorInstance.Call("setBaseParameters", parameters);
		}
		public override void Show() {
			connectorInstance.Call("show");
		}
	}
}
