/*
 * Flies a bullet along a cubic Bezier curve in its parent's local space, from where it starts
 * toward a locked target or a default point. StartSkill builds the four control points in P,
 * measures the curve length and sets how fast the curve parameter advances. It also seeds that
 * parameter with the time already lost since the request. FixedUpdate then advances the parameter
 * smoothly and steps the transform toward the matching curve point; past the end, the bullet keeps
 * flying along the final tangent. The two context-menu methods either export the collider and
 * effect setup into a SkillSystem process record or clone the object without this component.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("BlastBreaker/Skill/Bullet Curve")]
public class SkillBulletCurve : SkillBullet {
	
	public Vector3 StartPos = Vector3.zero;
	public Vector3 StartDirTan = Vector3.zero;
	public Vector3 StartPosTan = new Vector3(0, 1, 0); 
	
	public Vector3 targetPos = Vector3.zero;
	public Vector3 targetDirTan = Vector3.zero;
	public Vector3 targetPosTan = new Vector3(0, 1, 1); 
	
	public Vector3 DefaultTargetPos = new Vector3(0, 0, 1 ); 
	
	/// <summary>
	/// Curve parameter actually used for the position, 0 at P[0] and 1 at P[3]; it trails
	/// PredictTime through SmoothDamp.
	/// </summary>
	private float CurveBlend = 0;
	
	/// <summary>
	/// Approximate curve length from CalLength, in parent-local units.
	/// </summary>
	private float Distance=0; 
	
	/// <summary>
	/// P holds the Bezier control points in parent-local space; PW holds the same points in world
	/// space, set only in StartSkill.
	/// </summary>
	public Vector3[] P = new Vector3[4];
	public Vector3[] PW = new Vector3[4];
	
	public Vector3 targetDir = Vector3.zero;
	
	public Vector3[] sample = new Vector3[50];
	
	/// <summary>
	/// Set while the bullet is past the curve end, so ExceedSpeed is sampled only on the first
	/// frame out.
	/// </summary>
	private bool OutOfTarget = false;
	private float TimeAtTarget = 0;
	
	/// <summary>
	/// Fraction of the curve covered per second, Speed.z / Distance.
	/// </summary>
	private float FactorTime = 0;
	public float CurrentTime;
	public float PredictTime;
	public float SmoothVeloctiy;
	
	private float ExceedSpeed =0;
	private Vector3 ExceedDir = Vector3.zero;
	void Update () {

	
	}
	void FixedUpdate () {
		if (EnebleSkill )
		{
			UpdateFade();
			
			PosWPrev = PosWCurrent;
			PosWCurrent = transform.position;
			
			PosLPrev = PosLCurrent;
			PosLCurrent = transform.localPosition; 
			
			
			DebugSpeed = ((PosWPrev - PosWCurrent).magnitude / Time.deltaTime ) + "";
			
			LookAt();
			
			// PredictTime is where the parameter should be by elapsed time. CurrentTime is one raw
			// step ahead of the smoothed value, and SmoothDamp over 0.15 s pulls it toward
			// PredictTime, so a late start catches up without a jump.
			PredictTime += Time.deltaTime * FactorTime;
			
			CurrentTime = CurveBlend + Time.deltaTime * FactorTime;
			
			CurveBlend = Mathf.SmoothDamp(CurrentTime,PredictTime,ref SmoothVeloctiy,0.15f, Mathf.Infinity, Time.deltaTime);
			// Up to 0.99 the bullet follows the curve; MoveTowards caps each step at Speed.z *
			// deltaTime, so a large jump in the parameter is spread over several frames.
			if( CurveBlend < 0.99f) {
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, calPos(CurveBlend), Speed.z * Time.deltaTime );
				// Without braces only the DrawRay depends on this test; the OutOfTarget reset runs
				// on every on-curve frame.
				if( (transform.localPosition - PosLCurrent).magnitude < (Speed.z * Time.deltaTime )*0.8f  )
				Debug.DrawRay(transform.position,VectorX.Direction(PosLCurrent ,transform.localPosition),Color.red,3);
				OutOfTarget = false;
			} else {
				// The length of the last frame's step is kept once, as ExceedSpeed, when the
				// bullet first leaves the curve.
				if(!OutOfTarget){
					ExceedSpeed = CalExceedSpeed(PosLCurrent,PosLPrev );
					}
				// Past the end the bullet moves along ExceedDir by a MathX.Lerp between that last
				// step length and Speed.z * deltaTime, weighted by CurveBlend - 0.8 clamped to
				// 0..1. MoveTowards still caps the step at Speed.z * deltaTime.
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, transform.localPosition + ExceedDir *
					MathX.Lerp(
					ExceedSpeed,
					Speed.z * Time.deltaTime, Mathf.Clamp01( CurveBlend - 0.8f )),
					Speed.z * Time.deltaTime );
					OutOfTarget =true;
			}
			spinBullet();
		}
	}
	
	public float CalExceedSpeed(Vector3 current,Vector3 Prev){
		return  Vector3.Distance(current,Prev);
		}
				
	/// <summary>
	/// Direction of the last stretch of the curve, from t = 0.99 to t = 1, used as the heading
	/// after the curve ends.
	/// </summary>
	public Vector3 CalExceedDir(){
		return VectorX.Direction(calPos(0.99f),calPos(1));
		}
		
	/// <summary>
	/// Cubic Bezier with Bernstein weights; t = 0 returns P[0], t = 1 returns P[3], and values
	/// outside 0..1 extrapolate the curve.
	/// </summary>
	public Vector3 calPos(float t)
	{
			return ( 1-t) * (1-t) * (1-t) * P[0] +
			       3 *     (1-t) * (1-t) * t     * P[1] +
			       3 *     (1-t) * t     * t     * P[2] +
			                          t * t * t * P[3]  ;
	}
	
	/// <summary>
	/// Sums chord lengths between samples 0.1 apart, which slightly underestimates a bent curve;
	/// for control points all on a line from (0,0,0) to (0,0,10) the sum is about 10.
	/// </summary>
	public float CalLength(){
		float len=0;
		for( float percent = 0; percent < 1 ; percent+=0.1f)
				{
					len += Vector3.Distance( calPos(percent),calPos(percent+0.1f));
				}
		return len;
	}
	
	/// <summary>
	/// Overwrites the shared P array with a curve from the current position to DefaultTargetPos, so
	/// calling it during flight changes the path FixedUpdate follows. The result is about fifty
	/// world-space points at parameter steps of 0.02.
	/// </summary>
	public Vector3[] SamplePath(){
	P[0] = transform.localPosition;
	P[1] = transform.localPosition + StartDirTan;
	P[2] = DefaultTargetPos + targetDirTan;
	P[3] = DefaultTargetPos;
	List<Vector3> samplePoints = new List<Vector3>();
	
				for( float percent = 0; percent < 1 ; percent+=0.02f)
				{
					samplePoints.Add( transform.parent.TransformPoint(  calPos(percent)));
				}
	return samplePoints.ToArray();
	}
	
	public override void StartSkill (SkillControl.SkillInfo newInfo)
	{
		base.StartSkill (newInfo);
		
		StartPos = transform.localPosition;
		
		// The locked target is converted with the parent's inverse, since P is used in the
		// parent's local space.
		if(info.LockTarget!=null){
			 targetPos = transform.parent.InverseTransformPoint( info.LockTarget.position); 
		}else{
			targetPos = DefaultTargetPos;
		}
		P[0] = StartPos;
		P[1] = StartPos + StartDirTan;
		P[2] = targetPos + targetDirTan;
		P[3] = targetPos;
		
		PW[0] = transform.transform.parent.TransformPoint(P[0]);
		PW[1] = transform.transform.parent.TransformPoint(P[1]);
		PW[2] = transform.transform.parent.TransformPoint(P[2]);
		PW[3] = transform.transform.parent.TransformPoint(P[3]);
		
		// Example: Speed.z 10 and a length of 5 give FactorTime 2 per second and TimeAtTarget 0.5
		// s.
		Distance = CalLength();
		FactorTime = Speed.z / Distance;
		
		
		
		TimeAtTarget = Distance/Speed.z;
		ExceedDir = CalExceedDir();
		
		// Converts the time since the request into the curve fraction already due. A request 0.05
		// s ago with TimeAtTarget 0.5 s gives PredictTime 0.1; a request timestamp later than now
		// is clamped to 0.
		PredictTime = Mathf.Max( ((Time.time - info.reqTimeStampInSec ) / TimeAtTarget) ,0 );
		
		// Places the bullet at the point for the current CurveBlend and seeds both local positions
		// with it, so the first step and the exceed speed do not use a stale position.
		transform.localPosition = calPos(CurveBlend);
		
		PosLCurrent = transform.localPosition; 
		PosLPrev = transform.localPosition; 
		
		
		// Warns when more than a tenth of the curve was already due at start.
		if(PredictTime>0.100f)
		Debug.LogWarning("curve lag "+ PredictTime);
	}
	
	/// <summary>
	/// Rolls the bullet about its own position, around the direction of its last world step, at
	/// SpinSpeed.z turns per second.
	/// </summary>
	public void spinBullet(){
		if(isSpin){
		transform.RotateAround(transform.position, (PosWCurrent-PosWPrev).normalized , SpinSpeed.z * 360 * Time.deltaTime);
		
		}
	}
	
	/// <summary>
	/// Root comes from the SkillControl on the parent. GetComponentsInChildren includes this object
	/// itself, and every found renderer, audio source, animation and particle system goes into the
	/// base-class arrays.
	/// </summary>
	public void PreSetup(){
		Root = transform.parent.GetComponent(typeof(SkillControl)) as SkillControl;
		
		childObj = gameObject.GetComponentsInChildren(typeof(Transform));
		
		var childRenderers = new List<Renderer>();
		var childAudioSources = new List<AudioSource>();
		var childAnimations = new List<Animation>();
		var childParticleSystems = new List<ParticleSystem>();
		
		for(int i=0;i<childObj.Length;i++)
			{
				if((childObj[i] as Transform).GetComponent<Renderer>() )
				childRenderers.Add((childObj[i] as Transform).GetComponent<Renderer>());
				
				if(childObj[i].GetComponent<AudioSource>() )
				childAudioSources.Add(childObj[i].GetComponent<AudioSource>());
				
				if(childObj[i].GetComponent<Animation>() )
				childAnimations.Add(childObj[i].GetComponent<Animation>());
				
				if(childObj[i].GetComponent<ParticleSystem>() )
				childParticleSystems.Add(childObj[i].GetComponent<ParticleSystem>());	
			}
		BulletRenderer = childRenderers.ToArray();
		BulletAudio = childAudioSources.ToArray();
		BulletAnimation = childAnimations.ToArray();
		BulletParticleSystem = childParticleSystems.ToArray();
		
	}
	
	#region skill process creator editor
	
	/// <summary>
	/// Builds a SkillSystem.skillProcess from this bullet and stores it in the static
	/// SkillSystem.PrcTempCopy. With any collider, the first matching type in the order box,
	/// sphere, capsule, mesh sets the shape, and the process becomes a search with one OnAnyHit
	/// event carrying a castDamage action.
	/// </summary>
	[ContextMenu("Copy to SkillSys Editor")]
	void copytoPrcDataTemp(){
		
		SkillSystem.skillProcess tempProcess = new SkillSystem.skillProcess(); 
		
		if(GetComponent<Collider>() ){
			if (GetComponent<BoxCollider>()){
				BoxCollider tempCol = GetComponent(typeof(BoxCollider)) as BoxCollider;
				tempProcess.ColliderType = SkillSystem.skillProcess.cType.Box;
				tempProcess.boxCenter = tempCol.center;
				tempProcess.boxSize = tempCol.size;
			}
			else if (GetComponent<SphereCollider>()) {
				SphereCollider tempCol = GetComponent(typeof(SphereCollider)) as SphereCollider;
				tempProcess.ColliderType = SkillSystem.skillProcess.cType.Sphere;
				tempProcess.sphereCenter = tempCol.center;
				tempProcess.sphereRadius = tempCol.radius;
			}
			else if ( GetComponent<CapsuleCollider>()) {
				CapsuleCollider tempCol =  GetComponent(typeof(CapsuleCollider)) as CapsuleCollider;
				tempProcess.ColliderType = SkillSystem.skillProcess.cType.Capsule;
				tempProcess.capsuleCenter = tempCol.center;
				tempProcess.capsuleDirection = (SkillSystem.skillProcess.capsuleDir) tempCol.direction;
				tempProcess.capsuleHigh = tempCol.height;
				tempProcess.capsuleRadius = tempCol.radius;
			}
			else if ( GetComponent<MeshCollider>()) {
				MeshCollider tempCol =  GetComponent(typeof(MeshCollider)) as MeshCollider;
				tempProcess.ColliderType = SkillSystem.skillProcess.cType.Mesh;
				tempProcess.meshCovex = tempCol.convex;
				tempProcess.meshMesh = tempCol.sharedMesh;
			}
			
			tempProcess.ProcessType = SkillSystem.skillProcess.pType.Search;
			tempProcess.LifeTime = LifeTime.x;
			tempProcess.SearchStart = 0;
			tempProcess.SearchEnd = 1000;
			tempProcess.SearchInterval = 0;
			SkillSystem.skillEvent tempEvent = new SkillSystem.skillEvent();
			tempEvent.EventType = SkillSystem.skillEvent.eType.OnAnyHit;
			SkillSystem.skillAction tempAction = new SkillSystem.skillAction();
			tempAction.ActionType = SkillSystem.skillAction.aType.castDamage;
			tempEvent.Actions.Add(tempAction);
			tempProcess.Events.Add(tempEvent);
		}
		
		
		// Each effect entry becomes a callObj action. Entries with the same StartTime share one
		// OnTime event, found by exact float match; otherwise a new event is added.
		EfxData.ForEach(delegate(SkillControl.SkillEfxData efx) 
		{
			SkillSystem.skillEvent OnTimeEvent = tempProcess.Events.Find(delegate(SkillSystem.skillEvent ev) 
			{
				return ev.EventType == SkillSystem.skillEvent.eType.OnTime && ev.time == efx.StartTime; 
			});
			
			SkillSystem.skillAction tempAction = new SkillSystem.skillAction();
			tempAction.ActionType = SkillSystem.skillAction.aType.callObj;
			tempAction.callObj= efx.Obj;
			tempAction.offSetPosition = efx.position;
			tempAction.offSetRotation = efx.rotation;
			tempAction.offSetScale = efx.scale;
			tempAction.snapGround = efx.SnapGround;
			tempAction.ParentNode = SkillSystem.skillAction.parent.thisProcess;
			// Snap type sets what the offset is relative to; with Follow set, the spawned object
			// is also parented to that same node instead of this process. SnapTransfrom never
			// changes the parent.
			switch(efx.SnapType)
			{
				case SkillControl.SkillEfxData.Snap.StartPoint: 
					tempAction.Relative = SkillSystem.skillAction.offsetType.ProcessRoot;
					if(efx.Follow)
						tempAction.ParentNode = SkillSystem.skillAction.parent.ProcessRoot;
				break;
				case SkillControl.SkillEfxData.Snap.OwnerPoint:
					tempAction.Relative = SkillSystem.skillAction.offsetType.owner;
					if(efx.Follow)
						tempAction.ParentNode = SkillSystem.skillAction.parent.owner;
				break;
				case SkillControl.SkillEfxData.Snap.SnapBone:
					tempAction.Relative = SkillSystem.skillAction.offsetType.ownerBone;
					tempAction.boneSnapOwner = efx.SnapBone;
					if(efx.Follow)
						tempAction.ParentNode = SkillSystem.skillAction.parent.ownerBone;
				break;
				case SkillControl.SkillEfxData.Snap.SnapTransfrom:
					tempAction.Relative = SkillSystem.skillAction.offsetType.thisProcess;
				break;
			}
			
			if (OnTimeEvent != null)
			{
				OnTimeEvent.Actions.Add(tempAction);
			}
			else
			{
				SkillSystem.skillEvent newNnTimeEvent = new SkillSystem.skillEvent();
				newNnTimeEvent.EventType = SkillSystem.skillEvent.eType.OnTime;
				newNnTimeEvent.time = efx.StartTime;
				newNnTimeEvent.Actions.Add(tempAction);
				tempProcess.Events.Add(newNnTimeEvent);
			}
			
		});
		
		// Ids are list indices. Each event's unq ends at twice its action count, since it starts
		// at the count and gains one per action; an event with 3 actions gets unq 6.
		tempProcess.unq = tempProcess.Events.Count;
		for(int i = 0; i < tempProcess.Events.Count; i++)
		{
			tempProcess.Events[i].evtID = i;
			tempProcess.Events[i].unq = tempProcess.Events[i].Actions.Count;
			for(int j = 0; j < tempProcess.Events[i].Actions.Count; j++)
			{
				tempProcess.Events[i].Actions[j].actID = j;
				tempProcess.Events[i].unq += 1;
			}
		}
		SkillSystem.PrcTempCopy = tempProcess;
	}
	
	/// <summary>
	/// Clones this object with no parent and strips this component from the clone, naming the clone
	/// from the parent's name plus a suffix. Insert at index 16 throws if the parent name is
	/// shorter than 16 characters. If neither name pattern matches, the clone keeps the default
	/// Instantiate name.
	/// </summary>
	[ContextMenu("Create SkillSys Obj")]
	void createSysObj(){
		GameObject newObj = GameObject.Instantiate(this.gameObject) as GameObject;
		if(gameObject.transform.parent.gameObject.name.Contains("objEfxCha")){
			newObj.name = gameObject.transform.parent.gameObject.name + "_Cr";
		}else if(gameObject.transform.parent.gameObject.name.Contains("objefx_mon")){
			newObj.name = gameObject.transform.parent.gameObject.name.Insert(16,"x_Cr");
		}
		DestroyImmediate(newObj.GetComponent<SkillBulletCurve>());
		
	}
	
	
	
	#endregion
		
}
