using UnityEngine;

/// <summary>
/// Vector helpers. The Y-flattening and direction helpers forward to ExMethode, which holds the
/// same operations under shorter names.
/// </summary>
public static class VectorX
{
	/// <summary>
	/// The vector with y set to 0.
	/// </summary>
	public static Vector3 ClampYtoZero(this Vector3 vector)
	{
		return ExMethode.Yto0(vector);
	}

	/// <summary>
	/// Unit direction from from to to, measured on the ground plane (y dropped).
	/// </summary>
	public static Vector3 DirectionYtoZero(this Vector3 from, Vector3 to)
	{
		return ExMethode.DirectionYto0(from, to);
	}

	/// <summary>
	/// Unit direction from from to to.
	/// </summary>
	public static Vector3 Direction(Vector3 from, Vector3 to)
	{
		return ExMethode.Direction(from, to);
	}

	/// <summary>
	/// Unclamped, like MathX.Lerp.
	/// </summary>
	public static Vector2 LerpV2(Vector2 from, Vector2 to, float t)
	{
		return new Vector2(MathX.Lerp(from.x, to.x, t), MathX.Lerp(from.y, to.y, t));
	}

	/// <summary>
	/// Unclamped, like MathX.Lerp.
	/// </summary>
	public static Vector3 LerpV3(Vector3 from, Vector3 to, float t)
	{
		return new Vector3(MathX.Lerp(from.x, to.x, t), MathX.Lerp(from.y, to.y, t), MathX.Lerp(from.z, to.z, t));
	}

	/// <summary>
	/// Turns vector by rotation.x degrees about X (pitch) and rotation.y degrees about Y (yaw).
	/// </summary>
	public static Vector3 Rotate(Vector3 vector, Vector2 rotation)
	{
		return Quaternion.Euler(rotation.x, rotation.y, 0f) * vector;
	}

	/// <summary>
	/// True when a and b are at most range apart.
	/// </summary>
	public static bool stayInRange(Vector3 a, Vector3 b, float range)
	{
		return ExMethode.InRange(a, b, range);
	}

	/// <summary>
	/// Offset from start, at flight fraction t, of a shell launched at angle degrees with speed
	/// velocity under gravity (negative, along y). The shell lands at t = 1, range along the line
	/// from start toward target (so a range equal to that distance lands on target); t beyond 1
	/// continues the fall.
	/// </summary>
	public static Vector3 Projectile(Vector3 start, Vector3 target, float range, float angle, float velocity, float t, float gravity)
	{
		Vector3 toTarget = target - start;
		float scale = range / toTarget.magnitude;
		float distance = ExMethode.Yto0(toTarget).magnitude * scale;
		Vector3 ground = ExMethode.DirectionYto0(start, target);
		float cos = (float)System.Math.Cos(angle * Mathf.Deg2Rad);
		float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
		// Time of flight for the whole arc, then the time at fraction t.
		float time = t * distance / (velocity * cos);
		return ground * (velocity * cos * time) + Vector3.up * (velocity * sin * time + 0.5f * gravity * time * time);
	}

	/// <summary>
	/// Launch speed for which a shell at angle degrees lands where Projectile puts t = 1. An angle
	/// at or below the line of sight cannot climb to the landing point; then the arc uses the
	/// angle that needs the least speed, 45 degrees plus half the line-of-sight angle, and returns
	/// it in calAngle. Otherwise calAngle is angle itself.
	/// </summary>
	public static float ProjectileInitialVelocity(Vector3 start, Vector3 target, float range, float angle, out float calAngle, float gravity)
	{
		Vector3 toTarget = target - start;
		float scale = range / toTarget.magnitude;
		float distance = ExMethode.Yto0(toTarget).magnitude * scale;
		float height = toTarget.y * scale;
		float sightAngle = (float)System.Math.Atan2(height, distance) * Mathf.Rad2Deg;
		calAngle = angle > sightAngle ? angle : 45f + sightAngle * 0.5f;
		float cos = (float)System.Math.Cos(calAngle * Mathf.Deg2Rad);
		float tan = (float)System.Math.Tan(calAngle * Mathf.Deg2Rad);
		// height = d*tan + gravity*d^2 / (2*v^2*cos^2), solved for v.
		return (float)System.Math.Sqrt(gravity * distance * distance / (2f * cos * cos * (height - distance * tan)));
	}
}
