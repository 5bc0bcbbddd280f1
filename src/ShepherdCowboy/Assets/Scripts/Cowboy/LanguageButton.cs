/*
 * Language choice button: while held it turns its sprite grey, and on release it plays a click and
 * hands lang to the parent SysSettingPanel's chooseLanguage.
 */
using UnityEngine;


public class LanguageButton : MonoBehaviour
{
	public string lang;
	UISprite mySprite;

	void Start() {
		mySprite = GetComponent<UISprite>();
	}

	void OnPress(bool pressed) {
		if(pressed) {
			mySprite.color = Color.grey;
			return;
		}
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
		transform.parent.GetComponent<SysSettingPanel>().chooseLanguage(lang);
	}
}
