/*
 * A single-instance confirmation dialog driven through static methods. Create fills either the
 * plain description or the half text with a price and currency icon, shows the window and stores
 * the callback; Confirm hides the window and passes the answer to that callback. Awake must have
 * run before any static call.
 */
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour {
	public UILabel description, halfDes, priceLabel;
	public UISprite gem;
	public UISprite coin;
	public GameObject window;
	/// <summary>
	/// Set in Awake; if several windows exist, the last one to awake is used.
	/// </summary>
	private static ConfirmationWindow instance;

	private GenericCallback<bool> cb;

	void Awake(){
		instance = this;
	}

	public static void Create(string text, GenericCallback<bool> callback){
		instance.description.text = text;
		instance.halfDes.text = string.Empty;
		instance.priceLabel.text = string.Empty;
		instance.gem.enabled = false;
		instance.coin.enabled = false;
		instance.window.SetActive(true);
		// Replaces any earlier callback, so only the caller of the latest Create hears the answer.
		instance.cb = callback;
	}

	public static void Create(string text, ItemCost cost, GenericCallback<bool> callback){
		instance.description.text = string.Empty;
		instance.halfDes.text = text;
		instance.priceLabel.text = cost.amount.ToString();
		instance.gem.enabled = cost.currency == InGameCurrency.gem;
		instance.coin.enabled = cost.currency == InGameCurrency.coin;
		instance.window.SetActive(true);
		instance.cb = callback;
	}

	public static void Confirm(bool confirm){
		instance.window.SetActive(false);
		if(instance.cb != null)
			instance.cb(confirm);
	}
}
