/*
 * Grows or shrinks localScale per axis on each physics step, clamped to the range from scaleMin to
 * scaleMax, and resets it to scaleMin on Start and on each enable.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Scale Axis")]
public class EffectScaleAxis : MonoBehaviour
{
	public Vector3 scaleSpeed = Vector3.zero;
	public Vector3 scaleMin = Vector3.one;
	public Vector3 scaleMax = new Vector3(3, 3, 3);
	
	void Start (){	
		transform.localScale = scaleMin;
	}
	
	void OnEnable (){
		transform.localScale = scaleMin;
	}
	
	void FixedUpdate (){
		// Each axis is clamped on its own. With a speed of 0.1, a minimum of 1 and a maximum of 3,
		// x reaches 3 after 20 steps and stays there.
		transform.localScale = new Vector3(Mathf.Clamp(transform.localScale.x + scaleSpeed.x, scaleMin.x, scaleMax.x), Mathf.Clamp(transform.localScale.y + scaleSpeed.y, scaleMin.y, scaleMax.y), Mathf.Clamp(transform.localScale.z + scaleSpeed.z, scaleMin.z, scaleMax.z));
	}
} // class
