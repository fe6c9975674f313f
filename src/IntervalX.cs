using UnityEngine;

/// <summary>
/// A repeat timer: a check passes once interval seconds have gone by since lastTime. Callers pass
/// the clock (usually Time.time) and may move lastTime themselves, into the future to hold it off.
/// </summary>
public class IntervalX
{
	public float interval;
	public float lastTime;

	public IntervalX()
	{
	}

	public IntervalX(float interval)
	{
		this.interval = interval;
	}

	/// <summary>
	/// True when the interval has passed; the timer then restarts at now.
	/// </summary>
	public bool Check(float now)
	{
		return this.Check(now, this.interval);
	}

	/// <summary>
	/// Same as Check(now), with the given interval in place of the stored one.
	/// </summary>
	public bool Check(float now, float interval)
	{
		if (this.CheckWithoutUpdate(now, interval))
		{
			this.lastTime = now;
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the interval has passed; the timer is left as it is.
	/// </summary>
	public bool CheckWithoutUpdate(float now)
	{
		return this.CheckWithoutUpdate(now, this.interval);
	}

	public bool CheckWithoutUpdate(float now, float interval)
	{
		return now - this.lastTime >= interval;
	}

	/// <summary>
	/// Restarts the timer at the current time, so the next check passes a full interval later.
	/// </summary>
	public void Reset()
	{
		this.lastTime = Time.time;
	}
}
