/*
 * Blits each camera frame through a material made from blurShader. Start disables the component
 * when image effects or the shader are unsupported.
 */
using UnityEngine;

public class BlurEffect : MonoBehaviour
{

	public Shader blurShader = null;

	/// <summary>
	/// The static material is shared by every instance, and the first instance's shader builds it.
	/// Disabling any instance destroys it, and the next access rebuilds it.
	/// </summary>
	private static Material m_Material = null;
	protected Material material {
		get {
			if (m_Material == null) {
				m_Material = new Material(blurShader);
					m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}

	protected void OnDisable ()
	{
		if (m_Material)
			DestroyImmediate (m_Material);
	}

	// Use this for initialization
	protected void Start ()
	{
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}

		if (!blurShader || !material.shader.isSupported) {
			enabled = false;
			return;
		}

	}


	
	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{

		Graphics.Blit (source, destination, material);
}
}
