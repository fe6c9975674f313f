/*
 * Draws a local-space two-point beam Length units along forward. It can optionally scale its width
 * by sclCurve over the seconds since the last enable.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class EffectBeam : MonoBehaviour
{
	public AnimationCurve sclCurve=AnimationCurve.Linear(0,1,3,1);
	public float Length=1;
	public bool sclWidth = false;
	private LineRenderer line;
	private float w;
	private float t;
	private float startTime;
	void Start ()
	{
	}
	/// <summary>
	/// Each enable restarts the curve at t 0 and applies the width at once.
	/// </summary>
	void OnEnable()
	{
		if(line==null)
			line = GetComponent<LineRenderer>();
		calLine();
		startTime = Time.time;
		t = Time.time-startTime;
		if(sclWidth){
			w = sclCurve.Evaluate(t);
			line.SetWidth(w,w);
		}
	}
	/// <summary>
	/// Uses line as cached by OnEnable, so it must run after the first enable.
	/// </summary>
	public void calLine(){
		line.useWorldSpace = false;
		line.SetVertexCount(2);
		line.SetPosition(0,Vector3.zero);
		line.SetPosition(1,Vector3.forward*Length);
	}
	public void Update(){
		t = Time.time-startTime;
		if(sclWidth){
			w = sclCurve.Evaluate(t);
			line.SetWidth(w,w);
		}
	}
}
