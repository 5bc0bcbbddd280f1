/*
 * Opening a panel through Open hides the panel opened before it, and Open() with no target hides
 * that panel too. A button opens its panel when the press is released and plays a click sound.
 */
using UnityEngine;

public class OpenPanelButton : MonoBehaviour {
	public GameObject panel;
	static GameObject openPanel;

	void OnPress(bool pressed){
		if(pressed)
			return;
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
		Open(panel);
	}

	public static void Open(GameObject target){
		if(openPanel != null && openPanel != target)
			openPanel.SetActive(false);
		openPanel = target;
		if(target != null)
			target.SetActive(true);
	}

	public static void Open(){
		Open(null);
	}
}
