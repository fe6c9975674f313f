/*
 * Blends the rotation from startRotation to endRotation in local or world space, with blendCurve,
 * evaluated on seconds since Start or the latest OnEnable, giving the blend weight.
 */
using UnityEngine;

/// <summary>
/// A simple script that will rotate from a start orientation to an end orientation,
/// using a customizeable easing curve.
/// </summary>
public class EffectRotationBlend : MonoBehaviour {

	public Spaces space;
	public Quaternion startRotation = Quaternion.identity;
	public Quaternion endRotation = Quaternion.identity;
	public AnimationCurve blendCurve = new AnimationCurve();
	
	private float startTime;
	void Start () {
		initialize();
	}
	void OnEnable () {
		initialize();
	}
	/// <summary>
	/// Restarts the clock and snaps to startRotation, so re-enabling the object replays the blend
	/// from its beginning.
	/// </summary>
	void initialize() {
		startTime = Time.time;
		if (space == Spaces.Local)
		{
			transform.localRotation = startRotation;
		} else
		{
			transform.rotation = startRotation;
		}
	}
	void Update () 
	{
		if (space == Spaces.Local)
		{
			// Quaternion.Lerp clamps the curve value to 0..1, so a curve reaching 1 at 0.5 seconds
			// holds endRotation from then on.
			transform.localRotation = Quaternion.Lerp(startRotation, endRotation, blendCurve.Evaluate( Time.time - startTime ));
		} else
		{
			transform.rotation = Quaternion.Lerp(startRotation, endRotation, blendCurve.Evaluate( Time.time - startTime ));
		}
	}
	
	/// <summary>
	/// These editor menu entries copy the current rotation into startRotation or endRotation, or
	/// apply one of them, in the chosen space.
	/// </summary>
	[ContextMenu("Save to Start Rotation")]
	private void saveStart()
	{
		if (space == Spaces.Local)
		{
			startRotation = transform.localRotation;
		} else
		{
			startRotation = transform.rotation;
		}
	}
	[ContextMenu("Save to End Rotation")]
	private void saveEnd()
	{
		if (space == Spaces.Local)
		{
			endRotation = transform.localRotation;
		} else
		{
			endRotation = transform.rotation;
		}
	}
	[ContextMenu("Reset to Start")]
	private void loadStart()
	{
		if (space == Spaces.Local)
		{
			transform.localRotation = startRotation;
		} else
		{
			transform.rotation = startRotation;
		}
	}
	[ContextMenu("Reset to End")]
	private void loadEnd()
	{
		if (space == Spaces.Local)
		{
			transform.localRotation = endRotation;
		} else
		{
			transform.rotation = endRotation;
		}
	}
	
	public enum Spaces {Local, Global}
}
