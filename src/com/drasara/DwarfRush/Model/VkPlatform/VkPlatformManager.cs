/*
 * A process-wide singleton created by Initialise. Its constructor adds an AndroidVkPlatform
 * component to a new GameObject that survives scene loads. It relays that component's answers
 * through OnPlatformAnswerCome. SetBaseParameters and Show forward to the component, or log a
 * warning when none exists.
 */
using System;
using UnityEngine;

namespace Com.Drasara.DwarfRush.Model.VkPlatform
{
	internal class VkPlatformManager
	{
		public static VkPlatformManager Instance { get; private set; }

		private IVkPlatform _platform;

		public event VkPlatformDelegate OnPlatformAnswerCome;

		private VkPlatformManager()
		{
			CreatePlatform<AndroidVkPlatform>();
		}

		public static void Initialise()
		{
			// Repeated calls keep the first instance.
			if (Instance == null)
			{
				Instance = new VkPlatformManager();
			}
		}

		private bool IsCurrentPlatformSupported
		{
			get { return _platform != null; }
		}

		private void CreatePlatform<PlatformT>() where PlatformT : IVkPlatform
		{
			Type platformType = typeof(PlatformT);
            
			// The component is added through the GameObject constructor, and the object is named
			// after the component type.
			GameObject guiManagerFSM = new GameObject(platformType.Name, platformType);
		    _platform = guiManagerFSM.GetComponent<IVkPlatform>();
            
			UnityEngine.Object.DontDestroyOnLoad(guiManagerFSM);
            
			_platform.AnswerComeEvent += OnPlatformAnswerComeEvent;
		}

		private void OnPlatformAnswerComeEvent(VKPlatformAnswer answer)
		{
			// With no subscribers, the answer is dropped.
			if (OnPlatformAnswerCome != null)
			{
				OnPlatformAnswerCome(answer);
			}
		}

		public void SetBaseParameters(VkPlatformBaseParams baseParams)
		{
			if (!IsCurrentPlatformSupported)
			{
				ShowUnsupportedMessage();
				return;
			}

			_platform.SetBaseParameters(baseParams);
		}

		public void Show()
		{
			if (!IsCurrentPlatformSupported)
			{
				ShowUnsupportedMessage();
				return;
			}

			_platform.Show();
		}

		private void ShowUnsupportedMessage ()
		{
			Debug.LogWarning ("VkPlatform. Sorry, current platform is not supported");
		}
	}
}
