/*
 * Base Unity component that keeps an ordered set of IGameStateListener objects and broadcasts game
 * events to them. Subclasses such as GameManager raise events through the protected On methods.
 * Each of those calls the matching listener method on every registered listener, in registration
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStateSender : MonoBehaviour 
{
	public bool
	AddStateListener(IGameStateListener listener)
	{
		// Duplicates are rejected, so each listener gets an event once, and false means it was
		// already registered.
		if(mStateListeners.Contains(listener))
			return false;
		
		mStateListeners.AddLast(listener);
		
		return true;
	}
	
	public bool
	RemoveStateListener(IGameStateListener listener)
	{
		// Returns false when the listener was not registered.
		return mStateListeners.Remove(listener);
	}
	
	protected
	void
    OnUpdateTime(float timeToEnd)
    {
        // A listener that adds or removes listeners during a broadcast makes the foreach over the
        // LinkedList throw InvalidOperationException.
        foreach(IGameStateListener l in mStateListeners)
			l.OnUpdateTime(timeToEnd);
    }

	protected
	void
    OnUpdateSteps(int stepCount)
    {
        foreach(IGameStateListener l in mStateListeners)
			l.OnUpdateSteps(stepCount);
    }

	protected
	void
    OnUpdateScore(int score)
    {
        foreach(IGameStateListener l in mStateListeners)
			l.OnUpdateScore(score);
    }
	
	protected
	void
    OnPointsCollectedEvent(int collectedScore)
    {
        foreach(IGameStateListener l in mStateListeners)
			l.OnPointsCollected(collectedScore);
    }

	protected
	void
    OnWin()
    {
        foreach(IGameStateListener l in mStateListeners)
			l.OnWin();
    }

	protected
	void
    OnLose(bool canBuySteps, bool canBuyStepsByAds)
    {
        foreach(IGameStateListener l in mStateListeners)
			l.OnLose(canBuySteps, canBuyStepsByAds);
    }

	[System.Obsolete("Use On Update Condition")]
	protected
	void
    OnUpdateThingCount()
    {
        // Broadcasts nothing, and OnUpdateCondition carries this information instead.
        return;
    }
	
	protected
	void
	OnUpdateCondition(float needed, float count, LevelCondition.ConditionType type)
	{
		// At level start, GameManager sends the starting cell count of each destroy goal as
		// needed, with 0 as count.
		foreach(IGameStateListener l in mStateListeners)
			l.OnUpdateCondition(needed, count, type);
	}
	
	protected
	void
	OnSpellSelected(int spellID)
	{
		foreach(IGameStateListener l in mStateListeners)
			l.OnSpellSelected(spellID);
	}
	
	protected
	void
	OnSpellUnselected()
	{
		foreach(IGameStateListener l in mStateListeners)
			l.OnSpellUnselected();
	}
	
	protected
	void
	OnLevelLoaded()
	{
		foreach(IGameStateListener l in mStateListeners)
			l.OnLevelLoaded();
	}

	protected
	void
	OnUniteGemsEvent(int unitedCount)
	{
		foreach(IGameStateListener l in mStateListeners)
			l.OnUniteGems(unitedCount);
	}
	
	protected
	void
	OnLittleTimeLeftEvent()
	{
		foreach(IGameStateListener l in this.mStateListeners)
			l.OnLittleTimeLeft();
	}
	
	protected
	void
	OnBigTimeLeftEvent()
	{
		foreach(IGameStateListener l in this.mStateListeners)
			l.OnBigTimeLeft();
	}

	protected
	void
	OnCanBuyStepsEvent(bool canBuy)
	{
		// GameManager sends CanBuyStep results here after the level loads and after each purchase.
		foreach(IGameStateListener l in this.mStateListeners)
			l.OnCanBuySteps(canBuy);
	}

    protected
    void
    OnTimerStopEvent()
    {
        foreach(IGameStateListener l in this.mStateListeners)
            l.OnTimerStop();
    }
    
    protected void OnSpecialGemExplode()
    {
        foreach(IGameStateListener l in this.mStateListeners)
		{
            l.OnSpecialGemExplode();
		}
    }

    protected
    void OnNeedShowMiniGameConditions()
    {
        foreach(IGameStateListener l in this.mStateListeners)
    	{
            l.OnNeedShowMiniGameConditions();
		}
    }
    protected
    void OnPlayerCompleteLevel()
    {
        foreach(IGameStateListener l in this.mStateListeners)
    	{
            l.OnPLayerCompleteLevel();
		}
    }

	private
	LinkedList<IGameStateListener>	mStateListeners	=	new LinkedList<IGameStateListener>();
}
