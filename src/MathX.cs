using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Float helpers shared by movement, effects and UI. The Fade functions take a Vector2 whose x is
/// the current value and y the target, and return it with x moved toward y.
/// </summary>
public static class MathX
{
	// Sine-shaped curves over one 2*pi period, built at start by GameManager and Process.
	public static AnimationCurve sinCurve;
	public static AnimationCurve sin01Curve;

	/// <summary>
	/// Unclamped, so a t outside 0..1 (an overshooting curve) extrapolates.
	/// </summary>
	public static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	/// <summary>
	/// Eases in and out: t is clamped to 0..1 and shaped by t*t*(3-2t), so 0.24 gives about 0.15.
	/// </summary>
	public static float SmoothStep(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		return MathX.Lerp(from, to, t * t * (3f - 2f * t));
	}

	/// <summary>
	/// Eases out along a quarter sine: fast near from, slowing as it reaches to at t = 1.
	/// </summary>
	public static float Sinerp(float from, float to, float t)
	{
		return MathX.Lerp(from, to, Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI * 0.5f));
	}

	/// <summary>
	/// Sine of t radians mapped onto 0..1: 0.5 at t = 0, 1 at pi/2, 0 at 3pi/2.
	/// </summary>
	public static float Sin01(float t)
	{
		return (Mathf.Sin(t) + 1f) * 0.5f;
	}

	/// <summary>
	/// Sine of t half-turns: 0 at t = 0, 1 at 0.5, 0 at 1 and -1 at 1.5.
	/// </summary>
	public static float SinPi(float t)
	{
		return Mathf.Sin(t * Mathf.PI);
	}

	public static Vector2 Fade01(Vector2 fade, float speed)
	{
		return MathX.Fade01(fade, speed, Time.deltaTime);
	}

	/// <summary>
	/// x moves toward y by speed per second, stops on y and stays within 0..1.
	/// </summary>
	public static Vector2 Fade01(Vector2 fade, float speed, float deltaTime)
	{
		fade.x = Mathf.Clamp01(MathX.moveTowards(fade.x, fade.y, speed * deltaTime));
		return fade;
	}

	/// <summary>
	/// One physics step of a fade: x moves toward y by speed per second of fixed time and stops on
	/// y. Its callers run in FixedUpdate.
	/// </summary>
	public static Vector2 FadeOne(Vector2 fade, float speed)
	{
		fade.x = MathX.moveTowards(fade.x, fade.y, speed * Time.fixedDeltaTime);
		return fade;
	}

	/// <summary>
	/// x moves toward y by speed per second, with no range limit (for example 0 to 1, then 1 to 2).
	/// </summary>
	public static Vector2 FadeBetween(Vector2 fade, float speed)
	{
		fade.x = MathX.moveTowards(fade.x, fade.y, speed * Time.deltaTime);
		return fade;
	}

	/// <summary>
	/// x covers the fraction speed * deltaTime of its remaining distance to y each call, so it
	/// slows as it closes in.
	/// </summary>
	public static Vector2 FadeBetweenSmooth(Vector2 fade, float speed)
	{
		fade.x = MathX.Lerp(fade.x, fade.y, Mathf.Clamp01(speed * Time.deltaTime));
		return fade;
	}

	private static float moveTowards(float current, float target, float maxDelta)
	{
		if (Mathf.Abs(target - current) <= maxDelta)
		{
			return target;
		}
		return current + (target > current ? maxDelta : -maxDelta);
	}

	/// <summary>
	/// Uniform Catmull-Rom segment between p1 (t = 0) and p2 (t = 1); p0 and p3 shape the tangents.
	/// </summary>
	public static Vector3 CatmullRomSpline(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}

	/// <summary>
	/// True when bit index (0 = lowest) of bits is set.
	/// </summary>
	public static bool checkIntBit(int bits, int index)
	{
		return ((bits >> index) & 1) == 1;
	}

	/// <summary>
	/// The decimal digit at digitIndex, counted from the most significant one: numberSplit(0, 472)
	/// is 4 and numberSplit(2, 472) is 2.
	/// </summary>
	public static int numberSplit(int digitIndex, int number)
	{
		string digits = number.ToString();
		return digits[digitIndex] - '0';
	}

	/// <summary>
	/// The smallest id from 1 up that is not in usedIds (UIX reads 0 as an empty entry).
	/// </summary>
	public static int GetUniqueId(List<int> usedIds)
	{
		int id = 1;
		while (usedIds.Contains(id))
		{
			id++;
		}
		return id;
	}

	/// <summary>
	/// A position coordinate as the server keeps it: rounded to hundredths.
	/// </summary>
	public static float convertToPosServer(float position)
	{
		return Mathf.RoundToInt(position * 100f) / 100f;
	}

	/// <summary>
	/// A point that draws units toward its centre until EndTime. Beyond radius the pull is the
	/// full force; inside it the pull shrinks with the distance, so a unit settles on the centre.
	/// </summary>
	public class PullPoint
	{
		public Vector3 center;
		public float force;
		public float radius;
		// Only mode 0 (pull toward the centre) is used.
		public int mode;
		public float EndTime;

		public PullPoint(Vector3 center, float force, float radius, int mode)
		{
			this.center = center;
			this.force = force;
			this.radius = radius;
			this.mode = mode;
		}

		/// <summary>
		/// The velocity toward the centre for a unit at position.
		/// </summary>
		public Vector3 calPullForce(Vector3 position)
		{
			Vector3 offset = this.center - position;
			float distance = offset.magnitude;
			if (distance <= 0f)
			{
				return Vector3.zero;
			}
			return offset / distance * (this.force * Mathf.Min(1f, distance / this.radius));
		}

		public void changeCenter(Vector3 center, float endTime)
		{
			this.center = center;
			this.EndTime = endTime;
		}
	}
}
