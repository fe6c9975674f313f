/*
 * Returns a test monster, whose thinking is turned off, to StartPoint when it sits still away from
 * it; FixedUpdate watches for that, and resetPos moves it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulateMonDummy : MonoBehaviour {
	public MonAI monAI;
	public MonDirector monDirector;
	private static Dictionary<string,int> xh;
	public Transform StartPoint;
	public Transform Target;
	/// <summary>
	/// Static, so it switches the return to start for every dummy at once.
	/// </summary>
	public static bool backToPoint = true;//testing
	public Vector3 moveLastPos = Vector3.zero;
	public IntervalX moveLastTimeX = new IntervalX(0.5f);

	void Start () {
		monAI.EnableThink = false;
		monAI.debugGizmo = true;
	}

	void OnEnable(){

	}

	void Update () {
	
	}

	void FixedUpdate(){
		if (backToPoint && !VectorX.stayInRange(transform.position.ClampYtoZero(),StartPoint.position.ClampYtoZero(),0.01f) && monDirector.isSnapWaypoint){

			if(!monDirector.isActing &&
			   !monDirector.isHurting &&	
			   !monDirector.isEvent &&
			   !monDirector.isPulling &&
			   !monDirector.isRaise &&
			   !monDirector.isBouncing &&
			   !monDirector.isFalling){
				// Moving less than 0.01 since moveLastPos counts as still; CheckWithoutUpdate on
				// moveLastTimeX, built with 0.5, then gates the reset.
				if(VectorX.stayInRange(moveLastPos, transform.position, 0.01f)){
					if(moveLastTimeX.CheckWithoutUpdate(Time.time) && chkIdealMoveJump(monDirector.monAnimation.currentClip))
					{
						resetPos();
					}
				}else{
					moveLastPos = transform.position;
					moveLastTimeX.lastTime = Time.time;
				}
			}else{
				// Any busy flag restarts the still check, so a busy monster is not reset.
				moveLastPos = transform.position;
				moveLastTimeX.lastTime = Time.time;
			}
		}
	}

	public void resetPos(){
		// Flying monsters go FlyHigh above the point, others 0.05 above; lastTime is reset so the
		// still check starts over.
		transform.position = StartPoint.position + Vector3.up * (monDirector.monStats.FlyAble? monDirector.monStats.FlyHigh : 0.05f);
		monAI.MoveTarget = StartPoint.position;
		moveLastTimeX.lastTime = Time.time;
		monDirector.isActing = false;
	}

	private bool chkIdealMoveJump(string clip){
		switch (clip) {
				case "ActIdle":
						return true;
				case "MoveRunMin":
						return true;
				case "MoveRunMax":
						return true;
				case "JumpDown":
						return true;
				case "JumpUp":
						return true;
				case "JumpMid":
						return true;
				default:
						return false;
		}
	}
}
