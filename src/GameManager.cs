/*
 * Drives a match-three level in Unity. Awake creates the GameState and Start prepares the level:
 * it counts special cells, applies level conditions and pushes the starting steps or time, score
 * and destroy goals to listeners. Update waits for canStart, ticks the delegate once, and then
 * hands each frame to the base manager. The class also applies selected spells, grants bought or
 * ad-rewarded extra moves or time, and reports the result to PlayerManager at game end.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MatchThreeManager
{
	
	public static float TIME_TO_CLOSE_GAME = 5.0f;
	
	public override bool IsWin 
	{
		get 
		{
			if(State == null)
				return false;
			
			return State.GlobalGameState == GameState.GlobalGameStates.PlayerWin;
		}
	}
	
	private bool mGameStarted = false;
	
	public bool canStart = false;
		
	private bool _isPaused = false;
	
	public bool isPaused
	{
		get
		{
			return _isPaused;
		}
		set
		{
			_isPaused = value;
		}
	}
    
	private void
	Awake()
	{
        State = new GameState();
        // A successful spell later sets this flag to false.
        IsInitialFalling = true;
	}
	
	
	
	
	// Use this for initialization
	private void
	Start()
	{
		PrepareLevel();
	}
	
	// Update is called once per frame
	override
	protected void
	Update()
	{
		if(isPaused)
			return;
		
		// Until canStart is set, frames do nothing. The first frame with it set only ticks the
		// delegate, so base.Update begins on the frame after that.
		if(! this.mGameStarted)
		{
			if(canStart)
			{
				Delegate.Tick(this);
				this.mGameStarted = true;
			}
			return;
		}
		
		base.Update();
	}
	
	private void
	CheckSpecialCells()
	{
		int count = 0;
		
		for(int x = 0; x < State.Field.Width; ++x)
		{
			
			for(int y = 0; y < State.Field.Height; ++y)
			{
				Cell[] cells = State.Field.GetCells(new GamePoint(x, y));
				
				foreach(Cell c in cells)
				{
					if(c == null)
						continue;
					
					// The first cell of a type stores 1 and later ones increment it. The start
					// count is overwritten with the same value, so after the scan both
					// dictionaries agree for every type seen.
					if(! State.cellCountOnFieldByType.TryGetValue(c.cellType, out count))
						count = 1;
					else
						count ++;
					
					State.cellCountOnFieldByType[c.cellType] = count;
					State.cellStartCountByType[c.cellType] = count;
					
					switch(c.cellType)
					{
						case Cell.CellType.Lava:
							State.LavaCells.Add(c as LavaCell);
							break;
						
						case Cell.CellType.Jumper:
							(c as Jumper).GenerateColor(State.gemsColorCount);
							State.JumperCells.Add(c as Jumper);
						
							break;
						case Cell.CellType.StartCell:
							State.StartCells.Add(c as StartCell);						
							break;
					}
					
					// Every non-null cell is reported, including types the switch above does not
					// handle.
					Delegate.SpecialCellAdded(c);
				}
			}
		}
	}
	
	private void
	PrepareLevel()
	{
		State.Level = new Level(State.Field.Level);
		
		// The delegate is bound to this manager before CheckSpecialCells sends it SpecialCellAdded
		// calls.
		Delegate.gameManager = this;
		
		CheckSpecialCells();
		
		// With no conditions, only the level-loaded event fires, and steps, time, score and
		// destroy missions are never announced.
		if(State.Level.conditions == null)
		{
			OnLevelLoaded();
			return;
		}
		
		for(int i = 0; i < State.Level.conditions.Length; i++)
		{
			if(State.Level.conditions[i] == null)
				continue;
			
			// Conditions configure this manager first, so the step or time choice below sees their
			// settings.
			State.Level.conditions[i].PrepareGameManager(this);
		}
		
		if(this.IsStepsEnabled)
			OnUpdateSteps(this.StepCount);
		else if(this.IsTimeEnabled)
			OnUpdateTime(this.TimeToEnd);
			
		OnUpdateScore(this.Score);
		
		OnCanBuyStepsEvent(CanBuyStep(false));
		
		OnLevelLoaded();
		
        OnPrepareDestroyMissions();
	}
    private void OnPrepareDestroyMissions()
    {
        if (State == null || State.Level == null)
            return;
        var conditions = State.Level.necessaryConditions;

        if (conditions == null)
            return;


        int startCount;
        foreach (var cond in conditions)
        {
            if (cond == null)
                continue;
            var destroyContition = cond as DestroyCellCondition;
            if( destroyContition == null)
                continue;
            // A cell type absent from the field leaves startCount at its default of 0.
            State.cellStartCountByType.TryGetValue(destroyContition.cellType, out startCount);
            OnUpdateCondition(startCount, 0, destroyContition.type);

        }
    }
	public override bool 
	TickByGemsSelection(params Gem[] gems)
	{
    	// Without a selected spell, the gems are ignored and input is left unchanged.
    	if(State.MainPlayer.selectedSpell == null)
			return false;
		
		// Input stays blocked while the spell resolves. Every failing path reopens it, and success
		// leaves it closed.
		State.CanMoveNow = false;
		
		Gem g1 = null, g2 = null;
		
		// Listeners hear that the spell is unselected before activation, whether or not it then
		// succeeds.
		OnSpellUnselected();
		
		switch(State.MainPlayer.selectedSpell.ActivateParameters)
		{
			case Spell.SpellActivateParams.NeedOneGem:
				// Too few or null gems reopen input and return false.
				if(gems.Length < 1 || (g1 = gems[0]) == null)
				{
					State.CanMoveNow = true;
		  			return false;
				}
				
				if(State.MainPlayer.selectedSpell.Activate(this, g1))
				{
					IsInitialFalling = false;
					State.MainPlayer.activatedSpell.Add(State.MainPlayer.selectedSpell);
					
					State.MainPlayer.selectedSpell = null;
					
			        // A spell costs a move: the stone-gem countdown drops and StepCount is
			        // decremented but clamped, so 5 becomes 4 and 0 stays 0.
			        stepCountToNextStoneGem--;
			        
					StepCount = (--StepCount) < 0 ? 0 : StepCount;
					if(IsStepsEnabled)
					    OnUpdateSteps(this.StepCount);
					
					return true;
				}
				State.CanMoveNow = true;
				return false;

			case Spell.SpellActivateParams.NeedTwoGems:
				if(gems.Length < 2 || (g1 = gems[0]) == null || (g2 = gems[1]) == null)
				{
					State.CanMoveNow = true;
		  			return false;
				}
	
				if(State.MainPlayer.selectedSpell.Activate(this, g1, g2))
				{
					IsInitialFalling = false;
					State.MainPlayer.activatedSpell.Add(State.MainPlayer.selectedSpell);
					
					State.MainPlayer.selectedSpell = null;
					
			        stepCountToNextStoneGem--;
					StepCount = (--StepCount) < 0 ? 0 : StepCount;
					if(IsStepsEnabled)
					    OnUpdateSteps(this.StepCount);
					
					return true;
				}
				State.CanMoveNow = true;
				return false;
		}
		
		// Spell kinds needing other parameters fail here, and input is reopened.
		State.CanMoveNow = true;
		return false;
	}
	
	private
	LinkedList<Gem> 
	GetGems(int[] gemsID)
	{		
		LinkedList<Gem> gems = new LinkedList<Gem>();
		
		Gem buffer;
		foreach(int id in gemsID)
		{
			// Unknown ids are skipped, so the result can be shorter than gemsID, and it keeps the
			// order of the ids.
			if(State.GemsDictionary.TryGetValue(id, out buffer))
				gems.AddLast(buffer);
		}
		
		return gems;
	}
	
    public void
    DisableMove()
    {
        State.CanMoveNow = false;
    }
	
	public int[] GetStarsRequiredValue()
	{
		// Returns null without conditions. Otherwise it returns the power of each star condition
		// in condition order, truncated to int.
		if(State == null || State.Level == null || State.Level.conditions == null)
			return null;
		
		List<int> result = new List<int>();
		
		for(int i = 0; i < State.Level.conditions.Length; i++)
		{
			if(State.Level.conditions[i] == null || ! State.Level.conditions[i].isStarCondition)
				continue;
			
			result.Add((int)State.Level.conditions[i].power);
		}
		
		return result.ToArray();
	}
	
	public void
	AddExtraMoves()
	{		
		// The purchase is counted before CanBuyStep is asked, so listeners learn whether another
		// purchase is allowed after this one.
		this.State.StepsBuyingCount++;
		
		this.OnCanBuyStepsEvent(CanBuyStep(false));
	
		
		if(this.IsStepsEnabled)
		{
			this.StepCount += Configuration.ADD_MOVES_COUNT;
			this.OnUpdateSteps(this.StepCount);
		}
		else if(this.IsTimeEnabled)
		{
			this.TimeToEnd += Configuration.ADD_TIME_COUNT;
			this.OnUpdateTime(this.TimeToEnd);
		}
		
		// Sets the state back to Game, clears the completed flag and reopens input, so play
		// resumes with the added moves or time.
		State.GlobalGameState = GameState.GlobalGameStates.Game;
			
        IsPlayerCompleteLevel = false;
		
        State.CanMoveNow = true;
	}
	
	public void
	AddAdsExtraMoves()
	{		
		// Follows the same flow as AddExtraMoves but uses a separate counter and the ad-reward
		// amounts.
		this.State.StepsBuyingCountByAds++;
		
		this.OnCanBuyStepsEvent(CanBuyStep(false));
	
		
		if(this.IsStepsEnabled)
		{
			this.StepCount += Configuration.ADD_MOVES_BY_ADS_COUNT;
			this.OnUpdateSteps(this.StepCount);
		}
		else if(this.IsTimeEnabled)
		{
			this.TimeToEnd += Configuration.ADD_BY_ADS_TIME_COUNT;
			this.OnUpdateTime(this.TimeToEnd);
		}
		
		State.GlobalGameState = GameState.GlobalGameStates.Game;
			
        IsPlayerCompleteLevel = false;
		
        State.CanMoveNow = true;
	}
	
	public void OnDeactivateSpellRequest()
	{
		this.State.MainPlayer.selectedSpell = null;
		this.Delegate.ToDefaultState();
		
		OnSpellUnselected();
	}
	
	public void OnGameStart()
	{
		State.OnGameStart();
	}
	
	public void OnMiniGameEnd()
	{
		// Only a running mini-game can be turned into a win here.
		if(State == null || State.GlobalGameState != GameState.GlobalGameStates.MiniGame)
			return;
		
		State.GlobalGameState = GameState.GlobalGameStates.PlayerWin;
	}
	
	override
	public void OnGameEnd()
	{
		// Collected data is sent before the result is reported.
		if(this.Collector != null)
			this.Collector.SendToServer();
		
		switch(State.GlobalGameState)
		{
			case GameState.GlobalGameStates.PlayerWin:
				PlayerManager.instance.LevelEnded(true, State.Level.Id, State.Level.miniIsCompleted, State.Level.starsCollected, this.Score);
				break;
			case GameState.GlobalGameStates.PlayerLoose:
			// Any state other than PlayerWin is reported as a loss with no stars and a score of 0.
			default:
				PlayerManager.instance.LevelEnded(false, State.Level.Id, false, 0, 0);
				break;
		}
				    
		State.OnGameEnd();
	}
}
