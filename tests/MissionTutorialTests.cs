// Jobs 10 (missions) and 11 (tutorial), played through the example's farm scene.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using ZallaDexLogin;

/// <summary>
/// Every test starts from a new phone folder through Play.NewPhone, directly or through
/// ReturningPlayer, and mostly checks the game through the text of Host.Show.
/// </summary>
public class MissionTutorialTests
{
	/// <summary>
	/// Presses through the dialogs on screen and returns their lines in order, joined by "|",
	/// taking the label at (640,150) as each line. The 40-press cap ends the loop if a dialog never
	/// closes. With no dialog open it returns an empty string, so callers use StartsWith or
	/// Contains because more lines may follow.
	/// </summary>
	static string Dialogs()
	{
		var said = new List<string>();
		for (int i = 0; i < 40 && Host.Show().Contains("button Dialog "); i++)
		{
			// If that label is absent, the failed match adds an empty string, so the list still
			// has one entry per press.
			said.Add(Regex.Match(Host.Show(), "label \\(640,150\\) \"([^\"]*)\"").Groups[1].Value);
			Play.Do("press Dialog");
		}
		return string.Join("|", said);
	}

	/// <summary>
	/// Returns a button's position from the dump as {x, y}, and the pattern accepts negative
	/// numbers. A missing button leaves the groups empty, and int.Parse then throws.
	/// </summary>
	static int[] At(string name)
	{
		Match m = Regex.Match(Host.Show(), "button " + name + @" \((-?\d+),(-?\d+)\)");
		return new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) };
	}

	/// <summary>
	/// Puts a chosen mission and its progress straight into SaveData, so a test can start close to
	/// completion.
	/// </summary>
	static void Mission(ShepherdMissionEnum m, int progress)
	{
		SaveData.instance.currentMission = m;
		SaveData.instance.missionProgress = progress;
	}

	[Fact]
	public void FirstMissionComesOnDayStartAndCoinMissionPaysThroughTheDialog()
	{
		Play.ReturningPlayer();
		ShepherdMissionEnum first = SaveData.instance.currentMission;
		Assert.NotEqual(ShepherdMissionEnum.NA, first);
		// The first mission is announced after sign-in, using its localized name.
		Assert.Contains("Mission: " + TextLocalization.Language.text(first.ToString()) + ".", Dialogs());

		Mission(ShepherdMissionEnum.coin1k, 0);
		Assert.Equal("1,000", ShepherdMission.ProgressTotal);
		// At 999 of 1,000 coins no dialog opens, and the baselines are read just before the
		// completing coin.
		ShepherdMission.AddCoinEarned(999);
		Assert.DoesNotContain("button Dialog ", Host.Show());
		Assert.Equal(999, (int)SaveData.instance.missionProgress);
		int coin = SaveData.instance.coin, serverCoin = GameServer.playerStats["coin"].AsInt, xp = GameServer.playerStats["xp"].AsInt;
		// The thousandth coin opens "Mission complete!", resets progress to 0 and sets a new
		// mission.
		ShepherdMission.AddCoinEarned(1);
		Assert.Contains("\"Mission complete!\"", Host.Show());
		Assert.Equal(0, (int)SaveData.instance.missionProgress);
		Assert.NotEqual(ShepherdMissionEnum.NA, SaveData.instance.currentMission);
		Mission(ShepherdMissionEnum.coin5k, 0);
		ShepherdMission.AddCoinEarned(1);
		Play.Do("press Dialog");
		// The reward shown is coin1k's, 10 XP and 50 coins.
		Assert.Contains("\"Reward: 10 XP and 50 coins.\"", Host.Show());
		// Nothing is paid while the reward line shows. Coins and XP arrive, locally and on the
		// server, only after pressing past it and waiting 0.2 s.
		Assert.Equal(coin, (int)SaveData.instance.coin);
		Play.Do("press Dialog", "wait 0.2");
		Assert.Equal(coin + 50, (int)SaveData.instance.coin);
		Assert.Equal(serverCoin + 50, GameServer.playerStats["coin"].AsInt);
		Assert.Equal(xp + 10, GameServer.playerStats["xp"].AsInt);
		Assert.Equal(xp + 10, (int)SaveData.instance.xp);
		// The label at (200,680) shows the new coin total.
		Assert.Contains("label (200,680) \"" + (coin + 50) + "\"", Host.Show());
	}

	[Fact]
	public void GenerateOffersOnlyMissionsWhoseBuildingIsOwned()
	{
		Play.ReturningPlayer();
		var seen = new HashSet<ShepherdMissionEnum>();
		for (int i = 0; i < 400; i++) seen.Add(ShepherdMission.Generate());
		Assert.DoesNotContain(ShepherdMissionEnum.sellYarn5, seen);
		Assert.DoesNotContain(ShepherdMissionEnum.sellCheese5, seen);
		Assert.DoesNotContain(ShepherdMissionEnum.NA, seen);
		Assert.Contains(ShepherdMissionEnum.sellWool10, seen);
		Assert.Contains(ShepherdMissionEnum.breed5, seen);

		// With every building turned into empty land, only the 10 missions from coin1k to
		// sellAny20 remain.
		foreach (Building b in GameServer.BuildList) b.type = "landEmpt";
		seen.Clear();
		for (int i = 0; i < 300; i++) seen.Add(ShepherdMission.Generate());
		// This range check relies on the order of the enum's members.
		Assert.True(seen.All(m => m >= ShepherdMissionEnum.coin1k && m <= ShepherdMissionEnum.sellAny20), string.Join(",", seen));
		Assert.Equal(10, seen.Count);
	}

	[Fact]
	public void ProgressCountsOnlyTheMissionsOwnKindAndBreedPaysAtOne()
	{
		Play.ReturningPlayer();
		Dialogs();
		Mission(ShepherdMissionEnum.sellWool10, 0);
		// None of these count for sellWool10, because only W001 sales do.
		ShepherdMission.AddProductSold("P101", 5);
		ShepherdMission.AddCoinEarned(5000);
		ShepherdMission.AddGrow();
		ShepherdMission.AddBreed();
		Assert.Equal(0, (int)SaveData.instance.missionProgress);
		ShepherdMission.AddProductSold("W001", 9);
		Assert.Equal(9, (int)SaveData.instance.missionProgress);
		Assert.Equal(ShepherdMissionEnum.sellWool10, SaveData.instance.currentMission);

		// At 4 of 5, an evolve adds nothing, but one grow completes the mission and resets
		// progress.
		Mission(ShepherdMissionEnum.grow5, 4);
		ShepherdMission.AddEvolve();
		Assert.Equal(4, (int)SaveData.instance.missionProgress);
		ShepherdMission.AddGrow();
		Assert.Equal(0, (int)SaveData.instance.missionProgress);
		Assert.StartsWith("Mission complete!|Reward: 20 XP and 100 coins.|", Dialogs());

		// breed1 completes on a single breed and pays 300 coins after the dialogs and a 0.2 s
		// wait.
		Mission(ShepherdMissionEnum.breed1, 0);
		int coin = SaveData.instance.coin;
		ShepherdMission.AddBreed();
		Assert.StartsWith("Mission complete!|Reward: 15 XP and 300 coins.|", Dialogs());
		Play.Do("wait 0.2");
		Assert.Equal(coin + 300, (int)SaveData.instance.coin);
	}

	[Fact]
	public void TutorialPansTheFarmBlinksTheShopAndMovesOnWithTheFirstLamb()
	{
		Play.NewPhone();
		Play.Do("press NewAccountButton", "wait 2", "press PassOk", "wait 0.1");
		Assert.DoesNotContain("button ShopButton", Host.Show());
		// On a new account the camera pans more than 5 units right within 1 s, then ends more than
		// 5 left of where it started.
		float x0 = UnityEngine.Camera.main.transform.position.x;
		Play.Do("wait 1");
		Assert.True(UnityEngine.Camera.main.transform.position.x > x0 + 5);
		Play.Do("wait 3");
		Assert.True(UnityEngine.Camera.main.transform.position.x < x0 - 5);
		Assert.Contains("\"Welcome to Shepherd Saga!\"", Host.Show());
		// Eleven presses reveal ShopButton, and the twelfth opens ShopPanel.
		for (int i = 0; i < 11; i++) Play.Do("press Dialog");
		Assert.Contains("button ShopButton", Host.Show());
		Play.Do("press Dialog");
		Assert.Contains("panel ShopPanel", Host.Show());
		UISprite buy = ShepherdTutorial.instance.buySheepSprite;
		// Eight samples 0.1 s apart must give more than 4 red values with one below 0.8, which
		// shows the buy sprite blinking.
		var reds = new HashSet<float>();
		for (int i = 0; i < 8; i++) { Play.Do("wait 0.1"); reds.Add(buy.color.r); }
		Assert.True(reds.Count > 4 && reds.Min() < 0.8f, string.Join(",", reds));

		Play.Do("press BuySheep400", "press ConfirmYes", "wait 1");
		Assert.Equal(1, (int)SaveData.instance.tutorialStage);
		Assert.Equal(1, GameServer.playerStats["tutorialStage"].AsInt);
		Assert.Equal(UnityEngine.Color.white, buy.color);
		Assert.StartsWith("Well done, a new lamb!|", Dialogs());
		// The first sheep button whose name ends in C is taken as the lamb.
		string lamb = Regex.Match(Host.Show(), "button (Sheep_\\w+C) ").Groups[1].Value;
		Play.Observe(lamb);
		Play.Do("press CloseObserve");
		Assert.StartsWith("Your lamb looks healthy.|", Dialogs());
		Assert.Equal(1, GameServer.PetList[0].status);

		UISprite sell = ShepherdTutorial.instance.sellSprite;
		Assert.NotEqual(UnityEngine.Color.white, sell.color);
		// This drops the name's last character, and Observe accepts a subject whose name starts
		// with it.
		Play.Observe(lamb.Substring(0, lamb.Length - 1));
		Play.Do("press SellButton", "wait 0.2");
		Assert.Equal(3, GameServer.playerStats["tutorialStage"].AsInt);
		Assert.Equal(UnityEngine.Color.white, sell.color);
		Assert.StartsWith("Great sale!|", Dialogs());
		Play.Do("press ShopButton");
		Assert.Equal(4, (int)SaveData.instance.tutorialStage);
	}

	[Fact]
	public void FeedingAtStageFiveThenGoingToTheBarnOpensTheBuildPanelOnTheEmptyLand()
	{
		// A fixed seed makes the recovered farm's random events repeatable.
		UnityEngine.Random.seed = 7;
		Play.NewPhone();
		Play.Do("press RecoverOpenButton", "type RecoverId 100000006", "type RecoverPass shaun66", "press RecoverButton", "wait 3");
		Play.Do("press FeedBarButton", "wait 1", "press FeedF1", "press ConfirmYes", "wait 0.2");
		int[] feed = At("Feed_F1"), sheep = At("Sheep_AA002");
		// The drag starts at the feed and moves by the gap to the sheep, plus 60 px in x.
		Play.Do("drag " + feed[0] + " " + feed[1] + " " + (sheep[0] - feed[0] + 60) + " " + (sheep[1] - feed[1]), "wait 8");
		Assert.Equal(6, GameServer.playerStats["tutorialStage"].AsInt);
		Assert.StartsWith("Your farm is growing.|", Dialogs());
		Assert.DoesNotContain("panel BuildPanel", Host.Show());
		// Going to the barn at stage 6 moves the tutorial to 7 and opens BuildPanel on the empty
		// land.
		Play.Do("press ToBarnButton", "wait 3");
		Assert.Equal(7, (int)SaveData.instance.tutorialStage);
		Assert.NotEmpty(Dialogs());
		Assert.Contains("panel BuildPanel", Host.Show());
		Assert.Contains("\"2: Empty land\"", Host.Show());
	}
}
