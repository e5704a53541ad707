/*
 * Base of the platform bridge. On Awake the subclass sets up its native side, then this
 * GameObject's name and the OnVkPlatformAnswerCome method name are registered as the callback
 * target. Answers arrive as strings, are wrapped in VKPlatformAnswer and raised through
 * AnswerComeEvent, while SetBaseParameters sends the parameters serialised to JSON.
 */
using UnityEngine;

namespace Com.Drasara.DwarfRush.Model.VkPlatform {
	internal abstract class BaseVkPlatform : MonoBehaviour, IVkPlatform {
		public event VkPlatformDelegate AnswerComeEvent;

		private void Awake () {
			this.OnAwake();
			// Must follow OnAwake, since subclasses use what OnAwake set up.
			this.SetUnityCallback(this.gameObject.name, "OnVkPlatformAnswerCome");
		}
		public void SetBaseParameters(VkPlatformBaseParams baseParams) {
			this.SendBaseParameters(baseParams.ToJSON().ToString());
		}
		/// <summary>
		/// Called by name from the native side through the callback registered in Awake, which is
		/// why nothing here calls it; renaming this method or the GameObject stops delivery.
		/// </summary>
		private void OnVkPlatformAnswerCome(string answerStr) {
			VKPlatformAnswer answer = new VKPlatformAnswer(answerStr);
			if(AnswerComeEvent != null) {
				AnswerComeEvent(answer);
			}
		}

		public abstract void Show();

		protected abstract void OnAwake();
		protected abstract void SetUnityCallback(string goName, string methodName);
		protected abstract void SendBaseParameters(string parameters);
	}

}
