/*
 * Keeps the TextMesh color equal to the color field and rewrites it on any frame where the two
 * differ. Awake and Start first copy the mesh's current color into the field, which replaces any
 * value set earlier.
 */
using UnityEngine;

public class TextMeshColorer : TextMeshExtender {
	public Color color;
	
	protected sealed override void Awake() {
		base.Awake();
		color = TextMesh.color;
	}
	
	protected sealed override void Start() {
		base.Start();
		color = TextMesh.color;
	}
	
	protected sealed override void Update() {
		base.Update();

		if(TextMesh.color.Equals(color) == false) {
			TextMesh.color = color;
		}
	}
}
