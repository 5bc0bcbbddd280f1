// Jobs 1-3: boot, sign in, save and load.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GameSecurity;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

/// <summary>
/// Drives boot and sign-in through Play's text commands and checks the screen text that show
/// returns, the save and PlayerPrefs; several tests call Play.Restart to boot again on what the run
/// before stored.
/// </summary>
public class BootTests
{
	[Fact]
	public void NewPhoneBootsInSystemLanguageWithAudioAndNewAccountPanel()
	{
		// The language is set before NewPhone and put back to English in finally, even if NewPhone
		// throws, so later tests boot in English.
		Application.systemLanguage = SystemLanguage.Japanese;
		try { Play.NewPhone(); } finally { Application.systemLanguage = SystemLanguage.English; }
		string screen = Play.Do("wait 1", "show");
		Assert.Equal("jp", SystemSettings.SettingData.instance.language);
		Assert.Equal("logo_jp", ShephardInit.instance.logo.sprite.name);
		// Requires passErr to give text other than its own key once the Japanese language is
		// chosen.
		Assert.NotEqual("passErr", TextLocalization.Language.text("passErr"));
		Assert.Contains(EngineHost.Roots, g => g.name == "MasterAudio");
		Assert.Contains("button NewAccountButton", screen);
		Assert.DoesNotContain("button LoginButton", screen);
		Assert.DoesNotContain("OldVerAlert", screen);
	}

	[Fact]
	public void NewerServerVersionShowsAlertAndDownloadOpensLink()
	{
		// HttpListener turns away proxy-form requests for another host, so a plain loopback socket plays the proxy.
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		// Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
		// proxy variables.
		proxy.Start();
		int port = ((IPEndPoint)proxy.LocalEndpoint).Port;
		string asked = null;
		// One-shot proxy on a worker thread: it accepts one connection, reads until the request
		// holds game=YOUR_GAME_ID, records the request line and answers with a one-byte body.
		Task.Run(() =>
		{
			using TcpClient c = proxy.AcceptTcpClient();
			NetworkStream n = c.GetStream();
			byte[] buf = new byte[8192];
			string req = string.Empty;
			// got starts at 1 so the first Read runs; each chunk is appended in the iterator part,
			// and the loop ends when the marker arrives or Read returns 0 because the client
			// closed.
			for (int got = 1; got > 0 && !req.Contains("game=YOUR_GAME_ID"); req += Encoding.ASCII.GetString(buf, 0, got)) got = n.Read(buf, 0, buf.Length);
			asked = req.Substring(0, req.IndexOf(" HTTP/"));
			// Content-Length 1 with Connection: close lets the client take the whole body and
			// finish without waiting for more.
			byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1\r\nConnection: close\r\n\r\n6");
			n.Write(answer, 0, answer.Length);
		});
		// Both spellings are saved and set because either may be read; finally restores them, and
		// a null value removes the variable.
		string old = Environment.GetEnvironmentVariable("HTTP_PROXY"), oldLower = Environment.GetEnvironmentVariable("http_proxy");
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		try
		{
			Play.NewPhone();
			string screen = Play.Do("wait 1", "show");
			Assert.Equal("POST http://www.gamestudio.example/versionCheck.php", asked);
			Assert.Contains("panel OldVerAlert", screen);
			Assert.DoesNotContain("LoginPanel", screen);
			Assert.Contains("[OpenURL] http://www.gamestudio.example/getGame.php?game=shepherdsaga2", Play.Do("press DownloadButton"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("HTTP_PROXY", old);
			Environment.SetEnvironmentVariable("http_proxy", oldLower);
			proxy.Stop();
		}
	}

	[Fact]
	public void NewAccountShowsIdThenTutorialAndNextStartSignsInOnTheSavedDevice()
	{
		Play.NewPhone();
		string pass = Play.Do("press NewAccountButton", "wait 2", "show");
		Assert.Contains("panel PassPanel", pass);
		// The new id must match the save and the start of the log credential, which the boot after
		// Restart uses to offer LoginButton.
		string id = GameServer.playerInfo.pid;
		Assert.Equal(id, SaveData.instance.playerID);
		Assert.StartsWith(id, PlayerPrefs.GetString("log"));
		Play.Do("press PassOk", "wait 3");
		// PassOk leads to level 3, and a new account starts with 1000 coins.
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(1000, (int)SaveData.instance.coin);

		// The login screen must now show LoginButton and the saved id in quotes instead of the
		// new-account panel.
		Play.Restart();
		string login = Play.Do("wait 1", "show");
		Assert.Contains("button LoginButton", login);
		Assert.Contains("\"ID " + id + "\"", login);
		Play.Do("press LoginButton", "wait 3");
		Assert.Equal(id, GameServer.playerInfo.pid);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void RegisterByNameOfflineRetryThenFacebookAndGoogleSignIn()
	{
		Play.NewPhone();
		// network on is in finally so a failing assertion cannot leave later commands offline.
		try { Assert.Contains("panel OfflineAlert", Play.Do("wait 1", "network off", "type NameInput Lambchop", "show")); }
		finally { Play.Do("network on"); }
		Assert.Contains("button NewAccountButton", Play.Do("press RetryButton", "wait 1", "show"));
		Play.Do("type NameInput Lambchop", "wait 2", "press PassOk", "wait 3");
		Assert.Equal("Lambchop", GameServer.playerInfo.nick);
		Assert.Equal("Lambchop", SaveData.instance.playerName);
		// Deleting log before each Restart makes boot offer the sign-up choices again, so the
		// Facebook and then the Google sign-in each start without a stored credential.
		PlayerPrefs.DeleteKey("log");
		Play.Restart();
		Play.Do("wait 1", "press FacebookButton", "wait 2", "press PassOk", "wait 3");
		Assert.StartsWith("fb", SaveData.instance.fbID);
		Assert.Equal(3, Application.loadedLevel);
		PlayerPrefs.DeleteKey("log");
		Play.Restart();
		Play.Do("wait 1", "press GoogleButton", "wait 2", "press PassOk", "wait 3");
		// The Google id is exactly "g" plus the pid, while the Facebook id is only required to
		// start with "fb".
		Assert.Equal("g" + GameServer.playerInfo.pid, SaveData.instance.googleID);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void SignInWithoutNetworkRetriesOnceThenTellsOfflineAndRetryReboots()
	{
		Play.NewPhone();
		Play.Do("press NewAccountButton", "wait 2", "press PassOk", "wait 3");
		Play.Restart();
		try
		{
			// Two seconds after an offline login only the Loading text shows; the offline alert
			// must wait until three seconds later.
			Assert.Contains("\"Loading...\"", Play.Do("wait 1", "network off", "press LoginButton", "wait 2", "show"));
			Assert.DoesNotContain("panel OfflineAlert", Host.Show());
			Assert.Contains("panel OfflineAlert", Play.Do("wait 3", "show"));
		}
		finally { Play.Do("network on"); }
		Play.Do("press RetryButton", "wait 1", "press LoginButton", "wait 3");
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void RecoverIgnoresShortInputTellsWrongPasswordAndSignsIn()
	{
		Play.NewPhone();
		// An 8-digit id counts as short input: the recover panel stays and no log credential is
		// written.
		Play.Do("wait 1", "press RecoverOpenButton", "type RecoverId 12345678", "type RecoverPass baa123", "press RecoverButton", "wait 1");
		Assert.Contains("panel RecoverPanel", Host.Show());
		Assert.False(PlayerPrefs.HasKey("log"));
		// The 9-digit account with a wrong password gives the error text and keeps the panel open.
		Play.Do("type RecoverId 100000001", "type RecoverPass wrong", "press RecoverButton", "wait 1");
		string told = Host.Show();
		Assert.Contains("\"Incorrect ID or password.\"", told);
		Assert.Contains("panel RecoverPanel", told);
		Play.Do("type RecoverPass baa123", "press RecoverButton", "wait 3");
		// Recovery lands in level 2, not the level 3 that new-account and login paths reach, and
		// loads BaaBaa with 5200 coins, which the label at (200,680) shows.
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal("BaaBaa", SaveData.instance.playerName);
		Assert.Equal(5200, (int)SaveData.instance.coin);
		Assert.Contains("label (200,680) \"5200\"", Host.Show());
	}

	[Fact]
	public void AnotherDevicesCredentialIsToldAndNewAccountOffered()
	{
		Play.NewPhone();
		// The stored log starts with a real account id but ends in another suffix, so login must
		// report the account in use and offer a new account.
		PlayerPrefs.SetString("log", "100000001nottheone");
		Play.Restart();
		Play.Do("wait 1", "press LoginButton", "wait 1");
		string screen = Host.Show();
		Assert.Contains("\"This account is in use on another device.\"", screen);
		Assert.Contains("button NewAccountButton", screen);
		Assert.DoesNotContain("button LoginButton", screen);
	}

	[Fact]
	public void FarmIsSavedEncryptedLocallyAndToCloudAndLoadedBack()
	{
		Play.ReturningPlayer();
		Play.Do("wait 2");
		string data = PlayerPrefs.GetString("data");
		// The raw stored value must not hold the plain name; decrypting it with StringCipher gives
		// JSON with playerID and five sheep.
		Assert.DoesNotContain("BaaBaa", data);
		SimpleJSON.JSONNode local = SimpleJSON.JSONNode.Parse(StringCipher.Decrypt(data));
		Assert.Equal("100000001", (string)local["playerID"]);
		Assert.Equal(5, local["sheepData"].Count);
		// Sheep ids and names joined, such as "101" followed by a name for each sheep, so each
		// reload can be compared in order.
		string names = string.Join(",", SaveData.instance.Sheeps.ConvertAll(s => s.sheepID + s.sheepName));

		Play.Restart();
		Assert.Equal("BaaBaa", SaveData.instance.playerName);
		Play.Do("wait 1", "press LoginButton", "wait 3");
		Assert.Equal(names, string.Join(",", SaveData.instance.Sheeps.ConvertAll(s => s.sheepID + s.sheepName)));

		// Cutting 8 characters off the end breaks the encrypted data; the player must still load,
		// and afterwards data equals backup.
		PlayerPrefs.SetString("data", data.Substring(0, data.Length - 8));
		Play.Restart();
		Assert.Equal("BaaBaa", SaveData.instance.playerName);
		Assert.Equal(PlayerPrefs.GetString("backup"), PlayerPrefs.GetString("data"));

		// With data and backup both gone the name is empty until login, which must bring back the
		// same sheep and level 8 from the cloud.
		PlayerPrefs.DeleteKey("data");
		PlayerPrefs.DeleteKey("backup");
		Play.Restart();
		Assert.Equal(string.Empty, SaveData.instance.playerName);
		Play.Do("wait 1", "press LoginButton", "wait 3");
		Assert.Equal(names, string.Join(",", SaveData.instance.Sheeps.ConvertAll(s => s.sheepID + s.sheepName)));
		Assert.Equal(8, (int)SaveData.instance.level);

		// The uploaded copy has no timeStamp and sheepSoldTotal 7; the next login must load 7, so
		// this upload is what the login restores.
		SimpleJSON.JSONClass older = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(StringCipher.Decrypt(PlayerPrefs.GetString("data")));
		older.Remove("timeStamp");
		older["sheepSoldTotal"].AsInt = 7;
		GameServer.uploadSave(older.ToString(), (e, m) => { });
		Play.Restart();
		Play.Do("wait 1", "press LoginButton", "wait 3");
		Assert.Equal(7, (int)SaveData.instance.sheepSoldTotal);
	}
}
