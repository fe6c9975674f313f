/*
 * Runs a monster's decision loop from FixedUpdate as three paced steps: detection picks a target
 * and sets the state (Patrol, Chase, Fight, Ambush or Runaway), thinking turns that state into
 * decision flags, a MoveTarget and an attack key, and the do step turns those flags into
 * monDirector calls such as recMove, recJump and recAttack. The steps share the decision flags,
 * MoveTarget, moveScrollDirection and AtkKey, so a flag set while thinking is acted on and usually
 * cleared by the next do step. TriggerDelayX keeps patrol and chase planning from overriding a
 * trigger-driven move until its interval passes. Triggers, offset areas, forced attacks and the
 * dummy methods push outside commands into the same state. A watchdog clears the director's action
 * flags when an idle, jump or attack animation runs far too long.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Unit/Monster/AI")]
public class MonAI : MonoBehaviour
{
    /// <summary>
    /// When true, patrol targets are picked within two units of PatrolPoint and patrol jumps
    /// compare against its height, so PatrolPoint must then be assigned.
    /// </summary>
    public bool PatrolAtSpawpoint = true;
    public bool EnableAI = true;
    /// <summary>
    /// Raw per-monster switch; read it through EnableThink, which also requires the static
    /// GlobalAIThink.
    /// </summary>
    public bool EnableThink_ = true;
    public bool debugGizmo;

    public Transform PatrolPoint;
    /// <summary>
    /// Horizontal radius for chase jumps and floor drops; Fight shrinks it to a quarter for jumps
    /// and half for drops, so a value of 3 allows 0.75 and 1.5.
    /// </summary>
    public float JumpArea = 3f;
    /// <summary>
    /// setMoveTarget stores this with y forced to zero. reqDoMove copies it into MoveTargetPrev
    /// after every call, so recMove goes out once per new target and not on every tick.
    /// </summary>
    public Vector3 MoveTarget = Vector3.zero;
    public Vector3 MoveTargetPrev = Vector3.zero;
    /// <summary>
    /// Passed to recMove as the run flag unless a run-blocking abnormal state (Bleeding, Strained)
    /// is present.
    /// </summary>
    public bool isMoveMax = true;

    public bool DetecteEnemy;
    public bool DetecteEnemyPrev;

    /// <summary>
    /// Decision flags written by the think step and consumed by the req step on the next DoInterval
    /// tick.
    /// </summary>
    public bool MoveDecide_;
    public bool JumpDecide_;
    public bool PassFloorDecide;
    public bool AtkDecide;
    /// <summary>
    /// Set by thinkAtkInterval so that reqDoAtk takes its interval branch outside Fight; cleared
    /// once that attack is sent.
    /// </summary>
    protected bool isAtkInterval;
    /// <summary>
    /// Key of the attack to send next; an empty key clears it on state changes.
    /// </summary>
    public string AtkKey = string.Empty;

    /// <summary>
    /// Stepped by 100 in GetActSerialNumber and wrapped back to 100.
    /// </summary>
    public int actCurrentSerialNumber = 100;

    /// <summary>
    /// Distance from the target used by the parameterless getOffsetPosFromChar when picking a spot
    /// beside the target.
    /// </summary>
    protected float DistanceFromPlayer = 0.4f;

    public bool SpecEventDecide;
    public bool SpecEventScriptBegin;
    public bool SpecEventScriptDoing;

    /// <summary>
    /// Paces DetectCharacter in FixedUpdate; with 0.2 it runs about five times per second.
    /// </summary>
    protected IntervalX DetectIntervalX = new IntervalX();
    public float DetectInterval = 0.2f;

    /// <summary>
    /// StateChange replaces ThinkInterval with one of the three values below: 2 s in Patrol, 0.5 s
    /// in Chase, 0.2 s in Fight.
    /// </summary>
    public IntervalX ThinkIntervalX = new IntervalX();
    public float ThinkInterval = 2;
    protected float ThinkPatrolInterval = 2;
    protected float ThinkChaseInterval = 0.5f;
    protected float ThinkFightInterval = 0.2f;

    /// <summary>
    /// Paces the do step (reqDoAtk, reqDoMove, reqDoJump), much faster than thinking so decisions
    /// are carried out quickly.
    /// </summary>
    protected IntervalX DoIntervalX = new IntervalX();
    public float DoInterval = 0.05f;

    /// <summary>
    /// Its lastTime is stamped whenever an attack is sent; Fight only plans and sends a new attack
    /// once monStats.AtkDelay has passed since then.
    /// </summary>
    public IntervalX AtkIntervalX = new IntervalX();
    /// <summary>
    /// Built with 2. Patrol, chase and runaway planning and every trigger action wait for it to
    /// pass. TriggerMove stamps it, so a trigger move holds for that long, and AddForce and
    /// removeFlyThrough use its interval as their duration.
    /// </summary>
    protected IntervalX TriggerDelayX = new IntervalX(2);

    /// <summary>
    /// moveLastPos and moveLastTimeX together detect a stuck walk: the position must stay within
    /// 0.01 while the timer, built with 0.25, runs out.
    /// </summary>
    protected Vector3 moveLastPos = Vector3.zero;
    protected IntervalX moveLastTimeX = new IntervalX(0.25f);
    /// <summary>
    /// Same idea as moveLastTimeX but for movement during an attack, used by checkAtkObst.
    /// </summary>
    protected IntervalX moveAtkLastTimeX = new IntervalX(0.5f);

    /// <summary>
    /// Paces checkConditionWhenInterval, built with 0.5.
    /// </summary>
    public IntervalX ConditionIntervalX = new IntervalX(0.5f);

    public MonDirector monDirector;
    public enum States
    {
        Patrol, Chase, Fight, Ambush, DoTrigger, SpecEvent, Runaway
    }
    /// <summary>
    /// StateChange writes StatePrev before State, so State == StatePrev means the last change kept
    /// the same state.
    /// </summary>
    public States State_;
    public States StatePrev;


    public ChaDirector Target_;
    /// <summary>
    /// Lets a chased target be kept beyond DetectRange until endChaseOutRang_time; the ChaseOutRang
    /// getter clears it once that time has passed.
    /// </summary>
    protected bool ChaseOutRang_;
    public float endChaseOutRang_time;

    public Transform TargetEvent;

    /// <summary>
    /// Sign of travel along monDirector.moveWorldDirection: 1 forward, -1 backward. reqDoMove turns
    /// it into 1 or 0 for recMove.
    /// </summary>
    public int moveScrollDirection;

    protected float MoveRange;

    /// <summary>
    /// Set by recOffSetArea and cleared by chkOutsideArea once the monster is back inside;
    /// checkOutside reads it.
    /// </summary>
    public bool isOutSideArea;
    public AIOffsetArea.OffsetData OffsetData;
    public Vector3 OutSideDir;

    /// <summary>
    /// Queued attack key used by the overwrite paths once isOverWrite_NextAtk is set.
    /// </summary>
    public string OverWrite_NextAtkKey = string.Empty;

    public bool isOverWrite_NextAtk_;


    /// <summary>
    /// Zero lets patrol pick a random direction; 1 or -1 forces the next patrol direction once and
    /// is then reset to zero.
    /// </summary>
    public int NextRandomMove;
    /// <summary>
    /// Offset added to the converted action id in every recAttack call: 0 normally, 100 or 200 for
    /// a static monster that faces the centre.
    /// </summary>
    public int extAtkKey;

    public string DebugString = string.Empty;
    /// <summary>
    /// Its State_maxrange bounds DetectAmbush and its actionKey is the attack thinkAtkAmbush
    /// starts.
    /// </summary>
    public DataBaseMonster.ActionData AmbushAtkData;
    public string SetTargetNote = string.Empty;

    public MonStats monStats;

    /// <summary>
    /// Scratch data: tempActData holds the action looked up for recAttack, tempRngAct the weighted
    /// candidates in RandomAtkKey.
    /// </summary>
    private DataBaseMonster.ActionData tempActData;
    private List<DataBaseMonster.ActionData> tempRngAct = new List<DataBaseMonster.ActionData>();

    /// <summary>
    /// Wraps JumpDecide_ and logs every time a jump is decided.
    /// </summary>
    public bool JumpDecide
    {
        set
        {
            if (value == true)
            {
                Debug.Log("jump");
            }
            JumpDecide_ = value;
        }
        get
        {
            return JumpDecide_;
        }
    }
    public bool MoveDecide
    {
        set
        {
            MoveDecide_ = value;
        }
        get
        {
            return MoveDecide_;
        }
    }

    /// <summary>
    /// Thinking needs both this monster's flag and the static switch shared by all instances.
    /// </summary>
    public bool EnableThink
    {
        get
        {
            return EnableThink_ && GlobalAIThink;
        }
        set
        {
            EnableThink_ = value;
        }
    }

    public bool currentThinkAI
    {
        get
        {
            return EnableAI && EnableThink && !monDirector.isReady && !(monDirector.isDead && monDirector.isFalling && monDirector.isBouncing && monDirector.isHurting && monDirector.isWaiting && monDirector.isCharging);
        }
    }

    public States State
    {
        get
        {
            return State_;
        }
        set
        {
            State_ = value;
        }
    }

    public ChaDirector Target
    {
        get
        {
            return Target_;
        }
        set
        {
            Target_ = value;
        }
    }

    /// <summary>
    /// Reading this can change it. Example: SetTargetPlayer(p, note, true, 3.5f) at time 10 keeps
    /// it true until time passes 13.5, after which the first read clears it.
    /// </summary>
    public bool ChaseOutRang
    {
        get
        {
            if (ChaseOutRang_ && endChaseOutRang_time < Time.time)
            {
                ChaseOutRang_ = false;
            }
            return ChaseOutRang_;
        }
        set
        {
            ChaseOutRang_ = value;
        }
    }
    public bool isOverWrite_MoveToTarget;
    public bool isOverWrite_NextAtk
    {
        get
        {
            return isOverWrite_NextAtk_;
        }
        set
        {
            isOverWrite_NextAtk_ = value;
        }
    }

    /// <summary>
    /// deadlockTime counts time in FixedUpdate while the director is ready, alive and away from the
    /// normal AI path; it is reset only after that path runs.
    /// </summary>
    public float WaitEndTime;
    public float chargeEndtime;
    public float deadlockTime;

    /// <summary>
    /// runAwayInterval is stamped on each flee plan; RunAwayStuckFlag, set when a runaway walk
    /// stalls, flips the flee direction toward the target.
    /// </summary>
    protected IntervalX runAwayInterval = new IntervalX(1);
    protected bool RunAwayStuckFlag;
    /// <summary>
    /// Component lookups must happen here, before Start and FixedUpdate read monStats and
    /// monDirector.
    /// </summary>
    public void Awake()
    {
        monStats = gameObject.GetComponent(typeof(MonStats)) as MonStats;
        monDirector = gameObject.GetComponent(typeof(MonDirector)) as MonDirector;
    }
    /// <summary>
    /// Plans one move right away so the monster does not stand still for the first think interval.
    /// </summary>
    private void Start()
    {
        if (EnableThink && monStats.MoveAble)
        {
            ThinkMove();
        }
    }

    private void Update()
    {


    }
    /// <summary>
    /// Static, so switching it off stops thinking in every MonAI at once through EnableThink.
    /// </summary>
    public static bool GlobalAIThink = true;
    /// <summary>
    /// Nothing runs unless monDirector.isReady. Otherwise the order is: watchdog, then skip
    /// everything while falling, bouncing or hurting, then end a finished wait, then watch a
    /// running attack, and only when idle run condition checks, detection, thinking and the do
    /// step.
    /// </summary>
    public void FixedUpdate()
    {
        if (monDirector.isReady)
        {
            if (monDirector.isDead)
            {
            }
            else
            {
                // Grows by each step's deltaTime and is zeroed only where the normal AI path
                // finishes, so it measures how long the monster has been kept from that path.
                deadlockTime += Time.deltaTime;
                // After 6.5 s away from the AI path, each stuck case clears the director's action
                // flags and calls setAIEndWait to hand control back.
                if (deadlockTime > 6.5f)
                {
                    if (!monDirector.isEvent)
                    {
                        // An idle clip playing past 6 s while not in an event counts as stuck.
                        if (monDirector.monAnimation.myAnimation["ActIdle"] != null && monDirector.monAnimation.myAnimation["ActIdle"].time > 6f)
                        {
                            monDirector.isActing = false;
                            monDirector.isBouncing = false;
                            monDirector.isJumping = false;
                            monDirector.isFalling = false;
                            monDirector.setAIEndWait();
                            Debug.LogWarning("aiReset Idle");
                        }
                        if (monDirector.monAnimation.myAnimation["JumpDown"] != null && monDirector.monAnimation.myAnimation["JumpDown"].time > 6f)
                        {
                            monDirector.isActing = false;
                            monDirector.isBouncing = false;
                            monDirector.isJumping = false;
                            monDirector.isFalling = false;
                            monDirector.setAIEndWait();
                            Debug.LogWarning("aiReset JumpDown");
                        }
                    }

                    // An attack clip past normalizedTime 1.5, more than one and a half lengths, is
                    // treated as a hung attack.
                    if (monDirector.isActing && monDirector.monAnimation.myAnimation[monDirector.monAnimation.currentClip] != null && monDirector.monAnimation.myAnimation[monDirector.monAnimation.currentClip].normalizedTime > 1.5f)
                    {
                        monDirector.isActing = false;
                        monDirector.isBouncing = false;
                        monDirector.isJumping = false;
                        monDirector.isFalling = false;
                        monDirector.setAIEndWait();
                        Debug.LogWarning("aiReset Atk");
                    }
                }
                // While falling, bouncing or hurting none of the branches below run, so
                // deadlockTime keeps growing.
                if (!monDirector.isFalling && !monDirector.isBouncing && !monDirector.isHurting)
                {
                    if (monDirector.isWaiting)
                    {
                        // A wait ends only when it was set by the AI and its time has passed.
                        if (monDirector.AIWait && monDirector.checkWaitTime())
                        {
                            monDirector.Bounce2Wait = false;
                            monDirector.setAIEndWait();
                        }
                    }
                    else if (monDirector.isActing)
                    {
                        // During an attack only the blocked-movement check runs; nothing new is
                        // planned.
                        checkAtkObst();
                    }
                    else
                    {
                        checkConditionWhenInterval();

                        if (EnableAI)
                        {
                            if (DetectIntervalX.Check(Time.time, DetectInterval))
                            {
                                DetectCharacter();
                            }

                            if (EnableThink)
                            {
                                thinkToggleStopMove();
                            }

                            // Thinking can only happen when the director is not waiting, acting,
                            // falling, bouncing or hurting.
                            if (ThinkIntervalX.Check(Time.time, ThinkInterval) && EnableThink)
                            { //ai think interval
                                // A think tick that arrives in mid-jump checks for being stuck in
                                // the air instead of planning.
                                if (monDirector.isJumping)
                                {
                                    StuckInAir();
                                }
                                else
                                {
                                    // Each kind of plan needs its ability flag from monStats and
                                    // none of the abnormal states in the matching list below.
                                    if (monStats.AtkAble && !chkAbnormalAtk())
                                        ThinkAtk();
                                    if (monStats.MoveAble && !chkAbnormalMove())
                                        ThinkMove();
                                    if (monStats.JumpAble && !chkAbnormalJump())
                                        ThinkJump();
                                }
                            }

                            // The do step skips monDirector events; attack, move and jump requests
                            // go out in that order.
                            if (DoIntervalX.Check(Time.time, DoInterval))
                            {
                                if (!monDirector.isEvent)
                                {
                                    if (monStats.AtkAble)
                                        reqDoAtk(true, false);
                                    if (monStats.MoveAble)
                                        reqDoMove();
                                    if (monStats.JumpAble)
                                        reqDoJump();
                                }
                            }
                            // Reached only on the full AI path, which is what makes deadlockTime a
                            // stall timer.
                            deadlockTime = 0;
                        }
                    }
                }
            }
        }
        DebugString = string.Empty;
    }
    public void recDiableAI()
    {
        EnableAI = false;
    }
    public void recEnableAI()
    {
        EnableAI = true;
    }
    /// <summary>
    /// Fight, Ambush and SpecEvent plan no move here; in Fight, movement comes from thinkAtkRandom
    /// and StateChange instead.
    /// </summary>
    protected void ThinkMove()
    {
        switch (State)
        {
            case States.Patrol:
                thinkMoveWhenPatrol();
                break;

            case States.Chase:
                thinkMoveWhenDetectEnemy();
                break;

            case States.Fight:
                break;

            case States.Ambush:
                break;


            case States.SpecEvent:
                break;

            case States.Runaway:
                thinkMoveWhenRunaway();
                break;
        }
    }
    /// <summary>
    /// Patrol planning waits for TriggerDelayX and yields to an overwrite move. Example at the
    /// spawn point: a MoveRange of 1.5 gives PatrolPoint plus 1.5 along moveWorldDirection, the
    /// sign is then taken from where that target actually lies, and a target within 0.3 is pushed
    /// 0.3 further so there is still a step to take.
    /// </summary>
    public virtual void thinkMoveWhenPatrol()
    {
        if (TriggerDelayX.CheckWithoutUpdate(Time.time) && !isOverWrite_MoveToTarget)
        {
            if (NextRandomMove != 0)
            {
                moveScrollDirection = NextRandomMove;
            }
            else
            {
                // Random direction: Range(0, 2) returns 0 or 1, mapped to -1 or 1.
                moveScrollDirection = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
            }
            isMoveMax = false;

            if (PatrolAtSpawpoint && NextRandomMove == 0)
            {
                MoveRange = UnityEngine.Random.Range(-2f, 2f);
                setMoveTarget(PatrolPoint.position + monDirector.moveWorldDirection * MoveRange, "move patol(to spawn)(random at " + Time.time + " )");
                // Replaces the random or forced direction with the side the chosen spawn target
                // actually lies on.
                moveScrollDirection = (int)getmoveScrollDirectionFromDirection(transform.position, MoveTarget);
                if (VectorX.stayInRange(MoveTarget, transform.position, 0.3f))
                {
                    setMoveTarget(MoveTarget + monDirector.moveWorldDirection * 0.3f * moveScrollDirection, "re move patol(to spawn)(random at " + Time.time + " )");
                }
                NextRandomMove = 0;
            }
            else
            {
                // Free patrol: a random length between MoveMin and MoveMax in the chosen
                // direction, so MoveMin 1, MoveMax 3 and direction -1 can give a target up to 3
                // units backward.
                MoveRange = UnityEngine.Random.Range(monStats.MoveMin, monStats.MoveMax);
                setMoveTarget(transform.position + monDirector.moveWorldDirection * moveScrollDirection * MoveRange, "move cause partol  (random at " + Time.time + " )");
                NextRandomMove = 0;
            }

            // May switch to running if the monster is outside its offset area.
            checkOutside();
        }
        else if (isOverWrite_MoveToTarget)
        { //overrideMove
            // Keeps the overwrite target active so reqDoMove keeps walking toward it.
            MoveDecide = true;
        }
    }
    /// <summary>
    /// Chasing aims at a point 0.05 from the target on the monster's side; it runs when the stats
    /// allow, and the sign of the dot product picks the direction, with a result of exactly zero
    /// counting as forward.
    /// </summary>
    public virtual void thinkMoveWhenDetectEnemy()
    {
        checkOutside();
        if (TriggerDelayX.CheckWithoutUpdate(Time.time) && !isOverWrite_MoveToTarget)
        {
            setMoveTarget(getOffsetPosFromChar(0.05f), " move cause detect enemy ( at " + Time.time + " )");
            if (monStats.MoveMaxAble)
            {
                isMoveMax = true;
            }
            else
            {
                isMoveMax = false;
            }
            if (Vector3.Dot(VectorX.DirectionYtoZero(transform.position, MoveTarget), monDirector.moveWorldDirection) >= 0f)
            {
                moveScrollDirection = 1;
            }
            else
            {
                moveScrollDirection = -1;
            }
        }
    }

    /// <summary>
    /// Flee planning. With a target, the direction points away from it (toward it while
    /// RunAwayStuckFlag is set) and the distance is 8 × (1 + random), so 8 to 16 units. Without a
    /// target it falls back to patrol.
    /// </summary>
    protected void thinkMoveWhenRunaway()
    {
        if (TriggerDelayX.CheckWithoutUpdate(Time.time) && !isOverWrite_MoveToTarget)
        {
            if (Target != null)
            {
                // getmoveScrollDirectionFromDirection returns 1 when the target is ahead along
                // moveWorldDirection; negating it points away.
                moveScrollDirection = -(int)getmoveScrollDirectionFromDirection(transform, Target.transform) * (RunAwayStuckFlag ? -1 : 1);
                setMoveTarget(transform.position + monDirector.moveWorldDirection * 8f * (1f + UnityEngine.Random.value) * moveScrollDirection, "move away");
                runAwayInterval.lastTime = Time.time;
            }
            else
            {
                thinkMoveWhenPatrol();
            }
        }
    }

    /// <summary>
    /// Runs only after a change that kept the same state, so the first tick after a real state
    /// change is skipped.
    /// </summary>
    protected void thinkToggleStopMove()
    {
        switch (State)
        {
            case States.Patrol:
                if (State == StatePrev)
                {
                    thinkStopMovePatrolInterval();
                }
                break;

            case States.Chase:
                if (State == StatePrev)
                {
                    thinkStopChaseInterval();
                }
                break;

            case States.Fight:
                break;

            case States.Runaway:
                if (State == StatePrev)
                {
                    thinkStopMovePatrolInterval();
                }
                break;
        }
    }
    protected void thinkStopMovePatrolInterval()
    {
    }
    protected void thinkStopChaseInterval()
    {
    }

    /// <summary>
    /// Three cases. Overshooting the target stops the move and drops any overwrite. A stall of at
    /// least moveLastTimeX's interval triggers stuck handling for the current state. Otherwise
    /// recMove is sent only when MoveTarget has changed since the last call.
    /// </summary>
    public virtual void reqDoMove()
    {

        if (chkMoveStop())
        {
            isOverWrite_MoveToTarget = false;
            reqStopMove("Stop Move Cause Arrive Target");
        }
        else if (MoveDecide && !monDirector.isActing)
        {
            // Barely moved, under 0.01 units, while the director reports moving: possibly stuck.
            if (VectorX.stayInRange(moveLastPos, transform.position, 0.01f) && monDirector.isMoving)
            {
                if (moveLastTimeX.CheckWithoutUpdate(Time.time))
                {
                    // Pushes the stuck timer 1.5 s ahead so the next stuck response waits, and
                    // sets the think timer 1 s back so a fresh plan comes sooner.
                    moveLastTimeX.lastTime = Time.time + 1.5f;
                    ThinkIntervalX.lastTime = Time.time - 1;
                    if (State == States.Fight || State == States.Chase)
                    {
                        DetectStuck();
                    }
                    else if (State == States.Patrol)
                    {
                        // A stuck patrol reverses: the next patrol walk is forced the opposite
                        // way.
                        if (monDirector.moveScrollDirection == -1)
                        {
                            OverrideNextRandomMove(1);
                        }
                        else if (monDirector.moveScrollDirection == 1)
                        {
                            OverrideNextRandomMove(-1);
                        }
                        isOverWrite_MoveToTarget = false;
                        if (!monDirector.isJumping)
                        {
                            reqStopMove("Stop Move Cause Stuck");
                        }
                    }
                    else if (State == States.Runaway)
                    {
                        RunAwayStuckFlag = true;
                    }
                }
                else if (MoveTargetPrev != MoveTarget)
                {
                    monDirector.recMove(moveScrollDirection > 0 ? 1 : 0, (chkAbnormalRun()) ? false : isMoveMax, MoveTarget.x, 0);
                }
            }
            else
            {
                // Progress was made, so the stall tracking and the runaway flip are reset.
                RunAwayStuckFlag = false;
                moveLastPos = transform.position;
                moveLastTimeX.lastTime = Time.time;
                if (MoveTargetPrev != MoveTarget)
                {
                    monDirector.recMove(moveScrollDirection > 0 ? 1 : 0, (chkAbnormalRun()) ? false : isMoveMax, MoveTarget.x, 0);
                }
            }
        }
        MoveTargetPrev = MoveTarget;
    }

    /// <summary>
    /// True once MoveTarget lies behind the current direction of travel, meaning the monster has
    /// reached or passed it. Example: direction +1, target 0.2 units backward, dot &lt; 0, so it
    /// stops.
    /// </summary>
    public virtual bool chkMoveStop()
    {
        return Vector3.Dot(VectorX.DirectionYtoZero(transform.position, MoveTarget), moveScrollDirection * monDirector.moveWorldDirection) < 0f && MoveDecide;
    }
    /// <summary>
    /// Resets the target to the monster's own position with y zero; recMoveStop goes out, with
    /// positions converted by MathX.convertToPosServer, only if the director is moving.
    /// </summary>
    public virtual void reqStopMove(string cause)
    {
        MoveDecide = false;
        MoveTarget = ExMethode.Yto0(transform.position);
        if (monDirector.isMoving)
        {
            monDirector.recMoveStop(MathX.convertToPosServer(transform.position.x), MathX.convertToPosServer(transform.position.z));
        }
    }
    /// <summary>
    /// The note is not used. Moving is decided only when no attack is running, so planning during
    /// an attack updates the target without starting to walk.
    /// </summary>
    public virtual void setMoveTarget(Vector3 newMoveTarget, string note)
    {
        MoveTarget = VectorX.ClampYtoZero(newMoveTarget);
        if (monDirector.isActing == false)
        {
            MoveDecide = true;
        }
    }
    public void OverrideNextRandomMove(int NextRandom)
    {
        NextRandomMove = NextRandom;
    }
    /// <summary>
    /// Forced destination: the direction comes from the target's side, and the flag makes patrol,
    /// chase and runaway planning leave it alone until reqDoMove finds it reached or the monster is
    /// found stuck.
    /// </summary>
    public void OverWrite_MoveToTarget(Vector3 exTarget)
    {

        setMoveTarget(exTarget, "ex move target to " + exTarget);
        if (Vector3.Dot(VectorX.DirectionYtoZero(transform.position, MoveTarget), monDirector.moveWorldDirection) >= 0f)
        {
            moveScrollDirection = 1;
        }
        else
        {
            moveScrollDirection = -1;
        }
        isOverWrite_MoveToTarget = true;
    }

    /// <summary>
    /// In Fight, a jump is only considered when no attack has been decided.
    /// </summary>
    protected virtual void ThinkJump()
    {
        switch (State)
        {
            case States.Patrol:
                thinkJumpWhenPatrol();
                break;

            case States.Chase:
                thinkJumpWhenDetectEnemy();
                break;

            case States.Fight:
                if (AtkDecide)
                {
                }
                else
                {
                    thinkJumpWhenDetectEnemy();
                }
                break;

            case States.Ambush:
                break;

            case States.SpecEvent:
                break;
        }
    }

    /// <summary>
    /// Jumps when the patrol point is more than 0.5 above the monster; flyers lower that bar by
    /// FlyHigh. Example: monster y 0, point y 1: 1 &gt; 0.5, so it jumps.
    /// </summary>
    protected void thinkJumpWhenPatrol()
    {
        if (PatrolAtSpawpoint)
        {
            if (PatrolPoint.transform.position.y > transform.position.y + 0.5f - ((monStats.FlyAble) ? monStats.FlyHigh : 0))
            {
                JumpDecide = true;
            }
            else
            {
                JumpDecide = false;
            }
        }
    }

    /// <summary>
    /// Target must be non-null here. A chase jump needs the target within the jump radius
    /// horizontally and not too high above, more than 0.5 higher (flyers add FlyDistance + 0.1),
    /// standing on land with a passable bottom, with nothing solid in between.
    /// </summary>
    protected virtual void thinkJumpWhenDetectEnemy()
    {
        float _x = 1;
        if (State == States.Fight)
        {
            _x = 0.25f;
        }
        if (VectorX.stayInRange(VectorX.ClampYtoZero(Target.transform.position), VectorX.ClampYtoZero(transform.position), JumpArea * _x) && checkDetectHightUp(Target.transform.position))
        {
            if ((Target.transform.position.y - transform.position.y + ((monStats.FlyAble) ? monDirector.FlyDistance + 0.1f : 0) > 0.5f && checkUnderLandPassBottom(Target.transform.position)))
            {
                // Casts down from the monster's x and z at the target's height back to the
                // monster; any land hit there without a passable bottom blocks the jump.
                Vector3 checkPos = new Vector3(transform.position.x, Target.transform.position.y, transform.position.z);
                RaycastHit[] rch = Physics.RaycastAll(checkPos, Vector3.down, Vector3.Distance(checkPos, transform.position), LayerMaskX.land());
                bool DidHitLand = true;
                if (rch.Length > 0)
                {
                    for (int i = 0; i < rch.Length; i++)
                    {
                        if ((rch[i].transform.GetComponent(typeof(LandControl)) as LandControl) != null)
                        {

                            if (!(rch[i].transform.GetComponent(typeof(LandControl)) as LandControl).passableBottom)
                            {
                                DidHitLand = false;
                            }
                        }
                    }
                }
                if (DidHitLand)
                {
                    // The segment at target height from above the monster to the target must also
                    // be clear of land.
                    if (!Physics.Linecast(checkPos, Target.transform.position, LayerMaskX.land()))
                    {
                        JumpDecide = true;
                        isMoveMax = true;
                        // Runs at full speed toward the target so the jump carries the monster
                        // over.
                        setMoveTarget(Target.transform.position, "jump force move fw");
                    }
                }
            }
        }
    }
    /// <summary>
    /// The decision is cleared every do tick whether or not the jump was sent, so a jump decided
    /// mid-action is dropped.
    /// </summary>
    protected void reqDoJump()
    {
        if (JumpDecide && !monDirector.isActing && !monDirector.isJumping)
        {
            monDirector.recJump();
        }
        JumpDecide = false;
    }

    protected void ThinkPassFloor()
    {
        switch (State)
        {
            case States.Patrol:
                break;

            case States.Chase:
                thinkPassFloorWhenDetectEnemy();
                break;

            case States.Fight:
                if (AtkDecide)
                {
                }
                else
                {
                    thinkPassFloorWhenDetectEnemy();
                }
                break;

            case States.Ambush:
                break;

            case States.SpecEvent:
                break;
        }
    }

    /// <summary>
    /// Dropping through the floor needs the monster more than 0.5 above the target (flyers subtract
    /// FlyHigh), a target with a UnitDirector that is not jumping, and passable-bottom land under
    /// the monster.
    /// </summary>
    protected void thinkPassFloorWhenDetectEnemy()
    {
        float _x = 1;
        if (State == States.Fight)
        {
            _x = 0.5f;
        }
        if (VectorX.stayInRange(VectorX.ClampYtoZero(Target.transform.position), VectorX.ClampYtoZero(transform.position), JumpArea * _x) && checkDetectHightDown(Target.transform.position))
        {
            if (transform.position.y - Target.transform.position.y - ((monStats.FlyAble) ? monStats.FlyHigh : 0) > 0.5f && Target.GetComponent<UnitDirector>() && !Target.GetComponent<UnitDirector>().isJumping && checkUnderLandPassBottom(transform.position))
            {
                Vector3 checkPos = new Vector3(transform.position.x, Target.transform.position.y, transform.position.z);
                // Casts from just above the monster down by the height gap; land without a
                // passable bottom blocks the drop.
                RaycastHit[] rch = Physics.RaycastAll(transform.position + Vector3.up * 0.05f, Vector3.down, Vector3.Distance(checkPos, transform.position), LayerMaskX.land());
                bool DidHitLand = true;
                if (rch.Length > 0)
                {
                    for (int i = 0; i < rch.Length; i++)
                    {
                        if ((rch[i].transform.GetComponent(typeof(LandControl)) as LandControl) != null)
                        {

                            if (!(rch[i].transform.GetComponent(typeof(LandControl)) as LandControl).passableBottom)
                            {
                                DidHitLand = false;
                            }
                        }
                    }
                }
                if (DidHitLand)
                {
                    if (!Physics.Linecast(checkPos, Target.transform.position, LayerMaskX.land()))
                    {
                        PassFloorDecide = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only clears the decision; no drop is sent to the director.
    /// </summary>
    protected void reqDoPassFloor()
    {
        PassFloorDecide = false;
    }

    /// <summary>
    /// Null entries are purged first, which may also re-detect, and then the state picks the
    /// detection rule.
    /// </summary>
    public virtual void DetectCharacter()
    {
        RemoveNullPlayerInDetecter();

        switch (State)
        {
            case States.Patrol:
                DetectEnemy();
                break;

            case States.Chase:
                DetectTarget();
                break;

            case States.Fight:
                DetectTarget();
                break;

            case States.Ambush:
                DetectAmbush();
                break;

            case States.Runaway:
                DetectForRunaway();
                break;

            case States.SpecEvent:
                break;
        }
    }

    /// <summary>
    /// Destroyed players can leave nulls in DetectPlayer. A missing target in Patrol, Chase, Fight
    /// or DoTrigger triggers a fresh search.
    /// </summary>
    protected void RemoveNullPlayerInDetecter()
    {
        if (monStats.DetectPlayer.Contains(null))
        {
            monStats.DetectPlayer.RemoveAll(none => none == null);
        }
        if (Target == null && stateExcpection())
        {
            DetectEnemy();
        }
    }

    /// <summary>
    /// False for SpecEvent, Runaway and Ambush, the states that handle targets by themselves.
    /// </summary>
    protected bool stateExcpection()
    {
        return State != States.SpecEvent && State != States.Runaway && State != States.Ambush;
    }

    /// <summary>
    /// Picks the nearest detected player within the ambush attack's max range, compared on the
    /// flattened squared distance. SetTargetPlayer runs inside the loop each time a candidate has
    /// been found so far.
    /// </summary>
    protected void DetectAmbush()
    {
        Vector3 temp = Vector3.zero;
        if (monStats.DetectPlayer.Count > 0)
        {
            float Distance = 0;

            int Type = -1;
            float temLength = float.PositiveInfinity;

            for (int i = 0; i < monStats.DetectPlayer.Count; i++)
            {
                temp = VectorX.ClampYtoZero(monStats.DetectPlayer[i].transform.position - transform.position);
                Distance = temp.sqrMagnitude;
                if (Distance <= AmbushAtkData.State_maxrange * AmbushAtkData.State_maxrange && Distance < temLength)
                {
                    Type = i;
                    temLength = Distance;
                }

                if (Type != -1)
                {
                    SetTargetPlayer(monStats.DetectPlayer[Type], "Ambush");
                }
            }
        }
    }
    /// <summary>
    /// Scans detected players on the flattened squared distance. A player becomes the candidate
    /// only if it is closer than every earlier one, inside DetectRange, not ignored, inside the
    /// angle and height checks and alive. The target then goes to Fight inside MaxAtkRange,
    /// measured in 3D, or to Chase beyond it. No candidate means Patrol.
    /// </summary>
    protected void DetectEnemy()
    {
        Vector3 temp = Vector3.zero;
        if (monStats.DetectPlayer.Count > 0)
        {
            float Distance = 0;
            float L = float.PositiveInfinity;
            bool ignor = false;
            bool checkDistance = false;

            int Type = -1;

            for (int i = 0; i < monStats.DetectPlayer.Count; i++)
            {

                temp = VectorX.ClampYtoZero(monStats.DetectPlayer[i].transform.position - transform.position);
                Distance = temp.sqrMagnitude;
                // Called for every player each scan and has side effects: an expired ignore entry
                // is removed and logged into IgnoreAnly.
                ignor = RemoveIgnorePlayer(monStats.DetectPlayer[i].uniqueId);
                if (Distance < monStats.DetectRange * monStats.DetectRange && Distance < L)
                {
                    L = Distance;
                    checkDistance = true;
                }
                if (ignor && checkDistance && checkDetectAngleAndHigh(temp, monStats.DetectPlayer[i].transform.position) && !monStats.DetectPlayer[i].isDead)
                {
                    Type = i;
                }
                checkDistance = false;
            }
            if (Type > -1)
            {
                DetecteEnemy = true;

                if ((monStats.DetectPlayer[Type].transform.position - transform.position).sqrMagnitude < monStats.MaxAtkRange * monStats.MaxAtkRange)
                {
                    StateChange(States.Fight);
                }
                else
                {
                    StateChange(States.Chase);
                }
                SetTargetPlayer(monStats.DetectPlayer[Type], "Detect Player at");

                // Lets the do step act on the new target without waiting out DoInterval.
                DoIntervalX.Reset();
                monStats.targetID = Target.uniqueId;

            }
            else
            {
                DetecteEnemy = false;
                StateChange(States.Patrol);
            }
        }
        else
        {
            DetecteEnemy = false;
            StateChange(States.Patrol);
        }
    }
    /// <summary>
    /// Existing target: Fight inside MaxAtkRange, Chase inside DetectRange, where an active
    /// ChaseOutRang drops the range limit. When lost and not in forced chase, either branch ends in
    /// Patrol, which also clears the target.
    /// </summary>
    protected void DetectTarget()
    {
        if (Target != null)
        {
            float Distance;
            Vector3 temp = VectorX.ClampYtoZero(Target.transform.position - transform.position);

            Distance = temp.sqrMagnitude;
            bool checkMaxRange = Distance < monStats.MaxAtkRange * monStats.MaxAtkRange;
            bool checkDistance = ChaseOutRang ? true : Distance < monStats.DetectRange * monStats.DetectRange;
            bool checkDetectAngle = checkDetectAngleAndHigh(temp, Target.transform.position);

            if (checkMaxRange && checkDetectAngle && !Target.isDead)
            {
                StateChange(States.Fight);
            }
            else if (checkDistance && checkDetectAngle && !Target.isDead)
            {
                if (State == States.Fight)
                {
                    StateChange(States.Chase);
                }
                else
                {
                    StateChange(States.Chase);
                }
            }
            else if (!ChaseOutRang)
            {
                if (Target.isDead)
                {
                    Target = null;
                    DetectEnemy();
                }
                if (State == States.Chase || State == States.Fight)
                {
                    StateChange(States.Patrol);
                }
                else
                {
                    StateChange(States.Patrol);
                }
            }
        }
        else
        {
            DetectEnemy();
        }
    }

    /// <summary>
    /// Same scan as DetectEnemy but only in front of the monster. A player at exactly MaxAtkRange
    /// gives Fight here but Chase in DetectEnemy.
    /// </summary>
    public void DetectFrontEnemy()
    {
        Vector3 temp = Vector3.zero;
        if (monStats.DetectPlayer.Count > 0)
        {
            float Distance = 0;
            float L = float.PositiveInfinity;
            bool ignor = false;
            bool checkDistance = false;

            int Type = -1;

            for (int i = 0; i < monStats.DetectPlayer.Count; i++)
            {

                temp = VectorX.ClampYtoZero(monStats.DetectPlayer[i].transform.position - transform.position);
                Distance = temp.sqrMagnitude;
                ignor = RemoveIgnorePlayer(monStats.DetectPlayer[i].uniqueId);
                if (Distance < monStats.DetectRange * monStats.DetectRange && Distance < L)
                {
                    L = Distance;
                    checkDistance = true;
                }
                if (ignor && checkDistance && checkDetectAngleFwAndHigh(temp, monStats.DetectPlayer[i].transform.position) && !monStats.DetectPlayer[i].isDead)
                {
                    Type = i;
                }
                checkDistance = false;
            }
            if (Type > -1)
            {
                DetecteEnemy = true;

                if ((monStats.DetectPlayer[Type].transform.position - transform.position).sqrMagnitude > monStats.MaxAtkRange * monStats.MaxAtkRange)
                {
                    StateChange(States.Chase);
                }
                else
                {
                    StateChange(States.Fight);
                }

                SetTargetPlayer(monStats.DetectPlayer[Type], "Detect Player at");
                DoIntervalX.Reset();
                monStats.targetID = Target.uniqueId;

            }
            else
            {
                DetecteEnemy = false;
                StateChange(States.Patrol);
            }

        }
        else
        {
            DetecteEnemy = false;
            StateChange(States.Patrol);
        }
    }

    /// <summary>
    /// Decides why a chase or fight walk stalled. A wall on the side it last moved toward leads to
    /// a forward scan. A hit taken within 1.5 s means not stuck. Otherwise it marks stuck, fires
    /// the StuckSomething condition, ignores the current target for a while and re-detects.
    /// </summary>
    public void DetectStuck()
    {
        if ((monDirector.moveScrollDirectionLast < 0 && monDirector.obstructLeft) || (monDirector.moveScrollDirectionLast > 0 && monDirector.obstructRight))
        {
            DetectFrontEnemy();
            monStats.stuck = false;
        }
        else if (Time.time - monStats.ReciveHitLastTime <= 1.5f)
        {
            monStats.stuck = false;
        }
        else
        {
            DebugX.Log("Stuck Something");
            monStats.stuck = true;
            monStats.monCondition.CheckCondition(monStats, AICondition.Conditions.StuckSomething);

            isOverWrite_MoveToTarget = false;
            // Repeat ignores grow longer. Example: two logged ignores give 0.5–1 + 2 × 2 × (1–2) =
            // 4.5–9, so the total ignore lasts 6–10.5 s.
            float Addtion = Target != null ? CalAdditionIgnor(Target.uniqueId) : 0f;

            IgnorePlayer(1.5f + Addtion);
            // Clearing the target before DetectEnemy lets the ignore entry just written keep this
            // player out of the new scan.
            SetTargetPlayer(null, "null case stuck something");
            DetectEnemy();
            if (State == States.Patrol)
            {
                if (monDirector.moveScrollDirection == -1)
                {
                    OverrideNextRandomMove(1);
                }
                else if (monDirector.moveScrollDirection == 1)
                {
                    OverrideNextRandomMove(-1);
                }
                reqStopMove("Stop Move Cause Stuck");
            }
        }
    }

    /// <summary>
    /// Flee detection. Each qualifying player, closer than earlier ones, in range, angle and height
    /// and alive, becomes the target; a first sighting plans the flight at once. DetecteEnemy ends
    /// up reflecting only the last player checked.
    /// </summary>
    public void DetectForRunaway()
    {
        Vector3 LookUpDir = Vector3.zero;
        float Distance = 0;
        float L = float.PositiveInfinity;
        bool checkDistance = false;

        ChaDirector TargetPrev = Target;

        if (monStats.DetectPlayer.Count > 0)
        {
            monStats.DetectPlayer.ForEach(player =>
            {
                LookUpDir = ExMethode.Yto0(player.transform.position - transform.position);
                Distance = LookUpDir.sqrMagnitude;
                if (Distance < monStats.DetectRange * monStats.DetectRange && Distance < L)
                {
                    L = Distance;
                    checkDistance = true;
                }
                if (
                checkDistance
                &&
                checkDetectAngleAndHigh(LookUpDir, player.transform.position)
                &&
                !player.isDead
                )
                {
                    DetecteEnemy = true;
                    isMoveMax = true;
                    SetTargetPlayer(player, "Detect for runaway Player at");
                    if (TargetPrev == null && EnableAI && EnableThink)
                    {
                        thinkMoveWhenRunaway();
                    }
                    monStats.targetID = Target.uniqueId;
                }
                else
                {
                    DetecteEnemy = false;
                }


                checkDistance = false;
            });

            // If the last player checked did not qualify, the target is dropped and patrol
            // continues in the flee direction through NextRandomMove.
            if (!DetecteEnemy)
            {
                DetecteEnemy = false;
                isMoveMax = false;
                SetTargetPlayer(null, "unDetect for Runaway");

                NextRandomMove = moveScrollDirection;
            }
        }
    }

    /// <summary>
    /// Starts or renews an ignore for the current target; an ignore still running is neither
    /// shortened nor extended.
    /// </summary>
    public void IgnorePlayer(float time)
    {
        if (Target != null)
        {
            if (monStats.IgnoreList.ContainsKey(Target.uniqueId))
            {
                if (monStats.IgnoreList[Target.uniqueId] < Time.time)
                {
                    monStats.IgnoreList[Target.uniqueId] = Time.time + time;
                }
            }
            else
            {
                monStats.IgnoreList.Add(Target.uniqueId, Time.time + time);
            }
        }
    }

    /// <summary>
    /// Only renews players that already have an expired ignore entry; unknown ids are not added.
    /// </summary>
    public void IgnorePlayer(int ChaID, float time)
    {
        if (monStats.IgnoreList.ContainsKey(ChaID))
        {
            if (monStats.IgnoreList[ChaID] < Time.time)
            {
                monStats.IgnoreList[ChaID] = Time.time + time;
            }
        }
    }

    /// <summary>
    /// True when the player may be targeted. During an ignore it returns false; after it expires
    /// the entry is removed and the time is logged in IgnoreAnly, which drops logs older than 60 s,
    /// so CalAdditionIgnor counts only recent ignores.
    /// </summary>
    public bool RemoveIgnorePlayer(int ChaID)
    {
        if (monStats.IgnoreList.ContainsKey(ChaID))
        {
            if (monStats.IgnoreList[ChaID] > Time.time)
            {
                return false;
            }
            else
            {
                monStats.IgnoreList.Remove(ChaID);
                if (!monStats.IgnoreAnly.ContainsKey(ChaID))
                {
                    monStats.IgnoreAnly.Add(ChaID, new List<float>());
                }
                else
                {
                    for (int i = monStats.IgnoreAnly[ChaID].Count - 1; i >= 0; i--)
                    {
                        if (Time.time - monStats.IgnoreAnly[ChaID][i] > 60)
                        {
                            monStats.IgnoreAnly[ChaID].RemoveAt(i);
                        }
                    }
                }
                monStats.IgnoreAnly[ChaID].Add(Time.time);
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Extra ignore time: zero with no recent ignores, else 0.5–1 plus 2 to 4 seconds for each
    /// recent ignore.
    /// </summary>
    protected float CalAdditionIgnor(int ChaID)
    {
        if (monStats.IgnoreAnly.ContainsKey(ChaID))
        {
            if (monStats.IgnoreAnly[ChaID].Count > 0)
            {
                return (UnityEngine.Random.Range(0.5f, 1f)) + (monStats.IgnoreAnly[ChaID].Count * 2 * (UnityEngine.Random.value + 1f));
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    public void ChangeTarget(int type)
    {
        int i = type;
        switch (i)
        {
            case 0:
                break;
        }
    }

    /// <summary>
    /// Returns the first detected player within 60° of moveWorldDirection on the flat plane that
    /// passes a height check, or null when none does.
    /// </summary>
    protected ChaDirector CheckFwPlayer()
    {
        ChaDirector result = monStats.DetectPlayer.Find(c =>
        {
            Vector3 LookUpDir2 = VectorX.ClampYtoZero(c.transform.position - transform.position);
            float af = (Vector3.Angle(monDirector.moveWorldDirection, VectorX.ClampYtoZero(LookUpDir2.normalized)));
            bool af2 = af < 60;
            bool ShittyNoHighCheck = checkDetectHightUp(c.transform.position) || checkDetectHightDown(c.transform.position);
            return af2 && af2 && ShittyNoHighCheck;

        });
        return result;
    }

    public void SetTargetPlayer(ChaDirector nTarget, string note)
    {
        SetTargetPlayer(nTarget, note, false, 0);
    }

    /// <summary>
    /// The short overload passes false and 0, so any forced out-of-range chase ends. Target-change
    /// conditions run on every call, even when the target is unchanged or null.
    /// </summary>
    public void SetTargetPlayer(ChaDirector nTarget, string note, bool chaseOutRang, float time)
    {

        ChaseOutRang = chaseOutRang;
        endChaseOutRang_time = Time.time + time;
        Target = nTarget;

        if (Target != null)
        {
            monStats.targetID = Target.uniqueId;
            SetTargetNote = note + " " + Target.uniqueId;
        }
        else
        {
            monStats.targetID = -1;
            SetTargetNote = note;
        }
        checkConditionWhenChangeTarget();
    }

    public void OverWrite_ChangeTarget(int CharID, bool chaseOutRang)
    {
        // Looks the character up by id in Unit.characters and, when chaseOutRang is true, keeps
        // chasing it past DetectRange for 10 s.
        SetTargetPlayer(Unit.characters[CharID], " exChange Target To", chaseOutRang, 10f);
    }
    public void OverWrite_ChangeTarget(ChaDirector TargetChar, bool chaseOutRang)
    {
        SetTargetPlayer(TargetChar, " exChange Target To", chaseOutRang, 10f);
    }

    public void OverWrite_ChangeTarget(int Type, float nRange)
    {
        Collider[] cld = Physics.OverlapSphere(transform.position, nRange, LayerMaskX.characters());
        float lAngle;
        float rAngle = 0;
        Vector3 temp = Vector3.zero;
        float Distance = 0;
        float L = float.PositiveInfinity;

        if (cld.Length > 0)
        {
            bool[] passEvent = new bool[cld.Length];
            bool checkAngle = false;
            bool checkhigh = false;
            for (int i = 0; i < cld.Length; i++)
            {
                temp = cld[i].transform.position - transform.position;
                Distance = temp.sqrMagnitude;
                lAngle = (Vector3.Angle(monDirector.moveWorldDirection, VectorX.ClampYtoZero(temp.normalized)));
                rAngle = (Vector3.Angle(-monDirector.moveWorldDirection, VectorX.ClampYtoZero(temp.normalized)));
                checkAngle = checkDetectAngle(lAngle, rAngle, Distance);
                checkhigh = checkDetectHightUp(cld[i].transform.position) || checkDetectHightDown(cld[i].transform.position);
                passEvent[i] = checkAngle & checkhigh;
                if (Distance < L)
                {
                    L = Distance;
                }
            }
        }
    }

    /// <summary>
    /// A queued overwrite attack goes first. In Patrol and Chase only per-key interval attacks
    /// fire; Fight waits for AtkDelay and then plans a fight attack; Ambush only tries its ambush
    /// attack.
    /// </summary>
    public virtual void ThinkAtk()
    {
        switch (State)
        {
            case States.Patrol:
                if (isOverWrite_NextAtk)
                {
                    thinkAtkOverWrite();
                }
                else if (checkAtkInterval())
                {
                    thinkAtkInterval();
                }
                break;

            case States.Chase:
                if (isOverWrite_NextAtk)
                {
                    thinkAtkOverWrite();
                }
                else if (checkAtkInterval())
                {
                    thinkAtkInterval();
                }
                break;
            case States.Fight:
                if (isOverWrite_NextAtk)
                {
                    thinkAtkOverWrite();
                }
                else if (AtkIntervalX.CheckWithoutUpdate(Time.time, monStats.AtkDelay))
                {
                    thinkAtkWhenFight();
                }
                break;

            case States.Ambush:
                thinkAtkAmbush();
                break;

            case States.Runaway:
                break;

            case States.SpecEvent:
                break;
        }
    }

    /// <summary>
    /// When no attack is pending, ready interval attacks come before weighted random ones.
    /// </summary>
    public virtual void thinkAtkWhenFight()
    {
        if (!AtkDecide)
        {
            if (checkAtkInterval())
            {
                thinkAtkInterval();
            }
            else
            {
                thinkAtkRandom();
            }
        }
    }

    /// <summary>
    /// Attacks only when the height gap is within 1.2 (flyers measured from their position minus
    /// FlyHigh). With no usable key, a non-static monster faces the target and runs to the spot
    /// beside it. A target out of height range is approached the same way.
    /// </summary>
    public virtual void thinkAtkRandom()
    {
        checkOutside();
        if (Target != null && Mathf.Abs(Target.transform.position.y - (transform.position.y - (monStats.FlyAble ? monStats.FlyHigh : 0))) <= 1.2f)
        {
            string value = RandomAtkKey();
            if (value == "_NoAtkKey")
            {
                if (!isOverWrite_MoveToTarget && !monStats.StaticMonster)
                {
                    turnToFaceEnemy();
                    isMoveMax = true;
                    setMoveTarget(getOffsetPosFromChar(), " move to offset point from enemy ");
                }
                AtkIntervalX.Reset();
            }
            else
            {
                SetAtkKey(value, "Start atk");
            }
        }
        else if (Target != null)
        {
            turnToFaceEnemy();
            isMoveMax = true;
            setMoveTarget(getOffsetPosFromChar(), " move to offset point from enemy ");
        }

    }

    /// <summary>
    /// Needs a target within 1.2 in height and ambush data. It then leaves Ambush for Fight and
    /// sends the attack at once without turning.
    /// </summary>
    public void thinkAtkAmbush()
    {
        if (Target != null)
        {
            if (Mathf.Abs(Target.transform.position.y - (transform.position.y - ((monStats.FlyAble) ? monStats.FlyHigh : 0))) <= 1.2f && AmbushAtkData != null)
            {
                AtkDecide = true;
                MoveDecide = false;
                SetAtkKey(AmbushAtkData.actionKey, "Start Ambush atk");
                StateChange(States.Fight);
                reqDoAtk(false, false);
            }
        }
    }

    /// <summary>
    /// The flag is cleared before SetAtkKey because SetAtkKey ignores new keys while an overwrite
    /// is pending.
    /// </summary>
    protected void thinkAtkOverWrite()
    {
        isOverWrite_NextAtk = false;
        SetAtkKey(OverWrite_NextAtkKey, string.Empty);
        AtkDecide = true;
        MoveDecide = false;
        reqDoAtk(true, false);
    }


    /// <summary>
    /// True if any per-key attack timer on the director is ready; also clears the director's
    /// debugString.
    /// </summary>
    protected bool checkAtkInterval()
    {
        monDirector.debugString = string.Empty;
        foreach (KeyValuePair<string, IntervalX> act in monDirector.IntervalKeyList)
        {
            if (act.Value.CheckWithoutUpdate(Time.time))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Among ready keys, each later one replaces the pick with probability 0.5, so with three ready
    /// keys the chances are 1/4, 1/4 and 1/2. The chosen key's timer is stamped and the attack is
    /// sent without turning.
    /// </summary>
    protected void thinkAtkInterval()
    {
        DebugX.Log("begin atk interval");
        string key = string.Empty;
        foreach (KeyValuePair<string, IntervalX> DebugActInterval in monDirector.IntervalKeyList)
        {
            if (DebugActInterval.Value.CheckWithoutUpdate(Time.time))
            {
                if (key == string.Empty)
                {
                    key = DebugActInterval.Key;
                }
                else if (UnityEngine.Random.value < 0.5f)
                {
                    key = DebugActInterval.Key;
                }
            }
        }
        if (key != string.Empty)
        {
            SetAtkKey(key, "atk interval");
            monDirector.IntervalKeyList[key].lastTime = Time.time;
            AtkDecide = true;
            isAtkInterval = true;
            reqDoAtk(false, false);
        }
        else
        {
            Debug.LogWarning("error no atk key");
        }
    }

    public void atkRandom()
    {
        thinkAtkRandom();
        reqDoAtk(true, false);
    }

    /// <summary>
    /// Continues a combo after an attack, with the type passed to CheckChain and RandomNextAtk.
    /// With a queued overwrite that attack is sent as a combo. Otherwise the next key comes from
    /// the combo list, either chosen at random by distance or the single follow-up when forced or
    /// in range. With no follow-up, applyAtkInterval ends the chain.
    /// </summary>
    public void thinkChainAtk(int type)
    {
        if (isOverWrite_NextAtk)
        {
            isOverWrite_NextAtk = false;
            SetAtkKey(OverWrite_NextAtkKey, "OverWrite NextAtk");
            reqDoAtk(false, true);
        }
        else
        {
            if (!monStats.MonAtk.ContainsKey(monDirector.actCurrent_Key))
            {
                Debug.LogWarning(monDirector.actCurrent_Key + " not found");
            }
            // The squared distance to the target, or -1 without one, is what RandomNextAtk and
            // CheckRange judge the range by.
            DataBaseMonster.ActionData action = monStats.MonAtk[monDirector.actCurrent_Key];
            if (action.CheckChain(type))
            {
                string Atk = string.Empty;
                if (action.checkNumberOfCombo() > 1)
                {
                    Atk = action.RandomNextAtk(monStats.MonAtk, type, Target != null ? (transform.position - Target.transform.position).sqrMagnitude : -1f);
                    if (Atk != string.Empty)
                    {
                        SetAtkKey(Atk, "atkChain");
                        AtkDecide = true;
                        monStats.AtkDelay = 0f;
                        // Actions reacting on landing send the follow-up straight through
                        // recAttack as a combo instead of going through reqDoAtk.
                        if (action.Reaction_Type != Action.reactionType.nothing && action.Reaction_Event == Action.reactionEvent.OnLanding)
                        {
                            Debug.Log("atk chain " + AtkKey);
                            monDirector.recAttack(Action.convertMonsterKeyToId(AtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(monStats.MonAtk[AtkKey], 0), true);
                        }
                        else
                        {
                            reqDoAtk(type == 0 && action.Reaction_Side == Action.reactionSide.Forward && action.Reaction_Side == Action.reactionSide.Backward, true);
                        }
                    }
                    else
                    {
                        applyAtkInterval(action.Delay);
                    }
                }
                else if ((action.combo[0].ForceCombo || monStats.MonAtk[action.combo[0].ActionID].CheckRange(Target != null ? (transform.position - Target.transform.position).sqrMagnitude : -1f)))
                {
                    SetAtkKey(action.combo[0].ActionID, "atkChain");
                    AtkDecide = true;
                    monStats.AtkDelay = 0f;
                    if (action.Reaction_Type != Action.reactionType.nothing && action.Reaction_Event == Action.reactionEvent.OnLanding)
                    {
                        monDirector.recAttack(Action.convertMonsterKeyToId(AtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(monStats.MonAtk[AtkKey], 0), true);
                    }
                    else
                    {
                        reqDoAtk(type == 0 && action.Reaction_Side == Action.reactionSide.Forward && action.Reaction_Side == Action.reactionSide.Backward, true);
                    }
                }
                else
                {
                    applyAtkInterval(action.Delay);
                }
            }
            else
            {
                applyAtkInterval(action.Delay);
            }
        }
    }
    /// <summary>
    /// Ends an attack sequence: stamps AtkIntervalX, makes Fight wait Delay seconds, clears
    /// AtkDecide and tells the director the attack is finished.
    /// </summary>
    protected void applyAtkInterval(float Delay)
    {
        AtkIntervalX.lastTime = Time.time;
        monStats.AtkDelay = Delay;
        AtkDecide = false;
        monDirector.atkFinish();
    }

    /// <summary>
    /// Weighted pick among attacks with positive Chance, in range, off cooldown and allowed by
    /// checkFatal. Example: chances 1 and 3 give a total of 4; a roll of 2.5 fails the first (2.5 ≥
    /// 1), drops to 1.5 and picks the second. Returns "_NoAtkKey" with no target or no candidate,
    /// and sets AtkDecide while clearing MoveDecide whenever some candidate exists.
    /// </summary>
    public virtual string RandomAtkKey()
    {
        string AtkKey = "_NoAtkKey";
        tempRngAct = new List<DataBaseMonster.ActionData>();
        float totalChance = 0;
        float dis = Target != null ? Vector3.SqrMagnitude(transform.position - Target.transform.position) : -1;
        if (dis > -1)
        {
            monStats.MonAtk.ForEach_(atk =>
            {
                if (atk.Value.Chance > 0 && checkRange(dis, atk.Value.State_minrange, atk.Value.State_maxrange) && atk.Value.CheckCoolDown(Time.time) && checkFatal(atk.Value))
                {
                    totalChance += atk.Value.Chance;
                    tempRngAct.Add(atk.Value);
                }
            });
        }
        if (totalChance > 0)
        {
            AtkDecide = true;
            MoveDecide = false;
            float tempCount = UnityEngine.Random.Range(0, totalChance);
            for (int i = 0; i < tempRngAct.Count; i++)
            {
                if (tempCount < tempRngAct[i].Chance)
                {
                    return tempRngAct[i].actionKey;
                }
                tempCount -= tempRngAct[i].Chance;
            }
        }
        return AtkKey;
    }

    /// <summary>
    /// With fatal attacks enabled, a ready fatalInterval allows only fatal attacks, and otherwise
    /// only non-fatal ones.
    /// </summary>
    private bool checkFatal(DataBaseMonster.ActionData atk)
    {
        if (monStats.havefatal)
        {
            if (monStats.fatalInterval.CheckWithoutUpdate(Time.time))
            {
                return atk.FatalAtk;
            }
            return !atk.FatalAtk;
        }

        return true;
    }

    /// <summary>
    /// Sends the decided attack. A combo goes out at once. Without thinking, a preset attack goes
    /// out when grounded. In Fight it waits for AtkDelay and ground contact. An interval attack
    /// goes out when grounded. A decision made in Ambush first switches the state to Fight.
    /// </summary>
    public virtual void reqDoAtk(bool turnToFaceEnemyFlag, bool iscombo)
    {
        if (State == States.Ambush && AtkDecide)
        {
            Debug.Log("rec ReqDoAtk During Ambush , Change State to Fight");
            StateChange(States.Fight);
        }

        if (iscombo)
        {
            if (!monDirector.isJumping && turnToFaceEnemyFlag)
            {
                turnToFaceEnemy();
            }
            monDirector.recAttack(Action.convertMonsterKeyToId(AtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(monStats.MonAtk[AtkKey], 0), iscombo);
            AtkIntervalX.lastTime = Time.time;
        }
        else
        {
            if (!EnableThink)
            {   //skill Preset
                if (AtkDecide)
                {
                    // Keys not in this monster's MonAtk are looked up in the full monster table
                    // from DataBase by MonId.
                    tempActData = monStats.MonAtk.ContainsKey(AtkKey) ? monStats.MonAtk[AtkKey] : DataBase.AccessData<DataBaseMonster>(monDirector.MonId).monAllAtk[AtkKey];
                    if (AtkDecide && (iscombo || monDirector.unitControl.isGrounded || monDirector.isFlyOnGround))
                    {
                        AtkDecide = false;
                        if (isOverWrite_NextAtk)
                        {
                            isOverWrite_NextAtk = false;
                            monDirector.recAttack(Action.convertMonsterKeyToId(OverWrite_NextAtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(tempActData, 0), iscombo);
                        }
                        else
                        {
                            monDirector.recAttack(Action.convertMonsterKeyToId(AtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(tempActData, 0), iscombo);
                        }
                        AtkIntervalX.lastTime = Time.time;
                    }
                    else if (iscombo) { Debug.LogWarning("warning : doatk 1793"); }
                }
                else if (iscombo) { Debug.LogWarning("warning : doatk 1798"); }
            }
        else if (State == States.Fight)
            {
                if (AtkDecide && AtkIntervalX.CheckWithoutUpdate( Time.time, monStats.AtkDelay))
                {
                    tempActData = monStats.MonAtk.ContainsKey(AtkKey) ? monStats.MonAtk[AtkKey] : DataBase.AccessData<DataBaseMonster>(monDirector.MonId).monAllAtk[AtkKey];
                    if (!monDirector.isJumping && turnToFaceEnemyFlag)
                    {
                        turnToFaceEnemy();
                    }
                    if (AtkDecide && (monDirector.unitControl.isGrounded || monDirector.isFlyOnGround))
                    {
                        AtkDecide = false;
                        // In Fight AtkDecide is cleared even when the key is not in MonAtk, so
                        // such a key is dropped without an attack.
                        if (monStats.MonAtk.ContainsKey(AtkKey))
                        {
                            if (isOverWrite_NextAtk)
                            {
                                isOverWrite_NextAtk = false;
                                monDirector.recAttack(Action.convertMonsterKeyToId(OverWrite_NextAtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(tempActData, 0), iscombo);
                            }
                            else
                            {
                                monDirector.recAttack(Action.convertMonsterKeyToId(AtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(tempActData, 0), iscombo);
                            }
                        }
                        AtkIntervalX.lastTime = Time.time;
                    }
                    else if (iscombo) { Debug.LogWarning("warning : doatk 1820"); }
                }
                else if (iscombo) { Debug.LogWarning("warning : doatk 1825"); }
            }
            else if (isAtkInterval)
            {
                if (iscombo || monDirector.unitControl.isGrounded || monDirector.isFlyOnGround)
                {
                    tempActData = monStats.MonAtk.ContainsKey(AtkKey) ? monStats.MonAtk[AtkKey] : DataBase.AccessData<DataBaseMonster>(monDirector.MonId).monAllAtk[AtkKey];
                    AtkDecide = false;
                    isAtkInterval = false;
                    if (!monDirector.isJumping && turnToFaceEnemyFlag && Target != null)
                    {
                        turnToFaceEnemy();
                    }
                    Debug.Log(AtkKey);
                    monDirector.recAttack(Action.convertMonsterKeyToId(AtkKey) + extAtkKey, GetActSerialNumber(), Time.time, prefindtarget(tempActData, 0), iscombo);
                    AtkIntervalX.lastTime = Time.time;
                }
            }
        }
    }


    /// <summary>
    /// Builds "once#trigger": for each effect in each list, a comma-separated entry, "na" for
    /// sysEfx, empty or absent lists, or else the result of a SkillControl spawned and destroyed at
    /// once. Example: once effects ["x", "sysEfx1"] and no triggers give x's result followed by
    /// ",na#na".
    /// </summary>
    public string prefindtarget(DataBaseMonster.ActionData tempAtk, float chargeRate)
    {
        string result = string.Empty;
        if (tempAtk.haveEfx_once)
        {
            for (int i = 0; i < tempAtk.Efx_Once.Length; i++)
            {
                if (tempAtk.Efx_Once[i].Contains("sysEfx"))
                {
                    result += (i > 0 ? "," : string.Empty);
                    result += "na";
                }
                else
                {
                    result += (i > 0 ? "," : string.Empty);
                    if (tempAtk.Efx_Once[i] != string.Empty)
                    {
                        SkillControl temp = monDirector.actLoadEfx_SkillControl(tempAtk.Efx_Once[i], Vector3.zero);
                        result += temp.preFindTarget(chargeRate, monDirector.team);
                        GameObject.Destroy(temp.gameObject);
                    }
                    else
                    {
                        result += "na";
                    }
                }
            }
        }
        else
        {
            result += "na";
        }
        result += "#";
        if (tempAtk.haveEfx_trig)
        {
            for (int i = 0; i < tempAtk.Efx_Trigger.Length; i++)
            {
                if (tempAtk.Efx_Trigger[i].Contains("sysEfx"))
                {
                    result += (i > 0 ? "," : string.Empty);
                    result += "na";
                }
                else
                {
                    result += (i > 0 ? "," : string.Empty);
                    if (tempAtk.Efx_Trigger[i] != string.Empty)
                    {
                        SkillControl temp = monDirector.actLoadEfx_SkillControl(tempAtk.Efx_Trigger[i], Vector3.zero);
                        result += temp.preFindTarget(chargeRate, monDirector.team);
                        GameObject.Destroy(temp.gameObject);
                    }
                    else
                    {
                        result += "na";
                    }
                }
            }

        }
        else
        {
            result += "na";
        }
        return result;
    }

    /// <summary>
    /// Ignored while an overwrite attack is pending. A static monster facing the centre adds 100
    /// when the target is ahead or absent, and 200 when it is behind.
    /// </summary>
    public void SetAtkKey(string nAtkKey, string note)
    {
        if (!isOverWrite_NextAtk)
        {
            if (!monStats.StaticMonster || (monStats.StaticMonster && !monStats.StaticMonsterFaceToCenter))
            {
                AtkKey = nAtkKey;
                extAtkKey = 0;
            }
            else
            {
                AtkKey = nAtkKey;
                if (Target != null)
                {
                    extAtkKey = (checkTargetFwOnly(Target.transform.position)) ? 100 : 200;
                }
                else
                {
                    extAtkKey = 100;
                }
            }

            if (AtkKey != string.Empty)
            {
                if (note == "atk interval")
                {
                    DebugX.LogWarning("interval atk " + AtkKey);
                }
            }
        }
    }

    public void OverWrite_NextAtk(string nAtkKey)
    {
        isOverWrite_NextAtk = true;
        OverWrite_NextAtkKey = nAtkKey;
    }


    /// <summary>
    /// Queues the key while acting or airborne, or when another overwrite is already queued.
    /// Otherwise it marks an immediate attack that the next reqDoAtk sends.
    /// </summary>
    public void OverWrite_ForeceAtk(string nAtkKey)
    {

        if (monDirector.isActing)
        {
            OverWrite_NextAtk(nAtkKey);
            DebugX.Log("oveerWriteNext Atk");
        }
        else if (monDirector.unitControl.isGrounded || monDirector.isFlyOnGround)
        {
            if (isOverWrite_NextAtk)
            {
                OverWrite_NextAtk(nAtkKey);
                DebugX.Log("oveerWriteNext Atk");
            }
            else
            {
                DebugX.Log("Atk");
                AtkDecide = true;
                SetAtkKey(nAtkKey, "OverWrite AtkKey ");
            }
        }
        else
        {
            DebugX.Log("oveerWriteNext Atk");
            OverWrite_NextAtk(nAtkKey);
        }

    }

    /// <summary>
    /// For actions with Option_ForceEndObst, an attack whose clip should move the monster but
    /// leaves it within 0.01 units long enough is ended early. The timer is pushed 1 s ahead and
    /// thinking is brought forward.
    /// </summary>
    public void checkAtkObst()
    {
        if (monDirector.actData.Option_ForceEndObst)
        {
            if (VectorX.stayInRange(moveLastPos, transform.position, 0.01f) && monDirector.getClipMoveSpeed() != 0f)
            {
                if (moveAtkLastTimeX.CheckWithoutUpdate(Time.time))
                {
                    moveAtkLastTimeX.lastTime = Time.time + 1f;
                    ThinkIntervalX.lastTime = Time.time - 1;
                    monDirector.monAnimation.ForceAtkEnd();
                }
            }
            else
            {
                moveLastPos = transform.position;
                moveAtkLastTimeX.lastTime = Time.time;
            }
        }

    }

    /// <summary>
    /// Applies only in the listed states. A stuck trigger just sets a flag, a trigger arriving
    /// mid-attack is retried once the attack ends, and the DisableAtk request is forwarded.
    /// </summary>
    protected virtual void recTrigger(AITrigger.TriggerData data)
    {
        if (data.TrigWhen.Contains(State))
        {
            if (data.isStruckTrigger)
            {
                StuckTrigger = true;
            }
            else if (monDirector.isActing)
            {
                StartCoroutine(waitResendTrig(data));
            }
            else
            {
                applyTrigger(data);
            }
            if (data.DisableAtk)
            {
                TriggerDisableAtk();
            }
        }
    }

    /// <summary>
    /// Flyers take at most one of fly-through, jump or floor drop, in that order; ground monsters
    /// can take both jump and drop. Any move type is applied afterwards.
    /// </summary>
    private void applyTrigger(AITrigger.TriggerData data)
    {
        if (monDirector.monStats.FlyAble)
        {
            if (data.isFlyThrough)
            {
                TriggerFlyThrough();
            }
            else if (data.Jump)
            {
                TriggerJump();
            }
            else if (data.PassFloor)
            {
                TriggerPassFloor();
            }
        }
        else
        {
            if (data.Jump)
            {
                TriggerJump();
                triggerPassFloor = true;
            }
            if (data.PassFloor)
            {
                TriggerPassFloor();
                triggerPassFloor = true;
            }
        }
        switch (data.MoveType)
        {
            case AITrigger.MoveTypes.StopMove:
                TriggerStopMove();
                break;
            case AITrigger.MoveTypes.MoveL:
                TriggerMove(data, -1);
                break;
            case AITrigger.MoveTypes.MoveR:
                TriggerMove(data, 1);
                break;

        }
    }

    public bool StuckTrigger;
    public bool triggerJump;
    public bool triggerPassFloor;

    /// <summary>
    /// Polls each physics step until the action ends, then applies the trigger once.
    /// </summary>
    public IEnumerator waitResendTrig(AITrigger.TriggerData data)
    {
        while (monDirector.isActing)
        {
            yield return new WaitForFixedUpdate();
        }
        applyTrigger(data);
    }
    protected void recOffSetArea(AIOffsetArea.OffsetData nData)
    {
        isOutSideArea = true;
        OffsetData = nData;
    }

    /// <summary>
    /// Trigger actions are ignored until TriggerDelayX passes and while acting or hurt.
    /// </summary>
    protected void TriggerJump()
    {
        if (TriggerDelayX.CheckWithoutUpdate(Time.time))
        {
            if (!monDirector.isActing && !monDirector.isHurting)
            {
                JumpDecide = true;
            }
        }
    }
    protected void TriggerPassFloor()
    {
        if (TriggerDelayX.CheckWithoutUpdate(Time.time))
        {
            if (!monDirector.isActing && !monDirector.isHurting)
            {
                PassFloorDecide = true;
            }
        }
    }
    /// <summary>
    /// Example: MoveRange 4 and direction -1 give a target 4 units backward as an overwrite move.
    /// Stamping TriggerDelayX and ThinkIntervalX holds off further triggers and planning for that
    /// interval.
    /// </summary>
    protected void TriggerMove(AITrigger.TriggerData data, int nmonveScrollDir)
    {
        if (TriggerDelayX.CheckWithoutUpdate(Time.time))
        {
            if (!monDirector.isActing && !monDirector.isHurting)
            {
                MoveDecide = true;
                moveScrollDirection = nmonveScrollDir;
                isOverWrite_MoveToTarget = true;
                setMoveTarget(transform.position + monDirector.moveWorldDirection * moveScrollDirection * data.MoveRange, "move from trigger");
                if (monStats.MoveMaxAble)
                {

                    isMoveMax = data.isMovingMax;
                }
                TriggerDelayX.lastTime = Time.time;
                ThinkIntervalX.lastTime = Time.time;
                if (data.MoveAddForce != 0)
                {
                    monDirector.MoveAddForce = data.MoveAddForce;
                    StartCoroutine(AddForce(data));
                }
            }
        }
    }

    /// <summary>
    /// With a curve, the force follows it over the curve's length measured from the trigger time.
    /// Without one it stays constant for TriggerDelayX's interval. Both end at zero.
    /// </summary>
    protected IEnumerator AddForce(AITrigger.TriggerData data)
    {
        if (data.MoveAddForceCurve.keys.Length > 0)
        {
            while (Time.time <= TriggerDelayX.lastTime + data.MoveAddForceCurve.length)
            {
                monDirector.MoveAddForce = data.MoveAddForceCurve.Evaluate(Time.time - TriggerDelayX.lastTime);
                yield return new WaitForFixedUpdate();
            }
            monDirector.MoveAddForce = 0;
        }
        else
        {
            monDirector.MoveAddForce = data.MoveAddForce;
            yield return new WaitForSeconds(TriggerDelayX.interval);
            monDirector.MoveAddForce = 0;
        }
    }

    protected void TriggerStopMove()
    {
        if (TriggerDelayX.CheckWithoutUpdate(Time.time))
        {
            MoveDecide = false;
            reqStopMove("Stop Trigger");
        }
    }

    protected void TriggerDisableAtk()
    {
    }

    protected void recTriggerEnableAtk()
    {
    }

    /// <summary>
    /// Fly-through lasts for TriggerDelayX's interval.
    /// </summary>
    protected void TriggerFlyThrough()
    {
        monDirector.isFlyThrough = true;
        StartCoroutine(removeFlyThrough());
    }

    protected void recTriggerDisable()
    {
        StuckTrigger = false;
        triggerJump = false;
        triggerPassFloor = false;
    }
    protected IEnumerator removeFlyThrough()
    {
        yield return new WaitForSeconds(TriggerDelayX.interval);
        monDirector.isFlyThrough = false;
    }

    /// <summary>
    /// Example: starting at 100 the first call gives uniqueId + 200; the step from 99900 reaches
    /// 100000 and wraps to 100.
    /// </summary>
    public int GetActSerialNumber()
    {
        actCurrentSerialNumber += 100;
        if (actCurrentSerialNumber >= 100000)
        {
            actCurrentSerialNumber = 100;
        }
        return monDirector.uniqueId + actCurrentSerialNumber;
    }

    /// <summary>
    /// The farther from the offset point, the likelier a run: the squared distance is compared with
    /// random × range². With range 4 and distance 2, it runs when the roll is at most 0.25.
    /// </summary>
    protected void checkOutside()
    {
        if (isOutSideArea)
        {
            OutSideDir = VectorX.ClampYtoZero(transform.position - OffsetData.OffsetPoint);
            if (chkOutsideArea() && OutSideDir.sqrMagnitude >= (UnityEngine.Random.value * OffsetData.OffsetRange * OffsetData.OffsetRange))
            {
                isMoveMax = true;
            }
        }
    }

    /// <summary>
    /// Ahead when the flat direction's dot with the last facing exceeds 0.5, or when within 0.1
    /// units. checkTargetFwOnly accepts any non-negative dot, and checkTargetBw mirrors this check
    /// backward.
    /// </summary>
    protected bool checkTargetFw(Vector3 nTarget)
    {
        return (Vector3.Dot(monDirector.moveWorldDirection * monDirector.moveScrollDirectionLast, VectorX.DirectionYtoZero(transform.position, nTarget)) > 0.5f) || (VectorX.ClampYtoZero(nTarget - transform.position).sqrMagnitude < 0.1f * 0.1f);
    }
    protected bool checkTargetFwOnly(Vector3 nTarget)
    {
        return (Vector3.Dot(monDirector.moveWorldDirection * monDirector.moveScrollDirectionLast, VectorX.DirectionYtoZero(transform.position, nTarget)) >= 0f);
    }

    protected bool checkTargetBw(Vector3 nTarget)
    {
        return (Vector3.Dot(monDirector.moveWorldDirection * -monDirector.moveScrollDirectionLast, VectorX.DirectionYtoZero(transform.position, nTarget)) > 0.5f) || (VectorX.ClampYtoZero(nTarget - transform.position).sqrMagnitude < 0.1f * 0.1f);
    }

    /// <summary>
    /// Passes when a value is above 0.5 or when the squared distance is below 0.1. The detection
    /// callers pass dot products, not angles.
    /// </summary>
    protected bool checkDetectAngleFw(float fwAngle, float Distance)
    {
        return fwAngle > 0.5f || Distance < 0.1;
    }
    protected bool checkDetectAngle(float fwAngle, float bwAngle, float Distance)
    {
        return fwAngle > 0.5f || bwAngle > 0.5f || Distance < 0.1;
    }

    protected bool checkDetectAngle(float fwAngle, float bwAngle)
    {
        return fwAngle > 0.5f || bwAngle > 0.5f;
    }

    /// <summary>
    /// Up allows a target up to DetectHighLimit above; down allows down to DetectHighLimit plus
    /// FlyHigh for flyers below.
    /// </summary>
    protected bool checkDetectHightUp(Vector3 TargetHigh)
    {
        return TargetHigh.y - transform.position.y <= monStats.DetectHighLimit;
    }
    protected bool checkDetectHightDown(Vector3 TargetHigh)
    {
        return transform.position.y - TargetHigh.y <= monStats.DetectHighLimit + ((monStats.FlyAble) ? monStats.FlyHigh : 0);
    }

    /// <summary>
    /// Each check is true when the monster has any of the abnormal states listed for it below.
    /// </summary>
    public bool chkAbnormalAtk()
    {
        return chkCurrentAbnormal(AbnormalDisAtk);
    }
    public bool chkAbnormalAtk(AbnormalState.states Abnormal)
    {
        bool res = false;
        ExMethode.ForEach_(AbnormalDisAtk, abs =>
        {
            if (abs == Abnormal)
            {
                res = true;
            }
        });

        return res;
    }

    public bool chkAbnormalMove()
    {
        return chkCurrentAbnormal(AbnormalDisMove);
    }
    public bool chkAbnormalMove(AbnormalState.states Abnormal)
    {
        bool res = false;
        ExMethode.ForEach_(AbnormalDisMove, abs =>
        {
            if (abs == Abnormal)
            {
                res = true;
            }
        });

        return res;
    }

    public bool chkAbnormalRun()
    {
        return chkCurrentAbnormal(AbnormalDisRun);
    }
    public bool chkAbnormalRun(AbnormalState.states Abnormal)
    {
        bool res = false;
        ExMethode.ForEach_(AbnormalDisRun, abs =>
        {
            if (abs == Abnormal)
            {
                res = true;
            }
        });

        return res;
    }

    public bool chkAbnormalJump()
    {
        return chkCurrentAbnormal(AbnormalDisJump);
    }
    public bool chkAbnormalPassDown()
    {
        return chkCurrentAbnormal(AbnormalDisPassDown);
    }

    static readonly AbnormalState.states[] AbnormalDisAtk = new AbnormalState.states[]{
    AbnormalState.states.Slept ,
    AbnormalState.states.Stunned ,
    AbnormalState.states.Petrified
    };
    static readonly AbnormalState.states[] AbnormalDisMove = new AbnormalState.states[]{
    AbnormalState.states.Slept ,
    AbnormalState.states.Stunned ,
    AbnormalState.states.Petrified,
    AbnormalState.states.Immobile
    };
    static readonly AbnormalState.states[] AbnormalDisRun = new AbnormalState.states[]{
    AbnormalState.states.Bleeding,
    AbnormalState.states.Strained
    };
    static readonly AbnormalState.states[] AbnormalDisJump = new AbnormalState.states[]{
    AbnormalState.states.Slept ,
    AbnormalState.states.Stunned ,
    AbnormalState.states.Petrified,
    AbnormalState.states.Immobile
    };
    static readonly AbnormalState.states[] AbnormalDisPassDown = new AbnormalState.states[]{
    AbnormalState.states.Slept ,
    AbnormalState.states.Stunned ,
    AbnormalState.states.Petrified,
    AbnormalState.states.Immobile
    };

    /// <summary>
    /// True if any listed state's int id is a key in the director's abnormal state table.
    /// </summary>
    public bool chkCurrentAbnormal(AbnormalState.states[] Abnormal)
    {

        bool result = false;
        for (int i = 0; i < Abnormal.Length; i++)
        {
            if (monDirector.monStats.abnormalStates.ContainsKey((int)Abnormal[i]))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Detects a target in front of or behind the monster, by dot above 0.5, or within squared
    /// distance 0.1, and within the up or down height limit.
    /// </summary>
    public virtual bool checkDetectAngleAndHigh(Vector3 Dir, Vector3 TargetPos)
    {
        return (checkDetectHightUp(TargetPos) || checkDetectHightDown(TargetPos)) && checkDetectAngle(Vector3.Dot(monDirector.moveWorldDirection, Dir.normalized), Vector3.Dot(-monDirector.moveWorldDirection, Dir.normalized), Dir.sqrMagnitude);
    }
    public virtual bool checkDetectAngleFwAndHigh(Vector3 Dir, Vector3 TargetPos)
    {
        return (checkDetectHightUp(TargetPos) || checkDetectHightDown(TargetPos)) && checkDetectAngleFw(Vector3.Dot(monDirector.moveWorldDirection, Dir.normalized), Dir.sqrMagnitude);
    }
    /// <summary>
    /// StatePrev is written first, so the State != StatePrev tests below mean a real change. Patrol
    /// clears the target on every call. Chase and Patrol roll a new AtkDelay of 0.3–0.5 s. Entering
    /// Fight writes MoveTarget directly, bypassing setMoveTarget, so MoveDecide is unchanged.
    /// </summary>
    public virtual void StateChange(States newState)
    {
        StatePrev = State;
        State = newState;

        switch (newState)
        {
            case States.Patrol:
                if (State != StatePrev)
                {
                    ThinkIntervalX.Reset();
                    ThinkInterval = ThinkPatrolInterval;

                    AtkDecide = false;
                }
                SetTargetPlayer(null, " Cancel target  cause shange state to Partrol ");
                DetecteEnemy = false;
                monDirector.monStats.AtkDelay = UnityEngine.Random.Range(0.3f, 0.5f);
                if (StatePrev != States.Patrol)
                {
                    SetAtkKey(string.Empty, "State Change Clear Atk Key");
                }
                break;

            case States.Chase:
                if (State != StatePrev)
                {
                    ThinkIntervalX.Reset();
                    ThinkInterval = ThinkChaseInterval;
                    AtkDecide = false;
                }
                monDirector.monStats.AtkDelay = UnityEngine.Random.Range(0.3f, 0.5f);
                if (StatePrev != States.Chase)
                {
                    SetAtkKey(string.Empty, "State Change Clear Atk Key");
                }
                break;

            case States.Fight:
                if (StatePrev != State)
                {
                    if (!isOverWrite_MoveToTarget)
                    {
                        MoveTarget = getOffsetPosFromChar();
                    }
                    ThinkIntervalX.Reset();
                }
                ThinkInterval = ThinkFightInterval;
                break;

            case States.Ambush:
                break;
            case States.SpecEvent:
                break;
        }
    }

    /// <summary>
    /// Casts down 1 unit from 0.05 above targetPos; true only on land with a passable bottom.
    /// checkUnderLandPassFloor also extends by FlyHigh for flyers and checks passableFloor.
    /// </summary>
    protected bool checkUnderLandPassBottom(Vector3 targetPos)
    {
        bool DidHitLand = false;
        RaycastHit rch;
        if (Physics.Raycast(targetPos + Vector3.up * 0.05f, Vector3.down, out rch, 1, LayerMaskX.land()))
        {
            LandControl ControlLand = rch.transform.GetComponent(typeof(LandControl)) as LandControl;
            if (ControlLand != null && (rch.transform.GetComponent(typeof(LandControl)) as LandControl).passableBottom)
            {
                DidHitLand = true;
            }
        }
        return DidHitLand;
    }

    protected bool checkUnderLandPassFloor(Vector3 targetPos)
    {
        bool DidHitLand = false;
        RaycastHit rch;
        if (Physics.Raycast(targetPos + Vector3.up * 0.05f, Vector3.down, out rch, 1 + ((monStats.FlyAble) ? monStats.FlyHigh : 0), LayerMaskX.land()))
        {
            LandControl ControlLand = rch.transform.GetComponent(typeof(LandControl)) as LandControl;
            if (ControlLand != null && (rch.transform.GetComponent(typeof(LandControl)) as LandControl).passableFloor)
            {
                DidHitLand = true;
            }
        }
        return DidHitLand;
    }

    /// <summary>
    /// Takes a squared distance. Example: min 1 and max 3 accept squared distances from 1 to 9.
    /// </summary>
    protected bool checkRange(float sqrDis, float minRange, float maxRange)
    {
        return sqrDis >= minRange * minRange && sqrDis <= maxRange * maxRange;
    }

    /// <summary>
    /// Turns only when the target is clearly to one side, outside a ±0.05 dead zone, so a target
    /// straight above or below causes no turn.
    /// </summary>
    public virtual void turnToFaceEnemy()
    {
        if (Target != null)
        {
            if (Vector3.Dot(monDirector.moveWorldDirection, VectorX.DirectionYtoZero(transform.position, Target.transform.position)) > 0.05f)
            {
                moveScrollDirection = 1;
                monDirector.recTurn(1);
            }
            else if (Vector3.Dot(monDirector.moveWorldDirection, VectorX.DirectionYtoZero(transform.position, Target.transform.position)) < -0.05f)
            {
                moveScrollDirection = -1;
                monDirector.recTurn(-1);
            }
        }
    }

    /// <summary>
    /// diffVec points from the monster to the target. If the target faces away from the monster the
    /// point is behind the target, otherwise in front of it, so it always lies DistanceFromPlayer
    /// from the target on the monster's side. Without a target it is 2 units along the last facing.
    /// </summary>
    protected Vector3 getOffsetPosFromChar()
    {
        if (Target == null)
        {
            return transform.position + monDirector.moveWorldDirection * monDirector.moveScrollDirectionLast * 2;
        }
        else
        {
            Vector3 diffVec = VectorX.DirectionYtoZero(transform.position, Target.transform.position);
            float direction = Vector3.Dot(diffVec, Target.moveWorldDirection) > 0 ? -DistanceFromPlayer : DistanceFromPlayer;
            return VectorX.ClampYtoZero(Target.transform.position + Target.moveWorldDirection * direction);
        }
    }

    protected Vector3 getOffsetPosFromChar(float dis)
    {
        if (Target == null)
        {
            return transform.position + monDirector.moveWorldDirection * monDirector.moveScrollDirectionLast * 2;
        }
        else
        {
            Vector3 diffVec = VectorX.DirectionYtoZero(transform.position, Target.transform.position);
            float direction = Vector3.Dot(diffVec, Target.moveWorldDirection) > 0 ? -dis : dis;
            return VectorX.ClampYtoZero(Target.transform.position + Target.moveWorldDirection * direction);
        }
    }

    /// <summary>
    /// Every overload returns 1 for forward or sideways (dot ≥ 0) and -1 for backward relative to
    /// moveWorldDirection.
    /// </summary>
    protected float getmoveScrollDirectionFromDirection(Transform local, Transform target)
    {
        return (Vector3.Dot(Vector3.Normalize(target.position - local.position), monDirector.moveWorldDirection) >= 0) ? 1f : -1f;
    }

    protected float getmoveScrollDirectionFromDirection(Vector3 local, Vector3 target)
    {
        return (Vector3.Dot(Vector3.Normalize(target - local), monDirector.moveWorldDirection) >= 0) ? 1f : -1f;
    }

    protected float getmoveScrollDirectionFromDirection(Vector3 direction)
    {
        return (Vector3.Dot(direction, monDirector.moveWorldDirection) >= 0) ? 1f : -1f;
    }

    /// <summary>
    /// Still outside while on the OffsetDir side of the point or within 3 units of it; otherwise
    /// the flag is cleared and it returns false.
    /// </summary>
    protected bool chkOutsideArea()
    {
        OutSideDir = VectorX.ClampYtoZero(transform.position - OffsetData.OffsetPoint);
        if (getmoveScrollDirectionFromDirection(OutSideDir) == OffsetData.OffsetDir)
        {
            return true;
        }
        else
        {
            if (OutSideDir.sqrMagnitude <= 3f * 3f)
            {
                return true;
            }
            else
            {
                isOutSideArea = false;
                return false;
            }
        }
    }

    /// <summary>
    /// Runs interval conditions, then clears each hit counter after 1 s with no new event.
    /// </summary>
    public void checkConditionWhenInterval()
    {
        if (ConditionIntervalX.Check(Time.time))
        {
            monStats.monCondition.CheckAllCondition(monStats, AICondition.CheckWhens.Interval, true);
            if (monStats.ReciveAHit && Time.time - monStats.ReciveHitLastTime >= 1f)
            {
                monStats.ReciveAHit = false;
                monStats.ReciveHitCount = 0;
            }
            if (monStats.ReciveACri && Time.time - monStats.ReciveCriLastTime >= 1f)
            {
                monStats.ReciveACri = false;
                monStats.ReciveCriCount = 0;
            }
            if (monStats.DoAHit && Time.time - monStats.DoHitLastTime >= 1f)
            {
                monStats.DoAHit = false;
                monStats.DoHitCount = 0;
            }
        }
    }

    public void checkConditionWhenChangeTarget()
    {
        monStats.monCondition.CheckAllCondition(monStats, AICondition.CheckWhens.ChangeTarget, true);
    }

    /// <summary>
    /// Mid-air version of the stall check: a jump stuck long enough runs the stuck handling, then
    /// plans a patrol move.
    /// </summary>
    public void StuckInAir()
    {
        if (VectorX.stayInRange(moveLastPos, transform.position, 0.01f))
        {
            if (moveLastTimeX.CheckWithoutUpdate(Time.time))
            {
                DetectStuck();
                thinkMoveWhenPatrol();
            }
        }
        else
        {
            moveLastPos = transform.position;
            moveLastTimeX.lastTime = Time.time;
        }
    }

    /// <summary>
    /// Only while thinking and in Patrol, Chase, Fight or DoTrigger. Unaware of enemies, it chases
    /// ChaDirector.main with a 3.5 s out-of-range allowance. Otherwise it attacks at random and
    /// fires RudeAtk with rudeAtk set only during that check.
    /// </summary>
    public void thinkRecDamage()
    {
        if (EnableThink && stateExcpection())
        {
            if (!DetecteEnemy)
            {
                SetTargetPlayer(ChaDirector.main, "move to Atkker", true, 3.5f);
                StateChange(States.Chase);
            }
            else
            {
                thinkAtkRandom();
                monStats.rudeAtk = true;
                monStats.monCondition.CheckCondition(monStats, AICondition.Conditions.RudeAtk);
                monStats.rudeAtk = false;
            }
        }
    }
    //dummyAction
    public void dummyAtk(string nAtkKey)
    {
        // Sends no attack; it sets the direction from the last facing, drops any overwrite and
        // marks the key for the next reqDoAtk.
        DebugX.Log("dummy atk " + nAtkKey + " " + monDirector.uniqueId);
        monDirector.moveScrollDirection = monDirector.moveScrollDirectionLast;
        monDirector.actScrollDirection = monDirector.moveScrollDirectionLast;
        isOverWrite_NextAtk = false;
        SetAtkKey(nAtkKey, "dummy atk");
        AtkDecide = true;
    }

    public void dummyFail(string nAtkKey)
    {
        if (monDirector.isCharging)
        {

        }
    }
    public void dummyReset()
    {
        // Clears every action flag at once, with no setAIEndWait call as in the watchdog.
        monDirector.isActing = false;
        monDirector.isBouncing = false;
        monDirector.BounceStyle = 0;
        monDirector.isCharging = false;
        monDirector.isFalling = false;
        monDirector.isHurting = false;
        monDirector.isJumping = false;
        monDirector.isMoving = false;
        monDirector.isWaiting = false;
    }
    public void dummyArmorBreak()
    {
        // Calls Stript on each extension node, passing the monster's backward vector.
        for (int i = 0; i < monDirector.monDamageControl.ExtendNode.Length; i++)
        {
            monDirector.monDamageControl.ExtendNode[i].Stript(-transform.forward);
        }
    }

    public void dummyArmorRecover()
    {
        for (int i = 0; i < monDirector.monDamageControl.ExtendNode.Length; i++)
        {
            monDirector.monDamageControl.ExtendNode[i].Recover();
        }
    }

    public void dummyTurn(int dir)
    {
        monDirector.recTurn(dir);
    }
    /// <summary>
    /// Aims 5 units along transform.forward and, unlike reqDoMove, passes z. Type 0 stops, 1 walks,
    /// 2 runs; other values do nothing.
    /// </summary>
    public virtual void dummyMove(int moveType)
    {
        Vector3 TargetPos = transform.position + transform.forward * 5;
        switch (moveType)
        {
            case 0:
                monDirector.recMoveStop(transform.position.x, transform.position.z);
                break;
            case 1:
                monDirector.recMove((int)monDirector.moveScrollDirectionLast, false, TargetPos.x, TargetPos.z);
                break;
            case 2:
                monDirector.recMove((int)monDirector.moveScrollDirectionLast, true, TargetPos.x, TargetPos.z);
                break;
        }
    }
}
