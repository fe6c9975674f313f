/*
 * Switches the renderer's material between an opaque and a transparent shader according to a float
 * property: 1 or above means opaque, below 1 means transparent. shaderState starts at -1, so the
 * first physics step always assigns one of the two shaders; after that, a shader is assigned only
 * when the value crosses 1. If the property is missing at Start, a warning is logged and no
 * switching happens.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Swap Shader")]
public class EffectSwapShader : MonoBehaviour {
	public string shaderFloatProperty = "_Alpha";
	private int shaderFloatPropertyId;

	public Shader shaderOpaque;
	public Shader shaderTransparent;

	private int shaderState = -1; //0 = transparent, 1 = opaque
	private bool shaderPropertyAvailable;

	private Renderer ren;

	
	void Start(){
		ren = GetComponent<Renderer>();

		shaderPropertyAvailable = ren.material.HasProperty(shaderFloatProperty);
		if(!shaderPropertyAvailable){
			DebugX.LogWarning("Shader Property Not Available.");
		}

		shaderFloatPropertyId = Shader.PropertyToID(shaderFloatProperty);
	}

	void FixedUpdate(){

		if(shaderPropertyAvailable){
			float propertyValue = ren.material.GetFloat(shaderFloatPropertyId);

			if(propertyValue >= 1f && shaderState != 1){
				if(shaderState != 1){
					shaderState = 1;
					ren.material.shader = shaderOpaque;
				}
			} else if(propertyValue < 1f && shaderState != 0) {
				shaderState = 0;
				ren.material.shader = shaderTransparent;
			}

		}
	}
} // class
