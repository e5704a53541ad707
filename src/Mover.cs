/*
 * Moves a transform toward movePosition at speed units per second on x and on y separately, in
 * local or world space, and disables itself on arrival. Awake sets the target to the current
 * position. Nothing moves until movePosition changes and the component is enabled again.
 */
using UnityEngine;

public class Mover : MonoBehaviour {
	public enum MoveMode : byte {
		local,
		global
	}
	
	public MoveMode moveMode;
	public Transform moveTransform;
	
	public Vector3 movePosition;
	public float speed = 1;
	
	void Awake() {
		if(moveTransform == null) {
			moveTransform = transform;
		}
		
		movePosition = moveMode == MoveMode.local ? moveTransform.localPosition : moveTransform.position;
	}
	
	void Update() {
		Vector3 currentPosition = moveMode == MoveMode.local ? moveTransform.localPosition : moveTransform.position;

		// Only x and y are compared; z is carried over from the current position.
		if(currentPosition.x == movePosition.x && currentPosition.y == movePosition.y) {
			enabled = false;
			return;
		}

		bool isMoveToRightSide = movePosition.x - currentPosition.x >= 0;
		bool isMoveToUpSide = movePosition.y - currentPosition.y >= 0;

		Vector3 nextPosition = currentPosition;
		nextPosition.x = currentPosition.x + Time.deltaTime * speed * (isMoveToRightSide ? 1 : -1);
		nextPosition.y = currentPosition.y + Time.deltaTime * speed * (isMoveToUpSide ? 1 : -1);

		// Each axis is clamped so it stops exactly on the target. Example: at speed 1 from (0,0)
		// to (3,1), y arrives after 1 second and x after 3, so the path bends.
		nextPosition.x = isMoveToRightSide ? (nextPosition.x > movePosition.x ? movePosition.x : nextPosition.x) : (nextPosition.x < movePosition.x ? movePosition.x : nextPosition.x);
		nextPosition.y = isMoveToUpSide ? (nextPosition.y > movePosition.y ? movePosition.y : nextPosition.y) : (nextPosition.y < movePosition.y ? movePosition.y : nextPosition.y);

		if(moveMode == MoveMode.local) {
			moveTransform.localPosition = nextPosition;
		} else {
			moveTransform.position = nextPosition;
		}
	}
}
