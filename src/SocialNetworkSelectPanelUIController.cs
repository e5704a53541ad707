/*
 * Passes the social-network choice to reciever as OnSocialNetworkSelected with
 * SocialNetworkType.VK or Facebook, or sends OnSocialSelectPanelCancelRequest on cancel. Nothing
 * is sent when reciever is null.
 */
using UnityEngine;

public class SocialNetworkSelectPanelUIController : ParentUIController {
	
	void OnVKSocialNetworkSelected(){
		if(reciever != null)
			reciever.SendMessage("OnSocialNetworkSelected", SocialNetworkType.VK);
	}
	
	void OnFBSocialNetworkSelected(){
		if(reciever != null)
			reciever.SendMessage("OnSocialNetworkSelected", SocialNetworkType.Facebook);
	}
	
	void OnCancelButtonSelected(){
		if(reciever != null)
			reciever.SendMessage("OnSocialSelectPanelCancelRequest");
	}
}
