/*
 * Shows the progress of a level's main goal: points left to score, stones brought down, or jelly
 * destroyed. PrepareView picks the goal from the level's necessaryConditions, resets the three
 * mission displays and shows only the matching one. The three update methods are then called with
 * live values, and each ignores calls for a goal type that is not current. The first update that
 * meets the goal plays the completion animation and sound, once per PrepareView.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TaskPanelController
    : MonoBehaviour
{
    #region Fields

    [SerializeField]
    public GameObject pointsMissionContainer;

    [SerializeField]
    public CurrentTaskUIController pointsController;

    [SerializeField]
    public Animation pointsMissionAnimation;

    [SerializeField]
    public TextMesh pointsMesh;

    [SerializeField]
    public GameObject gemMissionContainer;

    [SerializeField]
    public CurrentTaskUIController gemController;

    [SerializeField]
    public Animation gemMissionAnimation;

    [SerializeField]
    public TextMesh gemsMesh;

    [SerializeField]
    public GameObject jellyMissionContainer;

    [SerializeField]
    public CurrentTaskUIController jellyController;

    [SerializeField]
    public Animation jellyMissionAnimation;

    [SerializeField]
    public TextMesh jellyMesh;

    [SerializeField]
    public GameObject completeMissionContainer;

    [SerializeField]
    public Animation completeMissionAnimation;

    [SerializeField]
    public ParticleSystem completeMissionParticles;

    [SerializeField]
    public AudioSource completeSource ;

    #endregion

    /// <summary>
    /// Target taken from the chosen condition's power, truncated to an integer.
    /// </summary>
    private Int32 mNeededValue;
    /// <summary>
    /// Makes the completion effects play only once; also held true during PrepareView's initial
    /// updates.
    /// </summary>
    private Boolean mCompleteIsShowed;
    private LevelCondition.ConditionType mCurrentConditionType;

    #region PublicMethods

    public void PrepareView(MatchThreeManager gm)
    {
        // Cleared first so that, if no goal is found, every later update call returns early.
        mCurrentConditionType = LevelCondition.ConditionType.Empty;
        if (gm == null || gm.State == null || gm.State.Level == null)
        {
            SetAllMissionContainerEnabled(false);
            return;
        }

        LinkedList<LevelCondition> conditions = gm.State.Level.necessaryConditions;
        LevelCondition.ConditionType type = LevelCondition.ConditionType.Empty;
        // Takes the first non-null condition of one of the three shown types and skips other
        // types. The break inside the switch only leaves the switch, so the check after it ends
        // the loop.
        if (conditions != null)
            foreach (LevelCondition condition in conditions)
            {
                if (condition == null)
                    continue;

                switch (condition.type)
                {
                    case LevelCondition.ConditionType.ScorePoints:
                    case LevelCondition.ConditionType.BringDown:
                    case LevelCondition.ConditionType.DestroyJelly:
                        mNeededValue = (Int32)condition.power;
                        type = condition.type;
                        break;
                }

                if (type != LevelCondition.ConditionType.Empty)
                    break;
            }

        if (type == LevelCondition.ConditionType.Empty)
        {
            SetAllMissionContainerEnabled(false);
            return;
        }

        mCurrentConditionType = type;

        // Animations are stopped and containers moved back to the origin so a replayed level
        // starts from the resting layout.
        pointsMissionAnimation.Stop();
        gemMissionAnimation.Stop();
        jellyMissionAnimation.Stop();
        completeMissionAnimation.Stop();

        pointsMissionContainer.transform.localPosition = Vector3.zero;
        gemMissionContainer.transform.localPosition = Vector3.zero;
        jellyMissionContainer.transform.localPosition = Vector3.zero;

        pointsController.Reset();
        gemController.Reset();
        jellyController.Reset();

        pointsMissionContainer.SetActive(mCurrentConditionType == LevelCondition.ConditionType.ScorePoints);
        gemMissionContainer.SetActive(mCurrentConditionType == LevelCondition.ConditionType.BringDown);
        jellyMissionContainer.SetActive(mCurrentConditionType == LevelCondition.ConditionType.DestroyJelly);

        completeMissionContainer.SetActive(false);

        // Suppresses completion while filling in starting values: with a target of 0,
        // OnUpdateScore(0) would otherwise play the completion effects at once. Only the call
        // matching the current type changes anything.
        mCompleteIsShowed = true;
        OnUpdateScore(0);
        OnStoneCountUpdated(0, mNeededValue);
        OnJellyCountUpdated(0, mNeededValue);
        mCompleteIsShowed = false;
    }

    private void SetAllMissionContainerEnabled(Boolean isEnabled)
    {
        pointsMissionContainer.SetActive(isEnabled);
        gemMissionContainer.SetActive(isEnabled);
        jellyMissionContainer.SetActive(isEnabled);
        completeMissionContainer.SetActive(isEnabled);
    }

    public void OnUpdateScore(Int32 score)
    {
        if (mCurrentConditionType != LevelCondition.ConditionType.ScorePoints)
            return;

        // Counts down and clamps at zero: a target of 5000 and a score of 5200 show 0.
        Int32 scores = mNeededValue - score;
        scores = scores < 0 ? 0 : scores;
        pointsMesh.text = scores.ToString();

        if (!mCompleteIsShowed && score >= mNeededValue)
        {
            mCompleteIsShowed = true;
            pointsMissionAnimation.Play();
            completeMissionContainer.SetActive(true);

            completeMissionAnimation.Play();
            SoundManager.instance.Play(completeSource);
        }
    }

    public void OnStoneCountUpdated(Int32 count, Int32 needed)
    {
        if (mCurrentConditionType != LevelCondition.ConditionType.BringDown)
            return;

        // Displays the values as given, for example 7/20.
        gemsMesh.text = String.Format("{0}/{1}", count, needed);

        if (!mCompleteIsShowed && count >= mNeededValue)
        {
            mCompleteIsShowed = true;
            gemMissionAnimation.Play();
            completeMissionContainer.SetActive(true);

            completeMissionAnimation.Play();
            SoundManager.instance.Play(completeSource);
        }
    }

    public void OnJellyCountUpdated(Int32 count, Int32 needed)
    {
        if (mCurrentConditionType != LevelCondition.ConditionType.DestroyJelly)
            return;

        jellyMesh.text = String.Format("{0}/{1}", count, needed);

        if (!mCompleteIsShowed && count >= needed)
        {
            mCompleteIsShowed = true;
            jellyMissionAnimation.Play();
            completeMissionContainer.SetActive(true);

            completeMissionAnimation.Play();
            SoundManager.instance.Play(completeSource);
        }
    }

    /// <summary>
    /// Activates the particle object before playing so the particles run even if the object was
    /// inactive.
    /// </summary>
    private void PlayParticles()
    {
        completeMissionParticles.gameObject.SetActive(true);
        completeMissionParticles.Play();
    }

    #endregion
}
