/*
 * Shows and hides a purchase loader by animation, ignoring calls that repeat the current state.
 * Enabling activates the object and plays the show clip. Disabling plays the hide clip and
 * deactivates the object afterwards unless it was re-enabled meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PurshareLoaderController : MonoBehaviour  
{
	public Animation anim;
	public string showLoaderAnimationName;
	public string hideLoaderAnimationName;
	
	private bool mIsEnabled = false;
	
	public void SetEnabled(bool isEnabled)
	{
		if(mIsEnabled == isEnabled) return;
		
		mIsEnabled = isEnabled;
		
		if(mIsEnabled)
		{
			gameObject.SetActive(true);
			StartCoroutine(OnEnabling());
		}
		else
		{
			// An already inactive loader needs no hide clip.
			if (!gameObject.activeSelf) return;
			
			StartCoroutine(OnDisabling());
		}
	}
	
	private IEnumerator OnEnabling()
	{
		anim.Play(showLoaderAnimationName);
		while (mIsEnabled && anim.IsPlaying(showLoaderAnimationName))
		{
			yield return 0;
		}
	}

	private IEnumerator OnDisabling()
	{
		anim.Play(hideLoaderAnimationName);
		while (!mIsEnabled && anim.IsPlaying(hideLoaderAnimationName))
		{
			yield return 0;
		}
		if (!mIsEnabled)
		{
			gameObject.SetActive(false);
		}
	}
}
