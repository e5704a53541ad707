/*
 * Wraps the spell list shown during a spell reward. Show and Hide play the named animations, and
 * isBusy is true while either plays so callers can wait on it. GetPositionForSpell gives the world
 * position of a spell's entry as a flight target. UpdateView registers this object with
 * PlayerManager as a state listener; of the listener events, only spell updates do anything.
 */
using System;
using UnityEngine;

public class RoulleteSpellListController : MonoBehaviour, IPlayerStateListener
{
	public string showAnimationName;
	public string hideAnimationName;
	public Animation cachedAnimation;
	public SpellListUIController spellListController;
	GameObject _cachedGameObject;
	
	public GameObject cachedGameObject
	{
		get
		{
			if (_cachedGameObject == null)
			{
				_cachedGameObject = gameObject;
			}
			return _cachedGameObject;
		}
	}
	
	public bool isBusy
	{
		get
		{
			bool result = GetComponent<Animation>().IsPlaying(showAnimationName) || GetComponent<Animation>().IsPlaying(hideAnimationName);
			return result;
		}
	}
	
	public void UpdateView()
	{
		PlayerManager.instance.AddStateListener(this);
		spellListController.UpdateView();
	}
	
	// Use this for initialization
	void Start () 
	{
		if (cachedAnimation == null)
			cachedAnimation = GetComponent<Animation>();
	}
	
	public void Show()
	{
		// The object is activated first if needed. Hide leaves it active, so callers deactivate it
		// after waiting on isBusy.
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		
		GetComponent<Animation>().Play(showAnimationName);
	}
	
	public void Hide()
	{
		GetComponent<Animation>().Play(hideAnimationName);
	}
	
	public Vector3 GetPositionForSpell(int spellId)
	{
		// The first entry with a model matching spellId wins. Returns Vector3.zero when none
		// matches.
		Vector3 pos = Vector3.zero;
		foreach (SpellUIController tmpSuic in spellListController.spellsUIC)
		{
			if (tmpSuic == null || tmpSuic.model == null || tmpSuic.model.id != spellId)
				continue;
			
			pos = tmpSuic.transform.position;
			break;
		}
		return pos;
	}
	
	#region IPlayerStateListener
	public void OnIslandOpened(Island island, bool justOpened) {}
	public void OnLevelOpened() {}
	public void OnLevelCompleted(int levelID, int completeTryCount) {}
	public void OnUpdateLiveTime() {}
	public void OnLivesUpdated() {}
	public void OnMoneyUpdated() {}
	public void OnUpdateRoulleteTimerEvent(DateTime newRoulleteCreateTime){}
	public void OnRoulleteOpenEvent(){}
	
    public void OnSpellUpdatedEvent(int spellId)
	{
		// Every matching entry is refreshed, not only the first.
		foreach (SpellUIController tmpSuic in spellListController.spellsUIC)
		{
			if (tmpSuic == null || tmpSuic.model == null || tmpSuic.model.id != spellId)
				continue;

			tmpSuic.UpdateView();
		}
	}
	#endregion
}
