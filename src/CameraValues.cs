/*
 * Holds a serialized array of Vector2 values, with no logic.
 */
using UnityEngine;

public class CameraValues : MonoBehaviour {

    public Vector2[] cameraValues;

}
