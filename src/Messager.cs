/*
 * Sends the message named messageName to reciever whenever SendMess is called.
 */
using UnityEngine;

public class Messager : MonoBehaviour {
	public GameObject reciever;
	public string messageName;

	public void SendMess( ) {
        if ( reciever != null ) {
            reciever.SendMessage( messageName );
        }
    }
}
