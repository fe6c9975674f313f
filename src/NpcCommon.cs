/*
 * Runs a simple NPC. A walking NPC patrols its waypoints in a loop with idle pauses; a non-walking
 * one with RelaxAble alternates idle and relax clips; either can turn its head toward the main
 * player character. Start prepares the chosen loop, FixedUpdate moves the CharacterController
 * toward TargetMove while isWalking is set, and WalkLoop decides when a leg ends and picks the
 * next point. The head turn runs in LateUpdate, after animation has posed the bones, and only if a
 * child named B_Head was found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//---------------------------------------------------------------------

public class NpcCommon : MonoBehaviour {
	public float IdelTime=1;public float WalkSpeed=1;
	Transform thisTransform;
	public bool WalkAble=false;public bool RelaxAble=false;
	public List <Transform> WalkPoint;
	/// <summary>
	/// Wraps to 0 after the last point: with 3 points and pointCurrent 2, pointNext is 0.
	/// </summary>
	int pointCurrent;int pointNext{get{return (pointCurrent+1<WalkPoint.Count?pointCurrent+1:0);}}
	
	bool isIdel=true;bool isWalking;
	Vector3 TargetMove=Vector3.zero;Vector3 moveForce=Vector3.zero;
	Transform StartPoint;
	[HideInInspector()]
	public CharacterController unitController;
	public bool lookAtPlayer;
	static readonly float reactLookAt_AngleLimit=45.0f;
	Transform reactLookAt_NodeHead;
	Quaternion reactLookAt_Quaternion=Quaternion.identity;
	/// <summary>
	/// y holds the target weight set in LateUpdate, and x the weight actually used in the Slerp.
	/// </summary>
	Vector2 reactLookAt_Weight=Vector2.zero;
	public bool showMinimapPointer;
	public bool showMinimapIcon;
	public GameObject minimapIcon;
	public bool showNPCName;
	public int npcNameFromId;
	//OnScreen
	public bool isVisibleOnScreen;
	
	
	//Tag
	public bool unitTag_Enabled=false;
	public bool[] unitTag_ShowFlags=new bool[1];
	public Rect unitTag_GroupRect=new Rect(0,0,280f,120f);
	public GUIContent unitTag_NameContent=GUIContent.none;
	public Rect unitTag_NameContent_Rect=new Rect(0,12,280f,22f);
	//-----------------------------------------
	Animation myAnimation;
	//-----------------------------------------
	void Start () {
		thisTransform=transform;
		myAnimation=GetComponent<Animation>();
		if(WalkAble){
			unitController=transform.GetComponent<CharacterController>();
			gameObject.layer=LayerMask.NameToLayer("TrigSolid");
		}
		myAnimation.Play("ActIdle");
		isIdel=true;
		if(WalkAble){
			StartPoint=new GameObject(gameObject.name+" StartPoint").transform;
			StartPoint.position=transform.position;
			// The start position becomes waypoint 0, so the patrol returns to where the NPC began;
			// the first leg heads to WalkPoint[1], or back to the start if no points were set.
			WalkPoint.Insert(0,StartPoint);
			pointCurrent=0;
			StartCoroutine(WalkLoop());
		}else if(RelaxAble){
			StartCoroutine(RelaxLoop());	
		}
		if(lookAtPlayer){
			// lookAtPlayer stays true only if a B_Head child exists, which LateUpdate needs.
			lookAtPlayer=false;
			Transform[] rigComponent=GetComponentsInChildren<Transform>();
			for(int i=0;i<rigComponent.Length;i++){
				if(rigComponent[i].name=="B_Head"){
					reactLookAt_NodeHead=rigComponent[i];
					lookAtPlayer=true;
					break;
				}
			}
		}
		createMinimapIcon(showMinimapPointer,showMinimapIcon);
	}
	//-----------------------------------------
	void LateUpdate(){
		//Look At Player
		if(lookAtPlayer&&ChaDirector.main){
			reactLookAt_Weight=MathX.Fade01(reactLookAt_Weight,3.2f);
			Vector3 v3Forward=thisTransform.forward;v3Forward.y=0.0f;
			Vector3 v3ToTarget=ChaDirector.main.transform.position-thisTransform.position;v3ToTarget.y=0.0f;
			// The head turns only while the player is within 45 degrees of the NPC's horizontal
			// facing and ActIdle is playing; otherwise the target weight drops to 0 and the last
			// look rotation eases out.
			if(Vector3.Angle(v3Forward,v3ToTarget)<reactLookAt_AngleLimit&&myAnimation.IsPlaying("ActIdle")){
				reactLookAt_Weight.y=1.0f;
				reactLookAt_Quaternion=Quaternion.LookRotation(Vector3.Cross(ChaDirector.main.transform.position-thisTransform.position,Vector3.up),thisTransform.forward);
			}else{
				reactLookAt_Weight.y=0.0f;
			}
			// Because this runs after animation, a weight of 0 leaves the animated head pose as it
			// is.
			reactLookAt_NodeHead.rotation=Quaternion.Slerp(reactLookAt_NodeHead.rotation,reactLookAt_Quaternion,reactLookAt_Weight.x);
		}
	}
	//-----------------------------------------
	//FiexdData
	Vector3 FixedWalkDir=Vector3.zero;
	Vector3 CurrentWalkDir=Vector3.zero;
	Quaternion CurrentQua=Quaternion.identity;
	
	//-----------------------------------------
	void FixedUpdate() {
		if(WalkAble){
			if(isWalking){
				FixedWalkDir=ExMethode.DirectionYto0(transform.position,TargetMove)*WalkSpeed;
				// Gravity is added as a fixed vertical speed on each step, not accumulated.
				FixedWalkDir.y+=UnitDirector.gravityForce;
				// Inside FixedUpdate, Time.deltaTime returns the fixed step.
				unitController.Move(FixedWalkDir*Time.deltaTime);
			}else{
				moveForce=Vector3.zero;
				moveForce.y+=UnitDirector.gravityForce;
				unitController.Move(moveForce*Time.deltaTime);
			}
		}
	}
	//-----------------------------------------
	IEnumerator WalkLoop(){
		while(true){
			if(isIdel){
				yield return new WaitForSeconds(IdelTime);
				isIdel=false;
				isWalking=true;
				TargetMove=WalkPoint[pointNext].position;
				myAnimation.CrossFade("Walk",0.2f,PlayMode.StopAll);
				CurrentWalkDir=ExMethode.DirectionYto0(transform.position,TargetMove);
				CurrentQua=Quaternion.LookRotation(CurrentWalkDir,Vector3.up);
				StartCoroutine(BlendRotate(3,CurrentQua));
			}else if(isWalking){
				yield return new WaitForFixedUpdate();
				// A non-positive dot means the walk direction has swung past the target, so the
				// leg ends even if the distance test never passes.
				if(Vector3.Dot(FixedWalkDir,CurrentWalkDir)<=0){
					WalkToIdel();
				}else if(ExMethode.DirectionYto0(transform.position,TargetMove).sqrMagnitude<=0.010000001f){
					WalkToIdel();
				}
			}
		}
	}
	//-----------------------------------------
	void WalkToIdel(){
		isWalking=false;
		isIdel=true;
		myAnimation.CrossFade("ActIdle",0.35f,PlayMode.StopAll);
		// Advances pointCurrent with the same wrap as pointNext.
		pointCurrent=pointCurrent+1<WalkPoint.Count?pointCurrent+1:0;
	}
	//-----------------------------------------
	float lBlend;
	IEnumerator BlendRotate(float speed,Quaternion TargetRotate){
		lBlend=0f;
		Quaternion StartRotate=transform.rotation;
		while(lBlend<=1){
			yield return new WaitForFixedUpdate ();
			transform.rotation=Quaternion.Lerp(StartRotate,TargetRotate,lBlend);
			// With speed 3 and a 0.02 s fixed step, lBlend rises 0.06 per step, so the turn takes
			// about 17 steps.
			lBlend+=Time.fixedDeltaTime*speed;
		}
	}
	//-----------------------------------------
	IEnumerator RelaxLoop(){
		while(true){
			yield return new WaitForSeconds(IdelTime);
			myAnimation.CrossFade("ActRelax",0.2f,PlayMode.StopAll);
			// Waits the full clip length before going back to idle, then IdelTime again before the
			// next relax.
			yield return new WaitForSeconds(myAnimation["ActRelax"].length);
			myAnimation.CrossFade("ActIdle",0.2f,PlayMode.StopAll);
		}
	}
	//-----------------------------------------
	public void createMinimapIcon(bool createPointer,bool createIcon){
	}
}
