/*
 * Coin pack button that turns grey while held. On release it writes its gem cost into the shared
 * coin tab, which shows the cost and later spends it.
 */
using UnityEngine;

public class BuyCoinBut : MonoBehaviour {

	public int gemCost;

	private UISprite mySprite;

	void Start () {
		mySprite = GetComponent<UISprite>();
	}

	void OnPress(bool pressed) {
		if (pressed) {
			mySprite.color = Color.gray;
		} else {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
			mySprite.color = Color.white;
			BuyCoinTab.instance.priceLabel.text = gemCost.ToString("N0");
			BuyCoinTab.instance.gemCost = gemCost;
		}
	}
}
