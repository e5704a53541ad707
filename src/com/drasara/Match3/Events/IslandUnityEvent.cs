/*
 * Serializable UnityEvent carrying an Island, so it can be wired in the Inspector.
 */
using UnityEngine.Events;

namespace Com.Drasara.Match3.Events
{
	[System.Serializable]
	public class IslandUnityEvent : UnityEvent<Island>
	{
		
	}
}
