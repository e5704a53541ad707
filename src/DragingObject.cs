/*
 * Forwards press, release and drag events to the reciever object as OnMouseDown, OnMouseUp and
 * OnMouseDrag messages. Nothing is sent while reciever is null.
 */
using UnityEngine;

public class DragingObject : MonoBehaviour {
	public GameObject reciever;

	void OnPress(bool isDown) {
		if(isDown) {
			OnMouseDown();
		} else {
			OnMouseUp();
		}
	}

	void OnDrag(Vector2 delta) {
		OnMouseDrag();
	}

	void OnMouseDown() {
		if(reciever != null) {
			reciever.SendMessage("OnMouseDown");
		}
	}

	void OnMouseDrag() {
		if(reciever != null) {
			reciever.SendMessage("OnMouseDrag");
		}
	}

	void OnMouseUp() {
		if(reciever != null) {
			reciever.SendMessage("OnMouseUp");
		}
	}
}
