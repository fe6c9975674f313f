/*
 * Animates one float shader property on the renderer's own material in one of two modes. In
 * Numeric mode, initialize writes startValue and schedules runEffect after delayTime, and again
 * every repeatTime when that is positive. Each run restarts a blend toward endValue, advanced at
 * blendSpeed by MathX.Fade01 on each physics step. In Curve mode, curve is evaluated at the
 * seconds since enable multiplied by curveSpeed.
 */
using UnityEngine;

public class EffectShaderFloat : MonoBehaviour {
	public enum Modes { Numeric, Curve }
	public Modes mode;
	
	public string propertyName = "_Alpha";
	private int propertyID;
	public float startValue = 1f, endValue = 0f;
	private Vector2 valueBlend = new Vector2(0f, 1f);
	public float blendSpeed = 1f;
	
	public float delayTime = 0f, repeatTime = 0f;
	private bool start;
	
	public AnimationCurve curve;
	private float curveStart;
	public float curveSpeed = 1f;
	
	public Renderer thisRenderer;
	
	void Start () {
		thisRenderer = GetComponent<Renderer>();
		initialize();
	}

	void OnEnable(){
		initialize();
	}

	/// <summary>
	/// Cancelling here and in initialize keeps each enable to a single schedule of runEffect.
	/// </summary>
	void OnDisable(){
		CancelInvoke("runEffect");
		start = false;
	}

	void initialize () {
		thisRenderer = GetComponent<Renderer>();
		// The ID is looked up again on each enable, so a change to propertyName takes effect the
		// next time the object is enabled.
		propertyID = Shader.PropertyToID(propertyName);
		CancelInvoke("runEffect");
		if(mode == Modes.Numeric){
			thisRenderer.material.SetFloat(propertyID, startValue);
			valueBlend.x = 0f;
			if(repeatTime > 0f){
				InvokeRepeating("runEffect", delayTime, repeatTime);
			} else {
				Invoke("runEffect", delayTime);
			}
		} else {
			// This writes the curve's start value at once, so the first frame matches the curve
			// before FixedUpdate runs.
			thisRenderer.material.SetFloat(propertyID, curve.Evaluate(0f));
			curveStart = Time.time;
		}
	}
	
	public void runEffect(){
		start = false;
		thisRenderer.material.SetFloat(propertyID, startValue);
		valueBlend.x = 0f;
		start = true;
	}
	
	void FixedUpdate () {
		if(mode == Modes.Numeric){
			if(start){
				valueBlend = MathX.Fade01(valueBlend, blendSpeed);
				thisRenderer.material.SetFloat(propertyID, MathX.Lerp(startValue, endValue, valueBlend.x));
			}
		} else {
			thisRenderer.material.SetFloat(propertyID, curve.Evaluate((Time.time - curveStart) * curveSpeed));
		}
	}
} // class
