/*
 * Places star views at heights that match their times, using the same linear mapping as the water.
 * OnUpdateTime drops each star once time falls to its value or lower. It restores a dropped star
 * if time rises above that value again.
 */
using UnityEngine;
using Com.Drasara.Match3;

public class WaterStarsViewController : MonoBehaviour
{
	public StarDropView[] stars;
	
	private int[] starsEndTimes;
	private Vector3[] starsPositions;
	private bool[] droppedStars;

	public void PrepareView(float height, float startPosition, float time, int[] starsTimes)
	{
		// A zero time would divide by zero. Returning leaves starsEndTimes unset, so OnUpdateTime
		// does nothing.
		if (time == 0f || starsTimes == null)
		{
			return;
		}

		starsPositions = new Vector3[starsTimes.Length];

		// Example: height 50, start 400 and time 60 give a speed of about -5.83, so a star at time
		// 30 sits at y 225.
		float speed = (height - startPosition) / time;

		for (int i = 0; i < stars.Length; i++)
		{
			if (stars[i] == null)
			{
				continue;

			}
			if (i >= starsTimes.Length)
			{
				stars[i].cachedGameObject.SetActive(false);
				continue;

			}
			stars[i].cachedGameObject.SetActive(true);
			stars[i].Reset();
			Vector3 pos = stars[i].cachedTransform.localPosition;
			pos.x = 0f;
			pos.y = starsTimes[i] * speed + startPosition;
			starsPositions[i] = pos;
			stars[i].cachedTransform.localPosition = pos;
		}
		starsEndTimes = starsTimes;
		droppedStars = new bool[starsEndTimes.Length];
	}

	public void OnUpdateTime(float time)
	{
		if (starsEndTimes == null)
		{
			return;
		}
		
		for (int i = 0; i < starsEndTimes.Length; i++)
		{
			if (droppedStars[i] == true || time > starsEndTimes[i])
			{
				// Time went back above the star's value, so it is put back at its stored position
				// and can drop again.
				if(droppedStars[i] && time > starsEndTimes[i] && i < stars.Length && stars[i] != null)
				{
					stars[i].cachedGameObject.SetActive(true);
					stars[i].Reset();
					stars[i].cachedTransform.localPosition = starsPositions[i];
					droppedStars[i] = false;
				}
				continue;
			}
			droppedStars[i] = true;
			
			if(i >= stars.Length || stars[i] == null)
			{
				continue;
			}
			
			stars[i].Drop();
		}
	}
}
