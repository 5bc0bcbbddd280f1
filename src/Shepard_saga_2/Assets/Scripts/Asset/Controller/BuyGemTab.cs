/*
 * Gem purchase tab shared through a static instance. Pack buttons set its sku and price label, and
 * confirmBuy hands the sku to the in-app purchase controller. OnTransactionCompleted is registered
 * at startup as that controller's completion callback and turns the reported product into a gem
 * amount.
 */
using UnityEngine;

public class BuyGemTab : MonoBehaviour {

	public static BuyGemTab instance;
	public UILabel priceLabel;
	public string sku;

	void Awake() {
		instance = this;
		string price = ZalladexIAP.IapController.instance.getPriceString(sku);
		// A price of one character or less leaves the label's inspector text unchanged.
		if (price.Length > 1) {
			priceLabel.text = price;
		}
	}

	public static void OnTransactionCompleted(string error, string message) {
		if (error == null) {
			
			bool itemPurchased = false;

			// The product id arrives as dotted text, so for "shepherd2.gem.300" the third part
			// "300" is kept. A message with fewer than three parts is compared as it is.
			string[] msgs = message.Split('.');
			
			if (msgs.Length > 2) {
				message = msgs[2];
			}

			// Only six keys grant gems: 10 gives 100, 60 gives 600, 120 gives 1200, 300 gives
			// 3300, 600 gives 7200 and 850 gives 12750. Any other text grants nothing and shows no
			// notice.
			if (message == "10") {
				itemPurchased = true;
				SaveData.earnCurrency(InGameCurrency.gem, 100);
			} else if (message == "60") {
				itemPurchased = true;
				SaveData.earnCurrency(InGameCurrency.gem, 600);
			} else if (message == "120") {
				itemPurchased = true;
				SaveData.earnCurrency(InGameCurrency.gem, 1200);
			} else if (message == "300") {
				itemPurchased = true;
				SaveData.earnCurrency(InGameCurrency.gem, 3300);
			} else if (message == "600") {
				itemPurchased = true;
				SaveData.earnCurrency(InGameCurrency.gem, 7200);
			} else if (message == "850") {
				itemPurchased = true;
				SaveData.earnCurrency(InGameCurrency.gem, 12750);
			}

			if (itemPurchased) {
				TextEffect.PlayOnQueueAndForget("Gem Purchased", 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
				                                new TextEffectPackage(
					new TextColorTween(new Color(1,1,1,0), new Color(1,0.2f,0.2f,1), 3.8f),
					new TextScaleTween(0.3f, 1.0f, 3.8f),
					new TextPositionTween(new Vector3(0,50), Vector3.zero, 3.8f)
					), 0.7f,
				                                new TextEffectPackage(
					new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3.0f)
					));
			}
		}
	}
	
	public void confirmBuy() {
		// The notice depends on reachability, but buy is called regardless.
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			TextEffect.PlayOnQueueAndForget("Preparing to Purchase", 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
			                                new TextEffectPackage(
				new TextColorTween(new Color(1,1,1,0), new Color(1,0.2f,0.2f,1), 3.8f),
				new TextScaleTween(0.3f, 1.0f, 3.8f),
				new TextPositionTween(new Vector3(0,50), Vector3.zero, 3.8f)
				), 0.7f,
			                                new TextEffectPackage(
				new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3.0f)
				));
		}
		ZalladexIAP.IapController.instance.buy(sku);
	}
}
