/*
 * Shows one sheep's stats and sells it; the sheep is chosen through the static subject before the
 * panel is enabled. OnEnable fills every label from the subject and the breed config, or blanks
 * them all when there is no subject. Sell credits the breed price, reports the sale to the server
 * and updates the daily and lifetime sales records. It then opens the sold panel, removes the
 * sheep from the save and saves.
 */
using UnityEngine;
using ZallaDexLogin;

public class ObservePanel : MonoBehaviour {
	public static Sheep subject;
	public static ObservePanel instance;

	public UILabel nameLabel, breedLabel, starLabel, hungerLabel, healthLabel, happinessLabel, foodLabel, ageLabel, statusLabel;
	public SheepSprite sheepSprite;
	public GameObject soldPanel;

	void Awake(){
		instance = this;
	}

	public void OnEnable(){
		if(subject == null){
			Set(nameLabel, string.Empty);
			Set(breedLabel, string.Empty);
			Set(starLabel, string.Empty);
			Set(hungerLabel, string.Empty);
			Set(healthLabel, string.Empty);
			Set(happinessLabel, string.Empty);
			Set(foodLabel, string.Empty);
			Set(ageLabel, string.Empty);
			Set(statusLabel, string.Empty);
			return;
		}
		Set(nameLabel, subject.sheepName);
		Set(breedLabel, TextLocalization.Language.text(subject.breedName));
		// One asterisk per star in the breed config; for example, a star value of 3 shows "***".
		Set(starLabel, new string('*', ShephardConfig.SheepCfg[subject.breedName]["star"].AsInt));
		Set(hungerLabel, Percent(subject.hunger));
		Set(healthLabel, Percent(subject.health));
		Set(happinessLabel, Percent(subject.happiness));
		Set(foodLabel, FoodName(subject.knownfood[0]) + " " + FoodName(subject.knownfood[1]));
		// Whole hours since birth by server time, truncated, so 50.9 hours shows "50h". An unset
		// birth time shows nothing.
		Set(ageLabel, subject.birthtime == default(System.DateTime) ? string.Empty : ((int)(GameServer.ServerTime - subject.birthtime).TotalHours) + "h");
		Set(statusLabel, TextLocalization.Language.text(((SheepStatusType)subject.status).ToString()));

		if(sheepSprite != null){
			string breedName = subject.breedName;
			// A sheep still in the first status is drawn with the sprite of the breed's child
			// entry.
			if(subject.status == (int)SheepStatusType.Default)
				breedName = (string)ShephardConfig.SheepCfg[breedName]["child"];
			sheepSprite.TurnWhite();
			sheepSprite.Show(breedName, true);
		}
	}

	//the Sell button: the breed's price in coins (a ghost fetches nothing), the sheep leaves the farm and the server
	public void Sell(){
		if(subject == null)
			return;
		int price = subject.status == (int)SheepStatusType.Ghost ? 0 : ShephardConfig.SheepCfg[subject.breedName]["price"].AsInt;
		SaveData.earnCurrency(InGameCurrency.coin, price);
		// The coins are credited locally before either reply arrives, and both replies go to
		// OnSold.
		GameServer.statsQuery(new StatsQuery(StatsAction.earn, "coin", price), OnSold);
		GameServer.petQuery(new PetQuery(PetAction.sell, int.Parse(subject.sheepID), price), OnSold);

		// A sale on a new server date restarts the daily revenue from zero. dailyRevenueHi keeps
		// the best daily total seen so far.
		string today = GameServer.ServerTime.ToString("MM-dd-yyyy");
		if(SaveData.instance.salesDate != today){
			SaveData.instance.salesDate = today;
			SaveData.instance.dailyRevenue = 0;
		}
		SaveData.instance.dailyRevenue += price;
		if(SaveData.instance.dailyRevenue > SaveData.instance.dailyRevenueHi)
			SaveData.instance.dailyRevenueHi = SaveData.instance.dailyRevenue;
		SaveData.instance.revenueTotal += price;
		SaveData.instance.sheepSoldTotal++;
		ShepherdMission.AddCoinEarned(price);

		// Only a player below tutorial stage 3 is moved to stage 3; later stages are left alone.
		if(SaveData.instance.tutorialStage < 3){
			SaveData.SetTutorialStage(3);
			ShepherdTutorial.instance.Load(3);
		}
		SoldPanel.sellingPrice = price;
		OpenPanelButton.Open(soldPanel);
		// The sheep is removed after the sold panel opens. subject is not cleared here, so it
		// still refers to the removed sheep.
		SaveData.instance.RemoveSheep(subject);
		SaveData.save();
	}

	void OnSold(string error, string message){
	}

	static void Set(UILabel label, string text){
		if(label != null)
			label.text = text;
	}

	static string Percent(float value){
		// Rounds to the nearest whole percent with a floor of zero: 0.456 gives "46%" and -0.2
		// gives "0%". Values above 1 are not capped.
		return Mathf.Max(0, (int)(value * 100f + 0.5f)) + "%";
	}

	/// <summary>
	/// Finds the feed whose id field matches by a linear scan and returns the localised text of
	/// that feed's key; an id of 0 or an unknown id gives "?".
	/// </summary>
	static string FoodName(int id){
		if(id == 0)
			return "?";
		for(int i=0; i<ShephardConfig.FeedCfg.Count; i++){
			if(ShephardConfig.FeedCfg[i]["id"].AsInt == id)
				return TextLocalization.Language.text(ShephardConfig.FeedCfg.getKeyAt(i));
		}
		return "?";
	}
}
