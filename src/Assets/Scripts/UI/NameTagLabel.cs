/*
 * Keeps a UI label over this object on screen. setup binds the label, its text, both cameras and
 * the offset, then places the label at once. Each LateUpdate maps the world point through the
 * world camera into the UI camera, and hides the label while the nametag setting is off or a
 * camera is missing. Disabling the component hides the label, and destroying it destroys the
 * label.
 */
using UnityEngine;

public class NameTagLabel : MonoBehaviour {
	UILabel label;
	Camera worldCam, uiCam;
	Vector3 offset;

	public void setup(UILabel label, string text, Camera worldCam, Camera uiCam, Vector3 offset){
		this.label = label;
		this.worldCam = worldCam;
		this.uiCam = uiCam;
		this.offset = offset;
		label.text = text;
		LateUpdate();
	}

	void LateUpdate(){
		if(label == null)
			return;
		bool show = SystemSettings.SettingData.instance.nametag == 1 && worldCam != null && uiCam != null;
		if(label.gameObject.activeSelf != show)
			label.gameObject.SetActive(show);
		if(!show)
			return;
		Vector3 p = uiCam.ScreenToWorldPoint(worldCam.WorldToScreenPoint(transform.position + offset));
		// ScreenToWorldPoint takes depth from the world camera's distance, so the label's own z is
		// kept instead.
		p.z = label.transform.position.z;
		label.transform.position = p;
	}

	void OnDisable(){
		if(label != null)
			label.gameObject.SetActive(false);
	}

	void OnDestroy(){
		if(label != null)
			Destroy(label.gameObject);
	}
}
