/*
 * On release, if the saved tutorialStage equals tutorialStage, runs tutorial step triggerEvent and
 * then removes this component, so it fires only once.
 */
using UnityEngine;

public class TutorialButton : MonoBehaviour
{
	public int tutorialStage;
	public int triggerEvent;

	void OnPress(bool pressed) {
		if(!pressed && SaveData.instance.tutorialStage == tutorialStage) {
			ShepherdTutorial.instance.Load(triggerEvent);
			Destroy(this);
		}
	}
}
