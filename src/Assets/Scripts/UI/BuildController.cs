/*
 * The last instance to run Awake is reachable statically. Open shows the land slot numbered from
 * one, the localized building type and, when rank is above zero, its level. For example, slot 0 at
 * rank 2 shows as "1: " plus the type's text plus " Lv2".
 */
using UnityEngine;
using ZallaDexLogin;

public class BuildController : MonoBehaviour {
	public static BuildController instance;
	public GameObject panel;
	public UILabel slotLabel;

	void Awake(){
		instance = this;
	}

	public void Open(int landSlot){
		Building building = GameServer.BuildList[landSlot];
		slotLabel.text = (landSlot + 1) + ": " + TextLocalization.Language.text(building.type) + (building.rank > 0 ? " Lv" + building.rank : string.Empty);
		OpenPanelButton.Open(panel);
	}
}
