/*
 * Loads a sprite when this object comes within reactionPath of checkPosition on the y axis and
 * drops it again when it moves out, telling reciever by SendMessage after each load or unload. Two
 * flags keep a load and a removal from overlapping: a load waits while a removal runs, and a
 * removal waits for a running load.
 */
using UnityEngine;
using System.Collections;

public class TexturePositionLoader : MonoBehaviour {
	
	public GameObject reciever;
	public string onLoadMessage;
	public string onUnloadMessage;
	
	public float reactionPath;
	public Vector3 checkPosition;
	public string pathToImage;
	public string imageName;
	public string assetsBundleName;
	public string fileResolution = "png";
	public int pixelPerUnit = 1;
	
	public SpriteRenderer spriteRenderer;
	
	bool mSpriteInLoading;
	bool mSpriteInRemoving;
	
	void Update() {
		// Only the vertical distance counts; x and z are ignored.
		float dist = Mathf.Abs(transform.position.y - checkPosition.y);
		
		if (dist <= reactionPath) {
			if (spriteRenderer != null && spriteRenderer.sprite == null && !mSpriteInLoading) {
				// Set before starting, so later frames do not start a second load while this one
				// runs.
				mSpriteInLoading = true;
				StartCoroutine(LoadSprite());
			}
		} else {
			if (spriteRenderer != null && spriteRenderer.sprite != null && !mSpriteInRemoving) {
				StartCoroutine(DestroySprite());
			}
		}
	}
	
	IEnumerator LoadSprite() {
		
		if (spriteRenderer == null || spriteRenderer.sprite != null) {
			mSpriteInLoading = false;
			yield break;
		}
		
		while(mSpriteInRemoving) {
			yield return null;
		}
		
		// pathToImage is a Resources path, given without a file extension.
		ResourceRequest request = Resources.LoadAsync<Sprite>(pathToImage);
		yield return request;
		
		spriteRenderer.sprite = request.asset as Sprite;
		
		mSpriteInLoading = false;

		if (reciever != null) {
			reciever.SendMessage(onLoadMessage);
		}
	}
	
	IEnumerator LoadStreamingSprite() {
		
		if (spriteRenderer == null || spriteRenderer.sprite != null) {
			mSpriteInLoading = false;
			yield break;
		}
		
		while(mSpriteInRemoving) {
			yield return null;
		}
		
		WWW request = new WWW(string.Format("file://{0}/{1}.{2}", Application.streamingAssetsPath, pathToImage, fileResolution));
		yield return request;
		
		if (!string.IsNullOrEmpty(request.error)) {
			request.Dispose();
			request = null;
			
			mSpriteInLoading = false;
			
			yield break;
		}
		
		Sprite s = null;
		// Pixels are copied into a new texture without mipmaps, with the pivot at the centre and
		// pixelPerUnit pixels per unit.
		s = Sprite.Create(new Texture2D(request.texture.width, request.texture.height, request.texture.format, false), new Rect(0, 0, request.texture.width, request.texture.height), new Vector2(0.5f, 0.5f), pixelPerUnit);
		s.texture.SetPixels32(request.texture.GetPixels32());
		s.texture.Apply(false);
		
		spriteRenderer.sprite = s;
		
		request.Dispose();
		request = null;
		
		mSpriteInLoading = false;
		
		if (reciever != null) {
			reciever.SendMessage(onLoadMessage);
		}
	}
	
	IEnumerator DestroySprite() {
		if (mSpriteInRemoving) {
			yield break;
		}
		
		mSpriteInRemoving = true;
		
		while(mSpriteInLoading) {
			yield return null;
		}
		
		if (spriteRenderer == null || spriteRenderer.sprite == null) {
			mSpriteInRemoving = false;
			yield break;
		}
		
		// Clearing the sprite first leaves it unreferenced, so the later UnloadUnusedAssets can
		// free it.
		spriteRenderer.sprite = null;
		
		yield return null;
		
		Resources.UnloadUnusedAssets();

		yield return null;
		
		mSpriteInRemoving = false;
		
		if (reciever != null) {
			reciever.SendMessage(onUnloadMessage);
		}
	}
}
