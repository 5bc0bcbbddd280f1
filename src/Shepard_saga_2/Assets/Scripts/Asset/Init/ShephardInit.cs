/*
 * Boot scene controller. It picks the display language from the system language, loads the local
 * save and text, connects ads and Tapjoy, then checks the server version and refreshes the network
 * key. The key reply decides whether the returning-player or new-account login panel shows. Login
 * scripts call the static StartGame once a profile is in: it tags Tapjoy with the player id,
 * appends server text, applies stats, optionally waits for the password panel, loads the cloud
 * save, starts in-app purchases and opens the first scene. The static instance is set in Awake and
 * cleared on disable or restart, so the static entry points need this object alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TapjoyUnity;
using ZallaDexAds;
using ZallaDexLogin;

public class ShephardInit : MonoBehaviour {

	public static ShephardInit instance;
	private int textLoading = 0;
	public static int versionCode = 5;
	private string languageFile;
	public SpriteRenderer logo;
	public Sprite[] logoMat = new Sprite[3];

	public GameObject offlineAlert;
	public GameObject oldVerAlert;
	public GameObject normalLogin;
	public GameObject newAccount;
	public GameObject passPanel;
	public ShephardLogin fblogin;
	public UILabel idLabel;

	bool keyUpdated = false;

	public UILabel errorLabel;

	void Awake () {

		instance = this;

		Time.timeScale = 1.0f;
		Application.targetFrameRate = 60;

		// All three Chinese system languages map to "zh-tw", Japanese maps to "jp" and everything
		// else to "en". The value also names the text resource, for example "Text/jp".
		if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional || Application.systemLanguage == SystemLanguage.Chinese) {
			SystemSettings.SettingData.instance.language = "zh-tw";
		} else if (Application.systemLanguage == SystemLanguage.Japanese) {
			SystemSettings.SettingData.instance.language = "jp";
		} else {
			SystemSettings.SettingData.instance.language = "en";
		}

		// The save is loaded here once; pKeyUpdated and the login buttons later read playerID and
		// playerName from it.
		SaveData.load();
		TextLocalization.Language.loadFromResources("Text/" + SystemSettings.SettingData.instance.language);

		// English keeps the sprite assigned in the scene, and only jp and zh-tw swap it, using
		// slots 0 and 1.
		if (SystemSettings.SettingData.instance.language == "jp")  {
			logo.sprite = logoMat[0];
		} else if (SystemSettings.SettingData.instance.language == "zh-tw")  {
			logo.sprite = logoMat[1];
		}

		GameServer.setGame("YOUR_GAME_ID");
		string appID = "YOUR_ADS_APP_ID";

		if (!Tapjoy.IsConnected) {
			Tapjoy.Connect();
		}
		AdsController.init(appID);
	}

	/// <summary>
	/// Removes itself from the event first so it runs once per subscription. It then uses the
	/// player id with every dot removed as the Tapjoy user id, so "a.b" becomes "ab".
	/// </summary>
	private static void OnTapjoyConnect() {
		Tapjoy.OnConnectSuccess -= OnTapjoyConnect;
		Tapjoy.SetUserID(GameServer.playerInfo.pid.Replace(".", string.Empty));
	}

	private void OnIapInited(string error, string message) {
	}

	IEnumerator Start() {

		StartCoroutine(VersionChecker("YOUR_GAME_ID"));

		keyUpdated = false;
		GameServer.updatePKey(pKeyUpdated);

		// soundInited belongs to this component, so the additive audio scene loads at most once
		// for this object.
		if (!soundInited) {
			yield return Application.LoadLevelAdditiveAsync("audio");
		}

		soundInited = true;
	}

	bool soundInited = false;

	/// <summary>
	/// Runs whether or not the key update succeeded; only installing the key depends on success. If
	/// the "log" pref exists, the returning login panel shows with "ID " plus the saved ID, or a
	/// blank label when there is none. Otherwise the new-account panel shows.
	/// </summary>
	void pKeyUpdated(string error, string message) {
		if (error == null) {
			ZalladexConnection.TcpNetwork.instance.setkey();
		}
		keyUpdated = true;

		if (PlayerPrefs.HasKey("log")) {
			idLabel.text = SaveData.instance.playerID == null || SaveData.instance.playerID == string.Empty ? string.Empty : "ID " + SaveData.instance.playerID;
			normalLogin.SetActive(true);
			newAccount.SetActive(false);
		} else {
			normalLogin.SetActive(false);
			newAccount.SetActive(true);
			idLabel.text = string.Empty;
		}
	}

	IEnumerator VersionChecker(string gameID) {

		WWWForm form = new WWWForm();
		form.AddField("game", gameID);

		WWW wwwPost = new WWW("http://www.gamestudio.example/versionCheck.php", form);
		yield return wwwPost;

		if (wwwPost.error == null) {
			int currentVer = 0;
			// A reply that is not an integer leaves currentVer at 0, which never exceeds
			// versionCode, so no alert appears. A request error also leaves the login panels as
			// they are.
			int.TryParse(wwwPost.text, out currentVer);
			Debug.Log(currentVer);
			if (currentVer > versionCode) {
				normalLogin.transform.parent.gameObject.SetActive(false);
				oldVerAlert.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Called by the login scripts with the server's message, which is treated as extra language
	/// text and appended only when it is not empty.
	/// </summary>
	public static void StartGame(string languagefile) {

		if (Tapjoy.IsConnected) {
			Tapjoy.SetUserID(GameServer.playerInfo.pid.Replace(".", string.Empty));
		} else {
			Tapjoy.OnConnectSuccess += OnTapjoyConnect;
			Tapjoy.Connect();
		}

		if (languagefile.Length > 0) {
			TextLocalization.Language.appendLanguage(languagefile);
		}

		SaveData.UpdateStats(GameServer.playerStats);

		// newAccount is set by the login buttons, and clearing it here makes the password panel
		// show only once.
		if (ShephardLogin.newAccount) {
			ShephardLogin.newAccount = false;
			instance.StartCoroutine(instance.showPass());
		} else {
			instance.StartCoroutine(instance.StartGameC());
		}
	}

	public static void OfflineStart(string error) {
		Loading.Hide();
		instance.offlineAlert.SetActive(true);
	}

	IEnumerator showPass() {
		Loading.Hide();
		passPanel.SetActive(true);
		yield return null;
		// Waits frame by frame until something else hides the password panel, then waits one more
		// frame before the game starts.
		while (passPanel.activeSelf) {
			yield return null;
		}

		yield return null;

		StartCoroutine(StartGameC());
	}

	IEnumerator StartGameC() {
		
		SaveData.CloudLoad();
		// The cloud load runs in the background, and IAP setup and the scene change wait until it
		// reports done.
		while (SaveData.cloudLoading) {
			yield return null;
		}
	
		// The last dotted part of each SKU is the key that BuyGemTab.OnTransactionCompleted maps
		// to a gem amount.
		ZalladexIAP.IapController.instance.Init(
			new string[] {
				"shepherd2.gem.10",
				"shepherd2.gem.60",
				"shepherd2.gem.120",
				"shepherd2.gem.300",
				"shepherd2.gem.600",
				"shepherd2.gem.850"
			},
			OnIapInited,
			BuyGemTab.OnTransactionCompleted
			);

		yield return null;

		LoadLevel();
	}

	void OnDisable() {
		instance = null;
	}


	public void LoadLevel() {
		// A tutorialStage of 0 loads scene 3, and any other value loads scene 2.
		if (SaveData.instance.tutorialStage == 0) {
			SceneController.ChangeScene(3, true);
		} else {
			SceneController.ChangeScene(2, true);
		}
	}

	/// <summary>
	/// Releases GameServer and TextEffect state and clears the static instance before reloading
	/// scene 0, so the boot sequence runs again from Awake.
	/// </summary>
	public void Restart() {
		GameServer.Release();
		TextEffect.Release();
		instance = null;
		Application.LoadLevel(0);
	}

	public void DownloadNewVersion() {
		Application.OpenURL("http://www.gamestudio.example/getGame.php?game=shepherdsaga2");
	}

	IEnumerator reset() {
		yield return null;
		Application.LoadLevel(0);
	}
}
