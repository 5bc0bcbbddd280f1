/*
 * Shows queued dialogs one at a time in a single window, keeping the queue, the current dialog and
 * the listeners static. Add shows a dialog at once when the window exists and nothing is showing;
 * otherwise the dialog waits in the queue. A release on the window plays a click, runs the
 * dialog's callback with true and moves to the next dialog, hiding the window once the queue is
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogWindow : MonoBehaviour {
	public UILabel label;

	static DialogWindow instance;
	static Queue<TextLocalization.Dialog> queue = new Queue<TextLocalization.Dialog>();
	static List<GenericCallback<bool>> listeners = new List<GenericCallback<bool>>();
	static TextLocalization.Dialog current;

	void Awake(){
		instance = this;
		// Awake discards all static state, including dialogs added before it ran, so the ShowNext
		// below finds an empty queue and hides the window.
		current = null;
		queue.Clear();
		listeners.Clear();
		ShowNext();
	}

	public static void Add(TextLocalization.Dialog dialog){
		queue.Enqueue(dialog);
		if(instance != null && current == null)
			instance.ShowNext();
	}

	public static void AddListener(GenericCallback<bool> listener){
		listeners.Add(listener);
	}

	public static void RemoveListener(GenericCallback<bool> listener){
		listeners.Remove(listener);
	}

	void ShowNext(){
		if(queue.Count == 0){
			current = null;
			gameObject.SetActive(false);
			return;
		}
		current = queue.Dequeue();
		label.text = current.text;
		gameObject.SetActive(true);
	}

	void OnPress(bool pressed){
		if(pressed || current == null)
			return;
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
		if(current.callback != null)
			current.callback(true);
		ShowNext();
		if(current == null){
			// Listeners get true each time the last dialog is dismissed. They are called from a
			// copy, so a listener can remove itself during the call.
			List<GenericCallback<bool>> copy = new List<GenericCallback<bool>>(listeners);
			for(int i=0; i<copy.Count; i++)
				copy[i](true);
		}
	}
}
