/*
 * Turns the object each physics step so its forward faces a camera. That camera is Camera.main
 * until setCustomCamera switches to the given camera for good.
 */
using UnityEngine;

public class EffectBillboard : MonoBehaviour {

	private Camera customCamera;
	private bool useCustomCamera = false;

	void FixedUpdate () {
		if(useCustomCamera)
			transform.rotation = Quaternion.LookRotation(customCamera.transform.position-transform.position,Vector3.up);
		else
			transform.rotation = Quaternion.LookRotation(Camera.main.transform.position-transform.position,Vector3.up);
	}
	public void setCustomCamera(Camera nCamera){
		customCamera=nCamera;
		useCustomCamera=true;
	}
}
