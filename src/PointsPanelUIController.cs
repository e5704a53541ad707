/*
 * Eases a displayed score toward a target value, scales a fill bar against the highest threshold,
 * places a divider at each threshold and marks stars as thresholds are passed. UpdateView must run
 * after requiredPoints is set. It resets counters and stars, sorts the thresholds in place and
 * stores the largest as the fill maximum. OnUpdateScore and OnUpdateTime set the target only in
 * their own mode, and Update moves runningScore toward it each frame. In Points mode stars are
 * gained as the score rises; in Time mode stars start taken and each is kept only while the value
 * stays above its threshold.
 */
using System.Globalization;
using UnityEngine;

public class PointsPanelUIController: MonoBehaviour
{
    private const string ZERO_STRING = "0";

    public PointsPanelStarView[] stars;
    public Transform[] dividers;
    public float startDivX;
    public float endDivX;
    public Transform fill;
    public float minFillWidth;
    public float maxFillWidth;
    public TextMesh pointsMesh;
    /// <summary>
    /// in [0; 1]
    /// </summary>
    public float updateCoefficient = 0.05f;

    /// <summary>
    /// Thresholds, sorted ascending in place by UpdateView, so the caller's array is reordered too.
    /// </summary>
    private int[] _requiredPoints;

    public int currentScore { get; private set; }
    public int runningScore { get; private set; }

    private bool mFillIsEnabled = false;
    /// <summary>
    /// Highest threshold and the divisor for the fill ratio; set by UpdateView.
    /// </summary>
    private int mMaxValue;

    private NumberFormatInfo mUsedFormatInfo;
	public enum CalculateType : byte
	{
		Points = 0,
        Time = 1
	}

	public CalculateType calcType { get;set;}
    public int[] requiredPoints
    {
        set { _requiredPoints = value; }
    }

    void Awake()
    {
        // The invariant culture's format is read-only, so a writable clone takes the space
        // separator: 1234567 prints as "1 234 567".
        mUsedFormatInfo = CultureInfo.InvariantCulture.NumberFormat.Clone() as NumberFormatInfo;
        mUsedFormatInfo.NumberGroupSeparator = " ";
    }

    void Update()
    {
        if (currentScore == runningScore) return;

		// Each frame moves by updateCoefficient of the gap. Example: target 1000 from 0 at 0.05
		// steps 50, then 47, and so on. Once the gap is under 20 the step falls below 1 and the
		// value snaps to the target. The clamp keeps a step from overshooting in either direction.
		float delta = (currentScore - runningScore) * updateCoefficient;

		int sign = (delta > 0 ? 1 : -1); 
        if (Mathf.Abs(delta) < 1)
        {
            runningScore = currentScore;
        }
        else
        {
			runningScore += (int)delta;
			runningScore = runningScore * sign >= currentScore * sign ? currentScore : runningScore;
        }


		if(calcType == CalculateType.Points)
			pointsMesh.text = runningScore.ToString("#,#", mUsedFormatInfo);
		

		if(calcType == CalculateType.Time)
		{
			pointsMesh.text = (runningScore +1).ToString();
		}

        // Fill scale is the running value's share of mMaxValue times maxFillWidth, capped at
        // maxFillWidth; 50 of 200 with width 2 gives 0.5.
        float fillWidth = (float)runningScore / mMaxValue;

        fillWidth *= maxFillWidth;

        fillWidth = fillWidth > maxFillWidth ? maxFillWidth : fillWidth;

        if (!mFillIsEnabled)
        {
            fill.gameObject.SetActive(true);
            mFillIsEnabled = true;
        }


        Vector3 fillScale = fill.localScale;
		fillScale.x = fillWidth;

		fill.localScale = fillScale;


		if (_requiredPoints == null) return;

		if(calcType == CalculateType.Points)
		{
	        // Thresholds are ascending, so the loop stops at the first one not reached; stars are
	        // only set here, and UpdateView clears them.
	        for(int i = 0; i < _requiredPoints.Length; i++)
	        {
	            if(runningScore < _requiredPoints[i])
	            {
	                break;
	            }

	            if (i >= stars.Length) break;

	            stars[i].starIsTaken = true;
	        }

		}

		if(calcType == CalculateType.Time)
		{
			// Each star is judged on its own: taken while the value is above its threshold,
			// cleared otherwise.
			for (int i = 0; i < _requiredPoints.Length ; i++)
			{
                    if (i >= stars.Length)
                        continue;


				    if (runningScore > _requiredPoints[i])
				    {
					    if(!stars[i].starIsTaken)
					    {
					    	stars[i].starIsTaken = true;
					    }
				    }
				    else
				    {
					    stars[i].starIsTaken = false;
				    }
			}
		}


    }

	public void UpdateView()
	{
		runningScore = 0;
		currentScore = 0;
		
		pointsMesh.text = ZERO_STRING;
		
	    if (calcType == CalculateType.Points)
	    {
	        foreach (var star in stars)
	        {
	            star.starIsTaken = false;
	        }
	    }
	    else if (calcType == CalculateType.Time)
	    {
	        foreach (var star in stars)
	        {
	            star.starIsTaken = true;
	        }
	    }
		
		fill.gameObject.SetActive(false);
		mFillIsEnabled = false;
		
		// No thresholds or a zero width hides every divider and skips layout; a zero top threshold
		// does the same below.
		if (_requiredPoints == null || _requiredPoints.Length == 0 || maxFillWidth == 0)
		{
			Disable();
			return;
		}
		
		System.Array.Sort(_requiredPoints);
		
		mMaxValue = _requiredPoints[_requiredPoints.Length - 1];
		
		if(mMaxValue == 0)
		{
			Disable();
			return;
		}
		
        // Runs over the dividers; those past the threshold count are hidden.
        for (int i = 0; i < _requiredPoints.Length || i < dividers.Length; i++)
        {
            if (i >= dividers.Length)
            {
                break;
            }

            if (i >= _requiredPoints.Length)
            {
                dividers[i].gameObject.SetActive(false);
                continue;
            }

            dividers[i].gameObject.SetActive(true);


            if (mMaxValue <= 0 || maxFillWidth <= 0 || _requiredPoints == null)
                return;

            // Places the divider at the threshold's share of the range between startDivX and
            // endDivX. Example: threshold 50 of max 100 gives ratio 1, halfway. The top threshold
            // has no rest to divide by and sits at endDivX.
            int secPart = mMaxValue - _requiredPoints[i];
            float firstPart = _requiredPoints[i] / (float) secPart;

            float xCoord = secPart == 0 ? endDivX : (startDivX + firstPart*endDivX)/(1 + firstPart);

            dividers[i].localPosition = new Vector3(xCoord, 0, 0);
        }
	}
	
	void Disable()
	{
		foreach(Transform d in dividers)
		{
			d.gameObject.SetActive(false);
		}
	}	
	
	public void OnUpdateScore(int score)
	{
		// Ignored in Time mode; a non-positive score hides the fill and keeps the previous target.
		if (calcType != CalculateType.Points) return;
		if(score <= 0)
		{
			if(mFillIsEnabled)
			{
				mFillIsEnabled = false;
				fill.gameObject.SetActive(false);
			}
			return;
		}
		
		currentScore = score;
	}
	
	public void OnUpdateTime(float time)
	{
		if (calcType != CalculateType.Time) return;
	
		if(time <= 0)
		{
			if(mFillIsEnabled)
			{
				mFillIsEnabled = false;
				fill.gameObject.SetActive(false);
			}
			return;
		}
		// The cast drops the fraction: 12.9 becomes 12.
		currentScore = (int)time;
	}
}
