/*
 * Login button whose inspector type picks quick login, Facebook, Google, a fresh registration or
 * account recovery by ID and password. A release sets the static newAccount flag, hides the panel,
 * shows loading and sends the matching request, which always ends in loginFinished. A known error
 * restores the panel with a notice. Any other error retries once after about four seconds through
 * RetryLogin and loginFinishedRetry, and a second unknown failure falls back to the offline start.
 * On success the server profile is copied into the save data and ShephardInit.StartGame takes
 * over.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using ZallaDexLogin;

public class ShephardLogin : MonoBehaviour {

	public enum LoginType {
		Normal,
		FB,
		Google,
		Register,
		Recover
	}

	private UISprite mySprite;

	public GameObject parentPanel;
	public GameObject registerPanel;

	public LoginType type = LoginType.Normal;

	public static bool newAccount = false;

	void Start () {
		mySprite = GetComponent<UISprite>();
	}

	public void OnPress(bool pressed) {
		if (pressed) {
			// Normal buttons skip the press tint.
			if (type != LoginType.Normal) {
				mySprite.color = Color.gray;
			}
		} else {
			if (type != LoginType.Normal) {
				mySprite.color = Color.white;
			}

			MasterAudio.PlaySoundAndForget("Click");

			// Only Facebook, Google and Register count as new accounts, which makes StartGame show
			// the password panel first.
			if (type == LoginType.Normal || type == LoginType.Recover) {
				newAccount = false;
			} else {
				newAccount = true;
			}

			if (type == LoginType.Normal) {
				// A saved name is reused for quick login, and "Shepherd" is only the fallback when
				// none exists.
				if (SaveData.instance.playerName == null) {
					SaveData.instance.playerName = "Shepherd";
				}
				parentPanel.SetActive(false);
				Loading.Show();
				GameServer.qlogin(SaveData.instance.playerName, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished));
			} 

			if (type == LoginType.FB) {
				// Random.Range with ints excludes its upper bound, so the suffix runs from 1001 to
				// 9998, as in "Shepherd4821".
				SaveData.instance.playerName = "Shepherd" + UnityEngine.Random.Range(1001, 9999);
				parentPanel.SetActive(false);
				Loading.Show();
				GameServer.loginFB(SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished));
			}

			if (type == LoginType.Google) {
				SaveData.instance.playerName = "Shepherd" + UnityEngine.Random.Range(1001, 9999);
				parentPanel.SetActive(false);
				Loading.Show();
				GameServer.loginGoogle(SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished));
			}

			if (type == LoginType.Recover) {
				// Recovery needs an ID of at least nine characters and a non-empty password, or
				// the press does nothing and the panel stays open. The request sends the ID and
				// password joined with no separator.
				if (RecoverPanel.instance.id.value.Length < 9) {
					return;
				}
				if (RecoverPanel.instance.pass.value.Length < 1) {
					return;
				}
				parentPanel.SetActive(false);
				Loading.Show();
				GameServer.rlogin(RecoverPanel.instance.id.value + RecoverPanel.instance.pass.value, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished));
			}

			if (type == LoginType.Register) {
				SaveData.instance.playerName = "Shepherd" + UnityEngine.Random.Range(1001, 9999);
				parentPanel.SetActive(false);
				Loading.Show();
				// Deleting the "log" pref means pKeyUpdated shows the new-account panel on a later
				// boot instead of the returning login.
				if (PlayerPrefs.HasKey("log")) {
					PlayerPrefs.DeleteKey("log");
				}
				GameServer.qlogin(SaveData.instance.playerName, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished));
			}
		}
	}

	void loginFinished(string error, string message) {
		if (error != null) {
			Loading.Hide();
			// A device mismatch switches the boot screen from the returning login to the
			// new-account panel.
			if (error == "Device not matched") {
				TextEffect.Notice(TextLocalization.Language.text("deviceErr"));
				parentPanel.SetActive(true);
				ShephardInit.instance.normalLogin.SetActive(false);
				ShephardInit.instance.newAccount.SetActive(true);
			} else if (error == "Incorrect ID/Password") {
				TextEffect.Notice(TextLocalization.Language.text("passErr"));
				parentPanel.SetActive(true);
			} else {
				// Loading stays up and RetryLogin runs after 4.1 seconds. Invoke finds the method
				// by name, so renaming it breaks the retry.
				Loading.Show();
				Invoke("RetryLogin", 0.1f + 4.0f);
			}
			return;
		} 
		// The nickname from the server replaces any random or default name set before the request.
		SaveData.instance.playerName = GameServer.playerInfo.nick;
		SaveData.instance.playerID = GameServer.playerInfo.pid;
		SaveData.instance.fbID = GameServer.playerInfo.fbID;
		SaveData.instance.googleID = GameServer.playerInfo.googleID;
		ShephardInit.StartGame(message);
	}

	void RetryLogin() {
		// Repeats the request for the same type but routes it to loginFinishedRetry, so an unknown
		// error is retried only once.
		if (type == LoginType.Normal) {
			GameServer.qlogin(SaveData.instance.playerName, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinishedRetry));
		} else if (type == LoginType.FB) {
			GameServer.loginFB(SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinishedRetry));
		} else if (type == LoginType.Google) {
			GameServer.loginGoogle(SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinishedRetry));
		} else if (type == LoginType.Recover) {
			GameServer.rlogin(RecoverPanel.instance.id.value + RecoverPanel.instance.pass.value, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinishedRetry));
		} else if (type == LoginType.Register) {
			GameServer.qlogin(SaveData.instance.playerName, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinishedRetry));
		}
	}

	void loginFinishedRetry(string error, string message) {
		if (error != null) {
			Loading.Hide();
			if (error == "Device not matched") {
				TextEffect.Notice(TextLocalization.Language.text("deviceErr"));
				parentPanel.SetActive(true);
				ShephardInit.instance.normalLogin.SetActive(false);
				ShephardInit.instance.newAccount.SetActive(true);
			} else if (error == "Incorrect ID/Password") {
				TextEffect.Notice(TextLocalization.Language.text("passErr"));
				parentPanel.SetActive(true);
			} else {
				// A second unknown failure goes to the offline alert with the error prefixed by
				// "login:".
				ShephardInit.OfflineStart("login:"+error);
			}
			return;
		} 
		SaveData.instance.playerName = GameServer.playerInfo.nick;
		SaveData.instance.playerID = GameServer.playerInfo.pid;
		SaveData.instance.fbID = GameServer.playerInfo.fbID;
		SaveData.instance.googleID = GameServer.playerInfo.googleID;
		ShephardInit.StartGame(message);
	}
}
