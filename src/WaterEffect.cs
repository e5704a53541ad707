/*
 * Full-screen image effect that blits through a material from waterShader, and it also runs in
 * edit mode. Update sends _OffsTime every frame. Each public parameter has a private copy, and
 * Update resends a parameter only when the field differs from its copy. The forced* properties set
 * and send a parameter at once.
 */
using UnityEngine;
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Blur/Water")]
public class WaterEffect : MonoBehaviour
{
	public Shader waterShader = null;
	public Shader waterEditorShader = null;
	
	/// <summary>
	/// Shared by all instances. The first access creates it and sends all four current values, so a
	/// new material starts in sync. Disabling any instance destroys it.
	/// </summary>
	private static Material m_Material = null;

	private float _yLimit;
	[Range(0f, 1f)]
	public float yLimit;

	private float _offsetAcceleration;
	public float offsetAcceleration;
	private float _waterXDistortion;
	public float waterXDistortion;
	private float _waterYDistortion;
	public float waterYDistortion;

	public float forcedYLimit
	{
		get { return yLimit; }
		set
		{
			yLimit = value;
			UpdateLimit();
		}
	}

	public float forcedOffsetAcceleration
	{
		get { return offsetAcceleration; }
		set 
		{
			offsetAcceleration = value;
			UpdateOffsetAcceleration();
		}
	}

	public float forcedWaterXDistortion
	{
		get { return waterXDistortion; }
		set 
		{
			waterXDistortion = value;
			UpdateWaterXDist();
		}
	}

	public float forcedWaterYDistortion
	{
		get { return waterYDistortion; }
		set 
		{
			waterYDistortion = value;
			UpdateWaterYDist();
		}
	}

	protected Material material {
		get {
			if(m_Material == null)
			{
				m_Material = new Material(waterShader);
				m_Material.hideFlags = HideFlags.HideAndDontSave;
				
				UpdateLimit();
				UpdateOffsetAcceleration();
				UpdateWaterXDist();
				UpdateWaterYDist();
			}
			return m_Material;
		}
	}

	protected void OnDisable() 
	{
		if(m_Material)
			DestroyImmediate(m_Material);
	}
	
	// Use this for initialization
	protected void Start () 
	{
		if(!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}

		Debug.Log("SHADERSHADER");

	
		if(!waterShader || !material.shader.isSupported)
		{
			enabled = false;
			return;
		}
	}

	void Update()
	{
		// Real time since startup, unaffected by Time.timeScale.
		material.SetFloat("_OffsTime", Time.realtimeSinceStartup);
		// Example: yLimit changed from 0.3 to 0.4 in the inspector, so this frame sends 0.4 and
		// stores it in _yLimit.
		if (_yLimit != yLimit)
		{
			UpdateLimit();
		}
		if (_offsetAcceleration != offsetAcceleration)
		{
			UpdateOffsetAcceleration();
		}
		if (_waterXDistortion != waterXDistortion)
		{
			UpdateWaterXDist();
		}
		if (_waterYDistortion != waterYDistortion)
		{
			UpdateWaterYDist();
		}
	}

	private void UpdateLimit()
	{
		_yLimit = yLimit;
		material.SetFloat("_YLimit", yLimit);
	}

	private void UpdateOffsetAcceleration()
	{
		_offsetAcceleration = offsetAcceleration;
		material.SetFloat("_OffsAccel", offsetAcceleration);
	}

	private void UpdateWaterXDist()
	{
		_waterXDistortion = waterXDistortion;
		material.SetFloat("_CosXDist", waterXDistortion);
	}

	private void UpdateWaterYDist()
	{
		_waterYDistortion = waterYDistortion;
		material.SetFloat("_CosYDist", waterYDistortion);
	}
	
	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}
}
