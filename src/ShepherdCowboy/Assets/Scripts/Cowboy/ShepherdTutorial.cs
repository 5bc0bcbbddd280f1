/*
 * Runs the farm tutorial as a chain of queued dialog lines whose callbacks open panels or
 * highlight UI sprites. When tutorialStage is 0 at start, demoFarm hides the HUD, pans the camera
 * to both drag limits, and queues an intro chosen by whether the player holds any gems. Later
 * steps arrive through Load with a step number, for example from TutorialButton and ZoneSwitcher.
 * One sprite blinks at a time: blinkSprite sets the target, Update pulses its colour, and unblink
 * restores it to white.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ShepherdTutorial : MonoBehaviour
{
	public static ShepherdTutorial instance;

	public GameObject HUD;
	public TouchBackground background;
	public UISprite shopSprite, buySheepSprite, feedSprite, grassSprite, itemSprite, vaccineSprite, sellSprite, buildSprite, buyBuildSprite;
	public GameObject shopPanel, observePanel, itemPanel;

	/// <summary>
	/// Blink state shared by blinkSprite, unblink and Update; timer moves between about 0 and 1,
	/// and blinkspeed changes sign at each end.
	/// </summary>
	UISprite spriteToBlink;
	bool blinking;
	float timer, blinkspeed=2;

	private void Awake() {
		instance = this;
	}

	void Start() {
		if(SaveData.instance.tutorialStage == 0){
			HUD.SetActive(false);
			StartCoroutine(demoFarm());
		}
	}

	/// <summary>
	/// At speed 2 the timer climbs from 0 past 1 in about 0.5 s and then falls back past 0, so the
	/// colour swings white to grey and back roughly once a second; Lerp clamps the overshoot.
	/// Because blinkSprite does not reset timer, a new target starts at the current phase.
	/// </summary>
	void Update() {
		if(blinking){
			timer += Time.deltaTime*blinkspeed;
			spriteToBlink.color = Color.Lerp(Color.white, Color.grey, timer);
			if(timer>1 && blinkspeed>0)
				blinkspeed = -blinkspeed;
			if(timer<0 && blinkspeed<0)
				blinkspeed = -blinkspeed;
		}
	}

	/// <summary>
	/// The background component is disabled while this coroutine moves the camera itself at 8 units
	/// per second, first until the right limit reports stop and then until the left one does. It is
	/// re-enabled afterwards.
	/// </summary>
	IEnumerator demoFarm() {
		background.enabled = false;
		Transform camTrans = background.worldCam.transform;

		yield return new WaitForSeconds(0.3f);
		//go to right limit
		while(!background.right.stop) {
			camTrans.localPosition += new Vector3(Time.deltaTime*8f, 0f, 0f);
			yield return null;
		}
		yield return new WaitForSeconds(0.3f);
		//go to left limit
		while(!background.left.stop) {
			camTrans.localPosition += new Vector3(Time.deltaTime*-8f, 0f, 0f);
			yield return null;
		}

		yield return new WaitForSeconds(0.15f);
		background.enabled = true;

		// Players with no gems get the longer intro, which ends by calling ShowUI and then
		// ShowBuySheepButton. Players with gems are moved to stage 6 first and get the building
		// intro, which ends in BlinkBuild.
		if(SaveData.instance.gem == 0){
			DialogWindow.Add(TextLocalization.Language.dialog ("B001"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B002"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B003"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B004"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B005"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B006"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B007"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B008"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B009"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B010"));
			// Callbacks are handed to dialog together with their line; every callback here takes a
			// bool result that none of them reads.
			DialogWindow.Add(TextLocalization.Language.dialog ("B011", ShowUI));
			DialogWindow.Add(TextLocalization.Language.dialog ("B012", ShowBuySheepButton));
		}
		else{
			SaveData.SetTutorialStage(6);
			DialogWindow.Add(TextLocalization.Language.dialog ("B013"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B014"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B015"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B016"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B017"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B018"));
			DialogWindow.Add(TextLocalization.Language.dialog ("B019"));
			// From here on, keys get SnowPlacer.CharSuffix appended, which selects a variant of
			// each line.
			DialogWindow.Add(TextLocalization.Language.dialog ("B039"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B040"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B041"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B042"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B043"+SnowPlacer.CharSuffix, BlinkBuild));
		}
	}

	/// <summary>
	/// Runs a tutorial step by number, and unknown numbers do nothing. Most steps queue dialog
	/// lines; 4 and 5 only move the blink to another sprite, and 99 only stops it.
	/// </summary>
	public void Load(int stage) {
		switch (stage) {
		case 1:
			OpenPanelButton.Open();
			unblink();
			DialogWindow.Add(TextLocalization.Language.dialog ("B020"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B021"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B022"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B023"+SnowPlacer.CharSuffix));
			break;
		case 2:
			DialogWindow.Add(TextLocalization.Language.dialog ("B024"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B025"+SnowPlacer.CharSuffix, SpeedGrow));
			DialogWindow.Add(TextLocalization.Language.dialog ("B026"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B027"+SnowPlacer.CharSuffix, ShowSellBlink));
			break;
		case 3:
			unblink();
			DialogWindow.Add(TextLocalization.Language.dialog ("B028"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B030"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B033"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B034"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B035"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B036"+SnowPlacer.CharSuffix, ShowUI));
			break;
		case 4:
			unblink();
			blinkSprite(buySheepSprite);
			break;
		case 5:
			unblink();
			blinkSprite(feedSprite);
			break;
		case 6:
			unblink();
			DialogWindow.Add(TextLocalization.Language.dialog ("B037"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B038"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B041"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B042"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B043"+SnowPlacer.CharSuffix, BlinkBuild));
			break;
		case 7:
			DialogWindow.Add(TextLocalization.Language.dialog ("B044"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B045"+SnowPlacer.CharSuffix));
			// Step 7 subscribes popUpWarehouse to the dialog window; it unsubscribes on its first
			// call, so it runs once per Load(7).
			DialogWindow.AddListener(popUpWarehouse);
			break;
		case 8:
			unblink();
			DialogWindow.Add(TextLocalization.Language.dialog ("B046"+SnowPlacer.CharSuffix));
			// If a status-0 sheep already exists, step 8 speeds it up, moves to stage 9 and queues
			// stage 9's lines at once; otherwise it queues only B047.
			if(hasLamb()){
				SpeedGrow(true);
				SaveData.SetTutorialStage(9);
				DialogWindow.Add(TextLocalization.Language.dialog ("B048"+SnowPlacer.CharSuffix));
				DialogWindow.Add(TextLocalization.Language.dialog ("B049"+SnowPlacer.CharSuffix));
			}
			else {
				DialogWindow.Add(TextLocalization.Language.dialog ("B047"+SnowPlacer.CharSuffix));
			}
			break;
		case 9:
			SpeedGrow(true);
			DialogWindow.Add(TextLocalization.Language.dialog ("B048"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B049"+SnowPlacer.CharSuffix));
			break;
		case 10:
			DialogWindow.Add(TextLocalization.Language.dialog ("B050"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B067"+SnowPlacer.CharSuffix));
			break;
		case 11:
			DialogWindow.Add(TextLocalization.Language.dialog ("B068"+SnowPlacer.CharSuffix));
			break;
		case 12:
			DialogWindow.Add(TextLocalization.Language.dialog ("B069"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B080"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("B081"+SnowPlacer.CharSuffix));
			DialogWindow.Add(TextLocalization.Language.dialog ("A058"+SnowPlacer.CharSuffix));
			// Step 12 also starts a freshly generated mission with its progress reset to 0.
			SaveData.instance.currentMission = ShepherdMission.Generate();
			SaveData.instance.missionProgress = 0;
			break;
		case 99:
			unblink();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Opens the build dialog on the first BuildList slot whose type is landEmpt and moves the
	/// blink to the buy-build sprite. If no slot matches, nothing opens and the current blink
	/// continues.
	/// </summary>
	void popUpWarehouse(bool result) {
		DialogWindow.RemoveListener(popUpWarehouse);
		for(int i=0; i<ZallaDexLogin.GameServer.BuildList.Length; i++) {
			if(ZallaDexLogin.GameServer.BuildList[i].type=="landEmpt") {
				unblink();
				blinkSprite(buyBuildSprite);
				BuildController.instance.Open(i);
				return;
			}
		}
	}

	/// <summary>
	/// A sheep with status 0 counts here; SpeedGrow picks its target with the same test.
	/// </summary>
	bool hasLamb() {
		for(int i=0; i<SaveData.instance.Sheeps.Count; i++){
			if(SaveData.instance.Sheeps[i].status == 0){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only the first status-0 sheep is affected. An updateStatus query is sent with its sheepID
	/// parsed as an int (a non-numeric ID throws) and the value 1. The sheep returned by
	/// SaveData.SpeedGrow becomes the observed subject, and OnEnable is called directly to redraw
	/// an observe panel that is already active, since Unity calls it only on activation.
	/// </summary>
	void SpeedGrow(bool result) {
		for(int i=0; i<SaveData.instance.Sheeps.Count; i++){
			if(SaveData.instance.Sheeps[i].status == 0){
				ZallaDexLogin.GameServer.petQuery(new ZallaDexLogin.PetQuery(ZallaDexLogin.PetAction.updateStatus, int.Parse(SaveData.instance.Sheeps[i].sheepID), 1), OnSheepUpdate);
				ObservePanel.subject = SaveData.instance.SpeedGrow(SaveData.instance.Sheeps[i]);
				if(ObservePanel.instance.gameObject.activeSelf)
					ObservePanel.instance.OnEnable();
				return;
			}
		}
	}

	void OnSheepUpdate(string error, string message) {
	}

	void BlinkBuild(bool result) {
		unblink();
		HUD.SetActive(true);
		blinkSprite(buildSprite);
	}

	void ShowUI(bool result) {
		HUD.SetActive(true);
		blinkSprite(shopSprite);
	}

	void ShowBuySheepButton(bool result) {
		unblink();
		OpenPanelButton.Open(shopPanel);
		blinkSprite(buySheepSprite);
	}

	void ShowFeed(bool result) {
		observePanel.SetActive(false);
		blinkSprite(feedSprite);
	}

	void ShowItemBlink(bool result) {
		blinkSprite(itemSprite);
	}

	void ShowBuyVaccine(bool result) {
		unblink();
		OpenPanelButton.Open(itemPanel);
		blinkSprite(vaccineSprite);
	}

	void ShowSellBlink(bool result) {
		blinkSprite(sellSprite);
	}

	/// <summary>
	/// Only the target changes; the previous sprite keeps its current tint, so callers that switch
	/// targets call unblink first.
	/// </summary>
	void blinkSprite(UISprite sprite) {
		spriteToBlink = sprite;
		blinking = true;
	}

	/// <summary>
	/// Sets the current target back to white and stops Update from pulsing it; spriteToBlink is
	/// kept, so repeated calls just set white again.
	/// </summary>
	void unblink() {
		if(spriteToBlink != null)
			spriteToBlink.color = Color.white;
		blinking = false;
	}
}
