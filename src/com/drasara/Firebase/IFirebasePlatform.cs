using UnityEngine;



namespace Com.Drasara.Firebase
{
	/// <summary>
	/// Firebase platform.
	/// </summary>
	internal interface IFirebasePlatform 
	{
		/// <summary>
		/// Internal, so only this assembly can report purchases through it.
		/// </summary>
		void OnPurchase (InAppInfo info);
	}
}
