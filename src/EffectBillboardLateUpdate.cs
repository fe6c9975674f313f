/*
 * Makes the same camera-facing turn in LateUpdate, after the frame's movement. It uses Camera.main
 * until setCustomCamera supplies a camera that stays in use.
 */
using UnityEngine;

public class EffectBillboardLateUpdate : MonoBehaviour {
	private Camera customCamera;
	private bool useCustomCamera = false;
	void LateUpdate () {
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
