/*
 * Holds a set of Unity AnimationCurve fields and samples each at a given time through a getter
 * that calls Evaluate. The rotation getter is the only one that combines curves: it writes four
 * evaluated values into the shared tempQ field and returns the result. Because the class is marked
 * Serializable, Unity can store its fields, including tempQ, inside serialized objects.
 */
using UnityEngine;

[System.Serializable]
public class UnitMotionCurve {
	// Delay in Sec when begins and Delay in Sec when ends.
	public AnimationCurve SwitchTurning;
	// Y value for the unit to change his y position (UP/Down).
	public AnimationCurve Motion_Ypos;
	// Delay in Sec when begins and Delay in Sec when ends.
	public AnimationCurve SwitchPosAction;
	// Move Direction (Z value) For moving forward and backward (0 - 1).
	public AnimationCurve MoveDirection;
	// Rotation X value.	
	public AnimationCurve Motion_Xrotate;
	/// <summary>
	/// Reused scratch value that is overwritten on every getMotionQuaternion call. Since Quaternion
	/// is a struct, each caller receives its own copy.
	/// </summary>
	public Quaternion tempQ = Quaternion.identity;
	public AnimationCurve Motion_Yrotate;
	public AnimationCurve Motion_Zrotate;
	public AnimationCurve Motion_Wrotate;
	public AnimationCurve MoveSpeed;
	public AnimationCurve SwitchRTrail;
	public AnimationCurve SwitchLTrail;
	public AnimationCurve HideRWeapon;
	public AnimationCurve HideLWeapon;
	public AnimationCurve Damage_Zpos;
	public AnimationCurve Damage_Xrotate;
	public AnimationCurve Damage_Yrotate;	
	public AnimationCurve Damage_Zrotate;
	public AnimationCurve Damage_Wrotate;
	public AnimationCurve SwitchRDamage;
	public AnimationCurve SwitchLDamage;
	public AnimationCurve SwitchXDamage;	
			
	/// <summary>
	/// AnimationCurve is a reference type, so the copy shares the same curve objects as rawData,
	/// and editing a curve's keys affects both. tempQ is not copied and starts at identity.
	/// </summary>
	public UnitMotionCurve (UnitMotionCurve rawData) {

		SwitchTurning = rawData.SwitchTurning;
		Motion_Ypos = rawData.Motion_Ypos;
		SwitchPosAction = rawData.SwitchPosAction;
		MoveDirection = rawData.MoveDirection;
		Motion_Xrotate = rawData.Motion_Xrotate;
		Motion_Yrotate = rawData.Motion_Yrotate;
		Motion_Zrotate = rawData.Motion_Zrotate;
		Motion_Wrotate = rawData.Motion_Wrotate;
		MoveSpeed = rawData.MoveSpeed;
		SwitchRTrail = rawData.SwitchRTrail;
		SwitchLTrail = rawData.SwitchLTrail;
		HideRWeapon = rawData.HideRWeapon;
		HideLWeapon = rawData.HideLWeapon;
		Damage_Zpos = rawData.Damage_Zpos;
		Damage_Xrotate = rawData.Damage_Xrotate;
		Damage_Yrotate = rawData.Damage_Yrotate;
		Damage_Zrotate = rawData.Damage_Zrotate;
		Damage_Wrotate = rawData.Damage_Wrotate;
		SwitchRDamage = rawData.SwitchRDamage;
		SwitchLDamage = rawData.SwitchLDamage;
		SwitchXDamage = rawData.SwitchXDamage;
	}
	
	/// <summary>
	/// Leaves every curve null until Unity deserialization or the caller assigns them.
	/// </summary>
	public UnitMotionCurve (){}
	
	/// <summary>
	/// Outside the curve's keys, Evaluate follows the curve's own wrap mode.
	/// </summary>
	public float getSwitchTurning (float time) {return SwitchTurning.Evaluate(time);}
	
	public float getMotion_Ypos (float time) {
		return Motion_Ypos.Evaluate(time);
	}
	
	public float getSwitchPosAction (float time) {return SwitchPosAction.Evaluate(time);}
	
	public float getMoveDirection (float time) {return MoveDirection.Evaluate(time);}
	
	public float getMotion_Yrotate (float time) {return Motion_Yrotate.Evaluate(time);}
	
	public float getMotion_Zrotate (float time) {return Motion_Zrotate.Evaluate(time);}
	
	public float getMoveSpeed (float time) {return MoveSpeed.Evaluate(time);}
	
	public float getSwitchRTrail (float time) {return SwitchRTrail.Evaluate(time);}
		
	public float getSwitchLTrail (float time) {return SwitchLTrail.Evaluate(time);}
		
	/// <summary>
	/// The four components are taken raw with no normalization, so the result is a unit rotation
	/// only if the curve values at that time form one.
	/// </summary>
	public Quaternion getMotionQuaternion (float time) {
		tempQ.x = Motion_Xrotate.Evaluate(time);
		tempQ.y = Motion_Yrotate.Evaluate(time);
		tempQ.z = Motion_Zrotate.Evaluate(time);
		tempQ.w = Motion_Wrotate.Evaluate(time);
		return tempQ;
	}
	
	public float getHideRWeapon (float time) {return HideRWeapon.Evaluate(time);}
	
	public float getHideLWeapon (float time) {return HideLWeapon.Evaluate(time);}
	
	public float getDamage_Zpos (float time) {return Damage_Zpos.Evaluate(time);}
	
	public float getDamage_Xrotate (float time) {return Damage_Xrotate.Evaluate(time);}
	
	public float getDamage_Yrotate (float time) {return Damage_Yrotate.Evaluate(time);}
	
	public float getDamage_Zrotate (float time) {return Damage_Zrotate.Evaluate(time);}
	
	public float getSwitchRDamage (float time) {return SwitchRDamage.Evaluate(time);}
	
	public float getSwitchLDamage (float time) {return SwitchLDamage.Evaluate(time);}
	
	public float getSwitchXDamage (float time) {return SwitchXDamage.Evaluate(time);}
}
