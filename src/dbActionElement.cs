/*
 * Holds the settings of one action as plain serializable fields, grouped by prefix into animation,
 * sound, effects, state, options, hit reaction, charge and combo, with two small nested types that
 * describe combo targets.
 */
using System.Collections.Generic;

/// <summary>
/// One action of a dbActionParametric table, copied field by field into
/// DataBaseCharacter.ActionData. Empty strings and lists mean "not set".
/// </summary>
[System.Serializable]
public class dbActionElement
{
	/// <summary>
	/// Unity serializes a field of a custom class type only when that class is marked Serializable,
	/// so without this attribute the combo targets would not be stored in the asset.
	/// </summary>
	[System.Serializable]
	public class ComboLink
	{
		public string targetKey = string.Empty;
	}

	[System.Serializable]
	public class ComboEntry
	{
		public string targetName = string.Empty;
		public dbActionParametric.ComboStyleTypes styleType;
	}

	public string paramKey = string.Empty;
	public string paramName = string.Empty;
	public string paramAnimation = string.Empty;
	public string paramAnimation_End = string.Empty;
	public string paramAnimation_Landing = string.Empty;

	public string paramSFX = string.Empty;
	public float paramSFX_DelayTime;
	public string paramVoice = string.Empty;
	public float paramVoice_DelayTime;
	public bool paramSFX_OverrideDamageSFX;
	public bool paramSFX_OverrideDamageSFXOnElement;

	/// <summary>
	/// Every string and list field starts out non-null, so code that reads a newly constructed
	/// element can compare or iterate without null checks; paramEfx_OnDamage is the only one of
	/// these lists that holds ints rather than names.
	/// </summary>
	public List<string> paramEfx_Start = new List<string>();
	public List<string> paramEfx_Trigger = new List<string>();
	public List<string> paramEfx_Landing = new List<string>();
	public List<int> paramEfx_OnDamage = new List<int>();
	public string paramEfx_TrailCustomMaterial = string.Empty;
	public bool paramEfx_TrailEnabled;
	public bool paramEfx_ScreenSplashHard;
	public bool paramEfx_ScreenSplashSoft;
	public bool paramEfx_CameraShake;
	public CameraControl.OnDamageCameraViews paramEfx_OnDamageCameraView;
	public float paramEfx_OnDamageCameraViewDuration;
	public bool paramEfx_ApplyCameraViewByTime;
	public float paramEfx_ApplyCameraViewAtTime;

	public int paramState_MulHitPerTarget;
	public bool paramState_SplitCalculateSubHit;
	public dbActionParametric.ComboTypes paramState_ComboType;
	public bool paramState_ConsumeOverdriveGauge;
	public float paramState_Speed;
	public float paramState_Delay;
	public float paramState_MercenaryOffsetX;

	public bool paramOption_Obstruct;
	public bool paramOption_StopToLanding;

	public Action.reactionEvent paramReaction_Event;
	public Action.reactionSide paramReaction_Side;
	public Action.reactionType paramReaction_Type;
	public int paramReaction_OnHit;
	public string paramReaction_Animation = string.Empty;
	public float paramReaction_Speed;
	public List<string> paramReaction_Efx = new List<string>();
	/// <summary>
	/// This is built up front like the lists, so a new element always has a link object whose
	/// targetKey starts empty.
	/// </summary>
	public dbActionElement.ComboLink paramReaction_Combo = new dbActionElement.ComboLink();

	public Action.chargeType paramCharge_Type;
	public int paramCharge_MaxTime;
	public string paramCharge_Animation_ChargingGround = string.Empty;
	public string paramCharge_Animation_ChargingAir = string.Empty;
	public string paramCharge_Animation_LaunchingGround = string.Empty;
	public string paramCharge_Animation_LaunchingAir = string.Empty;
	public List<string> paramCharge_Efx_ChargingGround = new List<string>();
	public List<string> paramCharge_Efx_ChargingAir = new List<string>();
	public List<string> paramCharge_Efx_LaunchingGround = new List<string>();
	public List<string> paramCharge_Efx_LaunchingAir = new List<string>();

	public bool paramCombo_OverrideCombineTypeToJump;
	/// <summary>
	/// Each entry pairs a target name with the style it chains by, and the list keeps the order in
	/// which the entries were stored.
	/// </summary>
	public List<dbActionElement.ComboEntry> combos = new List<dbActionElement.ComboEntry>();
}
