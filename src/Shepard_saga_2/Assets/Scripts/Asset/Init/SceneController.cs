/*
 * Loads a scene by build index, optionally showing the loading panel first.
 */
using UnityEngine;

public static class SceneController {
	public static void ChangeScene(int level, bool showLoading){
		if(showLoading)
			Loading.Show();
		Application.LoadLevel(level);
	}
}
