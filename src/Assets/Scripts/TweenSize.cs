/*
 * Loops a uniform scale of baseSize times curve(timer), with timer running from 0 to 1 every
 * 1/speed seconds.
 */
using UnityEngine;

public class TweenSize : MBehaviour {
	public AnimationCurve curve;
	public float speed;
	public float baseSize;
	float timer;

	void OnEnable(){
		timer = 0;
	}

	void Update () {
		transform.localScale = curve.Evaluate(timer)*baseSize*Vector3.one;
		if(timer >= 1)
			timer = 0;
		timer += Time.deltaTime*speed;
	}
}
