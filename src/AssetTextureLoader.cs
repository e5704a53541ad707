/*
 * Sets a SpriteRenderer's sprite from an asset dictionary keyed by name, and clears it again.
 * After a sprite is set or cleared, it sends a named message to the receiver object.
 * BundleTextureLoader asks NeedToLoadSprite whether a load is needed, then passes loaded assets to
 * OnAssetsLoaded and calls RemoveSprite when it unloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof (SpriteRenderer))]

public class AssetTextureLoader : MonoBehaviour
{
	[SerializeField]
	private GameObject reciever;
	
	[SerializeField]
	private string onLoadMessage;
	
	[SerializeField]
	private string onUnloadMessage;
	
	[SerializeField]
	private string _assetName;
	
	private SpriteRenderer m_SpriteRenderer;
	
	private SpriteRenderer SpriteRenderer
	{
		get
		{
			if(m_SpriteRenderer == null)
			{
				m_SpriteRenderer = GetComponent<SpriteRenderer>();
			}
			return m_SpriteRenderer;
		}
	}
	
	public string assetName
	{
		get
		{
			return _assetName;
		}
	}

	public bool NeedToLoadSprite()
	{
		return SpriteRenderer != null && SpriteRenderer.sprite == null;
	}
	
	public void OnAssetsLoaded(IDictionary<string, Object> assets)
	{
		// An existing sprite is never replaced, so a repeated load sends no second load message.
		if(SpriteRenderer == null || SpriteRenderer.sprite != null)
		{
			return;
		}
		
		if(assets == null)
		{
			return;
		}
		
		Object result = null;
		// A missing name leaves result null, and the cast turns a non-sprite asset into null, so
		// both cases return without a message.
		assets.TryGetValue(assetName, out result);
		Sprite sprite = result as Sprite;
		
		if(sprite == null)
		{
			return;
		}
		
		SpriteRenderer.sprite = sprite;
		
		reciever.SendMessage(onLoadMessage);
	}
	
	public void RemoveSprite()
	{
		if(SpriteRenderer == null)
		{
			return;
		}
		SpriteRenderer.sprite = null;
		
		// The unload message is sent even when no sprite was set.
		reciever.SendMessage(onUnloadMessage);
	}
}
