/*
 * Receives string messages, most of them JSON, and passes them on to registered listeners.
 * Purchase outcomes, price lookups and code events become SQBAResult objects or raw strings for
 * purchase listeners; token updates go to token listeners; push messages are forwarded to
 * SQBA.OnGotPush. Listeners are called in the order they were added, and adding or removing one
 * from inside a callback alters the list mid-enumeration, which the LinkedList enumerator rejects
 * with an exception.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace com.drasara.sqba
{
	public abstract class AbstractSQBA : MonoBehaviour {
		/// <summary>
		/// Subclasses assign this; OnFBPostSuccess and OnFBPostCancel invoke it with true or false
		/// and then clear it, so a repeated notification does nothing.
		/// </summary>
		protected Action<bool> mFBCallback;

		private LinkedList<ISQBAPurshareListener> mPurshareListeners = new LinkedList<ISQBAPurshareListener>();
		private LinkedList<ISQBATokenListener> mTokenListeners = new LinkedList<ISQBATokenListener>();
		public void AddPurshareListener (ISQBAPurshareListener listener)
		{
			// Null and already-registered listeners are skipped, so a listener gets each event
			// once.
			if (listener != null && !mPurshareListeners.Contains(listener))
				mPurshareListeners.AddLast(listener);
		}
		
		public void RemovePurshareListener (ISQBAPurshareListener listener)
		{
			// Removing a listener that was never added just leaves the list unchanged.
			mPurshareListeners.Remove(listener);
		}
		
		
		public void AddTokenListener (ISQBATokenListener listener)
		{
			if (listener != null && !mTokenListeners.Contains(listener))
				mTokenListeners.AddLast(listener);
		}
		
		public void RemoveTokenListener (ISQBATokenListener listener)
		{
			mTokenListeners.Remove(listener);
		}
		
		public void OnGotPush (string push)
		{
			SQBA.OnGotPush(push);
		}
		
		public void OnPurshareSuccess (string msg)
		{
			Debug.Log("UNITY_SQBA: PurshareSuccess");
			var sqbaResult = new SQBAResult();
			// Success, failure and cancel all put the "iap" field into text; only failure also
			// fills error.
			sqbaResult.purshareType = SQBAResult.PurshareEnum.PurshareSuccess;
			var root = SimpleJSON.JSON.Parse(msg);
			sqbaResult.text = root ["iap"];
			
			foreach (var listener in mPurshareListeners)
			{
				listener.OnPurshareCallback(sqbaResult);
			}
		}
		
		public void OnPurshareFailed (string msg)
		{
			Debug.Log("UNITY_SQBA: Purshare failed");
			Debug.Log("UNITY_SQBA: Mess: " + msg);
			
			var root = SimpleJSON.JSON.Parse(msg);
			string iap = root ["iap"];
			string error = root ["error"];
			
			var sqbaResult = new SQBAResult();
			sqbaResult.purshareType = SQBAResult.PurshareEnum.PurshareError;
			sqbaResult.text = iap;
			sqbaResult.error = error;
			
			foreach (var purshareCallback in mPurshareListeners)
			{
				purshareCallback.OnPurshareCallback(sqbaResult);
			}
		}
		
		public void OnPurshareCanceled (string msg)
		{
			Debug.Log("UNITY_SQBA: Purshare canceled");
			var sqbaResult = new SQBAResult();
			sqbaResult.purshareType = SQBAResult.PurshareEnum.PurshareCanceled;
			var root = SimpleJSON.JSON.Parse(msg);
			sqbaResult.text = root ["iap"];
			
			foreach (var listener in mPurshareListeners)
			{
				listener.OnPurshareCallback(sqbaResult);
			}
		}

		public void OnPricesGetSuccess (string msg)
		{
			Debug.Log("UNITY_SQBA: Prices get success");
			Debug.Log(msg);
			
			var sqbaResult = new SQBAResult();
			// The price reply is passed on unparsed as text, and purshareType keeps its default
			// value.
			sqbaResult.text = msg;
			
			foreach (var listener in mPurshareListeners)
			{
				listener.OnGetPricesCallback(sqbaResult);
			}
		}
		
		public void OnPricesGetFail (string msg)
		{
			Debug.Log("UNITY_SQBA: Prices get fail");
			Debug.Log(msg);
			var root = SimpleJSON.JSON.Parse(msg);
			var sqbaResult = new SQBAResult();
			// On a price failure only error is set, so listeners can tell the two cases apart by
			// whether text is null.
			sqbaResult.error = root ["error"].ToString();
			
			foreach (var listener in mPurshareListeners)
			{
				listener.OnGetPricesCallback(sqbaResult);
			}
		}
		
		public void OnCodeReceived (string msg)
		{
			Debug.Log(msg);
			foreach (var listener in mPurshareListeners)
			{
				// The code message is forwarded as is, without JSON parsing.
				listener.OnPriseCodeGiving(msg);
			}
		}
		
		public void OnCodeError (string msg)
		{
			foreach (var listener in mPurshareListeners)
			{
				listener.OnPriseCodeError(msg);
			}
		}
		
		public void OnGCLoginSuccess ()
		{
			
		}
		
		public void OnGCLoginError ()
		{
			
		}
		
		
		public void OnTokenUpdate (string answer)
		{
			var root = SimpleJSON.JSON.Parse(answer);
			var token = (string)root ["token"];
			
			Debug.Log("OnTokenUpdate");
			
			// The token is taken from the JSON "token" field here, while OnTokenUpdateEvent can be
			// called directly with a bare token string.
			OnTokenUpdateEvent(token);
		}
		
		public void OnTokenUpdateEvent (string token)
		{
			
			Debug.Log("OnTokenUpdateEvent");
			
			foreach (var listener in mTokenListeners)
			{
				listener.OnTokenUpdate(token);
			}
		}
		
		public void OnFBPostSuccess ()
		{
			if (mFBCallback != null)
				mFBCallback(true);
			
			// Clearing after the call makes the callback single-use.
			mFBCallback = null;
		}
		
		public void OnFBPostCancel ()
		{
			if (mFBCallback != null)
				mFBCallback(false);
			
			mFBCallback = null;
		}

	}
}
