/*
 * Moves a platform between two local points, each an offset from its starting local position. Each
 * physics step, blendCurve is evaluated at Time.time * blendSpeed to pick a point between the two
 * targets. SmoothDamp then eases the platform toward that point with a 0.5-second smooth time, and
 * the resulting velocity is exposed in lastVelocity.
 */
using UnityEngine;

[System.Serializable]
public class PlatformAnimation : MonoBehaviour {
	
	//局部偏移位置
	public Vector3 localOffsetPositionA = Vector3.zero;
	public Vector3 localOffsetPositionB = Vector3.zero;
	private Vector3[] localTargetPosition = new Vector3[]{Vector3.zero,Vector3.zero}; //目标点相对位置
	
	//速度
	public AnimationCurve blendCurve = new AnimationCurve();	//移动距离渐变曲线
	public float blendSpeed = 1f;						    //移动速度

	private Vector3 newPosition = Vector3.zero;
	private Vector3 lastPosition = Vector3.zero;
	private float lastTime;
	public Vector3 lastVelocity = Vector3.zero;
	public Vector3 lastVelocity2 = Vector3.zero;
	

	// Use this for initialization
	void Start () {
		//设置目标点相对位置
		localTargetPosition = new Vector3[2];
		// The targets are fixed at Start, so moving the object's local position afterwards does
		// not shift them.
		localTargetPosition[0] = transform.localPosition + localOffsetPositionA;
		localTargetPosition[1] = transform.localPosition + localOffsetPositionB;
		
		//更新平台位置
		Move();
	}
	
	//移动平台函数
	void FixedUpdate () {
		//更新平台位置
		Move();
	}
	
	//更新平台位置
	void Move(){
		// Evaluated at absolute game time, so the curve's wrap mode decides whether the motion
		// repeats, and platforms with the same curve and speed stay in phase.
		newPosition = VectorX.LerpV3(localTargetPosition[0],localTargetPosition[1],blendCurve.Evaluate(Time.time * blendSpeed));
		transform.localPosition = Vector3.SmoothDamp(transform.localPosition,newPosition,ref lastVelocity2,0.5f);
		lastVelocity = lastVelocity2;
		lastPosition = newPosition;
		lastTime = Time.time;
	}


}
