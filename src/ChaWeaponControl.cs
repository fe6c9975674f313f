/*
 * Makes a weapon or hand collider a damage source. Update switches the rigidbody's collision
 * detection on and off with the current clip's damage trigger and counts each new swing in
 * subDamageHit. A trigger hit during an action sends the target a reaction message tagged with a
 * fresh callbackId. The reply becomes damage on the director only if it carries that same id and
 * the owner is the player or a mercenary. rigid is fetched in Start, so Update and
 * ResetSubDamageHit need a Rigidbody on this object.
 */
using UnityEngine;
using System;

//---------------------------------------------------------------------

[AddComponentMenu ("BlastBreaker/Unit/Character/Weapon Control")]
public class ChaWeaponControl:MonoBehaviour{
	public ChaDirector chaDirector;
	/// <summary>
	/// Raised on every message sent, so replies carrying an older id are ignored.
	/// </summary>
	int callbackId=0;
	public Weapon.grabTypes grabType=Weapon.grabTypes.Empty;
	public bool applyDamage=false;
	public GameObject frontControlObj;
	/// <summary>
	/// Starts at -1 and rises on each rising edge of the damage trigger, so the first swing reports
	/// 0 and the second 1.
	/// </summary>
	public int subDamageHit=-1;
	Rigidbody rigid;

	//Began
	void Start(){
		rigid=GetComponent<Rigidbody>();
	}
	//-----------------------------------------
	void Update(){
		if(chaDirector.isReady){
			// Grab type Empty follows the right-hand trigger and LeftHand the left; any other grab
			// type leaves detection untouched.
			if(grabType==Weapon.grabTypes.Empty){
				if(applyDamage){
					bool clipDetect=chaDirector.chaAnimation.getClipRDamageTrigger();
					if(rigid.detectCollisions!=clipDetect){
						if(clipDetect){subDamageHit+=1;}
						rigid.detectCollisions=clipDetect;
					}
				}
			}else if(grabType==Weapon.grabTypes.LeftHand&&applyDamage){
				bool clipDetect=chaDirector.chaAnimation.getClipLDamageTrigger();
				if(rigid.detectCollisions!=clipDetect){
					if(clipDetect){subDamageHit+=1;}
					rigid.detectCollisions=clipDetect;
				}
			}
		}
	}

	//Collision Enter
	void OnTriggerEnter(Collider targetCollider){TriggerEnter(targetCollider);}
	//-----------------------------------------
	void recTriggerEnter(Collider targetCollider){
	}//-----------------------------------------
	public void ResetSubDamageHit(){
		subDamageHit=-1;
		if(applyDamage){rigid.detectCollisions=false;}
	}//-----------------------------------------
	void TriggerEnter(Collider targetCollider){
		// Targets whose instance id is already in damageControlList are skipped.
		if(!chaDirector.damageControlList.Contains(targetCollider.gameObject.GetInstanceID())&&applyDamage&&chaDirector.isActing){
			if(targetCollider.CompareTag("Monster")||targetCollider.CompareTag("Creature")){
				callbackId+=1;
				targetCollider.SendMessage("recReaction_Unit",new Action.ReactionInfo(callbackId,chaDirector.transform,transform,targetCollider.transform,true,0,targetCollider.gameObject.GetInstanceID(),CollisionFlags.None,true,subDamageHit),SendMessageOptions.DontRequireReceiver);
			}else if(targetCollider.CompareTag("Prop")){
				callbackId+=1;
				targetCollider.SendMessage("recReaction_Prop",new Action.ReactionInfo(callbackId,chaDirector.transform,transform,targetCollider.transform,true,0,targetCollider.gameObject.GetInstanceID(),CollisionFlags.None,true,subDamageHit),SendMessageOptions.DontRequireReceiver);
			}else if(targetCollider.CompareTag("Player")||targetCollider.CompareTag("Character")){
				// Characters are hit only if they carry a ChaDirector on a different team.
				if(targetCollider.GetComponent<ChaDirector>()!=null&&targetCollider.GetComponent<ChaDirector>().team!=chaDirector.team){
				DebugX.Log("Hit Character Tag:"+targetCollider.tag+" Team:"+targetCollider.GetComponent<ChaDirector>().team);
					callbackId+=1;
					targetCollider.SendMessage("recReaction_Unit",new Action.ReactionInfo(callbackId,chaDirector.transform,transform,targetCollider.transform,true,0,targetCollider.gameObject.GetInstanceID(),CollisionFlags.None,true,subDamageHit),SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	//Reaction Return
	void recReaction_UnitBack(Action.ReactionInfo reactInfo){
		if(reactInfo.callbackId==callbackId){
			if(chaDirector.isPlayer||chaDirector.isMercenary){
				chaDirector.actApplyDamage(reactInfo.reactorNode.GetComponent<Collider>(),reactInfo.damageApply,reactInfo.damageOnPartIndex,reactInfo.damageOnPartInstanceID,reactInfo.reactorCollisionFlag,reactInfo.hit);
			}
		}
	}
	void recReaction_PropBack(Action.ReactionInfo reactInfo){
		if(reactInfo.callbackId==callbackId){
			if(chaDirector.isPlayer||chaDirector.isMercenary){
				chaDirector.actApplyDamage(reactInfo.reactorNode.GetComponent<Collider>(),reactInfo.damageApply,reactInfo.damageOnPartIndex,reactInfo.damageOnPartInstanceID,reactInfo.reactorCollisionFlag,reactInfo.hit);
			}
		}
	}
	//-----------------------------------------
	public void createDamageTrigger(Vector3 triggerCenter,float triggerRadius,float triggerHeight){
		CapsuleCollider hurtCollider=transform.gameObject.AddComponent(typeof(CapsuleCollider))as CapsuleCollider;
		hurtCollider.isTrigger=true;
		hurtCollider.center=triggerCenter;
		hurtCollider.radius=triggerRadius;
		hurtCollider.height=triggerHeight;
		// Direction 2 lays the capsule along the local Z axis; each call adds another collider.
		hurtCollider.direction=2;
	}

	//Local Control
	void recReaction_PropLocal(PropDamageControl propTarget){
		// Props take local damage only while the owner is acting.
		if(chaDirector.isActing){
			propTarget.recApplyDamage(transform);
		}
	}
}
