/*
 * Counts time in fixed steps. A hidden persistent object feeds each frame's time into tick, which
 * adds increment to total once per whole interval elapsed and raises timeIncrement with the new
 * total each time. release stops counting and destroys that object.
 */
using UnityEngine;

public class LogTime
{
	public delegate void TimeIncrement(float totalTime);
	public event TimeIncrement timeIncrement;

	public float total;
	private float interval;
	private float increment;
	private float elapsed;
	private bool released;
	private LogTimeLooper looper;

	public LogTime(float intervalSeconds, float increment)
	{
		interval = intervalSeconds;
		this.increment = increment;
		GameObject go = new GameObject("LogTime");
		Object.DontDestroyOnLoad(go);
		looper = go.AddComponent<LogTimeLooper>();
		looper.timer = this;
	}

	public static implicit operator float(LogTime time)
	{
		return time.total;
	}

	public void renameLooper(string name)
	{
		if (looper != null)
			looper.gameObject.name = name;
	}

	public void setTime(float time)
	{
		total = time;
	}

	public void release()
	{
		released = true;
		if (looper != null)
		{
			looper.timer = null;
			Object.Destroy(looper.gameObject);
		}
		looper = null;
	}

	public void tick(float deltaTime)
	{
		if (released || interval <= 0)
			return;
		elapsed += deltaTime;
		// A long frame fires several steps: with interval 1 and a 2.5-second frame, total grows
		// twice and 0.5 seconds carry over. The released check stops the loop if a handler
		// releases the timer.
		while (elapsed >= interval && !released)
		{
			elapsed -= interval;
			total += increment;
			if (timeIncrement != null)
				timeIncrement(total);
		}
	}
}

public class LogTimeLooper : MonoBehaviour
{
	public LogTime timer;

	void Update()
	{
		if (timer != null)
			timer.tick(Time.deltaTime);
	}
}
