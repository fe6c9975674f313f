/*
 * Turns a monster weapon's trigger into hits. After the director is ready, each frame sets the
 * rigidbody's collision detection from the director's right- or left-hand damage trigger, chosen
 * by grabType. While the director is acting or charging, touching a player, character or prop
 * sends it a ReactionInfo carrying a fresh callbackId. The reply comes back through
 * recReaction_UnitBack or recReaction_PropBack. A matching reply applies damage through the
 * director and updates both the overall and the per-attack hit counts, and a reaction fires when
 * the per-attack count equals the action's Reaction_OnHit. Start also makes the weapon ignore the
 * director's extended damage triggers.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Unit/Monster/WeaponControl")]
public class MonWeaponControl : MonoBehaviour
{
	public MonDirector monDirector;
	public Weapon.grabTypes grabType = Weapon.grabTypes.Empty;
	int callbackId;
	Rigidbody myRigidbody;
	int targetInstID;


	void Start()
	{
		// The Rigidbody must be present, because Update writes to it every ready frame.
		myRigidbody = GetComponent<Rigidbody>() as Rigidbody;
		IgnorSelfCollider();
	}
	
	
	void Update()
	{
		if( monDirector.isReady )
		{
			if( grabType == Weapon.grabTypes.Empty )
			{
				// Empty uses the right-hand flag. Any grabType other than Empty or LeftHand leaves
				// detectCollisions unchanged.
				myRigidbody.detectCollisions = monDirector.getClipRDamageTrigger();
			}
			else if( grabType == Weapon.grabTypes.LeftHand )
			{
				myRigidbody.detectCollisions = monDirector.getClipLDamageTrigger();
			}
		}
	}


	void OnTriggerEnter( Collider targetCollider )
	{
		if( monDirector.isActing || monDirector.isCharging )
		{
			targetInstID = targetCollider.gameObject.GetInstanceID();
			if( targetCollider.CompareTag("Player") || targetCollider.CompareTag("Character") )
			{
				// Units already in damageControlList are skipped. Props have no such check.
				if( monDirector.damageControlList.Contains( targetInstID ) == false )
				{
					// callbackId goes up with each message sent, so a reply is applied only if it
					// answers the latest message. An older reply arriving after a newer send is
					// dropped.
					callbackId++;
					targetCollider.SendMessage( "recReaction_Unit" , new Action.ReactionInfo(
						callbackId,
						monDirector.transform,
						transform,
						targetCollider.transform,
						true,
						0,
						targetInstID,
						CollisionFlags.None,
						true,
						-1
					) , SendMessageOptions.DontRequireReceiver );
				}
			}
			else if( targetCollider.CompareTag("Prop") )
			{
				callbackId++;
				targetCollider.SendMessage( "recReaction_Prop" , new Action.ReactionInfo(
					callbackId,
					monDirector.transform,
					transform,
					targetCollider.transform,
					true,
					0,
					targetInstID,
					CollisionFlags.None,
					true,
					-1
				) , SendMessageOptions.DontRequireReceiver );
			}
		}
	}


	void recReaction_UnitBack( Action.ReactionInfo reactInfo )
	{
		if( reactInfo.callbackId == callbackId )
		{
			monDirector.atkApplyDamage( reactInfo.reactorNode.GetComponent<Collider>() , reactInfo.damageApply , reactInfo );
			monDirector.monStats.DoAHit = true;
			
			// Hits within one second of the last build a combo count; a longer gap starts over at
			// 1.
			if( ( Time.time - monDirector.monStats.DoHitLastTime ) <= 1f )
			{
				monDirector.monStats.DoHitCount ++ ;
				monDirector.monStats.DoHitLastTime = Time.time;
			}
			else
			{
				monDirector.monStats.DoHitCount = 1;
				monDirector.monStats.DoHitLastTime = Time.time;
			}

			// The same one-second window also runs per attack in MonAtk under actCurrent_Key, so
			// that key must be present there.
			if( ( Time.time - monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitLastime ) <= 1f )
			{
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitCount ++;
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitLastime = Time.time;
			}
			else
			{
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitCount = 1;
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitLastime = Time.time;
			}


			// A unit reply fires the reaction only on the exact hit count. For example,
			// Reaction_OnHit 3 fires on the third hit within the window and not on later ones.
			if( monDirector.actData.haveReact == true && monDirector.actData.Reaction_Event == Action.reactionEvent.OnHit )
			{
				// 打到人
				if( reactInfo.reactorNode.CompareTag("Player") || reactInfo.reactorNode.CompareTag("Character") )
				{
					if( monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitCount == monDirector.actData.Reaction_OnHit )
					{
						monDirector.reactionApply();
					}
				}
			}
		}
	}


	void recReaction_PropBack( Action.ReactionInfo reactInfo )
	{
		if( reactInfo.callbackId == callbackId )
		{
			monDirector.atkApplyDamage( reactInfo.reactorNode.GetComponent<Collider>() , reactInfo.damageApply , reactInfo );
			monDirector.monStats.DoAHit = true;
			
			if( ( Time.time - monDirector.monStats.DoHitLastTime ) <= 1f )
			{
				monDirector.monStats.DoHitCount ++;
				monDirector.monStats.DoHitLastTime = Time.time;
			}
			else
			{
				monDirector.monStats.DoHitCount = 1;
				monDirector.monStats.DoHitLastTime = Time.time;
			}

			if( ( Time.time - monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitLastime ) <= 1f )
			{
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitCount ++;
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitLastime = Time.time;
			}
			else
			{
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitCount = 1;
				monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitLastime = Time.time;
			}


			// Prop replies check Reaction_Type instead of haveReact, and skip the target tag
			// check.
			if( monDirector.actData.Reaction_Type != Action.reactionType.None )
			{
				if( monDirector.actData.Reaction_Event == Action.reactionEvent.OnHit )
				{
					if( monDirector.monStats.MonAtk[monDirector.actCurrent_Key].DoHitCount == monDirector.actData.Reaction_OnHit )
					{
						monDirector.reactionApply();
					}
				}
			}
		}
	}


	/// <summary>
	/// Runs once from Start, so only extended triggers already in ExtendNode at that point are
	/// ignored. Both this object and each node need a Collider.
	/// </summary>
	void IgnorSelfCollider()
	{
		foreach( MonDamageExtendControl extendDamageTrigger in monDirector.monDamageControl.ExtendNode )
		{
			Physics.IgnoreCollision( GetComponent<Collider>() , extendDamageTrigger.GetComponent<Collider>() , true );
		}
	}
}
