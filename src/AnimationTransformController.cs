/*
 * Drives procedural position, rotation and scale motion on its transform, with each channel
 * enabled and tuned separately through inspector fields. initialize runs from Start and OnEnable.
 * It can restore a saved local pose, then records each enabled channel's start value and start
 * time, and in Swing mode builds the two end values that channel sways between. Every physics step
 * or late frame, the apply methods rebuild each channel from its start value and the time since
 * initialize, so nothing accumulates between frames. An optional timer calls StopAnimation, which
 * freezes all channels and can shrink the object out of sight.
 */
using UnityEngine;

public class AnimationTransformController : MonoBehaviour {
	public enum modes{
		Forward,
		Swing
	}
	public enum spaces{
		Local,
		World
	}
	/// <summary>
	/// When set, initialize schedules StopAnimation after timeLimitRange seconds, which halts all
	/// three channels.
	/// </summary>
	public bool                 timeLimit;
	public float                timeLimitRange;
	public bool                 timeLimit_HideAfterTimeLimit;
	/// <summary>
	/// Set by StopAnimation and cleared by initialize. While it is true, neither FixedUpdate nor
	/// LateUpdate writes any channel, so the transform keeps its last applied values.
	/// </summary>
	private bool                stopByTime;
	public bool                 resetTransformOnEnable;
	public bool                 posEnabled;
	/// <summary>
	/// Moves this channel's write from FixedUpdate to LateUpdate, which runs after Unity's
	/// animation update, so the computed value replaces any animated value for that frame.
	/// rolOverrideAnimation and scaOverrideAnimation work the same way.
	/// </summary>
	public bool                 posOverrideAnimation;
	public modes                posMode;
	public spaces               posSpace;
	public Vector3              resetTransform_Position             = Vector3.zero;
	public Vector3              posSpeed                            = Vector3.one;
	/// <summary>
	/// Per-axis half-range of Swing motion. initialize turns it into posTarget = {+magnitude,
	/// -magnitude}, and the offset from posStart moves between those two values.
	/// </summary>
	public Vector3              posMagnitude                        = Vector3.zero;
	/// <summary>
	/// Added to the elapsed time on each axis before scaling by posSpeed, which shifts that axis
	/// along its motion. For example, speed.x 2 and offset.x 0.5 at 1.5 seconds gives 2*(1.5+0.5) =
	/// 4.
	/// </summary>
	public Vector3              posTimeOffset                       = Vector3.zero;
	private float               posStartTime;
	private float               posCurrentTime;
	private Vector3             posStart                            = Vector3.zero;
	private Vector3             posResult                           = Vector3.zero;
	/// <summary>
	/// Filled by initialize only when posMode is Swing. The Swing branch of posAnimationApply
	/// indexes it, so that branch depends on initialize having run with Swing selected.
	/// </summary>
	private Vector3[]           posTarget;
	public bool                 rolEnabled;
	public bool                 rolOverrideAnimation;
	public modes                rolMode;
	public spaces               rolSpace;
	public Quaternion           resetTransform_Rotation             = Quaternion.identity;
	public Vector3              rolSpeed                            = Vector3.one;
	public Vector3              rolMagnitude                        = Vector3.zero;
	public Vector3              rolTimeOffset                       = Vector3.zero;
	private float               rolStartTime;
	private float               rolCurrentTime;
	private Quaternion          rolStart                            = Quaternion.identity;
	private Quaternion          rolResult                           = Quaternion.identity;
	/// <summary>
	/// Three pairs of single-axis rotations: index 0 is X, 1 is Y and 2 is Z. Each pair holds
	/// +magnitude and -magnitude degrees about its axis, and the array is built only when rolMode
	/// is Swing.
	/// </summary>
	private Quaternion[][]      rolTarget;
	public bool                 scaEnabled;
	public bool                 scaOverrideAnimation;
	public modes                scaMode;
	/// <summary>
	/// Scale has no space setting; it is always read and written as localScale.
	/// </summary>
	public Vector3              resetTransform_Scale                = Vector3.one;
	public Vector3              scaSpeed                            = Vector3.one;
	public Vector3              scaMagnitude                        = Vector3.zero;
	public Vector3              scaTimeOffset                       = Vector3.zero;
	private float               scaStartTime;
	private float               scaCurrentTime;
	private Vector3             scaStart                            = Vector3.zero;
	private Vector3             scaResult                           = Vector3.zero;
	private Vector3[]           scaTarget;
	
	void Start() {
		initialize();
	}
	void OnEnable() {
		initialize();
	}
	/// <summary>
	/// Called from both Start and OnEnable, so re-enabling the component restarts each enabled
	/// channel's clock from the current Time.time and recaptures its start value.
	/// </summary>
	void initialize() {
		// The saved local pose is restored first so that the start values captured below come from
		// it. Each enable therefore begins from the same pose rather than from where the last run
		// stopped.
		if(resetTransformOnEnable){
			transform.localPosition                                     = resetTransform_Position;
			transform.localRotation                                     = resetTransform_Rotation;
			transform.localScale                                        = resetTransform_Scale;
		}
		if(posEnabled){
			// posStart is read in the same space the apply method later writes to. A World channel
			// therefore offsets from the world position and ignores any later parent movement.
			posStart                                                    = posSpace == spaces.Local ? transform.localPosition    : transform.position;
			posStartTime                                                = Time.time;
			if(posMode == modes.Swing){
				posTarget                                               = new Vector3[2]{posMagnitude, -posMagnitude};
			}
		}
		if(rolEnabled){
			rolStart                                                    = rolSpace == spaces.Local ? transform.localRotation    : transform.rotation;
			rolStartTime                                                = Time.time;
			if(rolMode == modes.Swing){
				rolTarget                                               = new Quaternion[3][];
				rolTarget[0]                                            = new Quaternion[2]{Quaternion.Euler(rolMagnitude.x,0,0), Quaternion.Euler(-rolMagnitude.x,0,0)};
				rolTarget[1]                                            = new Quaternion[2]{Quaternion.Euler(0,rolMagnitude.y,0), Quaternion.Euler(0,-rolMagnitude.y,0)};
				rolTarget[2]                                            = new Quaternion[2]{Quaternion.Euler(0,0,rolMagnitude.z), Quaternion.Euler(0,0,-rolMagnitude.z)};
			}
		}
		if(scaEnabled){
			scaStart                                                    = transform.localScale;
			scaStartTime                                                = Time.time;
			if(scaMode == modes.Swing){
				scaTarget                                               = new Vector3[2]{scaMagnitude, -scaMagnitude};
			}
		}
		// Cleared before the timer is scheduled, so a fresh enable resumes motion after an earlier
		// time limit stopped it.
		stopByTime                                                      = false;
		if(timeLimit){
			// Invoke calls StopAnimation by name after timeLimitRange seconds of scaled game time.
			Invoke("StopAnimation", timeLimitRange);
		}
	}
	void StopAnimation(){
		stopByTime                                                      = true;
		if(timeLimit_HideAfterTimeLimit){
			// Hides the object by shrinking localScale to 0.001 on every axis rather than
			// deactivating it. The reset in initialize can put the saved scale back.
			transform.localScale                                        = new Vector3(0.001f,0.001f,0.001f);
		}
	}
	[ContextMenu("Save Transform Data")]
	void SaveTransformData(){
		resetTransform_Position                                         = transform.localPosition;
		resetTransform_Rotation                                         = transform.localRotation;
		resetTransform_Scale                                            = transform.localScale;
		resetTransformOnEnable                                          = true;
	}
	/// <summary>
	/// Channels without the override flag update here, at the physics rate, before Unity evaluates
	/// animation for the frame.
	/// </summary>
	void FixedUpdate() {
		if(!stopByTime){
			if(posEnabled && !posOverrideAnimation){
				posAnimationApply();
			}
			if(rolEnabled && !rolOverrideAnimation){
				rolAnimationApply();
			}
			if(scaEnabled && !scaOverrideAnimation){
				scaAnimationApply();
			}
		}
	}
	void LateUpdate() {
		if(!stopByTime){
			if(posEnabled && posOverrideAnimation){
				posAnimationApply();
			}
			if(rolEnabled && rolOverrideAnimation){
				rolAnimationApply();
			}
			if(scaEnabled && scaOverrideAnimation){
				scaAnimationApply();
			}
		}
	}
	void posAnimationApply() {
		// Elapsed time since initialize. The pose is rebuilt from posStart on every call rather
		// than incremented, so the result depends only on Time.time, not on how often this runs.
		posCurrentTime                                                  = Time.time - posStartTime;
		if(posMode == modes.Forward){
			posResult                                                   = posStart;
			// Forward mode moves linearly without bound; each axis drifts by posSpeed units per
			// second.
			posResult.x                                                 += posSpeed.x*(posCurrentTime+posTimeOffset.x);
			posResult.y                                                 += posSpeed.y*(posCurrentTime+posTimeOffset.y);
			posResult.z                                                 += posSpeed.z*(posCurrentTime+posTimeOffset.z);
		}else{
			posResult                                                   = posStart;
			// Swing mode: on each axis, the offset from posStart lies between posTarget[0] and
			// posTarget[1], weighted by MathX.Sin01 of the scaled, shifted time.
			posResult.x                                                 += MathX.Lerp(posTarget[0].x, posTarget[1].x, MathX.Sin01(posSpeed.x*(posCurrentTime+posTimeOffset.x)));
			posResult.y                                                 += MathX.Lerp(posTarget[0].y, posTarget[1].y, MathX.Sin01(posSpeed.y*(posCurrentTime+posTimeOffset.y)));
			posResult.z                                                 += MathX.Lerp(posTarget[0].z, posTarget[1].z, MathX.Sin01(posSpeed.z*(posCurrentTime+posTimeOffset.z)));
		}
		
		if(posSpace == spaces.Local){
			transform.localPosition                                     = posResult;
		}else{
			transform.position                                          = posResult;
		}
	}
	void rolAnimationApply() {
		rolCurrentTime                                                  = Time.time - rolStartTime;
		if(rolMode == modes.Forward){
			rolResult                                                   = rolStart;
			// Rotations are post-multiplied onto rolStart in X, then Y, then Z order, so each
			// turns about the object's own axes as already rotated. rolSpeed is in degrees per
			// second; for example, speed.x 90 after 2 seconds gives a 180-degree turn about X.
			rolResult                                                   *= Quaternion.Euler(rolSpeed.x*(rolCurrentTime+rolTimeOffset.x), 0, 0);
			rolResult                                                   *= Quaternion.Euler(0, rolSpeed.y*(rolCurrentTime+rolTimeOffset.y), 0);
			rolResult                                                   *= Quaternion.Euler(0, 0, rolSpeed.z*(rolCurrentTime+rolTimeOffset.z));
		}else{
			rolResult                                                   = rolStart;
			// Each axis slerps between its +magnitude and -magnitude rotation using the
			// MathX.Sin01 weight, composed in the same X, Y, Z order as Forward mode.
			rolResult                                                   *= Quaternion.Slerp(rolTarget[0][0], rolTarget[0][1], MathX.Sin01(rolSpeed.x*(rolCurrentTime+rolTimeOffset.x)));
			rolResult                                                   *= Quaternion.Slerp(rolTarget[1][0], rolTarget[1][1], MathX.Sin01(rolSpeed.y*(rolCurrentTime+rolTimeOffset.y)));
			rolResult                                                   *= Quaternion.Slerp(rolTarget[2][0], rolTarget[2][1], MathX.Sin01(rolSpeed.z*(rolCurrentTime+rolTimeOffset.z)));
		}
		
		if(rolSpace == spaces.Local){
			transform.localRotation                                     = rolResult;
		}else{
			transform.rotation                                          = rolResult;
		}
	}
	void scaAnimationApply() {
		scaCurrentTime                                                  = Time.time - scaStartTime;
		if(scaMode == modes.Forward){
			scaResult                                                   = scaStart;
			// The result is not clamped, so a negative scaSpeed carries the scale through zero
			// into negative values.
			scaResult.x                                                 += scaSpeed.x*(scaCurrentTime+scaTimeOffset.x);
			scaResult.y                                                 += scaSpeed.y*(scaCurrentTime+scaTimeOffset.y);
			scaResult.z                                                 += scaSpeed.z*(scaCurrentTime+scaTimeOffset.z);
		}else{
			scaResult                                                   = scaStart;
			scaResult.x                                                 += MathX.Lerp(scaTarget[0].x, scaTarget[1].x, MathX.Sin01(scaSpeed.x*(scaCurrentTime+scaTimeOffset.x)));
			scaResult.y                                                 += MathX.Lerp(scaTarget[0].y, scaTarget[1].y, MathX.Sin01(scaSpeed.y*(scaCurrentTime+scaTimeOffset.y)));
			scaResult.z                                                 += MathX.Lerp(scaTarget[0].z, scaTarget[1].z, MathX.Sin01(scaSpeed.z*(scaCurrentTime+scaTimeOffset.z)));
		}
		transform.localScale                                            = scaResult;
	}
}
