/*
 * Plays queued on-screen texts one at a time, each with an in phase, a hold and an out phase. A
 * tween turns elapsed time times its speed into a fraction capped at 1 and writes a colour, scale
 * or offset onto the TextEffect. A package runs its tweens together and is done once all of them
 * are. The first queued text creates a persistent object carrying the label. Its Update takes the
 * next entry, advances the phases and places the label at the entry's screen position plus the
 * offset.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class TextTween {
	protected float speed;

	protected TextTween(float speed){
		this.speed = speed;
	}

	public bool Apply(TextEffect effect, float timer){
		// Speed is the reciprocal of the duration: a speed of 3.8 reaches 1 after about 0.26
		// seconds.
		float t = Mathf.Min(timer * speed, 1f);
		Set(effect, t);
		return t >= 1f;
	}

	protected abstract void Set(TextEffect effect, float t);
}

public class TextColorTween : TextTween {
	Color from, to;

	public TextColorTween(Color from, Color to, float speed) : base(speed){
		this.from = from;
		this.to = to;
	}

	protected override void Set(TextEffect effect, float t){
		effect.label.color = Color.Lerp(from, to, t);
	}
}

public class TextScaleTween : TextTween {
	float from, to;

	public TextScaleTween(float from, float to, float speed) : base(speed){
		this.from = from;
		this.to = to;
	}

	protected override void Set(TextEffect effect, float t){
		effect.scale = Mathf.Lerp(from, to, t);
	}
}

public class TextPositionTween : TextTween {
	Vector3 from, to;

	public TextPositionTween(Vector3 from, Vector3 to, float speed) : base(speed){
		this.from = from;
		this.to = to;
	}

	protected override void Set(TextEffect effect, float t){
		effect.offset = Vector3.Lerp(from, to, t);
	}
}

public class TextEffectPackage {
	TextTween[] tweens;

	public TextEffectPackage(params TextTween[] tweens){
		this.tweens = tweens;
	}

	public bool Apply(TextEffect effect, float timer){
		bool done = true;
		for(int i=0; i<tweens.Length; i++)
			done &= tweens[i].Apply(effect, timer);
		return done;
	}
}

public class TextEffect : MonoBehaviour {
	class Entry {
		public string text;
		public Vector3 screenPos;
		public TextEffectPackage inEffect, outEffect;
		public float holdTime;
		public int size;
	}

	public UILabel label;
	[HideInInspector] public float scale = 1f;
	[HideInInspector] public Vector3 offset;

	static TextEffect instance;
	/// <summary>
	/// Static, so entries can be queued before the object exists. When no instance exists, the
	/// queue is cleared before a new object is made.
	/// </summary>
	static Queue<Entry> queue = new Queue<Entry>();
	Entry current;
	/// <summary>
	/// 0 plays the in effect, 1 holds and 2 plays the out effect; timer restarts at each phase
	/// change, so tweens see time since their phase began.
	/// </summary>
	int phase;
	float timer;

	public static void PlayOnQueueAndForget(string text, int size, Vector3 screenPos, TextEffectPackage inEffect, float holdTime, TextEffectPackage outEffect){
		Entry e = new Entry();
		e.text = text;
		e.screenPos = screenPos;
		e.inEffect = inEffect;
		e.holdTime = holdTime;
		e.outEffect = outEffect;
		e.size = size;
		if(instance == null){
			queue.Clear();
			GameObject go = new GameObject("TextEffect");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<TextEffect>();
			GameObject labelObject = new GameObject("Notice");
			labelObject.transform.parent = go.transform;
			instance.label = labelObject.AddComponent<UILabel>();
			labelObject.SetActive(false);
		}
		queue.Enqueue(e);
	}

	public static void Notice(string text){
		// Red text at 80% of screen height. It fades in, grows from 0.3 to full scale and moves
		// from 50 units above its spot over about 0.26 seconds. It holds for 0.7 seconds, then
		// fades out over about 0.33 seconds.
		PlayOnQueueAndForget(text, 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
			new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f,
			new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f)));
	}

	public static void Release(){
		queue.Clear();
		if(instance != null)
			Destroy(instance.gameObject);
		instance = null;
	}

	void Update(){
		if(current == null){
			if(queue.Count == 0)
				return;
			current = queue.Dequeue();
			phase = 0;
			timer = 0;
			// Scale, offset and colour left by the previous entry are reset before the next text
			// is shown.
			scale = 1f;
			offset = Vector3.zero;
			label.color = Color.white;
			label.text = current.text;
			label.fontSize = current.size;
			label.gameObject.SetActive(true);
		}
		timer += Time.deltaTime;
		if(phase == 0){
			// A null effect ends its phase on the first frame.
			if(current.inEffect == null || current.inEffect.Apply(this, timer)){
				phase = 1;
				timer = 0;
			}
		}
		else if(phase == 1){
			if(timer >= current.holdTime){
				phase = 2;
				timer = 0;
			}
		}
		else if(current.outEffect == null || current.outEffect.Apply(this, timer)){
			// The label is hidden, and the next queued entry starts on the following frame.
			current = null;
			label.gameObject.SetActive(false);
			return;
		}
		// Runs each frame while an entry is shown, after the tweens have written scale and offset.
		label.transform.position = current.screenPos + offset;
		label.transform.localScale = Vector3.one * scale;
	}
}
