/*
 * Shows a share-for-friends prompt whose description is localized by the type of network the
 * player is logged in to. Its share buttons send ShareForFriend with the chosen SocialNetworkType,
 * cancel sends CancelShareForFriend, and the link button opens Configuration.OPEN_LINK_REAL.
 */
using UnityEngine;

public class SocialNetworkShareController : ParentUIController {

	const string SHARE_FOR_FRIEND_EVENT = "ShareForFriend";
	const string CANCEL_SHARE_EVENT = "CancelShareForFriend";
	const string CALL_FRIENDS_PAYWAL_DESC_TEXT = "call_friends_paywall_desc_{0}";

	public TextMesh callFriendsDescTextMesh;

	public TextMesh linkMesh;

	public override void UpdateView(){
		var adapter = SocialNetwork.SocialManager.instance.GetAdapterByType(PlayerManager.instance.state.NetworkLoginedType);
		// With no adapter for the logged-in type, the description keeps whatever text it already
		// had.
		if(adapter == null)
			return;
		// The key is built from the enum member's name, so a VK adapter gives
		// call_friends_paywall_desc_VK.
		callFriendsDescTextMesh.text = LanguageManager.GetLangString(string.Format(CALL_FRIENDS_PAYWAL_DESC_TEXT, adapter.networkType), false);
	}

	void OnShareFBButtonPressed(){
		if(reciever != null)
			reciever.SendMessage(SHARE_FOR_FRIEND_EVENT, SocialNetworkType.Facebook);
	}
	
	void OnShareVKButtonPressed(){
		if(reciever != null)
			reciever.SendMessage(SHARE_FOR_FRIEND_EVENT, SocialNetworkType.VK);
	}

	
	void OnCancelButtonPressed(){
		if(reciever != null)
			reciever.SendMessage(CANCEL_SHARE_EVENT);
	}

	void OnLinkPressed(){
		Application.OpenURL(Configuration.OPEN_LINK_REAL);
	}
}
