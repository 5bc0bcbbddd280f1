/*
 * Plays a back-and-forth sprite animation whose frames are named by integers from start to end,
 * advancing one frame every 1/speed seconds.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour {
	public int start;
	public int end;
	public UISprite mySprite;
	public float speed;

	int current;
	float timer;
	int next = 1;	// 1 or -1

	void OnEnable () {
		current = start;
		mySprite.spriteName = current.ToString();
		timer = 0;
		next = 1;
	}

	void Update () {
		timer += Time.deltaTime*speed;
		if(timer < 1)
			return;
		timer = 0 ;
		current += next;
		mySprite.spriteName = current.ToString();
		// The direction flips when the next step would leave start..end; e.g. start 0, end 2 plays
		// 0,1,2,1,0,1.
		if(current + next > end || current + next < start)
			next *= -1;
	}
}
