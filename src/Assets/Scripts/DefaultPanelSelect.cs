using UnityEngine;

//use this in place UIRooot, which cannot be deactivated
public class DefaultPanelSelect : MonoBehaviour {
	public Transform defaultPanel;

	protected virtual void OnEnable(){
		// If the default panel is already active, the other children are left as they are.
		if(defaultPanel.gameObject.activeSelf)
			return;
		Transform parent = transform;
		for(int i=0; i<parent.childCount; i++){
			Transform go = parent.GetChild(i);
			if(go != defaultPanel)
				go.gameObject.SetActive(false);
		}
		defaultPanel.gameObject.SetActive(true);
	}
}
