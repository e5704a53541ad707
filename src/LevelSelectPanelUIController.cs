/*
 * Drives the panel that lists one island's levels, keeps a pool of level item views in step with
 * the configured levels and reports selection or closing to the receiver. SetData or UpdateView
 * rebuilds the panel from Island: it reuses, creates or destroys items in m_LevelItems so there is
 * exactly one per level found in Configuration.LEVELS, and it sums stars for the header. Each
 * created item forwards clicks to LevelSelected, which sends the chosen level id to the receiver.
 * The show and hide transitions run as coroutines that finish the callback once the named
 * animation stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.Drasara.Match3.Druids.Controller.LevelItem;
using UnityEngine;

public class LevelSelectPanelUIController : ParentUIController
{
	[SerializeField]
	private TextMesh m_AltarNameTextMesh;
	[SerializeField]
	private TextMesh m_StarsInfoTextMesh;
	[SerializeField]
	private UIGrid m_LevelsGrid;
	[SerializeField]
	private LevelItemViewController m_LevelItemPrefab;
	[SerializeField]
	private UIDraggablePanelReseter m_ScrollListReseter;
	
	[SerializeField]
	[Header("Animations")]
	private string m_SwitchShowName;
	[SerializeField]
	private string m_SwitchHideName;

	/// <summary>
	/// Pool of item views whose list index equals the level's position among the island's
	/// configured levels; UpdateView grows it with Instantiate and trims it with Destroy.
	/// </summary>
	private List<LevelItemViewController> m_LevelItems = new List<LevelItemViewController> ();

	public Island Island { get; private set; }

	/// <summary>
	/// Stores the island, then rebuilds at once; firstShowing is passed to each item inverted.
	/// </summary>
	public void SetData(Island island, bool firstShowing = true)
	{
		Island = island;

		UpdateView (firstShowing);
	}

	#region Overriding

	public override void OnSwitchShow(Action callback)
	{
		StartCoroutine(OnSwitchShowing(callback));
	}
	public override void OnSwitchHide(Action callback)
	{
		StartCoroutine(OnSwitchHiding(callback));
	}

	/// <summary>
	/// With no animation name the callback runs at once; otherwise it waits out any running play of
	/// the clip, restarts it and calls back when it stops.
	/// </summary>
	private IEnumerator OnSwitchShowing(Action callback)
	{
		if(string.IsNullOrEmpty(m_SwitchShowName))
		{
			if(callback != null)
				callback();
			
			yield break;
		}

		while (cachedAnimation.IsPlaying(m_SwitchShowName))  {
			yield return null;
		}

		cachedAnimation.Play(m_SwitchShowName);
		
		while (cachedAnimation.IsPlaying(m_SwitchShowName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}
	private IEnumerator OnSwitchHiding(Action callback)
	{
		if(string.IsNullOrEmpty(m_SwitchHideName))
		{
			if(callback != null)
				callback();

			yield break;
		}

		while (cachedAnimation.IsPlaying(m_SwitchHideName))  {
			yield return null;
		}
		
		cachedAnimation.Play(m_SwitchHideName);
		
		while (cachedAnimation.IsPlaying(m_SwitchHideName))  {
			yield return null;
		}
		
		if(callback != null)
			callback();
	}

	/// <summary>
	/// External refreshes go through the same rebuild as SetData, with firstShowing false.
	/// </summary>
	public override void UpdateView()
	{
		UpdateView (false);
	}

	#endregion

	private void UpdateView(bool firstShowing)
	{
		// With no island only the two texts are cleared; existing level items are left as they
		// are.
		if(Island == null)
		{
			m_StarsInfoTextMesh.text = string.Empty;
			m_AltarNameTextMesh.text = string.Empty;
		}
		else
		{
			int starsCount = 0;
			// Starts at -1 so the first increment gives index 0; it counts the ids found in the
			// configuration only.
			int levelIndex = -1;
			var parent = m_LevelsGrid.transform;
			m_AltarNameTextMesh.text = LanguageManager.GetLangString(string.Format("island_{0}", Island.number));

			foreach(var levelId in Island.levelsId)
			{
				Level debugLevel = null;
				Configuration.LEVELS.TryGetValue(levelId, out debugLevel);
				// Ids missing from the configuration are skipped and take no index, so each level
				// found gets the next item.
				if(debugLevel == null)
					continue;
				levelIndex++;

				// Stars count only for completed levels, so a level with stars that is not
				// completed adds 0.
				starsCount += debugLevel.isCompleted ? debugLevel.starsCollected : 0;

				// Items are created only when the pool is too short, so a rebuild with the same or
				// fewer levels reuses the existing views.
				if(levelIndex >= m_LevelItems.Count)
				{
					var item = GameObject.Instantiate(m_LevelItemPrefab);
					var itemTransform = item.transform;
					itemTransform.parent = parent;
					itemTransform.localScale = Vector3.one;
					item.AddLevelSelectionListener(LevelSelected);

					m_LevelItems.Add(item);
				}

				m_LevelItems [levelIndex].SetData(levelIndex, debugLevel, !firstShowing);
			}
			
			// Turns the last used index into the count of items used, e.g. 3 levels found gives
			// index 2, then 3; with no level found it goes from -1 to 0 and every item is removed.
			levelIndex++;
			// Example: 5 pooled items and 3 levels leave items 3 and 4 unhooked and destroyed,
			// then RemoveRange(3, 2) drops them from the list.
			for(int i = levelIndex; i < m_LevelItems.Count; i++)
			{
				m_LevelItems[i].RemoveLevelSelectionListener(LevelSelected);
				GameObject.Destroy(m_LevelItems[i].gameObject);
			}
			int itemsToRemove = m_LevelItems.Count - levelIndex;
			if(itemsToRemove > 0)
				m_LevelItems.RemoveRange (levelIndex, itemsToRemove);

			// Shows collected stars over the island's valueCount, e.g. "7/9".
			m_StarsInfoTextMesh.text = string.Format("{0}/{1}", starsCount, Island.valueCount);

			// Requests a grid re-layout and a scroll reset after items were added or removed.
			m_LevelsGrid.RepositionOnUpdate();
			m_ScrollListReseter.Reset();
		}
	}

	public void ForceShowLevels()
	{
		foreach(var levelItem in m_LevelItems)
		{
			levelItem.ForceShow();
		}
	}

	/// <summary>
	/// Animates only the first item whose level id matches; if none matches, the callback is never
	/// run.
	/// </summary>
	public void ShowLevelSelect(int levelId, Action callback)
	{
		foreach(var levelItem in m_LevelItems)
		{
			if(levelItem.Level.Id != levelId)
				continue;

			levelItem.AnimateSelection(callback);
			return;
		}
	}

	#region BUTTON CLICKS

	public void OnDeclineButtonPressed()
	{
		if(reciever != null)
			reciever.SendMessage("OnLevelSelectPanelClosePressed");
	}

	#endregion

	public override void OnBackPressed ()
	{
		OnDeclineButtonPressed ();
	}

	/// <summary>
	/// Sends the level id with DontRequireReceiver, so a receiver without a LevelSelected handler
	/// is not an error.
	/// </summary>
	private void LevelSelected (Level level)
	{
		if(level == null)
			return;

		reciever.SendMessage("LevelSelected", level.Id, SendMessageOptions.DontRequireReceiver);
	}
}
