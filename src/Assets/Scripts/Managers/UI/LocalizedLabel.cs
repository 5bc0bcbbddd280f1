using UnityEngine;

//a fixed text of the screen, by its key; SysSettingPanel broadcasts UpdateLocalized after a language switch
public class LocalizedLabel : MonoBehaviour {
	public string key;

	void OnEnable() {
		UpdateLocalized();
	}

	void Start() {
		UpdateLocalized();
	}

	void UpdateLocalized() {
		GetComponent<UILabel>().text = TextLocalization.Language.text(key);
	}
}
