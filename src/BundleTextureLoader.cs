/*
 * Runs a bundle state machine in Update. It asks AssetBundleManager whether the bundle is cached,
 * and downloads it from the server while tries remain. Once the bundle is loaded, it loads the
 * loaders' sprites from cache while this object's y lies within m_ReactionPath of m_CheckPosition,
 * and removes them once it leaves. Manager callbacks move the state. _IsOnLoadingFromCache keeps a
 * single cache load pending at a time. _IsOnRemoving lets a load that finishes after the object
 * left be discarded. A removal or load requests Resources.UnloadUnusedAssets on the following
 * Update.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using Com.Drasara.Match3;
using com.drasara.core.assetBundle;

public class BundleTextureLoader : MonoBehaviour {

	/// <summary>
	/// The flow is NotChecked, OnChecking, then Loaded or NotLoaded. NotLoaded goes to OnLoading,
	/// which returns to Loaded or NotLoaded. The OnChecking and OnLoading states only wait for a
	/// callback.
	/// </summary>
	private enum BundleLoadingState : byte
	{
		NotChecked = 0,
		OnChecking,
		NotLoaded,
		OnLoading,
		Loaded
	}

	[SerializeField]
	[FormerlySerializedAs("configBundleId")]
	private string m_ConfigBundleId;
	private BundleInfo _BundleInfo;

	[FormerlySerializedAs("loadBundleTryCount")]
	[SerializeField]
	private int m_LoadBundleTryCount = 1;

	[FormerlySerializedAs("mAssetLoaders")]
	[SerializeField]
	private AssetTextureLoader[] m_AssetLoaders;

	[FormerlySerializedAs("reactionPath")]
	[SerializeField]
	private int m_ReactionPath;
	[FormerlySerializedAs("checkPosition")]
	[SerializeField]
	private Vector3 m_CheckPosition;

	private BundleLoadingState _BundleLoadingState;

	void Awake()
	{
		BundleInfo resultBundleInfo;
		Configuration.TryGetBundleInfoByIslandBundleId(m_ConfigBundleId, out resultBundleInfo);
		_BundleInfo = resultBundleInfo;
	}

	private bool _IsOnLoadingFromCache;
	private bool _IsOnRemoving;
	private bool _NeedToCallClean;
	private string[] _AssetNames;

	void Update()
	{
		// The unload is deferred to the start of the next Update after a callback or removal sets
		// the flag.
		if (_NeedToCallClean)
		{
			_NeedToCallClean = false;
			Resources.UnloadUnusedAssets();
		}

		switch (_BundleLoadingState)
		{
			case BundleLoadingState.NotChecked:
				{
					_BundleLoadingState = BundleLoadingState.OnChecking;
					AssetBundleManager.instance.IsAssetBundleCached(_BundleInfo, OnBundleCachedAnswerEvent);
				}
					return;
			case BundleLoadingState.OnChecking:
				break;

			case BundleLoadingState.NotLoaded:
				{
					// With no tries left, the state stays NotLoaded for good. For example, with a
					// count of 1 a single failed download ends all requests.
					if (m_LoadBundleTryCount <= 0)
					{
						break;
					}
					m_LoadBundleTryCount--;
					_BundleLoadingState = BundleLoadingState.OnLoading;
					AssetBundleManager.instance.LoadBundleFromServerRequest(_BundleInfo, OnLoadBundleFromServerEvent);
				}
					break;

			case BundleLoadingState.OnLoading:
				break;

			case BundleLoadingState.Loaded:

				float dist = Mathf.Abs(transform.position.y - m_CheckPosition.y);
				// Example: the object is at y 3.5, the check at 0 and the path is 4, so it is in
				// range and sprites load.
				if (dist <= m_ReactionPath)
				{
					_IsOnRemoving = false;

					if (_IsOnLoadingFromCache)
					{
						break;
					}
					{
						bool sRNeedCheck = false;

						foreach(AssetTextureLoader item in m_AssetLoaders)
						{
							if (item == null)
							{
								continue;
							}
							// The loop stops at the first loader still lacking a sprite. If every
							// loader has one, no cache load is started.
							sRNeedCheck = sRNeedCheck || item.NeedToLoadSprite();
							if (sRNeedCheck)
							{
								break;
							}
						}

						if(!sRNeedCheck)
						{
							break;
						}
					}
					// The name list is built once and reused. Loaders with null or empty names are
					// left out.
					if(_AssetNames == null)
					{
						List<string> listOfAssetNames = new List<string>();
						foreach (AssetTextureLoader loader in m_AssetLoaders)
						{
							if (loader == null)
							{
								continue;
							}
							if (string.IsNullOrEmpty(loader.assetName))
							{
								continue;
							}
							listOfAssetNames.Add(loader.assetName);
						}
						_AssetNames = listOfAssetNames.ToArray();
					}

					_IsOnLoadingFromCache = true;
					AssetBundleManager.instance.LoadBundleFromCache(_BundleInfo, OnLoadBundleFromCacheEvent, typeof(Sprite), _AssetNames);
				}
				else if (!_IsOnRemoving)
				{
					// The removal runs once per exit from range. Coming back in range clears
					// _IsOnRemoving.
					foreach (AssetTextureLoader loader in m_AssetLoaders)
					{
						if (loader == null)
						{
							continue;
						}
						loader.RemoveSprite();
						_NeedToCallClean = true;
					}
					_IsOnRemoving = true;
				}

				break;
		}
	}

	private void OnLoadBundleFromCacheEvent(object o, LoadFromCacheEventArgs e)
	{
		// On a failed load only the flag is cleared, so the next in-range Update tries again.
		if (e.result != LoadFromCacheEventArgs.ResultTypes.Complete)
		{
			_IsOnLoadingFromCache = false;
			return;
		}
		_NeedToCallClean = true;
		// The object left range while the load was pending, so the assets are dropped instead of
		// being applied.
		if (_IsOnRemoving)
		{
			e.assets.Clear();
			_IsOnLoadingFromCache = false;
			return;
		}

		foreach (AssetTextureLoader loader in m_AssetLoaders)
		{
			if (loader == null)
			{
				continue;
			}
			loader.OnAssetsLoaded(e.assets);
		}
		_IsOnLoadingFromCache = false;
	}

	private void OnBundleCachedAnswerEvent(bool isCached)
	{
		_BundleLoadingState = isCached == true ? BundleLoadingState.Loaded : BundleLoadingState.NotLoaded;
	}

	private void OnLoadBundleFromServerEvent(object o, LoadFromServerEventArgs e)
	{
		_BundleLoadingState = e.isBundleSuccessfullyLoaded == true ? BundleLoadingState.Loaded : BundleLoadingState.NotLoaded;
	}
}
