/*
 * Moves the camera between three farm zones in response to TouchBackground's vertical gestures and
 * to a pair of up/down buttons. Zone 0 is the draggable farm view, and the camera's spot there is
 * saved into ZonePosition[0] when a gesture leaves it. Zone 1 is reached by an animated move up,
 * and zone 2 by an instant jump down. The switching flag blocks new moves while MoveZone runs.
 * After a move, the active button swaps places with its neighbour and fades into it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ZoneSwitchButton : MBehaviour
{
	public ZoneSwitcher switcher;
	public UISprite mySprite;
	public bool up;
	public ZoneSwitchButton neigbor;
	public FadeInOut feedBar;

	/// <summary>
	/// The swap animation runs only when TrySwitch accepted the move and this button is fully
	/// opaque, so a press during a fade starts no second swap.
	/// </summary>
	void OnPress(bool pressed) {
		if(pressed) {
			mySprite.color = Color.gray;
		}
		else {
			MasterAudio.PlaySoundAndForget("Click");
			mySprite.color = Color.white;
			if(switcher.TrySwitch(up) && mySprite.alpha == 1)
				StartCoroutine(switchButton());
		}
	}

	public void SwitchButton() {
		StartCoroutine(switchButton());
	}

	/// <summary>
	/// At 1.6 per second the swap takes about 0.63 s. This button slides to the neighbour's spot
	/// while fading out, and the neighbour slides here while fading in; then this button is hidden
	/// at the neighbour's old position.
	/// </summary>
	IEnumerator switchButton() {
		feedBar.Hide();
		neigbor.gameObject.SetActive(true);
		Vector3 myPos = transform.localPosition;
		Vector3 itsPos = neigbor.transform.localPosition;
		float timer = 0;
		while(timer<1) {
			timer += Time.deltaTime*1.6f;
			transform.localPosition = Vector3.Lerp(myPos, itsPos, timer);
			mySprite.alpha = Mathf.Lerp(1, 0, timer);
			neigbor.transform.localPosition = Vector3.Lerp(itsPos, myPos, timer);
			neigbor.mySprite.alpha = Mathf.Lerp(0, 1, timer);
			yield return null;
		}
		neigbor.mySprite.color = Color.white;
		neigbor.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
}

public class ZoneSwitcher : MonoBehaviour
{
	public TouchBackground background;
	public Camera[] Cam = new Camera[1];
	/// <summary>
	/// Positions and orthographic sizes for zones 0, 1 and 2 are indexed together.
	/// </summary>
	public Vector3[] ZonePosition = new Vector3[3];
	public float[] ZoneScale = new float[3];
	public ZoneSwitchButton[] buttons = new ZoneSwitchButton[2];
	Transform CamTrans;
	bool switching, thirdZone;
	static ZoneSwitcher instance;

	void Start() {
		CamTrans = Cam[0].transform;
		background.GestureVertical += GestureVertical;
		instance = this;
	}

	/// <summary>
	/// Jumps to zone 2 without animation and is ignored while already there or mid-move. Unlike the
	/// down gesture, it neither saves the zone 0 spot nor turns dragging off.
	/// </summary>
	public static void EnterThirdZone () {
		if(instance.thirdZone || instance.switching)
			return;
		instance.enterThirdZone();
	}

	void enterThirdZone() {
		CamTrans.localPosition = ZonePosition[2];
		for(int i=0; i<Cam.Length; i++)
			Cam[i].orthographicSize = ZoneScale[2];
		thirdZone = true;
	}

	/// <summary>
	/// A button's direction is accepted only when it matches the drag state: up while dragging is
	/// on, down while it is off. So a down press with dragging on returns false and never reaches
	/// the zone 2 branch.
	/// </summary>
	public bool TrySwitch(bool up) {
		if(switching)
			return false;
		
		if(up == background.DragEnabled) {
			GestureVertical(up);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Branches are tried in order. From zone 2 any gesture returns to 0. Up with dragging on
	/// animates to 1, and down with dragging off animates back to 0. Down with dragging on jumps to
	/// 2, but only if a third position exists and Sheep.BarnLimit is above 0. Each branch swaps the
	/// matching button only when that button is active and opaque.
	/// </summary>
	void GestureVertical(bool up) {
		if(switching)
			return;
		// An up gesture at stage 6 stops the tutorial blink through step 99, even when no move
		// follows.
		if(up && SaveData.instance.tutorialStage == 6)
			ShepherdTutorial.instance.Load(99);

		if(thirdZone) {
			StartCoroutine(MoveZone(0));
			if(buttons[1].gameObject.activeSelf && buttons[1].mySprite.alpha == 1)
				buttons[1].SwitchButton();
		}
		else if(up && background.DragEnabled) {
			background.SetDraggable(false);
			StartCoroutine(MoveZone(1));
			if(buttons[0].gameObject.activeSelf && buttons[0].mySprite.alpha == 1)
				buttons[0].SwitchButton();
		}
		else if(!up && !background.DragEnabled) {
			StartCoroutine(MoveZone(0));
			if(buttons[1].gameObject.activeSelf && buttons[1].mySprite.alpha == 1)
				buttons[1].SwitchButton();
		}
		else if(!up && background.DragEnabled && ZonePosition.Length > 2 && !thirdZone && Sheep.BarnLimit > 0) {
			background.SetDraggable(false);
			ZonePosition[0] = CamTrans.localPosition;
			CamTrans.localPosition = ZonePosition[2];
			for(int i=0; i<Cam.Length; i++)
				Cam[i].orthographicSize = ZoneScale[2];
			thirdZone = true;
			if(buttons[0].gameObject.activeSelf && buttons[0].mySprite.alpha == 1)
				buttons[0].SwitchButton();
		}
	}

	//target: 0,1,2
	IEnumerator MoveZone(int target) {
		switching = true;
		Vector3 currentPos = CamTrans.localPosition;
		float currentSize = Cam[0].orthographicSize;
		if(target==1){
			ZonePosition[0] = currentPos;
		}

		if(thirdZone) {
			CamTrans.localPosition = ZonePosition[target];
			for(int i=0; i<Cam.Length; i++)
				Cam[i].orthographicSize = ZoneScale[target];
			thirdZone = false;
		}
		else {
			float timer = 0;
			while(timer<1) {
				timer += Time.deltaTime*1.7f;
				CamTrans.localPosition = Vector3.Lerp(currentPos, ZonePosition[target], timer);
				for(int i=0; i<Cam.Length; i++)
					Cam[i].orthographicSize = Mathf.Lerp(currentSize, ZoneScale[target], timer);
				yield return null;
			}
		}
		switching = false;
		// Only an arrival at zone 0 makes the background draggable again.
		if(target==0)
			background.SetDraggable(true);
		yield return null;

		// Arriving in zone 1 at stage 6 advances the tutorial to stage 7 and runs that step.
		if(target==1 && !thirdZone && SaveData.instance.tutorialStage==6){
			SaveData.SetTutorialStage(7);
			ShepherdTutorial.instance.Load(7);
		}	
	}
}
