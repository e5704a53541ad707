/*
 * Contract for a VK platform bridge: it takes base parameters, can be shown, and reports answers
 * through an event.
 */
using UnityEngine;
using DalroNix;


namespace Com.Drasara.DwarfRush.Model.VkPlatform
{
	public delegate void VkPlatformDelegate(VKPlatformAnswer answer);

	public interface IVkPlatform
	{
		event VkPlatformDelegate AnswerComeEvent;
		void SetBaseParameters (VkPlatformBaseParams baseParams);
		void Show();
	}
}
