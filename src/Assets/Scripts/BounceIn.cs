/*
 * Each time the object is enabled, fades a UIWidget's alpha from 0 to 1 and scales it by
 * BounceCurve, keeping an optional scroll view hidden until the tween ends. initialize caches the
 * widget lazily, so resetPos also works before the first enable.
 */
using UnityEngine;
using System.Collections;

public class BounceIn : MonoBehaviour {

	private UIWidget myWidget;
	private float fadeInTimer, BounceTimer;
	public float fadeInSpeed, BounceInSpeed;
	public AnimationCurve BounceCurve;
	public GameObject scrollView;
	bool init = false;

	void OnEnable(){
		if(!init)
			initialize();
		StartCoroutine(tween());	 
	}

	public void resetPos(){
		if(!init)
			initialize();
		myWidget.cachedTransform.localScale = Vector3.one;
	}

	public void initialize(){
		myWidget = GetComponent<UIWidget>();
		init = true;
	}

	IEnumerator tween(){
		fadeInTimer = BounceTimer=0;
		if(scrollView != null)
			scrollView.SetActive(false);
		// Loops until both timers pass 1, so the slower speed sets the duration; on the last frame
		// the curve can be evaluated slightly past 1.
		while(fadeInTimer <= 1.0 || BounceTimer <= 1.0)
		{
			fadeInTimer += Time.deltaTime*fadeInSpeed;
			BounceTimer += Time.deltaTime*BounceInSpeed;
			myWidget.alpha = Mathf.Lerp(0, 1, fadeInTimer);
			myWidget.cachedTransform.localScale = Vector3.one*BounceCurve.Evaluate(BounceTimer);
			yield return null;
		}
		if(scrollView != null)
			scrollView.SetActive(true);
	}
}
