/*
 * On Start and each enable, sets localPosition to startPos, then to targetPos right away or after
 * delay seconds via Invoke; disabling puts it back at startPos.
 */
using UnityEngine;

public class EffectTogglePosition : MonoBehaviour {

	public float delay;
	public Vector3 startPos = Vector3.one;
	public Vector3 targetPos = Vector3.one;

	// Use this for initialization
	void Start () {
		Initialize();
	}
	void OnEnable () {
		Initialize();
	}
	void Initialize()
	{
		transform.localPosition = startPos;
		if( delay>0 )
			Invoke("setToTarget", delay);
		else
			setToTarget();
	}
	void setToTarget()
	{
		transform.localPosition = targetPos;
	}
	void OnDisable()
	{
		transform.localPosition = startPos;
	}
}
