/*
 * Puts a randomly chosen background from PersonageBackgroundSelector.Instance on the attached
 * UITexture when it has no texture yet. Checking in both Awake and Start gives a second try if the
 * selector instance is still null during Awake.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class RandomLoaderScreenSelector : MonoBehaviour {

	private UITexture m_Texture;

	private UITexture Texture{
		get{
			if(m_Texture == null){
				m_Texture = GetComponent<UITexture>();
			}
			return m_Texture;
		}
	}

	void Awake(){
		CheckBackground();
	}

	void Start () {
		CheckBackground();
	}

	void CheckBackground(){
		if(PersonageBackgroundSelector.Instance == null || Texture.mainTexture != null)
			return;
	
		// The int overload of Random.Range excludes its upper bound, so with Count 3 the index is
		// 0, 1 or 2.
		int index = Random.Range(0, PersonageBackgroundSelector.Instance.Count);
		
		Texture.mainTexture = PersonageBackgroundSelector.Instance.GetBackgroundByIndex(index);
	}
}
