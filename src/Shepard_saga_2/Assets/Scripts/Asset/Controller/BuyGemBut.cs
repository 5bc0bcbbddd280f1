/*
 * Gem pack button that reads the store price for its sku at start. On release it copies that price
 * and sku into the shared gem tab, so the tab's buy button purchases this pack.
 */
using UnityEngine;

public class BuyGemBut : MonoBehaviour {

	public string sku;
	public string priceString = string.Empty;

	private UISprite mySprite;
	
	void Start () {
		mySprite = GetComponent<UISprite>();
		string price = ZalladexIAP.IapController.instance.getPriceString(sku);
		// Only a string longer than one character replaces priceString, so an empty result keeps
		// the inspector value.
		if (price.Length > 1) {
			priceString = price;
		}
	}

	void OnPress(bool pressed) {
		if (pressed) {
			mySprite.color = Color.gray;
		} else {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
			mySprite.color = Color.white;
			BuyGemTab.instance.priceLabel.text = priceString;
			BuyGemTab.instance.sku = sku;
		}
	}
}
