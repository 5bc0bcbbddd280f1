/*
 * Shows a breed's sprite and fades its alpha toward a target. Update moves alpha by fadeSpeed per
 * second until it meets the target. Toggle sets the target and can jump straight to it, FadeIn
 * restarts the fade from 0, and TurnWhite and TurnBlack change the colour while keeping the
 * current alpha.
 */
using UnityEngine;

public class SheepSprite : MonoBehaviour {
	public UISprite sprite;
	public float fadeSpeed = 2f;

	float target = 1f;

	UISprite Sprite {
		get {
			if(sprite == null)
				sprite = GetComponent<UISprite>();
			return sprite;
		}
	}

	public void Show(string breed, bool visible){
		Sprite.spriteName = breed;
		if(visible)
			Toggle(true, true);
	}

	public void Toggle(bool visible, bool immediate){
		target = visible ? 1f : 0f;
		if(immediate)
			Sprite.alpha = target;
	}

	public void TurnWhite(){
		Sprite.color = new Color(1f, 1f, 1f, Sprite.alpha);
	}

	public void TurnBlack(){
		Sprite.color = new Color(0f, 0f, 0f, Sprite.alpha);
	}

	public void FadeIn(){
		Sprite.alpha = 0f;
		target = 1f;
	}

	void Update(){
		float a = Sprite.alpha;
		// With fadeSpeed 2, a fade from 0 to 1 takes half a second, and the Min and Max stop it
		// exactly at the target.
		if(a < target)
			Sprite.alpha = Mathf.Min(a + Time.deltaTime * fadeSpeed, target);
		else if(a > target)
			Sprite.alpha = Mathf.Max(a - Time.deltaTime * fadeSpeed, target);
	}
}
