/*
 * Holds a level number as a string; OnGUI does nothing.
 */
using UnityEngine;

public class LevelChooser : MonoBehaviour {
    public string levelNumber;

    void OnGUI() {
    }
}
