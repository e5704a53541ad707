// Stand-in for NGUI 2.x's IgnoreTimeScale, the base of UIDraggablePanel; nothing here uses its timing.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
}
