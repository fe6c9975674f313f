/*
 * Sets the render queue of this object's own material instance once at Start; an object without a
 * Renderer is left unchanged.
 */
using UnityEngine;

public class EffectRenderQueue : MonoBehaviour {
	public int renderQueueOrder = 1000;
	
	void Start () {
		if(GetComponent<Renderer>() != null){
			GetComponent<Renderer>().material.renderQueue = renderQueueOrder;
		}
	}
}
