// Jobs 4-9: farm day start, sheep care, camera and zones, buying sheep, shop, currency.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

/// <summary>
/// Plays a returning player's farm; the helpers seed Unity's random numbers, read screen points
/// from show text, look up sheep by id and move server time forward.
/// </summary>
public class FarmTests
{
	/// <summary>
	/// Seeding before ReturningPlayer makes the farm's random choices repeat from run to run for
	/// the same seed, 7 by default.
	/// </summary>
	static void Farmer(int seed = 7)
	{
		UnityEngine.Random.seed = seed;
		Play.ReturningPlayer();
		Play.Do("wait 1");
	}

	// The screen point of a pressable object, as show prints it.
	static string At(string name)
	{
		// Reads "button Name (x,y)" from show, e.g. "button Sheep_AA001 (512,300)" gives "512
		// 300", the point form that hold and drag take.
		Match m = Regex.Match(Host.Show(), "button " + Regex.Escape(name) + @" \((-?\d+),(-?\d+)\)");
		Assert.True(m.Success, name + " not on screen");
		return m.Groups[1].Value + " " + m.Groups[2].Value;
	}

	/// <summary>
	/// Ids are compared as strings, so 101 matches "101"; First throws when no sheep has that id.
	/// </summary>
	static Sheep Pet(int id) { return SaveData.instance.Sheeps.First(s => s.sheepID == id.ToString()); }

	/// <summary>
	/// Moves server time forward, then reboots and signs in so the farm works out what happened
	/// while away; callers set TimeOffset back to zero in finally so later tests start at real
	/// time.
	/// </summary>
	static void Away(double hours)
	{
		GameServer.TimeOffset += TimeSpan.FromHours(hours);
		Play.Restart();
		Play.Do("wait 1", "press LoginButton", "wait 3");
	}

	[Fact]
	public void DayStartSpawnsSavedSheepWithNameTagsMissionAndTip()
	{
		Farmer();
		string screen = Host.Show();
		Assert.Equal(5, SaveData.instance.Sheeps.Count);
		// The space after the name keeps the pattern from matching a longer object name.
		Assert.Contains("button Sheep_AA002C ", screen);
		Assert.Contains("button Sheep_ZZ00999 ", screen);
		foreach (Sheep s in SaveData.instance.Sheeps)
		{
			// Each sheep's name label must sit at its button's x and at y plus 108, e.g. a button
			// at (500,300) has its name at (500,408).
			string[] p = At(s.name.Replace("(Clone)", "")).Split(' ');
			Assert.Contains("label (" + p[0] + "," + (int.Parse(p[1]) + 108) + ") \"" + s.sheepName + "\"", screen);
		}
		// Only the last welcome line is checked, so earlier welcome lines do not matter.
		Assert.Contains("Welcome back to the farm!", FarmController.logs.Last(l => l.Contains("Welcome")));
		Assert.NotEqual(ShepherdMissionEnum.NA, SaveData.instance.currentMission);
		Assert.Matches("New .* mission!", screen);
		// Two Dialog presses move past the mission notice to a tip.
		Assert.Contains("\"Tip: ", Play.Do("press Dialog", "press Dialog", "show"));
	}

	[Fact]
	public void TimeAwayGrowsAgesAndKillsSheepAndEmptiesTheFoodBowl()
	{
		Farmer();
		try
		{
			// The items are saved before Away because Away reboots and loads the save.
			SaveData.instance.AddItem(FarmItem.doll);
			SaveData.instance.AddItem(FarmItem.vaccine);
			SaveData.save();
			Away(2);
			// After two hours pet 103 is at status 1 on the server and the log says it grew up;
			// pet 101 is at status 1 too.
			Assert.Equal(1, GameServer.PetList.First(p => p.id == 103).status);
			Assert.Contains(FarmController.logs, l => l.EndsWith(Pet(103).sheepName + " grew up!"));
			Assert.Equal(1, Pet(101).status);

			SaveData.instance.AddItem(FarmItem.food1);
			// The food expires one hour after the current server time, so the 20 hours away leave
			// the bowl empty on return.
			SaveData.instance.foodExpire = GameServer.ServerTime.AddHours(1);
			SaveData.save();
			Away(20);
			// Statuses are read in PetList order: the first and fifth pets must be ghosts, the
			// second and fourth old.
			int[] status = GameServer.PetList.Select(p => p.status).ToArray();
			Assert.Equal((int)SheepStatusType.Ghost, status[0]);
			Assert.Equal((int)SheepStatusType.Old, status[1]);
			Assert.Equal((int)SheepStatusType.Old, status[3]);
			Assert.Equal((int)SheepStatusType.Ghost, status[4]);
			Assert.Contains(FarmController.logs, l => l.EndsWith(Pet(101).sheepName + " became a ghost."));
			Assert.Contains(FarmController.logs, l => l.EndsWith(Pet(102).sheepName + " grew old."));
			// Split gives one more piece than there are matches, so each pet with status 4 must
			// have exactly one button drawn as ZZ00994.
			Assert.Equal(status.Count(x => x == 4), Host.Show().Split("button Sheep_ZZ00994").Length - 1);
			Assert.False(SaveData.instance.HasItem(FarmItem.food1));
			Assert.Contains(FarmController.logs, l => l.EndsWith("The food bowl is empty."));
		}
		finally { GameServer.TimeOffset = TimeSpan.Zero; }
	}

	[Fact]
	public void DogWithAlexAlwaysStopsTheWolfAndEventsStrikeAFarmWithoutItems()
	{
		Farmer();
		try
		{
			// Day sets the items mask 0x3f and Alex as active character, or clears both, then
			// skips 2000 hours so each call plays a fresh day and returns that day's log.
			string[] Day(bool items)
			{
				SaveData.instance.items = items ? 0x3f : 0;
				SaveData.instance.activeCharacter = items ? "CHAR_ALEX" : string.Empty;
				SaveData.save();
				Away(2000);
				return FarmController.logs.ToArray();
			}
			int wolves = 0;
			// Up to 40 days with items: no day may log the wolf scaring sheep, and the loop stops
			// at the first day the dog chases a wolf, so wolves is 1 only if a wolf came within 40
			// days.
			for (int run = 0; run < 40 && wolves == 0; run++)
			{
				string[] day = Day(true);
				Assert.DoesNotContain(day, l => l.EndsWith("A wolf scared the sheep."));
				if (day.Any(l => l.EndsWith("The dog chased the wolf away."))) wolves++;
			}
			Assert.Equal(1, wolves);
			// Each of four days without items must log at least one event that the pattern
			// matches.
			for (int run = 0; run < 4; run++)
				Assert.Contains(Day(false), l => Regex.IsMatch(l, "(rained|snowed|Famine|dirty|wolf)"));
		}
		finally { GameServer.TimeOffset = TimeSpan.Zero; }
	}

	[Fact]
	public void HoldingAGrownEweShearsThenMilksThenPetsIt()
	{
		Farmer();
		// hold takes the point and a time of 1; after 3.3 seconds the notice for wool W001 shows.
		Assert.Contains("\"You got W001!\"", Play.Do("hold " + At("Sheep_AA001") + " 1", "wait 3.3", "show"));
		Play.Do("wait 2");
		Assert.Equal(1, GameServer.ItemList["W001"].AsInt);
		// Shearing sets the wool time more than an hour past server time, so the next hold milks
		// instead: W001 stays 1 and P101 becomes 1.
		Assert.True(Pet(101).wooltime > GameServer.ServerTime.AddHours(1));
		Play.Do("hold " + At("Sheep_AA001") + " 1", "wait 4");
		Assert.Equal(1, GameServer.ItemList["W001"].AsInt);
		Assert.Equal(1, GameServer.ItemList["P101"].AsInt);
		int xp = SaveData.instance.xp;
		// The third hold pets the sheep: petted becomes 1, no more milk is added and xp rises by
		// one.
		Play.Do("hold " + At("Sheep_AA001") + " 1", "wait 4");
		Assert.Equal(1, Pet(101).petted);
		Assert.Equal(1, GameServer.ItemList["P101"].AsInt);
		Assert.Equal(xp + 1, (int)SaveData.instance.xp);
	}

	[Fact]
	public void BoughtFeedIsEatenByAHungrySheepAndFavouriteFoodIsPicky()
	{
		Farmer();
		// The servant's point is kept to check that it moved while bringing the feed.
		string servant = At("Servant");
		Play.Do("press FeedBarButton", "wait 1", "press FeedF1", "press ConfirmYes", "wait 12");
		Assert.NotEqual(servant, At("Servant"));
		// Feed F1 takes the 5200 coins to 5190, both in the save and in the server's stats.
		Assert.Equal(5190, (int)SaveData.instance.coin);
		Assert.Equal(5190, GameServer.playerStats["coin"].AsInt);
		// Single requires exactly one sheep to have eaten; that sheep is full, with hunger 1, and
		// has no favourite food.
		Sheep fed = SaveData.instance.Sheeps.Single(s => s.eaten == 1);
		Assert.Equal(1f, fed.hunger);
		Assert.Empty(fed.favefood);
		// A sheep with two favourite foods refuses food 1 and takes its second favourite, which
		// then shows as known in the same slot.
		Sheep picky = SaveData.instance.Sheeps.First(s => s.favefood.Length == 2);
		Assert.False(picky.matchFood(1));
		Assert.True(picky.matchFood(picky.favefood[1]));
		Assert.Equal(picky.favefood[1], picky.knownfood[1]);
	}

	[Fact]
	public void DraggingASheepOutOfTheRanchMovesItToTheBarnUntilTheBarnIsFull()
	{
		Farmer();
		// Three Dialog presses clear the opening dialogs before the sheep is dragged by (0,250)
		// out of the ranch.
		Play.Do("press Dialog", "press Dialog", "press Dialog", "drag " + At("Sheep_AA001") + " 0 250", "wait 0.5");
		Assert.Contains("\"Move this sheep to the barn?\"", Host.Show());
		Play.Do("press ConfirmYes", "wait 1");
		// In the barn the sheep is in zone 1 with x below -25.
		Assert.Equal(1, Pet(101).zone);
		Assert.True(Pet(101).transform.position.x < -25);
		// With 101 already there the barn is full, so the second drag is refused and 102 stays in
		// zone 0.
		Play.Do("drag " + At("Sheep_BB002") + " 0 250", "wait 1");
		Assert.Contains("\"The barn is full.\"", Host.Show());
		Assert.Equal(0, Pet(102).zone);
		// Zone and position must survive a reboot and login.
		Play.Restart();
		Play.Do("wait 1", "press LoginButton", "wait 3");
		Assert.Equal(1, Pet(101).zone);
		Assert.True(Pet(101).transform.position.x < -25);
	}

	[Fact]
	public void PlacingASheepOutsideTheRanchBesideAnotherAsksNothingWhenTheCallerSaysSo()
	{
		Farmer();
		// The ranch bounds are the first movable area of the TouchBackground that takes
		// fall-through touches.
		Bounds ranch = UICamera.fallThrough.GetComponent<TouchBackground>().MovableArea[0].bounds;
		// outside is 3 units past the ranch's max-x, min-y corner; inside sits 0.4 units from that
		// corner along the diagonal into the ranch, and sheep 102 is moved there keeping its z.
		Vector3 outside = new Vector3(ranch.max.x + 3, ranch.min.y - 3, 0);
		Vector3 inside = new Vector3(ranch.max.x, ranch.min.y, 0) + new Vector3(-1, 1, 0).normalized * 0.4f;
		Pet(102).transform.position = new Vector3(inside.x, inside.y, Pet(102).transform.position.z);
		int asked = 0;
		Pet(101).draggable.AddListener(() => asked++);
		// The counter counts the draggable's listener calls, so ten calls with the last argument
		// true must leave it at 0.
		for (int i = 0; i < 10; i++) TouchBackground.ClosestMovableNonStack(Pet(101).draggable, outside, 0.4f, 5, true);
		Assert.Equal(0, asked);
	}

	[Fact]
	public void FarmDragsWithMomentumStopsAtTheEdgeAndZonesSwitch()
	{
		Farmer();
		// A drag of -200 in x moves the camera to between 4.5 and 4.7 within 0.2 seconds.
		Play.Do("press Dialog", "press Dialog", "press Dialog", "drag 640 600 -200 0", "wait 0.2");
		float x = Camera.main.transform.position.x;
		Assert.InRange(x, 4.5f, 4.7f);
		// A longer drag with 3 seconds of momentum must stop at the ranch edge, between 9.5 and
		// 11.
		Play.Do("drag 640 600 -1200 0", "wait 3");
		Assert.InRange(Camera.main.transform.position.x, 9.5f, 11f);
		Play.Do("press ToBarnButton", "wait 1");
		// The barn camera sits at -35.77, and a sideways drag there does not move it.
		Assert.Equal(-35.77f, Camera.main.transform.position.x, 2);
		Assert.Contains("button ToRanchButton", Host.Show());
		Play.Do("drag 640 600 300 0", "wait 1");
		Assert.Equal(-35.77f, Camera.main.transform.position.x, 2);
		Play.Do("press ToRanchButton", "wait 1");
		Assert.InRange(Camera.main.transform.position.x, 9.5f, 11f);
		// Vertical drags switch zones: (0,-200) from the ranch goes to the barn, (0,200) back to
		// the ranch, and another (0,200) on to x 20.
		Play.Do("drag 640 300 0 -200", "wait 1");
		Assert.Equal(-35.77f, Camera.main.transform.position.x, 2);
		Play.Do("drag 640 300 0 200", "wait 1");
		Assert.InRange(Camera.main.transform.position.x, 9.5f, 11f);
		Play.Do("drag 640 300 0 200", "wait 1");
		Assert.Equal(20f, Camera.main.transform.position.x, 2);
	}

	[Fact]
	public void SheepAreBoughtWithTicketsCoinsAndGemsWithNotices()
	{
		Farmer();
		string shop = Play.Do("press Dialog", "press Dialog", "press Dialog", "press ShopButton", "show");
		// With one silver ticket the 400 purchase uses the ticket: six sheep, no ticket left, 5200
		// coins kept, and the new sheep opens the observe panel.
		Assert.Contains("\"Use ticket\"", shop);
		Assert.Contains("\"Silver tickets：1\"", shop);
		Play.Do("press BuySheep400", "press ConfirmYes", "wait 1");
		Assert.Equal(6, SaveData.instance.Sheeps.Count);
		Assert.Equal(0, (int)SaveData.instance.ticketC);
		Assert.Equal(5200, (int)SaveData.instance.coin);
		Assert.Contains("panel ObservePanel", Host.Show());
		// The 1200 purchase takes coins, 5200 down to 4000, in the save and the server's stats.
		Play.Do("press ShopButton", "press BuySheep1200", "press ConfirmYes", "wait 1");
		Assert.Equal(4000, (int)SaveData.instance.coin);
		Assert.Equal(4000, GameServer.playerStats["coin"].AsInt);
		// After two gem buys no gold ticket is left and 50 gems remain; a third gem buy is refused
		// and the count stays at nine.
		Play.Do("press ShopButton", "press BuySheepGem", "press ConfirmYes", "wait 1", "press ShopButton", "press BuySheepGem", "press ConfirmYes", "wait 1");
		Assert.Equal(0, (int)SaveData.instance.ticketG);
		Assert.Equal(50, (int)SaveData.instance.gem);
		Play.Do("press ShopButton", "press BuySheepGem", "wait 0.5");
		Assert.Contains("\"Not enough gems.\"", Host.Show());
		Assert.Equal(9, SaveData.instance.Sheeps.Count);
		// ConfirmNo buys nothing.
		Play.Do("wait 2", "press BuySheep400", "press ConfirmNo", "wait 1");
		Assert.Equal(9, SaveData.instance.Sheeps.Count);
		// The tenth sheep is bought, then the next buy is refused, and the server's pet list also
		// holds ten.
		Play.Do("press ShopButton", "press BuySheep400", "press ConfirmYes", "wait 1", "press ShopButton", "press BuySheep400", "wait 0.5");
		Assert.Equal(10, SaveData.instance.Sheeps.Count);
		Assert.Contains("\"You have too many sheep.\"", Host.Show());
		Assert.Equal(10, GameServer.PetList.Length);
	}

	[Fact]
	public void ShopSellsItemsAndDecorationsThatApplyAndCancel()
	{
		Farmer();
		Play.Do("press Dialog", "press Dialog", "press Dialog", "press StoreButton", "press Item_dog");
		// The dog's price shows as "1,000"; buying it takes 5200 down to 4200 and its button then
		// reads Owned with no buy button.
		Assert.Contains("\"1,000\"", Host.Show());
		Play.Do("press BuyItemButton", "press ConfirmYes", "wait 1");
		Assert.True(SaveData.instance.HasItem(FarmItem.dog));
		Assert.Equal(4200, (int)SaveData.instance.coin);
		Assert.Equal(4200, GameServer.playerStats["coin"].AsInt);
		Assert.Contains("button Item_dog", Host.Show());
		Assert.Contains("label (960,300) \"Owned\"", Host.Show());
		Assert.DoesNotContain("button BuyItemButton", Host.Show());

		// An owned decoration shows Use; pressing the same button places POT01, then removes it,
		// changing the label and the scene object each time.
		Play.Do("press Deco_POT01");
		Assert.Contains("label (960,300) \"Use\"", Host.Show());
		Play.Do("press BuyItemButton");
		Assert.Equal("POT01", SaveData.instance.activePot);
		Assert.Contains(EngineHost.Roots, g => g.name == "POT01(Clone)");
		Assert.Contains("label (960,300) \"Remove\"", Host.Show());
		Play.Do("press BuyItemButton");
		Assert.Equal(string.Empty, SaveData.instance.activePot);
		Assert.DoesNotContain(EngineHost.Roots, g => g.name == "POT01(Clone)");

		// TREE03 is bought with gems, leaving 120, and placed at once; CHAR_ALEX then costs more
		// than is left and stays unset.
		Play.Do("press Deco_TREE03", "press BuyItemButton", "press ConfirmYes", "wait 1");
		Assert.Equal(120, (int)SaveData.instance.gem);
		Assert.Equal(1, GameServer.ItemList["TREE03"].AsInt);
		Assert.Equal("TREE03", SaveData.instance.activeTree);
		Play.Do("press Deco_CHAR_ALEX", "press BuyItemButton", "wait 0.5");
		Assert.Contains("\"Not enough gems.\"", Host.Show());
		Assert.Equal(string.Empty, SaveData.instance.activeCharacter);
		Assert.Contains(EngineHost.Roots, g => g.name == "snow(Clone)");

		string state = System.IO.Path.Combine(Play.Folder, "state.json");
		// Rewriting the event in the server state file from xmas to cny and rebooting with Away(0)
		// swaps the snow for the food box while the placed tree stays.
		System.IO.File.WriteAllText(state, System.IO.File.ReadAllText(state).Replace("\"evnt\":\"xmas\"", "\"evnt\":\"cny\""));
		Away(0);
		Assert.Contains("button FeedBarButton (400,50) food box", Host.Show());
		Assert.DoesNotContain(EngineHost.Roots, g => g.name == "snow(Clone)");
		Assert.Equal("TREE03", SaveData.instance.activeTree);
	}

	[Fact]
	public void GemsBuyCoinsAndTheStoreGrantsOnlyPaidGems()
	{
		Farmer();
		// Coin50 trades gems for coins: gems end at 100 and coins go from 5200 to 5700, shown at
		// (200,680).
		Play.Do("press Dialog", "press Dialog", "press Dialog", "press StoreButton", "press CoinTab", "press Coin50", "press BuyCoinButton", "press ConfirmYes", "wait 1");
		Assert.Equal(100, (int)SaveData.instance.gem);
		Assert.Equal(5700, (int)SaveData.instance.coin);
		Assert.Equal(5700, GameServer.playerStats["coin"].AsInt);
		Assert.Contains("label (200,680) \"5700\"", Host.Show());
		// The gem buy only shows the preparing notice and gems stay at 100, because
		// IapController.buy always reports Not paid; only TestPurchase delivers the sku, which
		// brings the gems to 700.
		Play.Do("wait 3", "press GemTab", "press Gem60", "press BuyGemButton", "wait 0.5");
		Assert.Contains("\"Preparing to Purchase\"", Host.Show());
		Assert.Equal(100, (int)SaveData.instance.gem);
		ZalladexIAP.IapController.instance.TestPurchase("shepherd2.gem.60");
		Assert.Equal(700, (int)SaveData.instance.gem);
		Assert.Contains("label (400,680) \"700\"", Host.Show());
	}
}
