/*
 * Runs an area-of-effect skill body that places itself, sizes its collider from charge and calls
 * AOETrigger on colliders inside its trigger during a timed window. StartSkill resolves size,
 * interval and the delay-shifted window, stamps StartTime and calls snapAOE to place the object.
 * FixedUpdate then opens the window and repeats ApplyAoeDamage on interval ticks. Trigger
 * callbacks keep DetectUnit as the colliders currently inside, which each tick walks, and HitUnit
 * as instance IDs already struck on entry, so entering only triggers once per ID. Two editor
 * context-menu commands export the setup to SkillSystem and clone the object without this
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
  
[AddComponentMenu("BlastBreaker/Skill/AOE")]  //技能系統建立功能表
public class SkillAOE : SkillBullet 
{	
	/// <summary>
	/// Only z is used at runtime; StartSkill overwrites it from x, y and info.ChargeRate on every
	/// cast, so a value typed into z is lost.
	/// </summary>
	public Vector3 AoeSize = Vector3.one;  //生成半徑::x最小  ::y最大  ::z實際(隨充能量取得)
	/// <summary>
	/// As with AoeSize, z is recomputed per cast and is the tick length passed to AoeInterval.Check
	/// in FixedUpdate.
	/// </summary>
	public Vector3 Interval = Vector3.one;  ///傷害間隔  ::x最小  ::y最大  ::z實際(隨充能量取得)
	/// <summary>
	/// Offsets in seconds from StartTime: x opens the damage window, y closes it. StartSkill may
	/// shift both by the cast delay.
	/// </summary>
	public Vector2 AoeTime = new Vector2(0f,1f); //生效時間
	public float StartTime=0f;  //生效開始時間
	/// <summary>
	/// Snapshot of AoeTime taken on the first StartSkill, so each later cast subtracts its delay
	/// from the inspector values rather than from an already-shifted window.
	/// </summary>
	private Vector2? baseAoeTime;
	public IntervalX AoeInterval = new IntervalX(); //傷害間隔刻度
	
	/// <summary>
	/// Colliders currently inside the trigger; each ApplyAoeDamage tick calls AOETrigger on all of
	/// them.
	/// </summary>
	public List<Collider> DetectUnit = new List<Collider>();  //暫時取得的碰撞Unit
	/// <summary>
	/// Instance IDs already hit on entry; the shown code only adds to it.
	/// </summary>
	public List<int> HitUnit = new List<int>();  //曾經被生效的Unit ID
	
	
	/// <summary>
	/// Local offset applied when snapType is snap_Point.
	/// </summary>
	public Vector3 snap_P_pos = Vector3.zero;  //::1. 定點(local)(從AOE本身的local位置偏移..應為起始點也就是 0,0,0)
	/// <summary>
	/// Height above the chosen point where the downward ground raycast starts, so the ray begins
	/// above terrain the point may sit under.
	/// </summary>
	public float snap_G_YposUp = 1.5f;
	public float snap_G_range = 0;  ///  ::ground.. 在 前方某定距 且依地型高度, 或在目標身上 ( 4. snap_Ground_at_Taget 並  定距50最遠). (5) (原來的射擊完後落地引爆不屬於此類型,仍為合理化發射方向而已!).   //::2. 地形 (前方=1,目前= 0:am struggle); Default =-1
	///3. &4, 5. 目標
	///5.範圍  &20160314 改為:  地形 (以起始點,前方 2.5f ~3f) 
	public bool StartAoeDamage = false;
	
	/// <summary>
	/// Key into the owner's unitBonesHash, used only by snap_OwnerBone.
	/// </summary>
	public string snapBone = string.Empty;
	
	public bool lockRotate=true;
	/// <summary>
	/// none is -1, so the remaining members count from 0 in declaration order; a serialized integer
	/// changes meaning if members are reordered.
	/// </summary>
	public enum snapTypes {
		none=-1,
		snap_Point,
		snap_Ground_at_StartPoint,
		/// <summary>
		/// lockTarget
		/// </summary>
		snap_Target,
		snap_Owner,
		snap_Ground_at_Owner,
		snap_Ground_at_Target,
		/// <summary>
		/// 追蹤Owner
		/// </summary>
		snap_OwnerBone
	};
	public snapTypes snapType = snapTypes.none;
	
	/*************************************************************************/
	void Update()
	{
		
		
	}
	/*************************************************************************/
	void FixedUpdate ()
	{
		// Nothing runs until EnebleSkill is set.
		if(EnebleSkill)
		{
			///隨時更新SkillFade
			UpdateFade();
			
			////AoeTime範圍之內
			if(StartAoeDamage==false)
			{
				// Strict comparison: with AoeTime.x = 0 the window opens on the first fixed step
				// after StartTime, not on the same step.
				if(Time.time > StartTime + AoeTime.x)
				{
					StartAoeDamage = true; //AoeTime=x,y之間 開始給傷害
					// An immediate hit on opening only when x is positive. If a cast delay pushed
					// x to zero or below, no hit fires here and the first one waits for an
					// interval tick.
					if(AoeTime.x > 0)
					{ 
						////表示之前都沒有給過傷害
						ApplyAoeDamage() ; //施法主動Attack():: 第一次才會初始化所有給傷害範圍內的Unit
					}
					// Starting the interval clock here makes the first repeat tick come Interval.z
					// after the window opens.
					AoeInterval.lastTime = Time.time;  //開始計算間格傷害時間
				}
			}
			else
			{
				// Ticks stop calling ApplyAoeDamage once Time.time reaches StartTime + AoeTime.y,
				// but spinning and fading continue.
				if(AoeInterval.Check(Time.time,Interval.z))
				{
					/////表示開始給傷害ing
					if(Time.time < StartTime + AoeTime.y)
					{
						ApplyAoeDamage() ; //施法主動Attack()
					}
				}	
			}
			
			// Called from FixedUpdate, so Time.deltaTime inside spinBullet is the fixed step
			// length.
			spinBullet();
		}
		
		
		
		
	}
	
	
	/*************************************************************************/
	/// <summary>
	/// Trigger偵測技能是否發射傷害扣血
	/// </summary>
	/// <param name="c">偵測Unit的Collider.</param>
	public void OnTriggerEnter(Collider c){
		// Public forwarders let other components feed trigger events in through recTriggerEnter
		// and recTriggerExit.
		recTriggerEnter(c);
	}
	
	/*************************************************************************/
	/// <summary>
	/// Trigger偵測技能是否發射傷害扣血
	/// </summary>
	/// <param name="c">偵測Unit的Collider.</param>
	public void OnTriggerExit(Collider c){
		recTriggerExit(c);
	}
	
	/*************************************************************************/
	public void recTriggerEnter(Collider c){
		///類型屬性:: 敵(1) 我(2) 空(3)人(4) 空(5) 物(6) 空(7)寶(8);
		UnitDirector.types BuluUnitType=UnitDirector.types.Character;
		// Team numbers of the skill owner and of the touched unit; a collider without UnitDirector
		// keeps team 0.
		int bulletRoletype = 0;
		int otherRoletype = 0;
		bulletRoletype = info.OwnerDirector.team;
		if(c.GetComponent<UnitDirector>())
			otherRoletype = c.GetComponent<UnitDirector>().team;
		///碰撞Unit::是Character::
		if(c.CompareTag("Player") || c.CompareTag("Character"))
		{
			BuluUnitType=UnitDirector.types.Character;
			// Only the Character/Player branch filters through chkHitCondition; Monster, Creature,
			// Prop and Land colliders skip the team check.
			if(chkHitCondition(info.targetType, info.ownerType, BuluUnitType, bulletRoletype, otherRoletype))
			{
				///如果aoe沒有打到過此對象, 而且aoe有效時間
				if(!HitUnit.Contains(c.GetInstanceID()))
				{
					// Inclusive at both ends, unlike the strict comparisons in FixedUpdate, so a
					// unit entering exactly at the window edge still counts.
					if(Time.time>=StartTime+AoeTime.x&&Time.time<=StartTime+AoeTime.y)
					{
						HitUnit.Add(c.GetInstanceID());  //hitList加入ID
						AOETrigger(c);
					}
				}
				// Tracked regardless of the window, so a unit that entered before the window opens
				// is hit by the later ticks.
				if(!DetectUnit.Contains(c))
				{
					DetectUnit.Add(c);
				}
			}
		}
		///碰撞Unit::是Monster::
		else if(c.CompareTag("Creature")||c.CompareTag("Monster"))
		{
			BuluUnitType=UnitDirector.types.Monster;
			if(!HitUnit.Contains(c.GetInstanceID()))
			{
				if(Time.time>=StartTime+AoeTime.x&&Time.time<=StartTime+AoeTime.y)
				{
					HitUnit.Add(c.GetInstanceID());  //hitList加入ID
					AOETrigger(c);
				}
			}
			if(!DetectUnit.Contains(c))
			{
				DetectUnit.Add(c);
			}
		}
		else if(c.CompareTag("Prop")||c.CompareTag("Land"))
		{
			if(!HitUnit.Contains(c.GetInstanceID()))
			{
				if(Time.time>=StartTime+AoeTime.x&&Time.time<=StartTime+AoeTime.y)
				{
					HitUnit.Add(c.GetInstanceID());  //hitList加入ID
				
					AOETrigger(c);
				}
			}
			if(!DetectUnit.Contains(c))
			{
				
				DetectUnit.Add(c);
			}
		}
		
	}//End recTriggerEnter()
	/*************************************************************************/
	public void recTriggerExit(Collider c){
		// Removal only; HitUnit is untouched, so a unit that leaves and re-enters is not hit again
		// on entry.
		if(DetectUnit.Contains(c))
		{
			DetectUnit.Remove(c);
		}
	
	}
	/*************************************************************************/
	/// <summary>
	/// 清除物件已經被消滅的空Collider
	/// </summary>
	public void DetectUnitClearNull(){
		
		if(DetectUnit.Contains(null))
		{
			DetectUnit.RemoveAll(
				delegate(Collider none)
				{
					// Unity overloads == so a destroyed Collider compares equal to null; this
					// drops colliders destroyed while still listed.
					return none == null;
				}
			);
		}
	}
	/*************************************************************************/
	/// <summary>
	/// 啟動特效
	/// </summary>
	/// <param name="newInfo">新技能訊息.</param>
	public override void StartSkill(SkillControl.SkillInfo newInfo){
		
		// Set before base.StartSkill so the base setup already sees the aura mode.
		isAoeAura = true;  ///當作AOE生效, 而非射擊AOE生效 
		
		base.StartSkill(newInfo);//執行基礎SkillBullet的快照
		
		//智能定義AOE size interval
		AoeSize.z = MathX.Lerp(AoeSize.x,AoeSize.y,info.ChargeRate);//考慮極值後,算出AoeSize的實質大小
		Interval.z = MathX.Lerp(Interval.x,Interval.y,info.ChargeRate);//考慮極值後,算出Interval的實質大小
		
		// Example: inspector AoeTime (0.5, 2). A cast with DelayTime 0.3 yields (0.2, 1.7); a
		// later cast with DelayTime 0 restores (0.5, 2).
		if(baseAoeTime==null)
			baseAoeTime = AoeTime;
		AoeTime = baseAoeTime.Value;
		if(newInfo.DelayTime>0)
		{
			// The delay moves the window earlier relative to StartTime. This edits the serialized
			// field itself, starting each call from the values it held before the first cast.
			AoeTime.x -= newInfo.DelayTime;
			AoeTime.y -= newInfo.DelayTime;
		}
		
		// Clearing before StartTime is stamped keeps destroyed colliders from the previous use out
		// of the first tick.
		DetectUnitClearNull();  //清除前次使用SkillAoe遺留的空Collider
		
		StartTime = Time.time;  //標記生效時間起點
		
		// Runs before snapAOE, so the collider has its charged size at the final position.
		ResizeCollinder(AoeSize.z);  //AoeSize實質=>真實Size
		
		
		///1. 定點(local)(從AOE本身的local位置偏移..應為起始點也就是 0,0,0)
		///2. 地形 (前方=1,目前= 0:am struggle); Default =-1
		///3. &4. 目標
		///5.範圍   &20160314 改為:  地形 (以起始點,前方 2.5f ~3f) 
		snapAOE();
		
		
		
	}

	/// <summary>
	/// 範圍技能定義snapping行為
	/// 1. 定點(local)(從AOE本身的local位置偏移..應為起始點也就是 0,0,0)
	/// 2. 地形 (前方=1,目前= 0:am struggle); Default =-1
	/// 3. &4. 目標
	/// 5.範圍   &20160314 改為:  地形 (以起始點,前方 2.5f ~3f) 
	/// </summary>
	public void snapAOE(){
		
		// Ray origin for the ground cases: forward by snap_G_range and up by snap_G_YposUp. With
		// position (0,0,0), forward +z, range 2 and height 1.5, the cast starts at (0,1.5,2).
		Vector3 ray=Vector3.zero;
		
		switch(snapType)
		{
			//1. 定點
			case snapTypes.snap_Point:
			// Sets the local, not world, position, so the result depends on the parent transform.
			transform.localPosition = snap_P_pos;
			break;
			
			case snapTypes.snap_Ground_at_StartPoint://技能開始的座標
			//2. 地形
			ray = transform.position+transform.forward*snap_G_range+Vector3.up*snap_G_YposUp;
			RaycastHit raycastHit;
			int self_layerMask = LayerMaskX.solid();
			// Infinite-length downward cast against the LayerMaskX.solid() layers; the hit point
			// becomes the AOE position.
			if (Physics.Raycast (ray, Vector3.down, out raycastHit, Mathf.Infinity, self_layerMask)) {
				transform.position=raycastHit.point;
			}else{
				// On a miss the AOE drops 10000 units below its current position, not below the
				// ray origin.
				transform.position=transform.position+Vector3.down*10000;
			}
			break;
			
			case snapTypes.snap_Target:
			//3. 目標 
			if(info.LockTarget!=null)
				transform.position=info.LockTarget.position;
			break; 
			
			// With a locked target the ray uses the target's position and forward. Without one it
			// falls back to the same cast as snap_Ground_at_StartPoint.
			case snapTypes.snap_Ground_at_Target:
			//4. 目標
			if(info.LockTarget!=null)
			{
				ray = info.LockTarget.position+info.LockTarget.forward*snap_G_range+Vector3.up*snap_G_YposUp;
				
				int target_wrd_layerMask = LayerMaskX.solid();
				if (Physics.Raycast (ray, Vector3.down, out raycastHit, Mathf.Infinity, target_wrd_layerMask)) {
					transform.position=raycastHit.point;
				}else{
					transform.position=transform.position+Vector3.down*10000;
				}
			}
			else
			{
				//無鎖定目標時
				ray = transform.position+transform.forward*snap_G_range+Vector3.up*snap_G_YposUp;
				
				int self_layerMask1 = LayerMaskX.solid();
				if (Physics.Raycast (ray, Vector3.down, out raycastHit, Mathf.Infinity, self_layerMask1)) {
					transform.position=raycastHit.point;
				}else{
					transform.position=transform.position+Vector3.down*10000;
				}
			}
			break; 
			
			//channle
			case snapTypes.snap_Owner:
			///5. (Me) 固定點 (這個AOE InitPos是Me的位置); 使用本地座標, 設定為0.0.0
			if(info.OwnerNode!=null)
				transform.position=info.OwnerNode.position;
			break;
			case snapTypes.snap_OwnerBone:
			///5. (Me) 目標Bone
			if(info.OwnerNode!=null)
			{
				UnitDirector unitD = info.OwnerNode.GetComponent<UnitDirector>();
				// Two lookups: snapBone gives an index through unitBonesHash, and that index
				// selects the Transform in unitBones.
				transform.position=unitD.unitBones[unitD.unitBonesHash[snapBone]].position;
			}
			break;
			
			// Moves onto the owner first, so the ray offset uses the owner's position but this
			// object's own forward.
			case snapTypes.snap_Ground_at_Owner:
			///5. (Me) 固定點 (這個AOE InitPos是Me的位置); 使用本地座標, 設定為0.0.0
			if(info.OwnerNode!=null)
			{
				transform.position=info.OwnerNode.position;
				
				ray = transform.position+transform.forward*snap_G_range+Vector3.up*snap_G_YposUp;
				RaycastHit raycastHitSelf;
				
				int owner_layerMask = LayerMaskX.solid();
				if (Physics.Raycast (ray, Vector3.down, out raycastHitSelf, Mathf.Infinity, owner_layerMask)) {
					transform.position=raycastHitSelf.point;
				}else{
					transform.position=transform.position+Vector3.down*10000;
				}
			}
			break;
			default:
			break;
		}
	}
	
	/*************************************************************************/
	public void spinBullet(){
		// SpinSpeed.z is in turns per second. Example: z = 0.5 with a 0.02 s fixed step gives 3.6
		// degrees per step, 180 degrees per second.
		if(isSpin)
		 transform.RotateAround(transform.position, Vector3.up,SpinSpeed.z*360*Time.deltaTime);
	}
		
	/*************************************************************************/
	/// <summary>
	/// AOE攻擊
	/// </summary>
	public void ApplyAoeDamage(){

		// Clears destroyed colliders first; the null test inside the loop guards anything
		// destroyed since.
		DetectUnitClearNull();  //清除空Collider
		
		DetectUnit.ForEach(delegate(Collider c)
		{
			if(c!=null)
				AOETrigger(c);
		}
		);
		
		// Restamping here measures each interval from the most recent damage call, including the
		// opening hit from FixedUpdate.
		AoeInterval.lastTime = Time.time;
		
		

	}
	
	
	
	/*************************************************************************/
	public void PreSetup(){
		
		
		// Needs a parent; the cast leaves Root null when the parent has no SkillControl.
		Root = transform.parent.GetComponent(typeof(SkillControl)) as SkillControl;

		// GetComponentsInChildren includes this object's own Transform, so components on the AOE
		// root are collected too.
		childObj = gameObject.GetComponentsInChildren(typeof(Transform));
		
		var tempRenderer = new List<Renderer>();
		var tempAudio = new List<AudioSource>();
		var tempAnimation = new List<Animation>();
		var tempParticleSystem = new List<ParticleSystem>();
		
		// Rebuilt from scratch, so repeated calls do not accumulate entries.
		TintData = new List<EffectAuraTint>();

		for (int i=0; i<(childObj.Length); i++)
		{
			if(((childObj[i] as Transform).GetComponent<Renderer>()))
				tempRenderer.Add((childObj[i] as Transform).GetComponent<Renderer>());
			if(childObj[i].GetComponent<AudioSource>())
				tempAudio.Add(childObj[i].GetComponent<AudioSource>());
			if(childObj[i].GetComponent<Animation>())
				tempAnimation.Add(childObj[i].GetComponent<Animation>());
			if(childObj[i].GetComponent<ParticleSystem>())
				tempParticleSystem.Add(childObj[i].GetComponent<ParticleSystem>());
			
			if(childObj[i].GetComponent<EffectAuraTint>())
				TintData.Add(childObj[i].GetComponent<EffectAuraTint>());
			
		}
		
		BulletRenderer = tempRenderer.ToArray();
		BulletAudio = tempAudio.ToArray();
		BulletAnimation = tempAnimation.ToArray();
		BulletParticleSystem = tempParticleSystem.ToArray();
	}
	/*************************************************************************/
	
	void recReaction_PropLocal(PropDamageControl propTarget){
		StartCoroutine(returnPropReact(propTarget));
	}
	
	/*************************************************************************/
	
	IEnumerator returnPropReact(PropDamageControl propTarget){
		// Delays the prop reaction until the window start offset, counted from the coroutine's
		// start rather than from StartTime.
		yield return new WaitForSeconds(AoeTime.x);
		propTarget.recApplyDamage(transform);
	}
	
	/*************************************************************************/
	[ContextMenu ("Copy to SkillSys Editor(aoe)")]
	void copytoPrcDataTemp(){
		
		var tempPrc = new SkillSystem.skillProcess();
		
		//////////PRC///////////////////////////////////////
		if(GetComponent<Collider>())
		{
			// Checks Box, Sphere, Capsule, Mesh in that order; only the first matching collider
			// type is exported.
			if(GetComponent<BoxCollider>())
			{
				var tempBoxC = GetComponent<BoxCollider>();
				tempPrc.ColliderType = SkillSystem.skillProcess.cType.Box;
				tempPrc.boxCenter = tempBoxC.center;
				tempPrc.boxSize = tempBoxC.size;
			}
			else if(GetComponent<SphereCollider>())
			{
				var tempSphereC = GetComponent<SphereCollider>();
				tempPrc.ColliderType = SkillSystem.skillProcess.cType.Sphere;
				tempPrc.sphereCenter = tempSphereC.center;
				tempPrc.sphereRadius = tempSphereC.radius;
			}
			else if(GetComponent<CapsuleCollider>())
			{
				var tempCapsuleC = GetComponent<CapsuleCollider>();
				tempPrc.ColliderType = SkillSystem.skillProcess.cType.Capsule;
				tempPrc.capsuleCenter = tempCapsuleC.center;
				tempPrc.capsuleDirection = (SkillSystem.skillProcess.capsuleDir)tempCapsuleC.direction;
				tempPrc.capsuleHigh = tempCapsuleC.height;
				tempPrc.capsuleRadius = tempCapsuleC.radius;
			}
			else if(GetComponent<MeshCollider>())
			{
				var tempMeshC = GetComponent<MeshCollider>();
				tempPrc.ColliderType = SkillSystem.skillProcess.cType.Mesh;
				tempPrc.meshCovex = tempMeshC.convex;
				tempPrc.meshMesh = tempMeshC.sharedMesh;
			}
			
			
			// Maps the AOE timing onto a search process. The interval uses x, the uncharged value,
			// not the runtime z.
			tempPrc.ProcessType = SkillSystem.skillProcess.pType.Search;
			tempPrc.LifeTime = LifeTime.x;
			tempPrc.SearchStart = AoeTime.x;
			tempPrc.SearchEnd = AoeTime.y;
			tempPrc.SearchInterval = Interval.x;
		
			
			// Every exported process gets one OnAnyHit event with a castDamage action, unless no
			// collider exists, in which case only effect events are built.
			var eventDamage = new SkillSystem.skillEvent();
			eventDamage.EventType = SkillSystem.skillEvent.eType.OnAnyHit;
			var actionDamage = new SkillSystem.skillAction();
			actionDamage.ActionType = SkillSystem.skillAction.aType.castDamage;
			eventDamage.Actions.Add(actionDamage);
			
			tempPrc.Events.Add(eventDamage);
			
		}
		//*********************************************************//
		////////////EFX to Event/////////////////////////////
		EfxData.ForEach(delegate(SkillControl.SkillEfxData efx){
			
			//有沒有EVENT
			var tempEvent = tempPrc.Events.Find(ev=>(ev.EventType==SkillSystem.skillEvent.eType.OnTime)&&(ev.startTime==efx.StartTime));
			
			//create efx action
			var tempAction = new SkillSystem.skillAction();
			tempAction.ActionType = SkillSystem.skillAction.aType.callObj;
			tempAction.callObj = efx.Obj;
			tempAction.offSetPosition = efx.position;
			tempAction.offSetRotation = efx.rotation;
			tempAction.offSetScale = efx.scale;
			tempAction.snapGround = efx.SnapGround;
			// Default parent for every effect action; the snap cases below change it only when
			// efx.Follow is set.
			tempAction.ParentNode = SkillSystem.skillAction.parent.thisProcess;
			
			switch(efx.SnapType)
			{
			//回到CastTransform的位置.... (角色)
			case SkillControl.SkillEfxData.Snap.StartPoint:
				tempAction.Relative = SkillSystem.skillAction.offsetType.ProcessRoot;
				if(efx.Follow)
					tempAction.ParentNode = SkillSystem.skillAction.parent.ProcessRoot;
				break;
			//回到 Center(公用標準設定點) 的位置.... (角色)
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
			default: break;
			}
			
			if(tempEvent!=null)
			{
				tempEvent.Actions.Add(tempAction);
			}
			else
			{
				var newEvent = new SkillSystem.skillEvent();
				newEvent.EventType = SkillSystem.skillEvent.eType.OnTime;
				newEvent.time = efx.StartTime;
				newEvent.Actions.Add(tempAction);

				tempPrc.Events.Add(newEvent);
			}
			
			
	
		});
		//*********************************************************//
		tempPrc.unq = tempPrc.Events.Count;
		// Renumbers events and actions by their list index so IDs are contiguous from 0.
		for(int i=0;i<tempPrc.Events.Count;i++)
		{
			tempPrc.Events[i].evtID = i;
			tempPrc.Events[i].unq = tempPrc.Events[i].Actions.Count;
			
			for(int k=0;k<tempPrc.Events[i].Actions.Count;k++)
			{
				tempPrc.Events[i].Actions[k].actID = k;
				tempPrc.Events[i].unq++;
			}
			
		}
		
		//*************************************************************
		SkillSystem.PrcTempCopy = tempPrc;
	}
	
	
	/// <summary>
	/// Editor helper: clones this object, renames it from the parent's name and removes SkillAOE
	/// from the clone.
	/// </summary>
	[ContextMenu ("Create SkillSys Obj")]
	void createSysObj(){
		var obj = Instantiate(gameObject);
		if(gameObject.transform.parent.gameObject.name.Contains("objEfxCha"))
		{
			//<objefx_545x_B001_mon.prefab>   <objEfxCha545_B026> 
			obj.name = gameObject.transform.parent.gameObject.name+"_Ae";
		}
		else if(gameObject.transform.parent.gameObject.name.Contains("objefx_mon"))
		{
			//<objefx_545x_B001_mon.prefab>   <objEfxCha545_B026> 
			obj.name = gameObject.transform.parent.gameObject.name.Insert(16,"x_Ae");
		}
		// DestroyImmediate is used because this runs from a context menu, where deferred Destroy
		// would not complete in edit mode.
		DestroyImmediate(obj.GetComponent<SkillAOE>());
	}
	
}
