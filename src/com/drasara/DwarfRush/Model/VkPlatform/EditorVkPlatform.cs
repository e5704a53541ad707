/*
 * Editor implementation of BaseVkPlatform: OnAwake does nothing and the other overrides only log
 * that the call isn't supported.
 */
using UnityEngine;

namespace Com.Drasara.DwarfRush.Model.VkPlatform
{
	internal sealed class EditorVkPlatform : BaseVkPlatform
	{
		protected override void OnAwake() {}

		protected override void SetUnityCallback (string goName, string methodName)
		{
			Debug.Log ("Not supported on editor");
		}

		protected override void SendBaseParameters (string parameters)
		{
			Debug.Log ("Not supported on editor");
		}

		public override void Show()
		{
			Debug.Log ("Not supported on editor");
		}
	}
}
