/*
 * Lets an object be pressed, dragged and dropped. A press lifts every sprite to
 * TouchBackground.TopLayer, and each drag moves the object to TouchBackground.WorldPoint at its
 * own z. A release after a drag snaps it to a spot chosen by TouchBackground, with a different
 * method for stackable objects. Non-stackable objects are registered with TouchBackground from
 * Start to OnDestroy. Listeners added with AddListener run whenever OutOfBoundTrigger is called.
 */
using UnityEngine;

public class Draggable : MBehaviour {

	public SpriteRenderer[] sprites = new SpriteRenderer[0];
	public bool stackable;
	[HideInInspector]
	public bool isDragged;

	bool pressed;
	System.Action outOfBound;

	void Start() {
		if (!stackable)
			TouchBackground.AddNonStackable(this);
	}

	void OnDestroy() {
		if (!stackable)
			TouchBackground.RemoveNonStackable(this);
	}

	public void InitLayer(int layer) {
		for (int i = 0; i < sprites.Length; i++)
			sprites[i].sortingOrder = layer;
	}

	public void AddListener(System.Action listener) {
		outOfBound += listener;
	}

	public void OutOfBoundTrigger() {
		if (outOfBound != null)
			outOfBound();
	}

	void OnPress(bool down) {
		if (down) {
			if (!enabled)
				return;
			pressed = true;
			isDragged = false;
			InitLayer(TouchBackground.TopLayer);
		} else {
			// A drop counts only when the press began while enabled and a drag followed, and both
			// flags reset either way.
			bool dropped = pressed && isDragged && enabled;
			pressed = false;
			isDragged = false;
			if (!dropped)
				return;
			Vector3 pos = transform.position;
			if (stackable)
				transform.position = TouchBackground.ClosestMovableCanStack(this, pos, 0.5f);
			else
				transform.position = TouchBackground.ClosestMovableNonStack(this, pos, 0.5f);
		}
	}

	void OnDrag(Vector2 delta) {
		if (!pressed || !enabled)
			return;
		isDragged = true;
		InitLayer(TouchBackground.TopLayer);
		transform.position = TouchBackground.WorldPoint(transform.position.z);
	}
}
