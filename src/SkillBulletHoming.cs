/*
 * Steers a rigidbody bullet toward LockTargetTranform by turning its velocity toward the target
 * each physics step, with speed changed by an acceleration and clamped to ClampSpeed. StartSkill
 * picks the acceleration, turn factor and number of homing passes from the charge rate, then
 * launches the bullet along forward. calHomingPos, run from FixedUpdate, switches between homing
 * and straight flight depending on whether the bullet is near its start point or near the target.
 * It spends one pass each time the bullet reaches the target while homing. The remaining methods
 * collect child components and export or clone the bullet for the SkillSystem editor.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
 
[AddComponentMenu("BlastBreaker/Skill/Bullet Homing")]
public class SkillBulletHoming : SkillBullet {
	public Transform LockTargetTranform; 
	
	/// <summary>
	/// Accelerations used near the target or near the launch point, in place of Acceleration.z.
	/// </summary>
	public float AccelerationWhenNearTarget; 
	public float AccelerationWhenNearStart ; 
	
	/// <summary>
	/// x and y are the accelerations at zero and full charge; z is the one chosen in StartSkill.
	/// homingFacter and HomingAmountCharge use the same x/y/z layout.
	/// </summary>
	public Vector3 Acceleration = Vector3.zero;
	/// <summary>
	/// Minimum and maximum speed, applied after every acceleration step.
	/// </summary>
	public Vector2 ClampSpeed = Vector2.zero;
	
	public Vector3 StartPosition = Vector3.zero;
	
	public Vector3 homingFacter = Vector3.zero;
	
	/// <summary>
	/// Distances passed to VectorX.stayInRange for the near-target and near-start tests.
	/// </summary>
	private float unTrackWhenNearTarget = 1.5f;
	private float unTrackWhenNearStart = 1.5f;
	
	/// <summary>
	/// Unit vector from the bullet to the target, refreshed each step while a target is set.
	/// </summary>
	public Vector3 TrackDirection = Vector3.zero;
	
	public Vector3 HomingAmountCharge = Vector3.zero;
	/// <summary>
	/// Remaining homing passes; one is spent on each arrival near the target while homing.
	/// </summary>
	public int HomingAmount = 1;
	
	/// <summary>
	/// isHoming and isHomingPrev detect the frame on which homing stops near the target. isStart
	/// stays true until the bullet first homes or reaches the target.
	/// </summary>
	private bool isHoming =true;
	private bool isHomingPrev =true;
	private bool isStart =true;
	
	void FixedUpdate () {
		if (EnebleSkill )
		{
			UpdateFade();
			
			PosWPrev = PosWCurrent;
			PosWCurrent = transform.position;
			
			DebugSpeed = ((PosWPrev - PosWCurrent).magnitude / Time.deltaTime ) + "";
			
			calHomingPos();
			LookAt();
			spinBullet();
		}
	}
	
	public override void StartSkill (SkillControl.SkillInfo newInfo)
	{
		base.StartSkill (newInfo);
		
		StartPosition = transform.position;
		 
		Acceleration.z = MathX.Lerp(Acceleration.x,Acceleration.y, info.ChargeRate );
		
		homingFacter.z = MathX.Lerp(homingFacter.x,homingFacter.y, info.ChargeRate );
		// Floored, so a lerped 2.7 gives two passes.
		HomingAmount = (int)Mathf.Floor(MathX.Lerp(HomingAmountCharge.x,HomingAmountCharge.y, info.ChargeRate ));
		
		
		// Launch velocity; later steps change only its direction and length.
		GetComponent<Rigidbody>().velocity = transform.forward* Speed.z;
	}
	
	/// <summary>
	/// Speed grows by acceleration times deltaTime, then is clamped. Vector3.Lerp clamps its weight
	/// to 0..1, so with deltaTime 0.02, Factor 2 and speed 10 the heading moves 40% toward the
	/// target each step. The lerped vector is not renormalised, so during a sharp turn the velocity
	/// is shorter than Speed.z.
	/// </summary>
	void MoveHoming(float newAcceleration,float Factor){
		if( LockTargetTranform != null )
		{
			Speed.z += newAcceleration  * Time.deltaTime;
			Speed.z = Mathf.Clamp(Speed.z, ClampSpeed.x, ClampSpeed.y );
			
			GetComponent<Rigidbody>().velocity = Vector3.Lerp( Vector3.Normalize( GetComponent<Rigidbody>().velocity ) , TrackDirection,Time.deltaTime * Factor * (Speed.z) ) * Speed.z;
		}else
		{
			MoveNormal(newAcceleration);
		}
	}
	
	/// <summary>
	/// Keeps the current heading and sets its length to the clamped speed; a zero velocity stays
	/// zero, because Vector3.Normalize returns zero for it.
	/// </summary>
	void MoveNormal(float newAcceleration){
			Speed.z += newAcceleration  * Time.deltaTime;
			Speed.z = Mathf.Clamp(Speed.z, ClampSpeed.x, ClampSpeed.y );
			GetComponent<Rigidbody>().velocity = Vector3.Normalize( GetComponent<Rigidbody>().velocity) * Speed.z;
		
	}
	
	void calHomingPos()
	{
		// The zones are checked in order, near target first, so the near-target rules win when
		// both ranges overlap.
		if( LockTargetTranform != null )
		{
			TrackDirection = Vector3.Normalize(LockTargetTranform.position - transform.position );
			
			
			isHomingPrev = isHoming;
			
			
			
			
			if(VectorX.stayInRange(LockTargetTranform.position , transform.position , unTrackWhenNearTarget))
			{
				isStart = false;
				isHoming = false;
				
				
				
				// On the first frame of arriving while homing, a pass is spent. If any passes
				// remain, one more homing step runs with a stronger factor: below 1 it is lerped
				// toward just above 1, otherwise it is multiplied by 1.5. When this spends the
				// last pass, no move runs that frame and the velocity is left unchanged.
				if(isHomingPrev != isHoming)
				{
					
					HomingAmount--;
					
					if( HomingAmount > 0){
					
						if(homingFacter.z < 1){
						
							MoveHoming(Acceleration.z, MathX.Lerp(homingFacter.z ,1  + homingFacter.z * 0.05f  ,0.5f ) );
						}else {
							MoveHoming(Acceleration.z, homingFacter.z * 1.5f);
						}
						
					
					}
				
				}else{
					
					// Later frames inside the target zone fly straight with
					// AccelerationWhenNearTarget.
					MoveNormal(AccelerationWhenNearTarget);
				}
				
		}else if(VectorX.stayInRange(StartPosition , transform.position , unTrackWhenNearStart))
		{
			// Right after launch the bullet flies straight out of the start zone; if it comes back
			// later, it homes as usual.
			if(isStart){
					isHoming = false;
					
					MoveNormal(AccelerationWhenNearStart);
				}else{
					isHoming = true;
				
					MoveHoming(Acceleration.z, homingFacter.z);
				}
		}else{
			
			// Outside both zones the bullet homes while passes remain; otherwise it flies straight
			// with the charged acceleration.
			if(HomingAmount > 0){
				isHoming = true;
				isStart = false;
				MoveHoming(Acceleration.z, homingFacter.z);
				
			}else{
				isStart = false;
				isHoming = false;
				MoveNormal(Acceleration.z);
				}
			}
		}else{
			// Without a target the bullet flies straight with the charged acceleration.
			MoveNormal(Acceleration.z);}
	}
	
	/// <summary>
	/// Rolls the bullet around its last world-step direction at SpinSpeed.z turns per second.
	/// </summary>
	public void spinBullet(){
		if(isSpin){
		transform.RotateAround(transform.position, (PosWCurrent-PosWPrev).normalized , SpinSpeed.z * 360 * Time.deltaTime);
		
		}
	}
	
	#region skill process creator editor
	
	/// <summary>
	/// Root comes from the parent's SkillControl; renderers, audio sources, animations and particle
	/// systems on this object and its children are collected into the base-class arrays.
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
	
	/// <summary>
	/// Exports into SkillSystem.PrcTempCopy: the collider shape and an OnAnyHit castDamage event
	/// when a collider exists, then the effect entries grouped into OnTime events by exact
	/// StartTime.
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
			// Follow reparents the spawned effect to the node its offset is relative to;
			// SnapTransfrom keeps it on this process.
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
		
		// Event unq ends at twice the event's action count; process unq is the event count.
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
	/// Clones this object with no parent, removes this component from the clone and names it from
	/// the parent with an _Hm suffix. Insert at 16 throws for parent names shorter than 16
	/// characters.
	/// </summary>
	[ContextMenu("Create SkillSys Obj")]
	void createSysObj(){
		GameObject newObj = GameObject.Instantiate(this.gameObject) as GameObject;
		if(gameObject.transform.parent.gameObject.name.Contains("objEfxCha")){
			newObj.name = gameObject.transform.parent.gameObject.name + "_Hm";
		}else if(gameObject.transform.parent.gameObject.name.Contains("objefx_mon")){
			newObj.name = gameObject.transform.parent.gameObject.name.Insert(16,"x_Hm");
		}
		DestroyImmediate(newObj.GetComponent<SkillBulletHoming>());
		
	}
	
	#endregion
}
