/*
 * Drives a pooled monster each physics step. FixedUpdate picks one movement routine from a
 * priority chain of state flags: dead, bouncing, raised, hurt, pulled, waiting, event, charging or
 * acting, then moving or jumping. It sums that routine's output into moveForce, adds flying-height
 * and spacing corrections, calls CharacterController.Move once, and turns the body toward
 * rolMoveQuaternion. The public rec* entry points only set flags, timers and action data, which
 * the next FixedUpdate reads. Attacks take ActionData from monStats.MonAtk, schedule effects
 * through coroutines tied to the current action id, and end in atkFinish or atkInterupt. Death
 * runs from DeadFlag through the bounce finishers into Dead, and returnToPool undoes that state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[AddComponentMenu("BlastBreaker/Unit/Monster/Director")]

public class MonDirector : UnitDirector
{
    public string monActorTag = string.Empty;
    public string WaitingLog = string.Empty;

    /// <summary>
    /// Property view of the public isWaiting_ field; setAIWaitTime and setAIEndWait switch it, and
    /// while it is true FixedUpdate keeps only a trace of the previous frame's force plus gravity.
    /// </summary>
    public bool isWaiting
    {
        get
        {
            return isWaiting_;
        }

        set
        {
            isWaiting_ = value;
        }
    }

    /// <summary>
    /// Only x and z are written, by recMove and recMoveStop; within this class it is read only to
    /// draw a debug ray.
    /// </summary>
    protected Vector3 moveDestination = Vector3.zero;
  

    /// <summary>
    /// The current action id is stored in two slots so an event action and a normal action do not
    /// overwrite each other; which slot the actCurrent_Id property reaches depends on isEvent at
    /// the moment of the call.
    /// </summary>
    public int actCurrent_Id_Event = -1;
    public int actCurrent_Id_Normal = -1;

    /// <summary>
    /// Switching isEvent between a write and a later read makes this return the other slot, so
    /// callers must read and write in the same mode.
    /// </summary>
    public int actCurrent_Id
    {
        get
        {
            if (isEvent) return actCurrent_Id_Event;
            else return actCurrent_Id_Normal;
        }

        set
        {
            if (isEvent) actCurrent_Id_Event = value;
            else actCurrent_Id_Normal = value;
        }
    }

    

    /// <summary>
    /// When true, LateUpdate forces the position's z to 0 every frame, and calExt gives plain
    /// attacks a zero effect direction so effects face the last move direction instead of
    /// transform.forward.
    /// </summary>
    public bool isSnapWaypoint = true;

    public int MonId = -1;

    #region  monster component

    public MonCustom monCustom;
    public MonAnimation monAnimation;
    public MonStats monStats;
    public MonEffect monEffect;
    public MonDamageControl monDamageControl;
    public MonAI monAI;
    public Component monEvent;

    public MonsterPool monPool;
    #endregion

    /// <summary>
    /// Default turn rate passed into the rotation lerp in FixedUpdate; getTurnSpeed falls back to
    /// it for Normal mode without a turn animation and for unmatched modes.
    /// </summary>
    protected static readonly float moveTurnSpeed = 18f;


    public float moveTurnSpeedCustom = 18f;

    public float EventTurnSpeed_ = 1f;

    /// <summary>
    /// Extra multiplier on the turn lerp in FixedUpdate. Outside event mode the getter always
    /// returns 1, so a value set by EventTurn has no effect until isEvent is true.
    /// </summary>
    public float EventTurnSpeed
    {
        get
        {
            return isEvent ? EventTurnSpeed_ : 1f;
        }

        set
        {
            EventTurnSpeed_ = value;
        }
    }
    

    #region jump

    /// <summary>
    /// For flying monsters, true when the ground raycast lands within FlyHigh + 0.5 of the body;
    /// jump finishing, falling, bounce finishing and attack idling treat it like being grounded.
    /// </summary>
    public bool isFlyOnGround;
    public bool isFlyThrough;

    /// <summary>
    /// Upward speed at the start of a jump, scaled by jumpFactor in applyMove; jumpSpeedBlend is
    /// the rate given to MathX.Fade01 for jumpBlend and to MathX.FadeOne for BounceFallBlend.
    /// </summary>
    protected static readonly float jumpSpeed = 16f;
    protected static readonly float jumpSpeedBlend = 3.2f;

    #endregion

    public bool isWaiting_;

    /// <summary>
    /// Copy of the previous frame's moveForce, taken before moveForce is zeroed; the waiting branch
    /// scales it by 0.01 to bleed off motion.
    /// </summary>
    public Vector3 moveForce_prev = Vector3.zero;

    /// <summary>
    /// Gate for FixedUpdate and most of LateUpdate; TimelineActorChange clears it while a timeline
    /// controls the actor and sets it again afterwards.
    /// </summary>
    public bool isReady;

    public bool isEvent;

    /// <summary>
    /// Set through UpdateRolQua. rolMoveQuaternion is the target facing that FixedUpdate lerps
    /// toward each step, written by rolUpdateQuaternion, EventMove and EventTurn.
    /// </summary>
    public bool rolQuaUpdate = true;
    public Quaternion rolMoveQuaternion = Quaternion.identity;
    public rotationSyncSpeedMode TurnMode;
    public float MoveAddForce;
    public bool haveTurnAnim;

    /// <summary>
    /// Same shape as normalRol, linearRol and linearRolCutoff, each of which takes a speed and
    /// returns a rotation toward rolMoveQuaternion.
    /// </summary>
    public delegate Quaternion rolDelgate(float speed);

    public rolDelgate rolFx;

    /// <summary>
    /// x is the jump progress that MathX.Fade01 moves each FixedUpdate using y as its target.
    /// recJump sets y to 1 to begin the rise; jumpResetUpPhase sets (1, 0) to start directly in the
    /// falling phase.
    /// </summary>
    public Vector2 jumpBlend = Vector2.zero;

    /// <summary>
    /// Colliders whose raycast hits are not counted as ground for the fly-height check, compared by
    /// instance id.
    /// </summary>
    protected Collider[] jumpIgnoreCollider;

    /// <summary>
    /// Vertical velocity copied from the CharacterController at the moment a jump, hurt, bounce or
    /// raise switches to falling; the falling and airborne-hurt curves use it as their end value so
    /// the descent continues from the speed the body had.
    /// </summary>
    public float additiveFallingVelocity;

    public Dictionary<string, IntervalX> IntervalKeyList = new Dictionary<string, IntervalX>();

    /// <summary>
    /// HurtIntervalX.lastTime marks when the current hurt began; chkHurtFinish ends the hurt once
    /// HurtLenght seconds (0.165 by default) have passed since then.
    /// </summary>
    public IntervalX HurtIntervalX = new IntervalX();
    public IntervalX HurtToIdleDelayX = new IntervalX();
    public Vector3 HurtDirection = Vector3.zero;
    public float HurtLenght = 0.165f;
    public float HurtToIdleDelay;

    /// <summary>
    /// Sign applied to the horizontal bounce velocity, taken from recBounce's bounceDirection
    /// argument.
    /// </summary>
    public float BouncemoveScrollDirection = 1f;

    /// <summary>
    /// Parent that coreReturn reattaches AttachCoreNode to when the monster goes back to the pool.
    /// </summary>
    public Transform _coreParent;
    protected Element.types currentAtkElement;

    // our action dataset for monster
    public DataBaseMonster.ActionData actData;

    public float actSkipTime;
    public float actLenght;
    public float actStart;
    public float actEnd;

    /// <summary>
    /// BounceBlend.x is the rise-phase progress and recBounce resets it to (0, 1). BounceFallBlend
    /// is held at (1, 0) while BounceBlend.x &lt; 1 and only starts fading once the rise phase is
    /// complete.
    /// </summary>
    protected Vector2 BounceBlend = new Vector2(1,1);
    protected Vector2 BounceFallBlend = new Vector2(1, 1);

    protected GameObject CrushEfx;

    protected bool isBounceForward;

    /// <summary>
    /// Each bounce profile packs four numbers. x and y are the horizontal speed endpoints given to
    /// MathX.SmoothStep with BounceBlend.x as the weight. z and w are the vertical endpoints given
    /// to MathX.Lerp during the rise. w is also the target passed to MathX.Sinerp once
    /// BounceBlend.x reaches 1.
    /// </summary>
    protected static readonly Vector4 BounceSpeedCrush = new Vector4(3f, 5, -25f, -20);
    protected static readonly Vector4 BounceSpeedCombo = new Vector4(4, 0.25f, 14f, -2.6f);

    /// <summary>
    /// The Dead0/Dead1 prefix selects on DeadFlag and the Fall0/Fall1 suffix on Bounce2Fall; the
    /// Fly variant replaces only the vertical pair for a flying monster that is dying and falling.
    /// </summary>
    protected static readonly Vector4 BounceSpeedDead0Fall0 = new Vector4(6.4f, 1.2f, 2.5f, -2);
    protected static readonly Vector4 BounceSpeedDead0Fall1 = new Vector4(3.5f, 1.5f, 4.5f, -6.5f);

    protected static readonly Vector4 BounceSpeedDead1Fall0 = new Vector4(3f, 1f, 1, -2);
    protected static readonly Vector4 BounceSpeedDead1Fall1 = new Vector4(5f, 2, 4, -1.5f);
    protected static readonly Vector4 BounceSpeedDead1Fall1Fly = new Vector4(4f, 2, 5f, -8.5f);

    /// <summary>
    /// Rate at which FixedUpdate advances BounceBlend through MathX.FadeOne while bouncing.
    /// </summary>
    protected static readonly float BounceBlendSpeed = 6.4f;
    protected static readonly float BounceBlendSpeedCombo = 3.5f;
    /// <summary>
    /// 0 means no bounce, 1 normal, 2 crush, 3 combo. recBounce turns an incoming 0 into 1, and
    /// chkBounceFinish treats any unmatched value as a normal bounce.
    /// </summary>
    public int BounceStyle;
    /// <summary>
    /// recBounce sets Bounce2Fall and Bounce2Wait to opposite values. They decide whether a landing
    /// leads to lying down and waking later, or to a short AI wait.
    /// </summary>
    protected bool Bounce2Fall;
    /// <summary>
    /// Token renewed by each setAwake call; a waiting setAwake coroutine wakes the monster only if
    /// the token still matches, so a newer call cancels older pending wake-ups.
    /// </summary>
    public int AwakeCallBack;
    public bool haveFallLoop;

    public bool Bounce2Wait;
    /// <summary>
    /// WaitEndTime is compared against Time.time by checkWaitTime; setAIWaitTime replaces it only
    /// when the new priority is at least waitPiority, and setAIEndWait resets both.
    /// </summary>
    protected float WaitEndTime;
    protected int waitPiority;
    public bool AIWait;
    

    public bool DeadFlag_;
    /// <summary>
    /// Marks a pending death while the monster may still be bouncing; isDead becomes true only
    /// inside Dead. Setting it to true wipes abnormal states and their aura effects before storing,
    /// while setting it to false just stores the value.
    /// </summary>
    public bool DeadFlag
    {
        get
        {
            return DeadFlag_;
        }

        set
        {
            if (value)
            {
                // The dictionary is emptied and then replaced, so any other holder of the old
                // reference is left with an empty instance.
                monStats.abnormalStates.Clear();
                monStats.abnormalStates = new Dictionary<int, AbnormalState>();
                monEffect.efxAura.clearAbnormalAll();
            }
            DeadFlag_ = value; 
        }
    }

    public bool haveDeadAnim;

    /// <summary>
    /// playDeadImmediately makes recBounce and DeadExt call Dead() directly instead of playing a
    /// bounce or fall.
    /// </summary>
    public PreSetupMonster.DeadTypes DeadType;

    /// <summary>
    /// UpdateWeaponHide walks this array every LateUpdate, so it must be assigned before isReady is
    /// set.
    /// </summary>
    public PreSetupMonster.MonWeapon[] monsterWeapon;

    /// <summary>
    /// Detachable core object. While alive, LateUpdate pins it to its parent's origin; ReleaseCore
    /// frees it on death and coreReturn reattaches it.
    /// </summary>
    public GameObject AttachCoreNode;
    /// <summary>
    /// Ground distance from the last successful fly raycast, less 0.2 when within hover range and
    /// less 0.1 otherwise; GravityForce compares it with monStats.FlyHigh to steer altitude.
    /// </summary>
    public float FlyDistance;

    /// <summary>
    /// Speed and direction set by EventMove and applied by applyEventMove only while isMoving is
    /// true.
    /// </summary>
    public float MoveEventSpeed;

    public Vector3 MoveEventDirection = Vector3.zero;

    public string EventAnim = string.Empty;

    /// <summary>
    /// getDamagePosition uses this when a damage index has no extend-node part.
    /// </summary>
    public MonDamageExtendControl.DisplayDamage DisplayDamagePoint = new MonDamageExtendControl.DisplayDamage();

    [HideInInspector]
    public Transform LabelNode;
    [HideInInspector]
    public Transform DropItemNode;

    /// <summary>
    /// Extra blocking colliders. Their colliders are turned off when death starts, and the whole
    /// objects are hidden in fxDeadCal; returnToPool turns both back on.
    /// </summary>
    public List<GameObject> obstructNode = new List<GameObject>();

    /// <summary>
    /// Its Check call gates the fly-height raycast in FixedUpdate, so isFlyOnGround and FlyDistance
    /// keep their last values on steps where the check does not pass.
    /// </summary>
    public IntervalX checkisFlyOnGroundInterval = new IntervalX(0.06f);

    /// <summary>
    /// Scales both the launch speed and jumpBlend's fade rate, so a larger value gives a faster and
    /// higher rise.
    /// </summary>
    public float jumpFactor = 1f;

    /// <summary>
    /// y is the vertical force GravityForce wants for a flying monster, and x trails it through
    /// Mathf.SmoothDamp in FixedUpdate; flying monsters return x, so altitude changes ease in.
    /// blendGForceSpeed is SmoothDamp's velocity state.
    /// </summary>
    public Vector2 blendGForce = new Vector2(gravityForce, gravityForce);
    public float blendGForceSpeed = 1f;

    public Vector3 snapSpeed = Vector3.zero;
    public string debugString = string.Empty;
    protected string temps = string.Empty;

    /// <summary>
    /// Rotation that EventMove uses when asked not to face its move direction.
    /// </summary>
    public Quaternion csRotate = Quaternion.identity;

    /// <summary>
    /// OnDestroy removes this monster from Unit's registry only when true.
    /// </summary>
    public bool removeFromMonsterList = true;

    protected void Awake()
    {
        // monAnimation is not looked up here; getMonAnimation assigns it. Each other component
        // must sit on the same GameObject, because later code dereferences these fields without
        // checks.
        extendMon = this;
        thisTransform = transform;
        thisCollider = GetComponent<Collider>();
        unitControl = GetComponent(typeof(CharacterController)) as CharacterController;
        monCustom = GetComponent(typeof(MonCustom)) as MonCustom;
        monStats = GetComponent(typeof(MonStats)) as MonStats;
        monEffect = GetComponent(typeof(MonEffect)) as MonEffect;
        monAI = GetComponent(typeof(MonAI)) as MonAI;
        monDamageControl = GetComponent(typeof(MonDamageControl)) as MonDamageControl;
        unitType = types.Monster;
    }

    void Start()
    {

    }

    /// <summary>
    /// -1 means no take-off pending. delayFly loads monStats.TakeOffTime, and GravityForce counts
    /// it down and ramps the hover lift as it goes negative.
    /// </summary>
    protected float delayfly = -1f;

    void FixedUpdate()
    {
        if (isReady)
        {
            // Position snapshot taken before this step's move; raycasts, effect spawns and pull or
            // raise targets all use it.
            inFramePosition = thisTransform.position;

            moveForce_prev = moveForce;
            // moveForce is rebuilt from zero every step. BounceApplyMove and applyEventMove
            // overwrite it, while the other routines add to it.
            moveForce = Vector3.zero;

            #region reset y moveforce
            // A dead monster gets only gravity, and none of the state routines below run.
            if (isDead)
            {
                moveForce = Vector3.up * GravityForce();
            }
            else
            {
                // Order is priority: only the first matching flag's routine runs, so a bouncing
                // monster ignores raise, hurt, pull and attack movement until the bounce finishes.
                if (isBouncing)
                {

                    // Both blends advance before BounceApplyMove reads them, and chkBounceFinish
                    // then judges the same updated values.
                    BounceBlend = MathX.FadeOne(BounceBlend, BounceBlendSpeed);
                    BounceFallBlend = MathX.FadeOne(BounceFallBlend, jumpSpeedBlend);
                    BounceApplyMove();
                    chkBounceFinish();

                }
                else if (isRaise)
                {
                    ApplyRaise();
                }
                else if (isHurting)
                {
                    applyHurtMove();
                    chkHurtFinish();
                }
                else if (isPulling)
                {
                    ApplyPull();
                }
                else if (isWaiting)
                {
                    // Keeps 1% of last step's force, so a previous x of 5 becomes 0.05, with this
                    // step's gravity or hover force replacing y.
                    moveForce = moveForce_prev*0.01f;
                    moveForce.y = GravityForce();
                }
                else if (isEvent)
                {
                    applyEventMove();
                }
                else if (isCharging)
                {
                    applyAtkMove();
                }
                else if (isActing)
                {
                    applyAtkMove();
                }
                else if (isMoving || isJumping)
                {
                    applyMove();
                }
                else
                {
                    // An idle flyer adds only 10% of its hover force, so it drifts gently toward
                    // its hover height; a walker takes full gravity.
                    if (monStats.FlyAble)
                    {
                        moveForce += Vector3.up * GravityForce() * 0.1f;
                    }
                    else
                    {
                        moveForce.y = GravityForce();
                    }
                }
            }
            #endregion	

            #region Flying Mon

            if (monStats.FlyAble )
            {

                // The smoothing time is one frame's delta, so x closes most of the gap to y within
                // a few steps.
                blendGForce.x = Mathf.SmoothDamp(blendGForce.x, blendGForce.y, ref blendGForceSpeed, Time.deltaTime);

                if (checkisFlyOnGroundInterval.Check(Time.time))
                {
                    RaycastHit hit;

                    // Ray starts 0.2 above the body so it still hits ground the controller is
                    // resting on, and reaches 10 units down through the land layers only.
                    if (Physics.Raycast(inFramePosition + Vector3.up * 0.2f, Vector3.down, out hit, 10f, LayerMaskX.land()))
                    {
                        // With FlyHigh 2, a hit at 2.3 lies inside 2.5, so the monster counts as
                        // on fly ground with FlyDistance 2.1; a hit at 3.0 does not, giving
                        // FlyDistance 2.9.
                        if (hit.distance <= monStats.FlyHigh + 0.5f)
                        {
                            isFlyOnGround = true;
                            FlyDistance = hit.distance - .2f;

                        }
                        else
                        {
                            isFlyOnGround = false;
                            FlyDistance = hit.distance - .1f;
                        }

                        // A hit on one of the ignored colliders cancels the on-ground result but
                        // keeps the FlyDistance just computed.
                        if (jumpIgnoreCollider != null)
                        {
                            for (int i = 0; i < jumpIgnoreCollider.Length; i++)
                            {
                                if (hit.collider.GetInstanceID() == jumpIgnoreCollider[i].GetComponent<Collider>().GetInstanceID())
                                {
                                    isFlyOnGround = false;
                                }
                            }
                        }
                    }
                    else if (unitControl.collisionFlags != CollisionFlags.None)
                    {
                        isFlyOnGround = true;
                    }
                    else
                    {
                        isFlyOnGround = false;
                    }
                }
                // Flyers record their position every step; walkers record it only when the
                // controller reports grounded.
                lastGroundedPosition = inFramePosition;
            }
            else
            {
                isFlyOnGround = false;
                if (unitControl.isGrounded)
                {
                    lastGroundedPosition = inFramePosition;
                }
            }
            #endregion

            // hacking avoid recharacter
            #region Stop charater overlap
            if (!isDead)
            {
                // Both pushes add positive x. If the main character is further along x, 8.4 is
                // added. Otherwise 2.4 is added when the character's far edge passes the monster's
                // near edge: with the character at 0, the monster at 0.8 and both radii 0.5, 0.5 >
                // 0.3 applies the push.
                if (ChaDirector.main != null)
                {
                    if (ChaDirector.main.thisTransform.position.x > inFramePosition.x)
                    {
                        moveForce.x += 8.4f;


                    }
                    else if (ChaDirector.main != null)
                    {
                        if (ChaDirector.main.thisTransform.position.x + ChaDirector.main.unitControl.radius > inFramePosition.x - unitControl.radius)
                        {
                            moveForce.x += 2.4f;
                        }
                    }
                }

                // Needs a DataManager.monsterState entry for uniqueId. A boss behind the camera
                // target is pushed forward by the gap, at least 1: a gap of 0.3 gives 1, and a gap
                // of 4 gives 4.
                if (DataManager.monsterState.ContainsKey(uniqueId) && DataManager.monsterState[uniqueId].isBoss)
                {
                    if (inFramePosition.x < CameraControl.targetNode.position.x)
                    {
                        if (!isActing)
                        {
                            moveForce.x += Mathf.Max(CameraControl.targetNode.position.x - inFramePosition.x, 1f);
                        }
                    }
                }
            }

            #endregion

            // The one Move call per step; moveForce acts as a velocity, so it is scaled by
            // deltaTime here.
            unitControl.Move(moveForce * Time.deltaTime);
            

            // A jump ends only once it is in its falling phase, not slipping, and on real or fly
            // ground.
            if (isJumping)
            {
                if (unitControl.isGrounded || isFlyOnGround)
                {
                    if (!isJumpingUp && !isSlipping)
                    {
                        setJumpFinish();
                    }
                }
            }

            // Uses == against single flags, so a combination such as Sides together with Above
            // matches none of them, and any step with Below set never starts a fall here.
            if (unitControl.collisionFlags == CollisionFlags.None || unitControl.collisionFlags == CollisionFlags.Above || unitControl.collisionFlags == CollisionFlags.Sides)
            {
       
                // Jumps, bounces and attacks handle their own vertical motion, so only an idle or
                // walking monster that lost ground contact is switched into falling; flyers fall
                // only when off their fly ground.
                if (!isJumping && !isBouncing )
                {
                    if (!isActing)
                    {
                        if (monStats.FlyAble)
                        {
                            if (!isFlyOnGround)
                            {
                                setFall();
                            }
                        }
                        else
                        {
                            setFall();
                        }
                    }
                }

                
            }

            #region turn mesh
            // Quaternion.Lerp clamps its weight to 1, so Align mode's 10000 speed snaps the turn
            // in a single step.
            if (thisTransform.rotation != rolMoveQuaternion)
            {
                t += Time.deltaTime;
                thisTransform.rotation = Quaternion.Lerp(thisTransform.rotation, rolMoveQuaternion, Time.deltaTime * getTurnSpeed(TurnMode) * EventTurnSpeed);
            }
            #endregion

            // Runs in every state, so jumpBlend keeps converging even while a bounce or hurt owns
            // the movement.
            jumpBlend = MathX.Fade01(jumpBlend, jumpSpeedBlend * jumpFactor);
        }
    }

    /// <summary>
    /// speed is a lerp fraction, so each call closes that share of the remaining angle.
    /// </summary>
    public Quaternion normalRol(float speed)
    {
        return Quaternion.Lerp(thisTransform.rotation, rolMoveQuaternion, speed);
    }

    /// <summary>
    /// speed is a maximum step in degrees, so the turn proceeds at a constant angular rate.
    /// </summary>
    public Quaternion linearRol(float speed)
    {
        return Quaternion.RotateTowards(thisTransform.rotation, rolMoveQuaternion, speed);
    }

    /// <summary>
    /// Angle in degrees that decides between proportional and constant-rate turning in
    /// linearRolCutoff.
    /// </summary>
    public float rolCutoff = 20;
    /// <summary>
    /// Far from the target it uses the proportional lerp and near it the fixed-step turn: 45
    /// degrees away takes normalRol, 10 degrees takes linearRol.
    /// </summary>
    public Quaternion linearRolCutoff(float speed)
    {
        if(Mathf.Abs(Quaternion.Angle(thisTransform.rotation,rolMoveQuaternion))>rolCutoff)
        {
            return normalRol(speed);
        }
        else
        {
            return linearRol(speed);
        }
    }
    protected float t;

    void LateUpdate()
    {
        if (isReady)
        {
            // Runs after animation and movement, so whatever moved the body off the z = 0 plane is
            // corrected before rendering.
            if (isSnapWaypoint)
            {
                inFramePosition = thisTransform.position;
                thisTransform.position = new Vector3(inFramePosition.x, inFramePosition.y, 0);
            }
            UpdateWeaponHide();
        }

        // Runs even when isReady is false, keeping a live monster's core fixed to its parent.
        if(AttachCoreNode != null && !isDead)
            AttachCoreNode.transform.localPosition = Vector3.zero;
    }
    #region [create/destroy]

    public void recCreateMonster(Vector3 position, int nUniqueId, int nId, Hashtable CustomStatsData,bool isAI)
    {
        // Sets the unit type again before the full setup, for objects that reach creation without
        // going through Awake.
        unitType = types.Monster;
        CreateMonster(position, nUniqueId, nId, CustomStatsData, isAI);
    }
    public void CreateMonster(Vector3 position, int nUniqueId, int nId, Hashtable CustomStatsData,bool isAI)
    {
        // Starting at -1 makes rolUpdateQuaternion face against moveWorldDirection. The rotation
        // is then applied directly so no turn is seen on spawn, and moveScrollDirection is cleared
        // to 0 so the monster stands still while moveScrollDirectionLast keeps -1.
        moveScrollDirection = -1;
        moveScrollDirectionLast = -1;

        monAI.PatrolPoint = null;
        monAI.PatrolAtSpawpoint = false;

        MonId = nId;
        uniqueId = nUniqueId;

        // MonId must be set before these calls, because both lists are read from the database
        // entry for it.
        InitAtkList();
        InitConList();

        monCustom.CreateMonster();

        rolUpdateQuaternion();
        thisTransform.rotation = rolMoveQuaternion;
        moveScrollDirection = 0f;


        // Adds a child object with a MonDetecter wired back to this director and its stats.
        GameObject newDetecter = new GameObject("Monster Detecter");
        newDetecter.transform.parent = thisTransform;
        newDetecter.transform.localPosition = Vector3.zero;
        newDetecter.transform.localRotation = Quaternion.identity;
        MonDetecter dt = newDetecter.AddComponent(typeof(MonDetecter)) as MonDetecter;
        dt.monDir = this;
        dt.monstats = monStats;

        lastGroundedPosition = thisTransform.position;

        // Capability and fatal-attack settings come from the database; the fatal interval's
        // lastTime is set to now so it starts counting from spawn.
        monStats.FlyAble = DataBase.AccessData<DataBaseMonster>(MonId).Behav_Base.flyable;

        monStats.havefatal = DataBaseMonster.AccessData(MonId).Behav_Diff[1].useFatalAtk;
        monStats.fatalInterval = new IntervalX( DataBaseMonster.AccessData(MonId).Behav_Diff[1].FatalInterval);
        monStats.fatalInterval.lastTime = Time.time;
    }

    public void returnToPool()
    {
        // Undoes death in reverse. The core is reattached, blockers and replaced objects are shown
        // again, and the state flags are cleared. DeadFlag is set false, which only stores the
        // value, the AI is re-enabled, and the pool receives the object last. monPool must have
        // been assigned.
        if(monCustom.haveCore)
            coreReturn();
        obstructNode.ForEach((os) => {
            os.SetActive(true);
            os.GetComponent<CapsuleCollider>().enabled = true;
        });
        monEffect.DeadReplaceObj.ForEach((dObj) => {
            if (dObj != null)
                dObj.gameObject.SetActive(true);
        });
        isDead = false;
        isFalling = false;

        isWaiting = false;
        DeadFlag = false;
        monEffect.StartDeadBlend = false;
        monEffect.DeadBlend = 1f;
        monAI.recEnableAI();

        monPool.returnToPool(this);
    }

    public void InitAtkList()
    {
        // Loads the attack table for MonId with argument 1 and mirrors it into DebugMonAtk,
        // placing each action at the index ForEach_ supplies.
        DataBaseMonster MData = DataBase.AccessData<DataBaseMonster>(MonId);
        monStats.MonAtk = MData.GetMonAtkData(1);


        monStats.DebugMonAtk = new DataBaseMonster.ActionData[monStats.MonAtk.Count];
        monStats.MonAtk.ForEach_((atk, i) =>
        {
            monStats.DebugMonAtk[i] = atk.Value;
        });
    }
    public void InitConList()
    {
        // Loads the AI condition set with argument 1 and evaluates every condition once, with the
        // flag set to true, so its starting state is known before the first action.
        monStats.monCondition = DataBase.AccessData<DataBaseMonster>(MonId).getAICondition(1);
        monStats.monCondition.CheckAllCondition(monStats, true);
    }

#endregion

    #region [move/turn]

    public virtual void recMove(int direction,bool speedMax,float posX,float posZ)
    {
        // Ignored once death is pending. Any direction above 0 means +1, and 0 or below means -1.
        if (!DeadFlag)
        {
            moveDestination.x = posX;
            moveDestination.z = posZ;
            Debug.DrawRay(moveDestination, Vector3.up, Color.green, 10);
            float moveScrollCal_ = direction > 0 ? 1f : -1f;

            // moveScrollDirectionLast is updated before the turn animation, so actTurn receives
            // the new direction here, unlike recTurn.
            moveScrollDirectionLast = moveScrollCal_;

            if (moveScrollDirection != moveScrollCal_)
            {
                // The turn animation plays only when reversing an active direction; after a stop,
                // moveScrollDirection is 0 and the monster just turns.
                if (haveTurnAnim && moveScrollDirection != 0)
                {
                    monAnimation.actTurn((int)moveScrollDirectionLast);
                }

                moveScrollDirection = moveScrollCal_;

                // The facing target is rebuilt only after a real change, so repeated recMove calls
                // in the same direction leave an ongoing turn alone.
                if (moveScrollDirection != 0)
                {
                    rolUpdateQuaternion();
                }
            }


            isMoving = true;
            isMovingMax = speedMax;
        }
    }

    public void recTurn(int direction)
    {
        // Static monsters set to face the centre never turn.
        if (!monStats.StaticMonster || (monStats.StaticMonster && !monStats.StaticMonsterFaceToCenter))
        {
            float moveScrollCal_ = direction > 0 ? 1f : -1f;
            float old_ = moveScrollDirectionLast;

            moveScrollDirectionLast = moveScrollCal_;

            if (moveScrollDirection != moveScrollCal_)
            {
                // actTurn receives the direction the monster was facing before the call, and plays
                // only when that differs from the new one.
                if (haveTurnAnim && old_ != moveScrollCal_)
                {
                    monAnimation.actTurn((int)old_);
                }

                moveScrollDirection = moveScrollCal_;

                if (moveScrollDirection != 0)
                {
                    // Skips rebuilding the rotation when the body already faces the requested
                    // side, such as after a pull turned it.
                    if (getmoveScrollDirectionFromDirection(thisTransform.forward) != moveScrollDirection)
                    {
                        rolUpdateQuaternion();

                    }
                }
            }
        }
    }

    public virtual void recMoveStop(float posX, float posZ)
    {
        // Clears movement and plays idle unless death is pending; the destination coordinates are
        // recorded only for reference.
        if (!DeadFlag)
        {
            moveDestination.x = posX;
            moveDestination.z = posZ;
            MoveReset(string.Empty, string.Empty);
            monAnimation.actIdle();
        }
    }

    /// <summary>
    /// Declared here but shared by the whole class; FixedUpdate refreshes it at the start of every
    /// ready step.
    /// </summary>
    private Vector3 inFramePosition = Vector3.zero;
    public virtual void applyMove()
    {
        Vector3 MoveDir = Vector3.zero;
        // With MoveSpeed 3, MoveAddForce 0.5 and direction -1, x becomes moveWorldDirection.x ×
        // 3.5 × -1.
        float MoveSpeed = isMovingMax ? monStats.MoveSpeedMax : monStats.MoveSpeed;
        MoveSpeed += MoveAddForce;

        // An obstruction on the side being walked toward stops walking, but not while jumping, so
        // a jump can still carry the body past it.
        if (moveScrollDirection == 1 && obstructRight && !isJumping)
        {
            MoveSpeed = 0;
        }
        else if (moveScrollDirection == -1 && obstructLeft && !isJumping)
        {
            MoveSpeed = 0;
        }


        MoveDir.x = moveWorldDirection.x * MoveSpeed * moveScrollDirection;
        MoveDir.z = moveWorldDirection.z * MoveSpeed * moveScrollDirection;

  
        bool FallAddGravity = false;


        if (isJumping)
        {

            // Adds a small push along the last direction, so even a standing jump with
            // moveScrollDirection 0 drifts forward.
            MoveDir += moveWorldDirection * moveScrollDirectionLast * 0.35f;
            FallAddGravity = true;
            if (isJumpingUp)
            {
                // When the rise completes, jumpBlend's target drops to 0 and the falling curve
                // takes over on the following steps.
                if (jumpBlend.x >= 1f)
                {
                    jumpBlend.y = 0;
                    isJumpingUp = false;
                }
                MoveDir.y = MathX.Sinerp(jumpSpeed*jumpFactor, 0, jumpBlend.x);
            }
            else
            {
                // The falling curve uses jumpBlend.x as the MathX.Sinerp weight between
                // GravityForce and the captured falling velocity.
                MoveDir.y = MathX.Sinerp(GravityForce(), 0 + additiveFallingVelocity, jumpBlend.x);
            }
            // Static monsters skip jump and run animations entirely.
            if (!monStats.StaticMonster)
            {
                if (monStats.FlyAble)
                {
                    monAnimation.jumpFly();
                }
                else
                {
                    monAnimation.jump(jumpBlend.x);
                }
            }
        }
        else
        {

            MoveDir.y = GravityForce();
            if (!monStats.StaticMonster)
            {
                monAnimation.moveRun();
            }
        }
        // Each jumping step re-reads the controller's actual vertical velocity, so the next step's
        // falling curve starts from the real speed.
        if (FallAddGravity)
        {
            additiveFallingVelocity = unitControl.velocity.y;
        }

        moveForce += MoveDir;

    }

    public void MoveReset(string MoveNote, string AtkNote)
    {
        // Clears walking state only; jump, attack and bounce flags are left alone. The two note
        // arguments only label the caller.
        isMoving = false;
        isMovingMax = false;

        moveScrollDirection = 0;
    }

    public virtual void rolUpdateQuaternion()
    {
        // With moveScrollDirection 0, the sign comes from the current forward vector, so a stopped
        // monster keeps facing its side. A body facing against moveWorldDirection yields -1 and
        // keeps looking that way.
        rolMoveQuaternion = Quaternion.LookRotation(moveWorldDirection * ((moveScrollDirection == 0) ? getmoveScrollDirectionFromDirection( thisTransform.forward) : moveScrollDirection), Vector3.up);
    }

    #endregion

    #region [jump]
    public virtual void recJump()
    {
        if (!DeadFlag)
        {
            // With a jump-start clip, the AI waits that clip's length at priority 10 and the jump
            // itself begins in JumpCallBackFromAnimation; otherwise the jump begins immediately.
            if (monStats.haveJumpStart)
            {
                setAIWaitTime(monAnimation.myAnimation["JumpStart"].length, 10);
                monAnimation.jumpStart();
            }
            else if (monStats.StaticMonster)
            {
                Debug.Log("Deny : static mon can't jump");
            }
            else
            {
                setAIEndWait();
                isJumping = true;
                isJumpingUp = true;

                jumpBlend.y = 1;
            }
        }
    }
    public void JumpCallBackFromAnimation()
    {
        // Same start as recJump's direct path: the AI wait is released, the rise begins, and
        // jumpBlend's target is set to 1.
        setAIEndWait();
        isJumping = true;
        isJumpingUp = true;

        jumpBlend.y = 1;
    }

    public void setJumpFinish()
    {
        // isJumping is always cleared, but the whole follow-up chain below runs only for
        // non-static monsters, and nothing else is done for dead ones.
        isJumping = false;

        if (!monStats.StaticMonster)
            if (isDead)
            {

            }
            else if (isActing)
            {
                // An attack with a landing option plays its landing clip, or none when it has no
                // land clip, then spawns its landing effects.
                if (actData.Option_Landing)
                {
                    monAnimation.jumpActionEnd(actData.haveAnim_Land?actData.animation_land:string.Empty);

                    for (int i = 0; i < actData.Efx_Landing.Length; i++)
                    {
                        // Each landing effect spawns at this step's position facing the last move
                        // direction, under EffectRoot; paths that fail to load are skipped.
                        Quaternion rolRot = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
                        Object archFx = Resources.Load(actData.Efx_Landing[i]);

                        if (archFx != null)
                        {
                            GameObject newFx = Instantiate(archFx, inFramePosition, rolRot) as GameObject;
                            newFx.transform.parent = ClientManager.EffectRoot;
                        }
                    }

                    // A landing-triggered reaction runs through reactionApply, which acts once per
                    // action. A combo reaction also asks the AI to think about chain attack 1
                    // first.
                    if (actData.Reaction_Type != Action.reactionType.None)
                    {
                        if (actData.Reaction_Event == Action.reactionEvent.OnLanding)
                        {
                            if(actData.Reaction_Type == Action.reactionType.Combo)
                            {
                                monAI.thinkChainAtk(1);
                            }
                            reactionApply();
                        }
                    }
                    else
                    {
                        monAnimation.jumpActionEnd(actData.haveAnim_Land ? actData.animation_land : string.Empty);
                    }
                }
            }
            else if (isBouncing)
            {
            }
            else if (isMoving)
            {
                // A walker that lands while moving and is not being pulled plays its landing clip,
                // and the AI waits for that clip's length at priority 10.
                if (!monStats.FlyAble)
                    if (!isPulling)
                    {
                        monAnimation.jumpEnd();
                        setAIWaitTime(monAnimation.myAnimation["JumpLand"].length, 10);
                    }
            }
            else
            {
                // While the start animation plays, the landing leaves animation untouched.
                if (monCustom.isPlayStartAnim)
                {

                }
                else
                {
                    if (!monStats.FlyAble)
                    {
                        monAnimation.jumpEnd();
                    }
                    else
                    {

                        monAnimation.idleApply();
                    }
                }
            }
    }

    public void jumpResetUpPhase()
    {
        // Puts the unit straight into a jump's falling phase: x at 1 with target 0 makes applyMove
        // take the falling curve from this step on.
        isJumpingUp = false;
        jumpBlend = new Vector2(1, 0);
        isJumping = true;
    }

    protected void setFall()
    {
        
        // Turns a loss of ground into a jump already in its falling phase, and ends any running
        // attack unless an event owns the action.
        isJumping = true;
        isJumpingUp = false;

        jumpBlend = new Vector2(1, 0);

        if (!isEvent)
            atkFinish();
    }

    #endregion

    #region [attack]

    public virtual void recAttack(int atkKey, int serialNumber, float timeStamp, string targetData, bool isCombo)
    {

        // Everything is skipped once death is pending.
        if (!DeadFlag)
        {
            if (isActing)
            {
                // Receiving the same action again while it still runs, without a combo flag, only
                // logs a warning; the attack restarts anyway.
                if (actCurrent_Key == Action.convertMonsterIdToKey(MonId, actCurrent_Id) && !isCombo)
                {
                    Debug.LogWarning("Warning recAtk When Atk " + atkKey);
                }
            }

            // Fatal attacks show the danger warning; any exception from the UI call, such as one
            // raised when UIPlay.main is null, is swallowed.
            if (DataBaseMonster.AccessData(MonId).monAllAtkID[atkKey].FatalAtk)
            {
                try
                {
                    UIPlay.main.dangerShow();
                }
                catch (System.Exception)
                {

                }
            }

            // Starting an attack clears charging, walking, bounce and raise state and the previous
            // skill auras, so nothing from those states drives movement during the attack.
            isActing = true;
            isCharging = false;

            MoveReset("stop by Atk", string.Empty);


            // The attack direction is fixed here, so later turns do not bend the attack's
            // movement.
            actScrollDirection = moveScrollDirectionLast;
            damageTargetHits.Clear();

            Bounce2Fall = false;
            Bounce2Wait = false;
            BounceStyle = 0;

            isRaise = false;
            RaiseStyle = 0;

            monEffect.efxAura.clearSkillActive();
            monEffect.efxAura.clearSkillCharge();


            string extString;
            Vector3 extDir;
            // calExt must run before the key is built, because it decodes atkKey into
            // actCurrent_Id. For atkKey 203 the id becomes 3 and "_R" is appended to the clip
            // name.
            calExt(atkKey, out extString, actScrollDirection, out extDir);
            actCurrent_Key = Action.convertMonsterIdToKey(MonId, actCurrent_Id);

            // Only a combo attack counts as pre-attacked, unless the action forces its pre-attack;
            // when CPreAtk is true, the clip and effect timings below are shortened by
            // actSkipTime.
            bool CPreAtk = monStats.MonAtk[actCurrent_Key].Option_ForcePlayPreAtk ? false : isCombo;

            actData = monStats.MonAtk[actCurrent_Key];
            monStats.monCondition.CheckCondition(monStats, AICondition.Conditions.UseSkillStart);

            actCurrent_Speed = actData.State_Speed;

            string actAnimPlay = actData.animation;
            actAnimPlay += extString;



            // An event-driven action records its id in the event slot and plays no clip or effects
            // here. One received while an event is already running is dropped.
            if (actData.haveEvent)
            {
                if (isEvent)
                {
                    Debug.Log("drop event " + atkKey);
                    return;
                }
                else
                {

                    actCurrent_Id_Event = atkKey;
                    monAnimation.getCurrentCallbackId();
                }

            }
            else
            {

                // With a clip, the timing comes from its length and its pre-attack trigger time.
                // Without one, a 10-second placeholder length is used and nothing is skipped.
                if (actAnimPlay != string.Empty)
                {
                    monAnimation.Atk(actAnimPlay, CPreAtk);
                    actStart = Time.time;
                    actLenght = monAnimation.myAnimation[actAnimPlay].length;
                    actEnd = actStart + actLenght;
                    actSkipTime = monAnimation.atkAnimationPreAtkTriggerTime.ContainsKey(actAnimPlay) ? monAnimation.atkAnimationPreAtkTriggerTime[actAnimPlay] : 0;
                    monAnimation.skillSystemSrl = string.Empty;
                    monAnimation.skillSystemActSrl = serialNumber.ToString();
                }
                else
                {
                    actStart = Time.time;
                    actLenght = 10;
                    actEnd = actStart + actLenght;
                    actSkipTime = 0;
                    monAnimation.skillSystemSrl = string.Empty;
                    monAnimation.skillSystemActSrl = serialNumber.ToString();
                }

                // targetData holds a '#'-separated pair: the first part feeds the once effects and
                // the second the triggered effects, so it needs a '#' whenever triggered effects
                // exist.
                string[] subActString_ = targetData.Split(new char[] { '#' });

                if (actData.haveEfx_once)
                {
                    // In a combo the once effects fire immediately with the normal mask. Otherwise
                    // the reverse mask fires now and the normal mask follows after actSkipTime.
                    // The first call advances serialNumber through ref, so the delayed launch
                    // starts from the advanced value.
                    if (CPreAtk)
                    {
                        actLoadEfx_Apply(actCurrent_Id, actData, actData.Efx_Once, 0, ref serialNumber, timeStamp, subActString_[0], actData.Efx_Once_At,extDir);
                    }
                    else
                    {
                        actLoadEfx_Apply(actCurrent_Id, actData, actData.Efx_Once,  0, ref serialNumber, timeStamp, subActString_[0] , actData.Efx_Once_At_Rev, extDir);
                        StartCoroutine(recAction_LaunchTrigger(actSkipTime, actCurrent_Id, actData, actData.Efx_Once, 0, serialNumber, timeStamp + actSkipTime, subActString_[0] , actData.Efx_Once_At, extDir));
                    }
                }

                if (actData.haveEfx_trig)
                {
                    float triggerTimeWait;
                    // The trigger delay comes from the clip's table entry and is shortened by
                    // actSkipTime in a combo; without an entry it waits the whole clip length.
                    if (monAnimation.actEfxTriggerTime.ContainsKey(actData.animation))
                    {
                        triggerTimeWait = monAnimation.actEfxTriggerTime[actAnimPlay];
                        if (CPreAtk)
                        {
                            triggerTimeWait -= actSkipTime;
                        }
                    }
                    else
                    {
                        triggerTimeWait = monAnimation.myAnimation[actAnimPlay].length;
                        Debug.LogWarning("Not found bullet trigger time for animation clip " + actAnimPlay);
                    }

                    // A skip longer than the trigger time drops the triggered effects: a trigger
                    // at 0.4 with a skip of 0.5 gives -0.1 and nothing launches.
                    if (triggerTimeWait >= 0)
                    {
                        StartCoroutine(recAction_LaunchTrigger(triggerTimeWait, actCurrent_Id, actData, actData.Efx_Trigger, 0, serialNumber, timeStamp + triggerTimeWait , subActString_[1]  , loadAllEfx, extDir));
                    }
                    else
                    {
                        Debug.LogWarning("Trigger Time  < 0");
                    }
                }


                if (actData.haveSfx)
                {
                    // Sound and voice delays are shortened by the same skip as the clip in a
                    // combo.
                    actLoadSfx_Apply(actData.sfx, CPreAtk ? actData.sfx_delay - actSkipTime : actData.sfx_delay);
                }

                if (actData.haveVoice)
                {
                    actLoadVoice_Apply(actData.voice, CPreAtk ? actData.voice_delay - actSkipTime : actData.voice_delay);
                }

                // Hit count and reaction flag restart for each attack, so OnHit thresholds and the
                // once-per-action reaction apply per attack.
                actCurrent_TotalHit = 0;
                actCurrent_ReactionFlag = false;

                // Records the use time and loads the attack's delay into monStats.AtkDelay.
                if (monStats.MonAtk.ContainsKey(actCurrent_Key))
                {
                    monStats.MonAtk[actCurrent_Key].LastTimeUse = Time.time;
                    monStats.AtkDelay = monStats.MonAtk[actCurrent_Key].Delay;
                }
                else
                {
                    Debug.LogWarning("no key act \" " + actCurrent_Key + " \" ");
                }
            }
        }
    }
    /// <summary>
    /// Per-effect load mask for triggered effects; actLoadEfx_Apply reads loadEfx[i] for each path,
    /// so this mask covers at most four effects.
    /// </summary>
    protected static bool[] loadAllEfx = new bool[] { true, true, true, true};

    protected void AddFallVelocity()
    {
        // Captures the current vertical velocity only mid-jump, so the falling curve continues
        // smoothly after a skill moved the body.
        if (isJumping)
        {
            additiveFallingVelocity = unitControl.velocity.y;
        }
    }

    public void recSkillSysAtkPos(string skillSerieal)
    {
        // The serial is a '#'-separated pair. The first part must match the current action serial
        // through SkillSystem.chkSrl, and the second must equal the stored skill serial or one
        // fixed literal.
        string[] subSrl_ = skillSerieal.Split(new char[] { '#' });

        if (SkillSystem.chkSrl(monAnimation.skillSystemActSrl, subSrl_[0]))
        {
            if (monAnimation.skillSystemSrl == subSrl_[1] || subSrl_[1] == "-3_0_0_0_-2")
            {
                AddFallVelocity();
                // Asks the AI for chain attack 0 only when the current action defines one.
                if (monStats.MonAtk.ContainsKey(actCurrent_Key) && monStats.MonAtk[actCurrent_Key].CheckChain(0))
                {
                    monAI.thinkChainAtk(0);
                }
            }
        }
    }

    public void recSkillSysAtkEnd(string skillSerieal)
    {
        string[] subSrl_ = skillSerieal.Split(new char[] { '#' });

        // Same serial matching as recSkillSysAtkPos.
        if (SkillSystem.chkSrl(monAnimation.skillSystemActSrl, subSrl_[0]))
        {
            if (monAnimation.skillSystemSrl == subSrl_[1] || subSrl_[1] == "-3_0_0_0_-2")
            {
                AddFallVelocity();
                if (monStats.MonAtk.ContainsKey(actCurrent_Key))
                {
                    // A chain continues with attack 0. Otherwise the attack finishes, the AI's
                    // attack decision is cleared, and its next attack is held back 0.1 to 0.5 s
                    // before idle plays.
                    monAnimation.AddLastActTime();
                    if (monStats.MonAtk[actCurrent_Key].CheckChain(0))
                    {
                        monAI.thinkChainAtk(0);
                    }
                    else
                    {
                        atkFinish();
                        monAI.AtkDecide = false;
                        monAI.AtkIntervalX.lastTime = Time.time + UnityEngine.Random.Range(0.1f, 0.5f);
                        monAnimation.idleApply();
                    }
                }
            }
        }
    }
    
    protected IEnumerator ThreadDisableIsAtking(string anim)
    {
        // Polls at the end of each frame and clears isActing once the clip stops playing or
        // reaches its end (normalizedTime 1).
        while (isActing)
        {
            yield return new WaitForEndOfFrame();
            isActing = monAnimation.myAnimation.IsPlaying(anim) && monAnimation.myAnimation[anim].normalizedTime < 1;
        }
    }

    protected IEnumerator recAction_LaunchTrigger(float nWaitTime,int nActionId, DataBaseMonster.ActionData nActionData, string[] nEfxPaths, float nChargeRate, int nSerialNumber,float nTimeStampInSeconds,string nTargetData, bool[] loadEfx, Vector3 EfxDir)
    {
        // After the wait, effects launch only if the same action is still running, so an
        // interrupted or replaced attack drops its pending effects. The serial number is a copy
        // here, so nothing it advances reaches the caller.
        yield return new WaitForSeconds(nWaitTime);

        if (isActing)
        {
            if (actCurrent_Id == nActionId)
            {
                actLoadEfx_Apply(nActionId, nActionData, nEfxPaths, nChargeRate, ref nSerialNumber, nTimeStampInSeconds, nTargetData, loadEfx, EfxDir);
            }
        }
    }

    protected void actLoadEfx_Apply(int nActionId, DataBaseMonster.ActionData nActionData, string[] nEfxPaths, float nChargeRate, ref int nSerialNumber, float nTimeStampInSeconds, string nTargetData, bool[] loadEfx,Vector3 EfxDir) 
    {

        // One comma-separated segment per effect path; segments are split on '&', one entry per
        // target, so nTargetData needs at least as many segments as nEfxPaths has entries.
        string[] subActString_ = nTargetData.Split(new char[] { ',' });

        for (int i = 0; i < nEfxPaths.Length; i++)
        {
            // Each effect takes one serial and each of its targets one more. Starting at 10 with
            // two effects, the first having two targets: effect 0 gets 10, its targets 11 and 12,
            // and effect 1 gets 13. Serials advance even for effects masked off or with empty
            // paths.
            int firstSerial_ = nSerialNumber;
            nSerialNumber++;

            //<<<<< unpack control target data
            string[] this_efx_targetcontrol_ = subActString_[i].Split(new char[] { '&' });
            List<SkillControl.targetInfo> targetinf = new List<SkillControl.targetInfo>(); 
            for (int m = 0; m < this_efx_targetcontrol_.Length; m++)
            {

                // A target written as "na" is marked invalid and its value replaced with a fixed
                // placeholder.
                bool validTarget_ = this_efx_targetcontrol_[m] != "na";

                targetinf.Add(new SkillControl.targetInfo(validTarget_, validTarget_ ? this_efx_targetcontrol_[m]:"x0", nSerialNumber));
                nSerialNumber++;
            }
            //>>>>> unpack control target data


            if ((loadEfx[i])&&(nEfxPaths[i] != string.Empty))
            {
                // Paths containing "sysEfx" load a SkillSystem asset and aim at the AI target's
                // transform; all other paths load a SkillControl prefab that receives the unpacked
                // target list.
                if (nEfxPaths[i].Contains("sysEfx"))
                {
                    SkillSystem.SkillInfo skillInf = new SkillSystem.SkillInfo(uniqueId, types.Monster, nActionId, null, monAI.Target == null ? null : monAI.Target.transform, thisTransform, firstSerial_, nTimeStampInSeconds, nChargeRate);

                    var newSkinnControlG_ = actLoadEfx_SkillSystem(nEfxPaths[i], EfxDir);
                    actCurrent_SkillSystem.Add(newSkinnControlG_);

                    newSkinnControlG_.StartSkill(skillInf);

                }
                else
                {
                    SkillControl.SkillInfo skillInf = new SkillControl.SkillInfo(uniqueId, nActionId, targetinf.ToArray(), thisTransform, firstSerial_, nTimeStampInSeconds, nChargeRate);

                    // A failed load adds null to the list; actClearEmptySkill later removes such
                    // entries.
                    var newSkinnControl2_ = actLoadEfx_SkillControl(nEfxPaths[i], EfxDir);
                    actCurrent_SkillControl.Add(newSkinnControl2_);

                    if (newSkinnControl2_ != null)
                    {
                        // Bone-snapped controls are moved onto the named bone before receiving
                        // their info.
                        if (newSkinnControl2_.BoneSnap)
                        {
                            newSkinnControl2_.transform.position = unitBones[unitBonesHash[newSkinnControl2_.BoneName]].position;
                        }
                        newSkinnControl2_.SetInfo(skillInf);
                    }
                }
            }
        }
    }

    public SkillControl actLoadEfx_SkillControl(string nEfxPath,Vector3 EfxDir)
    {


        Quaternion rol;
        // A zero direction means the effect faces the monster's last move direction.
        if (EfxDir == Vector3.zero)
        {
            rol = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
        }
        else
        {
            rol = Quaternion.LookRotation(EfxDir, Vector3.up);
        }
        try
        {
            // Only the file name part of the path is used for the lookup. Any failure is logged
            // with the path and returns null, which callers must handle.
            var SkinnControlG = Instantiate(DataBaseMonster.assetLoad<GameObject>(MonId, Path.GetFileName(nEfxPath), ".prefab"), thisTransform.position, rol) as GameObject;
            SkinnControlG.transform.parent = ClientManager.EffectRoot;
            return SkinnControlG.GetComponent(typeof(SkillControl)) as SkillControl;
        }
        catch (System.Exception ee)
        {
            UnityEngine.Debug.LogException(ee);
            Debug.Log(nEfxPath);
            return null;
        }

    }

    public SkillRootObject actLoadEfx_SkillSystem(string nEfxPath, Vector3 EfxDir)
    {
        //skill system

        Quaternion rol;
        // Same rotation rule as actLoadEfx_SkillControl, but there is no exception handling here.
        if (EfxDir == Vector3.zero)
        {
            rol = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
        }
        else
        {
            rol = Quaternion.LookRotation(EfxDir, Vector3.up);
        }

        GameObject SkinnControlG_ = SkillSystem.createSkillSystem(DataBaseMonster.assetLoad<SkillSystem>(MonId, Path.GetFileName(nEfxPath), ".asset"), thisTransform.position, rol);
        SkinnControlG_.transform.parent = ClientManager.EffectRoot;

        return SkinnControlG_.GetComponent<SkillRootObject>();

    }
    /// <summary>
    /// One-off effect that is not tracked in actCurrent_SkillControl, so attack interruption does
    /// not stop it; it carries action id -1 and no targets.
    /// </summary>
    public void loadSkillControl(string Path,Vector3 EfxDir) 
    {

        Quaternion rol ;
        if (EfxDir == Vector3.zero)
        {
            rol = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
        }
        else
        {
            rol = Quaternion.LookRotation(EfxDir, Vector3.up);
        }


        var SkinnControlG = Instantiate(DataBaseMonster.assetLoad<GameObject>(MonId, System.IO.Path.GetFileName(Path), ".prefab"), thisTransform.position,rol ) as GameObject;
        SkinnControlG.transform.parent = ClientManager.EffectRoot;

        SkinnControlG.GetComponent<SkillControl>().SetInfo(new SkillControl.SkillInfo(uniqueId, -1, UnitDirector.nullTargetInfo, transform, -1, Time.time, 0));

    }
    /// <summary>
    /// Same as the path overload but instantiates the given prefab directly.
    /// </summary>
    public void loadSkillControl(GameObject efx, Vector3 EfxDir)
    {

        Quaternion rol;
        if (EfxDir == Vector3.zero)
        {
            rol = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
        }
        else
        {
            rol = Quaternion.LookRotation(EfxDir, Vector3.up);
        }


        var SkinnControlG = Instantiate(efx, thisTransform.position, rol) as GameObject;
        SkinnControlG.transform.parent = ClientManager.EffectRoot;

        SkinnControlG.GetComponent<SkillControl>().SetInfo(new SkillControl.SkillInfo(uniqueId, -1, UnitDirector.nullTargetInfo, thisTransform, -1, Time.time, 0));

    }
    /// <summary>
    /// Untracked skill system, used for the crush and raise effects, with action id 0 and no
    /// target.
    /// </summary>
    public void loadSkillSys(SkillSystem sys, Vector3 EfxDir)
    {

        Quaternion rol;
        if (EfxDir == Vector3.zero)
        {
            rol = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
        }
        else
        {
            rol = Quaternion.LookRotation(EfxDir, Vector3.up);
        }


        GameObject SkinnControlG = SkillSystem.createSkillSystem(sys, thisTransform.position, rol);

        SkinnControlG.transform.parent = ClientManager.EffectRoot;

        SkinnControlG.GetComponent<SkillRootObject>().StartSkill(new SkillSystem.SkillInfo(uniqueId, UnitDirector.types.Monster, 0, null, thisTransform, -1, Time.time));


    }

    protected void actLoadEfx_GetAura(SkillAura auraNode)
    {
        // An aura is kept only when its phase matches the monster. A skill-active aura is
        // registered while acting and told to clear after the attack length, never less than 0. A
        // charge aura is kept while charging. Any mismatch asks it to clear at once.
        if (auraNode.Type == SkillAura.AuraTypes.skillActive)
        {
            if (isActing)
            {
                monEffect.efxAura.addSkillActive(auraNode);
                auraNode.SendMessage("Clear", Mathf.Max(0, actLenght), SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                auraNode.SendMessage("Clear", (float)0, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (auraNode.Type == SkillAura.AuraTypes.skillCharge)
        {
            if (isCharging)
            {
                DebugX.Log("is charging");
                monEffect.efxAura.addSkillCharge(auraNode);
            }
            else
            {
                DebugX.Log("is not charging");
                auraNode.SendMessage("Clear", (float)0, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    protected void applyAtkMove()
    {
        Vector3 MoveDir = Vector3.zero;
        // Speed comes from the attack clip's speed curve scaled by the action's speed.
        float MoveSpeed = getClipMoveSpeed() * actCurrent_Speed;

        if (monStats.MonAtk.ContainsKey(actCurrent_Key))
        {
            if (monStats.MonAtk[actCurrent_Key].Option_Obstruct)
            {
                // The blocked side is the sign of direction × clip speed: facing -1 with clip
                // speed -2 gives +2, so an obstruction on the right stops it. When the key is not
                // in MonAtk, the database's full attack list supplies the option.
                if (actScrollDirection * getClipMoveSpeed() > 0 && obstructRight)
                {
                    MoveSpeed = 0;
                }
                else if (actScrollDirection * getClipMoveSpeed() < 0 && obstructLeft)
                {
                    MoveSpeed = 0;
                }
            }
        }
        else
        {
            if (DataBase.AccessData<DataBaseMonster>(MonId).monAllAtk[actCurrent_Key].Option_Obstruct)
            {
                if (actScrollDirection * getClipMoveSpeed() > 0 && obstructRight)
                {
                    MoveSpeed = 0;
                }
                else if (actScrollDirection * getClipMoveSpeed() < 0 && obstructLeft)
                {
                    MoveSpeed = 0;
                }
            }
        }

        // The clip's angle curve bends the motion between forward, down, back and up; gravity is
        // then added on top.
        MoveDir = actGetClipMoveDirection() * MoveSpeed;
        MoveDir.y += GravityForce();

        moveForce += MoveDir;

        // A jump attack that leaves the ground drops into the falling phase of a jump.
        if (monStats.MonAtk[actCurrent_Key].Option_JumpAtk && !unitControl.isGrounded &&!isJumping)
        {
            isJumping = true;
            jumpBlend = new Vector2(1, 0);
        }
    }

    public void EnebleJump()
    {
        // Syncs the jump flag to contact, so an airborne body is treated as falling.
        isJumping = !unitControl.isGrounded;
    }

    public Vector3 actGetClipMoveDirection()
    {
        // Angles map around a circle: 0 is forward, 90 down, 180 back, 270 up and 360 forward
        // again; 45 gives a direction halfway between forward and down. Each getClipMoveDirection
        // call samples the curve again.
        Vector3 directForward = moveWorldDirection * actScrollDirection;

        if (getClipMoveDirection() <= 90)
        {
            return Vector3.Slerp(directForward, Vector3.down, Mathf.InverseLerp(0, 90, getClipMoveDirection()));
        }
        else if (getClipMoveDirection() <= 180)
        {
            DebugX.Log(getClipMoveDirection());
            return Vector3.Slerp(Vector3.down, -(directForward), Mathf.InverseLerp(90, 180, getClipMoveDirection()));
        }
        else if (getClipMoveDirection() <= 270)
        {
            return Vector3.Slerp(-(directForward), Vector3.up, Mathf.InverseLerp(180, 270, getClipMoveDirection()));
        }

        else
        {
            return Vector3.Slerp(Vector3.up, (directForward), Mathf.InverseLerp(270, 360, getClipMoveDirection()));
        }
    }

    public void atkFinish()
    {
        // Sound and voice get a fade-out message, and UseSkillEnd conditions are checked before
        // the flags and serials are cleared.
        if (actCurrent_sfx != null)
        {
            actCurrent_sfx.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
        }
        if (actCurrent_voice != null)
        {
            actCurrent_voice.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
        }

        monStats.monCondition.CheckCondition(monStats, AICondition.Conditions.UseSkillEnd);

        isActing = false;
        isCharging = false;
        monAnimation.skillSystemSrl = string.Empty;
        monAnimation.skillSystemActSrl = string.Empty;

        // For fatal attacks the danger warning is hidden and the fatal interval restarts from now.
        if (monStats.havefatal)
        {
            if (monStats.MonAtk.ContainsKey(actCurrent_Key) ? monStats.MonAtk[actCurrent_Key].FatalAtk : false)
            {
                try
                {
                    UIPlay.main.dangerHide();
                }
                catch (System.Exception)
                {

                }
                monStats.fatalInterval.lastTime = Time.time;
            }
        }

        // Idle plays only on real or fly ground; an airborne finish leaves the current clip
        // running.
        if (unitControl.isGrounded || isFlyOnGround)
        {
            monAnimation.actIdle();
        }
        // Tracked skill systems get EndAction and the list is replaced; SkillControl entries are
        // only pruned of nulls here.
        actCurrent_SkillSystem.ForEach((s) => {

            if (s != null)
                s.EndAction();
            
        });
        actClearEmptySkill();
        actCurrent_SkillSystem = new List<SkillRootObject>();
    }

    public void atkInterupt()
    {
        // Unlike atkFinish, this skips the UseSkillEnd condition and idle, interrupts every
        // tracked effect, clears the AI's attack decision, and clears damage-interruptible auras.
        if (actCurrent_sfx != null)
        {
            actCurrent_sfx.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
        }

        if (actCurrent_voice != null)
        {
            actCurrent_voice.SendMessage("fadeOut", null, SendMessageOptions.DontRequireReceiver);
        }

        isActing = false;
        isCharging = false;

        if (!chkUnstopAct())
        {
            actCurrent_Key = string.Empty;
        }

        monAI.AtkDecide = false;

        actSkillInterrupt();
        actClearEmptySkill();

        monEffect.efxAura.clearSkill_ByDamage();


    }

    public void actClearEmptySkill()
    {

        // Unity objects that were destroyed compare equal to null, so this drops effects that have
        // already gone away.
        actCurrent_SkillControl.RemoveAll((s) => s == null);
        actCurrent_SkillSystem.RemoveAll((s) => s == null);
    }

    public void actSkillInterrupt()
    {
        // Every live SkillControl gets an InterruptSkill message and every SkillRootObject gets
        // Interrupt, then both lists start empty.
        actCurrent_SkillControl.ForEach((s) => {
            if (s != null)
                s.SendMessage("InterruptSkill", null, SendMessageOptions.DontRequireReceiver);
        });
        actCurrent_SkillControl.Clear();
        actCurrent_SkillControl = new List<SkillControl>();

        actCurrent_SkillSystem.ForEach((s) => {
            if (s != null)
                s.Interrupt();
        });
        actCurrent_SkillSystem = new List<SkillRootObject>();
    }

    public void atkApplyDamage(Collider targetCollider, bool applyDamage, Action.ReactionInfo reactInfo)
    {
        // Only Player-tagged colliders count. damageTargetHits, keyed by the target's instance id,
        // is cleared at the start of each attack.
        if (targetCollider.CompareTag("Player"))
        {
            // A multi-hit action allows up to State_MulHitPerTarget hits per target: with a limit
            // of 3, hits 1 to 3 apply and the fourth is ignored. The count rises even when
            // applyDamage is false.
            if (actData.isMultiHit)
            {

                if (damageTargetHits.ContainsKey(targetCollider.gameObject.GetInstanceID()))
                {
                    if (damageTargetHits[targetCollider.gameObject.GetInstanceID()] < actData.State_MulHitPerTarget)
                    {
                        damageTargetHits[targetCollider.gameObject.GetInstanceID()] += 1;
                        if (applyDamage)
                        {
                            reqApplyDamage(targetCollider, reactInfo);
                        }
                    }
                }
                else
                {
                    damageTargetHits.Add(targetCollider.gameObject.GetInstanceID(), 1);
                    if (applyDamage)
                    {
                        reqApplyDamage(targetCollider, reactInfo);
                    }
                }
            }
            else
            {
                // A single-hit action counts only the first contact per target.
                if (!damageTargetHits.ContainsKey(targetCollider.gameObject.GetInstanceID()))
                {
                    damageTargetHits.Add(targetCollider.gameObject.GetInstanceID(), 1);
                    if (applyDamage)
                    {
                        reqApplyDamage(targetCollider, reactInfo);
                    }
                }
            }
        }
    }

    protected void reqApplyDamage(Collider targetCollider, Action.ReactionInfo reactInfo)
    {

        if (targetCollider.CompareTag("Player"))
        {
            // The hit side sent to the server is +1 when the target lies ahead along
            // moveWorldDirection, otherwise -1.
            ProcessManager.characterDamage(MonId, uniqueId, actCurrent_Id, getmoveScrollDirectionFromDirection(thisTransform, targetCollider.transform));
        }
        else if (targetCollider.CompareTag("Prop"))
        {
            Debug.LogWarning("prop hit");
        }
        actCurrent_TotalHit++;

        // OnHit reactions are checked against the running hit total: an animation reaction
        // switches the clip and speed, and a combo reaction asks the AI to think about chain 1.
        if (actData.CheckReactionEvent(Action.reactionEvent.OnHit, actCurrent_TotalHit))
        {
            if (actData.Reaction_Type == Action.reactionType.Animation)
            {
                actCurrent_Speed = actData.Reaction_Speed;
                monAnimation.Atk(actData.Reaction_Animation, monStats.MonAtk[actCurrent_Key].Option_ForcePlayPreAtk ? false : true);
            }
            else if (actData.Reaction_Type == Action.reactionType.Combo)
            {
                monAI.thinkChainAtk(1);
                Debug.LogWarning("think chain on hit");
            }
        }
    }

    public void recAtkResult(int Damage)
    {
        // Stores the damage dealt and the attack used, then runs the DoAtk conditions.
        monStats.DoDamage = Damage;
        monStats.UseAtk = actCurrent_Key;
        monStats.monCondition.CheckAllCondition(monStats, AICondition.CheckWhens.DoAtk,true);
    }

    #endregion


    public void recDamage(Vector3 newHurtDirection, bool playHurt, Element.types element, int Damage, ClientManager.damagePointTypes DamageType, int attackerHitCount, int damageOnPartIndex, int isRaising)
    {
        if (!isDead)
        {
            // Hits within 2.5 s of the previous one extend a streak: hits at 0, 2 and 4 s count 1,
            // 2 and 3, and a hit at 7 s restarts at 1. Criticals use a 1 s window in the same way.
            if (DamageType == ClientManager.damagePointTypes.monsterCriticalDamage || DamageType == ClientManager.damagePointTypes.monsterDamage)
            {
                monStats.ReciveAHit = true;
                monStats.ReciveDamageElement = element;
                if ((Time.time - monStats.ReciveHitLastTime) <= 2.5f)
                {
                    monStats.ReciveHitCount += 1;
                }
                else
                {
                    monStats.ReciveHitCount = 1;
                    monStats.ReciveHitStartTime = Time.time;
                }
                monStats.ReciveDamage = Damage;
                monStats.ReciveHitLastTime = Time.time;
            }
            else
            {
                monStats.ReciveAHit = false;
            }

            if (DamageType == ClientManager.damagePointTypes.monsterCriticalDamage)
            {
                monStats.ReciveACri = true;

                if ((Time.time - monStats.ReciveCriLastTime) <= 1.0f)
                {
                    monStats.ReciveCriCount += 1;
                }
                else
                {
                    monStats.ReciveCriCount = 1;
                }
                monStats.ReciveCriLastTime = Time.time;
            }
            else
            {
                monStats.ReciveACri = false;
            }

            // Always 0 here, so raises start and extend with their base durations.
            float ext_time = 0;

            // A raising hit, with type 1 to 3, lifts the monster unless it is in an unstoppable
            // action, static or in ambush; it also cancels any bounce first.
            if (isRaising != 0)
            {
                if (isRaising == 3)
                {
                    DebugX.Log("elona raise");
                }

                if (!chkUnstopAct())
                {
                    if (!monStats.StaticMonster && monAI.State != MonAI.States.Ambush)
                    {
                        BounceInterupt();
                        initRaise(isRaising, newHurtDirection, ext_time);
                    }
                }
            }
            else if (isRaise)
            {
                calRaiseExtTime(ext_time);
                monEffect.efxShakeMon(0.6f, 1);
            }
            else if(playHurt&&chkHurtException())
            {
                RaiseStyle = 0;
                recDamage(newHurtDirection);
                monEffect.efxAura.clearSkill_ByDamage();

                if (isCharging)
                {
                    isCharging = false;
                }
                if (!chkUnstopAct())
                {
                    atkInterupt();
                }
                monEffect.efxAura.clearSkill_ByDamage();
            }
            // The AI hears about every hit on a live monster, even ones that caused no hurt.
            monAI.thinkRecDamage();
            monStats.monCondition.CheckAllCondition(monStats, AICondition.CheckWhens.ReciveAtk, true);
        }

    }


    /// <summary>
    /// hacking skip to show hurt motion
    /// </summary>
    protected bool chkHurtException()
    {
        // True when a hurt reaction may play: not bouncing, lying down, waking, in an unstoppable
        // action or in ambush.
        return !(
            isBouncing || isFalling || monAnimation.state == MonAnimation.states.AwakeBack ||
            monAnimation.state == MonAnimation.states.AwakeForward || chkUnstopAct() ||
            monAI.State == MonAI.States.Ambush
            );
    }

    public virtual bool chkUnstopAct() 
    {
        // Unstoppable only while acting, and only if the current key exists and has that option.
        return isActing && (monStats.MonAtk.ContainsKey(actCurrent_Key) ? monStats.MonAtk[actCurrent_Key].Option_UnStopAble : false);
    } 

    public virtual void recDamage(Vector3 newHurtDirection)
    {
        // The first hit of a sequence sets the push direction with y clamped to zero; later hits
        // during the same hurt only restart the timer.
        if (!isHurting)
        {
            HurtToIdleDelayX.lastTime = Time.time;
            HurtToIdleDelay = 4f;

            HurtDirection = newHurtDirection;
            HurtDirection = VectorX.ClampYtoZero(HurtDirection);

            moveForce += HurtDirection * 0.01f;
        }
        isActing = false;
        MoveReset("Stop by Damage", "Stop by Damage");


        // Mid-air, the current vertical speed goes into HurtDirection.y and the jump switches to
        // falling.
        if (isJumping)
        {
            additiveFallingVelocity = unitControl.velocity.y;
            HurtDirection.y = additiveFallingVelocity;
            jumpResetUpPhase();
        }
        // Static monsters pick a front or back hurt clip by whether the hit direction points along
        // their facing.
        if (monStats.StaticMonster)
        {
            monAnimation.actHurt(Vector3.Dot(newHurtDirection, moveWorldDirection * moveScrollDirectionLast) > 0);
        }
        else
        {
            monAnimation.actHurt();
        }
        isHurting = true;
         
        HurtIntervalX.lastTime = Time.time;
        HurtLenght = 0.165f;
    }

    public void applyHurtMove()
    {
        if (!monStats.StaticMonster)
        {
            // Adds 1.2 × HurtDirection every step of the hurt; static monsters are not pushed.
            moveForce += HurtDirection * 1.2f;
        }
        if (isJumping)
        {
            // Airborne hurts pass a time fraction as the MathX.Sinerp weight, from the static
            // gravityForce to the captured fall speed: 0.0825 s into a 0.165 s hurt gives a weight
            // of 0.5.
            moveForce.y = MathX.Sinerp(gravityForce, additiveFallingVelocity,
                (Time.time - HurtIntervalX.lastTime) / HurtLenght);
        }
        else
        {
            moveForce.y = GravityForce();
        }

    }

    public void chkHurtFinish()
    {

        // After HurtLenght, the AI may attack again 0.01 to 0.05 s later, with a fresh random
        // AtkDelay from the hurt-reaction range.
        if (HurtIntervalX.CheckWithoutUpdate(Time.time,HurtLenght))
        {
            isHurting = false;

            monAI.AtkIntervalX.lastTime = Time.time + UnityEngine.Random.Range(0.01f,0.05f);

            monStats.AtkDelay = UnityEngine.Random.Range(monStats.HurtReactMin, monStats.HurtReactMax);

            monAnimation.idleApply();
        }
    }

    public virtual void recBounce(float bounceDirection, bool FallFlag, bool nDeadFlag,int nBounceStyle)
    {
        // A bounce on a dead monster is ignored after the warning; one with only DeadFlag set
        // still runs, since the dying bounce is how death plays out.
        if (DeadFlag || isDead)
        {
            Debug.LogWarning("rec bounce when dead");
        }

        if (!isDead)
        {

            

            Bounce2Fall = FallFlag;
            Bounce2Wait = !FallFlag;
            // Setting DeadFlag through the property clears abnormal states when a bounce is
            // lethal.
            DeadFlag = nDeadFlag;
            BounceStyle = nBounceStyle == 0 ? 1 : nBounceStyle;

            if (DeadFlag)
            {
                monAI.recDiableAI();
            }

            MoveReset("Stop by Bouncing", "Stop by Bouncing");

            if (isJumping)
            {
                jumpResetUpPhase();
                additiveFallingVelocity = unitControl.velocity.y;
            }

            // Unstoppable attacks survive a bounce unless it is lethal.
            if (!chkUnstopAct() ||DeadFlag)
            {
                atkInterupt();
            }
            if (isRaise)
            {
                RaiseInterupt();
            }

            // Immediate-death types skip the bounce; static monsters never bounce; others bounce
            // unless they are unstoppable or in ambush, and a lethal bounce always plays.
            if (DeadFlag && DeadType == PreSetupMonster.DeadTypes.playDeadImmediately)
            {
                Dead();
            }
            else if (monStats.StaticMonster)
            {
                BounceStyle = 0;
            }
            else
            {
                isHurting = false;

                if ((!DeadFlag && !chkUnstopAct() && monAI.State != MonAI.States.Ambush) || DeadFlag)
                {
                    isBouncing = true;

                    BounceBlend = new Vector2(0, 1);
                    BouncemoveScrollDirection = bounceDirection;
                    // The forward or back clip depends on whether the bounce pushes along the
                    // current facing; the same test is stored for the fall direction used when the
                    // monster dies.
                    monAnimation.actBounce(Vector3.Dot(thisTransform.forward, bounceDirection * moveWorldDirection) >= 0 ? MonAnimation.bounceDirections.Forward : MonAnimation.bounceDirections.Back);
                    isBounceForward = Vector3.Dot(thisTransform.forward, bounceDirection * moveWorldDirection) >= 0;
                }
            }
        }

    }

    public void BounceApplyMove()
    {
        // Profiles are checked in order: combo style, crush style, then by wait or fall flag and
        // DeadFlag. With neither flag set, the defaults apply: horizontal speed 4 and no vertical
        // change.
        float oringinSpeed = 4;
        Vector2 gravitySpeed = Vector2.zero;
        Vector3 MoveForce_ = Vector3.zero;

        if (BounceStyle == 3)
        {
            oringinSpeed = MathX.SmoothStep(BounceSpeedCombo.x, BounceSpeedCombo.y, BounceBlend.x);
            gravitySpeed = new Vector2(BounceSpeedCombo.z, BounceSpeedCombo.w);
        }
        else if (BounceStyle == 2)
        {
            oringinSpeed = MathX.SmoothStep(BounceSpeedCrush.x, BounceSpeedCrush.y, BounceBlend.x);
            gravitySpeed = new Vector2(BounceSpeedCrush.z, BounceSpeedCrush.w);
        }
        else if (Bounce2Wait && !DeadFlag)
        {
            oringinSpeed = MathX.SmoothStep(BounceSpeedDead0Fall0.x, BounceSpeedDead0Fall0.y, BounceBlend.x);
            gravitySpeed = new Vector2(BounceSpeedDead0Fall0.z, BounceSpeedDead0Fall0.w);
        }
        else if (Bounce2Fall && !DeadFlag)
        {
            oringinSpeed = MathX.SmoothStep(BounceSpeedDead0Fall1.x, BounceSpeedDead0Fall1.y, BounceBlend.x);
            gravitySpeed = new Vector2(BounceSpeedDead0Fall1.z, BounceSpeedDead0Fall1.w);
        }
        else if (Bounce2Wait && DeadFlag)
        {
            oringinSpeed = MathX.SmoothStep(BounceSpeedDead1Fall0.x, BounceSpeedDead1Fall0.y, BounceBlend.x);
            gravitySpeed = new Vector2(BounceSpeedDead1Fall0.z, BounceSpeedDead1Fall0.w);
        }
        else if (Bounce2Fall && DeadFlag)
        {
            oringinSpeed = MathX.SmoothStep(BounceSpeedDead1Fall1.x, BounceSpeedDead1Fall1.y, BounceBlend.x);
            if (monStats.FlyAble)
            {
                gravitySpeed = new Vector2(BounceSpeedDead1Fall1Fly.z, BounceSpeedDead1Fall1Fly.w);
            }
            else
            {
                gravitySpeed = new Vector2(BounceSpeedDead1Fall1.z, BounceSpeedDead1Fall1.w);
            }
        }

        MoveForce_.x = moveWorldDirection.x * oringinSpeed * BouncemoveScrollDirection;
        MoveForce_.z = moveWorldDirection.z * oringinSpeed * BouncemoveScrollDirection;
        // Two phases: while BounceBlend.x < 1 vertical speed follows the profile's rise pair;
        // afterwards it eases from GravityForce toward the profile's final speed using
        // BounceFallBlend.
        if (BounceBlend.x >= 1f)
        {
            MoveForce_.y = MathX.Sinerp(GravityForce(), gravitySpeed.y, BounceFallBlend.x);
        }
        else
        {
            MoveForce_.y = MathX.Lerp(gravitySpeed.x, gravitySpeed.y, BounceBlend.x);
            BounceFallBlend = new Vector2(1, 0);
        }

        // Assigned rather than added, so the bounce replaces everything FixedUpdate accumulated
        // this step.
        moveForce = MoveForce_;
    }

    public void chkBounceFinish()
    {

        // No bounce can finish before 30% of its rise, so a body still touching the ground at
        // launch is not ended at once.
        if (BounceBlend.x > 0.3f)
        {
            if (BounceStyle == 1)
            {
                chkBounceFinish_NormalBounce();
            }
            else if (BounceStyle == 2)
            {
                chkBounceFinish_Crush();
            }
            else if (BounceStyle == 3)
            {
                chkBounceFinish_Combo();
            }
            else
            {
                chkBounceFinish_NormalBounce();
            }
        }
    }

    public void chkBounceFinish_Combo()
    {
        bool FinishState_ = false;

        // Combo bounces finish only after the full rise. A dying monster then waits for the ground
        // before Dead; a live one waits on the ground or drops into the falling phase.
        if (BounceBlend.x >= 1f)
        {
            FinishState_ = true;
        }

        if (FinishState_)
        {
            if (DeadFlag)
            {

                if (unitControl.isGrounded)
                {
                    BounceStyle = 0;
                    isBouncing = false;
                    Bounce2Fall = false;
                    Bounce2Wait = false;


                    obstructNode.ForEach((n) =>
                    {
                        n.GetComponent<Collider>().enabled = false;
                    }
                       );

                    Dead(isBounceForward);
                }
            }
            else
            {
                isBouncing = false;
                Bounce2Fall = false;
                Bounce2Wait = false;
                BounceStyle = 0;
                if (unitControl.isGrounded)
                {
                    if (DeadFlag)
                    {
                        obstructNode.ForEach((n) =>
                        {
                            n.GetComponent<Collider>().enabled = false;
                        }
                        );

                        Dead(isBounceForward);

                    }
                    else
                    {
                        setWaitFromBounce();
                        monAnimation.actIdle();
                    }
                }
                else
                {
                    isJumping = true;
                    jumpResetUpPhase();
                    additiveFallingVelocity = unitControl.velocity.y;
                }
            }
        }
    }
    public void chkBounceFinish_NormalBounce()
    {
        bool FinishState_ = false;

        // A bounce that leads to a fall ends only on the ground. A live monster lies down and
        // wakes 1.5 s later; a dying one turns off its blockers and dies.
        if (Bounce2Fall)
        {
            if (unitControl.isGrounded)
            {
                isFalling = true;


                Bounce2Fall = false;
                isBouncing = false;
                BounceStyle = 0;
                if (!DeadFlag)
                {
                    monAnimation.actFall(false);

                    StartCoroutine(setAwake(1.5f));
                }
                else
                {
                    obstructNode.ForEach((n) =>
                    {
                        n.GetComponent<Collider>().enabled = false;
                    }
                      );

                    Dead(isBounceForward);
                }
            }
        }
        else
        {
            // Otherwise the bounce ends at full rise, or earlier once the body nearly stops:
            // sqrMagnitude under 0.0075 is a speed of about 0.087. A dying monster still needs the
            // ground.
            if (BounceBlend.x >= 1)
            {

                if (DeadFlag)
                {
                    if (unitControl.isGrounded)
                    {
                        FinishState_ = true;
                    }
                }
                else
                {
                    FinishState_ = true;
                }
            }
            else if (unitControl.velocity.sqrMagnitude < 0.0075f)
            {
                FinishState_ = true;
            }

            if (FinishState_)
            {
                isBouncing = false;
                BounceStyle = 0;
                if (DeadFlag)
                {
                    obstructNode.ForEach((n) =>
                    {
                        n.GetComponent<Collider>().enabled = false;
                    }
                      );
                    Dead(isBounceForward);

                }
                else if (unitControl.isGrounded)
                {
                    // A live finish on ground, or a flyer on its fly ground, becomes a short AI
                    // wait. Anything airborne drops into a jump's falling phase.
                    setWaitFromBounce();
                }
                else if (monStats.FlyAble)
                {
                    if (isFlyOnGround)
                    {
                        setWaitFromBounce();
                    }
                    else
                    {
                        isJumping = true;
                        jumpResetUpPhase();
                        additiveFallingVelocity = unitControl.velocity.y;
                    }

                }
                else
                {
                    isJumping = true;
                    jumpResetUpPhase();
                    additiveFallingVelocity = unitControl.velocity.y;
                }
            }
        }
    }

    public void chkBounceFinish_Crush()
    {

        // Crush bounces finish only on landing and always spawn the crush effect.
        if (unitControl.isGrounded)
        {
            loadSkillSys(monEffect.CrushEffectSys, Vector3.zero);

            isBouncing = false;
            BounceStyle = 0;

            if (DeadFlag)
            {
                obstructNode.ForEach((n) =>
                {
                    n.GetComponent<Collider>().enabled = false;
                }
                   );

                Bounce2Fall = false;
                Bounce2Wait = false;
                Dead(isBounceForward);
            }
            else if (Bounce2Fall)
            {
                isFalling = true;


                // A crush that leads to a fall lies down and wakes after 4 s.
                Bounce2Fall = false;
                monAnimation.actFall(true);
                StartCoroutine(setAwake(4f));
            }
            else if (Bounce2Wait)
            {
                isFalling = true;

                isJumpingUp = false;
                Bounce2Wait = false;
                monAnimation.actFall(true);
                // A crush that leads to a wait lies down for the fall clip's length plus 0.5 s if
                // an ActFall clip is playing, otherwise 2 s.
                if (monAnimation.currentClip.StartsWith("ActFall"))
                {
                    StartCoroutine(setAwake(monAnimation.myAnimation[monAnimation.currentClip].length + 0.5f));
                }
                else
                {
                    StartCoroutine(setAwake(2f));
                }
            }
        }
    }

    public void BounceInterupt()
    {

        // Clears only the bounce flags; the blend values stay as they were until the next
        // recBounce.
        if (isBouncing)
        {
            isBouncing = false;
            BounceStyle = 0;
        }
    }

    public void setWaitFromBounce()
    {
        MoveReset(string.Empty, string.Empty);
        isJumpingUp = false;
        Bounce2Wait = false;
        // Landing from a bounce stops movement and holds the AI for 1.5 s at priority 10.
        setAIWaitTime(1.5f, 10);

        if (!monStats.FlyAble)
        {
            monAnimation.jumpEnd();
        }
        else
        {
            monAnimation.idleApply();
        }
    }

    public IEnumerator setAwake()
    {
        // Fixed 2 s version of the delayed wake-up below, with the same token check.
        AwakeCallBack = Callback.GenerateId(AwakeCallBack, 300);
        int cb = AwakeCallBack;
        yield return new WaitForSeconds(2);
        if (cb == AwakeCallBack)
        {
            // Wakes when death is not pending, or when already dead, in which case recAwake only
            // logs.
            if (!DeadFlag || isDead)
            {
                recAwake();
            }
        }
    }

    public IEnumerator setAwake(float delay)
    {
        // Each call replaces the token, so only the latest scheduled wake-up takes effect.
        AwakeCallBack = Callback.GenerateId(AwakeCallBack, 300);
        int cb = AwakeCallBack;
        yield return new WaitForSeconds(delay);
        if (cb == AwakeCallBack)
        {
            if (!DeadFlag || isDead)
            {
                recAwake();
            }
            else
            {
                DebugX.LogWarning("recive awake on dead");
            }

        }
    }

    public void DeadExt(bool fallForward)
    {
        // Runs once: the flag is set, tracked effects are interrupted, and the death plays either
        // immediately or as a fall in the given direction.
        if (!DeadFlag)
        {
            DeadFlag = true;
            actSkillInterrupt();
            if (DeadType == PreSetupMonster.DeadTypes.playDeadImmediately)
            {
                Dead();
            }
            else
            {
                Dead(fallForward);
            }
        }
    }

    public void Dead(bool isFallForward)
    {
        // Commits death: movement and attack stop, the AI is disabled, running events are told to
        // stop, and the death or directional fall clip plays before the core and death effects.
        MoveReset("Is Dead!!", "Is Dead!!");
        isActing = false;
        isDead = true;
        monAI.recDiableAI();

        if (monEvent != null)
        {
            monEvent.SendMessage("StopAllEvent");
        }

        if (haveDeadAnim)
        {
            monAnimation.actDead();
            fxDeadCal(isFallForward, true);
        }
        else
        {
            monAnimation.actFall_frw(isFallForward);
            fxDeadCal(isFallForward, true);
        }
    }

    public void Dead()
    {
        // With a death clip the monster dies in place without a fall direction; otherwise it uses
        // the backward fall.
        if (haveDeadAnim)
        {
            if (monEvent != null)
            {
                monEvent.SendMessage("StopAllEvent");
            }
            MoveReset("Is Dead!!", "Is Dead!!");
            isActing = false;
            isDead = true;
            monAI.recDiableAI();
            monAnimation.actDead();
            fxDeadCal(false, true);
        }
        else
        {
            Dead(false);
        }
    }


    protected void fxDeadCal(bool isFallForward,bool synMonDestroy)
    {
        // The core's horizontal push is 0 for static monsters, the last move direction for a
        // forward fall, or its opposite for a backward fall.
        ReleaseCore(monStats.StaticMonster ? 0 : isFallForward ? moveScrollDirectionLast : -moveScrollDirectionLast);
        foreach (var onode in obstructNode)
        {
            onode.SetActive(false);
        }

        // The death effect receives the name of the clip now playing.
        StartCoroutine(monEffect.DeadEfx(monAnimation.currentClip));

    }



    public void recSycnMonsterDestroy(Vector3 DeadPos, int DeadTimeStamp)
    {
        
    }

    public void ReleaseCore(float ForceDirection)
    {
        // The core becomes a solid, gravity-driven body detached from the monster, then gets an
        // instant velocity of 3 up plus 2 along the normalized mix of 1.1 × world direction and a
        // random unit vector, scaled by ForceDirection. A ForceDirection of 0 leaves only the
        // upward 3.
        if (AttachCoreNode != null)
        {
            AttachCoreNode.GetComponent<Collider>().enabled = true;
            AttachCoreNode.GetComponent<Collider>().isTrigger = false;
            AttachCoreNode.GetComponent<Rigidbody>().useGravity = true;
            AttachCoreNode.transform.parent = null;
            AttachCoreNode.GetComponent<Rigidbody>().AddForce(Vector3.up * 3f + ForceDirection * (moveWorldDirection * 1.1f + UnityEngine.Random.onUnitSphere).normalized * 2f, ForceMode.VelocityChange);
        }
    }

    public void coreReturn()
    {
        // Reverses ReleaseCore; AttachCoreNode must exist, which returnToPool checks through
        // monCustom.haveCore.
        AttachCoreNode.transform.parent = _coreParent;
        AttachCoreNode.transform.localPosition = Vector3.zero;
        AttachCoreNode.GetComponent<Collider>().enabled = false;
        AttachCoreNode.GetComponent<Collider>().isTrigger = true;
        AttachCoreNode.GetComponent<Rigidbody>().useGravity = false;
    }

    public void recAwake()
    {
        // Clears lying down and starts the fly take-off countdown before choosing the wake-up.
        isFalling = false;

        delayFly();

        // The AI waits for the matching wake clip plus 0.1 s at priority 10; this is set even in
        // the warning cases below.
        switch (monAnimation.state)
        {
            case MonAnimation.states.FallForward:
                {
                    setAIWaitTime(monAnimation.myAnimation["ActAwakeForward"].length + .1f, 10);
                    break;
                }
            case MonAnimation.states.FallBack:
                {
                    setAIWaitTime(monAnimation.myAnimation["ActAwakeBack"].length + .1f, 10);
                    break;
                }

        }

        if (isDead||DeadFlag)
        {
            Debug.LogWarning("rec Awake when dead");
        }
        else if (isBouncing)
        {
            Debug.LogWarning("rec Awake when isBouncing");
        }
        else
        {
            monAnimation.actAwake();
        }
    }

    protected void delayFly()
    {
        // GravityForce counts this down and lifts a flyer back to hover height once it passes
        // zero.
        delayfly = monStats.TakeOffTime;
    }

    public virtual void recReaction_Unit(Action.ReactionInfo reactInfo)
    {
        if (!isDead)
        {
            // Damage lands unless the immunity interval is still running.
            bool damageApply = true;

            if (!damageImmueInterval.CheckWithoutUpdate(Time.time))
            {
                damageApply = false;
            }

            // At most one damage reaction per action. An acting monster reacts to OnDamage-type
            // events that pass both the distance and side checks; a charging one reacts to
            // OnCharge when the side matches. Reacting cancels the damage and restarts immunity.
            if (!actCurrent_ReactionFlag)
            {
                if (isActing)
                {

                    if (actData == null)
                    {
                        Debug.LogWarning("act data = null");
                    }
                    if (actData != null ? actData.haveReact : false)
                    {
                        if (actData.Reaction_Event == Action.reactionEvent.OnDamage || actData.Reaction_Event == Action.reactionEvent.OnDamageNearOnly || actData.Reaction_Event == Action.reactionEvent.OnDamageFarOnly)
                        {
                            if (Action.reactionDamageCheck(reactInfo, actData.Reaction_Event) && reactionSideCheck(reactInfo, actData.Reaction_Side))
                            {
                                damageApply = false;
                                actCurrent_ReactionFlag = true;

                                damageImmueInterval.lastTime = Time.time;

                                reactionOnDamageApply();


                            }
                        }
                    }
                }
                else if (isCharging && actData.haveReact)
                {
                    if (actData == null)
                    {
                        Debug.LogWarning("act data = null");
                    }

                    if (actData.Reaction_Event == Action.reactionEvent.OnCharge && reactionSideCheck(reactInfo, actData.Reaction_Side))
                    {
                        damageApply = false;
                        actCurrent_ReactionFlag = true;

                        damageImmueInterval.lastTime = Time.time;

                        reactionOnDamageApply();

                        
                    }
                }
            }

            // The result goes back to the attacker's weapon with the controller's collision flags.
            reactInfo.damageApply = damageApply;
            reactInfo.reactorCollisionFlag = unitControl.collisionFlags;

            // damageOnPartIndex packs a part number in thousands: 2003 has remainder 3 and always
            // reports back, while 2000 has remainder 0, a base-collider hit, and reports only when
            // base collider damage is enabled.
            int hitKey = ((int)Mathf.Floor(reactInfo.damageOnPartIndex * 0.001f));

            if ((reactInfo.damageOnPartIndex - hitKey * 1000) == 0)
            {
                if(monDamageControl.useBaseColliderCastDamage)
                    reactInfo.attackerWeaponNode.SendMessage("recReaction_UnitBack", reactInfo, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                reactInfo.attackerWeaponNode.SendMessage("recReaction_UnitBack", reactInfo, SendMessageOptions.DontRequireReceiver);

            }



        }
    }

    protected void reactionOnDamageApply()
    {
        // Caller has already set the once-per-action flag. An animation reaction switches to the
        // reaction clip and speed and spawns its effects; a combo reaction asks the AI to think
        // about chain 1.
        if (actData.Reaction_Type == Action.reactionType.Animation)
        {
            actCurrent_Speed = actData.Reaction_Speed;
            monAnimation.Atk(actData.Reaction_Animation, monStats.MonAtk[actCurrent_Key].Option_ForcePlayPreAtk ? false : true);

            for (int i = 0; i < actData.Reaction_Efx.Length; i++)
            {
                Quaternion rolRot = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
                Object archFx = Resources.Load(actData.Reaction_Efx[i]);

                if (archFx != null)
                {
                    GameObject newFx = Instantiate(archFx, inFramePosition, rolRot) as GameObject;
                    newFx.transform.parent = ClientManager.EffectRoot;
                }
            }
        }
        else if (actData.Reaction_Type == Action.reactionType.Combo)
        {
            monAI.thinkChainAtk(1);
        }
    }

    public void reactionApply()
    {


        // Same reaction as reactionOnDamageApply, but guarded by and setting the once-per-action
        // flag itself.
        if (!actCurrent_ReactionFlag)
        {
            actCurrent_ReactionFlag = true;
            if (actData.Reaction_Type == Action.reactionType.Animation)
            {
                actCurrent_Speed = actData.Reaction_Speed;
                monAnimation.Atk(actData.Reaction_Animation, monStats.MonAtk[actCurrent_Key].Option_ForcePlayPreAtk ? false : true);

                for (int i = 0; i < actData.Reaction_Efx.Length; i++)
                {
                    Quaternion rolRot = Quaternion.LookRotation(moveScrollDirectionLast * moveWorldDirection, Vector3.up);
                    Object archFx = Resources.Load(actData.Reaction_Efx[i]);

                    if (archFx != null)
                    {
                        GameObject newFx = Instantiate(archFx, inFramePosition, rolRot) as GameObject;
                        newFx.transform.parent = ClientManager.EffectRoot;
                    }
                }
            }
            else if (actData.Reaction_Type == Action.reactionType.Combo)
            {
                monAI.thinkChainAtk(1);
            }
        }
    }

    public void recPull(MathX.PullPoint nPullNode)
    {
        // The AI is held indefinitely at priority 5 until ApplyPull runs out of sources and
        // releases it.
        isPulling = true;
        setAIWaitTime(float.PositiveInfinity, 5);

        // Duplicate sources are ignored; only the first source seeds the force and starts the pull
        // clip.
        if (!PullNode.Contains(nPullNode))
        {
            PullNode.Add(nPullNode);

            if (PullNode.Count == 1)
            {
                pullForce = PullNode[0].calPullForce(inFramePosition);
                pullForcePrev = pullForce;
                monAnimation.actPull();
            }
        }



    }

    protected void ApplyPull()
    {
        // Active sources are summed each step and expired ones removed.
        pullForce = Vector3.zero;

        if (PullNode.Count > 0)
        {
            // Expired sources are removed while iterating over a copy of the list.
            new List<MathX.PullPoint>(PullNode).ForEach((node) => {
                if (Time.time < node.EndTime)
                {
                    pullForce += node.calPullForce(inFramePosition);
                }
                else
                {
                    pullEnd(node);
                }
            });

            // How far the pull points along the world direction decides turning: at 0.1 or more
            // either way, and with pull speed squared over 5 (about 2.24), the monster turns to
            // face against the pull.
            float turnDirect_ = Vector3.Dot(moveWorldDirection, VectorX.ClampYtoZero(pullForce.normalized));

            // The force can change by at most 1 unit per step, which smooths the start and joining
            // sources.
            pullForce = Vector3.MoveTowards(pullForcePrev, pullForce, 1f);
            if (turnDirect_ >= 0.1f || turnDirect_ <= -0.1f)
            {
                if (pullForce.sqrMagnitude>5)
                {
                    recTurn(-(int)Mathf.Sign(turnDirect_));
                }

            }

            moveForce += pullForce;

            pullForcePrev = pullForce;
        }


        // When no source remains, the pull ends, the AI is released and idle plays.
        if (PullNode.Count <= 0)
        {
            isPulling = false;
            setAIEndWait();
            monAnimation.actIdle();
        }
    }

    protected void pullEnd(MathX.PullPoint nPullNode)
    {
        if (PullNode.Contains(nPullNode))
        {
            PullNode.Remove(nPullNode);
        }
    }

    public virtual void recRaise(Vector3 raiseTarget, float extTime)
    {
        // Raising cancels falling and attacking; the target point is held for 0.55 s plus extTime.
        isRaise = true;
        isFalling = false;
        isActing = false;
        setAIWaitTime(float.PositiveInfinity, 5);
        RaiseNode.changeCenter(raiseTarget, Time.time + 0.55f + extTime);
        RaiseForce = RaiseNode.calPullForce(inFramePosition);
        RaiseForcePrev = RaiseForce;

        monAnimation.actPull();
    }

    public void calRaiseExtTime(float extTime)
    {
        // A repeated hit restarts the remaining raise time: 0.6 s for styles 1 and 3, 0.5 s for
        // style 2; other styles are unchanged.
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

    //raise skill from player

    public void initRaise(int Type,Vector3 newHurtDirection,float extTime)
    {
        // Style 1 plays the raise effect and lifts 2.4 up, nudged 0.25 along the hit. Style 2
        // barely lifts, 0.05 up. Styles 1 and 2 subtract FlyDistance for a hovering flyer. Style 3
        // pulls to 1.85 above the main character, 1.8 toward the monster. Every style interrupts
        // the attack.
        RaiseStyle = Type;
        if (Type == 1)
        {
            loadSkillSys(monEffect.RaiseEffectSys, Vector3.zero);

            recRaise((inFramePosition + Vector3.up * 2.4f + Vector3.down * ((monStats.FlyAble && isFlyOnGround) ? FlyDistance : 0) + newHurtDirection * 0.25f), extTime);

            monEffect.efxAura.clearSkill_ByDamage();
            atkInterupt();


        }
        else if (Type == 2)
        {
            recRaise((inFramePosition + Vector3.up * 0.05f + Vector3.down * ((monStats.FlyAble && isFlyOnGround) ? FlyDistance:0)), extTime);
            monEffect.efxAura.clearSkill_ByDamage();
            atkInterupt();
        }
        else if (Type == 3)
        {
            recRaise((ChaDirector.main.thisTransform.position + Vector3.up * 1.85f + VectorX.DirectionYtoZero(ChaDirector.main.thisTransform.position, inFramePosition).normalized * 1.8f), extTime + 0.1f);
            monEffect.efxAura.clearSkill_ByDamage();
            atkInterupt();
        }
    }

    protected Transform getAttacker(types AttackerType, int attkerID)
    {
        // Looks the unit up in Unit's registries; other types give null.
        switch (AttackerType)
        {
            case types.Monster:
                {
                    return Unit.monsters[attkerID].transform;
                }
            case types.Character:
                return Unit.characters[attkerID].transform;

        }

        return null;
    }

    protected void ApplyRaise()
    {
        // The raise force changes by at most 4 units per step; once the end time passes, the raise
        // ends.
        if (RaiseNode.EndTime > Time.time)
        {
            RaiseForce = RaiseNode.calPullForce(inFramePosition);


            RaiseForce = Vector3.MoveTowards(RaiseForcePrev, RaiseForce, 4f);
            moveForce += RaiseForce;

            RaiseForcePrev = RaiseForce;
        }
        else
        {
            RaiseEnd();
        }
    }

    protected void RaiseEnd()
    {
        // Ending a raise keeps the current vertical speed and hands over to a jump's falling
        // phase.
        isRaise = false;
        RaiseStyle = 0;
        additiveFallingVelocity = unitControl.velocity.y;
        moveForce.x = 0;
        isMoving = false;
        jumpResetUpPhase();

        setAIEndWait();
    }

    protected void RaiseInterupt()
    {
        // Unlike RaiseEnd, an interrupt stops the raise at once without starting a fall; the
        // bounce that caused it takes over the movement.
        RaiseStyle = 0;
        isRaise = false;
        RaiseNode.EndTime = Time.time;
        moveForce.x = 0f;
        isMoving = false;
        setAIEndWait();
    }

    protected void getMonAnimation(MonAnimation newMonAnimation)
    {
        monAnimation = newMonAnimation;
    }

    #region [charimove]

    public void recMessageObstruct(UnitObstruct otherCollider)
    {
        // Obstruction is applied only while on ground or fly ground, so airborne bodies pass
        // through.
        if (unitControl.isGrounded || isFlyOnGround)
        {

            applyObstruct(otherCollider);
            
        }
    }

    protected void applyObstruct(UnitObstruct obsCollider)
    {
        // The side is taken from the obstructor's parent position relative to this monster; the
        // flag clears itself 0.24 s after the latest contact on that side.
        float direct = getmoveScrollDirectionFromDirection(thisTransform, obsCollider.transform.parent);
        if (direct == 1)
        {
            obstructRight = true;
            obstructRightCallbackId = getObstructRightCallbackId();

            StartCoroutine(obstructRightClear(obstructRightCallbackId));
        }
        else
        {
            obstructLeft = true;
            obstructLeftCallbackId = getObstructLeftCallbackId();

            StartCoroutine(obstructLeftClear(obstructLeftCallbackId));
        }
    }

    protected IEnumerator obstructRightClear(int callbackId)
    {
        yield return new WaitForSeconds(0.24f);

        // A later contact renews the id, so this older timer leaves the flag set.
        if (callbackId == obstructRightCallbackId)
            obstructRight = false;
    }

    protected IEnumerator obstructLeftClear(int callbackId)
    {
        yield return new WaitForSeconds(0.24f);

        if (callbackId == obstructLeftCallbackId)
            obstructLeft = false;
    }


    protected int getObstructRightCallbackId()
    {
        // The caller stores the result, so after 100000 the id wraps to 0 and counting starts
        // over.
        if (obstructRightCallbackId + 1 > 100000)
        {
            return 0;
        }
        else
        {
            return obstructRightCallbackId += 1;
        }
    }

    protected int getObstructLeftCallbackId()
    {
        // Same wrap rule as the right-side id.
        if (obstructLeftCallbackId + 1 > 100000)
        {
            return 0;
        }
        else
        {
            return obstructLeftCallbackId += 1;
        }
    }

    #endregion

    #region [other]
    public virtual float GravityForce()
    {
        // Flyers pick a target vertical force by state and return the smoothed value; walkers
        // always get the plain gravity constant. Dead flyers fall with full gravity, bouncing and
        // lying flyers with 70%, and a falling jump with 30%.
        if (monStats.FlyAble)
        {
            if (isDead)
            {
                blendGForce.y = UnitDirector.gravityForce;
            }
            else if (isFlyThrough)
            {
                blendGForce.y = 0;
            }
            else if (isActing)
            {
               
                // An acting hoverer below its height by more than 0.3 climbs, unless the attack is
                // a jump attack; otherwise attacks keep their altitude.
                if (isFlyOnGround)
                {
                    if (monStats.FlyHigh - FlyDistance > 0.3f && monStats.MonAtk.ContainsKey(actCurrent_Key) && !monStats.MonAtk[actCurrent_Key].Option_JumpAtk)
                    {
                        blendGForce.y = (monStats.FlyHigh - FlyDistance) * 3.5f + .6f;
                    }
                    else
                    {
                        blendGForce.y = 0;
                    }
                }
                else
                {
                    blendGForce.y = 0;
                }
            }
             
            else if (isBouncing)
            {
                blendGForce.y = UnitDirector.gravityForce*.7f;
            }
            else if (isFalling)
            {
                blendGForce.y = UnitDirector.gravityForce * .7f;
            }
            else if((isJumping && !isJumpingUp))
            {
                blendGForce.y = UnitDirector.gravityForce*.3f;
            }
            else if (delayfly > -1)
            {
                delayfly -= Time.deltaTime;

                if (delayfly < 0)
                {
                    blendGForce.y = MathX.Lerp(0,(monStats.FlyHigh - FlyDistance) * 3.5f + .5f, Mathf.Abs(delayfly));
                }
            }

            else if (isFlyOnGround)
            {
                // Hover correction: with FlyHigh 2 and FlyDistance 1.5, y is 0.5 × 3.5 + 0.6 =
                // 2.35; at FlyDistance 2.3 it is -0.3 × 2 - 0.6 = -1.2; within -0.05 to 0.15 it is
                // 0.
                if (monStats.FlyHigh - FlyDistance > 0.15f)
                {
                    blendGForce.y = (monStats.FlyHigh - FlyDistance) * 3.5f + .6f;
                }
                else if(monStats.FlyHigh - FlyDistance < -0.05f)
                {
                    blendGForce.y = (monStats.FlyHigh - FlyDistance) * 2f  - .6f;
                }
                else
                {
                    blendGForce.y = 0;
                }
            }

            else
            {
                blendGForce.y = 0;
            }

            return blendGForce.x;
        }
        else
        {
            return UnitDirector.gravityForce;
        }

    }

    #endregion

    #region [exFunction]

    public void recUpdateStat(int Case, int param1, int param2, int param3)
    {
        switch (Case)
        {
            case 1:
                {
                    // param1 / 1000 selects an extra HP bar, and values of 100 or more also mean
                    // clear it: 2005 sets HpExtend[1] to param2, while 102000 zeroes HpExtend[1].
                    // Index 0 only updates stamina.
                    int hpindex = Mathf.FloorToInt(param1 * 0.001f);
                    bool hpClear = false;
                    if (hpindex > 99)
                    {
                        hpindex -= 100;
                        hpClear = true;
                    }
                    if (hpindex != 0 && monStats.HaveHpExtend)
                    {
                        monStats.HpExtend[hpindex - 1] = hpClear ? 0 : param2;
                    }
                    monStats.Stamina = param3;
                    break;
                }
            case 2:
                {
                    // Same encoding as case 1, applied to the maximum values.
                    int hpindex = Mathf.FloorToInt(param1 * 0.001f);
                    bool hpClear = false;

                    if (hpindex > 99)
                    {
                        hpindex -= 100;
                        hpClear = true;
                    }

                    if (hpindex != 0 && monStats.HaveHpExtend)
                    {
                        monStats.HpExtendMax[hpindex - 1] = hpClear ? 0 : param2;
                    }
                    monStats.StaminaMax = param3;
                    break;
                }
            case 3:
                {
                    break;
                }
            case 4:
                {
                    // param1 is the attack id, converted to this monster's attack key.
                    monStats.MonAtk[Action.convertMonsterIdToKey(MonId, param1)].Delay = param2;
                    monStats.MonAtk[Action.convertMonsterIdToKey(MonId, param1)].CoolDown = param3;
                    break;
                }
            case 5:
                {
                    // Sets the chance of the param2-th combo entry for attack param1.
                    monStats.MonAtk[Action.convertMonsterIdToKey(MonId, param1)].combo[param2].chance = param3;
                    break;
                }
            case 6:
                {
                    break;
                }
            case 7:
                {
                    break;
                }
            case 8:
                {
                    break;
                }
            case 9:
                {

                    break;
                }
            case 10:
                {
                    // Ignored once death is pending. The state is added or replaced by its id, and
                    // an aura is added unless the state shows only on screen. Puppeting forces a
                    // random attack unless attacks are blocked, and blocked moving or running
                    // stops the monster.
                    if (!DeadFlag)
                    {
                        DebugX.LogWarning("recive " + (AbnormalState.states)param1 + " ");
                        AbnormalState aState_ = new AbnormalState((AbnormalState.states)param1, param2, param3, false, false);
                        if (monStats.abnormalStates.ContainsKey(param1))
                        {
                            monStats.abnormalStates[param1] = aState_;
                        }
                        else
                        {
                            monStats.abnormalStates.Add(param1, aState_);
                        }

                        if (aState_.effectStyle != AbnormalState.effectStyles.Onscreen)
                            monEffect.efxAura.addAbnormal((AbnormalState.states)param1, param2, param3);

                        if ((AbnormalState.states)param1 == AbnormalState.states.Puppeted && !monAI.chkAbnormalAtk((AbnormalState.states)param1))
                        {
                            monAI.atkRandom();
                        }
                        if (monAI.chkAbnormalMove((AbnormalState.states)param1))
                        {
                            monAI.reqStopMove("Abnormal StopMove");
                        }
                        if (monAI.chkAbnormalRun((AbnormalState.states)param1))
                        {
                            isMovingMax = false;
                        }
                    }
                    break;
                }
            case 11:
                {
                    // Removes one abnormal state and its aura.
                    if (monStats.abnormalStates.ContainsKey(param1))
                    {
                        monStats.abnormalStates.Remove(param1);
                    }
                    monEffect.efxAura.clearAbnormal((AbnormalState.states)param1);
                    break;
                }
            case 12:
                {
                    // Same wipe the DeadFlag setter performs.
                    monStats.abnormalStates.Clear();
                    monStats.abnormalStates = new Dictionary<int, AbnormalState>();
                    monEffect.efxAura.clearAbnormalAll();
                    break;
                }
            case 20:
                {
                    DebugX.Log("fource atk");
                    // Forces attack param1 unless abnormal states block attacking; param1 is also
                    // cast to an abnormal state for that check.
                    if (!monAI.chkAbnormalAtk((AbnormalState.states)param1))
                    {
                        monAI.OverWrite_ForeceAtk(Action.convertMonsterIdToKey(MonId, param1));
                    }

                    break;
                }
            case 21:
                {
                    break;
                }
            case 22:
                {
                    break;
                }
            case 23:
                {
                    break;
                }
            case 24:
                {
                    break;
                }
            case 25:
                {
                    break;
                }
            // Listed cases without a body do nothing; only unknown numbers are logged.
            default:
                {
                    Debug.LogWarning("Unknow case " + Case);
                    break;
                }
        }
    }
    public void AiThink(bool think)
    {
        monAI.EnableThink = think;
    }
    public void recCheckConditionAI(AICondition.CheckWhens nCheckCondition, bool SendData)
    {
        // Forwards to the condition set with an explicit check moment; the overload below runs the
        // whole set.
        monStats.monCondition.CheckAllCondition(monStats, nCheckCondition, SendData);
    }

    public void recCheckConditionAI(bool SendData)
    {
        monStats.monCondition.CheckAllCondition(monStats, SendData);
    }

    public void recDeny(int reason)
    {
        int denyReason_ = reason;
        switch (denyReason_)
        {
            case 1:
                {
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    public float getmoveScrollDirectionFromDirection(Transform local, Transform target)
    {
        // +1 when the target lies ahead along moveWorldDirection, otherwise -1; identical
        // positions normalize to zero and give +1.
        return Vector3.Dot(Vector3.Normalize(target.position - local.position), moveWorldDirection) >= 0 ? 1 : -1;
    }

    public float getmoveScrollDirectionFromDirection(Vector3 local, Vector3 target)
    {
        return Vector3.Dot(Vector3.Normalize(target - local), moveWorldDirection) >= 0 ? 1 : -1;
    }

    public float getmoveScrollDirectionFromDirection(Vector3 direction)
    {
        return Vector3.Dot(direction, moveWorldDirection) >= 0 ? 1 : -1;
    }

    public float getTurnSpeed(UnitDirector.rotationSyncSpeedMode speedMode)
    {
        // Custom always uses the custom speed, Normal uses it only with a turn animation, Align
        // snaps, and any other mode uses the default.
        if (speedMode == rotationSyncSpeedMode.Custom)
        {
            return moveTurnSpeedCustom;
        }
        else if (speedMode == rotationSyncSpeedMode.Normal)
        {
            return (haveTurnAnim ? moveTurnSpeedCustom : moveTurnSpeed);
        }
        else if (speedMode == rotationSyncSpeedMode.Align)
        {
            return 10000f;
        }
        else
        {
            return moveTurnSpeed;
        }
    }

    public Vector3 getCurrentDirection()
    {
        return moveScrollDirectionLast * moveWorldDirection;
    }

    public bool checkWaitTime()
    {
        // True only after the wait end time has passed, so a wait set to infinity never ends
        // through time alone.
        if (Time.time > WaitEndTime)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void setAIWaitTime(float time, int piority)
    {
        // Always raises both wait flags, but only moves the end time when the priority is at least
        // the stored one.
        isWaiting = true;
        AIWait = true;

        if (piority >= waitPiority)
        {
            WaitEndTime = Time.time + time;
        }
    }

    public void setAIEndWait()
    {
        // Ends the wait immediately and resets the stored priority to 0.
        isWaiting = false;
        AIWait = false;
        WaitEndTime = Time.time;
        waitPiority = 0;
    }
    #endregion

    #region function
    protected void calExt(int atkKey, out string extString, float actScroll, out Vector3 extDir)
    {
        // Keys of 200 or more mean right-hand variants ("_R", effects facing against the attack),
        // 100 to 199 left-hand ("_L", effects along it), and lower keys plain clips. Key 105
        // therefore gives id 5 with "_L".
        if (atkKey >= 200)
        {
            actCurrent_Id = atkKey - 200;
            extString = "_R";
            extDir = moveWorldDirection * -actScroll;

        }
        else if (atkKey >= 100)
        {
            actCurrent_Id = atkKey - 100;
            extString = "_L";
            extDir = moveWorldDirection * actScroll;
        }
        else
        {
            actCurrent_Id = atkKey;
            extString = string.Empty;

            if (isSnapWaypoint)
            {
                extDir = Vector3.zero;
            }
            else
            {
                extDir = transform.forward;
            }
        }
    }

    public void setOverAllMonsterLayer()
    {

        // Copies this object's layer onto the core, the main renderer and every live extra
        // renderer.
        if (AttachCoreNode != null)
        {
            AttachCoreNode.layer = gameObject.layer;
        }

        if (monCustom.monRenderer != null)
        {
            monCustom.monRenderer.gameObject.layer = gameObject.layer;

        }

        monCustom.monOverAllRenderer_noPr.ForEach((r) =>
        {
            if (r != null && r.gameObject != null)
            {
                r.gameObject.layer = gameObject.layer;
            }
        }
        );
    }




    #endregion

    #region Animation  Extend



    public bool getClipPosActionTrigger()
    {

        // Curve channels are sampled at the time since the clip started, and a switch counts as on
        // above 0.5.
        return monAnimation.CurrentAnimCurve.getSwitchPosAction(Time.time - monAnimation.StartAnimTime) > 0.5f;
    }

    public float getClipMoveDirection()
    {
        // The curve's rotation is written to nodeMotion and read back as an Euler x angle, kept
        // within 0 to 360.
        nodeMotion.localRotation = monAnimation.CurrentAnimCurve.getMotionQuaternion(Time.time - monAnimation.StartAnimTime);
         return Mathf.Repeat(nodeMotion.localRotation.eulerAngles.x,360);
    }

    public bool getClipTurningTrigger()
    {

        return Mathf.Abs(monAnimation.CurrentAnimCurve.getSwitchTurning(Time.time - monAnimation.StartAnimTime)) > 0.5f;
    }

    public float getClipMoveSpeed()
    {
        // Values under 0.005 in magnitude read as 0, so curve noise does not creep the body.
        return Mathf.Abs(monAnimation.CurrentAnimCurve.getMoveSpeed(Time.time - monAnimation.StartAnimTime)) < 0.005f ? 0 : monAnimation.CurrentAnimCurve.getMoveSpeed(Time.time - monAnimation.StartAnimTime);
    }

    public bool getClipRWeaponTrailTrigger()
    {

        return monAnimation.CurrentAnimCurve.getSwitchRTrail(Time.time - monAnimation.StartAnimTime) > 0.5f;
    }

    public bool getClipLWeaponTrailTrigger()
    {

        return monAnimation.CurrentAnimCurve.getSwitchLTrail(Time.time - monAnimation.StartAnimTime) > 0.5f;
    }

    /// <summary>
    /// Event triggers reuse the raw right and left trail channels.
    /// </summary>
    public float getClipMonseterEventYTrigger()
    {
        return monAnimation.CurrentAnimCurve.getSwitchRTrail(Time.time - monAnimation.StartAnimTime);
    }

    public float getClipMonseterEventZTrigger()
    {
        return monAnimation.CurrentAnimCurve.getSwitchLTrail(Time.time - monAnimation.StartAnimTime);
    }

    public bool getClipRWeaponRenderTrigger()
    {

        // A weapon is shown while the hide channel stays under 0.5 in magnitude.
        return Mathf.Abs(monAnimation.CurrentAnimCurve.getHideRWeapon(Time.time - monAnimation.StartAnimTime)) < 0.5f;
    }

    public bool getClipLWeaponRenderTrigger()
    {
        return Mathf.Abs(monAnimation.CurrentAnimCurve.getHideLWeapon(Time.time - monAnimation.StartAnimTime)) < 0.5f;
    }

    public bool getClipRDamageTrigger()
    {

        return monAnimation.CurrentAnimCurve.getSwitchRDamage(Time.time - monAnimation.StartAnimTime) > 0.5f;
    }

    public bool getClipLDamageTrigger()
    {
        return monAnimation.CurrentAnimCurve.getSwitchLDamage(Time.time - monAnimation.StartAnimTime) > 0.5f;
    }

    public Vector3 getDamagePosition(int index)
    {
        // Packed indices keep only the part number: 2003 gives 3, so ExtendNode[2]; 0 uses the
        // default display point.
        if (index >= 1000) index %= 1000;
        if (index > 0)
        {
            return this.monDamageControl.ExtendNode[index - 1].getDamageRandomPos();

        }
        else
        {
            return DisplayDamagePoint.getDamagePoint(this);
        }
    }



    public void UpdateWeaponHide()
    {
        for (int i = 0; i < monsterWeapon.Length; i++)
        {

            // Outside attacks weapons follow their default visibility; during attacks hand weapons
            // follow the clip's hide channels, and other grab types keep their current state.
            if (!isActing)
            {
                monsterWeapon[i].MeshRender.enabled = !monsterWeapon[i].defultHide;
            }
            else
            {
                switch (monsterWeapon[i].GrapType)
                {
                    case Weapon.grabTypes.LeftHand:
                        monsterWeapon[i].MeshRender.enabled = getClipLWeaponRenderTrigger();
                        break;
                    case Weapon.grabTypes.RightHand:
                        monsterWeapon[i].MeshRender.enabled = getClipRWeaponRenderTrigger();
                        break;
                }
            }

        }
    }

    public void ArmorBreak(int hpIndex, Vector3 Dir)
    {
        // Every extend part mapped to this HP index is stripped toward the flattened direction.
        if (monDamageControl.ExtendNode != null)
        {
            if (monDamageControl.ExtendNode.Length > 0)
            {
                if (monDamageControl.IndexHp2MonExtend.ContainsKey(hpIndex))
                {
                    for (int i = 0; i < monDamageControl.IndexHp2MonExtend[hpIndex].Count; i++)
                    {
                        monDamageControl.IndexHp2MonExtend[hpIndex][i].Stript(VectorX.ClampYtoZero(Dir));
                    }
                }
            }
        }
    }

    public DataBaseMonster.ActionData getActionData(string key)
    {
        // Prefers the live attack table, then the database's full list, else null.
        if (monStats.MonAtk.ContainsKey(key))
        {
            return monStats.MonAtk[key];
        }
        else if (DataBaseMonster.AccessData(MonId).monAllAtk.ContainsKey(key))
        {
            return DataBaseMonster.AccessData(MonId).monAllAtk[key];
        }
        return null;
    }

    #endregion



    public void EventMove(Vector3 dir, float speed, string anim,bool moveRotate)
    {
        // Facing and speed are stored for applyEventMove; the run clip is skipped while hurt,
        // bouncing or pulled so those clips are not replaced.
        rolMoveQuaternion = moveRotate ? Quaternion.LookRotation(dir, Vector3.up) : csRotate;
        MoveEventDirection = dir;
        MoveEventSpeed = speed;

        if (!isHurting && !isBouncing && !isPulling)
        {
            monAnimation.moveRun(anim);
        }
    }
    public void EventTurn(Vector3 dir,float nEventTurnSpeed, bool sync)
    {
        // Sets the target facing and a turn multiplier that applies only while in event mode.
        rolMoveQuaternion = Quaternion.LookRotation(dir,Vector3.up);
        EventTurnSpeed = nEventTurnSpeed;
    }

    public void EventTurn(Vector3 dir, bool sync)
    {
        // Default event turn at normal speed.
        EventTurn(dir,1,sync);
    }



    public void EventMove(Vector3 dir, float speed)
    {
        // Default event move that faces its direction.
        EventMove(dir, speed, "MoveRunMin",true);
    }

    public void applyEventMove()
    {
        // Assigned, not added: the event speed applies only while isMoving, plus this step's
        // gravity or hover force.
        moveForce = MoveEventDirection * (isMoving ? MoveEventSpeed : 0) + new Vector3(0,GravityForce(),0);
    }

    public void EventLoadEfx(int EventKey, int serialNumber, int timeStamp, string targetData, bool playEfxOnce, bool playEfxTrig,bool[] LoadEfx,Vector3 EfxDir)
    {
        // Effect launch for event actions, with the same timing and target unpacking as recAttack
        // but no pre-attack skip and no sound delay. The action must be in MonAtk and its clip
        // present.
        string actionKey_ = Action.convertMonsterIdToKey(MonId, EventKey) ;
        DataBaseMonster.ActionData monActionData_ = monStats.MonAtk[actionKey_];


        string actAnimPlay = monActionData_.animation;
        

        actStart = Time.time;
        actLenght = monAnimation.myAnimation[actAnimPlay].length;
        actEnd = actStart + actLenght;

        string[] subActString_ = targetData.Split(new char[] { '#' });

        if (monActionData_.haveEfx_once)
        {
            if (playEfxOnce)
            {
                actLoadEfx_Apply(actCurrent_Id, monActionData_, monActionData_.Efx_Once,0, ref serialNumber, timeStamp, subActString_[0],LoadEfx, EfxDir);
            }
        }

        if (monActionData_.haveEfx_trig && playEfxTrig)
        {
            float triggerTimeWait;
            if (monAnimation.actEfxTriggerTime.ContainsKey(actAnimPlay))
            {
                triggerTimeWait = monAnimation.actEfxTriggerTime[actAnimPlay];
            }
            else
            {
                triggerTimeWait = monAnimation.myAnimation[actAnimPlay].length;
                UnityEngine.Debug.Log("Not found bullet trigger time for animation clip " + actAnimPlay);
            }

            // Effects use actCurrent_Id, the event slot while isEvent is true, so the delayed
            // launch checks against that id.
            StartCoroutine(recAction_LaunchTrigger(triggerTimeWait, actCurrent_Id, monActionData_, monActionData_.Efx_Trigger, 0, serialNumber, timeStamp + triggerTimeWait, subActString_[1],LoadEfx, EfxDir));
        }


        if (monActionData_.haveSfx)
        {
            actLoadSfx_Apply(monActionData_.sfx, 0);
        }



        actCurrent_TotalHit = 0;
        actCurrent_ReactionFlag = false;

        if (monStats.MonAtk.ContainsKey(actionKey_))
        {
            monStats.MonAtk[actionKey_].LastTimeUse = Time.time;
            monStats.AtkDelay = monStats.MonAtk[actionKey_].Delay;
        }
        else
        {
            Debug.LogWarning("no key event \" " + actionKey_ + " \" ");
        }
    }

    public void UpdateRolQua(bool updateRol)
    {
        // Stores the flag set by the caller.
        rolQuaUpdate = updateRol;
    }
    public void Resize(Vector3 nSize)
    {
        ((Component)monAnimation).transform.localScale = nSize;
    }
    public void Resize(Vector4 nSize)
    {
        // xyz is the target scale and w the duration in seconds.
        v3ReSizeStart = ((Component)monAnimation).transform.localScale;
        v3ReSizeEnd = (Vector3)nSize;
        StartCoroutine(animResize(nSize.w));
    }

    protected Vector3 v3ReSizeStart;
    protected Vector3 v3ReSizeEnd;
    protected IEnumerator animResize(float time)
    {
        // Interpolates over the given time: with 0.5 s, after 0.25 s the weight is 0.5. The final
        // line snaps to the target, so a duration of 0 or less skips the loop and scales at once.
        float bt = 0;
        float dt = 1 / time;
        float mt = time;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            time -= Time.deltaTime;
            bt = (mt - time) * dt;
            ((Component)monAnimation).transform.localScale = Vector3.Lerp(v3ReSizeStart, v3ReSizeEnd, bt);
        }
        ((Component)monAnimation).transform.localScale = v3ReSizeEnd;
    }

    public void callDeadEfx(float L)
    {
        // Picks the death-effect clip name from whether a dead animation exists.
        StartCoroutine(monEffect.DeadEfx(haveDeadAnim ? "ActDead" : "ActFallForward"));
    }

    public void moveLocalBRoot()
    {
        // Moves the visual root 2000 units down and records the offset in monEffect.extPos.
        moveLocalBRoot(Vector3.down * 2000);
    }
    public void moveLocalBRoot(Vector3 Target)
    {
        ((Component)monAnimation).transform.localPosition = Target;
        monEffect.extPos = Target;
    }
    public void _moveLocalBRoot(Vector3 Target)
    {
        moveLocalBRoot(Target);
    }
    /// <summary>
    /// Plain SendMessage, so the animation object must have a callCtrlEfx receiver.
    /// </summary>
    public void callCtrlEfx(string s)
    {
        ((Component)monAnimation).SendMessage("callCtrlEfx", s);
    }

    public void FadeIn()
    {

    }

    public void FadeInT(float waitTime)
    {
    }

    public void FadeInV3(Vector3 V3)
    {


    }

    public void FadeInV3_CoreOnly(Vector3 V3)
    {

    }

    public void FadeInV3_WithOutCore(Vector3 V3)
    {

    }

    public void CsnFadeIn(float fadeTime)
    {

    }

    protected void TimelineActorChange(bool ActorActive)
    {
        // While a timeline controls the actor, the director stops and the renderer keeps updating
        // offscreen; any exception from the renderer access is ignored.
        if (ActorActive)
        {
            isReady = false;
            try
            {
                monCustom.monRenderer.updateWhenOffscreen = true;
            }
            catch
            {
            }
        }
        else
        {
            isReady = true;
            try
            {
                monCustom.monRenderer.updateWhenOffscreen = false;
            }
            catch
            {
            }
        }
    }

    public float playOpenAct()
    {
        // The AI stays disabled until endOpenAct; callers get the clip length to schedule around
        // it.
        monAI.EnableAI = false;
        isActing = false;
        isBouncing = false;
        isJumping = false;
        isFalling = false;
        setAIEndWait();
        StartCoroutine(playUnscaleOpenAct());
        return monAnimation.myAnimation["OpenAct"].length;
    }

    public IEnumerator playUnscaleOpenAct()
    {
        // The clip time follows realtimeSinceStartup and is sampled by hand each frame, so the
        // opening plays regardless of Time.timeScale.
        monAnimation.myAnimation.Play("OpenAct", PlayMode.StopAll);
        AnimationState curAnim = monAnimation.myAnimation["OpenAct"];
        bool isPlaying = true;

        float startTime = Time.realtimeSinceStartup;
        curAnim.time = 0;

        while (isPlaying)
        {
            // The end check runs before the time update, so one more overshooting sample is taken
            // before stopping.
            if (curAnim.time > curAnim.length)
            {
                isPlaying = false;
            }
            curAnim.time = Time.realtimeSinceStartup - startTime;
            monAnimation.myAnimation.Sample();
            yield return new WaitForEndOfFrame();
        }
        endOpenAct();
    }

    public void endOpenAct()
    {
        // Restores the AI and clears the same flags playOpenAct cleared, then returns to idle.
        monAI.EnableAI = true;
        isActing = false;
        isBouncing = false;
        isJumping = false;
        isFalling = false;
        setAIEndWait();
        monAnimation.actIdle();
    }

    #region Monster Removal

    private void OnDestroy() 
    {
        // Unregisters by GameObject instance id unless the flag was turned off.
        if (removeFromMonsterList)
        {

            Unit.clearUnit_Monster(gameObject.GetInstanceID());
        }
    }
    #endregion
}
