/*
 * Makes a group of buttons act as radio tabs: pressing one (with a click sound) or calling
 * switchOn sets every sibling's sprite inactive and this one's active. In SetActive mode each
 * button shows or hides its own tab object; in Controller mode an IRadioSwitch on myTab is told to
 * show panel ctrlrIdx.
 */
using UnityEngine;

public class ButtonRadioSwitchPanel : MonoBehaviour {

	public enum RadioSwitchType{SetActive, Controller}
	public RadioSwitchType type;
	public string activeSprite;
	public string inactiveSprite;
	public UISprite mySprite;
	/// <summary>
	/// Every entry must be non-null; listing this button too is harmless because it is reactivated
	/// after the loop.
	/// </summary>
	public ButtonRadioSwitchPanel[] siblings = new ButtonRadioSwitchPanel[1];
	public GameObject myTab;

	private IRadioSwitch myController;
	public int ctrlrIdx;
	
	void Start() {
		if(type == RadioSwitchType.Controller)
			myController = (IRadioSwitch)myTab.GetComponent(typeof(IRadioSwitch));
	}
		
	public void OnPress (bool pressed)
	{
		if(!pressed)
			return;
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
		for( var idx = 0; idx < siblings.Length; idx++ ){
			siblings[idx].switchOff();
		}
		mySprite.spriteName = activeSprite;
		if(type == RadioSwitchType.SetActive)
			myTab.SetActive(true);
		else if(type == RadioSwitchType.Controller)
			myController.SetPanel(ctrlrIdx);
		
	}

	public void switchOn(){
		
		for( var idx = 0; idx < siblings.Length; idx++ ){
			siblings[idx].switchOff();
		}
		mySprite.spriteName = activeSprite;
		if(type == RadioSwitchType.SetActive)
			myTab.SetActive(true);
		else if(type == RadioSwitchType.Controller)
			myController.SetPanel(ctrlrIdx);
		
	}
	
	/// <summary>
	/// In Controller mode only the sprite changes; the active button's SetPanel call decides which
	/// panel shows.
	/// </summary>
	public void switchOff(){
		mySprite.spriteName = inactiveSprite;
		if(type == RadioSwitchType.SetActive)
			myTab.SetActive(false);
	}
	
}
