using UnityEngine;

/// <summary>
/// A simple script to spin an object around its current position
/// using an easing curve
/// </summary>
public class EffectSpinAxisCurve : MonoBehaviour {
	
	public Vector3 spinDirection = Vector3.forward;
	public AnimationCurve spinCurve = new AnimationCurve();
	public float spinPower = 1f;
	
	private float startTime;
	void Start () 
	{
		startTime = Time.time;
	}
	// Do an axis spin every frame until disabled
	void FixedUpdate () 
	{
		// The curve is read in seconds since Start. The result is applied every physics tick, so
		// it acts as a per-tick rate.
		float normalSpin = spinCurve.Evaluate(Time.time - startTime) * spinPower;
		// Adds to the current local Euler angles each tick, so the spin accumulates.
		transform.localRotation = Quaternion.Euler(	new Vector3(transform.localEulerAngles.x + spinDirection.x * normalSpin,
		                                                        transform.localEulerAngles.y + spinDirection.y * normalSpin,
		                                                        transform.localEulerAngles.z + spinDirection.z * normalSpin));
	}
}
