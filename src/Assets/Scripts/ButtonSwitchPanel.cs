/*
 * On release, hides this button's parent object, shows targetPanel and plays the click sound.
 */
using UnityEngine;

public class ButtonSwitchPanel : MonoBehaviour {

	public GameObject targetPanel;
	
	void OnPress(bool pressed){
		if(pressed)
			return;
		transform.parent.gameObject.SetActive(false);
		targetPanel.SetActive(true);
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
	}
}
