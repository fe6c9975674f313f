/*
 * Each physics step sets the named texture on this renderer's material to the next textureFrame
 * entry, wrapping after the last.
 */
using UnityEngine;

public class EffectShaderAnimateTexture : MonoBehaviour {
	
	public string propertyName = "_MainTex";
	
	int propertyNameId;
	public Texture2D[] textureFrame;
	int currentFrame = 0;
	Renderer ren;
	void Start () {
		ren = GetComponent<Renderer>();
		propertyNameId = Shader.PropertyToID(propertyName);
	}
	
	void FixedUpdate () {
		ren.material.SetTexture(propertyNameId, textureFrame[currentFrame]);

		currentFrame++;
		if (currentFrame > textureFrame.Length-1) {
			currentFrame = 0;
		}
	}
}
