/*
 * Social network kinds, with Undefined as zero, and a login callback that names the network.
 */
using UnityEngine;

	public enum SocialNetworkType : byte
	{
		Undefined = 0,
		Facebook = 1,
		VK = 2
	}

	public interface ISocialNetworkAdapterListener
	{
		void OnUserLoggedIn(SocialNetworkType  networkType);
	}
