/*
 * Accumulates statistics for one level as the game reports events: per-colour gem counts, created
 * and destroyed special gems, field refreshes and the largest combination. SendToServer posts them
 * as a form with the app version, the user identity and fields chosen by the level's conditions.
 * It starts the request as a coroutine and then calls Clear, so the next level starts from zero.
 * The response is awaited but never read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatCollector : MonoBehaviour 
{
    // The stats endpoint is a setting: the start points it at this machine.
    public static String STATS_URL = "http://stats.example/api/send";

    private int _maxUniteCount;
    /// <summary>
    /// Keyed by gem colour index; ExplodeGem adds a key at 1 the first time a colour is seen.
    /// </summary>
    private Dictionary<int, int> _colorsCount = new Dictionary<int, int>();

    public int LevelId { get; set; }
    public int Score { get; set; }
    public Dictionary<int, int> ColorsCount { get { return _colorsCount; } set { _colorsCount = value; } }
    public int LineGemCreated { get; set; }
    public int LineGemDestroyed { get; set; }
    public int BombGemCreated { get; set; }
    public int BombGemDestroyed { get; set; }
    public int CandyGemCreated { get; set; }
    public int CandyGemDestroyed { get; set; }
    public int FieldRefreshCount { get; set; }
    public float TotalTime { get; set; }
    public float userTime { get; set; }
    /// <summary>
    /// The setter only ever raises the value, so assigning each combination size keeps the maximum;
    /// for example, 3, then 5, then 4 leaves 5. Clear resets the backing field directly because the
    /// setter cannot lower it.
    /// </summary>
    public int MaxUniteCount { get { return _maxUniteCount; } set { _maxUniteCount = _maxUniteCount < value ? value : _maxUniteCount; } }
    public bool PlayerWin { get; set; }
    public int CollectedOver
    {
        get
        {
            GameManager gManager = Manager.instance.GameManager;
            if(gManager == null)
            {
                return 0;
            }
            return 0;
        }
    }
    public string Commentary { get; set; }

    public void ExplodeGem(Gem gem)
    {
        int count;
        bool contain = _colorsCount.TryGetValue(gem.ColorIndex, out count);
        if (contain)
        {
            _colorsCount[gem.ColorIndex] = count + 1;
        }
        else
        {
            _colorsCount[gem.ColorIndex] = 1;
        }
    }
    public void OnLineCreated()
    {
        this.LineGemCreated++;
    }
    public void OnLineDestroyed()
    {
        this.LineGemDestroyed++;
    }
    public void OnBombCreated()
    {
        this.BombGemCreated++;
    }
    public void OnBombDestroyed()
    {
        this.BombGemDestroyed++;
    }
    public void OnCandyCreated()
    {
        this.CandyGemCreated++;
    }
    public void OnCandyDestroyed()
    {
        this.CandyGemDestroyed++;
    }
    public void OnFieldRefresh()
    {
        this.FieldRefreshCount++;
    }

    /// <summary>
    /// Resets the per-level counters; TotalTime and userTime keep their values.
    /// </summary>
    public void Clear()
    {
        LevelId = 0;
        Score = 0;
        _colorsCount.Clear();
        LineGemCreated = 0;
        LineGemDestroyed = 0;
        BombGemCreated = 0;
        BombGemDestroyed = 0;
        CandyGemCreated = 0;
        CandyGemDestroyed = 0;
        FieldRefreshCount = 0;
        _maxUniteCount = 0;
        PlayerWin = false;
        Commentary = string.Empty;
    }

    public void Save()
    {
    }

    /// <summary>
    /// 发送到服务器
    /// </summary>
    public void SendToServer()
    {
        String url = STATS_URL;

        WWWForm form = new WWWForm();


        form.AddField("app_id", "Dwarf rush");
        Debug.Log(Configuration.VERSION);
        form.AddField("app_version", Configuration.VERSION);
        // A registered player is identified by server id, otherwise by the local player name.
        if (ServerManager.instance.state.isRegisteredOnServer)
        {
            form.AddField("user", ServerManager.instance.state.playerId.ToString());
        }
        else
        {
            form.AddField("user", PlayerManager.instance.state.Name);

        }
        form.AddField("level", LevelId);
        Level level = null;
        Configuration.LEVELS.TryGetValue(LevelId, out level);
        LinkedList<LevelCondition> conditions = level.necessaryConditions;
        bool collectScore = false;
        bool collectOver = false;
        bool collectTime = false;
        // Set once a level_type has been written, which ends the loop, so only the first complete
        // condition pattern is reported.
        bool writed = false;

        // Conditions decide level_type: score plus a step condition gives 1, score plus a time
        // condition gives 2 (in either order), dropping stones gives 4 and jelly gives 3. For
        // example, [ScorePoints, CalcTime] adds the score fields, then writes type 2 at CalcTime
        // and stops.
        foreach (var condition in conditions)
        {
            if (condition==null)
            {
                continue;
            }
            switch (condition.type)
            {
                case LevelCondition.ConditionType.ScorePoints:
                    form.AddField("user_score", (int)Score);
                    form.AddField("level_score", (int)(condition.power));
                    collectScore = true;
                    if (collectOver)
                    {
                        // collectOver is set by the time condition and collectTime by the step
                        // condition: score with time is type 2, score with steps type 1.
                        form.AddField("level_type", 2);
                        writed = true;
                    }
                    else if (collectTime)
                    {
                        form.AddField("level_type", 1);
                        writed = true;
                    }
                    break;
                case LevelCondition.ConditionType.CalcStep:
                    collectTime = true;
                    if (collectScore)
                    {
                        form.AddField("level_type", 1);
                        writed = true;
                    }
                    break;
                case LevelCondition.ConditionType.CalcTime:
                    collectOver = true; 
                    if (collectScore)
                    {
                        form.AddField("level_type", 2);
                        writed = true;
                    }
                    break;
                case LevelCondition.ConditionType.BringDown:
                    form.AddField("level_type", 4);
                    form.AddField("user_object_score", Manager.instance.GameManager.DroppedStoneGemsOnField);
                    form.AddField("level_object_score", (int)(condition.power));
                    writed = true;
                    break;
                case LevelCondition.ConditionType.DestroyJelly:
                    form.AddField("level_type", 3);
                    form.AddField("level_score", (int)(condition.power));
                    int jellyOld;
                    Manager.instance.GameManager.State.cellStartCountByType.TryGetValue(Cell.CellType.Jelly, out jellyOld);
                    int jelly;
                    Manager.instance.GameManager.State.cellCountOnFieldByType.TryGetValue(Cell.CellType.Jelly, out jelly);
                    // Jelly destroyed is the start count minus what remains, with a missing key
                    // read as 0; for example, 10 at start and 3 left sends 7.
                    form.AddField("user_jelly_score", jellyOld - jelly);
                    form.AddField("level_jelly_score", (int)(condition.power));
                    writed = true;
                    break;

           }
           if (writed)
           {
               break;
           }
        }

        // The form already holds every value, so Clear can run right after starting the coroutine,
        // without waiting for the request.
        WWW www = new WWW(url, form);
        this.StartCoroutine(WaitForRequest(www));
        // The next level is counted afresh.
        Clear();

    }
    
    /// <summary>
    /// Only keeps the request running until it completes.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
    }

}
