/*
 * Stretches UI elements when the screen is wider than 9:16 for the chosen orientation. The first
 * instance to reach Start computes the static needFix flag and fixRate from the screen size and
 * its own orientation, and every later instance reuses those values. Each instance then scales its
 * UISprite, scales its transform, or spreads its children's positions along the stretched axis,
 * depending on type.
 */
using UnityEngine;

public class AspectRatioFixer : MonoBehaviour {
	public enum fixerType{ scaleThis, scaleThisAndChildren, repositionChildren, scaleThisAndRepositionChildren}
	public enum orientationType{ vertical, horizontal}
	static bool init = false;
	static bool needFix = false;
	public fixerType type;
	public orientationType orientation;
	static float fixRate = 1;

	/// <summary>
	/// Horizontal orientation inverts the ratio to height/width, so in both orientations the ratio
	/// is the short side over the long side.
	/// </summary>
	static void initialize(orientationType orient){
		float ratio = Screen.width/(float)Screen.height;
		if(orient == orientationType.horizontal)
			ratio = 1/ratio;
		// E.g. 1080x1920 gives 0.5625, which is under the threshold, while 1536x2048 gives 0.75
		// and fixRate 0.75/0.5625 ≈ 1.333.
		if(ratio > 0.563f){
			needFix = true;
			fixRate = ratio/(9f/16);
		}
		init = true;	
	}

	void Start () {
		if(!init)
			initialize(orientation);
		if(needFix){
			switch(type){
			case fixerType.scaleThis:
				ScaleThis();
				break;
			case fixerType.scaleThisAndChildren:
				ScaleThisAndChildren();
				break;
			case fixerType.repositionChildren:
				RepositionChildren();
				break;
			case fixerType.scaleThisAndRepositionChildren:
				ScaleThis();
				RepositionChildren();
				break;
			}
		}	
	}

	void ScaleThis(){
		UISprite sp = GetComponent<UISprite>();
		if(sp != null){
			if(orientation == orientationType.vertical)
				sp.SetDimensions((int)(sp.localSize.x*fixRate), (int)(sp.localSize.y));
			else
				sp.SetDimensions((int)(sp.localSize.x), (int)(sp.localSize.y*fixRate));
		}
	}

	void ScaleThisAndChildren(){
		// Vertical orientation stretches x and horizontal stretches y; scaling the transform also
		// scales every child.
		transform.localScale = (orientation == orientationType.horizontal)? //if width needs scale
			new Vector3(1, fixRate, 1):new Vector3(fixRate, 1, 1);
	}

	void RepositionChildren(){
		Transform t = transform;
		for(int i=0; i<t.childCount; i++){
			Transform child = t.GetChild(i);
			child.localPosition = (orientation == orientationType.horizontal)? //if width needs scale
				new Vector3(child.localPosition.x, fixRate*child.localPosition.y, child.localPosition.z):
				new Vector3(fixRate*child.localPosition.x, child.localPosition.y, child.localPosition.z);
		}
	}
}
