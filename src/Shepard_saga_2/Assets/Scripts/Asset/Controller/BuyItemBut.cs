/*
 * Shop item button that turns grey while held. On release it stores its item and itemID in the
 * shared item tab and asks that tab to refresh.
 */
using UnityEngine;

public class BuyItemBut : MonoBehaviour {

	public string itemID = string.Empty;
	public FarmItem item;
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
			BuyItemTab.instance.chosenItem = item;
			BuyItemTab.instance.chosenItemID = itemID;
			BuyItemTab.instance.Refresh();
		}
	}
}
