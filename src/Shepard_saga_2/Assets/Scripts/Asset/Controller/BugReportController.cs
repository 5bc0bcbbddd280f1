/*
 * Drives a support chat panel. Each time it is enabled it disables the input, clears the list and
 * requests the stored questions and answers. When they arrive it prints a greeting and the
 * history, then enables the input. Player messages go out through sendQnA, and the first reply per
 * enable adds an auto-reply notice.
 */
using UnityEngine;
using ZallaDexLogin;

public class BugReportController : MonoBehaviour {

	public UITextList textList;
	public BugReportInput myInput;

	void OnEnable() {
		myInput.setActive(false);
		textList.Clear();
		GameServer.getQnA(OnQnALoaded);
		// Reset on every enable, so the auto-reply notice appears once after the first message
		// sent in each session.
		firstEnq = true;
	}

	void OnQnALoaded(string error, string message) {
		// On a load error nothing is printed and the input stays disabled.
		if (error == null) {
			textList.Add("[FF0000]" + TextLocalization.Language.text("bugreportGreet") + "[-]");
			// Walks the array from its last element to its first, so the list shows it in reverse
			// array order. Lines with isQuery are labelled with the player's name; the others get
			// the customer service label.
			for (int i = GameServer.QnA.Length - 1; i >= 0; i--) {
				textList.Add((GameServer.QnA[i].isQuery ? SaveData.instance.playerName : TextLocalization.Language.text("customerService")) + ": " + GameServer.QnA[i].message);
			}
			myInput.setActive(true);
		}
	}

	public void sendQnA(string msg) {
		GameServer.sendQnA(msg, OnQnASent);
	}

	bool firstEnq = false;

	void OnQnASent(string error, string message) {
		// The callback does not look at error, so the notice shows after the first send whether it
		// succeeded or not.
		if (firstEnq) {
			textList.Add("[FF0000]" + TextLocalization.Language.text("bugreportAutoReply") + "[-]");
			firstEnq = false;
		}
	}

}
