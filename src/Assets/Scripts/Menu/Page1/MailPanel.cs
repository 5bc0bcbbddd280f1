/*
 * Fills the labels from the mail at mailIndex in GameServer.Mail and marks that mail read. It then
 * shows window, or this object when window is not set.
 */
using UnityEngine;
using ZallaDexLogin;

public class MailPanel : MonoBehaviour {
	public UILabel subjectLabel, messageLabel;
	public GameObject window;

	public void setup(int mailIndex){
		subjectLabel.text = GameServer.Mail[mailIndex].subject;
		messageLabel.text = GameServer.Mail[mailIndex].message;
		GameServer.Mail[mailIndex].isRead = true;
		(window != null ? window : gameObject).SetActive(true);
	}
}
