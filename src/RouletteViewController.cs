/*
 * Drives a prize wheel. UpdateView lays the item views out in a circle. GenerateReward picks the
 * winning index and a stop angle. The player drags the field by touch, and on release Roulling
 * eases the field to that angle, awards the item and restores the buttons. The input handlers and
 * the two coroutines share the press angles and the mRoulIsBlocked and KeepRoulling flags, which
 * decide whether a release spins the wheel or only eases it back through ToReturnAngle. Listener
 * is told when the wheel moves, stops, is closed, asks for a respin or adds an item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class RouletteViewController : MonoBehaviour
{
    public const string ROULLETE_RESPIN_MESSAGE = "roullete_respin_message";

	[FormerlySerializedAs("Field")]
	[SerializeField]
	GameObject m_Field;
	[FormerlySerializedAs("ItemsPanel")]
	[SerializeField]
	GameObject m_ItemsPanel;
	[FormerlySerializedAs("enabledMessageContainer")]
	[SerializeField]
	GameObject m_EnabledMessageContainer;
	[SerializeField]
	[FormerlySerializedAs("disabledMessageContainer")]
	GameObject m_DisabledMessageContainer;
	[FormerlySerializedAs("timer")]
	[SerializeField]
	TextMesh m_Timer;
	[FormerlySerializedAs("ButtonTake")]
	[SerializeField]
	GameObject m_ButtonTake;
	[SerializeField]
	[FormerlySerializedAs("ButtonRespin")]
	GameObject m_ButtonRespin;
	[SerializeField]
	[FormerlySerializedAs("RespinButtonMesh")]
	TextMesh m_RespinButtonMesh;
	
	/// <summary>
	/// Degrees of accumulated field rotation between two click sounds in Roulling.
	/// </summary>
	[FormerlySerializedAs("clickAngle")]
	[SerializeField]
	float m_ClickAngle = 45;
	[FormerlySerializedAs("Radius")]
	[SerializeField]
	float m_Radius = 250;
	/// <summary>
	/// Offset in degrees added to an item's angle when working out where the field should stop,
	/// both in GenerateReward and in the empty-cell correction in Roulling.
	/// </summary>
	[FormerlySerializedAs("roulleteIndexAngle")]
	[SerializeField]
	float m_RoulleteIndexAngle;
	/// <summary>
	/// Duration in seconds of the constant-speed turn from an empty cell onto the selected item.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("RotateToSelectedItemTime")]
	float m_RotateToSelectedItemTime = 0.5f;
	[SerializeField]
	[FormerlySerializedAs("ItemVCs")]
	List<RoulleteItemView> ItemVCs = new List<RoulleteItemView>();
	[SerializeField]
	[FormerlySerializedAs("roulleteSpellListController")]
	RoulleteSpellListController m_RoulleteSpellListController;
	[SerializeField]
	[FormerlySerializedAs("rouletteClickSource")]
	private AudioSource m_RouletteClickSource;
	[SerializeField]
	[FormerlySerializedAs("roulettePriseSource")]
	private AudioSource m_RoulettePriseSource;
	[SerializeField]
	[FormerlySerializedAs("respinByCrystal")]
	private GameObject m_RespinByCrystal;
	[SerializeField]
	[FormerlySerializedAs("purhsareLoader")]
	private GameObject m_PurhsareLoader;
	[SerializeField]
	[FormerlySerializedAs("itemPrefab")]
	private GameObject m_ItemPrefab;
	[FormerlySerializedAs("ButtonsContainer")]
	[SerializeField]
	private GameObject m_ButtonsContainer;
	[SerializeField]
	[FormerlySerializedAs("allButtonEnabledPosition")]
	private Vector2 m_AllButtonEnabledPosition;
	[SerializeField]
	[FormerlySerializedAs("respinDisabledPosition")]
	private Vector2 m_RespinDisabledPosition;
	[SerializeField]
    private GameObject m_ForceShowQuestionPanel;
    [SerializeField]
    private Collider m_RoulleteCollider;
	
	/// <summary>
	/// Angle of each item in degrees, spaced by _angleStep. It is filled only by the first
	/// UpdateView call that finds it null.
	/// </summary>
	float[] _angles;
	float _angleStep;
	/// <summary>
	/// Seconds a won item takes to fly to its target.
	/// </summary>
	public static float ROULLETE_ITEM_DROP_TIME = 0.5f;
	static System.Random _RAND = new System.Random();
    /// <summary>
    /// While the wheel is held, Update uses _isPressed and _updateTime to pull mStartAngle up to
    /// mEndAngle every 0.1 s. The release speed therefore reflects only the last part of the drag.
    /// </summary>
    bool _isPressed;
	float _updateTime;
	float mStartAngle;
	float mEndAngle;
	/// <summary>
	/// Touch angle at the previous drag event. OnDrag rotates the field by the difference from it.
	/// </summary>
	float mPrevRotateAngle;
	/// <summary>
	/// Field z rotation captured at the start of a fresh press. ToReturnAngle eases back relative
	/// to it.
	/// </summary>
	float mReturnAngle;
	/// <summary>
	/// True while a coroutine animates the field. OnPress, OnDrag and OnClosePanelRequest do
	/// nothing then.
	/// </summary>
	bool mRoulIsBlocked;
	/// <summary>
	/// When set, a release only eases the field back and does not spin it.
	/// </summary>
	bool KeepRoulling;
	/// <summary>
	/// Index of the winning item, returned by Model.GenerateReward.
	/// </summary>
	int SelectedNumber;
	
	/// <summary>
	/// Target angle, and whether it lies on an empty cell. Both are written by GenerateReward and
	/// read by Roulling.
	/// </summary>
	float mStopAngle;
	bool mIsStopppedOnEmpty;
	public TextMesh Timer
    {
        get
        {
            return m_Timer;
        }
    }
	
	
	Roullete _model;
	public Roullete Model
	{
		set
		{
			// Assigning the same model keeps the flags. A different model clears them through
			// Reset.
			if (_model == value)
				return;
			_model = value;
			Reset();
		}
		get
		{
			return _model;
		}
	}
	
	internal IRouletteListener Listener
	{
		get;
		set;
	}
	
	void Reset()
	{
		mRoulIsBlocked = false;
		KeepRoulling = false;
	}

	void Update () 
	{
		if (_isPressed)
		{
			_updateTime -= Time.deltaTime;
			if (_updateTime <= 0)
			{
				_updateTime = 0.1f;
				mStartAngle = mEndAngle;
			}
		}
	}
	
	/// <summary>
	/// Refreshes texts, item views and button layout from Model. Does nothing until a model with
	/// items is set.
	/// </summary>
	public void UpdateView()
	{
		if (_model == null || _model.Items == null)  return;        
        m_RoulleteSpellListController.UpdateView();

		m_RespinButtonMesh.text = _model.RespinCost.ToString();
		
		m_EnabledMessageContainer.gameObject.SetActive(Model.canRoulNow);
		m_DisabledMessageContainer.gameObject.SetActive(!Model.canRoulNow);
		bool needPositionsRecalc = false;
		// Angles are laid out once and reused later. With 8 items the step is 45, giving 0, 45 and
		// so on up to 315.
		if (_angles == null)
		{
			_angles = new float[Model.Items.Length];
			_angleStep = 360.0f / Model.Items.Length;
			needPositionsRecalc = true;
		}
		RoulleteItemView itemView = null;
		for (int i = 0; i != Model.Items.Length; i++)
		{
            bool isNew = true;
			if (ItemVCs.Count <= i)
			{
				itemView = UnityEngine.Object.Instantiate(m_ItemPrefab).GetComponent<RoulleteItemView>();
				ItemVCs.Add(itemView);
			}
			else if (ItemVCs[i] == null)
			{
				itemView = UnityEngine.Object.Instantiate(m_ItemPrefab).GetComponent<RoulleteItemView>();
				ItemVCs[i] = itemView;
			}
			else
			{
				itemView = ItemVCs[i];
                isNew = false;
			}

			if (i < _model.Items.Length)
				itemView.model = _model.Items[i];
			else
				itemView.model = _model.Items[_model.Items.Length - 1];
			
            if (needPositionsRecalc)
				_angles[i] = 0 + _angleStep * i;
            // Existing views only receive their model. Placement happens only for views created in
            // this call.
            if (!isNew)
                continue;
            
			Vector3 localScale = itemView.transform.localScale; // because when setting parent scale will change
			itemView.transform.parent = m_ItemsPanel.transform;
			itemView.transform.localScale = localScale;
			// Each new view starts m_Radius above the panel centre and is swung around that centre
			// by its angle.
			itemView.transform.localPosition = new Vector3(0, m_Radius, 0);
			itemView.transform.RotateAround(m_ItemsPanel.transform.position, Vector3.back, _angles[i]);
		}

		// GenerateReward returns early when Model.rewardGeneratedPreviously is set, so the earlier
		// result is kept.
		GenerateReward();        
		if (Model.canRoulNow)
		{
			m_ButtonRespin.SetActive(false);
		}

		// When the player state allows a forced showing, the question panel replaces the buttons
		// and the wheel collider is disabled.
		m_ButtonsContainer.SetActive(!PlayerManager.instance.state.CanForceShowRoullete);
		m_ForceShowQuestionPanel.SetActive(PlayerManager.instance.state.CanForceShowRoullete);
		m_RoulleteCollider.enabled = !PlayerManager.instance.state.CanForceShowRoullete;
		
		CheckButtonPositions();
	}
	
	void GenerateReward()
	{
		if (Model.rewardGeneratedPreviously)
			return;
		
		SelectedNumber = Model.GenerateReward();
		
		float addLeft = _angleStep / 2.0f;
		float addRight = _angleStep / 2.0f;

	    // The empty chance grows with taken items. With 2 of 10 taken, emptyPercent is 4, and
	    // randPercent (0.0 to 9.9 in steps of 0.1) is at most 4 for 41 of its 100 values. From
	    // half the items taken onward, an empty landing is always chosen.
	    float emptyPercent = ((float)Model.takenItemsCount / (float)Model.MaxItemsCount) * 10 * 2;
		float randPercent = _RAND.Next(100) / 10.0f;
		bool selectedEmpty = randPercent > emptyPercent ? false : true;

		float angle = _angles[SelectedNumber];
		if (selectedEmpty)
		{
			// An empty landing needs empty cells before the selected one. With none it falls back
			// to a normal landing; otherwise the left margin widens by one step per empty cell.
			int beforesCount = Model.GetEmptyCellsBefore(SelectedNumber);
			if (beforesCount == 0)
				selectedEmpty = false;
			else
				addLeft += beforesCount * _angleStep;
			
			if (selectedEmpty)
				angle -= addLeft * 0.6f * _RAND.Next(20, 100)/100.0f; //shift
		}
		if (!selectedEmpty)
		{
			// A normal landing jitters by less than a quarter step either side. With step 45 that
			// is under 11.25 degrees.
			if (_RAND.Next(2) == 0)
				angle -= addLeft * 0.5f * _RAND.Next(100) / 100.0f;
			else
				angle += addRight * 0.5f * _RAND.Next(100) / 100.0f;
		}
		
		angle += m_RoulleteIndexAngle;
		
		mIsStopppedOnEmpty = selectedEmpty;
		mStopAngle = angle;
	}
	
	/// <summary>
	/// On press down, records the touch angle and, for a fresh press, the field rotation to return
	/// to. On release, converts both angles with GetRightAngle and then either spins the wheel or
	/// eases it back.
	/// </summary>
	void OnPress(bool isDown)
	{

		if (mRoulIsBlocked)
			return;
		
		if (isDown) 
		{
			Vector3 mousePos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
			if (!_isPressed)
			{
				if (KeepRoulling)
				{
					StopCoroutine(ToReturnAngle());
				}
				mReturnAngle = m_Field.transform.rotation.eulerAngles.z; 
			}
			
			_isPressed = isDown;
			// Touch angle in degrees from the +x axis, in the range -180 to 180.
			mStartAngle = Mathf.Atan2((float)mousePos.y, (float)mousePos.x) * 180.0f / (float)Math.PI;
			mPrevRotateAngle = mStartAngle;
		}
		else 
		{
			_isPressed = isDown;
			mStartAngle = GetRightAngle(mStartAngle);
			mEndAngle = GetRightAngle(mEndAngle);
			
			// Without a model, when rolling is not allowed now, or with KeepRoulling set, the
			// field only eases back.
			if (KeepRoulling || Model == null || !Model.canRoulNow)
				StartCoroutine(ToReturnAngle());


			else 
			{
				KeepRoulling = true;
				StartCoroutine(Roulling());
			}
		}
	}
	/// <summary>
	/// Sets KeepRoulling if it is clear. OnPress reads it on release to choose between
	/// ToReturnAngle and Roulling.
	/// </summary>
	void OnMouseDown()
	{
		if (KeepRoulling)
			return;
		
		KeepRoulling = true;
	}
	
	/// <summary>
	/// Turns the field by the change in touch angle since the last event, so the field follows the
	/// finger. mEndAngle keeps the latest angle for the release speed.
	/// </summary>
	void OnDrag()
	{
		if (mRoulIsBlocked) 
			return;
	        
		Vector3 mousePos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
        mEndAngle = Mathf.Atan2((float)mousePos.y, (float)mousePos.x) * 180.0f / (float)Math.PI;
		m_Field.transform.RotateAround(m_Field.transform.position, Vector3.forward, mEndAngle - mPrevRotateAngle);
		mPrevRotateAngle = mEndAngle;
	}
	
	public void OnClosePanelRequest()
	{
		if (mRoulIsBlocked) 
			return;
		
		OnClosePressed();
	}
	
	void OnClosePressed()
	{
		if (Listener != null)
			Listener.OnRoulleteClosed();
	}
	void OnTakePressed()
	{		
		OnClosePressed();
	}
	
	/// <summary>
	/// Hides respin and shows the loader until the listener reports the purchase result through
	/// OnRespinSuccessfull.
	/// </summary>
	void OnRespinPressed()
	{
		m_ButtonRespin.SetActive(false);
		if (m_PurhsareLoader != null)
			m_PurhsareLoader.SetActive(true);
		if (Listener != null)
			Listener.OnRespinRequest(Model, OnRespinSuccessfull);
	}
	
	/// <summary>
	/// On success the buttons hide, KeepRoulling clears so the next release spins, the model
	/// records the respin and a new reward is drawn. On failure the buttons come back and
	/// KeepRoulling stays set.
	/// </summary>
	void OnRespinSuccessfull(bool isSuccessfull)
	{
		m_ButtonTake.gameObject.SetActive(!isSuccessfull);
		m_ButtonRespin.gameObject.SetActive(!isSuccessfull);
		if (m_PurhsareLoader != null)
			m_PurhsareLoader.SetActive(false);
		
		KeepRoulling = !isSuccessfull;
		if (isSuccessfull)
		{
			if (Model != null)
				Model.OnRespinIsBought(isSuccessfull);
			m_EnabledMessageContainer.SetActive(Model.canRoulNow);
			m_DisabledMessageContainer.SetActive(!Model.canRoulNow);
			GenerateReward();
		}
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Maps an Atan2 angle, counter-clockwise from +x, to 0 to 360 measured clockwise from +y. For
	/// example 0 becomes 90, 90 becomes 0, -90 becomes 180, 135 becomes 315 and -45 becomes 135.
	/// </summary>
	float GetRightAngle(float angle)
	{
		if (angle == 0)
			angle = 90;
		else if (angle == 180 || angle == -180)
			angle = 270;
		else if (0 < angle && angle <= 90)
			angle = 90 - angle;
		else if (90 < angle && angle < 180)
			angle = 360 + (90 - angle);
		else if (-90 <= angle && angle < 0)
			angle = 180 + (-90 - angle);
		else if (-180 < angle && angle < -90)
			angle = 270 + (-180 - angle);
		
		return angle;
	}
	
	/// <summary>
	/// Blocks input, eases the field over 0.5 s to a target derived from mReturnAngle, then
	/// unblocks and reports the stop.
	/// </summary>
	IEnumerator ToReturnAngle()
	{
		if (Listener != null)
		    Listener.RoulleteOnMove();
		mRoulIsBlocked = true;
		float roulTime = 0.5f;
		if (m_Field.transform.rotation.eulerAngles.z - mReturnAngle <= 340)
		{
			mReturnAngle -= 360;
		}
		
		float speed = m_Field.transform.rotation.eulerAngles.z - mReturnAngle;
		bool backwards = speed < 0;
		
		float stopAngle = mReturnAngle;
		if (backwards)
		{
			// Here X is the current z plus mReturnAngle. The loops shift the target by whole
			// turns: backwards ends in (X-360, X], forwards in [X, X+360).
			while( stopAngle < m_Field.transform.rotation.eulerAngles.z + mReturnAngle)
			{
				stopAngle += 360;
			}			while( stopAngle > m_Field.transform.rotation.eulerAngles.z + mReturnAngle)
			{
				stopAngle -= 360;
			}
		}
		else
		{
			while( stopAngle > m_Field.transform.rotation.eulerAngles.z + mReturnAngle)
			{
				stopAngle -= 360;
			}
			while( stopAngle < m_Field.transform.rotation.eulerAngles.z + mReturnAngle)
			{
				stopAngle += 360;
			}
		}
		CubicBezierTimeCurve curve = null;
			curve = new CubicBezierTimeCurve(new Vector2(0.2f,0.8f), new Vector2(0.5f,1f), roulTime, false, m_Field.transform.rotation.eulerAngles.z, stopAngle);

		
		float prevValue = m_Field.transform.rotation.eulerAngles.z;
		float time = 0;
		float delta = 0;
		// Each frame applies the delta computed in the previous frame and then samples the eased
		// curve. The last delta is applied once more after the loop.
		while (time < roulTime)
		{
			m_Field.transform.RotateAround(m_Field.transform.position, Vector3.forward, delta);
			yield return null;
			float newV = curve.GetValue(time);
			delta = newV - prevValue;
			prevValue = newV;
			time+= Time.deltaTime;
		}

		m_Field.transform.RotateAround(m_Field.transform.position, Vector3.forward, delta);
		mRoulIsBlocked = false;
		
		if (Listener != null)
			Listener.RoulleteStoped();
	}
	
	/// <summary>
	/// Spins the field to mStopAngle plus whole turns chosen by the release speed, playing clicks
	/// on the way. It then corrects onto the item after an empty stop, flies the item to its
	/// target, informs the listener and restores the buttons.
	/// </summary>
	IEnumerator Roulling()
	{

		if (Model == null)
			yield break;
		
		if (Listener != null)
			Listener.RoulleteOnMove();
		
		mRoulIsBlocked = true;
		m_ButtonTake.gameObject.SetActive(false);
		m_ButtonRespin.gameObject.SetActive(false);
		float roulTime = 0;	
		// Handles a release across the top of the wheel. For example, a start of 5 and an end of
		// 355 become a speed of -10, not +350, and a start of 355 and an end of 5 a speed of +10.
		if (mStartAngle < 10 && mEndAngle > 350)
		{
			mEndAngle -= 360;
		}
		else if (mStartAngle > 350 && mEndAngle < 10)
		{
			mEndAngle += 360;
		}
		
		float speed = mEndAngle - mStartAngle;
		// Speed is the angle change over roughly the last 0.1 s of the drag, in GetRightAngle
		// degrees. Its sign picks the direction of the extra turns.
		bool backwards = speed > 0;
		
		float stopAngle = mStopAngle;
		// The same whole-turn shifting as in ToReturnAngle, with X being mStartAngle plus
		// mEndAngle.
		if (backwards)
		{
			while( stopAngle < mStartAngle + mEndAngle)
			{
				stopAngle += 360;
			}			while( stopAngle > mStartAngle + mEndAngle)
			{
				stopAngle -= 360;
			}
		}
		else
		{
			while( stopAngle > mStartAngle + mEndAngle)
			{
				stopAngle -= 360;
			}
			while( stopAngle < mStartAngle + mEndAngle)
			{
				stopAngle += 360;
			}
		}
		// Faster flicks add more turns and time. A speed of 12 adds 720 degrees over 2.5 s; a
		// speed of 40 adds 1440 degrees over 4 s.
		if (Mathf.Abs(speed) < 7)
		{
			stopAngle += 360*(backwards ? -1 : 1);
			roulTime = 2;
		}
		else if (Mathf.Abs(speed) < 15)
		{
			stopAngle += 720*(backwards ? -1 : 1);
			roulTime = 2.5f;
		}
		else if (Mathf.Abs(speed) < 30)
		{
			stopAngle += 1080f*(backwards ? -1 : 1);
			roulTime = 3;
		}
		else
		{
			stopAngle += 1440f*(backwards ? -1 : 1);
			roulTime = 4;
		}
		
		
		CubicBezierTimeCurve curve = null;
			curve = new CubicBezierTimeCurve(new Vector2(0.2f,0.8f), new Vector2(0.5f,1f), roulTime, false, m_Field.transform.rotation.eulerAngles.z, stopAngle);

		float prevValue = m_Field.transform.rotation.eulerAngles.z;		
		float time = 0;
		float delta = 0;
		float deltaSumm = 0;
		while (time < roulTime)
		{
			m_Field.transform.RotateAround(m_Field.transform.position, Vector3.forward, delta);
			yield return null;
			float newV = curve.GetValue(time);
			delta = newV - prevValue;
			deltaSumm += delta;
			prevValue = newV;
			time += Time.deltaTime;
			
			// One click per m_ClickAngle degrees of accumulated turn. With 45 that is eight clicks
			// per full turn.
			if (Mathf.Abs(deltaSumm) >= m_ClickAngle)
			{
				deltaSumm = 0;
				SoundManager.instance.Play(m_RouletteClickSource);
			}
		}
		
		m_Field.transform.RotateAround(m_Field.transform.position, Vector3.forward, delta);

		yield return new WaitForSeconds(1);
		
		// From an empty cell, the field turns at constant speed onto the exact angle of the
		// selected item over m_RotateToSelectedItemTime seconds.
		if (mIsStopppedOnEmpty)
		{
			
			float angleSpeed = 0;
			float angle = _angles[SelectedNumber] + m_RoulleteIndexAngle;			
			// When the target is below the current z the path crosses 0. The target gains 360, and
			// the loop keeps running until z wraps from above 350 to below 10.
			bool waitZeroDegrees = false; 
			if (angle < m_Field.transform.eulerAngles.z)
			{
				waitZeroDegrees = true;
				angle += 360;
				angleSpeed = (angle - m_Field.transform.eulerAngles.z) / m_RotateToSelectedItemTime;
			}
			else
			{
				angleSpeed = (angle - m_Field.transform.eulerAngles.z) / m_RotateToSelectedItemTime;
			}
			while (m_Field.transform.eulerAngles.z < _angles[SelectedNumber] + m_RoulleteIndexAngle || waitZeroDegrees)
			{
				float prevAngle = m_Field.transform.eulerAngles.z; 
				m_Field.transform.RotateAround(m_Field.transform.position, Vector3.forward, angleSpeed * Time.deltaTime);
				if (waitZeroDegrees && prevAngle > 350 && m_Field.transform.eulerAngles.z < 10)
					waitZeroDegrees = false;
				
				// Overshoot is clamped by setting the rotation exactly to the item angle.
				if (m_Field.transform.eulerAngles.z >= angle)
					m_Field.transform.rotation = Quaternion.Euler(new Vector3(0, 0, _angles[SelectedNumber] + m_RoulleteIndexAngle));
				yield return null;
			}
			
			yield return new WaitForSeconds(0.3f);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		Vector3 pos = Vector3.zero;
		// Money and energy fly to a position from the listener. Spells fly to their entry in the
		// spell list, which is shown first. Any other type keeps pos at Vector3.zero.
		switch (ItemVCs[SelectedNumber].model.itemType)
		{
		case RoulleteItem.ItemType.money :
		case RoulleteItem.ItemType.energy :
				if (Listener != null)
					pos = Listener.GetMovePositionForRoulleteItem(ItemVCs[SelectedNumber].model.itemType);
			break;
		case RoulleteItem.ItemType.spell :
			m_RoulleteSpellListController.Show();
			while (m_RoulleteSpellListController.isBusy)
				yield return null;
			pos = m_RoulleteSpellListController.GetPositionForSpell(ItemVCs[SelectedNumber].model.thingId);
			yield return new WaitForSeconds(0.3f);
			break;
		}
		// Saved so the view can be put back at its slot on the wheel after the flight.
		Vector3 returnPos = ItemVCs[SelectedNumber].transform.position;
		ItemVCs[SelectedNumber].curveMover.MoveTo(pos, ROULLETE_ITEM_DROP_TIME);
		ItemVCs[SelectedNumber].OnTake();
		while (ItemVCs[SelectedNumber].curveMover.onMoving)
			yield return null;
		
		// The listener receives the reward only after the flight has finished.
		if (Listener != null)
			Listener.OnItemAdded(Model.GetReward());
		
		switch (ItemVCs[SelectedNumber].model.itemType)
		{
		case RoulleteItem.ItemType.money :
		case RoulleteItem.ItemType.energy :
			break;
		case RoulleteItem.ItemType.spell :
			ItemVCs[SelectedNumber].gameObject.SetActive(false);
			yield return new WaitForSeconds(0.3f);
			m_RoulleteSpellListController.Hide();
			while (m_RoulleteSpellListController.isBusy)
				yield return null;
			m_RoulleteSpellListController.cachedGameObject.SetActive(false);
			break;
		}

		ItemVCs[SelectedNumber].model = null;
		ItemVCs[SelectedNumber].transform.position = returnPos;
		yield return new WaitForSeconds(0.1f);
		ItemVCs[SelectedNumber].model = null;
		
		// Take is always offered after a spin; respin only when the model allows another roll.
		m_ButtonTake.gameObject.SetActive(true);
		if (Model.canRoulAgain)
		{
			m_RespinByCrystal.gameObject.SetActive(true);			
			m_ButtonRespin.gameObject.SetActive(true);
			m_RespinButtonMesh.text = _model.RespinCost.ToString();
		}
		CheckButtonPositions();
		mRoulIsBlocked = false;
		m_EnabledMessageContainer.SetActive(Model.canRoulNow);
		m_DisabledMessageContainer.SetActive(!Model.canRoulNow);
		if (Listener != null)
			Listener.RoulleteStoped();
	}
	
	/// <summary>
	/// Places the button row for both buttons or for take only, depending on whether respin is
	/// active in the hierarchy. Call it after toggling the respin button.
	/// </summary>
	public void CheckButtonPositions()
	{
		if (m_ButtonRespin.activeInHierarchy)
		{
			m_ButtonsContainer.transform.localPosition = m_AllButtonEnabledPosition;
		}
		else
		{
			m_ButtonsContainer.transform.localPosition = m_RespinDisabledPosition;
		}
	}
}
