/*
 * Roulette callbacks; a respin request passes the listener a completion callback that takes a
 * bool, and items ask the listener for a target position by item type.
 */
using System;


	public interface IRouletteListener 
	{
		void OnRoulleteClosed ();
		void OnRespinRequest(Roullete roullete, Action<bool> completeDelegate);
		void OnItemAdded(RoulleteItem item);
		void RoulleteOnMove ();
		void RoulleteStoped();
		UnityEngine.Vector3 GetMovePositionForRoulleteItem(RoulleteItem.ItemType itemType);
	}
