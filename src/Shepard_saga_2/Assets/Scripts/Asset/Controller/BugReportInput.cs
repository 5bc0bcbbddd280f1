/*
 * Chat input for the support panel. Submits are ignored until the controller activates it; after
 * that the cleaned text goes out through the controller and is echoed locally.
 */
using UnityEngine;

public class BugReportInput : MBehaviour {

	public BugReportController myController;
	public UITextList textList;

	private UIInput mInput;
	
	void Start() {
		mInput = GetComponent<UIInput>();
		mInput.label.maxLineCount = 1;
	}

	bool activated = false;

	public void setActive(bool on) {
		activated = on;
		// Turning the collider off stops the widget from receiving touches while it is inactive.
		collider.enabled = on;
	}

	public void OnSubmit() {
		if (!activated) {
			return;
		}
	
		// It's a chat input -- send the message
		if (textList != null) {
			// StripSymbols removes the markup codes that the list itself uses for colour.
			string text = NGUIText.StripSymbols(mInput.value);
			
			if (!string.IsNullOrEmpty(text)) {
				myController.sendQnA(text);
				// The player's line is added right away rather than waiting for the server reply.
				textList.Add(SaveData.instance.playerName + ": " + text);
				mInput.value = string.Empty;
				mInput.isSelected = false;
			}
		} 
	}



}
