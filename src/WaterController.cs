/*
 * Raises or lowers the water by scaling the y of waterTransforms to a fill amount. It also passes
 * the water line's normalized screen height to WaterEffect. Awake takes the camera from
 * GUIManager. Prepare sets the starting fill, the star layout and the fill-per-time rate.
 * OnUpdateTime sets a target fill from the time. Update moves the fill toward the target each
 * frame. OnEnable and OnDisable toggle the water camera with this object.
 */
using Com.Drasara.Match3;
using UnityEngine;

public class WaterController : MonoBehaviour {

	public Transform topStopPositionTransform;
	public Transform[] waterTransforms;
	private float mWaterEffectCoefficient;
	public WaterStarsViewController waterStarsController;

	public ParticleSystem bubblesPrefab;
	public float particlesLifeTime = 5f;
	private GameObject _cachedGameObject;
	private Transform _cachedTransform;

	public float waterEffectOffset = -200f;

	public Camera waterCamera;
	public WaterEffect waterEffect;

	public GameObject cachedGameObject
	{
		get
		{
			if(_cachedGameObject == null)
			{
				_cachedGameObject = gameObject;
			}
			return _cachedGameObject;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if(_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	private float mTopPos;
	private float mStartingFillAmount;
	private float mCurrentFillAmount;
	private float mFillAmountSpeed;
	private float mFillAmountSpeedCoef;
	private float mNeededFillAmount;
	private float mWaterFillCoefficient;

	public float addingOffset = 100f;

	void Awake()
	{
		waterCamera = GUIManager.instance.WaterCamera.cachedCamera;
		waterEffect = waterCamera.GetComponent<WaterEffect>();
	}

	public void Prepare(int[] requiredPoints)
	{
		// The top stop position relative to this object. The stars get it before addingOffset is
		// added.
		mTopPos = topStopPositionTransform.localPosition.y - cachedTransform.localPosition.y;
		waterStarsController.PrepareView(Configuration.STARTING_WATER_FILL, mTopPos, Manager.instance.GameManager.TimeToEnd, requiredPoints);

		mTopPos += addingOffset;

		mFillAmountSpeed = 0f;
		mNeededFillAmount = 0f;

		mStartingFillAmount = Configuration.STARTING_WATER_FILL;
		mCurrentFillAmount = mStartingFillAmount;
		SetScaleToWater(mCurrentFillAmount);
		// Maps screen pixels to 0..1 in UpdateWaterEffect.
		mWaterEffectCoefficient = 1f / Screen.height;
		UpdateWaterEffect(true);

		waterStarsController.gameObject.SetActive(true);

		// The target is time × coefficient + mTopPos, so it equals mTopPos at time 0 and the
		// starting fill at TimeToEnd. Example: start 50, top 400 and TimeToEnd 60 give about
		// -5.83, so the target at time 30 is 225.
		mWaterFillCoefficient = (mStartingFillAmount - mTopPos) / Manager.instance.GameManager.TimeToEnd;

		waterCamera.gameObject.SetActive(true);
		waterEffect.enabled = Configuration.CanUseEffectOnThisDevice();
	}

	private void SetScaleToWater(float scale)
	{
		for (int i = 0; i < waterTransforms.Length; i++)
		{
			if (waterTransforms[i] == null)
			{
				continue;
			}
			waterTransforms[i].localScale = new Vector3(waterTransforms[i].localScale.x, scale, waterTransforms[i].localScale.z);
		}
	}

	private void UpdateWaterEffect(bool forceUpdate = false)
	{
		if(!Configuration.CanUseEffectOnThisDevice())
		{
			return;
		}

		// The water line in local space, shifted by waterEffectOffset, is taken to world space,
		// then screen space, then normalized and clamped to 0..1.
		Vector3 pos = new Vector3(0f, mCurrentFillAmount + waterEffectOffset, 0f);
		pos = cachedTransform.TransformPoint(pos);
		pos = waterCamera.WorldToScreenPoint(pos);
		float f = pos.y * mWaterEffectCoefficient;
		f = f < 0 ? 0f : f > 1f ? 1f: f;
		// The forced setter writes the material at once. The plain field waits for
		// WaterEffect.Update to notice the change.
		if (forceUpdate)
		{
			waterEffect.forcedYLimit = f;
		}
		else
		{
			waterEffect.yLimit = f;
		}
	}

	public void OnUpdateTime(float time)
	{
		waterStarsController.OnUpdateTime(time);

		mNeededFillAmount = time * mWaterFillCoefficient + mTopPos;
		// The speed is the whole gap, so Update closes it in about one second. The sign records
		// the direction.
		mFillAmountSpeed = mNeededFillAmount - mCurrentFillAmount;
		mFillAmountSpeedCoef = mFillAmountSpeed > 0f ? 1 : mFillAmountSpeed == 0 ? 0 : -1;

		waterStarsController.OnUpdateTime(time);
	}

	void Update()
	{
		// Multiplying by the sign handles both directions: a rise stops once current reaches
		// needed, a fall once it drops to needed. With a sign of 0 both sides are 0, so nothing
		// moves.
		if(mCurrentFillAmount * mFillAmountSpeedCoef >= mNeededFillAmount * mFillAmountSpeedCoef)
		{
			return;
		}

		mCurrentFillAmount += mFillAmountSpeed * Time.deltaTime;
		SetScaleToWater(mCurrentFillAmount);
		UpdateWaterEffect();
	}

	void OnEnable()
	{
		waterCamera.gameObject.SetActive(true);
	}

	void OnDisable()
	{
		waterCamera.gameObject.SetActive(false);
	}

	private void OnCreateBubblesRequest()
	{
		// Converts the last touch from screen to world through the water camera, then to local
		// space. The Vector2 cast drops z.
		Vector2 pos = UICamera.lastTouchPosition;
		pos = (Vector2)waterCamera.ScreenToWorldPoint(pos);
		pos = cachedTransform.InverseTransformPoint(pos);

		ParticleSystem bubbles = Instantiate<ParticleSystem>(bubblesPrefab);
		bubbles.transform.parent = cachedTransform;
		bubbles.transform.localPosition = pos;
		// Scale is reset after parenting. The instance is destroyed after particlesLifeTime.
		bubbles.transform.localScale = Vector3.one;

		Destroy(bubbles.gameObject, particlesLifeTime);
	}
}
