/*
 * Drives one character unit during play. Callers use the rec* and req* methods to start movement,
 * jumps, actions, damage, knocks, dodges, blocks and raises, which set state flags and absolute
 * Time.time windows. Each FixedUpdate picks the first active state in a fixed priority chain,
 * builds a moveForce vector from it and hands that to the CharacterController. Update fires queued
 * combo chains for the player and moves the mercenary, and LateUpdate pins the depth axis while
 * waypointSnap is set. Actions are string keys in the per-type DataBaseCharacter table, timed from
 * animation clip lengths, and spawn skill effects numbered by serials derived from uniqueId.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Unit/Character/Director")]
public class ChaDirector : UnitDirector
{
	/// <summary>
	/// Read by mercMoveInput and moveMercOfsProcess as the position the mercenary follows and
	/// offsets from.
	/// </summary>
	public static ChaDirector main;													//client-player character
	/// <summary>
	/// Assigned in recCreateCharacter whenever a character is created with id -1.
	/// </summary>
	public static ChaDirector mercenary;

	public static bool syncPosKeyEnabled = true;

	public modes mode = modes.Play;
	/// <summary>
	/// While true, the first jumpFinish starts the first-appear idle coroutine instead of the
	/// normal landing handling, then clears this flag.
	/// </summary>
	public bool isFirstAppear = true;

	public ChaCustom chaCustom;
	public ChaAnimation chaAnimation;
	public ChaEffect chaEffect;

	public bool isPlayer;
	public bool isMercenary;
	public bool isReady;
	public bool isStopping;
	public bool isTalking;

	public CharacterStatus chaStatus = new CharacterStatus();						//Character Status
	public DataBaseCharacter.persons chaPerson = DataBaseCharacter.persons.Alan;	//Character Person
	public DataBaseCharacter.types chaType =  DataBaseCharacter.types.Swordsman;	//Character Type
	public Material chaIcon_AvatarMaterial;
	public Texture2D chaIcon_AvatrarTexture;
	[HideInInspector]
	public int hairStyle;
	[HideInInspector]
	public int hairColor;
	[HideInInspector]
	public int hairStyleByHeadgear = -1;
	/// <summary>
	/// A value of -1 means the slot is empty. Slots 0 to 2 are also pushed to chaCustom by recEquip
	/// and recStrip, while slots 3 to 5 are only recorded here.
	/// </summary>
	public int[] equipId = new int[]{-1, -1, -1, -1, -1, -1};						//weapon, armor, headgear, belt edge1, belt edge2, ex&pet

	////Runtime Move

	private float breakBlend;
	/// <summary>
	/// Direction of the run that moveFinish just ended; moveBreakSlideApply slides that way while
	/// breakBlend decays.
	/// </summary>
	private float breakScrollDirection;
	/// <summary>
	/// moveFinish replays the break animation only when more than 0.5 s have passed since this
	/// time.
	/// </summary>
	private float breakLastTime;

	public Vector3 moveDestination = Vector3.zero;

	private float moveSpeedMultiply = 1;
	private float moveSpeed_ = 2.2f;
	/// <summary>
	/// The effective speed is the base times moveSpeedMultiply. moveApply rewrites the base every
	/// tick, so the multiplier scales whatever value is chosen there.
	/// </summary>
	private float moveSpeed
	{
		get { return moveSpeed_ * moveSpeedMultiply; }
		set { moveSpeed_ = value; }
	}
	/// <summary>
	/// x is the walking speed and y the running speed. With x at 0, moveApply gives no horizontal
	/// speed unless isMovingMax, and the jump case is 0 × 1.5 = 0 as well.
	/// </summary>
	private static readonly Vector2 moveSpeedMinMax = new Vector2(0f, 3.4f);
	/// <summary>
	/// Slerp rates multiplied by Time.deltaTime in FixedUpdate: 18 while any motion state is
	/// active, 6 when turning toward the idle facing.
	/// </summary>
	private static readonly float rolMovingBlendSpeed = 18f;
	private static readonly float rolStayBlendSpeed = 6f;

	/// <summary>
	/// Moving and stay targets are both recomputed together in rolUpdateQuaternion. Outside the
	/// lobby the stay target equals the moving target.
	/// </summary>
	private Vector3 rolMovingTargetDirection = Vector3.right;
	private Quaternion rolMovingTargetQuaternion = Quaternion.identity;
	private Vector3 rolStayTargetDirection = Vector3.right;
	public Quaternion rolStayTargetQuaternion = Quaternion.identity;
	public Quaternion rolTalkTargetQuaternion = Quaternion.identity;

	/// <summary>
	/// x is the progress of the current jump phase, advanced in FixedUpdate by MathX.Fade01. The
	/// code treats x reaching 1 as the end of the rise.
	/// </summary>
	public Vector2 jumpBlend = Vector2.zero;
	public int jumpStep;
	/// <summary>
	/// jumpFinish writes lastTime on landing, and jumpChk and jumpChainChk gate a new jump on
	/// Check(Time.time), spacing jumps by this interval.
	/// </summary>
	private IntervalX jumpInterval = new IntervalX(0.24f);
	/// <summary>
	/// Upward force at the start of the rise; moveApply eases it toward 0 with Sinerp as
	/// jumpBlend.x goes from 0 to 1.
	/// </summary>
	private static readonly float jumpSpeed = 16.0f;
	private static readonly float jumpSpeedBlend = 3.2f;

	private Collider[] jumpIgnoreColliderList;
	/// <summary>
	/// Vertical velocity captured when another state hands over to falling in the air. The falling
	/// Sinerp formulas use it as one end and gravityForce as the other. jumpFinish resets it to 0.
	/// </summary>
	public float additiveFallingVelocity;

	/// <summary>
	/// Set from isMovingMax when an action starts; for 0.1 s after actEnd, moveChkRightMax and
	/// moveChkLeftMax still report running.
	/// </summary>
	private bool moveMaxBeforeAction;

	////Action

	public static readonly float actChainExtraTime = 0.32f;
	public int actSerialNumberCount;	//A counter to increment if new action authorized.
	public int actAuthorize_Serial;		//Request was authorize as new action, This is serial reference.
	/// <summary>
	/// Used together with actAuthorize_Serial to build actAuthorize_LocalKey as "serial#time".
	/// </summary>
	public float actAuthorize_Time;
	private int actReq_Id;
	/// <summary>
	/// Holds fifteen key prefixes indexed by InputX key value minus 4. For the player,
	/// recCreateCharacter fills slots 0 to 2 with basic attacks, 3 and 4 with the active skills, 9
	/// with the item set and the rest with -1 formatted keys.
	/// </summary>
	public string[] actionKeyData = new string[15];
	public string actAuthorize_LocalKey = string.Empty;
	/// <summary>
	/// Keys of requests issued by this instance; chkAction_IsLocalAuthorize consumes each one once.
	/// </summary>
	private List<string> actAuthorize_LocalList = new List<string>();
	private string actReq_TargetData = string.Empty;

	public DataBaseCharacter.ActionData actCurrentData;		
	private float actCurrent_TriggerTime;

	public string actAutoChain_AutoKey = string.Empty;		//from chain combo style - auto
	public string actAutoChain_XceedKey_ = string.Empty;	//from chain combo style - xceed

	public string actAutoChain_XceedKey
	{
		get { return actAutoChain_XceedKey_; }

		set
		{
			if (actAutoChain_XceedKey_ != string.Empty)
			{
			}

			actAutoChain_XceedKey_ = value;
		}
	}

	/// <summary>
	/// A queued action can fire only if it was queued inside the current chain window;
	/// actIsQueueAvailable compares this stamp against actChainBegin and actChainEnd.
	/// </summary>
	public float actQueueTimeStamp;
	public string actQueueKey = string.Empty;
	public bool actQueueChain;
	public bool actQueueExecute;
	public bool actQueueUsed;
	public int actQueueOrderId;
	/// <summary>
	/// Starts at -1 so any generated order id passes the "greater than last" test; recAction resets
	/// it along with actQueueOrderId.
	/// </summary>
	public int actQueueOrderLast = -1;

	public Element.types actElement;
	/// <summary>
	/// Scales the data delay when recAction computes actDelayEnd.
	/// </summary>
	public float actDelayMultiplyTime = 1;

	/// <summary>
	/// These are absolute Time.time values written by recAction. For example, with a start of 10, a
	/// clip length of 1.0, a trigger of 0.6 and a delay of 0.2: actEnd is 11.0, actChainBegin and
	/// actPosActionStart are 10.6, actChainEnd is 10.92 and actDelayEnd is 10.8.
	/// </summary>
	public float actLenght;
	public float actStart;
	public float actPosActionStart;
	public float actEnd;
	public float actChainBegin;
	public float actChainEnd;
	public float actDelayEnd;

	public bool actAirPrePhase;
	/// <summary>
	/// Only the first air action after a landing inherits the current horizontal move speed.
	/// recAction clears this flag and jumpFinish sets it again.
	/// </summary>
	public bool actAirMoveForceClearFlag = true;
	/// <summary>
	/// x is the fade weight applied to actAirMoveForce in actApplyMove; recAction restarts it at
	/// (1, 0).
	/// </summary>
	public Vector2 actAirMoveForceClear = Vector2.zero;
	private float actAirMoveForce;
	/// <summary>
	/// End of the air float phase: the trigger time plus a quarter of the remaining clip length.
	/// </summary>
	private float actAirFloatEnd;

	private bool actToggleDirection;

	/// <summary>
	/// Written by recActionCharge; reqActionLaunch rewrites it to the launching variant that
	/// matches the current combine type.
	/// </summary>
	private int actChargingId = -1;
	private string actChargingKey = string.Empty;
	public InputX.keys actChargingInputKey = InputX.keys.None;	//for compare with keyup
	/// <summary>
	/// Paired ids let a key-up that arrives right after a key-down still reach the charge that
	/// key-down started.
	/// </summary>
	public int actChargingInputKey_CurrentId;					//for keyup immediately after keydown trigger process
	public int actChargingInputKey_CallbackId;					//for keyup immediately after keydown trigger process
	public bool actLaunchingProcess;
	public DataBaseCharacter.ActionData actChargingData;

	private Collider[] actIgnoreColliderList;

	public bool isActingExceed;

	////Hurt

	private float hurtScrollDirection;
	public float damageLastTime;

	private Vector2 hurtBlend = new Vector2(1f, 1f);
	private IntervalX hurtSFXInterval = new IntervalX(0.8f);

	/// <summary>
	/// The hurt push eases from 1.0 to 0.2 through SmoothStep over hurtBlend.x, and hurtApplyMove
	/// doubles it while airborne.
	/// </summary>
	private static readonly Vector2 hurtMoveSpeed = new Vector2(1.0f, 0.2f);
	private static readonly float hurtBlendSpeed = 3.0f;

	////Bounce

	private int bounceStyle;
	public float bounceScrollDirection;
	private bool bounceFallFlag;
	public bool bounceDeadFlag;

	//bounce style - normal
	private Vector4 bounceSpeed_NormalStyle = new Vector4(18f, 4f, 4f, -2f);		//(-2/18)+4 = 3.888889, close to end
	/// <summary>
	/// Disabled for the whole dodge by recDodge and enabled again in dodgeFinish.
	/// </summary>
	public UnitObstruct obstruct;
	public bool isPlayerPartyMember;

	private Vector2 bounceBlend = new Vector2(1f, 1f);
	private Vector2 bounceBlendFall = new Vector2(1f, 1f);

	/// <summary>
	/// bounceApplyMove reads each vector as (horizontal start, horizontal end, vertical start,
	/// vertical end). recKnock copies one of these into bounceSpeed_NormalStyle according to the
	/// fall and dead flags.
	/// </summary>
	private static readonly Vector4 bounceSpeedFall0Dead0 = new Vector4(9f, 2f, 2f, -2f);
	private static readonly Vector4 bounceSpeedFall1Dead0 = new Vector4(14f, 3f, 4f, -2f);
	private static readonly Vector4 bounceSpeedFall0Dead1 = new Vector4(2.25f, 0.5f, 0.5f, -2f);
	private static readonly Vector4 bounceSpeedFall1Dead1 = new Vector4(14f, 3f, 4f, -2f);

	//bounce style - on ground crush
	private static readonly Vector4 bounceSpeed_CrushStyle = new Vector4(3f, 5f, -25f, -20f);

	//bounce style - on combo finish
	private static readonly Vector4 bounceSpeed_ComboStyle = new Vector4(2.45f, 1.05f, 8.5f, -1.5f);

	//bounce global
	private static readonly float bounceBlendSpeed = 3.0f;
	/// <summary>
	/// Public constant exposed to other classes; nothing in this class reads it.
	/// </summary>
	public static readonly float fallDelay = 1.2f;
	/// <summary>
	/// recAwake sets iframeEndTime this many seconds ahead, so recReaction_Unit ignores damage for
	/// 6.4 s after an awake.
	/// </summary>
	public static readonly float awakeIframeDuration = 6.4f;

	////Dodge

	public bool isDodging;
	/// <summary>
	/// dodgeApplyMove lerps horizontal speed from 8.2 to 1.2 over dodgeBlend.x.
	/// </summary>
	private Vector2 dodgeMoveSpeed_Horz = new Vector2(8.2f, 1.2f);
	/// <summary>
	/// Vertical speed goes from 8.4 to 0 over the first half of the dodge and from 0 to -8 over the
	/// second half. After that it blends from -8 toward gravity.
	/// </summary>
	private Vector3 dodgeMoveSpeed_Vert = new Vector3(8.4f, 0f, -8f);

	private Vector2 dodgeBlend = new Vector2(1f, 1f);
	private Vector2 dodgeBlendFall = new Vector2(1f, 1f);
	private static readonly float dodgeBlendSpeed = 2.8f;

	public float dodgeScrollDirection;
	/// <summary>
	/// Starts at -100, so there is no invulnerability at spawn. Damage is rejected while Time.time
	/// is below this value.
	/// </summary>
	public float iframeEndTime = -100f;
	public static readonly float dodgeIframeDuration = 0.84f;
	public AudioClip dodgeSFX_Voice;
	public AudioClip[] hurtSFX_Voices;
	public AudioClip bounceSFX_Voice;
	public AudioClip[] moveStepSFX;

	/// <summary>
	/// Built from the person's short name in recCreateCharacter; the voice and SFX loaders pass it
	/// as the bundle to read from.
	/// </summary>
	public string chaBundleName = string.Empty;

	////Declare

	private bool initialized;
	private float recEmotionLastTime;
	private Ray jumpRay = new Ray(Vector3.zero, Vector3.down);
	private RaycastHit jumpRaycastHit;
	private Action.combineTypes recNewActionByCombineType = Action.combineTypes.None;
	/// <summary>
	/// recDamage counts applied or unapplied hits here. On the third hit it resets to 0 and starts
	/// a 3 s window in which further recDamage calls only update damageLastTime.
	/// </summary>
	private int hurtTime;
	private float hurtImmueStart;
	private float hurtImmueDuration = 3.0f;

	////Block

	public bool isBlocking;
	/// <summary>
	/// Holds -1 before any block, 0 when grounded and 1 in the air. blockApplyMove replays the
	/// matching animation only when this value changes.
	/// </summary>
	private int blockState = -1;
	public float blockScrollDirection;
	private Vector2 blockBlend = Vector2.zero;
	/// <summary>
	/// blockApplyMove multiplies this by blockBlend.x to push along world x; a blocked hit sets
	/// blockBlend.x to 1.
	/// </summary>
	private readonly float blockForce = -6f;
	private readonly float blockBlendSpeed = 12f;

	////Mercenary Offset X Move

	public bool isMovingMercenaryOffset;

	/// <summary>
	/// x drives the lerp from moveMercOfsPositions[0] to [1] in Update, and the offset move
	/// completes when x reaches 1.
	/// </summary>
	private Vector2 moveMercOfsFade = Vector2.zero;
	public float moveMercOfsSpeed = 6.4f;
	private Vector3[] moveMercOfsPositions = new Vector3[]{Vector3.zero, Vector3.zero};

	public bool moveMercOffsetX_TestEnabled;
	public float moveMercOffsetX_Test;

	/// <summary>
	/// The mercenary's z is pinned here by LateUpdate and passed to recMove as the destination z;
	/// the player is pinned at z 0.
	/// </summary>
	public static float mercenaryMoveDepth = 0.5f;

	/////

	void Awake()
	{
		// Awake and OnEnable both call initialization, and the initialized flag makes the setup
		// run only once, whichever fires first.
		initialization();
	}

	void OnEnable()
	{
		initialization();
	}

	void initialization()
	{
		if(!initialized)
		{
			// extendCha and the cached transform, collider and controller are what the rest of
			// this class and UnitDirector read in place of repeated GetComponent calls.
			extendCha = this;
			
			thisTransform = this.transform;
			thisCollider = GetComponent<Collider>();
			
			// The rest of the class calls unitControl directly, so the object needs a
			// CharacterController.
			unitControl = thisTransform.GetComponent(typeof(CharacterController)) as CharacterController;

			// The same instance id is handed to Unit.clearUnit_Character in OnDestroy.
			damageControlList.Add(gameObject.GetInstanceID());

			initialized = true;
		}
	}

	void Update()
	{
		if(mode == modes.Play)
		{
			if (isPlayer)
			{
				// A chain queued during the current action fires on the first frame the queue
				// qualifies. Once actChainEnd passes, the pending execute request is dropped
				// instead.
				if (actQueueExecute)
				{
					if (Time.time < actChainEnd)
					{
						// actIsQueueAvailable also requires the queue timestamp inside the chain
						// window and a newer order id. Only chained entries (actQueueChain) fire
						// from here.
						if (actIsQueueAvailable() && actQueueChain)
						{
							reqActionByChain();
							actQueueExecute = false;
							actQueueUsed = true;
						}
					}
					else
					{
						actQueueExecute = false;
					}
				}
			}
			else if (isMercenary)
			{
				if (isMovingMercenaryOffset)
				{
					// Offset moves bypass the CharacterController and write the transform
					// directly, lerping from the start to the target x.
					moveMercOfsFade = MathX.Fade01(moveMercOfsFade, moveMercOfsSpeed);
					thisTransform.position = VectorX.LerpV3(moveMercOfsPositions[0], moveMercOfsPositions[1], moveMercOfsFade.x);

					if (moveMercOfsFade.x >= 1f) { moveMercOfsFinish(); }
				}
				else
				{
					// Without an offset move in progress, the mercenary follows main by issuing
					// recMove calls.
					mercMoveInput();
				}
			}
		}
	}
	
	void FixedUpdate()
	{
		if (isReady && !isStopping)
		{
			if (mode == modes.Play)
			{
				if (isPlayer || isMercenary)
				{
					// moveForce is rebuilt from zero each tick. Only one state branch below adds
					// to it, in this priority: falling, bouncing, raise, dodge, block, hurt,
					// static charge, action, mercenary offset, move or jump, then plain gravity.
					moveForce = Vector3.zero;

					if (isFalling)
					{
						fallApplyMove();
					}
					else if (isBouncing)
					{
						bounceBlend = MathX.Fade01(bounceBlend, bounceBlendSpeed);
						// While bounceApplyMove is still rising, it resets bounceBlendFall every
						// tick, so this fade only matters once the bounce starts descending.
						bounceBlendFall = MathX.FadeOne(bounceBlendFall, jumpSpeedBlend);

						bounceApplyMove();
						bounceFinish();
					}
					else if (isRaise)
					{
						raiseApply();
					}
					else if (isDodging)
					{
						dodgeBlend = MathX.Fade01(dodgeBlend, dodgeBlendSpeed);
						dodgeBlendFall = MathX.FadeOne(dodgeBlendFall, jumpSpeedBlend);

						dodgeApplyMove();
						dodgeFinish();
					}
					else if (isBlocking)
					{
						blockBlend = MathX.Fade01(blockBlend, blockBlendSpeed);
						blockApplyMove();
					}
					else if (isHurting)
					{
						hurtBlend = MathX.Fade01(hurtBlend, hurtBlendSpeed);

						hurtApplyMove();
						hurtFinish();
					}
					else if(isCharging && actChargingData.chargeType == Action.chargeType.Static)
					{
						// A static charge holds the character in place, with only gravity applied.
						moveForce.y = gravityForce;
					}
					else if (isActing)
					{
						// Exceed actions (ids whose action part is above 79) get no clip-driven
						// motion, only gravity.
						if (isActingExceed)	moveForce.y = gravityForce;
						else actApplyMove();
					}
					else if (isMovingMercenaryOffset)
					{
						moveForce.y = gravityForce;
					}
					else if(isMoving || isJumping)
					{
						moveApply();
						// moveFinish runs only while moving, because a jump with no direction
						// input updates only the vertical force.
						if (isMoving) moveFinish();
					}
					else
					{
						moveForce.y = gravityForce;
					}

					if (unitControl.isGrounded)
					{
						// The post-run slide is added on top of the branch above, only on the
						// ground and only when no move is active.
						if (!isMoving) moveBreakSlideApply();

						if (isJumping)
						{
							// isJumpingUp stays true until jumpBlend.x reaches 1 in moveApply. A
							// grounded frame right after recJump therefore does not end the jump.
							if (isJumpingUp)
							{
								//wait until application trigger jump, backward compatibility
							}
							else if(!bounceFallFlag && !isSlipping && !isBlocking)
							{
								// Landings during a fall-bounce, a slip or a block are left to
								// their own handlers.
								jumpFinish();
							}
						}
						else
						{
							//idle on ground
						}
					}
					else
					{
						// On the first airborne frame without a jump state, the code checks
						// whether the character walked off a ledge. It does so only if the
						// controller reported no contact, or contact only above or at the sides,
						// and no other airborne state owns movement.
						if (!isJumping)	//first found on air
						{
							if (unitControl.collisionFlags == CollisionFlags.None || unitControl.collisionFlags == CollisionFlags.Above || unitControl.collisionFlags == CollisionFlags.Sides)
							{
								if (!isBouncing && !isDodging && !isFalling && !isRaise)
								{
									if (isActing)
									{
										// An action turns into a fall only when its clip motion is
										// within 5 degrees of straight along the facing. Clips
										// that move up or down keep control in the air.
										if (Vector3.Angle(moveWorldDirection * actScrollDirection, actGetClipMoveDirection()) <= 5)
										{
											jumpFallApply();
										}
									}
									else
									{
										jumpFallApply();
									}
								}
							}
						}
					}

					if (isMoving || isJumping || isHurting || isBouncing || isDodging || isFalling || isActing)
					{
						if(thisTransform.rotation != rolMovingTargetQuaternion)
						{
							// Actions turn at a rate of 14 instead of 18.
							thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, rolMovingTargetQuaternion, Time.deltaTime * (isActing ? 14f : rolMovingBlendSpeed));
						}
					}
					else
					{
						if (Time.time - syncStationaryStartTime > 3f)	//lobby character slow down, spare runtime
						{
							if (thisTransform.rotation != rolStayTargetQuaternion)
							{
								thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, rolStayTargetQuaternion, Time.deltaTime * rolStayBlendSpeed);
							}
						}
						else
						{
							if(thisTransform.rotation != rolMovingTargetQuaternion)
							{
								//wait for return to the previous moving ratation when wait lobby character to stop
								thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, rolMovingTargetQuaternion, Time.deltaTime * rolMovingBlendSpeed);
							}
						}
					}

					// Outside the rising phase, air actions advance jumpBlend 1.2 times faster
					// than a plain jump, which shortens their fall blend.
					if (isJumping || isActing)
					{
						if (isJumpingUp)
						{
							jumpBlend = MathX.Fade01(jumpBlend, jumpSpeedBlend);
						}
						else
						{
							jumpBlend = MathX.Fade01(jumpBlend, jumpSpeedBlend * (isActing ? 1.2f : 1f));
						}
					}

					// CharacterController.Move takes a displacement, so every force above is in
					// units per second and is scaled by the tick's delta time here.
					unitControl.Move(moveForce * Time.deltaTime);

					// actCurrent_CollisionFlags still holds the previous tick's flags, so this
					// detects the tick on which the controller first reports Below after having no
					// contact.
					if (actCurrent_CollisionFlags == CollisionFlags.None)
					{
						if (unitControl.collisionFlags == CollisionFlags.Below)	//first time to ground
						{
							if(!isBouncing && !isHurting)
							{
								if (isActing)
								{
									// Actions flagged for landing end through jumpFinish; other
									// actions keep playing and only spawn their landing effects.
									if(actCurrentData.landing) jumpFinish();
									else actLoadEfx_Landing(true);
								}
							}
						}
					}
					// Stored after Move, so actGetCombineType and the next tick's landing test
					// both see the latest contact state.
					actCurrent_CollisionFlags = unitControl.collisionFlags;
				}
			}
		}
	}

	void LateUpdate()
	{
		if (isReady)
		{
			if (mode == modes.Play)
			{
				if (isPlayer)
				{
					// Runs after the frame's movement so that any depth drift from the controller
					// is removed before rendering.
					if (waypointSnap)
					{
						thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y, 0f);
					}
				}
				else if (isMercenary)
				{
					if (waypointSnap)
					{
						thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y, mercenaryMoveDepth);
					}
				}
			}
		}
	}

	////Appereance

	public void recCreateCharacter(modes newMode, bool nIsPlayer, float nStartScrollDirection, int nId, string nName, DataBaseCharacter.persons nPerson, DataBaseCharacter.types nType, int nHairStyle, int nHairCol, int nWeapon, int nArmor, int nHeadgear)
	{
		// Must run before the character is used. It sets identity, person, hair and equipment, and
		// in Play or Guest mode the facing and camera. For the player outside the lobby, it also
		// loads voice clips and the action key table, then calls chaCustom.createCharacter last.
		mode = newMode;

		isPlayer = nIsPlayer;
		// An id of -1 marks the mercenary, which also registers it in the static field.
		isMercenary = (nId == -1);
		if (isMercenary) mercenary = this;

		uniqueId = nId;
		unitType = UnitDirector.types.Character;
		unitName = nName;

		chaPerson = nPerson;
		chaType = nType;

		hairStyle = nHairStyle;
		hairColor = nHairCol;

		equipId = new int[]{nWeapon, nArmor, nHeadgear, -1, -1, -1};

		chaBundleName = "asb_cha" + DataBaseCharacter.shortNames[(int)chaPerson].ToLower() + ".unity3d";

		if(mode == modes.Play || mode == modes.Guest)
		{
			if(isPlayer)
			{
				CameraControl.main.referenceNode = thisTransform;
				CameraControl.main.firstBlend = true;
			}

			if (mode == modes.Play)
			{
				moveScrollDirection = nStartScrollDirection;
				moveScrollDirectionLast = nStartScrollDirection;
				// Facing comes from the start direction, and then moveScrollDirection is cleared.
				// The character starts stationary, but moveScrollDirectionLast keeps the facing
				// for rolUpdateQuaternion.
				rolUpdateQuaternion();
				thisTransform.rotation = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
				moveScrollDirection = 0f;
			}
			else if (mode == modes.Guest)
			{
				// Guest characters get a random yaw between 135 and 225 degrees.
				thisTransform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(135f, 225f), 0f);
			}

			if (isPlayer)
			{
				if(!ClientManager.stayInLobby) CameraControl.main.xceedBGInitialize();

				moveStepSFX = new AudioClip[]
				{
					Resources.Load("Efx/Move/SFX/sfxMove_FootStep0") as AudioClip,
					Resources.Load("Efx/Move/SFX/sfxMove_FootStep1") as AudioClip
				};

				if (!ClientManager.stayInLobby)
				{
					string bundleName = "asb_cha" + DataBaseCharacter.shortNames[(int)chaPerson].ToLower() + ".unity3d";

					// Clip names are this prefix plus "_Dodge", "_Hurt1" to "_Hurt3" and
					// "_Bounce". The path form follows the same pattern with ".ogg" appended.
					string voicePrefix = "voiCha" + DataBaseCharacter.getTypeKey(chaType);
					string voicePath = "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)chaPerson] + "/Voices/voiCha" + DataBaseCharacter.getTypeKey(chaType);

					dodgeSFX_Voice = DataManager.assetLoad<AudioClip>(bundleName, voicePrefix + "_Dodge", voicePath + "_Dodge.ogg");
					hurtSFX_Voices = new AudioClip[]
					{
						DataManager.assetLoad<AudioClip>(bundleName, voicePrefix + "_Hurt1", voicePath + "_Hurt1.ogg"),
						DataManager.assetLoad<AudioClip>(bundleName, voicePrefix + "_Hurt2", voicePath + "_Hurt2.ogg"),
						DataManager.assetLoad<AudioClip>(bundleName, voicePrefix + "_Hurt3", voicePath + "_Hurt3.ogg")
					};
					bounceSFX_Voice = DataManager.assetLoad<AudioClip>(bundleName, voicePrefix + "_Bounce", voicePath + "_Bounce.ogg");

					// Basic attack keys are the type number padded to four digits followed by
					// "00", "01" or "02". For example, a type value of 200 gives "020000". Skill
					// and item ids are padded to six digits, and -1 formats as "-000001".
					int chaTypePrefix = (int)chaType;
					DataStateCharacter chaState = DataManager.dataAccount.dataCharacters[DataManager.dataAccount.chaPlayingSlot];
					actionKeyData = new string[15]
					{
						string.Format("{0:0000}", chaTypePrefix) + "00",
						string.Format("{0:0000}", chaTypePrefix) + "01",
						string.Format("{0:0000}", chaTypePrefix) + "02",
						string.Format("{0:000000}", chaState.skillActiveSet[0]),
						string.Format("{0:000000}", chaState.skillActiveSet[1]),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", chaState.itemSet),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", -1),
						string.Format("{0:000000}", -1),
					};
				}
			}
		}

		// Runs after all appearance and equipment fields have been assigned.
		chaCustom.createCharacter();
	}

	/// <summary>
	/// Each slot behaves the same way: a non-negative id equips, and a negative id strips only when
	/// that slot currently holds something.
	/// </summary>
	public void recResetAppearance(int nEyeCol, int nHairStyle, int nHairCol, int nWeapon, int nArmor, int nHeadgear)
	{
		recSetHair(nHairStyle, nHairCol);

		if (nWeapon > -1) recEquipWeapon(nWeapon, 0, Element.types.Physical, 0);
		else if (equipId[0] != -1) recStrip(0);

		if (nArmor > -1) recEquip(nArmor, 1);
		else if (equipId[1] != -1) recStrip(1);

		if (nHeadgear > -1) recEquip(nHeadgear, 2);
		else if (equipId[2] != -1) recStrip(2);
	}

	public void recLobbyOSInspect()
	{
		chaAnimation.actLobbyOSInspect();
	}

	/// <summary>
	/// Both values are stored first, and chaCustom.setHeadDisplay(true) then refreshes the head.
	/// </summary>
	public void recSetHair(int newHairStyle, int newHairColor)
	{
		hairStyle = newHairStyle;
		hairColor = newHairColor;

		chaCustom.setHeadDisplay(true);
	}

	public void recSetHairStyle(int newHairStyle)
	{
		hairStyle = newHairStyle;
		
		chaCustom.setHeadDisplay(true);
	}

	/// <summary>
	/// A colour change only calls setHairColor, while style changes rebuild the head display.
	/// </summary>
	public void recSetHairColor(int newHairColor)
	{
		hairColor = newHairColor;
		chaCustom.setHairColor();
	}

	/// <summary>
	/// Only the id and slot are used here; the element and upgrade level are not read.
	/// </summary>
	public void recEquipWeapon(int equipmentId, int equipmentSlot, Element.types element, int upgradeLevel)
	{
		equipId[equipmentSlot] = equipmentId;
		chaCustom.equip(equipmentSlot);
	}

	/// <summary>
	/// Slots 3 and above are only recorded in equipId and are not sent to chaCustom.
	/// </summary>
	public void recEquip(int equipmentId, int equipmentSlot)
	{
		equipId[equipmentSlot] = equipmentId;
		if (equipmentSlot < 3) chaCustom.equip(equipmentSlot);
	}

	/// <summary>
	/// Clears the slot to -1. For slots 0 to 2 the model part is stripped, and a stripped weapon is
	/// replaced by the type's default.
	/// </summary>
	public void recStrip(int equipmentSlot)
	{
		equipId[equipmentSlot] = -1;

		if (equipmentSlot < 3)
		{
			chaCustom.strip(equipmentSlot);

			if (equipmentSlot == 0)
			{
				// The default weapon is indexed by (int)chaType / 100 - 1, so a type value of 200
				// reads entry 1.
				chaCustom.equipWeapon(ClientManager.getPathChaWeapon(DataBaseCharacter.defaultWeapon[((int)chaType / 100) - 1]));
			}
		}
	}

	public void recUseItem(int itemId)
	{
		Effect.playItemEfx(itemId, thisTransform);
	}

	/// <summary>
	/// Emotions are throttled to one per 0.2 s. The timestamp updates even when the state checks
	/// below reject the emotion.
	/// </summary>
	public void recGuestEmotion(Emotion.Types emotionType)
	{
		if (Time.time - recEmotionLastTime > 0.2f)
		{
			recEmotionLastTime = Time.time;

			if (!isMoving && !isJumping)
			{
				// Emotions play only from idle-like animation states and never while moving or
				// jumping.
				if (chaAnimation.state == ChaAnimation.states.Idle || chaAnimation.state == ChaAnimation.states.IdleDamaged || chaAnimation.state == ChaAnimation.states.Landing || chaAnimation.state == ChaAnimation.states.MoveBreak)
				{
					chaAnimation.actEmotionClear(emotionType, 0f);

					chaAnimation.currentEmotionData = ClientManager.getEmotionData(chaPerson, emotionType);
					if (chaAnimation.currentEmotionData != null)
					{
						// Emotions that need the weapon in the ready position swap it before the
						// emotion animation starts.
						if (chaAnimation.currentEmotionData.weaponAttachType == ChaCustom.weaponAttachTypes.Ready)
						{
							chaCustom.attachWeaponSwapToReady();
						}

						chaAnimation.actEmotion();
					}
				}
			}
		}
	}

	////Idle

	public void idleApply()
	{
		idleApply(0.0f);
	}

	/// <summary>
	/// On the ground this plays idle. In the air it hands over to the falling half of a jump that
	/// continues from the current vertical velocity.
	/// </summary>
	public void idleApply(float additiveBlendTime)
	{
		if(unitControl.isGrounded)
		{
			chaAnimation.actIdle(additiveBlendTime);
		}
		else
		{
			additiveFallingVelocity = unitControl.velocity.y;
			jumpResetUpPhase();
		}
	}

	/// <summary>
	/// Only CostumeStage mode reacts; other modes do nothing.
	/// </summary>
	public void recRelax()
	{
		if(mode == modes.CostumeStage)
		{
			chaAnimation.actCostumeRelax();
		}
		else
		{
		}
	}

	//// Move (on ground)

	public void recMove(float direction, bool speedMax, float posX, float posZ)
	{
		// Locked states ignore move input. A running action blocks movement until
		// actPosActionStart and after that is cancelled by the move.
		if(isDead || isFalling || isWaiting || isBouncing || isDodging || isHurting) return;

		if (isActing)
		{
			if (Time.time < actPosActionStart) return;
			else actFinish();
		}

		// Only x is compared by moveFinish; z is kept for direction use.
		moveDestination.x = posX;
		moveDestination.z = posZ;	//for calculating direction

		moveSetScrollDirection(direction);

		isMoving = true;
		isMovingMax = speedMax;
	}

	/// <summary>
	/// moveScrollDirectionLast always records the request, but the target rotation is recomputed
	/// only when the direction actually changes.
	/// </summary>
	void moveSetScrollDirection(float newScrollDirection)
	{
		moveScrollDirectionLast = newScrollDirection;

		if(moveScrollDirection != newScrollDirection)
		{
			moveScrollDirection = newScrollDirection;
			rolUpdateQuaternion();
		}
		else
		{
			//no need top update
		}
	}

	/// <summary>
	/// Only moves the stop point: moveFinish ends the run once the position passes this x.
	/// </summary>
	public void recMoveStop(float posX, float posZ)
	{
		moveDestination.x = posX;
		moveDestination.z = posZ;
	}

	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, this needs the ground plus any of three
	/// conditions. The right key must be held for more than 1, or an action that began from a run
	/// ended less than 0.1 s ago, or isMovingMax_LastTime was set within the last 0.4 s.
	/// </summary>
	public bool moveChkRightMax()
	{
		return unitControl.isGrounded && (InputX.keyRight_HT > 1 || moveMaxBeforeAction && Time.time - actEnd < 0.1f || Time.time - isMovingMax_LastTime < 0.4f);
	}

	/// <summary>
	/// Mirror of moveChkRightMax for the left key.
	/// </summary>
	public bool moveChkLeftMax()
	{
		return unitControl.isGrounded && (InputX.keyLeft_HT > 1 || moveMaxBeforeAction && Time.time - actEnd < 0.1f || Time.time - isMovingMax_LastTime < 0.4f);
	}

	/// <summary>
	/// Builds this tick's horizontal move and either jump or grounded gravity, and adds it to
	/// moveForce.
	/// </summary>
	void moveApply()
	{
		// Running uses 3.4 and otherwise the walking value applies. As set, that walking value is
		// 0 both on the ground and while jumping.
		moveSpeed = isMovingMax ? moveSpeedMinMax.y : isJumping ? moveSpeedMinMax.x*1.5f : moveSpeedMinMax.x;

		// An obstruction blocks movement only in the direction the character is pushing toward; a
		// scroll direction of 0 is never blocked.
		if (moveScrollDirection == 1f)
		{
			if (obstructRight) moveSpeed = 0f;
		}
		else if (moveScrollDirection == -1f)
		{
			if (obstructLeft) moveSpeed = 0f;
		}

		moveForceAdd = Vector3.zero;
		moveForceAdd.x = moveWorldDirection.x * moveSpeed * moveScrollDirection;
		moveForceAdd.z = moveWorldDirection.z * moveSpeed * moveScrollDirection;

		if (isJumping)
		{
			if (isJumpingUp)
			{
				// When the rise completes, jumpBlend is clamped to (1, 0) and isJumpingUp is
				// cleared. From the next tick on, the fall formula below applies.
				if (jumpBlend.x >= 1f)
				{
					jumpBlend.x = 1f;
					jumpBlend.y = 0f;
					isJumpingUp = false;
				}

				// Sinerp eases the upward force from jumpSpeed (16) to 0 across the rise.
				moveForceAdd.y = MathX.Sinerp(jumpSpeed, 0f, jumpBlend.x);
			}
			else
			{
				moveForceAdd.y = MathX.Sinerp(gravityForce, 0f + additiveFallingVelocity, jumpBlend.x);
			}
		}
		else
		{
			// Slipping halves only the horizontal part, because y is assigned after this line.
			if (isSlipping) moveForceAdd *= 0.5f;

			moveForceAdd.y = gravityForce;
			chaAnimation.moveRun();
		}

		moveForce += moveForceAdd;

		// Dust is spawned only while touching ground, so airborne moves leave none.
		if (unitControl.isGrounded) chaEffect.efxMoveDust();
	}

	/// <summary>
	/// Ends the run once x passes the destination in the travel direction. For example, with a
	/// scroll direction of -1 and a destination of 3.0, reaching x 2.95 ends it.
	/// </summary>
	public void moveFinish()
	{
		bool reachDistance = false;

		if (moveScrollDirection < 0f)
		{
			reachDistance = (thisTransform.position.x <= moveDestination.x);
		}
		else
		{
			reachDistance = (thisTransform.position.x >= moveDestination.x);
		}

		if (reachDistance)
		{
			isMoving = false;
			breakScrollDirection = moveScrollDirection;
			moveScrollDirection = 0f;

			if (unitControl.isGrounded && !isJumping)
			{
				// A stop from a run plays the break animation and starts a slide, at most once per
				// 0.5 s. Every other stop goes straight to idle.
				if (isMovingMax && Time.time - breakLastTime > 0.5f)
				{
					chaAnimation.moveBreak();
					breakBlend = 1f;
					breakLastTime = Time.time;
				}
				else
				{
					chaAnimation.actIdle();
				}
			}

			isMovingMax = false;

			// The mercenary is turned back to face +1 after every stop.
			if(isMercenary)
			{
				moveScrollDirection = 1f;
				moveScrollDirectionLast = 1f;
				rolUpdateQuaternion();
			}
		}
	}
	
	/// <summary>
	/// Slide speed is breakBlend × 5 along the last run direction, and breakBlend drops by 0.05 per
	/// tick. Starting from 1, the slide lasts about 20 ticks and stops early against an obstruction
	/// on that side.
	/// </summary>
	void moveBreakSlideApply()
	{
		if (breakBlend > 0f)
		{
			// A jump in its rising phase suspends the slide without consuming it.
			if (isJumping && isJumpingUp) return;

			if(breakScrollDirection == 1f && !obstructRight || breakScrollDirection == -1f && !obstructLeft)
			{
				moveForceAdd = Vector3.zero;
				moveForceAdd = moveWorldDirection * breakScrollDirection * (breakBlend * 5f);
				moveForceAdd.y = gravityForce;
				moveForce += moveForceAdd;

				breakBlend -= 0.05f;
			}
		}
	}

	/// <summary>
	/// Clears run and slide state but keeps moveScrollDirectionLast, so the character keeps its
	/// facing.
	/// </summary>
	public void moveReset()
	{
		isMoving = false;
		isMovingMax = false;
		moveScrollDirection = 0f;
		breakBlend = 0f;
		breakScrollDirection = 0f;
	}

	/// <summary>
	/// A stationary character uses the last direction, so LookRotation always receives a nonzero
	/// vector. In the lobby the stay target is the cross product with down: for moveWorldDirection
	/// (1,0,0) that is (0,0,-1).
	/// </summary>
	void rolUpdateQuaternion()
	{
		rolMovingTargetDirection = moveWorldDirection * (moveScrollDirection == 0f ? moveScrollDirectionLast : moveScrollDirection);
		rolMovingTargetQuaternion = Quaternion.LookRotation(rolMovingTargetDirection, Vector3.up);

		if (ClientManager.stayInLobby)
		{
			rolStayTargetDirection = Vector3.Cross(moveWorldDirection, Vector3.down);
			rolStayTargetQuaternion = Quaternion.LookRotation(rolStayTargetDirection, Vector3.up);
		}
		else
		{
			rolStayTargetDirection = rolMovingTargetDirection;
			rolStayTargetQuaternion = rolMovingTargetQuaternion;
		}
	}

	////Jump

	public bool jumpChk()
	{
		// Grounded only; during an action, a jump is allowed only after actPosActionStart and then
		// still subject to the jump interval.
		if(unitControl.isGrounded)
		{
			if(!isActing || (isActing && Time.time > actPosActionStart)) return jumpInterval.Check(Time.time);
		}

		return false;
	}

	/// <summary>
	/// A moving character may chain a jump immediately, while a standing one still waits for the
	/// interval.
	/// </summary>
	public bool jumpChainChk()
	{
		if (unitControl.isGrounded)
		{
			if(moveScrollDirection == 0f) return jumpInterval.Check(Time.time);
			else return true;
		}

		return false;
	}

	/// <summary>
	/// Starts a ground jump, cancelling the current action if it has passed actPosActionStart and
	/// refusing otherwise.
	/// </summary>
	public void recJump()
	{
		if(unitControl.isGrounded)
		{
			if (isActing)
			{
				if (Time.time >= actPosActionStart) actFinish();
				else return;
			}
			
			isJumping = true;
			isJumpingUp = true;

			jumpStep = 1; //1or2
			jumpBlend.y = 1f;
			jumpBlend.x = 0f;

			chaAnimation.jumpStart();

			jumpRay.origin = thisTransform.position;

			// Obstructions that do not block jumps are released so the character can pass over
			// them.
			if(obstructRight)
			{
				if(obstructRightObj.obstOnJump == false) obstructRight = false;
			}

			if(obstructLeft)
			{
				if(obstructLeftObj.obstOnJump == false) obstructLeft = false;
			}
		}
	}

	/// <summary>
	/// Lands from any jump. It resets jump state, stamps the jump interval, plays the landing for
	/// the current state, ends landing-flagged actions unless they combo on landing, and clears
	/// skill auras and spawned skills.
	/// </summary>
	public void jumpFinish()
	{
		additiveFallingVelocity = 0f;
		breakBlend = 0f;
		isJumping = false;
		jumpStep = 0;
		jumpInterval.lastTime = Time.time;
		jumpBlend = Vector2.zero;

		bool actActionCombo = false;

		if (isActing)
		{
			if (actCurrentData.landing) actActionCombo = true;
		}

		// Re-arms the air speed inheritance for the next air action.
		actAirMoveForceClearFlag = true;

		if (isFirstAppear)
		{
			StartCoroutine(chaAnimation.actIdleFirstAppear());
			isFirstAppear = false;
		}
		else
		{
			if (isMoving)
			{
				chaEffect.efxLandingDust();
			}
			else
			{
				if (isHurting || isBouncing)
				{
				}
				else if (isActing)
				{
					if (actCurrentData.landing)
					{
						chaAnimation.jumpActionLanding(actCurrentData.animLandingFlag ? actCurrentData.animLanding : string.Empty);
						actLoadEfx_Landing(false);

						// A landing action whose reaction is a landing combo is kept running so
						// the combo can follow.
						if (actCurrentData.reactionAvailable && actCurrentData.reactionEvent == Action.reactionEvent.OnLanding && actCurrentData.reactionType == Action.reactionType.Combo)
						{
							actActionCombo = false;
						}
					}
					else
					{
					}
				}
				else
				{
					chaAnimation.jumpLanding();
				}

				if (!isHurting && !isBouncing) chaEffect.efxLandingDust();
			}
		}

		if(actActionCombo)
		{
			actFinish();
		}

		// Every landing clears skill auras and interrupts spawned skills, whatever state the
		// character is in.
		chaEffect.efxAura.clearSkill_ByDamage();
		actClearSkill();
	}
	

	/// <summary>
	/// Enters the falling half of a jump directly, without a rise. Hurt, bounce, dodge, block,
	/// raise and charge all use this to hand over to falling in the air.
	/// </summary>
	void jumpResetUpPhase()
	{
		isJumpingUp = false;
		jumpBlend.x = 1f;
		jumpBlend.y = 0f;
		isJumping = true;
	}

	/// <summary>
	/// Walking off a ledge cancels the action and clears both the queue and the current action id.
	/// </summary>
	void jumpFallApply()
	{
		isJumping = true;
		isJumpingUp = false;
		jumpStep = 1;
		jumpBlend = new Vector2(1f, 0f);
		actFinish();
		actClearQueue();
	}

	/// <summary>
	/// Only the player is obstructed. Monsters, props and enemy characters obstruct it according to
	/// their obstOnMove, obstOnAtk or obstOnJump flags. Enemy characters count only while not
	/// falling or dead, and unknown unit types always obstruct.
	/// </summary>
	public void recMessageObstruct(UnitObstruct obsCollider)
	{
		if (isPlayer)
		{
			if(unitControl.isGrounded)
			{
				if(obsCollider.unitType == UnitDirector.types.Monster)
				{
					if (isActing)
					{
						if (obsCollider.obstOnAtk) applyObstruct(obsCollider);
					}
					else
					{
						if (obsCollider.obstOnMove) applyObstruct(obsCollider);
					}
				}
				else if (obsCollider.unitType == UnitDirector.types.Character)
				{
					if (obsCollider.character.team != team)
					{
						if (!obsCollider.character.isFalling && !obsCollider.character.isDead)
						{
							if (isActing)
							{
								if (obsCollider.obstOnAtk) applyObstruct(obsCollider);
							}
							else
							{
								if (obsCollider.obstOnMove) applyObstruct(obsCollider);
							}
						}
					}
				}
				else if(obsCollider.unitType == UnitDirector.types.Prop)
				{
					if (isActing)
					{
						if (obsCollider.obstOnAtk) applyObstruct(obsCollider);
					}
					else
					{
						if (obsCollider.obstOnMove) applyObstruct(obsCollider);
					}
				}
				else
				{
					applyObstruct(obsCollider);
				}
			}
			else
			{
				// In the air, a unit that is neither acting nor jumping is not obstructed by
				// monsters, characters or props.
				if (obsCollider.unitType == UnitDirector.types.Monster)
				{
					if (isActing)
					{
						if (obsCollider.obstOnAtk) applyObstruct(obsCollider);
					}
					else if (isJumping)
					{
						if (obsCollider.obstOnJump) applyObstruct(obsCollider);
					}
				}
				else if (obsCollider.unitType == UnitDirector.types.Character)
				{
					if (obsCollider.character.team != team)
					{
						if (!obsCollider.character.isFalling && !obsCollider.character.isDead)
						{
							if (isActing)
							{
								if (obsCollider.obstOnAtk) applyObstruct(obsCollider);
							}
							else if (isJumping)
							{
								if (obsCollider.obstOnJump) applyObstruct(obsCollider);
							}
						}
					}
				}
				else if (obsCollider.unitType == UnitDirector.types.Prop)
				{
					if (isActing)
					{
						if (obsCollider.obstOnAtk) applyObstruct(obsCollider);
					}
					else if (isJumping)
					{
						if (obsCollider.obstOnJump) applyObstruct(obsCollider);
					}
				}
				else
				{
					applyObstruct(obsCollider);
				}
			}
		}
	}

	/// <summary>
	/// The side is chosen from the direction toward the obstruction's parent. Force into it is
	/// zeroed at once, and a fresh id starts a 0.24 s timeout.
	/// </summary>
	void applyObstruct(UnitObstruct obsCollider)
	{
		if (getMoveScrollDirection(thisTransform, obsCollider.transform.parent) == 1f)
		{
			obstructRight = true;
			obstructRightObj = obsCollider;
			if (moveScrollDirection == 1f) moveForce = Vector3.zero;
			obstructRightCallbackId = Callback.GenerateId(obstructRightCallbackId, 1000000);
			StartCoroutine(obstructRightClear(obstructRightCallbackId));
		}
		else
		{
			obstructLeft = true;
			obstructLeftObj = obsCollider;
			if (moveScrollDirection == -1f) moveForce = Vector3.zero;
			obstructLeftCallbackId = Callback.GenerateId(obstructLeftCallbackId, 1000000);
			StartCoroutine(obstructLeftClear(obstructLeftCallbackId));
		}
	}

	/// <summary>
	/// Clears the flag only if no newer obstruction on this side has replaced the id; a repeated
	/// contact extends the block.
	/// </summary>
	IEnumerator obstructRightClear(int callbackId)
	{
		yield return new WaitForSeconds(0.24f);
		if (callbackId == obstructRightCallbackId) obstructRight = false;
	}

	/// <summary>
	/// Same id check as the right side.
	/// </summary>
	IEnumerator obstructLeftClear(int callbackId)
	{
		yield return new WaitForSeconds(0.24f);
		if (callbackId == obstructLeftCallbackId) obstructLeft = false;
	}

	////Action / To Animation

	public void reqActionByID(int actionID)
	{
		// Grounded only. The action is queued as a non-chain request and requested at once.
		if (unitControl.isGrounded)
		{
			actQueueKey = Action.convertIdToKey(actionID);
			actQueueTimeStamp = Time.time;
			actQueueChain = false;
			actQueueOrderId = Callback.GenerateId(actQueueOrderId, 100000000);
			reqAction();
		}
	}

	/// <summary>
	/// actGetId writes actQueueKey as a side effect, and reqAction then reads that key.
	/// </summary>
	public void reqActionByKey(InputX.keys key)
	{
		int newActionId = actGetId(key);
		
		if (newActionId >= 0)
		{
			reqAction();
		}
	}

	/// <summary>
	/// For combos that switch to jump types, an airborne chain enters the falling phase from zero
	/// velocity and skips the air float.
	/// </summary>
	public void reqActionByChain()
	{
		if(actCurrentData.comboOverrideCombineTypeToJump && !unitControl.isGrounded)
		{
			isJumping = true;
			isJumpingUp = false;
			jumpBlend.x = 0;
			jumpBlend.y = 0;
			additiveFallingVelocity = 0f;
			actAirPrePhase = false;
		}

		reqAction();
	}

	/// <summary>
	/// Returns true when a matching skill action exists for the current ground or air state. The
	/// player requests it immediately, while the mercenary first runs its offset move.
	/// </summary>
	public bool reqActionSkill(int skillId)
	{
		if (isDead || isFalling || isWaiting || isBouncing || isHurting || isBlocking) return false;
		// Actions whose id modulo 1,000,000 exceeds 390000 cannot be interrupted by a skill.
		if (isActing && (actCurrent_Id % 1000000) > 390000) return false;

		// The key is skillId / 10000 padded to six digits, then "_00" on the ground or "_06" in
		// the air, then "_00". For example, 1234567 gives "000123_00_00" on the ground.
		string skillActionKey = string.Format("{0:000000}", (skillId / 10000)) + "_" + string.Format("{0:00}", unitControl.isGrounded ? 0 : 6) + "_00";

		if(DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(skillActionKey))
		{
			actQueueKey = skillActionKey;

			if (!isMercenary)
			{
				reqAction();
			}
			else
			{
				// actQueueKey stays set, so moveMercOfsFinish can request the same action when the
				// offset move ends.
				moveMercOfsProcess(DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[skillActionKey].mercenaryOffsetX);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Allocates a serial, records a local "serial#time" key, gathers target data and defers
	/// recAction one frame. actQueueKey must exist in the action table, because the dictionary
	/// indexer throws otherwise.
	/// </summary>
	public void reqAction()
	{
		DataBaseCharacter.ActionData tempActionData = DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[actQueueKey];
		actAuthorize_Serial = actGetSerialNumber();
		actAuthorize_Time = Time.time;

		actAuthorize_LocalKey = actAuthorize_Serial + "#" + actAuthorize_Time;
		actReq_Id = Action.convertKeyToId(actQueueKey);
		actReq_TargetData = actGetSkillTargetData(tempActionData, 0f);
		actAuthorize_LocalList.Add(actAuthorize_LocalKey);
		StartCoroutine(reqAction_ByLocal(actReq_Id, actAuthorize_Serial, actAuthorize_Time, actReq_TargetData));
	}

	/// <summary>
	/// The arguments are captured when the request is made, so field changes before the frame ends
	/// do not alter the action that runs.
	/// </summary>
	IEnumerator reqAction_ByLocal(int newActionId, int serialNumber, float timeStamp, string targetData)
	{
		yield return new WaitForEndOfFrame();
		recAction(newActionId, 0f, serialNumber, timeStamp, targetData);
	}

	/// <summary>
	/// Removes and reports only the first match; unknown or already consumed keys return false.
	/// </summary>
	public bool chkAction_IsLocalAuthorize(string key)
	{
		for (int i = 0; i < actAuthorize_LocalList.Count; i++)
		{
			if (actAuthorize_LocalList[i] == key)
			{
				actAuthorize_LocalList.RemoveAt(i);
				return true;
			}
		}

		return false;
	}

	//// Action Launching Process

	public IEnumerator reqActionLaunch(InputX.keys key)
	{
		// Only the key that started the charge can launch it, and only one launch runs at a time.
		// If an action is still running, the launch waits at least 0.5 s.
		if (actChargingInputKey == key)
		{
			if (!actLaunchingProcess)
			{
				actLaunchingProcess = true;
				//launching process

				if (Time.time < actEnd) yield return new WaitForSeconds(Mathf.Max(0.5f, actEnd - Time.time));

				//charging to launch logic, it's clip name, next launching key
				if (actChargingKey != string.Empty)
				{
					// Takes the first six characters of the charging key and appends the current
					// combine type, then "_00".
					string newLaunchingKey = actChargingKey.Substring(0, 6) + "_";

					Action.combineTypes currenCombineType = actGetCombineType();

					string newKey = newLaunchingKey + string.Format("{0:00}", (int)currenCombineType) + "_00";

					if (DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(newKey))
					{
						actChargingId = Action.convertKeyToId(newKey);
						actChargingKey = newKey;
					}
					else
					{
						// The exact combine type is used whenever its key exists. Compatible types
						// are accepted only if chargeAvailable, and the first match wins.
						Action.combineTypes[] compatibleCombineType = Action.GetCompatibleType(currenCombineType);

						for (int i = 0; i < compatibleCombineType.Length; i++)
						{
							newKey = newLaunchingKey + string.Format("{0:00}", (int)compatibleCombineType[i]) + "_00";

							if (DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(newKey))
							{
								if(DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[newKey].chargeAvailable)
								{
									actChargingId = Action.convertKeyToId(newKey);
									actChargingKey = newKey;
									break;
								}
							}
						}
					}

					DataBaseCharacter.ActionData tempActionData = DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[actChargingKey];

					// Clearing the flag lets the next key-up start another launch.
					actLaunchingProcess = false;
				}
				else
				{
					//cant find related launching key
					actLaunchingProcess = false;
				}
			}
		}
	}

	/// <summary>
	/// Builds the target string that recAction and actLoadEfx_Apply split. Charge actions give a
	/// comma list for the ground or air launching effects, and other actions give "once#trigger"
	/// with a comma list on each side. Entries are "na" for sysEfx paths or missing lists. Other
	/// paths are instantiated briefly to run preFindTarget and then destroyed, so two once effects
	/// with the second a sysEfx and no trigger list give "targets,na#na".
	/// </summary>
	public string actGetSkillTargetData(DataBaseCharacter.ActionData tempActionData, float chargeRate)
	{
		string rtnStr = string.Empty;

		if(tempActionData.chargeAvailable)
		{
			if(unitControl.isGrounded)
			{
				if(tempActionData.chargeEfxLaunchingGroundFlag)
				{
					for(int i = 0; i < tempActionData.chargeEfxLaunchingGround.Length; i++)
					{
						if(tempActionData.chargeEfxLaunchingGround[i].Contains("sysEfx"))
						{
							rtnStr += (i > 0 ? "," : string.Empty) + "na";
						}
						else
						{
							rtnStr += (i > 0 ? "," : string.Empty);
							SkillControl skillControl = actLoadEfx_SkillControl(tempActionData.chargeEfxLaunchingGround[i], true);
							rtnStr += skillControl.preFindTarget(chargeRate, team);
							Destroy(skillControl.gameObject);
						}
					}
				}
				else
				{
					rtnStr += "na";
				}
			}
			else
			{
				if(tempActionData.chargeEfxLaunchingAirFlag)
				{
					for(int i = 0; i < tempActionData.chargeEfxLaunchingAir.Length; i++)
					{
						if(tempActionData.chargeEfxLaunchingAir[i].Contains("sysEfx"))
						{
							rtnStr += (i > 0 ? "," : string.Empty) + "na";
						}
						else
						{
							rtnStr += (i > 0 ? "," : string.Empty);
							SkillControl skillControl = actLoadEfx_SkillControl(tempActionData.chargeEfxLaunchingAir[i], true);
							rtnStr += skillControl.preFindTarget(chargeRate, team);
							Destroy(skillControl.gameObject);
						}
					}
				}
				else
				{
					rtnStr += "na";
				}
			}

			return rtnStr;
		}
		else
		{
			if (tempActionData.efxOnceFlag)
			{
				for (int i = 0; i < tempActionData.efxOnce.Length; i++)
				{
					if(tempActionData.efxOnce[i].Contains("sysEfx"))
					{
						rtnStr += (i > 0 ? "," : string.Empty) + "na";
					}
					else
					{
						rtnStr += (i > 0 ? "," : string.Empty);
						SkillControl skillControl = actLoadEfx_SkillControl(tempActionData.efxOnce[i], true);
						rtnStr += skillControl.preFindTarget(chargeRate, team);
						Destroy(skillControl.gameObject);
					}
				}
			}
			else
			{
				rtnStr += "na";
			}

			rtnStr += "#";

			if (tempActionData.efxTriggerFlag)
			{
				for (int i = 0; i < tempActionData.efxTrigger.Length; i++)
				{
					if(tempActionData.efxTrigger[i].Contains("sysEfx"))
					{
						rtnStr += (i > 0 ? "," : string.Empty) + "na";
					}
					else
					{
						rtnStr += (i > 0 ? "," : string.Empty);
						SkillControl skillControl = actLoadEfx_SkillControl(tempActionData.efxTrigger[i], true);
						rtnStr += skillControl.preFindTarget(chargeRate, team);
						Destroy(skillControl.gameObject);
					}
				}
			}
			else
			{
				rtnStr += "na";
			}

			return rtnStr;
		}
	}

	/// <summary>
	/// Starts an action after the deferred request. It resets per-action counters, captures the air
	/// speed and facing, clears movement and hit records, then reads the action data. It sets the
	/// timing windows, spawns effects, sounds and camera views, plays the animation and records
	/// combo follow-up keys.
	/// </summary>
	public void recAction(int newActionId, float chargeTime, int serialNumber, float timeStamp, string targetData)
	{
		// Actions that arrive while a locked state is active cancel the current action and clear
		// the queue.
		if (isDead || isFalling || isWaiting || isBouncing || isHurting || isBlocking)
		{
			actFinish();
			actClearQueue();
			return;
		}

		actCurrent_Id = newActionId;
		actCurrent_Key = Action.convertIdToKey(newActionId);
		actCurrent_SerialNumber = serialNumber;
		actCurrent_SerialReference = serialNumber;
		actCurrent_TotalHit = 0;
		actCurrent_CalculateSubHit = false;
		actQueueOrderId = 0;
		actQueueOrderLast = -1;
		actCurrent_ReactionFlag = false;
		actQueueChain = false;

		// The mercenary always acts facing +1 and is turned there immediately.
		if (isMercenary)
		{
			moveScrollDirection = 1f;
			moveScrollDirectionLast = 1f;
			rolUpdateQuaternion();
			thisTransform.rotation = rolMovingTargetQuaternion;
		}

		if (isJumping)
		{
			// Only the first air action after landing inherits the horizontal speed; later air
			// actions start with 0.
			if (actAirMoveForceClearFlag)
			{
				if (isMoving) actAirMoveForce = isMovingMax ? moveSpeedMinMax.y : moveSpeedMinMax.x;
				else actAirMoveForce = 0f;
				
				actAirMoveForceClear = new Vector2(1f, 0f);
				actAirMoveForceClearFlag = false;
			}
			else
			{
				actAirMoveForce = 0f;
			}

			jumpResetUpPhase();
		}

		// The run state is recorded before moveReset clears it, for the post-action run check.
		moveMaxBeforeAction = isMovingMax;
		moveReset();

		actScrollDirection = moveScrollDirectionLast;
		actToggleDirection = false;

		// Emptying the hit registry lets each target part be hit again by the new action.
		damageTargetHits.Clear();

		chaEffect.efxWeaponTrailClearOverride();

		actAirPrePhase = true;

		// Action parts above 79 only set the exceed flags and the voice. They get no timing
		// windows, effects or animation here.
		if (Action.getActionId(newActionId) > 79)
		{
			if (DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(actCurrent_Key))
			{
				isActing = true;
				isActingExceed = true;
				actCurrentData = DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[actCurrent_Key];

				if(Config.userConfig.sfxEnabled)
				{
					if (isPlayer && actCurrentData.voiceFlag)
					{
						StartCoroutine(actSFX_Apply(actSFX_GetVoiceClip(actCurrentData.voice), actCurrentData.voiceDelayTime));
					}
				}
			}
			else
			{
				Debug.Log("Not found Action Key " + actCurrent_Key);
			}
		}
		else
		{
			if (DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(actCurrent_Key))
			{
				isActing = true;

				actCurrentData = DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[actCurrent_Key];

				actCurrent_Speed = actCurrentData.speed;
				actCurrent_CalculateSubHit = actCurrentData.splitCalculateSubHit;

				string animationKey = actUpdateActionTime();
				actCurrent_TriggerTime = 0;
				if (chaAnimation.actChainTriggerTime.ContainsKey(animationKey))
				{
					actCurrent_TriggerTime = chaAnimation.actChainTriggerTime[animationKey];
				}
				else
				{
					// Without a recorded trigger, the chain window opens at the clip end.
					actCurrent_TriggerTime = actLenght;
					DebugX.Log("Not found chain trigger time for animation clip " + animationKey);
				}
				actChainBegin = actStart + actCurrent_TriggerTime;
				actChainEnd = actStart + actCurrent_TriggerTime + actChainExtraTime;
				actPosActionStart = actStart + actCurrent_TriggerTime;

				actDelayEnd = actPosActionStart + actCurrentData.delay * actDelayMultiplyTime;
				// The air float lasts for the trigger time plus a quarter of the rest of the clip.
				// For example, a clip of 1.0 with a trigger of 0.6 floats until start + 0.7.
				actAirFloatEnd = actStart + actCurrent_TriggerTime + (actLenght - actCurrent_TriggerTime) * 0.25f;

				if (actCurrentData.chargeAvailable)
				{
					if (unitControl.isGrounded)
					{
						if (actCurrentData.chargeEfxLaunchingGroundFlag)
						{
							actLoadEfx_Apply(actCurrent_Id, actCurrentData, actCurrentData.chargeEfxLaunchingGround,
								chargeTime, ref actCurrent_SerialReference, timeStamp, targetData);
						}
					}
					else
					{
						if (actCurrentData.chargeEfxLaunchingAirFlag)
						{
							actLoadEfx_Apply(actCurrent_Id, actCurrentData, actCurrentData.chargeEfxLaunchingAir,
								chargeTime, ref actCurrent_SerialReference, timeStamp, targetData);
						}
					}
				}
				else
				{
					// Index 0 holds the once targets and index 1 the trigger targets, matching the
					// "#" layout from actGetSkillTargetData.
					string[] targetConvert = targetData.Split('#');

					if (actCurrentData.efxOnceFlag)
					{
						actLoadEfx_Apply(actCurrent_Id, actCurrentData, actCurrentData.efxOnce, chargeTime, ref actCurrent_SerialReference, timeStamp, targetConvert[0]);
					}

					if (actCurrentData.efxTriggerFlag)
					{
						float triggerTime;

						if (chaAnimation.actEfxTriggerTime.ContainsKey(animationKey))
						{
							triggerTime = chaAnimation.actEfxTriggerTime[animationKey];
						}
						else
						{
							triggerTime = actLenght;
							Debug.Log("Not found bullet trigger time for animation clip " + animationKey);
						}

						// Trigger effects wait for the clip's effect time; the coroutine re-checks
						// that this action is still current before spawning.
						StartCoroutine(recAction_LaunchTrigger(triggerTime, actCurrent_Id, actCurrentData, actCurrentData.efxTrigger,
							chargeTime, actCurrent_SerialNumber, actCurrent_SerialReference, timeStamp, Time.time, targetConvert[1]));
					}
				}

				if(Config.userConfig.sfxEnabled)
				{
					if(actCurrentData.sfxFlag)
					{
						StartCoroutine(actSFX_Apply(actSFX_GetSFXClip(actCurrentData.sfx), actCurrentData.sfxDelayTime));
					}

					if (isPlayer && actCurrentData.voiceFlag)
					{
						StartCoroutine(actSFX_Apply(actSFX_GetVoiceClip(actCurrentData.voice), actCurrentData.voiceDelayTime));
					}
				}

				chaEffect.efxWeaponTrailOverride(actCurrentData);

				if(chaCustom.wprControl != null) chaCustom.wprControl.ResetSubDamageHit();
				if(chaCustom.wplControl != null) chaCustom.wplControl.ResetSubDamageHit();

				if(actCurrentData.applyCameraViewByTime)
				{
					StartCoroutine(actApplyCameraViewByTime(actCurrent_Id, actCurrentData.applyCameraViewAtTime, actCurrentData.onDamageCameraView, actCurrentData.onDamageCameraViewDuration));
				}

				if (actCurrentData.comboType == dbActionParametric.ComboTypes.OverdriveCombo)
				{
					// Overdrive and Xceed combos are invulnerable for the clip length plus 0.2 s.
					iframeEndTime = Time.time + chaAnimation.myAnimation[animationKey].length + 0.2f;

					if(actCurrentData.consumeOverdriveGauge)
					{
						DataManager.characterBattleParameter.overdriveGaugeConsume();
						actOverdriveStartEfx();
					}
				}
				else if (actCurrentData.comboType == dbActionParametric.ComboTypes.XceedCombo)
				{
					iframeEndTime = Time.time + chaAnimation.myAnimation[animationKey].length + 0.2f;
				}

				chaAnimation.attack(animationKey, actCurrent_TriggerTime, actCurrentData.comboAvailable || actCurrentData.comboJumpEnabled);
			}
			else
			{
				DebugX.Log("Not found Action Key " + actCurrent_Key);
			}
		}

		// Combo entries with Auto or Xceed style set the follow-up keys; if several share a style,
		// the last one iterated wins.
		if (actCurrentData.comboAvailable)
		{
			actAutoChain_AutoKey = string.Empty;
			actAutoChain_XceedKey = string.Empty;

			foreach (KeyValuePair<string, DataBaseCharacter.ActionData.comboData> key in actCurrentData.combo)
			{
				switch(key.Value.style)
				{
					case dbActionParametric.ComboStyleTypes.Auto: actAutoChain_AutoKey = key.Value.key; break;
					case dbActionParametric.ComboStyleTypes.Xceed: actAutoChain_XceedKey = key.Value.key; break;
				}
			}
		}
		else
		{
			actAutoChain_AutoKey = string.Empty;
			actAutoChain_XceedKey = string.Empty;
		}
	}

	public void actOverdriveStartEfx()
	{
		// The effect is placed 0.5 units toward -z from the character and lives 3 s.
		ClientManager.chaEfxPools_OverdriveStart.UseObj(thisTransform.position + Vector3.forward * -0.5f, Quaternion.identity, 3f);
		CameraControl.main.shakeEfxStart(0.072f, 0.64f);
		UISound.Play(UISound.Clips.OverdriveStart);
	}

	public void actXceedStartEfx()
	{
		// The effect is placed 0.5 units from nodeCenter toward the camera.
		ClientManager.chaEfxPools_XceedStart.UseObj(nodeCenter.position + (CameraControl.main.transform.position - nodeCenter.position).normalized * 0.5f, Quaternion.identity, 0.75f);
		UISound.Play(UISound.Clips.OverdriveStart);
	}

	public void recCharacterActionClearChain()
	{
		actFinish();
	}

	/// <summary>
	/// Stamps actStart and actEnd from the clip chosen by charge availability and ground state, and
	/// returns that clip name. An empty name gives length 0, so the action ends at its start.
	/// </summary>
	string actUpdateActionTime()
	{
		actStart = Time.time;
		string animationKey = string.Empty;

		if (actCurrentData.chargeAvailable)
		{
			if (unitControl.isGrounded)
			{
				animationKey = actCurrentData.chargeAnimLaunchingGround;
			}
			else
			{
				animationKey = actCurrentData.chargeAnimLaunchingAir;
			}
		}
		else
		{
			animationKey = actCurrentData.anim;
		}

		actLenght = animationKey != string.Empty ? chaAnimation.myAnimation[animationKey].length : 0f;

		actEnd = actStart + actLenght;

		return animationKey;
	}

	/// <summary>
	/// Checking the serial keeps a delayed trigger from firing into a later action with the same
	/// id. The timestamp is advanced by the time spent waiting.
	/// </summary>
	IEnumerator recAction_LaunchTrigger(float nWaitTime, int nActionId, DataBaseCharacter.ActionData nActionData, string[] nEfxPaths,  float nChargeTimeInSeconds, int nCurrentSerialNumber, int nReferenceSerialNumber, float nTimeStampInSeconds, float startDelayTime, string nTargetData)
	{
		yield return new WaitForSeconds(nWaitTime);

		if (isActing && actCurrent_Id == nActionId && actCurrent_SerialNumber == nCurrentSerialNumber)
		{
			actLoadEfx_Apply(nActionId, nActionData, nEfxPaths, nChargeTimeInSeconds, ref nReferenceSerialNumber, nTimeStampInSeconds + (Time.time - startDelayTime), nTargetData);
		}
	}

	////Action / Charging

	public void recActionCharge(int newActionChargeId, int serialNumber, int timeStamp)
	{
		// Locked states ignore charges. Combine types up to 5 are accepted only on the ground and
		// 6 or more only in the air; Special_Move is accepted anywhere.
		if (isDead || isFalling || isWaiting || isBouncing || isHurting) return;

		recNewActionByCombineType = Action.getCombineType(newActionChargeId);

		if(recNewActionByCombineType != Action.combineTypes.Special_Move)
		{
			if(unitControl.isGrounded)
			{
				if((int)recNewActionByCombineType >= 6)
				{
					return;
				}
			}
			else
			{
				if((int)recNewActionByCombineType <= 5)
				{
					return;
				}
			}
		}

		actChargingId = newActionChargeId;
		actChargingKey = Action.convertIdToKey(newActionChargeId);
		actChargingData = DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[actChargingKey];
		actCurrent_ReactionFlag = false;

		//interrupt current action
		actFinish();
		isCharging = true;

		// A static charge stops movement and plays the ground or air charging clip. A moving
		// charge always times itself with the ground clip and plays it only when standing still.
		if(actChargingData.chargeType == Action.chargeType.Static)
		{
			moveReset();

			if (unitControl.isGrounded)
			{
				actLenght = chaAnimation.myAnimation[actChargingData.chargeAnimChargingGround].length;
				actStart = Time.time;
				actEnd = actStart + actLenght;

				chaAnimation.attackCharge(actChargingData.chargeAnimChargingGround);
			}
			else
			{
				jumpResetUpPhase();

				actLenght = chaAnimation.myAnimation[actChargingData.chargeAnimChargingAir].length;
				actStart = Time.time;
				actEnd = actStart + actLenght;

				chaAnimation.attackCharge(actChargingData.chargeAnimChargingAir);
			}
		}
		else
		{
			if (!isMoving && !isJumping)
			{
				actLenght = chaAnimation.myAnimation[actChargingData.chargeAnimChargingGround].length;
				actStart = Time.time;
				actEnd = actStart + actLenght;

				chaAnimation.attackCharge(actChargingData.chargeAnimChargingGround);
			}
			else
			{
				actLenght = chaAnimation.myAnimation[actChargingData.chargeAnimChargingGround].length;
				actStart = Time.time;
				actEnd = actStart + actLenght;
			}
		}

		bool chargingSkillFlag = false;
		string[] chargingSkillPath = new string[0];

		if (unitControl.isGrounded)
		{
			if(actChargingData.chargeEfxChargingGroundFlag)
			{
				chargingSkillPath = actChargingData.chargeEfxChargingGround;
				chargingSkillFlag = true;
			}
		}
		else
		{
			if(actChargingData.chargeEfxChargingAirFlag)
			{
				chargingSkillPath = actChargingData.chargeEfxChargingAir;
				chargingSkillFlag = true;
			}
		}

		if(chargingSkillFlag)
		{
			for(int i = 0; i < chargingSkillPath.Length; i++)
			{
				// Every charging effect gets the same serial, unlike actLoadEfx_Apply, which
				// advances the serial per effect.
				int chargingSerialNumber = serialNumber;

				SkillControl.SkillInfo skillNode = new SkillControl.SkillInfo(uniqueId, actChargingId, new SkillControl.targetInfo[0], thisTransform, chargingSerialNumber, timeStamp, 0f);

				SkillControl skillControl = actLoadEfx_SkillControl(chargingSkillPath[i], false);
				actCurrent_SkillControl.Add(skillControl);

				// Bone-snapped effects start at the named bone's position.
				if(skillControl.BoneSnap) skillControl.transform.position = unitBones[unitBonesHash[skillControl.BoneName]].position;
				skillControl.SetInfo(skillNode);
			}
		}
	}

	////Action / Efx

	public void actLoadEfx_Apply(int nActionId, DataBaseCharacter.ActionData nActionData, string[] nEfxPaths, float nChargeTimeInSeconds, ref int nSerialNumber, float nTimeStampInSeconds, string nTargetData)
	{
		// Each effect takes one serial for itself and one per target, and ref carries the counter
		// back to the caller. For example, starting at 5001000 with targets "a&b" and "na", effect
		// 0 gets 5001000 with targets 5001001 and 5001002, and effect 1 gets 5001003 with target
		// 5001004. The counter ends at 5001005. The target list needs at least as many comma parts
		// as there are paths.
		string[] targetConvert = nTargetData.Split(',');
		
		for (int i = 0; i < nEfxPaths.Length; i++)
		{
			int mainSerialNumber = nSerialNumber;
			nSerialNumber++;

			string[] targetPart = targetConvert[i].Split('&');
			List<SkillControl.targetInfo> targetInfoList = new List<SkillControl.targetInfo>();

			for (int k = 0; k < targetPart.Length; k++)
			{
				bool damageable = targetPart[k] != "na";
				// "na" marks a non-damageable slot, which is given the id "x0".
				targetInfoList.Add(new SkillControl.targetInfo(damageable, damageable ? targetPart[k] : "x0", nSerialNumber));
				nSerialNumber++;
			}

			// An empty path still consumes its serials but spawns nothing.
			if (nEfxPaths[i] != string.Empty)
			{
				if (nEfxPaths[i].Contains("sysEfx"))
				{
					SkillSystem.SkillInfo skillSystemInfo = new SkillSystem.SkillInfo(uniqueId, UnitDirector.types.Character, nActionId, null, null, thisTransform, mainSerialNumber, nTimeStampInSeconds, actGetChargeRateFromDuration(nChargeTimeInSeconds, nActionData));
					SkillRootObject skillRootObject = actLoadEfx_SkillSystem(nEfxPaths[i], Vector3.zero);
					actCurrent_SkillSystem.Add(skillRootObject);
					skillRootObject.StartSkill(skillSystemInfo);
				}
				else
				{
					SkillControl.SkillInfo skillInfo = new SkillControl.SkillInfo(uniqueId, nActionId, targetInfoList.ToArray(), thisTransform, mainSerialNumber, nTimeStampInSeconds, actGetChargeRateFromDuration(nChargeTimeInSeconds, nActionData));
					SkillControl skillControl = actLoadEfx_SkillControl(nEfxPaths[i], false);
					actCurrent_SkillControl.Add(skillControl);

					if (skillControl != null)
					{
						if (skillControl.BoneSnap) skillControl.transform.position = unitBones[unitBonesHash[skillControl.BoneName]].position;
						skillControl.SetInfo(skillInfo);
					}
				}
			}
		}
	}

	/// <summary>
	/// Instantiates an effect facing the last move direction under EffectRoot. Outside target
	/// pre-finding it also applies the aura tint, enables voice for the player and customizes
	/// bullets. The returned value is null when the prefab has no SkillControl.
	/// </summary>
	public SkillControl actLoadEfx_SkillControl(string nEfxPath, bool isPreFindTarget)
	{
		Quaternion quaternionDirection = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
		GameObject loadSkill = Instantiate(Resources.Load(nEfxPath), thisTransform.position, quaternionDirection) as GameObject;

		if(!isPreFindTarget)
		{
			if(loadSkill.GetComponent<EffectAuraTint>())
			{
				EffectAuraTint tintNode = loadSkill.GetComponent<EffectAuraTint>();
				chaEffect.efxAuraTint(new EffectAuraTint.Data(tintNode.tintColor,tintNode.tintSpeed,tintNode.delay));
			}

			if (isPlayer)
			{
				if (loadSkill.GetComponent<VoiceSoundControl>())
				{
					loadSkill.GetComponent<VoiceSoundControl>().enabled = true;
				}
			}

			if (loadSkill.GetComponent<ChaWeaponBullet>())
			{
				chaCustom.customBullet(loadSkill.GetComponent<ChaWeaponBullet>());
			}
		}

		loadSkill.transform.parent = ClientManager.EffectRoot;
		return loadSkill.GetComponent(typeof(SkillControl)) as SkillControl;
	}


	/// <summary>
	/// A zero direction means facing the last move direction; any other vector is used as the
	/// forward direction.
	/// </summary>
	public SkillRootObject actLoadEfx_SkillSystem(string nEfxPath, Vector3 EfxDir)
	{
		Quaternion quaternionDirection;

		if (EfxDir == Vector3.zero)
			quaternionDirection = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
		else
			quaternionDirection = Quaternion.LookRotation(EfxDir, Vector3.up);

		GameObject loadSkill = SkillSystem.createSkillSystem(Resources.Load(nEfxPath) as SkillSystem ,thisTransform.position, quaternionDirection);

		loadSkill.transform.parent = ClientManager.EffectRoot;
		return loadSkill.GetComponent<SkillRootObject>();
	}


	/// <summary>
	/// Active skill auras are kept only while acting, and are cleared when the current action would
	/// end. Charge auras are kept only while charging. Any other aura is cleared at once.
	/// </summary>
	void actLoadEfx_GetAura(SkillAura auraNode)
	{
		if (auraNode.Type == SkillAura.AuraTypes.skillActive)
		{
			if (isActing)
			{
				chaEffect.efxAura.addSkillActive(auraNode);
				auraNode.SendMessage("Clear", Mathf.Max(0f, actEnd - Time.time), SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				auraNode.SendMessage("Clear", 0f, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if(auraNode.Type == SkillAura.AuraTypes.skillCharge)
		{
			if(isCharging)
			{
				chaEffect.efxAura.addSkillCharge(auraNode);
			}
			else
			{
				auraNode.SendMessage("Clear", 0f, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{

		}

	}

	/// <summary>
	/// Spawns each landing effect of the current action at the character, facing the last move
	/// direction.
	/// </summary>
	void actLoadEfx_Landing(bool syncEffect)
	{
		if (actCurrentData.efxLandingFlag)
		{
			if (syncEffect)
			{
			}

			for (int i = 0; i < actCurrentData.efxLanding.Length; i++)
			{
				string newEfxPath = actCurrentData.efxLanding[i];

				Quaternion quaternionDirection = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
				GameObject loadSkill = Instantiate(Resources.Load(newEfxPath), thisTransform.position, quaternionDirection) as GameObject;
				loadSkill.transform.parent = ClientManager.EffectRoot;
			}
		}
	}

	/// <summary>
	/// Returns chargeMaxTime divided by the charge duration, clamped to 0 to 1, and 0 when no
	/// charge time is given. For example, a max of 2 with 4 s charged gives 0.5, and 1 s charged
	/// gives 1.
	/// </summary>
	float actGetChargeRateFromDuration(float nChargeTimeInSeconds, DataBaseCharacter.ActionData nActionData)
	{
		return Mathf.Clamp(nChargeTimeInSeconds > 0f ? nActionData.chargeMaxTime / nChargeTimeInSeconds : 0f, 0f, 1f);
	}

	/// <summary>
	/// The camera view is applied only if the same action is still running after the delay.
	/// </summary>
	IEnumerator actApplyCameraViewByTime(int actionId, float delay, CameraControl.OnDamageCameraViews cameraView, float duration)
	{
		yield return new WaitForSeconds(delay);

		if(isActing == true && actionId == actCurrent_Id)
		{
			CameraControl.main.StartCoroutine(CameraControl.main.startOnDamageCameraView(cameraView, duration));
		}
	}

	////Action / End

	public void actFinish()
	{
		// Setting actEnd to now anchors the 0.1 s post-action run window and the launch wait to
		// the real end. The action id and key remain until actClearQueue.
		isActing = false;
		actEnd = Time.time;

		DataManager.characterBattleParameter.damageChargeStackClear();

		if (actCurrent_sfx != null)
		{
			// Sounds are faded rather than stopped. SendMessage does not require a receiver.
			actCurrent_sfx.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
		}
		if (actCurrent_voice != null)
		{
			actCurrent_voice.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
		}

		chaEffect.efxWeaponTrailClearOverride();

		actClearEmptySkill();
	}

	/// <summary>
	/// Clears the current id and key as well as the queue, so actGetId stops looking for combos
	/// from the old action.
	/// </summary>
	public void actClearQueue()
	{
		actCurrent_Id = -1;
		actCurrent_Key = string.Empty;

		actQueueKey = string.Empty;
	}

	/// <summary>
	/// Destroyed Unity objects compare equal to null, so this prunes skills that have already
	/// destroyed themselves.
	/// </summary>
	public void actClearEmptySkill()
	{
		actCurrent_SkillControl.RemoveAll(
			delegate(SkillControl s)
			{
				return s == null;
			});
	}

	/// <summary>
	/// Iterating a copy keeps the loop stable if an interrupted skill changes the list. The list is
	/// then replaced with a fresh empty one.
	/// </summary>
	public void actClearSkill()
	{
		SkillControl[] _skillControls = actCurrent_SkillControl.ToArray();
		for (int i = 0; i < _skillControls.Length; i++)
		{
			if (_skillControls[i] != null)
			{
				_skillControls[i].SendMessage("InterruptSkill", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		actCurrent_SkillControl.Clear();
		actCurrent_SkillControl = new List<SkillControl>();
	}

	////Require New Actions

	public int actGetId(InputX.keys actionKey)
	{
		// Maps an input key to an action id and queues it. Inside the chain window, a combo of the
		// current action is tried first, falling back to compatible combine types. Otherwise the
		// regular "_00" action is used. Returns -1 when nothing matches.
		Action.combineTypes combineType = actGetCombineType();

		if (combineType == Action.combineTypes.None)
		{
			return -1;
		}

		bool newActionCombo = false;

		string newBaseActionKey = string.Empty;
		string newActionKey = string.Empty;

		if (DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(actCurrent_Key) && actIsInChainTime())
		{
			DataBaseCharacter.ActionData tempActionData = DataBase.AccessData<DataBaseCharacter>((int)chaType).actions[actCurrent_Key];

			if(tempActionData.comboAvailable)
			{
				newBaseActionKey = actGetBaseActionKey(combineType, actionKey);

				if (tempActionData.combo.ContainsKey(newBaseActionKey))
				{
					DataBaseCharacter.ActionData.comboData cd = tempActionData.combo[newBaseActionKey];
					newActionKey = cd.key;
					newActionCombo = true;
				}
				else
				{
					Action.combineTypes[] compatibleCombineType = Action.GetCompatibleType(combineType);
					// Compatible types are checked without a break here, so the last matching type
					// wins; the regular lookup below keeps the first.
					for (int i = 0; i < compatibleCombineType.Length; i++)
					{
						newBaseActionKey = actGetBaseActionKey(compatibleCombineType[i], actionKey);

						if (tempActionData.combo.ContainsKey(newBaseActionKey))
						{
							DataBaseCharacter.ActionData.comboData cd = tempActionData.combo[newBaseActionKey];
							newActionKey = cd.key;
							newActionCombo = true;
						}
					}
				}
			}
		}

		bool newActionRegular = false;

		if (!newActionCombo)
		{
			newBaseActionKey = actGetBaseActionKey(combineType, actionKey) + "_" + string.Format("{0:00}", 0);

			if (DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(newBaseActionKey))
			{
				newActionKey = newBaseActionKey;
				newActionRegular = true;
			}
			else
			{
				Action.combineTypes[] compatibleCombineType = Action.GetCompatibleType(combineType);
				for (int i = 0; i < compatibleCombineType.Length; i++)
				{
					newBaseActionKey = actGetBaseActionKey(compatibleCombineType[i], actionKey) + "_" + string.Format("{0:00}", 0);

					if (DataBase.AccessData<DataBaseCharacter>((int)chaType).actions.ContainsKey(newBaseActionKey))
					{
						newActionKey = newBaseActionKey;
						newActionRegular = true;
						break;
					}
				}
			}
		}

		if(newActionCombo)
		{
			actQueueKey = newActionKey;
			actQueueTimeStamp = Time.time;
			actQueueChain = true;
			actQueueOrderId = Callback.GenerateId(actQueueOrderId, 100000000);
			return Action.convertKeyToId(newActionKey);
		}
		else if(newActionRegular)
		{
			actQueueKey = newActionKey;
			actQueueTimeStamp = Time.time;
			actQueueChain = false;
			actQueueOrderId = Callback.GenerateId(actQueueOrderId, 100000000);
			return Action.convertKeyToId(newActionKey);
		}

		return -1;
	}

	////Action sharing

	int actGetSerialNumber()
	{
		// The counter steps by 1000 and wraps from 1,000,000 back to 1000. With uniqueId 7 this
		// gives 7001000, 7002000 and so on up to 7999000, then 7001000 again. Each action gets a
		// block of 1000 serials for its effects and targets.
		actSerialNumberCount += 1000;
		if (actSerialNumberCount >= 1000000)
		{
			actSerialNumberCount = 1000;
		}

		return uniqueId * 1000000 + actSerialNumberCount;
	}

	////Action support

	public void actSetQueueChain(string newActionKey)
	{
		// Queues a follow-up as a chain entry. Update fires it during the next chain window.
		actQueueKey = newActionKey;
		actQueueTimeStamp = Time.time;
		actQueueChain = true;
		actQueueOrderId = Callback.GenerateId(actQueueOrderId, 100000000);
	}

	/// <summary>
	/// Derives the input context from facing, movement and contact. The key matching the facing
	/// counts as move or run. The character counts as airborne when jumping, when the last contact
	/// was not ground, or when the current action forces jump types. Holding down or up picks the
	/// fall or rise variants, and ground has no rise variant.
	/// </summary>
	Action.combineTypes actGetCombineType()
	{
		bool onRightDir = Vector3.Dot(thisTransform.forward, moveWorldDirection) >= 0f;
		bool onMove = false;
		bool onMax = false;

		if(isMoving && isMovingMax)
		{
			onMax = true;
		}
		else
		{
			if(onRightDir)
			{
				onMax = (InputX.keyRight_HT > 1 && InputX.GetCmdRight_KeyHold());
			}
			else
			{
				onMax = (InputX.keyLeft_HT > 1 && InputX.GetCmdLeft_KeyHold());
			}
		}

		if(isMoving)
		{
			onMove = true;
		}
		else
		{
			if(onRightDir)
			{
				onMove = (InputX.GetCmdRight_KeyHold());
			}
			else
			{
				onMove = (InputX.GetCmdLeft_KeyHold());
			}
		}

		bool noDuration = false;

		if(isActing && actCurrentData != null)
		{
			noDuration = actCurrentData.comboOverrideCombineTypeToJump;
		}

		if(isJumping || (actCurrent_CollisionFlags != CollisionFlags.Below && actCurrent_CollisionFlags != (CollisionFlags.Below | CollisionFlags.Sides)) || noDuration)
		{
			if (onMax)
			{
				return InputX.GetCmdDown_KeyHold() ? Action.combineTypes.Jump_Move_Fall_Diagonal : InputX.GetCmdUp_KeyHold() ? Action.combineTypes.Jump_Move_Rise_Diagonal : Action.combineTypes.Jump_Move_Diagonal;
			}
			else if (onMove)
			{
				return InputX.GetCmdDown_KeyHold() ? Action.combineTypes.Jump_Move_Fall : InputX.GetCmdUp_KeyHold() ? Action.combineTypes.Jump_Move_Rise : Action.combineTypes.Jump_Move;
			}
			else
			{
				return InputX.GetCmdDown_KeyHold() ? Action.combineTypes.Jump_Use_Fall : InputX.GetCmdUp_KeyHold() ? Action.combineTypes.Jump_Use_Rise : Action.combineTypes.Jump_Normal;
			}
		}
		else if (actCurrent_CollisionFlags == CollisionFlags.Below || actCurrent_CollisionFlags == (CollisionFlags.Below | CollisionFlags.Sides))
		{
			if (onMax)
			{
				return InputX.GetCmdDown_KeyHold() ? Action.combineTypes.Move_Fall_Diagonal : Action.combineTypes.Move_Diagonal;
			}
			else if (onMove)
			{
				return InputX.GetCmdDown_KeyHold() ? Action.combineTypes.Move_Fall : Action.combineTypes.Move;
			}
			else
			{
				return InputX.GetCmdDown_KeyHold() ? Action.combineTypes.Normal_Fall : Action.combineTypes.Normal_A;
			}
		}

		return Action.combineTypes.None;
	}

	/// <summary>
	/// The input key value minus 4 selects the prefix; for example, a key value of 7 reads
	/// actionKeyData[3], the first active skill.
	/// </summary>
	string actGetBaseActionKey(Action.combineTypes type, InputX.keys actionKey)
	{
		return actionKeyData[(int)actionKey - 4] + Action.GetCombineKey(type);
	}

	/// <summary>
	/// The window is half-open: it includes actChainBegin and excludes actChainEnd.
	/// </summary>
	public bool actIsInChainTime()
	{
		return Time.time >= actChainBegin && Time.time < actChainEnd;
	}

	/// <summary>
	/// additionalDelay extends the delay end for the caller's check only.
	/// </summary>
	public bool actIsInDelayTime(float additionalDelay)
	{
		return Time.time < (actDelayEnd + additionalDelay);
	}

	/// <summary>
	/// The key must be set, it must have been queued inside the chain window, and its order id must
	/// be newer than the last one used.
	/// </summary>
	public bool actIsQueueAvailable()
	{
		return actQueueKey != string.Empty && actQueueTimeStamp >= actChainBegin && actQueueTimeStamp < actChainEnd && actQueueOrderId > actQueueOrderLast;
	}

	/// <summary>
	/// Moves the character by the clip's speed and angle. In the air it adds the inherited speed
	/// while it fades, then floats until actAirFloatEnd before falling from jumpBlend 0.7. A
	/// turning trigger in the clip flips the direction once per trigger edge, and action-level
	/// obstruction zeroes horizontal motion.
	/// </summary>
	void actApplyMove()
	{
		float actionMoveForce = actCurrent_Speed * chaAnimation.getClipMoveSpeed();

		if (isJumping)
		{
			actAirMoveForceClear = MathX.Fade01(actAirMoveForceClear, 1.6f);
			actionMoveForce += actAirMoveForce * actAirMoveForceClear.x;
		}

		moveForceAdd = Vector3.zero;
		moveForceAdd = actGetClipMoveDirection() * actionMoveForce;

		bool jumpFloatEnd = false;

		if (isJumping)
		{
			if (actAirPrePhase)
			{
				if (Time.time < actAirFloatEnd)
				{
					// During the float only 0.25% of gravity applies, so the character hangs in
					// the air.
					moveForceAdd.y += gravityForce * 0.0025f;
				}
				else
				{
					actAirPrePhase = false;
					jumpFloatEnd = true;
					jumpBlend.x = 0.7f;
					jumpBlend.y = 0f;
					isJumpingUp = false;
				}
			}
			else
			{
				moveForceAdd.y += MathX.Sinerp(gravityForce, additiveFallingVelocity, jumpBlend.x);
			}
		}
		else
		{
			moveForceAdd.y += gravityForce;
		}

		if (actToggleDirection)
		{
			if (!chaAnimation.getClipTurningTrigger())
			{
				DebugX.Log("Action Turning Trigger");

				actToggleDirection = false;
				actScrollDirection *= -1f;
				
				moveScrollDirection = actScrollDirection;
				moveScrollDirectionLast = actScrollDirection;
				rolUpdateQuaternion();
			}
		}
		else
		{
			if (chaAnimation.getClipTurningTrigger())
			{
				DebugX.Log("Action Turning Trigger");

				actToggleDirection = true;
				actScrollDirection *= -1f;

				moveScrollDirection = actScrollDirection;
				moveScrollDirectionLast = actScrollDirection;
				rolUpdateQuaternion();
			}
		}

		if(actCurrentData.obstruct)
		{
			if(actScrollDirection == 1f)
			{
				if(obstructRight)
				{
					moveForceAdd.x = 0;
					moveForceAdd.z = 0;
				}
			}
			else if(actScrollDirection == -1f)
			{
				if(obstructLeft)
				{
					moveForceAdd.x = 0;
					moveForceAdd.z = 0;
				}
			}
		}

		moveForce += moveForceAdd;

		if (jumpFloatEnd)
		{
			// The fall continues from the controller's last velocity instead of restarting from
			// rest.
			additiveFallingVelocity = unitControl.velocity.y;
		}
	}

	/// <summary>
	/// Clip angles map 0 to forward, 90 to down, 180 to back, 270 to up and 360 to forward again,
	/// slerping within each quarter. For example, 45 gives the midpoint between forward and down.
	/// </summary>
	public Vector3 actGetClipMoveDirection()
	{
		Vector3 actionDirection = moveWorldDirection * actScrollDirection;

		if (chaAnimation.getClipMoveDirection() <= 90f)
		{
			return Vector3.Slerp(actionDirection, Vector3.down, Mathf.InverseLerp(0f, 90f, chaAnimation.getClipMoveDirection()));
		}
		else if (chaAnimation.getClipMoveDirection() <= 180f)
		{
			return Vector3.Slerp(Vector3.down, -actionDirection, Mathf.InverseLerp(90f, 180f, chaAnimation.getClipMoveDirection()));
		}
		else if (chaAnimation.getClipMoveDirection() <= 270f)
		{
			return Vector3.Slerp(-actionDirection, Vector3.up, Mathf.InverseLerp(180f, 270f, chaAnimation.getClipMoveDirection()));
		}
		else
		{
			return Vector3.Slerp(Vector3.up, actionDirection, Mathf.InverseLerp(270f, 360f, chaAnimation.getClipMoveDirection()));
		}
	}

	/// <summary>
	/// The editor passes an asset path. Builds pass an empty path and load by name from the
	/// character bundle.
	/// </summary>
	AudioClip actSFX_GetVoiceClip(string fileName)
	{
		if (Application.isEditor) return DataManager.assetLoad<AudioClip>(chaBundleName, fileName, "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)chaPerson] + "/Voices/" + fileName + ".ogg");
		else return DataManager.assetLoad<AudioClip>(chaBundleName, fileName, string.Empty);
	}

	/// <summary>
	/// Same loading rule as the voice clips but under the SFX folder.
	/// </summary>
	AudioClip actSFX_GetSFXClip(string fileName)
	{
		if (Application.isEditor)	return DataManager.assetLoad<AudioClip>(chaBundleName, fileName, "Assets/Bundles/Characters/cha" + DataBaseCharacter.shortNames[(int)chaPerson] + "/SFX/" + fileName + ".ogg");
		else return DataManager.assetLoad<AudioClip>(chaBundleName, fileName, string.Empty);
	}

	/// <summary>
	/// The clip plays at the character's position when the delay ends, not where it was when the
	/// sound was requested.
	/// </summary>
	IEnumerator actSFX_Apply(AudioClip sfxClip, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		AudioSource.PlayClipAtPoint(sfxClip, thisTransform.position);
	}

	/// <summary>
	/// Counts hits per damaged part instance in damageTargetHits, even when applyDamage is false.
	/// Multi-hit actions may hit a part up to multiHitPerTarget times per action, and others only
	/// once. For example, with a limit of 3, contacts one to three damage and the fourth is
	/// ignored.
	/// </summary>
	public void actApplyDamage(Collider targetCollider, bool applyDamage, int damageOnPartIndex, int damageOnPartInstanceID, CollisionFlags collisionFlags, int hit)
	{
		if(targetCollider.CompareTag("Monster") || targetCollider.CompareTag("Creature") || targetCollider.CompareTag("Prop"))
		{
			if(actCurrentData.multiHitPerTarget_Flag)
			{
				if(damageTargetHits.ContainsKey(damageOnPartInstanceID))
				{
					if(damageTargetHits[damageOnPartInstanceID] < actCurrentData.multiHitPerTarget)
					{
						damageTargetHits[damageOnPartInstanceID]++;

						if(applyDamage)
						{
							reqApplyDamage(targetCollider, damageOnPartIndex, collisionFlags, hit);
						}
					}
					else
					{
						//do nothing
					}
				}
				else
				{
					damageTargetHits.Add(damageOnPartInstanceID, 1);

					if(applyDamage)
					{
						reqApplyDamage(targetCollider, damageOnPartIndex, collisionFlags, hit);
					}
				}
			}
			else
			{
				if(damageTargetHits.ContainsKey(damageOnPartInstanceID))
				{
					//does nothing
				}
				else
				{
					damageTargetHits.Add(damageOnPartInstanceID, 1);

					if(applyDamage)
					{
						reqApplyDamage(targetCollider, damageOnPartIndex, collisionFlags, hit);
					}
				}
			}
		}
		else if(targetCollider.CompareTag("Player") || targetCollider.CompareTag("Character") || targetCollider.CompareTag("Prop"))
		{
			if(actCurrentData.multiHitPerTarget_Flag)
			{
				if(damageTargetHits.ContainsKey(damageOnPartInstanceID))
				{
					if(damageTargetHits[damageOnPartInstanceID] < actCurrentData.multiHitPerTarget)
					{
						damageTargetHits[damageOnPartInstanceID]++;

						if(applyDamage)
						{
							reqApplyDamage(targetCollider, damageOnPartIndex, collisionFlags, hit);
						}
					}
					else
					{
						//do nothing
					}
				}
				else
				{
					damageTargetHits.Add(damageOnPartInstanceID, 1);

					if(applyDamage)
					{
						reqApplyDamage(targetCollider, damageOnPartIndex, collisionFlags, hit);
					}
				}
			}
			else
			{
				if(damageTargetHits.ContainsKey(damageOnPartInstanceID))
				{
					//does nothing
				}
				else
				{
					damageTargetHits.Add(damageOnPartInstanceID, 1);

					if(applyDamage)
					{
						reqApplyDamage(targetCollider, damageOnPartIndex, collisionFlags, hit);
					}
				}
			}
		}
		else if(targetCollider.CompareTag("Prop"))
		{
			Debug.Log("Hit the prop!!");
		}
	}

	/// <summary>
	/// Only monster targets are forwarded to ProcessManager. Split sub-hits add the hit index to
	/// the action id, and the direction comes from comparing x positions.
	/// </summary>
	void reqApplyDamage(Collider targetCollider, int damageOnPartIndex, CollisionFlags collisionFlags, int hit)
	{
		if(targetCollider.CompareTag("Monster"))
		{
			ProcessManager.monsterDamage((targetCollider.transform.GetComponent(typeof(MonDirector)) as MonDirector).uniqueId, uniqueId, actCurrent_CalculateSubHit ? actCurrent_Id + hit : actCurrent_Id, getScrollDirection(targetCollider.transform.position.x), damageOnPartIndex);
		}
		else if(targetCollider.CompareTag("Player"))
		{

		}
		else if(targetCollider.CompareTag("Prop"))
		{
		}

		actCurrent_TotalHit++;

		// An on-hit reaction fires only on the exact hit count, so it happens at most once per
		// action.
		if (actCurrentData.reactionAvailable && actCurrentData.reactionEvent == Action.reactionEvent.OnHit)
		{
			if (actCurrent_TotalHit == actCurrentData.reactionOnHit)
			{
				if (actCurrentData.reactionType == Action.reactionType.Animation)
				{
					actCurrent_Speed = actCurrentData.reactionSpeed;
					chaAnimation.attack(actCurrentData.reactionAnimation, 0f, false);
				}
				else if (actCurrentData.reactionType == Action.reactionType.Combo)
				{

				}
			}
		}
	}

	/// <summary>
	/// Equal x counts as +1.
	/// </summary>
	float getScrollDirection(float targetX)
	{
		return (thisTransform.position.x > targetX ? -1f : 1f);
	}

	/// <summary>
	/// Decides whether an incoming hit lands and reports the decision to the attacker's weapon.
	/// Exceed actions, blocks, dodges, invulnerability and death reject the hit, and blocks also
	/// show block feedback. A running action or charge may react instead, at most once until
	/// recAction or recActionCharge resets the flag.
	/// </summary>
	void recReaction_Unit(Action.ReactionInfo reactInfo)
	{
		if (isMercenary) return;

		bool damageApply = true;

		if ((isActing && isActingExceed) || isBlocking || isDodging || iframeEndTime > Time.time || isDead)
		{
			damageApply = false;

			if (isBlocking)
			{
				blockBlend.x = 1f;
				CameraControl.main.shakeEfxStart(0.02f, 0.125f);
				ClientManager.chaEfxPools_Block.UseObj(thisTransform.position, Quaternion.identity, 1f);
				ClientManager.dmgShow(0, ClientManager.damagePointTypes.Block, Effect.getEfxCharacterDamagePos(this), Vector3.left);
			}

			if(isDodging)
			{

			}
		}
		else if(!actCurrent_ReactionFlag)
		{
			//normal action process
			if (isActing)
			{
				if (actCurrentData.reactionAvailable)
				{
					if (actCurrentData.reactionEvent == Action.reactionEvent.OnDamage || actCurrentData.reactionEvent == Action.reactionEvent.OnDamageNearOnly || actCurrentData.reactionEvent == Action.reactionEvent.OnDamageFarOnly)
					{
						// damageImmueInterval also throttles reactions, so rapid hits cannot
						// trigger one reaction after another.
						if (damageImmueInterval.Check(Time.time))
						{
							if (Action.reactionDamageCheck(reactInfo, actCurrentData.reactionEvent))
							{
								if (reactionSideCheck(reactInfo, actCurrentData.reactionSide))
								{
									damageApply = false;
									actCurrent_ReactionFlag = true;

									actReactionOnDamageApply();
								}
							}
						}
					}
				}
			}
			//charging react
			else if (isCharging  && actChargingData.reactionAvailable)
			{
				if (actChargingData.reactionEvent == Action.reactionEvent.OnCharge)
				{
					if (damageImmueInterval.Check(Time.time))
					{
						if (reactionSideCheck(reactInfo, actChargingData.reactionSide))
						{
							damageApply = false;
							actCurrent_ReactionFlag = true;

							actReactionOnDamageApply();
						}
					}
				}
			}
		}

		reactInfo.damageApply = damageApply;
		reactInfo.reactorCollisionFlag = unitControl.collisionFlags;
		reactInfo.attackerWeaponNode.SendMessage("recReaction_UnitBack", reactInfo, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Animation reactions replay with the reaction speed and spawn their reaction effects facing
	/// the last move direction.
	/// </summary>
	void actReactionOnDamageApply()
	{
		if (actCurrentData.reactionType == Action.reactionType.Animation)
		{
			actCurrent_Speed = actCurrentData.reactionSpeed;
			chaAnimation.attack(actCurrentData.reactionAnimation, 0f, false);

			if (actCurrentData.reactionEfxFlag)
			{
				for (int i = 0; i < actCurrentData.reactionEfx.Length; i++)
				{
					Quaternion quaternionDirection = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
					GameObject loadSkill = Instantiate(Resources.Load(actCurrentData.reactionEfx[i]), thisTransform.position, quaternionDirection) as GameObject;
					loadSkill.transform.parent = ClientManager.EffectRoot;
				}
			}
		}
		else if (actCurrentData.reactionType == Action.reactionType.Combo)
		{

		}
	}

	/// <summary>
	/// Applies a hurt, unless the 3-hit limit window is active or the character is dead, falling or
	/// bouncing. Every call counts toward the limit, even with applyDamage false. For example,
	/// calls at times 10, 10.2 and 10.4 open an immunity window until 13.4.
	/// </summary>
	public void recDamage(int attackerUniqueId, bool applyDamage, float damageScrollDirection, int nRaiseStyle)
	{
		damageLastTime = Time.time;

		if (hurtTime < 3 && Time.time - hurtImmueStart > hurtImmueDuration && !isDead && !isFalling && !isBouncing)
		{
			if(applyDamage)
			{
				isHurting = true;
				moveReset();

				if (isJumping)
				{
					jumpResetUpPhase();
				}

				actFinish();

				// Collapsing every action window to now keeps queued chains and delays from firing
				// after the hit.
				actEnd = Time.time;
				actDelayEnd = Time.time;
				actChainBegin = Time.time;
				actChainEnd = Time.time;

				float extTime = 0f;

				// A nonzero raise style lifts the character. An already raised character has its
				// raise extended and shaken, and otherwise a plain hurt plays.
				if (nRaiseStyle != 0)
				{
					bounceClear();
					initialRaise(nRaiseStyle, attackerUniqueId, moveWorldDirection * damageScrollDirection, extTime);
				}
				else
				{
					if (isRaise)
					{
						raiseExtTime(extTime);
						chaEffect.efxShakeApply(0.6f, 1f);
						chaAnimation.actRaise();
					}
					else
					{
						RaiseStyle = 0;
						hurtBlend = new Vector2(0f, 1f);
						hurtScrollDirection = damageScrollDirection;

						chaAnimation.actHurt(unitControl.collisionFlags);
					}
				}

				if (isPlayer)
				{
					if(Config.userConfig.sfxEnabled)
					{
						if(hurtSFXInterval.Check(Time.time))
						{
							// Random.Range with integer bounds excludes the maximum, so one of the
							// three loaded hurt voices is chosen.
							AudioSFXLaunch.launchVoice(thisTransform.position, hurtSFX_Voices[UnityEngine.Random.Range(0, 3)], Config.userConfig.sfxVolume, true);
						}
					}
				}

				chaEffect.efxAura.clearSkill_ByDamage();
				actClearSkill();

				DataManager.characterBattleParameter.damageChargeStackClear();
			}

			hurtTime++;

			if (hurtTime >= 3)
			{
				hurtTime = 0;
				hurtImmueStart = Time.time;
			}
		}
	}

	/// <summary>
	/// The hurt push is eased by hurtBlend, and the fall part applies only when jumping.
	/// </summary>
	void hurtApplyMove()
	{
		float hurtMoveSpeedValue = MathX.SmoothStep(hurtMoveSpeed.x, hurtMoveSpeed.y, hurtBlend.x);

		if(!unitControl.isGrounded)
		{
			hurtMoveSpeedValue *= 2f;
		}

		Vector3 hurtMoveForceAdd = Vector3.zero;

		hurtMoveForceAdd.x = moveWorldDirection.x * hurtMoveSpeedValue * hurtScrollDirection;
		hurtMoveForceAdd.z = moveWorldDirection.z * hurtMoveSpeedValue * hurtScrollDirection;

		if (isJumping)
		{
			hurtMoveForceAdd.y = MathX.Sinerp(gravityForce, additiveFallingVelocity, hurtBlend.x);
		}
		else
		{
			hurtMoveForceAdd.y = gravityForce;
		}

		moveForce += hurtMoveForceAdd;
	}

	/// <summary>
	/// On the ground a finished hurt moves into waiting plus idle; in the air it continues as a
	/// fall from the current velocity.
	/// </summary>
	void hurtFinish()
	{
		if (hurtBlend.x >= 1f)
		{
			if (unitControl.isGrounded)
			{
				isWaiting = true;
				isHurting = false;

				if (!isActing)
				{
					chaAnimation.actIdle(0.1f);
				}
				else
				{
					Debug.LogError("Hut callback to Idle when Acting");
				}
			}
			else
			{
				isHurting = false;
				jumpResetUpPhase();
				additiveFallingVelocity = unitControl.velocity.y;
			}
		}
	}

	/// <summary>
	/// Style 1 lifts 2.4 up and 0.25 along the hit direction with a ground effect. Style 2 lifts
	/// only 0.05. Style 3 pulls to 1.85 above the attacker, offset 1.8 along
	/// VectorX.DirectionYtoZero, and looks the attacker up in ClientManager.monsters, so the id
	/// must be a monster's.
	/// </summary>
	void initialRaise(int raiseType, int attackerUniqueId, Vector3 newHurtDirection, float extTime)
	{
		RaiseStyle = raiseType;

		if (raiseType == 1)
		{
			loadEfx_ByGroundType("Efx/Move/Prefabs/objEfxMove_RaiseEfx_Medium", Vector3.zero);
			recRaise(thisTransform.position + Vector3.up * 2.4f + (newHurtDirection * 0.25f), extTime);
		}
		else if (raiseType == 2)
		{
			recRaise(thisTransform.position + Vector3.up * 0.05f, extTime);
		}
		else if (raiseType == 3)
		{
			recRaise(raiseGetAttacker(attackerUniqueId).position + Vector3.up * 1.85f + VectorX.DirectionYtoZero(raiseGetAttacker(attackerUniqueId).position, transform.position).normalized * 1.8f, extTime + 0.1f);
		}
	}

	Transform raiseGetAttacker(int attkerID)
	{
		return ClientManager.monsters[attkerID].transform;
	}

	/// <summary>
	/// Restarts the raise end time from now: 0.6 s for styles 1 and 3, 0.5 s for style 2, plus
	/// extTime.
	/// </summary>
	public void raiseExtTime(float extTime)
	{
		if (RaiseStyle == 1)
		{
			RaiseNode.EndTime = Time.time + 0.6f + extTime;
		}
		else if (RaiseStyle == 2)
		{
			RaiseNode.EndTime = Time.time + 0.5f + extTime;
		}
		else if (RaiseStyle == 3)
		{
			RaiseNode.EndTime = Time.time + 0.6f + extTime;
		}
	}

	/// <summary>
	/// Sets the raise center with an end time of 0.55 s plus extTime. The initial pull is recorded
	/// as the previous force so the first tick starts smoothly.
	/// </summary>
	void recRaise(Vector3 raiseTarget, float extTime)
	{
		isRaise = true;
		isWaiting = true;
		RaiseNode.changeCenter(raiseTarget, Time.time + 0.55f + extTime);
		RaiseForce = RaiseNode.calPullForce(transform.position);
		RaiseForcePrev = RaiseForce;
		chaAnimation.actRaise();
	}

	/// <summary>
	/// The pull may change by at most 4 per tick through MoveTowards, which prevents sudden jumps.
	/// </summary>
	void raiseApply()
	{
		if (RaiseNode.EndTime > Time.time)
		{
			RaiseForce = RaiseNode.calPullForce(thisTransform.position);
			RaiseForce = Vector3.MoveTowards(RaiseForcePrev, RaiseForce, 4f);
			moveForce += RaiseForce;
			RaiseForcePrev = RaiseForce;
		}
		else
		{
			raiseEnd();
		}
	}

	/// <summary>
	/// A timed-out raise hands over to falling from the current velocity and releases waiting.
	/// </summary>
	void raiseEnd()
	{
		isRaise = false;
		RaiseStyle = 0;
		additiveFallingVelocity = unitControl.velocity.y;
		jumpResetUpPhase();
		isWaiting = false;
	}

	/// <summary>
	/// A knock interrupts the raise immediately, without entering the fall.
	/// </summary>
	void raiseInterupt()
	{
		RaiseStyle = 0;
		isRaise = false;
		RaiseNode.EndTime = Time.time;
		isWaiting = false;
	}

	/// <summary>
	/// Knocks the character back. It refuses a fall or dead knock while already falling, cancels
	/// movement, action and skills, and collapses the action windows. It then picks bounce speeds
	/// from the fall and dead flags and starts the bounce animation facing forward or backward
	/// relative to the push. A dead knock also resets UI, starts the dead camera and grants 3 s of
	/// invulnerability.
	/// </summary>
	public void recKnock(float newBounceScrollDirection, bool applyFall, bool applyDead, int nBounceStyle)
	{
		if (isFalling)
		{
			if (applyFall)
			{
				DebugX.LogError("Apply Fall on isFalling State !!!");
				return;
			}

			if (applyDead)
			{
				DebugX.LogError("Apply Dead on isFalling State !!!");
				return;
			}
		}

		moveReset();

		if (isJumping)
		{
			jumpResetUpPhase();
		}

		chaEffect.efxAura.clearSkill_ByDamage();
		actClearSkill();

		actFinish();

		actEnd = Time.time;
		actDelayEnd = Time.time;
		actChainBegin = Time.time;
		actChainEnd = Time.time;

		isHurting = false;

		// A style of 0 is treated as style 1.
		bounceStyle = (nBounceStyle == 0 ? 1 : nBounceStyle);

		if (isRaise)
		{
			raiseInterupt();
		}

		bounceBlend = new Vector2(0f, 1f);
		bounceBlendFall = new Vector2(0f, 0f);
		bounceScrollDirection = newBounceScrollDirection;
		bounceFallFlag = applyFall;
		bounceDeadFlag = applyDead;

		if (applyFall)
		{
			if(applyDead) bounceSpeed_NormalStyle = bounceSpeedFall1Dead1;
			else bounceSpeed_NormalStyle = bounceSpeedFall1Dead0;
		}
		else
		{
			if(applyDead) bounceSpeed_NormalStyle = bounceSpeedFall0Dead1;
			else bounceSpeed_NormalStyle = bounceSpeedFall0Dead0;
		}

		isBouncing = true;

		if (applyDead)
		{
			UIX.groupPlayController.reset();
			UIPlay.main.StartCoroutine(UIPlay.main.dmgEfxDeadTrigger());
			iframeEndTime = Time.time + 3f;	//recover with iframe
			CameraControl.main.StartDeadView();
		}

		chaAnimation.actBounce((Vector3.Dot(thisTransform.forward, bounceScrollDirection * moveWorldDirection) >= 0f) ? ChaAnimation.bounceDirections.Forward : ChaAnimation.bounceDirections.Backward);
		AudioSFXLaunch.launchVoice(thisTransform.position, bounceSFX_Voice, 1f, true);
	}

	/// <summary>
	/// Horizontal speed is smoothstepped between the chosen style's x and y. Vertical speed is
	/// lerped from z to w during the rise, then blends from w toward gravity. For example, with
	/// (9,2,2,-2), horizontal goes 9 to 2 and vertical goes 2 to -2.
	/// </summary>
	void bounceApplyMove()
	{
		float bounceMoveSpeed = 0f;
		Vector2 bounceSpeed_ExtraStyle = Vector2.zero;
		Vector3 bounceMoveForceAdd = Vector3.zero;

		if(bounceStyle == 3)
		{
			bounceMoveSpeed = MathX.SmoothStep(bounceSpeed_ComboStyle.x, bounceSpeed_ComboStyle.y, bounceBlend.x);
			bounceSpeed_ExtraStyle = new Vector2(bounceSpeed_ComboStyle.z, bounceSpeed_ComboStyle.w);
		}
		else if (bounceStyle == 2)
		{
			bounceMoveSpeed = MathX.SmoothStep(bounceSpeed_CrushStyle.x, bounceSpeed_CrushStyle.y, bounceBlend.x);
			bounceSpeed_ExtraStyle = new Vector2(bounceSpeed_CrushStyle.z, bounceSpeed_CrushStyle.w);
		}
		else
		{
			bounceMoveSpeed = MathX.SmoothStep(bounceSpeed_NormalStyle.x, bounceSpeed_NormalStyle.y, bounceBlend.x);
			bounceSpeed_ExtraStyle = new Vector2(bounceSpeed_NormalStyle.z, bounceSpeed_NormalStyle.w);
		}

		bounceMoveForceAdd.x = moveWorldDirection.x * bounceMoveSpeed * bounceScrollDirection;
		bounceMoveForceAdd.z = moveWorldDirection.z * bounceMoveSpeed * bounceScrollDirection;

		if(bounceBlend.x >= 1f)
		{
			bounceMoveForceAdd.y = MathX.Sinerp(gravityForce, bounceSpeed_ExtraStyle.y, bounceBlendFall.x);
		}
		else
		{
			bounceMoveForceAdd.y = MathX.Lerp(bounceSpeed_ExtraStyle.x, bounceSpeed_ExtraStyle.y, bounceBlend.x);
			// Resetting the fall fade every rising tick makes the descent start from its beginning
			// once the rise completes.
			bounceBlendFall = new Vector2(1f, 0f);
		}

		moveForce += bounceMoveForceAdd;
	}

	/// <summary>
	/// No finish check runs until the blend passes 0.1, so the ground contact at the start of the
	/// knock does not end it.
	/// </summary>
	void bounceFinish()
	{
		if (bounceBlend.x > 0.1f)
		{
			bounceFinish_Normal();
		}
	}

	/// <summary>
	/// A fall-bounce lands into a fall, with crush style also spawning a crush effect. A plain
	/// bounce lands into waiting or a crush fall, and in the air it turns into a jump fall. A crush
	/// bounce in the air keeps bouncing until it lands.
	/// </summary>
	void bounceFinish_Normal()
	{
		if (bounceFallFlag)
		{
			if (bounceBlend.x >= 1f && unitControl.isGrounded)
			{
				if (bounceStyle == 2)
				{
					fall(2);
					loadEfx_ByGroundType("Efx/Move/Prefabs/objEfxMove_CrushEfx_Medium", Vector3.zero);
				}
				else
				{
					fall(0);
				}
			}
		}
		else
		{
			if (bounceBlend.x >= 1f)
			{
				if (unitControl.isGrounded)
				{
					if (bounceStyle == 2)
					{
						fall(2);
						loadEfx_ByGroundType("Efx/Move/Prefabs/objEfxMove_CrushEfx_Medium", Vector3.zero);
					}
					else
					{
						isWaiting = true;
						isBouncing = false;

						if (!isActing)
						{
							chaAnimation.actBounceEnd();
						}
						else
						{
							DebugX.LogError("Bounce callback to endBounce when Acting");
						}
					}

					StartCoroutine(waitFor_ReqCharacterBounceEnd());
				}
				else
				{
					if (bounceStyle != 2)
					{
						isBouncing = false;
						jumpResetUpPhase();
						additiveFallingVelocity = unitControl.velocity.y;

						StartCoroutine(waitFor_ReqCharacterBounceEnd());
					}
				}
			}
		}
	}

	IEnumerator waitFor_ReqCharacterBounceEnd()
	{
		yield return new WaitForSeconds(0.8f);
	}

	/// <summary>
	/// Style is reset only when a bounce was active.
	/// </summary>
	void bounceClear()
	{
		if (isBouncing)
		{
			isBouncing = false;
			bounceStyle = 0;
		}
	}

	/// <summary>
	/// Clears jump and bounce so the falling branch has sole priority in FixedUpdate.
	/// </summary>
	void fall(int fallFromBounceStyle)
	{
		isJumping = false;
		isBouncing = false;
		bounceFallFlag = false;

		isFalling = true;
		chaAnimation.actFall(fallFromBounceStyle);
	}

	/// <summary>
	/// The fall slides along the bounce direction at the fall clip's speed, under full gravity.
	/// </summary>
	void fallApplyMove()
	{
		float fallMoveSpeed = chaAnimation.getClipMoveSpeed();
		Vector3 fallMoveForceAdd = Vector3.zero;

		fallMoveForceAdd.x = moveWorldDirection.x * fallMoveSpeed * bounceScrollDirection;
		fallMoveForceAdd.z = moveWorldDirection.z * fallMoveSpeed * bounceScrollDirection;
		fallMoveForceAdd.y = gravityForce;

		moveForce += fallMoveForceAdd;
	}

	////Internal Use

	public void loadEfx_ByGroundType(string path, Vector3 EfxDir)
	{
		// The prefab must carry a SkillControl; it is given this unit, action id -1, serial -1 and
		// no targets.
		Quaternion quaternionDirection;
		if (EfxDir == Vector3.zero)
			quaternionDirection = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
		else
			quaternionDirection = Quaternion.LookRotation(EfxDir, Vector3.up);
		
		GameObject loadSkill = Instantiate(Resources.Load(path) as GameObject, transform.position, quaternionDirection) as GameObject;
		
		loadSkill.transform.parent = ClientManager.EffectRoot;
		SkillControl SkillCachText = loadSkill.GetComponent<SkillControl>();
		SkillCachText.SetInfo(new SkillControl.SkillInfo(uniqueId, -1, nullTargetInfo, transform, -1, Time.time, 0f));
	}

	//// Awake

	public void recAwake()
	{
		// Plays the continue effect and awake animation, then grants awakeIframeDuration of
		// invulnerability.
		ClientManager.chaEfxPools_Continue.UseObj(thisTransform.position + Vector3.down * 0.05f, Quaternion.identity, 2.2f);
		chaAnimation.actAwake();
		iframeEndTime = Time.time + awakeIframeDuration;
	}

	////Dodge

	public void recDodge(float newDodgeScrollDirection)
	{
		// Unlike block, dodge has no state guard. It cancels everything, faces the dodge
		// direction, disables the obstruct collider and grants 0.84 s of invulnerability.
		moveReset();

		if (isJumping)
		{
			jumpResetUpPhase();
		}

		chaEffect.efxAura.clearSkill_ByDamage();
		actClearSkill();

		actFinish();
		isHurting = false;

		dodgeBlend = new Vector2(0f, 1f);
		dodgeBlendFall = new Vector2(0f, 0f);
		dodgeScrollDirection = newDodgeScrollDirection;
		isDodging = true;

		iframeEndTime = Time.time + dodgeIframeDuration;

		moveSetScrollDirection(newDodgeScrollDirection);

		chaAnimation.actDodge();
		obstruct.enabled = false;

		if (isPlayer)
		{
			if(Config.userConfig.sfxEnabled)
			{
				AudioSFXLaunch.launchVoice(thisTransform.position, dodgeSFX_Voice, Config.userConfig.sfxVolume, true);
			}
		}
	}

	/// <summary>
	/// For example, at dodgeBlend.x 0.25, horizontal speed is 6.45 and vertical speed is 4.2.
	/// </summary>
	void dodgeApplyMove()
	{
		float dodgeMoveSpeed = MathX.Lerp(dodgeMoveSpeed_Horz.x, dodgeMoveSpeed_Horz.y, dodgeBlend.x);

		Vector3 dodgeMoveForceAdd = Vector3.zero;

		dodgeMoveForceAdd.x = moveWorldDirection.x * dodgeMoveSpeed * dodgeScrollDirection;
		dodgeMoveForceAdd.z = moveWorldDirection.z * dodgeMoveSpeed * dodgeScrollDirection;

		if (dodgeBlend.x >= 1f)
		{
			dodgeMoveForceAdd.y = MathX.Sinerp(gravityForce, dodgeMoveSpeed_Vert.z, dodgeBlendFall.x);
		}
		else
		{
			if (dodgeBlend.x <= 0.5f)
			{
				dodgeMoveForceAdd.y = MathX.Lerp(dodgeMoveSpeed_Vert.x, dodgeMoveSpeed_Vert.y, dodgeBlend.x * 2f);
			}
			else
			{
				dodgeMoveForceAdd.y = MathX.Lerp(dodgeMoveSpeed_Vert.y, dodgeMoveSpeed_Vert.z, (dodgeBlend.x - 0.5f) * 2f);
			}

			dodgeBlendFall = new Vector2(1f, 0f);
		}

		moveForce += dodgeMoveForceAdd;
	}

	/// <summary>
	/// A finished dodge ends in the ground or fall state. Either way the character is turned back
	/// to face +1 and the obstruct collider is enabled again.
	/// </summary>
	void dodgeFinish()
	{
		if (dodgeBlend.x > 0.1f)
		{
			if (dodgeBlend.x >= 1f)
			{
				if (unitControl.isGrounded)
				{
					isDodging = false;

					if (!isActing)
					{
						chaAnimation.actDodgeEnd();
					}
					else
					{
						DebugX.LogError("Dodge callback to endDodge when Acting");
					}
				}
				else
				{
					isDodging = false;
					jumpResetUpPhase();
					additiveFallingVelocity = unitControl.velocity.y;
				}

				moveScrollDirection = 1f;
				moveScrollDirectionLast = 1f;
				rolUpdateQuaternion();
				obstruct.enabled = true;
			}
		}
	}

	////Block

	public void recBlock()
	{
		// Locked states refuse to block. Blocking always faces +1 and picks the ground or air
		// pose.
		if (isDead || isFalling || isWaiting || isBouncing || isHurting) return;

		moveReset();

		if (isJumping)
		{
			jumpResetUpPhase();
		}

		chaEffect.efxAura.clearSkill_ByDamage();
		actClearSkill();

		actFinish();
		isHurting = false;

		blockScrollDirection = 1f;
		isBlocking = true;

		moveSetScrollDirection(blockScrollDirection);

		if (unitControl.isGrounded)
		{
			blockState = 0;
			chaAnimation.actBlockGround();
		}
		else
		{
			blockState = 1;
			chaAnimation.actBlockAir();
		}
	}

	/// <summary>
	/// Blocking falls at half gravity. The push uses world x directly rather than
	/// moveWorldDirection.
	/// </summary>
	void blockApplyMove()
	{
		Vector3 blockMoveForceAdd = Vector3.zero;
		blockMoveForceAdd.y = gravityForce * 0.5f;
		blockMoveForceAdd.x = blockBlend.x * blockForce;
		moveForce += blockMoveForceAdd;

		if(unitControl.isGrounded && blockState != 0)
		{
			blockState = 0;
			isJumping = false;

			chaAnimation.actBlockGround();
		}
		else if(!unitControl.isGrounded && blockState != 1)
		{
			blockState = 1;
			chaAnimation.actBlockAir();
		}
	}

	/// <summary>
	/// Ends a block into idle on the ground or a fall in the air, then turns the character back to
	/// face +1.
	/// </summary>
	public void recBlockFinish()
	{
		if (isBlocking)
		{
			if (unitControl.isGrounded)
			{
				isBlocking = false;

				if (!isActing)
				{
					chaAnimation.actIdle();
				}
			}
			else
			{
				isBlocking = false;
				jumpResetUpPhase();
				additiveFallingVelocity = unitControl.velocity.y;
			}

			moveScrollDirection = 1f;
			moveScrollDirectionLast = 1f;
			rolUpdateQuaternion();
		}
	}

	////Move Mercenary

	void mercMoveInput()
	{
		// Uses a dead zone: the mercenary follows only when more than 1.6 behind or 1.2 ahead,
		// stopping 0.5 short of main. For example, with main at 10 and the mercenary at 8, it runs
		// right to 9.5.
		if(CameraControl.main != null)
		{
			if(isReady && !isActing && !isMovingMercenaryOffset)
			{
				if(main.thisTransform.position.x - thisTransform.position.x > 1.6f)
				{
					recMove(1f, true, main.thisTransform.position.x - 0.5f, mercenaryMoveDepth);
				}
				else if (thisTransform.position.x - main.thisTransform.position.x > 1.2f)
				{
					recMove(-1f, true, main.thisTransform.position.x + 0.5f, mercenaryMoveDepth);
				}
			}
		}
	}

	////Mercenary Offset X Move

	void moveMercOfsProcess(float offsetX)
	{
		// The target x is the left edge of the nearest damageable monster (x minus half its
		// radius), capped at 3.6 ahead, or main + 1 when no monster qualifies. The offset, or the
		// test value, is added to that. For example, from 2 with a monster at 8 of radius 1, the
		// edge of 7.5 is capped to 5.6, and an offset of -1 gives 4.6.
		moveReset();

		moveMercOfsFade.x = 0f;
		moveMercOfsFade.y = 1f;
		moveMercOfsPositions[0] = thisTransform.position;
		moveMercOfsPositions[1] = thisTransform.position;

		float nearestMonsterX = Mathf.Infinity;
		bool nearestMonsterFind = false;

		foreach(KeyValuePair<int, MonDirector> key in ClientManager.monsters)
		{
			if(DataManager.monsterState.ContainsKey(key.Key))
			{
				if (DataManager.monsterState[key.Key].Damageable())
				{
					nearestMonsterX = Mathf.Min(nearestMonsterX, key.Value.transform.position.x - key.Value.unitControl.radius * 0.5f);
					nearestMonsterFind = true;
				}
			}
		}

		if(!nearestMonsterFind)
		{
			nearestMonsterX = main.thisTransform.position.x + 1.0f;
		}
		else
		{
			if(nearestMonsterX - thisTransform.position.x > 3.6f)	//largest offset x
			{
				nearestMonsterX = thisTransform.position.x + 3.6f;
			}
		}

		moveMercOfsPositions[1].x = nearestMonsterX + (moveMercOffsetX_TestEnabled ? moveMercOffsetX_Test : offsetX);

		if(isMercenary)
		{
			moveScrollDirection = 1f;
			moveScrollDirectionLast = 1f;
			rolUpdateQuaternion();
			thisTransform.rotation = rolMovingTargetQuaternion;
		}

		// The animation picks its direction from whether the target lies to the right of the
		// start.
		chaAnimation.actMoveMercenaryOffset(moveMercOfsPositions[1].x > moveMercOfsPositions[0].x);
		isMovingMercenaryOffset = true;
	}

	void moveMercOfsFinish()
	{
		// When the offset move ends, the action queued by reqActionSkill is requested.
		isMovingMercenaryOffset = false;

		reqAction();
	}

	////Script Recicle

	float getMoveScrollDirection(Vector3 worldDirection)
	{
		// A zero dot product counts as +1.
		return (Vector3.Dot(worldDirection, moveWorldDirection) >= 0f ? 1f : -1f);
	}

	/// <summary>
	/// Only the sign of the direction toward the target matters; coincident positions normalize to
	/// zero and count as +1.
	/// </summary>
	public float getMoveScrollDirection(Transform localNode, Transform targetNode)
	{
		return (Vector3.Dot(Vector3.Normalize(targetNode.position - localNode.position), moveWorldDirection) >= 0f ? 1f : -1f);
	}

	void getChaAnimation(ChaAnimation newChaAnimation)
	{
		chaAnimation = newChaAnimation;
	}

	void OnDestroy()
	{
		// Destroying the player restores waypoint snapping and clears abnormal states before the
		// unit is unregistered.
		if (isPlayer)
		{
			UnitDirector.waypointSnap = true;
			Player.abnormalStatesClear();
		}

		Unit.clearUnit_Character(gameObject.GetInstanceID());
	}

	////Enum

	public enum modes : int
	{
		/// <summary>
		/// Values are explicit and not contiguous. In this class, only Play, Guest and CostumeStage
		/// change behaviour.
		/// </summary>
		SelectStage = 0,
		CreateStage = 1,
		CostumeStage = 5,
		Play = 10,
		Guest = 11,
		Lobby = 12,
	}
	
}
