/*
 * Tells monsters that enter this trigger volume how to move. On entry it may first pick a random
 * move from RandomMoveList, then copies its inspector fields into sendData and sends that to the
 * entering collider as "recTrigger" if checkEnterType accepts the monster's approach direction.
 * With reSendOnStay set, stayCollider keeps an entry time for each collider, and OnTriggerStay
 * resends the same data every reSendTime seconds. On exit it sends "recTriggerDisable", preceded
 * by "recTriggerEnableAtk" when DisableAtk is set.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AITrigger : MonoBehaviour{

	public enum MoveTypes
	{
		None = -1,

		MoveL = 1,
		MoveR = 2,

		StopMove = 0,
	}

	public enum EnterTypes
	{
		Both,
		FromLeftOnly,
		FromRightOnly,
	}

	public enum RandomMoveTypes
	{
		MoveNone = 1,
		Move_L,
		Move_R,
		Jump,
		Jump_L,
		Jump_R,
		PassDown,
		PassDown_L,
		PassDown_R,
		StopMove,
	}

	public bool Jump;
	public bool PassFloor;
	public bool isStruckTrigger;
	public MoveTypes MoveType = MoveTypes.None;
	public EnterTypes EnterType;
	public float MoveRange; 
	public float MoveAddForce; 
	public AnimationCurve MoveAddForceCurve; 
	public bool DisableAtk;
	public bool isMovingMax;
	public bool isFlyThrough;
	public bool RandomMove;
	public bool reSendOnStay;
	public float reSendTime = 2.0f;

	/// <summary>
	/// Keyed by the monster's collider: x, y and z hold its position at entry, and w holds the
	/// Time.time of the last send, which drives the resend interval.
	/// </summary>
	public Dictionary<Collider,Vector4> stayCollider = new Dictionary<Collider,Vector4>();

	public List<RandomMoveTypes> RandomMoveList = new List<RandomMoveTypes> ();
	public List<MonAI.States> TrigWhen = new List<MonAI.States> ();

	/// <summary>
	/// One instance is refilled and reused for every monster, so each receiver is handed the same
	/// object.
	/// </summary>
	public TriggerData sendData = new TriggerData ();

	public class TriggerData
	{
		public bool Jump;
		public bool PassFloor;
		public bool isStruckTrigger;
		public MoveTypes MoveType = MoveTypes.None;
		public float MoveRange; 
		public float MoveAddForce; 
		public AnimationCurve MoveAddForceCurve; 
		public bool DisableAtk;
		public bool isMovingMax;
		public bool isFlyThrough;
		public List<MonAI.States> TrigWhen = new List<MonAI.States> ();

		/// <summary>
		/// TrigWhen keeps its field initializer (a new empty list) and MoveAddForceCurve stays
		/// null.
		/// </summary>
		public TriggerData()
		{
			Jump = false;
			PassFloor = false;
			MoveType = MoveTypes.None;
			MoveRange = 0.0f;
			MoveAddForce = 0.0f; 
			DisableAtk = false;
			isMovingMax = false;
			isFlyThrough = false;
			isStruckTrigger = false;
		}
		public TriggerData(bool newJump, bool newPassFloor, MoveTypes newMoveType, float newMoveRange, float newMoveAddForce, bool newDisableAtk, bool newIsMovingMax, bool newIsFlyThrough, bool newStruckTrigger, List<MonAI.States> nTrigWhen, AnimationCurve nMoveAddForceCurve)
		{
			Jump = newJump;
			PassFloor = newPassFloor;
			MoveType = newMoveType;
			MoveRange = newMoveRange;
			MoveAddForce = newMoveAddForce; 
			DisableAtk = newDisableAtk;
			isMovingMax = newIsMovingMax;
			isFlyThrough = newIsFlyThrough;
			isStruckTrigger = newStruckTrigger;
			TrigWhen = nTrigWhen;
			MoveAddForceCurve = nMoveAddForceCurve;
		}
		/// <summary>
		/// TrigWhen and the curve are assigned by reference, so sendData shares the trigger's own
		/// list and curve rather than holding copies.
		/// </summary>
		public void setTriggerData(bool newJump, bool newPassFloor, MoveTypes newMoveType, float newMoveRange, float newMoveAddForce, bool newDisableAtk, bool newIsMovingMax, bool newIsFlyThrough, bool newStruckTrigger, List<MonAI.States> nTrigWhen, AnimationCurve nMoveAddForceCurve)
		{
			Jump = newJump;
			PassFloor = newPassFloor;
			MoveType = newMoveType;
			MoveRange = newMoveRange;
			MoveAddForce = newMoveAddForce; 
			DisableAtk = newDisableAtk;
			isMovingMax = newIsMovingMax;
			isFlyThrough = newIsFlyThrough;
			isStruckTrigger = newStruckTrigger;
			TrigWhen = nTrigWhen;
			MoveAddForceCurve = nMoveAddForceCurve;
		}
	}



	void OnTriggerEnter (Collider monster){
		if (RandomMove) {
			// Random.Range with int arguments excludes the upper bound, so any index from 0 to
			// Count-1 can be picked; an empty list falls back to MoveNone. The pick overwrites the
			// public MoveType, Jump and PassFloor fields, so it stays in effect until the next
			// entry.
			SetRandomMoveData(RandomMoveList.Count > 0 ? RandomMoveList[Random.Range (0, RandomMoveList.Count)] : RandomMoveTypes.MoveNone);
			}
			
		// This must run after the random pick, or the monster would receive the previous entry's
		// move.
		sendData.setTriggerData(Jump,PassFloor,MoveType,MoveRange,MoveAddForce,DisableAtk,isMovingMax,isFlyThrough, isStruckTrigger, TrigWhen, MoveAddForceCurve);

		if (checkEnterType (monster.GetComponent<MonDirector>(), monster.transform.position)) 
			monster.SendMessage ("recTrigger", sendData, SendMessageOptions.DontRequireReceiver);

		if (reSendOnStay) {
			if (stayCollider.ContainsKey (monster))
				stayCollider [monster] = new Vector4 (monster.transform.position.x, monster.transform.position.y, monster.transform.position.z, Time.time);
			else
				stayCollider.Add (monster, new Vector4 (monster.transform.position.x, monster.transform.position.y, monster.transform.position.z, Time.time));
			// Drops entries whose collider key compares equal to null, so stale keys do not pile
			// up across entries.
			stayCollider.RemoveAll ((k,v) =>  k == null);
            }
	}

	void OnTriggerStay (Collider monster){
		if (reSendOnStay && stayCollider.ContainsKey (monster)) {
			// Example: a monster stored at w = 10.0 with reSendTime 2 is resent on the first stay
			// frame where Time.time is 12.0 or later, and w then becomes that frame's time.
			if( Time.time >= (stayCollider[monster].w + reSendTime)){
				// Only w is refreshed; the position recorded at entry is kept.
				stayCollider [monster] = new Vector4 (stayCollider[monster].x,stayCollider[monster].y, stayCollider[monster].z, Time.time);
				if (checkEnterType (monster.GetComponent<MonDirector> (), stayCollider [monster]))
					monster.SendMessage ("recTrigger", sendData, SendMessageOptions.DontRequireReceiver);
		
			}

		}
	}

	void OnTriggerExit(Collider monster){
		if(DisableAtk)
		monster.SendMessage("recTriggerEnableAtk", SendMessageOptions.DontRequireReceiver);
		// Exit does not remove the stayCollider entry; the next entry overwrites it, and
		// OnTriggerStay only fires while the collider is inside.
		monster.SendMessage("recTriggerDisable", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns false when the collider has no MonDirector. Both always passes. FromLeftOnly passes
	/// when the monster's moveWorldDirection points against the flattened direction that
	/// DirectionYtoZero gives between this trigger and the monster (negative dot product), and
	/// FromRightOnly passes when it points along it (positive). A dot product of exactly zero
	/// passes neither one-sided type.
	/// </summary>
	private bool checkEnterType(MonDirector MonData, Vector3 Pos){
		bool PassTrigger = false;
		if (MonData != null) {
			switch (EnterType) {
			case EnterTypes.Both:
				PassTrigger = true;
				break;
			case EnterTypes.FromLeftOnly:
				if (Vector3.Dot (MonData.moveWorldDirection, transform.position.DirectionYtoZero (MonData.transform.position)) < 0)
					PassTrigger = true;
				break;
			case EnterTypes.FromRightOnly:
				if (Vector3.Dot (MonData.moveWorldDirection, transform.position.DirectionYtoZero (MonData.transform.position)) > 0)
					PassTrigger = true;
				break;
			}
		}


		return PassTrigger;
	}

	/// <summary>
	/// Each _L or _R command sets MoveL or MoveR, plain Jump and PassDown stop horizontal movement,
	/// and MoveNone sets None. Every case sets all three of MoveType, Jump and PassFloor, and
	/// leaves the other fields alone.
	/// </summary>
	private void SetRandomMoveData(RandomMoveTypes command)
	{
		switch (command) {
		case RandomMoveTypes.MoveNone:
				MoveType = MoveTypes.None;
				Jump = false;
				PassFloor = false;
			break;
		case RandomMoveTypes.Move_L:
				MoveType = MoveTypes.MoveL;
				Jump = false;
				PassFloor = false;
			break;
		case RandomMoveTypes.Move_R:
				MoveType = MoveTypes.MoveR;
				Jump = false;
				PassFloor = false;
			break;
		case RandomMoveTypes.Jump:
				MoveType = MoveTypes.StopMove;
				Jump = true;
				PassFloor = false;
			break;
		case RandomMoveTypes.Jump_L:
				MoveType = MoveTypes.MoveL;
				Jump = true;
				PassFloor = false;
			break;
		case RandomMoveTypes.Jump_R:
				MoveType = MoveTypes.MoveR;
				Jump = true;
				PassFloor = false;
			break;
		case RandomMoveTypes.PassDown:
				MoveType = MoveTypes.StopMove;
				Jump = false;
				PassFloor = true;
			break;
		case RandomMoveTypes.PassDown_L:
				MoveType = MoveTypes.MoveL;
				Jump = false;
				PassFloor = true;
			break;
		case RandomMoveTypes.PassDown_R:
				MoveType = MoveTypes.MoveR;
				Jump = false;
				PassFloor = true;
			break;
		case RandomMoveTypes.StopMove:
				MoveType = MoveTypes.StopMove;
				Jump = false;
				PassFloor = false;
			break;
		}

	}



}
