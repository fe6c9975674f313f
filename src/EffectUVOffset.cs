/*
 * Scrolls a texture offset on the renderer's material from uvOffsetStart to uvOffsetEnd. On Start,
 * on each enable, or both, as the flags select, it sets the start offset and schedules runEffect
 * after delayTime, repeating every repeatTime when that is positive.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/UV Offset")]
public class EffectUVOffset : MonoBehaviour {

	public string propertyName = "_MainTex";

	public float uvSpeed = 1f;
	public Vector2 uvOffsetStart = Vector2.zero, uvOffsetEnd = Vector2.one;
	private Vector2 uvBlend = new Vector2(0f, 1f);
	
	public float delayTime = 0f, repeatTime = 0f;
	private bool start;
	public bool onStart = true, onEnable;
	
	private Renderer ren;

	void Start () {
		ren = GetComponent<Renderer>();
		if(onStart){
			ren.material.SetTextureOffset(propertyName, uvOffsetStart);
			uvBlend.x = 0f;
			if(repeatTime > 0f){
				InvokeRepeating("runEffect", delayTime, repeatTime);
			} else {
				Invoke("runEffect", delayTime);
			}
		}
	}
	
	/// <summary>
	/// OnEnable runs before Start on the first activation, so this path fetches the renderer
	/// itself.
	/// </summary>
	void OnEnable(){
		if(onEnable){
			ren = GetComponent<Renderer>();
			ren.material.SetTextureOffset(propertyName, uvOffsetStart);
			uvBlend.x = 0f;
			if(repeatTime > 0f){
				InvokeRepeating("runEffect", delayTime, repeatTime);
			} else {
				Invoke("runEffect", delayTime);
			}
		}
	}
	
	/// <summary>
	/// Each run, including each repeat, puts the offset back at the start and resets the blend.
	/// FixedUpdate then advances the blend at uvSpeed through MathX.Fade01.
	/// </summary>
	void runEffect(){
		start = false;
		ren.material.SetTextureOffset(propertyName, uvOffsetStart);
		uvBlend.x = 0f;
		start = true;
	}
	
	void FixedUpdate () {
		if(start){
			uvBlend = MathX.Fade01(uvBlend, uvSpeed);
			ren.material.SetTextureOffset(propertyName, VectorX.LerpV2(uvOffsetStart, uvOffsetEnd, uvBlend.x));
		}
	}
} // class
