// Jobs 12-19: the farm's menus, the sold panel, the confirmation window and the plain UI pieces, played through the example.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

/// <summary>
/// Plays the farm's menus for an account reached through the recover panel and checks show text and
/// components found by walking every root's hierarchy.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Depth-first, parent before children, so All keeps hierarchy order and Get's first match is
	/// the first found from the roots.
	/// </summary>
	static void Walk(Transform t, List<GameObject> all)
	{
		all.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), all);
	}

	static List<GameObject> All(string name)
	{
		var all = new List<GameObject>();
		foreach (GameObject r in EngineHost.Roots) Walk(r.transform, all);
		// Inactive objects are included, and "(Clone)" is removed so copies made at run time match
		// by their plain name.
		return all.Where(g => g.name.Replace("(Clone)", "") == name).ToList();
	}

	/// <summary>
	/// Indexing throws when no object has that name.
	/// </summary>
	static T Get<T>(string name) where T : Component { return All(name)[0].GetComponent<T>(); }

	static void Farm(string id = "100000001", string pass = "baa123")
	{
		// Signs in through the recover panel, then presses Dialog while one shows, at most 10
		// times, so the menus can be reached.
		Play.Do("press RecoverOpenButton", "type RecoverId " + id, "type RecoverPass " + pass, "press RecoverButton", "wait 3");
		for (int i = 0; i < 10 && Host.Show().Contains("button Dialog "); i++) Play.Do("press Dialog");
	}

	static void Returning() { Play.NewPhone(); Farm(); }

	[Fact]
	public void MailListShowsSubjectsAndReadingAMailMarksItRead()
	{
		Returning();
		string s = Play.Do("press MailButton", "show");
		// Subjects are cut to ten characters plus "...", rows 70 apart down from y 560.
		Assert.Contains("label (640,560) \"Welcome to...\"", s);
		Assert.Contains("label (640,490) \"Christmas ...\"", s);
		Assert.Contains("label (640,420) \"A gift for...\"", s);
		// Only the third mail is unread; MailItem#3 opens it, which clears the mark on screen and
		// in GameServer.Mail[2].
		Assert.Single(Regex.Matches(s, "\"new\"").Cast<Match>());
		Assert.Contains("label (980,420) \"new\"", s);
		s = Play.Do("press MailItem#3", "show");
		Assert.Contains("panel MailReadPanel", s);
		Assert.Contains("\"Here are 10 gems for your farm. Enjoy!\"", s);
		Assert.DoesNotContain("\"new\"", s);
		Assert.True(GameServer.Mail[2].isRead);

		// A subject shorter than ten characters shows whole, and reopening the list shows the
		// changed mail, still three items.
		GameServer.Mail[0].subject = "Hello";
		s = Play.Do("press CloseMailRead", "press CloseMail", "press MailButton", "show");
		Assert.Contains("label (640,560) \"Hello\"", s);
		Assert.Equal(3, Regex.Matches(s, "button MailItem").Count);
		// After Release the reopened list shows no mails.
		GameServer.Release();
		Assert.DoesNotContain("MailItem", Play.Do("press CloseMail", "press MailButton", "show"));

		Play.NewPhone();
		// The second account has no mail, so the panel opens with no items.
		Farm("100000002", "peep22");
		s = Play.Do("press MailButton", "show");
		Assert.Contains("panel MailPanel", s);
		Assert.DoesNotContain("MailItem", s);
	}

	[Fact]
	public void FarmLogListsTheDaysEvents()
	{
		Returning();
		string s = Play.Do("press LogButton", "show");
		Assert.Contains("panel LogPanel", s);
		// Each line starts with an hh:mm stamp, and the list's lines must equal
		// FarmController.logs in order.
		Assert.Matches("list LogList \"\\d\\d:\\d\\d Welcome back to the farm!\"", s);
		Assert.Equal(FarmController.logs, Get<UITextList>("LogList").lines);
	}

	[Fact]
	public void GalleryShowsBreedsByStarLockedOnesBlackWithATooltipForOwnedOnes()
	{
		Returning();
		string s = Play.Do("press GalleryButton", "wait 1", "show");
		// Star 1 shows three AA breeds 140 apart without black; pressing one gives a tooltip with
		// its name and sold count.
		Assert.Contains("button GallerySheep1 (430,502) AA001\n", s);
		Assert.Contains("button GallerySheep3 (710,502) AA003\n", s);
		Assert.DoesNotContain("GallerySheep4", s);
		Play.Do("press GallerySheep1");
		Assert.Equal("Cotton Sheep\nSold: 3", UITooltip.shownText);

		// Star 2 switches to BB breeds, with BB001 and BB003 drawn black, and its star button
		// turns on.
		s = Play.Do("press Star2", "wait 1", "show");
		Assert.Contains("button GallerySheep1 (430,502) BB001 black", s);
		Assert.Contains("button GallerySheep2 (570,502) BB002\n", s);
		Assert.Contains("button Star2 (470,590) star_on", s);
		Assert.Contains("button Star1 (300,590) star_off", s);
		Play.Do("press CloseGallery");
		// Closing the gallery hides the tooltip, and pressing a black breed shows none.
		Assert.Null(UITooltip.shownText);
		s = Play.Do("press GalleryButton", "wait 1", "press GallerySheep3", "show");
		Assert.Contains("button GallerySheep3 (710,502) BB003 black", s);
		Assert.Null(UITooltip.shownText);
	}

	static bool Red(string name, string text)
	{
		// Takes the first active label with that text among objects of that name; First throws
		// when none is active.
		Color c = All(name).Select(g => g.GetComponent<UILabel>()).First(l => l.text == text && l.gameObject.activeInHierarchy).color;
		return c.r == 1 && c.g == 0;
	}

	[Fact]
	public void LeaderboardsShowMyRankAndScoreByKeyAndBoardMarkingMe()
	{
		Returning();
		string s = Play.Do("press RankButton", "show");
		Assert.Contains("label (640,580) \"Level ranking\"", s);
		// My rank, No.4, and level Lv8 sit in the row at y 540, above the board's rows, whose
		// first is at y 500.
		Assert.Contains("label (400,540) \"No.4\"", s);
		Assert.Contains("label (880,540) \"Lv8\"", s);
		Assert.Contains("label (640,500) \"Mary\"", s);
		Assert.Contains("label (640,410) \"BaaBaa\"", s);
		// Only my own name is drawn red.
		Assert.True(Red("RowName", "BaaBaa"));
		Assert.False(Red("RowName", "Mary"));

		// Coins ranking of friends shows my 5200 and BoPeep but not Mary, and the friends button
		// is tinted.
		s = Play.Do("press RankCoin", "press BoardFriends", "show");
		Assert.Contains("label (640,580) \"Coins ranking\"", s);
		Assert.Contains("label (880,540) \"5200\"", s);
		Assert.Contains("label (640,500) \"BoPeep\"", s);
		Assert.DoesNotContain("\"Mary\"", s);
		Assert.Contains("button BoardFriends (1060,420) tinted", s);
		Assert.DoesNotContain("button BoardMe (1060,500) tinted", s);
		s = Play.Do("press BoardTop", "show");
		Assert.Contains("label (640,500) \"Mary\"", s);
		// On the top board my name is not drawn red.
		Assert.False(Red("RowName", "BaaBaa"));
	}

	[Fact]
	public void LeaderboardScrollsToMyRowWhenFarDownAndBackForTheNextBoard()
	{
		Play.NewPhone();
		// Starts from the seed accounts file, adds 14 friends with ids 200000010 to 200000023 and
		// levels 20 to 33, and writes it as the server state before rebooting.
		JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "seed", "accounts.json")));
		for (int i = 0; i < 14; i++)
			state["accounts"].AsArray().Add(JsonNode.Parse("{\"id\":\"2000000" + (10 + i) + "\",\"password\":\"x\",\"nick\":\"F" + i + "\",\"friend\":true,\"stats\":{\"playerLvl\":" + (20 + i) + "}}"));
		File.WriteAllText(Path.Combine(Play.Folder, "state.json"), state.ToJsonString());
		Play.Restart();
		Farm();
		string s = Play.Do("press RankButton", "show");
		Assert.Contains("label (640,200) \"BaaBaa\"", s);
		s = Play.Do("press BoardFriends", "show");
		// On the friends board the scroll panel is clipped at -390 in y, so my row, No.16, shows
		// at y 440.
		Assert.Contains("label (400,540) \"No.18\"", s);
		Assert.Equal(-390, Get<UIPanel>("RankScroll").clipOffset.y);
		Assert.Contains("label (640,440) \"BaaBaa\"", s);
		Assert.Contains("label (400,440) \"No.16\"", s);
		s = Play.Do("press BoardTop", "show");
		// The next board sets the clip back to 0, and my row returns to y -10.
		Assert.Equal(0, Get<UIPanel>("RankScroll").clipOffset.y);
		Assert.Contains("label (640,-10) \"BaaBaa\"", s);
	}

	[Fact]
	public void CustomerServiceListsQuestionsAndAnswersAndSendsAMessage()
	{
		Returning();
		string s = Play.Do("press ServiceButton", "show");
		// The list starts with the greeting, then the stored question and answer.
		Assert.Contains("list ServiceList \"Tell us about the problem and we will reply soon.\"\nlist ServiceList \"BaaBaa: My barn door does not open.\"\nlist ServiceList \"Support: Thank you, it is fixed in the new version.\"", s);
		// [b] tags are removed, text that is empty without them sends nothing, and only the first
		// message gets the thank-you line.
		s = Play.Do("type ServiceInput My [b]sheep[/b] escaped", "type ServiceInput [b][/b]", "type ServiceInput Found them", "show").TrimEnd();
		Assert.EndsWith("list ServiceList \"BaaBaa: My sheep escaped\"\nlist ServiceList \"Thank you! We got your message.\"\nlist ServiceList \"BaaBaa: Found them\"", s);
		// QnA holds the newest message first.
		Assert.Equal(new[] { "Found them", "My sheep escaped" }, GameServer.QnA.Take(2).Select(q => q.message));
		Assert.Equal(string.Empty, Get<UIInput>("ServiceInput").value);
		s = Play.Do("press CloseService", "press ServiceButton", "show").TrimEnd();
		Assert.EndsWith("list ServiceList \"BaaBaa: Found them\"", s);
		// Reopening shows five lines, the greeting, the two stored and the two sent, without the
		// thank-you line.
		Assert.Equal(5, Get<UITextList>("ServiceList").lines.Count);
	}

	/// <summary>
	/// Counts name tags that are active with an enabled label and non-empty text.
	/// </summary>
	static int Tags() { return All("NameTag").Count(g => g.activeInHierarchy && g.GetComponent<UILabel>().enabled && g.GetComponent<UILabel>().text.Length > 0); }

	[Fact]
	public void SettingsSetVolumesLanguageWithTheServersPartAndNameTags()
	{
		try
		{
			Returning();
			string s = Play.Do("press SettingsButton", "show");
			// The chosen language's button is plain and the other grey.
			Assert.Contains("button LangEn (830,390)\n", s);
			Assert.Contains("button LangJp (640,390) grey", s);
			Assert.Contains("button NametagOn (740,310)\n", s);
			Assert.True(Tags() >= 4);
			// Before Apply, the language stays en and the stored music volume stays 1.
			s = Play.Do("type SoundSlider 0.3", "type MusicSlider 0.6", "press LangJp", "press NametagOff", "show");
			Assert.Contains("button LangJp (640,390)\n", s);
			Assert.Contains("button LangEn (830,390) grey", s);
			Assert.Equal("en", SystemSettings.SettingData.instance.language);
			Assert.Equal(0.6f, DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume); // heard while sliding, kept on Apply
			Assert.Equal(1f, SystemSettings.SettingData.instance.musicVolume);
			// Apply stores sfx 0.3, music 0.6, jp and nametag 0; Japanese text comes in, while
			// evnt, which the server supplies, still reads xmas.
			Play.Do("press ApplySettings");
			Assert.Equal(0.3f, DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel);
			Assert.Equal(0.6f, DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume);
			Assert.Equal("jp", SystemSettings.SettingData.instance.language);
			Assert.Equal("ミッション達成！", TextLocalization.Language.text("A061"));
			Assert.Equal("xmas", TextLocalization.Language.text("evnt"));
			Assert.Equal(0, SystemSettings.SettingData.instance.nametag);
			// Name tags hide once the panel closes and stay hidden after a reboot.
			Play.Do("press CloseSettings", "wait 0.5");
			Assert.Equal(0, Tags());

			Play.Restart();
			Farm();
			Assert.Equal("jp", SystemSettings.SettingData.instance.language);
			Assert.Equal(0.3f, SystemSettings.SettingData.instance.sfxVolume);
			Play.Do("wait 0.5");
			Assert.Equal(0, Tags());
		}
		finally
		{
			// Volumes and tags are put back and reapplied so later tests start with full volume
			// and tags on.
			SystemSettings.SettingData.instance.sfxVolume = SystemSettings.SettingData.instance.musicVolume = 1;
			SystemSettings.SettingData.instance.nametag = 1;
			SystemSettings.SoundSettings.updateVolume();
		}
	}

	[Fact]
	public void SellingASheepShowsItsPriceEarnsItsCoinsAndItNeverComesBack()
	{
		Returning();
		int coin = SaveData.instance.coin;
		Play.Observe("Sheep_BB002");
		string name = Get<UILabel>("SheepName").text;
		string s = Play.Do("press SellButton", "wait 2", "show");
		Assert.Contains("panel SoldPanel", s);
		Assert.Contains("label (800,520) \"" + name + "\"", s);
		Assert.Contains("label (800,470) \"Cocoa Sheep\"", s);
		// The sold panel shows the name, breed and price 1200; the coin label and the server's
		// stats rise by 1200.
		Assert.Contains("label (800,360) \"1200\"", s);
		Assert.Contains("label (200,680) \"" + (coin + 1200) + "\"", s);
		Assert.DoesNotContain("Sheep_BB002", s);
		Assert.Equal("Good", DarkTonic.MasterAudio.MasterAudio.LastSound);
		Assert.Equal("BB002", Get<UISprite>("SoldSheep").spriteName);
		// Two of the five stars are fully shown, the other three at alpha 0.
		Assert.Equal(new float[] { 1, 1, 0, 0, 0 }, Enumerable.Range(1, 5).Select(i => Get<UISprite>("SoldStar" + i).alpha));
		Assert.Equal(coin + 1200, GameServer.playerStats["coin"].AsInt);

		GameObject sold = All("SoldPanel")[0];
		SaveData.instance.totalPlayingTime.setTime(5);
		int ads = ZallaDexAds.AdsController.shown;
		// With playing time set to 5, reopening the sold panel 40 times must show ads at least
		// once but not every time.
		for (int i = 0; i < 40; i++) { sold.SetActive(false); sold.SetActive(true); }
		Assert.InRange(ZallaDexAds.AdsController.shown - ads, 1, 39);

		Play.Restart();
		Play.Do("wait 1", "press LoginButton", "wait 3");
		// After a reboot sheep 102 is gone, four remain and the coins are kept.
		Assert.Equal(4, SaveData.instance.Sheeps.Count);
		Assert.DoesNotContain(SaveData.instance.Sheeps, x => x.sheepID == "102");
		Assert.Equal(coin + 1200, (int)SaveData.instance.coin);
	}

	[Fact]
	public void SalesAddUpStartAgainOnANewDayMoveACoinMissionAndAGhostFetchesNothing()
	{
		Returning();
		// With the coin5k mission, selling BB002 and AA001 adds 1700 to both the day's revenue and
		// the mission's progress.
		SaveData.instance.currentMission = ShepherdMissionEnum.coin5k;
		SaveData.instance.missionProgress = 0;
		Play.Observe("Sheep_BB002");
		Play.Do("press SellButton", "press CloseSold");
		Play.Observe("Sheep_AA001");
		Play.Do("press SellButton", "press CloseSold");
		Assert.Equal(1700, (int)SaveData.instance.dailyRevenue);
		Assert.Equal(1700, (int)SaveData.instance.missionProgress);

		// An old sales date makes this a new day; with status 4 the sheep sells for 0, plays Sad
		// and shows the ZZ00994 sprite, and coins stay the same.
		SaveData.instance.salesDate = "01-01-2000";
		int coin = SaveData.instance.coin;
		Play.Observe("Sheep_AA003");
		ObservePanel.subject.status = 4;
		string s = Play.Do("press SellButton", "wait 2", "show");
		Assert.Contains("label (800,360) \"0\"", s);
		Assert.Equal("Sad", DarkTonic.MasterAudio.MasterAudio.LastSound);
		Assert.Equal("ZZ00994", Get<UISprite>("SoldSheep").spriteName);
		Assert.Equal(coin, (int)SaveData.instance.coin);

		Play.Restart();
		// After a reboot the day's revenue starts again at 0, while the day's high of 1700, the
		// running total and the three sales remain.
		Assert.Equal(0, (int)SaveData.instance.dailyRevenue);
		Assert.Equal(1700, (int)SaveData.instance.dailyRevenueHi);
		Assert.Equal(1700, (int)SaveData.instance.revenueTotal);
		Assert.Equal(3, (int)SaveData.instance.sheepSoldTotal);
	}

	[Fact]
	public void ConfirmationWindowBouncesInAndNoCallsBackFalse()
	{
		Returning();
		int coin = SaveData.instance.coin, tickets = SaveData.instance.ticketC, sheep = GameServer.PetList.Length;
		string s = Play.Do("press ShopButton", "press BuySheep400", "show");
		UISprite w = Get<UISprite>("ConfirmWindow");
		// Just after opening, the window is still animating, with alpha between 0.1 and 0.9 and
		// scale between 0.61 and 0.99; after 0.5 seconds both are 1.
		Assert.InRange(w.alpha, 0.1f, 0.9f);
		Assert.InRange(w.transform.localScale.x, 0.61f, 0.99f);
		Assert.Contains("\"Buy a sheep?\"", s);
		Play.Do("wait 0.5");
		Assert.Equal(1, w.alpha);
		Assert.Equal(1, w.transform.localScale.x);
		// No closes the window and leaves coins, tickets and the pet list unchanged.
		s = Play.Do("press ConfirmNo", "wait 0.5", "show");
		Assert.DoesNotContain("ConfirmYes", s);
		Assert.Equal(coin, (int)SaveData.instance.coin);
		Assert.Equal(tickets, (int)SaveData.instance.ticketC);
		Assert.Equal(sheep, GameServer.PetList.Length);

		// The regex takes the first feed button on screen.
		string feed = Regex.Match(Play.Do("press CloseShop", "press FeedBarButton", "wait 0.5", "show"), "button (FeedF\\d) ").Groups[1].Value;
		s = Play.Do("press " + feed, "wait 0.5", "show");
		Assert.Contains("button ConfirmYes", s);
		// For feed the main text is empty and the buy line with price and coin icon shows instead,
		// with no gem icon.
		Assert.Equal(string.Empty, Get<UILabel>("ConfirmText").text);
		Assert.Contains("label (560,420) \"" + TextLocalization.Language.text("confirmBuy") + "\"", s);
		Assert.Matches("label \\(760,420\\) \"\\d+\"", s);
		Assert.True(Get<UISprite>("ConfirmCoin").enabled);
		Assert.False(Get<UISprite>("ConfirmGem").enabled);
	}

	[Fact]
	public void PlainUiPiecesDoTheirPart()
	{
		Returning();
		// CoinTab shows coin packs, hides items and swaps the tab sprites; closing plays Click and
		// reopening starts on items.
		string s = Play.Do("press StoreButton", "press CoinTab", "show");
		Assert.Contains("button Coin10", s);
		Assert.DoesNotContain("button Item_doll", s);
		Assert.Contains("button CoinTab (450,580) tab_on", s);
		Assert.Contains("button ItemTab (300,580) tab_off", s);
		s = Play.Do("press CloseStore", "show");
		Assert.DoesNotContain("panel StorePanel", s);
		Assert.Equal("Click", DarkTonic.MasterAudio.MasterAudio.LastSound);
		s = Play.Do("press StoreButton", "show");
		Assert.Contains("button Item_doll", s);
		Assert.DoesNotContain("button Coin10", s);
		Play.Do("press CloseStore");

		// FeedBarButton opens the feed bar and a second press closes it.
		s = Play.Do("press FeedBarButton", "wait 0.5", "show");
		Assert.Contains("button FeedF", s);
		s = Play.Do("press FeedBarButton", "wait 0.5", "show");
		Assert.DoesNotContain("button FeedF", s);

		// Credits replace the settings content and its Apply button.
		s = Play.Do("press SettingsButton", "press CreditsButton", "show");
		Assert.Contains("\"Shepherd Saga 2\"", s);
		Assert.DoesNotContain("button ApplySettings", s);
		s = Play.Do("press CreditsBack", "press HomepageButton");
		Assert.Contains("[OpenURL] http://www.gamestudio.example", s);
		// LastSound is cleared first so the check shows that the test button played Click.
		DarkTonic.MasterAudio.MasterAudio.LastSound = null;
		Play.Do("press SoundTestButton");
		Assert.Equal("Click", DarkTonic.MasterAudio.MasterAudio.LastSound);
		Play.Do("press CloseSettings");

		GameObject hand = FarmController.instance.petHand;
		hand.SetActive(true);
		var sizes = new HashSet<float>();
		// Six 0.1-second steps must give at least five different scales, all between 0.9 and 1.1.
		for (int i = 0; i < 6; i++) { Play.Do("wait 0.1"); sizes.Add(hand.transform.localScale.x); }
		Assert.True(sizes.Count >= 5 && sizes.All(x => x >= 0.9f && x <= 1.1f));

		Loading.Show();
		UISprite spin = Get<UISprite>("LoadingSpinner");
		var frames = new List<string> { spin.spriteName };
		// Only changes of frame are recorded over 60 steps, and they must run 1 to 8, back to 1
		// and up again.
		for (int i = 0; i < 60; i++) { EngineHost.Step(); if (frames.Last() != spin.spriteName) frames.Add(spin.spriteName); }
		Assert.StartsWith("1,2,3,4,5,6,7,8,7,6,5,4,3,2,1,2", string.Join(",", frames));
	}
}
