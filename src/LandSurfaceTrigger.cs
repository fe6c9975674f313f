/*
 * Sends the same addSurfaceData and removeSurfaceData messages as LandControl to Foot-tagged
 * colliders. Only the surface layer and type are configured here, and this object's instance id
 * identifies the surface to the receiver.
 */
using UnityEngine;

public class LandSurfaceTrigger : MonoBehaviour {
	public LandControl.surfaceLayers surfaceLayer; //表面类型层
	public LandControl.surfaceTypes surfaceType;   //表面类型


	//进入区域事件
	void OnTriggerEnter(Collider enterCollider){
		//检测接收事件的层
		if(enterCollider.CompareTag("Foot")){
			//发送地面数据
			enterCollider.SendMessage("addSurfaceData",new LandControl.surfaceData(this.gameObject.GetInstanceID(),surfaceLayer,surfaceType,GetComponent<Collider>()),SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//离开区域事件
	void OnTriggerExit(Collider exitCollider){
		//检测接收事件的层
		if(exitCollider.CompareTag("Foot")){
			//发送地面数据
			exitCollider.SendMessage("removeSurfaceData",new LandControl.surfaceData(this.gameObject.GetInstanceID(),surfaceLayer,surfaceType,GetComponent<Collider>()),SendMessageOptions.DontRequireReceiver);
		}
	}

}
