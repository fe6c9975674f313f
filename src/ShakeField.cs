/*
 * A camera shake source that registers with CameraControl.main in initialize and reports its
 * strength as shakeCurve, evaluated at the time since initialize ran, times shakePower. With
 * autoDestroy set and a non-empty curve, the object is destroyed after shakeCurve.length seconds,
 * where length is the curve's key count.
 */
using UnityEngine;

public class ShakeField : MonoBehaviour {

	private SphereCollider sphereCollider; //球形碰撞器
	private float startTime;               //起始时间

	public bool autoDestroy = true;        //自动销毁

	public AnimationCurve shakeCurve = new AnimationCurve();      //晃动系数
	public AnimationCurve shakeBlend = new AnimationCurve();          //晃动圆心系数
	public float shakePower = 0.05f; //晃动强度

	void Start () {
		initialize();
	}

	//在激活时
	void OnEnable(){
		if(gameObject.activeInHierarchy)
		initialize();
	}

	//初始化
	private void initialize(){

		//按曲线长度自动销毁
		if(shakeCurve.length > 0 && autoDestroy)
			Destroy(gameObject,shakeCurve.length);
		//保存起始时间
		startTime = Time.time;
		//接收事件
		CameraControl.main.shakeFieldEnter(this);
	}

	//取摇晃系数
	public float getShakePower(){
		//取摇晃系数
		return shakeCurve.Evaluate(Time.time - startTime) * shakePower;
	}
}
