/*
 * Exposes whether notifications are enabled and the remote token.
 */
using UnityEngine;


	public interface INotificationState
	{
		bool isNotificationEnabled  { get; }
		string remoteToken  { get; }
	}
