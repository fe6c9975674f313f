/*
 * Pushes this object's Rigidbody with an explosion force every physics step while start is set,
 * centred on a fixed point in Manual mode or on a node's position in Auto mode. The force fades
 * through forceBlend. Start and OnEnable reset the blend. In Auto mode they either start at once
 * or sleep the body and Invoke begin after autoModeDelay. OnDisable stops the force and can
 * restore the local transform saved in Start.
 */
using UnityEngine;

public class ForceExplosion : MonoBehaviour {
	public enum modes { Manual, Auto }
	public modes			mode;
	public Transform		autoExplosionCenterNode;
	public Vector3			manualExplosionPoint;
	public bool				start;
	public float			autoModeDelay;
	public float			force = 1f;
	public float			radius = 1f;
	public float			forceClearSpeed = 1;

	public bool				resetTransformOnDisable;

	Rigidbody rigid;
	Vector3		resetPos = Vector3.zero;
	Quaternion	resetRol = Quaternion.identity;
	Vector3		resetScale = Vector3.one;

	/// <summary>
	/// Only x scales the force. It is reset to (1, 0) on Start, OnEnable and OnDisable so each run
	/// begins at full strength, then fed through MathX.Fade01 with forceClearSpeed every step.
	/// </summary>
	Vector2 forceBlend = new Vector2(1f, 0);

	void Start() {
		resetPos	= transform.localPosition;
		resetRol	= transform.localRotation;
		resetScale	= transform.localScale;

		rigid = GetComponent<Rigidbody>();
		forceBlend = new Vector2(1f, 0);
		initialize();
	}

	void OnEnable() {
		if (rigid == null) rigid = GetComponent<Rigidbody>();
		forceBlend = new Vector2(1f, 0);
		initialize();
	}

	void OnDisable() {
		start = false;
		rigid.Sleep();
		forceBlend = new Vector2(1f, 0);

		if (resetTransformOnDisable) {
			transform.localPosition	= resetPos;
			transform.localRotation	= resetRol;
			transform.localScale	= resetScale;
		}
	}

	void FixedUpdate() {
		if (start) {
			//Manual
			if (mode == modes.Manual) {
				forceBlend = MathX.Fade01(forceBlend, forceClearSpeed);
				rigid.AddExplosionForce(force*forceBlend.x, manualExplosionPoint, radius);

			//Auto
			} else {
				forceBlend = MathX.Fade01(forceBlend, forceClearSpeed);
				rigid.AddExplosionForce(force*forceBlend.x, autoExplosionCenterNode.position, radius);
			}
		}
	}

	void initialize() {
		if (mode == modes.Auto) {
			if (autoModeDelay > 0) {
				rigid.Sleep();
				Invoke("begin", autoModeDelay);
			} else {
				start = true;
			}
		}
	}

	public void begin() {
		rigid.WakeUp();
		start = true;
	}

}
