/*
 * Shows and hides an object by fading its widget's alpha and sliding it. At alpha 1 it sits at the
 * local position recorded on first use, and at alpha 0 it sits that far plus slide away. Toggle
 * flips between shown and hidden. A fade lasts 1/speed seconds and deactivates the object when it
 * ends at 0.
 */
using UnityEngine;
using System.Collections;

public class FadeInOut : MonoBehaviour {
	public UIWidget widget;
	public Vector3 slide = new Vector3(0f, -100f, 0f);
	public float speed = 4f;

	Vector3 shownPos;
	bool inited, visible;

	void Init(){
		if(inited)
			return;
		inited = true;
		if(widget == null)
			widget = GetComponent<UIWidget>();
		shownPos = transform.localPosition;
		visible = gameObject.activeSelf;
	}

	public void Toggle(){
		Init();
		if(visible){
			Hide();
			return;
		}
		visible = true;
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(Fade(1f));
	}

	public void Hide(){
		Init();
		if(!visible)
			return;
		visible = false;
		// A coroutine cannot run on an object that is inactive in the hierarchy, so such an object
		// is switched off at once.
		if(!gameObject.activeInHierarchy){
			gameObject.SetActive(false);
			return;
		}
		StopAllCoroutines();
		StartCoroutine(Fade(0f));
	}

	IEnumerator Fade(float to){
		// Without a widget, the fade starts from the opposite end, so the slide still covers its
		// full range; for example, alpha 0.5 puts it 50 below its shown position with the default
		// slide.
		float from = widget != null ? widget.alpha : 1f - to;
		float timer = 0;
		while(timer < 1){
			timer = Mathf.Min(timer + Time.deltaTime * speed, 1f);
			float a = Mathf.Lerp(from, to, timer);
			if(widget != null)
				widget.alpha = a;
			transform.localPosition = shownPos + slide * (1f - a);
			yield return null;
		}
		if(to == 0f)
			gameObject.SetActive(false);
	}
}
