/*
 * Holds the shared state of a character, monster or NPC unit: status flags, skeleton nodes,
 * movement, slip, pull and raise forces, current action data, obstruction contacts and
 * position-sync settings. Its methods look up motion curves by unit type, spawn per-action sound
 * and voice sources that fade out the previous one, decide which side an attacker is on, manage
 * the raise effect, probe skill targets with a temporary effect object, and fetch bones by name.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class UnitDirector : MonoBehaviour
{
	/// <summary>
	/// Player is an alias with the same value as Character, and Prop is set to 5, so the values in
	/// use are 0, 1, 2 and 5.
	/// </summary>
	public enum types		{ Character, Monster, NPC, Prop=5, Player=Character }
	
	public CharacterController unitControl;
	public Transform thisTransform;
	public Collider thisCollider;
	public types unitType = types.Character;
	public int uniqueId = -1;
	public string unitName = string.Empty;
	public ChaDirector extendCha;
	public MonDirector extendMon;
	public int team = 0;
	public int teamMemberIndex;
	public bool isDead;
	public bool isFalling;
	public bool isBouncing;
	public bool isHurting;
	public bool isWaiting;
	public bool isActing;
	public bool isJumping;
	public bool isJumpingUp;
	private bool _isMovingMax;
	public float isMovingMax_LastTime;
	public bool isMoving;
	public bool isSlipping;
	public bool isPulling;
	public bool isRaise;
	public bool isCharging;
	public Transform nodeHead;
	public Transform nodeCenter;
	public Transform nodeMotion;
	public Transform nodeDamage;
	[HideInInspector]
	public Transform[] unitBones;
	[HideInInspector]
	public Dictionary<String, Int32> unitBonesHash;
	public CollisionFlags actCurrent_CollisionFlags = CollisionFlags.Below;
	public JumpModes jumpMode;

	public enum rotationSyncSpeedMode {Normal=0,Custom=100000,Align=200000}
	public static bool waypointSnap = true;
	protected float forceWaypointOnGround;
	protected float forceWaypointOnAirHorizontal;
	protected float forceWaypointOnAirVertical;
	public LandControl.surfaceTypes surface = LandControl.surfaceTypes.Solid;
	public Vector3 lastGroundedPosition = Vector3.zero;
	/// <summary>
	/// Negative, so it acts downward along y.
	/// </summary>
	public static readonly float gravityForce = -14f;
	public Vector3 moveForce = Vector3.zero;
	public Vector3 moveForceAdd = Vector3.zero;
	public Vector3 moveWorldDirection = Vector3.right;
	public float moveScrollDirection = -1f;
	public float moveScrollDirectionLast = -1f;
	protected IntervalX moveApplyInterval = new IntervalX(0.24f);
	protected float slipScrollDirection;
	protected float slipBlend;
	protected IntervalX slipInterval = new IntervalX(0.2f);
	protected Vector3 slipLastCheck_AtPosition = Vector3.zero;
	protected Ray slipRay = new Ray(Vector3.zero, Vector3.down);
	protected RaycastHit slipRaycastHit;
	protected Vector3 slipHighestY_Normal = Vector3.zero;
	protected float slipHighestY = -10000f;
	protected Vector3 slipSurfaceNormal = Vector3.zero;
	public int actCurrent_Id = -1;
	public string actCurrent_Key_=string.Empty;
	public int actCurrent_SerialNumber = -1;
	public int actCurrent_SerialReference = -1;
	public int actCurrent_TotalHit;
	public List<SkillControl> actCurrent_SkillControl = new List<SkillControl>();
	public List<SkillRootObject> actCurrent_SkillSystem = new List<SkillRootObject>();
	protected float actCurrent_Speed;
	protected bool actCurrent_ReactionFlag;
	public bool actCurrent_CalculateSubHit;
	public enum SoundHitTypes {None,SoftSkin,HardSkin,Metal,Stone,Wood}
	public AudioClip[] sfxAttackHits = new AudioClip[0];
	public float actScrollDirection;
	public AudioSource actCurrent_sfx;
	public AudioSource actCurrent_voice;
	public SoundHitTypes SoundHitType;
	public List<MathX.PullPoint> PullNode = new List<MathX.PullPoint>();
	public Vector3 pullForce = Vector3.zero;
	public Vector3 pullForcePrev = Vector3.zero;
	public MathX.PullPoint RaiseNode = new MathX.PullPoint(Vector3.zero, 17.5f, 2.5f, 0);
	public Vector3 RaiseForce = Vector3.zero;
	public Vector3 RaiseForcePrev = Vector3.zero;
	public int RaiseStyle = 0;
	public bool RaiseEfx_Active;
	public EffectAbnormalState RaiseEfx_Obj;
	public bool obstructRight;
	public UnitObstruct obstructRightObj;
	public bool obstructLeft;
	public UnitObstruct obstructLeftObj;
	protected int obstructRightCallbackId;
	protected int obstructLeftCallbackId;
	public List<Int32> damageControlList = new List<Int32>();
	protected IntervalX damageImmueInterval = new IntervalX(0.25f);
	protected Dictionary<Int32, Int32> damageTargetHits = new Dictionary<Int32, Int32>();
	protected List<ForceField> forceFieldList = new List<ForceField>();
	//* synchronize operations *
	public float syncStationaryStartTime = 0;
	protected Vector3 syncPosTarget = Vector3.zero;
	public Vector3 syncPosKey = Vector3.zero;
	protected bool syncPosKeyFlag = false;
	protected static readonly float syncPosKeyOffset = 0.05f;
	protected static readonly float syncPosKeyMinimum = 0.25f;
	protected Vector3 syncBlendPosVelocity = Vector3.zero;
	protected static readonly float syncBlendPosSmooth = 0.12f;
	protected static readonly float syncBlendPosSpeed = 1.2f;
	protected static readonly float syncBlendPosSpeed_PosKeyMinimum = 6.5f;
	public List<Vector3> syncMoveLastPositions = new List<Vector3>();
	public float syncMoveLastLatency;
	
	/// <summary>
	/// Setting true stamps isMovingMax_LastTime with the current game time; setting false keeps the
	/// old stamp, so it records when max movement was last set.
	/// </summary>
	public bool isMovingMax
	{
		get { return _isMovingMax; }
		set 
		{
			if(value) {
				isMovingMax_LastTime = UnityEngine.Time.time;
			}
			_isMovingMax = value;
		}
	}
	
	/// <summary>
	/// Reads and writes actCurrent_Key_ directly, which stays public and serialized for the
	/// inspector.
	/// </summary>
	public string actCurrent_Key
	{
		get { return actCurrent_Key_; }
		set { actCurrent_Key_ = value; }
	}
	
	/// <summary>
	/// Character reads curves from the character database entry for extendCha.chaType and Monster
	/// from the monster entry for extendMon.MonId; NPC and Prop return null.
	/// </summary>
	public UnitMotionCurve getClipCurves (String clipName) {
		switch(unitType)
		{
			case UnitDirector.types.Character: {
				return DataBase.AccessData<DataBaseCharacter>((int)extendCha.chaType).motionCurves[clipName];
			}
			case UnitDirector.types.Monster:
			{
				return DataBase.AccessData<DataBaseMonster>(extendMon.MonId).MonMontionCurve[clipName];
			}
			default: {
				return null;
			}
		}
	}
	
	protected void actLoadSfx_Apply (String sfxPath, float delayTime) {
		// A negative delay means no sound: nothing is created and the current sfx is left playing.
		if (delayTime >= 0) {
			// Each call makes a new child at the unit's origin, so the sound moves with the unit.
			GameObject sdObj = new GameObject("Action SFX");
			sdObj.transform.parent = transform;
			sdObj.transform.localPosition = Vector3.zero;
			sdObj.transform.localRotation = Quaternion.identity;
			AudioSource sdSource = sdObj.AddComponent(typeof(AudioSource)) as AudioSource;
			// The clip is loaded from the monster assets by extendMon.MonId using only the file
			// name from sfxPath, so its folder part plays no role, and extendMon must be set.
			sdSource.clip = DataBaseMonster.assetLoad<AudioClip>(extendMon.MonId,Path.GetFileName(sfxPath),".ogg");
			sdSource.volume = Config.userConfig.sfxVolume;
			sdSource.minDistance = 3;
			sdSource.maxDistance = 7;
			
			AudioSFXFadeOut sdScript = sdObj.AddComponent(typeof(AudioSFXFadeOut)) as AudioSFXFadeOut;
			sdScript.StartCoroutine( sdScript.Play(delayTime) );
			// The object lives for the clip length plus the delay plus 0.1 seconds; for example, a
			// 2 s clip with a 0.5 s delay is removed after 2.6 s.
			Destroy(sdSource.gameObject, sdSource.clip.length + delayTime + 0.1f);
			// The previous source is told to fade out before this one replaces it, so only the
			// newest sfx is held in actCurrent_sfx.
			if (actCurrent_sfx != null ) {
				actCurrent_sfx.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
			}
			actCurrent_sfx = sdSource;
		}
	}
	
	protected void actLoadVoice_Apply (String voicePath, float delayTime)
	{
		// Uses 3 and 7 as the min and max hearing distances.
		actLoadVoice_Apply(voicePath,delayTime,3f,7f);
	}
	
	protected void actLoadVoice_Apply (String voicePath, float delayTime, float minDistance, float maxDistance) {
		if (delayTime >= 0) {
			GameObject sdObj = new GameObject("Action Voice SFX");
			sdObj.transform.parent = transform;
			sdObj.transform.localPosition = Vector3.zero;
			sdObj.transform.localRotation = Quaternion.identity;
			AudioSource sdSource = sdObj.AddComponent(typeof(AudioSource)) as AudioSource;
			sdSource.clip = DataBaseMonster.assetLoad<AudioClip>(extendMon.MonId,Path.GetFileName(voicePath),".ogg");
			sdSource.volume = Config.userConfig.sfxVolume;
			// Unlike the sfx path, voices use linear rolloff, so the volume falls to zero at
			// maxDistance.
			sdSource.rolloffMode = AudioRolloffMode.Linear;
			sdSource.minDistance = minDistance;
			sdSource.maxDistance = maxDistance;
			
			AudioVoiceFadeOut sdScript = sdObj.AddComponent(typeof(AudioVoiceFadeOut)) as AudioVoiceFadeOut;
			sdScript.StartCoroutine( sdScript.Play(delayTime) );
			Destroy(sdSource.gameObject, sdSource.clip.length + delayTime + 0.1f);
			// As with sfx, the previous voice is faded out, so actCurrent_voice always holds the
			// newest one.
			if (actCurrent_voice != null ) {
				actCurrent_voice.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
			}
			actCurrent_voice = sdSource;
		}
	}
	
	public static readonly SkillControl.targetInfo[] nullTargetInfo = new SkillControl.targetInfo[] { new SkillControl.targetInfo(false, "x0", -1) };
	protected bool reactionSideCheck (Action.ReactionInfo reactInfo, Action.reactionSide reactionSide)
	{
		if (reactionSide == Action.reactionSide.All) {
			return true;
		}
		else {
			// The unit faces actScrollDirection times moveWorldDirection, and an attacker less
			// than 90 degrees from that facing is in front; for example, scroll -1 with world
			// right gives a left facing, so an attacker on the left counts as Forward and one at
			// exactly 90 degrees counts as Backward.
			if (Vector3.Angle(actScrollDirection*moveWorldDirection, reactInfo.attackerNode.position-thisTransform.position) < 90.0f) {
				return (reactionSide == Action.reactionSide.Forward);
			}
			else {
				return (reactionSide == Action.reactionSide.Backward);
			}
		}
	}
	
	public void raiseSetup ()
	{
		// Any existing effect is destroyed first, so repeated setup leaves a single raise effect.
		if (RaiseEfx_Obj != null) {
			Destroy(RaiseEfx_Obj.gameObject);
		}
		RaiseEfx_Active = false;
		GameObject raiseEfx_Obj = Instantiate( Resources.Load("Efx/AbnormalState/Prefabs/objEfxAbn_032"), Vector3.zero, Quaternion.identity ) as GameObject;
		RaiseEfx_Obj = raiseEfx_Obj.GetComponent<EffectAbnormalState>();
		// The effect is parented under the shared effect root instead of the unit, given nodeHead
		// through Apply, and starts hidden.
		RaiseEfx_Obj.transform.parent = ClientManager.EffectRoot;
		RaiseEfx_Obj.Apply(nodeHead);
		RaiseEfx_Obj.setEfxActive(false);
	}
	
	public void raiseActive (bool state) {
		// Before raiseSetup has created the effect this does nothing, and RaiseEfx_Active keeps
		// its old value.
		if (RaiseEfx_Obj != null) {
			RaiseEfx_Active = state;
			RaiseEfx_Obj.setEfxActive(state);
		}
	}
	
	public string getSkillTargetData (String EfxPath, Vector3 EfxPos, Quaternion EfxRotate, float chargeRate) {
		string result = string.Empty;
		
		// A full effect instance is spawned just to ask its SkillControl for targets at this
		// charge rate and team; Destroy is deferred to the end of the frame, so the object exists
		// briefly.
		GameObject efxObj = Instantiate( Resources.Load(EfxPath) as GameObject, EfxPos, EfxRotate ) as GameObject;
		SkillControl sC = efxObj.GetComponent<SkillControl>();
		result += sC.preFindTarget(chargeRate,team);
		Destroy(sC.gameObject);
		return result;
	}
	
	public Transform getUnitBone (String BoneName) {
		// unitBonesHash maps a bone name to its index in unitBones, so both must be filled
		// together before any lookup.
		return unitBones[unitBonesHash[BoneName]];
	}
	
}
