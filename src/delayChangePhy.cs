/*
 * Switches a Rigidbody between two physics settings. startPhy applies the start gravity and drag.
 * delayGravity then waits delayTime seconds before endPhy applies the end settings and adds
 * additionForceAfter with AddForceMode. Start runs this when onStart is set, and OnEnable when
 * onEnable is set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class delayChangePhy : MonoBehaviour {

	public float StartDrag;
	public float EndDrag;
	public bool onStart;
	public float delayTime = 1;
	public bool StartUseGravity = true;
	public bool EndUseGravity = true;
	public bool onEnable = true;
	public Vector3 additionForceAfter;
	public ForceMode AddForceMode;
	public bool ClearVelocityOnEnd;

	public Rigidbody rigid;

	void Awake () {
		rigid = GetComponent<Rigidbody>();
	}

	void Start () {
		if (onStart) {
			startPhy();
			StartCoroutine(delayGravity());
		}
	}

	void OnEnable() {
		if (onEnable) {
			startPhy();
			StartCoroutine(delayGravity());
		}
	}

	public IEnumerator delayGravity () {
		yield return new WaitForSeconds(delayTime);
		endPhy();
	}

	public void startPhy() {
		// ClearVelocityOnEnd zeroes velocity here and in OnDisable; endPhy leaves velocity alone.
		if (ClearVelocityOnEnd) {
			rigid.velocity = Vector3.zero;
		}
		rigid.useGravity = StartUseGravity;
		rigid.drag = StartDrag;
	}

	public void endPhy() {
		rigid.useGravity = EndUseGravity;
		rigid.drag = EndDrag;
		rigid.AddForce(additionForceAfter, AddForceMode);
	}

	void OnDisable() {
		if (ClearVelocityOnEnd) {
			rigid.velocity = Vector3.zero;
		}
	}
}
