/*
 * Puts one sprite, addressed as bundle name slash asset name, into this object's Image and
 * SpriteRenderer where present, on Start and also in the editor; Remove, called on destroy, clears
 * both sprites.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class VariantSpriteSwapper : MonoBehaviour {

	public string AssetBundleName;
	public string AssetName;
	
	public Image ImageComponent;
	public SpriteRenderer SpriteComponent;
	
	void Start () {
		// Replaces any references set in the Inspector with this object's own components.
		ImageComponent = this.gameObject.GetComponent<Image>();
		SpriteComponent = this.gameObject.GetComponent<SpriteRenderer>();
		LoadSprite();
	}
	
	//===========
	// Manual Loading
	//===========
	public void LoadSprite() {
		if(ImageComponent) {
			ImageComponent.sprite = AssetBundleLoader.LoadAsset<Sprite>(AssetBundleName + "/" + AssetName);
		}
		if(SpriteComponent) {
			SpriteComponent.sprite = AssetBundleLoader.LoadAsset<Sprite>(AssetBundleName + "/" + AssetName);
		}
	}
	
	void OnDestroy() {
		Remove();
	}
	public void Remove() {
		if(ImageComponent) { ImageComponent.sprite = null; }
		if(SpriteComponent) { SpriteComponent.sprite = null; }
	}
}
