/*
 * A spherical-falloff force area that announces itself to Player- and Monster-tagged colliders on
 * entry and exit, passing itself so receivers can query its getForce methods with their distance
 * to it.
 */
using UnityEngine;

//力场类
public class ForceField : MonoBehaviour {

	public AnimationCurve forceData; //力场衰减
	public float forceOnGround; //力道在地面的强度
	public float forceOnAirHorizontal; //力道在空中的水平强度
	public float forceOnAirVertical; //力道在空中的垂直强度
	public float forceRadius = 1.0f; //力场范围

	void Start () {
	
	}

	void Update () {
	
	}

	//取地面力量强度
	public float getForceGround(float distance){

		//反算力道强度
		if(forceOnGround >= 0.0f){
			//正反力中心距离为1
			return distance > 0.1 ? forceData.Evaluate(Mathf.Clamp01(Mathf.InverseLerp(this.forceRadius,0.0f,distance))) * forceOnGround : 0.0f;
		}else{
			//负反力中心距离为0
			return forceData.Evaluate(Mathf.Clamp01(Mathf.InverseLerp(this.forceRadius,0.0f,distance))) * forceOnGround;
		}
	}

	//取空中水平力量强度
	public float getForceAirHorizontal(float distance){
		
		//反算力道强度
		if(forceOnAirHorizontal >= 0.0f){
			//正反力中心距离为1
			return distance > 0.1 ? forceData.Evaluate(Mathf.Clamp01(Mathf.InverseLerp(this.forceRadius,0.0f,distance))) * forceOnAirHorizontal : 0.0f;
		}else{
			//负反力中心距离为0
			return forceData.Evaluate(Mathf.Clamp01(Mathf.InverseLerp(this.forceRadius,0.0f,distance))) * forceOnAirHorizontal;
		}
	}

	//取空中垂直力量强度
	public float getForceAirVertical(float distance){
		
		//反算力道强度
		if(forceOnAirHorizontal <= 0.0f){
			// The branch here is chosen by the sign of forceOnAirHorizontal, not
			// forceOnAirVertical; when that value is zero or negative, the 0.1 centre cutoff
			// applies.
			return distance > 0.1 ? forceData.Evaluate(Mathf.Clamp01(Mathf.InverseLerp(this.forceRadius,0.0f,distance))) * forceOnAirVertical : 0.0f;
		}else{
			return forceData.Evaluate(Mathf.Clamp01(Mathf.InverseLerp(this.forceRadius,0.0f,distance))) * forceOnAirVertical;
		}
	}


	//进入区域事件
	void OnTriggerEnter(Collider otherCollider){
		//处理角色状况
		if(otherCollider.CompareTag("Player") || otherCollider.CompareTag("Monster")){
			// Receivers get this component itself, not a copy of its values.
			otherCollider.transform.SendMessage("forceFieldEnter",this,SendMessageOptions.DontRequireReceiver);
		}
	}


	//离开区域事件
	void OnTriggerExit(Collider otherCollider){
		//处理角色状况
		if(otherCollider.CompareTag("Player") || otherCollider.CompareTag("Monster")){
			otherCollider.transform.SendMessage("forceFieldExit",this,SendMessageOptions.DontRequireReceiver);
		}
	}
}
