/*
 * A button that greys its sprite while held and, on a release with no drag in between, restores
 * the colour, plays the optional sound and runs the onClick delegates.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonGeneric : MBehaviour {
	public string sound;
	public int arg;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	private UISprite mySprite;
	private bool isDragged;
	private float origSize;
	private Color origColor, greyColor;
	private bool hasSound;

	void Start(){
		mySprite = GetComponent<UISprite>();
		origSize = transform.localScale.x;
		origColor = mySprite.color;
		greyColor = new Color(origColor.r*0.5f, origColor.g*0.5f, origColor.b*0.5f, 1);
		// sound must not be null; an empty string turns playback off.
		hasSound = sound.Length>0;
	}

	/// <summary>
	/// A drag cancels the click: the colour is restored at once and the release is ignored.
	/// </summary>
	void OnDrag(Vector2 delta){
		if(!isDragged)
			mySprite.color = origColor;
		isDragged = true;
	}

	public void OnPress(bool pressed) {
		if(pressed){
			mySprite.color = greyColor;
			isDragged = false;
		}else if (!isDragged){
			mySprite.color = origColor;
			if(hasSound)
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sound);
			EventDelegate.Execute(onClick);
		}
	}
}
