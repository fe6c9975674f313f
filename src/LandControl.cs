/*
 * Reports a land piece's surface to foot colliders. When a collider tagged Foot enters or leaves
 * this trigger, it sends addSurfaceData or removeSurfaceData with a new surfaceData built from
 * this GameObject's instance id, its surface layer and type, and its collider. The id is the same
 * in both messages, so a receiver can match a removal to its earlier addition even though each
 * message carries a separate object.
 */
using UnityEngine;

public class LandControl : MonoBehaviour {

	public enum LandTypes
	{
		Static,        //静陆地
		Dynamic,       //动陆地
	}

	public LandTypes landType; //陆地类型

	public enum surfaceLayers
	{
		Base,
		Overlay,    //表面类型层
	}

	public enum surfaceTypes
	{
		Ground,    //土地表面
		Stone,     //石头表面
		Water,     //水体表面
		Snow,      //雪地表面
		Solid      //总是固体表面
	}
	[System.Serializable]
	public class surfaceData
	{
		/// <summary>
		/// Defaults to -1, but the shown constructor always overwrites it.
		/// </summary>
		public int id = -1;
		public surfaceLayers surfaceLayer;
		public surfaceTypes surfaceType;
		public Collider SurfaceCollider;

		public surfaceData(int newId, surfaceLayers newSurfaceLayer, surfaceTypes newSurfaceType, Collider nSurfaceCollider){
			id = newId;
			surfaceLayer = newSurfaceLayer;
			surfaceType = newSurfaceType;
			SurfaceCollider = nSurfaceCollider;
		}
	}

	public surfaceLayers surfaceLayer; //表面类型层
	public surfaceTypes surfaceType;   //表面类型
	public bool isFloat;               //是游移层
	public bool passableFloor;         //可通过脚踏
	public bool passableBottom;        //可通过底部					

	void Start () {
	
	}

	//进入区域事件
	void OnTriggerEnter(Collider enterCollider){
		//检测接收事件的层
		if(enterCollider.CompareTag("Foot")){
			//发送地面数据
			enterCollider.SendMessage("addSurfaceData",new surfaceData(this.gameObject.GetInstanceID(),surfaceLayer,surfaceType,GetComponent<Collider>()),SendMessageOptions.DontRequireReceiver);
		}
	}

	//离开区域事件
	void OnTriggerExit(Collider exitCollider){
		//检测接收事件的层
		if(exitCollider.CompareTag("Foot")){
			//发送地面数据
			exitCollider.SendMessage("removeSurfaceData",new surfaceData(this.gameObject.GetInstanceID(),surfaceLayer,surfaceType,GetComponent<Collider>()),SendMessageOptions.DontRequireReceiver);
		}
	}
}
