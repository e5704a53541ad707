/*
 * Callbacks for when the player lacks money or lives.
 */
using UnityEngine;


	public interface IGlobalEventListener
	{
		void OnNotEnoughMoney();
		void OnNotEnoughLives();
	}
