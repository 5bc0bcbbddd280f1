/*
 * Score-key tab of the leaderboard: a press plays a click, tints this tab brown, turns the neigbor
 * tabs white and makes the controller redraw with this key, keeping its current board type.
 */
using ZallaDexLogin;
using UnityEngine;

public class LeaderBoardKeyButton : MonoBehaviour
{
	public UISprite mySprite;
	public LeaderBoardController boardController;
	public string key;
	public bool defaultButton;
	public LeaderBoardKeyButton[] neigbor = new LeaderBoardKeyButton[2];

	static Color brown = new Color(225/255f, 200/255f, 150/255f);
	
	void Start() {
		if(defaultButton)
			mySprite.color = brown;
	}

	void OnPress(bool pressed) {
		if(pressed) {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
			select();
		}
	}

	public void deselect() {
		mySprite.color = Color.white;
	}

	public void select() {
		mySprite.color = brown;
		for(int i=0; i<neigbor.Length; i++)
			neigbor[i].deselect();
		boardController.showBoard(key);
	}
}
