/*
 * Feed shop button whose price comes from the feed config entry for feedID. On release it checks
 * the coin balance and either opens a confirmation that shows the price or plays a cannot-afford
 * notice. A confirmed buy spawns the feed, takes the coins locally and reports the spend to the
 * server.
 */
using UnityEngine;
using ZallaDexLogin;

public class BuyFeedButton : MBehaviour {

	private UISprite mySprite;
	private ItemCost myCost;

	public string feedID;

	void Start () {
		mySprite = 	GetComponent<UISprite>();
		// feedID must be set before Start and must match a config entry that has a price field.
		myCost = new ItemCost(InGameCurrency.coin, ShephardConfig.FeedCfg[feedID]["price"].AsInt);
	}

	void OnPress(bool pressed) {
		if (pressed) {
			mySprite.color = Color.gray;
		} else {
			mySprite.color = Color.white;
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
			if (SaveData.canAfford(myCost)) {
				ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), myCost, OnDialogue);
			} else {
				TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAfford"), 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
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

	void OnDialogue(bool result) {
		if (result) {
			// The object returned by AddFeed receives the numeric id from the same config entry.
			SheepSpawner.AddFeed(feedID).id = ShephardConfig.FeedCfg[feedID]["id"].AsInt;
			// Coins are taken locally before the server stats call, and that call's result does
			// not change them.
			SaveData.pay(myCost);
			GameServer.statsQuery(new StatsQuery(StatsAction.spend, "coin", myCost.amount), onCoinSpent);
		}
	}

	void onCoinSpent(string error, string message) {
		if (error != null) {
			return;
		}
	}
}
