/*
 * Coin purchase tab that exposes a static instance so pack buttons can set gemCost and the price
 * label. confirmBuy asks for confirmation, and a yes sends a gem-to-coin exchange to the server.
 * The static completion callback then takes gemCost gems and credits the coin count that the
 * server returns.
 */
using UnityEngine;
using ZallaDexLogin;

public class BuyCoinTab : MonoBehaviour {

	public static BuyCoinTab instance;
	public UILabel priceLabel;
	public int gemCost;

	void Awake() {
		instance = this;
		// "N0" adds group separators, so 1500 shows as 1,500 in an English culture.
		priceLabel.text = gemCost.ToString("N0");
	}

	public static void OnTransactionCompleted(string error, string message) {
		if (error == null) {
			// gemCost is read when the reply arrives, so it uses whatever value the tab holds at
			// that moment.
			SaveData.pay(new ItemCost(InGameCurrency.gem, instance.gemCost));
			// The message must be a plain integer, or int.Parse throws after the gems have already
			// been taken on the line above.
			SaveData.earnCurrency(InGameCurrency.coin, int.Parse(message));
			TextEffect.PlayOnQueueAndForget(message + " Coin Received", 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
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

	public void confirmBuy() {
		ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), OnDialogue);
	}

	void OnDialogue(bool result) {
		if (result) {
			// The notice only shows when a network is reachable, but the exchange request below is
			// sent either way.
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				TextEffect.PlayOnQueueAndForget("Gem => Coin", 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
				                                new TextEffectPackage(
					new TextColorTween(new Color(1,1,1,0), new Color(1,0.2f,0.2f,1), 3.8f),
					new TextScaleTween(0.3f, 1.0f, 3.8f),
					new TextPositionTween(new Vector3(0,50), Vector3.zero, 3.8f)
					), 0.7f,
				                                new TextEffectPackage(
					new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3.0f)
					));
			}

			GameServer.currencyExchange("gem", "coin", gemCost, OnTransactionCompleted);
		}
	}
}
