/*
 * Registration submit that checks the typed nickname. With no reachable network it starts offline;
 * otherwise it sends a quick login with that name. Both server error paths lead to the offline
 * start, and success copies the server profile into the save data and passes the returned message
 * to ShephardInit.StartGame.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using ZallaDexLogin;

public class ShephardRegister : MonoBehaviour {
	public UISprite mySprite;

	public UIInput nameInput;

	public GameObject parentPanel;

	public void submit() {
		// Lets an input submit event reuse the release branch of OnPress.
		OnPress(false);
	}

	void OnPress(bool pressed) {

		if (pressed) {
			mySprite.color = Color.gray;
		} else {
			mySprite.color = Color.white;

			MasterAudio.PlaySoundAndForget("Click");

			// An empty name returns after the click sound and leaves the panel open.
			if (nameInput.value == null || nameInput.value.Length < 1) {
				return;
			}

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				SaveData.instance.playerName = nameInput.value;
				parentPanel.SetActive(false);
				ShephardInit.OfflineStart("No internet");
				return;
			}

			parentPanel.SetActive(false);
			Loading.Show();
			// Line breaks are removed before sending, so "Bo\r\n" is sent as "Bo"; the offline
			// path above stores the name as typed.
			GameServer.qlogin(nameInput.value.Replace("\n", string.Empty).Replace("\r",string.Empty), SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished));
		}
	}
	
	void loginFinished(string error, string message) {
		if (error != null) {
			ShephardInit.OfflineStart(error);
			return;
		} 
		// Passes the same arguments on, so its error check only repeats the one above.
		playerInfoFinished(error, message);
	}

	void playerInfoFinished(string error, string message) {
		if (error != null) {
			ShephardInit.OfflineStart(error);
			return;
		} 
		SaveData.instance.playerName = GameServer.playerInfo.nick;
		SaveData.instance.playerID = GameServer.playerInfo.pid;
		SaveData.instance.fbID = GameServer.playerInfo.fbID;
		SaveData.instance.googleID = GameServer.playerInfo.googleID;

		ShephardInit.StartGame(message);
	}
}
