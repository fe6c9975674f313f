/*
 * On Awake sets propertyName to setColor on every listed renderer's material, filling an empty
 * list from this object and its children.
 */
using UnityEngine;

public class EffectShaderSetColor : MonoBehaviour {

	public string propertyName = "_Color";
	public Color setColor = Color.white;
	public Renderer[] renderers = new Renderer[0];

	void Awake(){
		if (renderers.Length == 0) {
			SetRenderers ();
		}

		int nameID = Shader.PropertyToID (propertyName);

		foreach (Renderer ren in renderers) {
			ren.material.SetColor (nameID, setColor);
		}
	}

	[ContextMenu("Set Renderers")]
	void SetRenderers(){
		renderers = transform.GetComponentsInChildren<Renderer> ();
	}
}
