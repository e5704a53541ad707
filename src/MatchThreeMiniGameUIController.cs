/*
 * Runs the mini-game screen's HUD, listening to both game-state and player-state events to update
 * steps, lives and money. Bonus gems fly to the money, energy or spell area; while a money or
 * energy gem is in flight the HUD shows the value from before it, and its arrival callback updates
 * the display. Spell choice, confirmation and purchase run through block and unblock calls on
 * EventManager around the spell message animations; PrepareForGame registers the listeners and
 * CloseGameAfterTime removes the player listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchThreeMiniGameUIController : ParentUIController, IGameStateListener, IPlayerStateListener
{
	public Transform fieldCenterTransform;
	public SpellListUIController spellListController;
	public SpellUsageDescUIController spellUsageDescUIController;
	public SpellUsageInfoUIController spellUsageInfoController;
	public TextMesh stepCountMesh;
	public Transform moneyDropTransform;
	public Transform energyDropTransform;
	public TextMesh moneyMesh;
	public Vector2 fieldSize = new Vector2(1104, 1104);
	public UISprite[] energy;
    public string energyEnabledSpriteName;
    public string energyDisabledSpriteName;

    /// <summary>
    /// Lives shown before the last UpdateLives call, kept so an energy gem can roll the display
    /// back until it lands.
    /// </summary>
    private int mPreviousLives = 0;
    private int mCurrentLives;
	#region Animation Strings
	[Header("Animations")]
	public string DefaultShowName;
	public string DefaultHideName;
	public string SwitchShowName;
	public string SwitchHideName;
	public string SpellMessageShowName;
	public string SpellMessageHideName;
	#endregion

	/// <summary>
	/// Number of gems flying to the top panel: raised when a flight starts and lowered in its
	/// arrival callback.
	/// </summary>
	private int topPanelGemsCount = 0;
	/// <summary>
	/// Amounts of money gems still in flight; UpdateMoneyCount subtracts them so the total rises
	/// only when each gem lands.
	/// </summary>
	private LinkedList<int> waitingMoney = new LinkedList<int>();
	#region Player State functions
	/// <summary>
	/// Player-state events other than lives and money are not used by this HUD.
	/// </summary>
	void IPlayerStateListener.OnIslandOpened (Island island, bool justOpened)
	{
	}

	void IPlayerStateListener.OnLevelOpened ()
	{
	}
	
	void IPlayerStateListener.OnLevelCompleted (int levelID, int completeTryCount)
	{
	}

	void IPlayerStateListener.OnUpdateLiveTime ()
	{
	}

	void IPlayerStateListener.OnLivesUpdated ()
	{
		UpdateLives();
	}
	
	void IPlayerStateListener.OnMoneyUpdated()
	{
		UpdateMoneyCount();
	}

	void IPlayerStateListener.OnUpdateRoulleteTimerEvent (DateTime newRoulleteCreateTime)
	{
	}

	void IPlayerStateListener.OnRoulleteOpenEvent ()
	{
	}

	void IPlayerStateListener.OnSpellUpdatedEvent (int spellId)
	{
	}

	#endregion

	#region Overriding functions
	public override void OnDefaultShow(Action callback)
	{
		StartCoroutine(OnDefaultShowing(callback));
	}

	public override void OnDefaultHide(Action callback)
	{
		StartCoroutine(OnDefaultHiding(callback));
	}

	public override void OnSwitchShow(Action callback)
	{
		StartCoroutine(OnSwitchShowing(callback));
	}
	
	public override void OnSwitchHide(Action callback)
	{
		StartCoroutine(OnSwitchHiding(callback));
	}

	public void OnSpellMessageShow(Action callback)
	{
		StartCoroutine(OnSpellMessageShowing(callback));
	}
	
	public void OnSpellMessageHide(Action callback)
	{
		StartCoroutine(OnSpellMessageHiding(callback));
	}
	#endregion
	#region Animation IENumerators
	
	private IEnumerator OnDefaultShowing(Action callback)
	{
		while (cachedAnimation.IsPlaying(DefaultShowName))  {
			yield return null;
		}

		cachedAnimation.Play(DefaultShowName);
		
		while (cachedAnimation.IsPlaying(DefaultShowName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	private IEnumerator OnDefaultHiding(Action callback)
	{
		while (cachedAnimation.IsPlaying(DefaultHideName))  {
			yield return null;
		}

		cachedAnimation.Play(DefaultHideName);
		
		while (cachedAnimation.IsPlaying(DefaultHideName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}

	private IEnumerator OnSwitchShowing(Action callback)
	{
		while (cachedAnimation.IsPlaying(SwitchShowName))  {
			yield return null;
		}
		
		cachedAnimation.Play(SwitchShowName);
		
		while (cachedAnimation.IsPlaying(SwitchShowName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}

	private IEnumerator OnSwitchHiding(Action callback)
	{
		while (cachedAnimation.IsPlaying(SwitchHideName))  {
			yield return null;
		}
		
		cachedAnimation.Play(SwitchHideName);
		
		while (cachedAnimation.IsPlaying(SwitchHideName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	
	/// <summary>
	/// Before the message plays, the top panel is put into money-only mode and shown.
	/// </summary>
	private IEnumerator OnSpellMessageShowing(Action callback)
	{
		while (cachedAnimation.IsPlaying(SpellMessageShowName))  {
			yield return null;
		}
		GUIManager.instance.Container.topPanelController.mode = TopPanelUIController.PanelMode.moneyOnly;
		GUIManager.instance.OnShowTopPanel();
		cachedAnimation.Play(SpellMessageShowName);
		
		while (cachedAnimation.IsPlaying(SpellMessageShowName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}

	private IEnumerator OnSpellMessageHiding(Action callback)
	{
		while (cachedAnimation.IsPlaying(SpellMessageHideName))  {
			yield return null;
		}
		// The top panel is hidden before the hide clip starts.
		GUIManager.instance.OnHideTopPanel();
        
		cachedAnimation.Play(SpellMessageHideName);
		
		while (cachedAnimation.IsPlaying(SpellMessageHideName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	#endregion
    #region Public functions

	/// <summary>
	/// Must run before a game: it registers both listeners and drops money left in flight from a
	/// previous game.
	/// </summary>
	public void PrepareForGame()
	{
		Manager.instance.miniGameManager.gameStateSender.AddStateListener (this);

		spellListController.UpdateView();

		waitingMoney.Clear();
		topPanelGemsCount = 0;

		PlayerManager.instance.AddStateListener(this);
	}

    /// <summary>
    /// Slots at or beyond MaxLives are hidden; with 6 slots, MaxLives 5 and 3 lives, slots 0 to 2
    /// are enabled, 3 and 4 disabled and 5 hidden.
    /// </summary>
    private void UpdateLives()
    {
        mPreviousLives = mCurrentLives;
        mCurrentLives = PlayerManager.instance.state.Lives;
        for (int i = 0; i < energy.Length; i++)
        {
            if (i >= PlayerManager.instance.state.MaxLives)
            {
                energy[i].gameObject.SetActive(false);
            }
            else
            {
                energy[i].gameObject.SetActive(true);
                energy[i].spriteName = i < mCurrentLives ? energyEnabledSpriteName : energyDisabledSpriteName;
            }          
        }
    }

    /// <summary>
    /// Shows the count saved by the last UpdateLives, undoing that update on screen until the gem's
    /// arrival callback calls UpdateLives again.
    /// </summary>
    private void ReturnToPreviousLives()
    {
        mCurrentLives = mPreviousLives;
        for (int i = 0; i < energy.Length; i++)
        {
            if (i >= PlayerManager.instance.state.MaxLives)
            {
                energy[i].gameObject.SetActive(false);
            }
            else
            {
                energy[i].gameObject.SetActive(true);
                energy[i].spriteName = i < mCurrentLives ? energyEnabledSpriteName : energyDisabledSpriteName;
            }          
        }
    }

	/// <summary>
	/// Example: Money 500 with 20 and 30 in flight shows 450.
	/// </summary>
	private void UpdateMoneyCount()
	{
		long moneyCount = PlayerManager.instance.state.Money;
		
		if(waitingMoney.Count > 0)
		{
			foreach(var money in waitingMoney)
			{
				moneyCount -= money;
			}
		}
		
		moneyMesh.text = moneyCount.ToString();
	}

	/// <summary>
	/// The half-second wait runs after the loader has been shown; the panel is then turned off and
	/// stops listening before the manager closes the mini-game.
	/// </summary>
	private IEnumerator CloseGameAfterTime()
	{
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(false);
		PlayerManager.instance.RemoveStateListener(this);
		Manager.instance.OnCloseMinigameRequest();
	}

	/// <summary>
	/// Null views, models that are not BonusGem, missing bonuses and other bonus types are ignored.
	/// </summary>
	public void UniteMinigameBonusGem(BonusGemViewController gemVC)
	{
		if(gemVC == null || gemVC.model == null)
			return;

		var gem = gemVC.model as BonusGem;
		if(gem == null || gem.bonus == null)
			return;

		switch(gem.bonus.type)
		{
		case MinigameBonus.BonusType.money:
		case MinigameBonus.BonusType.energy:
			MoveToTopPanel(gemVC, gem);
			break;
		case MinigameBonus.BonusType.spell:
			MoveToSpell(gemVC, gem);
			break;
		}
	}

	private void MoveToTopPanel(BonusGemViewController gemVC, BonusGem bonusGem)
	{
		Vector3 targetPositon = Vector3.zero;

		switch(bonusGem.bonus.type)
		{
		case MinigameBonus.BonusType.money:
			waitingMoney.AddLast(bonusGem.bonus.count);
			UpdateMoneyCount();

			targetPositon = moneyDropTransform.position;
			break;
		case MinigameBonus.BonusType.energy:
			ReturnToPreviousLives();

			targetPositon = energyDropTransform.position;
			break;
		}

		// Moves the target from UI-camera world space through screen space into main-camera world
		// space, so the gem flies to where the HUD element appears on screen.
		targetPositon = UICamera.currentCamera.WorldToScreenPoint(targetPositon);
		targetPositon = Manager.instance.mainCamera.ScreenToWorldPoint(targetPositon);

		topPanelGemsCount++;

		gemVC.UniteToPos(
			targetPositon, 
			() => {
				topPanelGemsCount--;
				if(bonusGem.bonus.type == MinigameBonus.BonusType.money)
					waitingMoney.Remove(bonusGem.bonus.count);

				UpdateMoneyCount();
				UpdateLives();
			});
	}

	/// <summary>
	/// The spell list is refreshed at once, not when the gem lands.
	/// </summary>
	private void MoveToSpell(BonusGemViewController gemVC, BonusGem bonusGem)
	{
		Vector3 targetPositon = spellListController.transform.position;
		targetPositon = UICamera.currentCamera.WorldToScreenPoint (targetPositon);
		targetPositon = Manager.instance.mainCamera.ScreenToWorldPoint (targetPositon);

		gemVC.UniteToPos (
			targetPositon,
			null);

		spellListController.UpdateView ();
	}

	#region Spell IActiveControllers
	/// <summary>
	/// Activity stays blocked until the message animation ends; then the spell list is hidden.
	/// </summary>
	private void OnSpellSelected(Spell spell)
	{
		if(GUIManager.instance.isBlocked || spell == null)
			return;

		EventManager.instance.BlockActivity ();
		
		spellUsageInfoController.model = spell;
		spellUsageInfoController.UpdateView ();
		
		OnSpellMessageShow (() => {
			spellListController.gameObject.SetActive(false);
			EventManager.instance.UnblockActivity();
		});
	}

	/// <summary>
	/// The spell list is shown again before the message hides.
	/// </summary>
	private void OnSpellUsageDelcined()
	{
		if(GUIManager.instance.isBlocked)
			return;

		EventManager.instance.BlockActivity ();
		spellListController.gameObject.SetActive(true);
		OnSpellMessageHide (() => {
			EventManager.instance.UnblockActivity();
		});
	}

	private void OnSpellUsageAccepted()
	{
		if(GUIManager.instance.isBlocked)
			return;
		spellListController.gameObject.SetActive(true);
		var spellId = spellUsageInfoController.model.id;
		// The result returned by TryToEnableSpellInMiniGame is passed to OnSpellUsageIsConfirmed,
		// which the manager also receives as a callback.
		OnSpellUsageIsConfirmed(Manager.instance.TryToEnableSpellInMiniGame(spellId, OnSpellUsageIsConfirmed));
	}

	/// <summary>
	/// If the shop panel is open, this panel leaves the active list and the spell is activated
	/// after the shop closes; otherwise it is activated at once.
	/// </summary>
	private void OnSpellUsageIsConfirmed(bool isCanUse)
	{
		if(!isCanUse)
			return;

		spellListController.UpdateView ();

		if(GUIManager.instance.Container.shopPanelController.cachedGameObject.activeSelf)
		{
			GUIManager.instance.RemoveActivePanel(this);
			GUIManager.instance.OnCloseShopPanel(OnCloseSpellAfterShop);
		}
		else
			OnCloseSpellAfterBuy();
	}

	private void OnCloseSpellAfterBuy()
	{
		EventManager.instance.BlockActivity();

		// If the current mini-game is not a MatchThreeManager, activity is unblocked and the spell
		// message stays up.
		MatchThreeManager manager = Manager.instance.miniGameManager as MatchThreeManager;
		if(manager == null)
		{
			EventManager.instance.UnblockActivity();
			return;
		}

		manager.OnActivateSpellRequest(spellUsageInfoController.model.id);
		OnSpellMessageHide (() => {
			EventManager.instance.UnblockActivity();
		});
	}

	/// <summary>
	/// Returns from the shop: hides the top panel, re-adds and re-enables this panel, activates the
	/// spell and replays the default show before unblocking.
	/// </summary>
	private void OnCloseSpellAfterShop()
	{
		GUIManager.instance.BlockActivity ();
		GUIManager.instance.OnHideTopPanel ();
		GUIManager.instance.AddActivePanel (this);
		gameObject.SetActive (true);

		Manager.instance.GameManager.OnActivateSpellRequest(spellUsageInfoController.model.id);
		OnDefaultShow (() => {
			EventManager.instance.UnblockActivity();
		});
	}
	#endregion
	#endregion

	#region Match3MinigameStateDelegate functions

	/// <summary>
	/// Game-state events with empty bodies are not used by this HUD.
	/// </summary>
	public void OnUpdateTime (float time)
	{
	}

	public void OnUpdateSteps (int steps)
	{
		stepCountMesh.text = steps.ToString();
	}

	public void OnUpdateScore (int score)
	{

	}

	public void OnPointsCollected (int collectedScore)
	{

	}

	public void OnUpdateThingCount (int collected, int needed)
	{

	}

	public void OnUpdateCondition(float needed, float count, LevelCondition.ConditionType type)
	{
		
	}

	/// <summary>
	/// A MatchThreeMiniGameManager shows the loader at once; any other manager first plays the
	/// default hide; both paths end in CloseGameAfterTime.
	/// </summary>
	public void OnWin()
	{
		var manager = Manager.instance.miniGameManager as MatchThreeMiniGameManager;
		
		if(manager != null)
		{
			GUIManager.instance.Container.levelLoaderController.ShowLoader (() => {
				StartCoroutine (CloseGameAfterTime ());
			});
		}
		else
		{
			OnDefaultHide(() => {
					GUIManager.instance.Container.levelLoaderController.ShowLoader (() => {
						StartCoroutine (CloseGameAfterTime ());
					});
			});
		}
	}

	public void OnLose(bool canBuySteps, bool canBuyStepsByAds)
	{

	}

	/// <summary>
	/// Swaps the spell grid for the description of the chosen spell; OnGemSelected swaps them back.
	/// </summary>
	public void OnSpellSelected (int spellID)
	{
		spellUsageDescUIController.spellID = spellID;
		spellUsageDescUIController.UpdateView ();
		spellUsageDescUIController.gameObject.SetActive (true);
		spellListController.grid.gameObject.SetActive (false);
	}

	public void OnGemSelected()
	{
		spellUsageDescUIController.gameObject.SetActive (false);
		spellListController.grid.gameObject.SetActive (true);
	}

	public void OnCanBuySteps(bool canBuy)
	{

	}

	public void OnSpellUnselected()
	{

	}

	public void OnLevelLoaded ()
	{
	}

	public void OnUniteGems (int unitedCount)
	{
	}

	public void OnLittleTimeLeft ()
	{
	}

	public void OnBigTimeLeft ()
	{
	}

	public void OnTimerStop ()
	{
	}

	public void OnSpecialGemExplode ()
	{
	}

	public void OnNeedShowMiniGameConditions ()
	{
	}

	public void OnPLayerCompleteLevel () {
	}

	#endregion
}
