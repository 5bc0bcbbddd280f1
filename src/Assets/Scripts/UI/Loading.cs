/*
 * Shows or hides the panel of the most recently awakened Loading; before any has awakened, both
 * calls do nothing.
 */
using UnityEngine;

public class Loading : MonoBehaviour {
	public GameObject panel;
	static Loading instance;

	void Awake(){
		instance = this;
	}

	public static void Show(){
		if(instance != null)
			instance.panel.SetActive(true);
	}

	public static void Hide(){
		if(instance != null)
			instance.panel.SetActive(false);
	}
}
