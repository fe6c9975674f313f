/*
 * Defines a skill as a ScriptableObject graph: processes hold events, events hold actions, and ids
 * tie them together. setupSkillSystem builds the id dictionaries and reads animation timings from
 * the owner. Each SkillObject then runs a Clone of one process, whose StartSkill attaches
 * straight, projectile or Bezier curve movement and whose events fire actions. Actions spawn
 * further processes, pooled effect objects and sounds, send damage and animation messages, or stop
 * movement. Effect pools live in the static ObjPool shared by every skill, and editor layout
 * fields and attributes describe which fields belong to which type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkillSystem : ScriptableObject
{
    /// <summary>
    /// When set, fxCallObject clears a prefab's pool before every use and callObj actions call
    /// debugObj on the fade component.
    /// </summary>
    public static bool debugSkillSystem = false;
    /// <summary>
    /// Gravity passed to the VectorX projectile routines.
    /// </summary>
    public static readonly float gravityForce = -14f;
    /// <summary>
    /// AllProcessID and AllProcess are parallel lists: entry i of one belongs to entry i of the
    /// other. setupSkillSystem pairs them into AllProcessDict, so both must change together, as
    /// AddProcess, RemoveProcess and CloneProcess do.
    /// </summary>
    public List<int> AllProcessID = new List<int>();
    public List<skillProcess> AllProcess = new List<skillProcess>();
    /// <summary>
    /// Id-to-process lookup, with StartProcess under -2; built once by setupSkillSystem.
    /// </summary>
    public Dictionary<int, skillProcess> AllProcessDict;
    /// <summary>
    /// Entry process with id -2, spawned by SkillRootObject.StartSkill; getProcess also maps -2 to
    /// it.
    /// </summary>
    public skillProcess StartProcess = new skillProcess(-2, 50, 50);
    /// <summary>
    /// Next free process id. It only grows, so ids of removed processes are not handed out again.
    /// </summary>
    public int unqIDGen;
    public static skillProcess PrcTempCopy;
    /// <summary>
    /// Definition of one process and, in a Clone, its runtime state. The serialized fields
    /// configure movement, search, collider and animation; the delegates and the private fields
    /// hold the running state of one SkillObject.
    /// </summary>
    [System.Serializable]
    public class skillProcess
    {
        public delegate void evManage();

        /// <summary>
        /// Signature of the per-frame hooks; the argument is the SkillObject's GameObject.
        /// </summary>
        public delegate void ObjFx(GameObject g);

        public enum cType
        {
            None = 0,
            Box = 1,
            Sphere = 2,
            Capsule = 3,
            Mesh = 4
        }

        public enum capsuleDir
        {
            x_Axis = 0,
            y_Axis = 1,
            z_Axis = 2
        }

        public enum mType
        {
            Straight = 0,
            Projectile = 1,
            Curve = 2
        }

        /// <summary>
        /// Process id and key in AllProcessDict; -2 is the start process.
        /// </summary>
        [ProcessFieldType]
        public int prcID;
        /// <summary>
        /// Instance serial. fxCallProcess builds it from the calling action as
        /// prcID_evtID_actID_callUnq_calledID, for example "1_0_2_3_5"; callAnimEvent and
        /// CreateSkillProcess compare it.
        /// </summary>
        public string Serial;
        /// <summary>
        /// Lunch sets the caster animation in StartSkill, Move attaches movement hooks, and Search
        /// enables the search window, ordering and timer.
        /// </summary>
        public enum pType
        {
            Lunch = 0,
            Move = 1,
            Search = 2
        }

        /// <summary>
        /// Order for handling several hit candidates; none keeps the hitUnit order.
        /// </summary>
        public enum sOrderType
        {
            none = -1,
            near = 0,
            random = 1,
            far = 2
        }

        public enum simpleTag
        {
            Allie = 1,
            Enemy = 2,
            prop = 3,
            land = 4,
            self = 5
        }

        /// <summary>
        /// OnEnter resolves hits when a collider enters; Timmer re-tests every collider in hitUnit
        /// each SearchInterval.
        /// </summary>
        public enum sType
        {
            OnEnter = 0,
            Timmer = 1
        }

        /// <summary>
        /// Seconds before the SkillObject destroys itself, reduced by the spawn delay; a negative
        /// result destroys it at once. Charge moves it toward LifeTimeMax.
        /// </summary>
        [ProcessFieldType]
        public float LifeTime = 10;
        /// <summary>
        /// Fields marked isCharge are the values AdjChargeRate blends toward.
        /// </summary>
        [ProcessFieldType(isCharge = true)]
        public float LifeTimeMax = 10;
        /// <summary>
        /// AdjChargeRate changes nothing unless this is set.
        /// </summary>
        [ProcessFieldType]
        public bool haveChargeRate;

        [ProcessFieldType]
        public string name;
        [ProcessFieldType]
        public pType ProcessType;
        /// <summary>
        /// Multicast hooks. StartSkill and SkillObject methods add to them, and SkillObject invokes
        /// them with its GameObject; null means nothing is attached.
        /// </summary>
        public evManage EventManage;
        public ObjFx UpdateFx;
        public ObjFx FixedUpdateFx;
        public ObjFx LateUpdateFx;
        public ObjFx LateFixed;
        public ObjFx StartFx;

        //Runtime Values
        public SkillInfo info;
        /// <summary>
        /// Time.time when StartSkill ran. calSearchTime measures the window from here, while the
        /// movement code measures from info.timestamp.
        /// </summary>
        public float StartTime;
        public bool OwnerInterrupt;

        /// <summary>
        /// The animation times stay -1 until findPrePosEnd fills them from the owner's animation
        /// data. recEnable schedules OnPreAnim, OnPosAnim and OnEndAnim at them, and a positive
        /// AnimetionTimeOut replaces the end time.
        /// </summary>
        [ProcessFieldType(pType.Lunch)]
        public float AnimetionTimeOut = -1;
        public float AnimationPreTime = -1;
        public float AnimationPosTime = -1;
        public float AnimationEndTime = -1;
        [ProcessFieldType(pType.Lunch, Header = "Lunch Param")]
        public string casterAnimation;
        [ProcessFieldType(pType.Lunch)]
        public bool skipPreAnim;
        [ProcessFieldType(pType.Lunch)]
        public float AnimationMoveSpeed = 1;
        [ProcessFieldType(pType.Lunch, isCharge = true)]
        public float AnimationMoveSpeedMax = 1;

        /// <summary>
        /// For Straight, speed is the start velocity. For Curve and Projectile it is divided by the
        /// path length to get how fast the path parameter runs.
        /// </summary>
        [ProcessFieldType(pType.Move, Header = "Move Param")]
        public mType MoveType;
        [ProcessFieldType(pType.Move)]
        public float speed;
        [ProcessFieldType(pType.Move, isCharge = true)]
        public float speedMax;
        public float currentSpeed;
        /// <summary>
        /// isLookAt turns the object along its movement; moveToLockTarget aims at info.Target when
        /// one is set.
        /// </summary>
        [ProcessFieldType(pType.Move)]
        public bool isLookAt;
        [ProcessFieldType(pType.Move)]
        public bool moveToLockTarget;
        /// <summary>
        /// Running movement state: SmoothDamp velocity, target, start positions and smoothing
        /// values, private to each clone.
        /// </summary>
        Vector3 SmoothVeloctiy;
        Vector3 TargetPos;
        Vector3 StartLPos;
        Vector3 StartWPos;
        float SmoothTime;
        float smoothFactor;
        /// <summary>
        /// Previous and current local and world positions, shifted once per FixedUpdate by
        /// m_getPosRec; m_calLookAt and the curve overshoot read their difference.
        /// </summary>
        public Vector3 posLPrev;
        public Vector3 posLCurt;
        public Vector3 posWPrev;
        public Vector3 posWCurt;

        //Straight Type Param
        [ProcessFieldType(mType.Straight, Header = "Straight Param")]
        public float ms_Acceleration;
        [ProcessFieldType(mType.Straight, isCharge = true)]
        public float ms_AccelerationMax;
        [ProcessFieldType(mType.Straight)]
        public Vector2 ms_BulletLocalRotation = Vector2.zero;
        /// <summary>
        /// Direction of straight flight in the parent's space, chosen in ms_calPre.
        /// </summary>
        public Vector3 BulletLocalDirection = Vector3.zero;
        /// <summary>
        /// Minimum (x) and maximum (y) speed for straight flight.
        /// </summary>
        [ProcessFieldType(mType.Straight)]
        public Vector2 ms_ClampSpeed = new Vector2(0, 100);
        /// <summary>
        /// When set, straight flight follows the object's forward as seen from its parent;
        /// otherwise it follows the parent's forward axis. ms_BulletLocalRotation rotates either
        /// one.
        /// </summary>
        [ProcessFieldType(mType.Straight)]
        public bool ms_RelateLocalDirection = false;

        //Curve Type Param
        public Vector3 mc_startPos = Vector3.zero;
        /// <summary>
        /// Curve tangents. The start tangent is an offset from the start point; the target tangent
        /// is entered as a point relative to the start, and mc_calPre turns it into an offset from
        /// the target.
        /// </summary>
        [ProcessFieldType(mType.Curve, Header = "Curve Param")]
        public Vector3 mc_startPosTan = new Vector3(0, 3f, 0);
        [ProcessFieldType(mType.Curve)]
        public Vector3 mc_targetPosTan = new Vector3(0, 3, 3f);
        [ProcessFieldType(mType.Curve, CurveEditor = true)]
        public Vector3 mc_targetPos = new Vector3(0, 0, 3f);
        /// <summary>
        /// The four control points of the cubic Bezier.
        /// </summary>
        public Vector3[] mc_P = new Vector3[4];
        /// <summary>
        /// Curve progress (mc_curveBlend), its rate per second (mc_factorTime), the direction and
        /// speed kept after the end, and the predicted and current path parameters.
        /// </summary>
        float mc_curveBlend;
        float mc_factorTime;
        Vector3 mc_ExceedDir;
        float mc_exceedSpeed;
        float mc_PredictTime;
        float mc_CurrentTime;
        bool mc_OutOfTarget;

        //Projectile Type Param
        [ProcessFieldType(mType.Projectile)]
        public Vector2 mp_RangeDefault = Vector2.one;
        /// <summary>
        /// Random jitter around a locked target's distance, and the launch angle range in degrees.
        /// Without a lock, mp_RangeDefault sets the range, random between x and y when they differ.
        /// </summary>
        [ProcessFieldType(mType.Projectile)]
        public float mp_RangeOffsetTarget;
        [ProcessFieldType(mType.Projectile)]
        public Vector2 mp_Angle = new Vector2(30, 30);
        /// <summary>
        /// Projectile runtime state: launch velocity, computed angle, parameter rate, range, path
        /// parameters and start position.
        /// </summary>
        float mp_Velocity;
        float mp_calAngle;
        float mp_factorTime;
        float mp_Range;
        float mp_PredictTime;
        float mp_CurrentTime;
        Vector3 mp_StartPos;

        /// <summary>
        /// Search settings, used only when ProcessType is Search.
        /// </summary>
        [ProcessFieldType(pType.Search, Header = "Search Param")]
        public sType SearchType;
        [ProcessFieldType(pType.Search)]
        public bool SearchFrontOnly;
        [ProcessFieldType(pType.Search)]
        public sOrderType SearchOrder;
        [ProcessFieldType(pType.Search)]
        public float SearchInterval;
        /// <summary>
        /// Accepted hits so far; OnHit events fire when it equals their onHitCount.
        /// </summary>
        public int Hitcount;
        /// <summary>
        /// Interval tracker for timer search, created in recEnable.
        /// </summary>
        public IntervalX SearchIntervalX;
        /// <summary>
        /// In timer search, resets Hitcount every interval. In OnEnter search, lets a collider that
        /// left be hit again.
        /// </summary>
        [ProcessFieldType(pType.Search)]
        public bool ResetHitCountEachInterval;
        /// <summary>
        /// Search window in seconds after StartTime, both ends inclusive; recEnable sets 0 and
        /// infinity for non-search processes.
        /// </summary>
        [ProcessFieldType(pType.Search)]
        public float SearchStart;
        [ProcessFieldType(pType.Search)]
        public float SearchEnd = 1000;
        /// <summary>
        /// Colliders already handled by LateTriggerEnter; every clone starts with an empty list.
        /// </summary>
        public List<Collider> SearchRecord = new List<Collider>();

        /// <summary>
        /// Collider settings used by AddCollider; None adds no collider.
        /// </summary>
        [ProcessFieldType(Header = "Collider Param")]
        public cType ColliderType;
        [ProcessFieldType(cType.Box)]
        public Vector3 boxCenter = Vector3.zero;
        [ProcessFieldType(cType.Box)]
        public Vector3 boxSize = Vector3.one;
        [ProcessFieldType(cType.Sphere)]
        public Vector3 sphereCenter = Vector3.zero;
        [ProcessFieldType(cType.Sphere)]
        public float sphereRadius = 0.5f;
        [ProcessFieldType(cType.Capsule)]
        public Vector3 capsuleCenter = Vector3.zero;
        [ProcessFieldType(cType.Capsule)]
        public float capsuleRadius = 0.5f;
        [ProcessFieldType(cType.Capsule)]
        public float capsuleHigh = 1f;
        [ProcessFieldType(cType.Capsule)]
        public capsuleDir capsuleDirection = capsuleDir.y_Axis;
        [ProcessFieldType(cType.Mesh)]
        public bool meshCovex;
        [ProcessFieldType(cType.Mesh)]
        public bool meshSmoothSphere;
        [ProcessFieldType(cType.Mesh)]
        public Mesh meshMesh;
        [ProcessFieldType((cType)(-1))]
        public simpleTag collisionTag;
        /// <summary>
        /// Last collider accepted by recTriggerEnter; castDamage sends its reaction message to this
        /// one.
        /// </summary>
        public Collider currentHitCollider;
        //runtime
        float curTime;

        /// <summary>
        /// The Events list is copied per clone, while EventDict is shared with the definition.
        /// </summary>
        public List<skillEvent> Events = new List<skillEvent>();
        public Dictionary<int, skillEvent> EventDict = new Dictionary<int, skillEvent>();

        //for GUI
        public Rect rect;
        /// <summary>
        /// Editor state: the type of the next new event, the id counter for events, node size and
        /// list selection.
        /// </summary>
        public skillEvent.eType newEventType;
        public int unq;
        public float Width = 155f;
        public float HighEvent = 25f;
        public bool hide;
        public int selectEventIndex;
        public int removeEventIndex;
        /// <summary>
        /// Labels built by calEventList.
        /// </summary>
        public string[] eventList = new string[1] {
			string.Empty};

        public skillProcess()
        {
        }

        /// <summary>
        /// Creates an empty process with an id and a 150 by 25 editor node at (x, y).
        /// </summary>
        public skillProcess(int id, float x, float y)
        {
            prcID = id;
            rect = new Rect(x, y, 150, 25);
        }

        /// <summary>
        /// Copy for one SkillObject. Value fields are copied; events get their own clones, each
        /// with copied actions; SearchRecord and the curve control points are new; EventDict still
        /// refers to the source's events.
        /// </summary>
        public skillProcess Clone()
        {
            var r = MemberwiseClone() as skillProcess;
            r.mc_P = new Vector3[4];
            r.Events = new List<skillEvent>();
            Events.ForEach(ev => r.Events.Add(ev.Clone()));
            r.EventDict = EventDict;
            r.SearchRecord = new List<Collider>();
            UpdateFx = null;
            FixedUpdateFx = null;
            LateUpdateFx = null;
            LateFixed = null;
            return r;
        }

        /// <summary>
        /// Prepares a clone for its SkillObject. SkillObject.recEnable passes this same instance as
        /// ProcessData, so hooks bound here act on this clone's fields. hitUnit is reset and charge
        /// applied first, because the movement set-up reads the charged speed.
        /// </summary>
        public void StartSkill(SkillSystem skillData, skillProcess ProcessData)
        {
            if (info != null)
                info.hitUnit = new List<Collider>();
            AdjChargeRate(info.ChargeRate);
            StartTime = Time.time;
            switch (ProcessType) {
                // The shared position tracking is subscribed first in both chains. Delegates run
                // in subscription order, so StartLPos and the position history exist before the
                // type-specific set-up and step run.
                case pType.Move:
                    StartFx += ProcessData.m_PreCal;
                    FixedUpdateFx += ProcessData.m_getPosRec;
                    switch (MoveType) {
                        case mType.Straight:
                            StartFx += ProcessData.ms_calPre;
                            FixedUpdateFx += ProcessData.ms_calFixed;
                            break;
                        case mType.Projectile:
                            StartFx += ProcessData.mp_calPre;
                            FixedUpdateFx += ProcessData.mp_calFixed;
                            break;
                        case mType.Curve:
                            StartFx += ProcessData.mc_calPre;
                            FixedUpdateFx += ProcessData.mc_calFixed;
                            break;
                    }
                    break;
            }
            // A Lunch process with a caster animation makes it the skill's current animation;
            // pending callAnimEvent coroutines compare against the serial set here. A living
            // monster owner plays it only when chkSrl matches its recorded act serial with this
            // skill's ActSerieal.
            if (ProcessType == pType.Lunch && casterAnimation != string.Empty) {
                skillData.CurrentAnim = casterAnimation;
                skillData.CurrentAnimSerial = Serial;
                if (info.OwnerType == UnitDirector.types.Monster) {
                    if (!info.OwnerDirector.isDead) {
                        if (SkillSystem.chkSrl(info.OwnerDirector.extendMon.monAnimation.skillSystemActSrl, info.ActSerieal.ToString())) {
                            info.OwnerDirector.extendMon.monAnimation.Atk(casterAnimation, skipPreAnim, false, info.ActSerieal.ToString(), Serial);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seconds since info.timestamp, the time the instance was created. Movement positions are
        /// computed from it, so a late spawn starts further along its path.
        /// </summary>
        float timeCalCurrent {
            get {
                if (debugSkillSystem) {
                    return Time.time - info.timestamp;
                } else {	
                    return Time.time - info.timestamp;
                }
            }
        }

        /// <summary>
        /// Records the start positions and seeds previous and current with the same value, so the
        /// first step has no displacement and m_calLookAt leaves the rotation alone.
        /// </summary>
        public void m_PreCal(GameObject obj)
        {
            StartLPos = obj.transform.localPosition;
            m_getPosLRec(obj.transform.position);

            StartWPos = obj.transform.position;
            m_getPosWRec(obj.transform.position);
        }

        public void m_getPosLRec(Vector3 posL)
        {
            posLPrev = posL;
            posLCurt = posL;
        }

        public void m_getPosWRec(Vector3 posW)
        {
            posWPrev = posW;
            posWCurt = posW;
        }

        /// <summary>
        /// Moves current to previous and reads the new positions. StartSkill adds it before the
        /// movement step in FixedUpdateFx, so the pair describes the last step's movement.
        /// </summary>
        public void m_getPosRec(GameObject obj)
        {
            posLPrev = posLCurt;
            posLCurt = obj.transform.localPosition;
            posWPrev = posWCurt;
            posWCurt = obj.transform.position;
        }

        /// <summary>
        /// Estimates speed from the last displacement over deltaTime. It overwrites posLPrev and
        /// posLCurt, which the curve overshoot also reads.
        /// </summary>
        public string m_debugSpeed(Transform tr)
        {
            posLPrev = posLCurt;
            posLCurt = tr.position;
            return ((posLPrev - posLCurt).magnitude / Time.deltaTime).ToString();
        }

        /// <summary>
        /// Zero displacement is skipped because LookRotation needs a non-zero direction.
        /// </summary>
        public void m_calLookAt(Transform tr)
        {
            if (posWCurt - posWPrev != Vector3.zero)
                tr.rotation = Quaternion.LookRotation(posWCurt - posWPrev, tr.up);
        }

        /// <summary>
        /// Moves toward the straight-line position for the elapsed time. The smoothing time ramps
        /// from 0 to 0.15 s over the first half second: Lerp(-0.1, 0.15, 2t) clamped at 0 is 0 up
        /// to t = 0.2, 0.075 at t = 0.35 and 0.15 from t = 0.5.
        /// </summary>
        public void ms_calFixed(GameObject obj)
        {
            TargetPos = ms_CalMove(timeCalCurrent);
            smoothFactor = Mathf.Max(Mathf.Lerp(-0.1f, 0.15f, timeCalCurrent * 2), 0f);
            obj.transform.localPosition = Vector3.SmoothDamp(obj.transform.localPosition, TargetPos, ref SmoothVeloctiy, smoothFactor, Mathf.Infinity, Time.fixedDeltaTime);
        }

        /// <summary>
        /// Straight-flight set-up. It seeds the SmoothDamp velocity and picks the flight direction:
        /// toward the locked target's center, the object's forward in parent space, or the parent's
        /// forward, the last two rotated by ms_BulletLocalRotation. It optionally faces that
        /// direction and takes the first step at once.
        /// </summary>
        public void ms_calPre(GameObject obj)
        {
            SmoothVeloctiy = ExMethode.DirectionWithVal(obj.transform.localPosition, ms_CalMove(Time.fixedDeltaTime)) * 10;
            if (moveToLockTarget && info.Target != null) {
                // The target direction is turned into parent space so it matches movement through
                // localPosition.
                if (obj.transform.parent != null)
                    BulletLocalDirection = obj.transform.parent.InverseTransformDirection(ExMethode.Direction(obj.transform.position, info.getTargetCenter()));
                else
                    BulletLocalDirection = ExMethode.Direction(obj.transform.position, info.getTargetCenter());
            } else if (ms_RelateLocalDirection) {
                //für Relationben Flug in Richtung des Parents
                BulletLocalDirection = VectorX.Rotate((obj.transform.parent.InverseTransformDirection(obj.transform.forward)), ms_BulletLocalRotation);
            } else {
                //für absoluten Flug
                BulletLocalDirection = VectorX.Rotate(Vector3.forward, ms_BulletLocalRotation);
            }
            if (isLookAt) {
                if (obj.transform.parent != null) {
                    obj.transform.rotation = Quaternion.LookRotation(obj.transform.parent.TransformDirection(BulletLocalDirection.normalized));
                } else {
                    obj.transform.rotation = Quaternion.LookRotation(BulletLocalDirection.normalized);
                }
            }
            ms_calFixed(obj);	
        }

        /// <summary>
        /// Position after time seconds under constant acceleration with clamped speed; the distance
        /// is the mean of start and current speed times time. Example: speed 2, acceleration 4,
        /// clamp 0..100 and time 0.5 give v = 4 and d = (2 + 4) × 0.5 × 0.5 = 1.5 along
        /// BulletLocalDirection.
        /// </summary>
        public Vector3 ms_CalMove(float time)
        {
            float v = Mathf.Clamp(speed + ms_Acceleration * time, ms_ClampSpeed.x, ms_ClampSpeed.y);
            float d = (speed + v) * time * 0.5f;
            return StartLPos + BulletLocalDirection * d;
        }

        /// <summary>
        /// Fills the control points around StartPos from the configured offsets, then samples the
        /// curve with t stepping by 0.02 below 1, about 50 points.
        /// </summary>
        public Vector3[] mc_SamplePath(Vector3 StartPos)
        {
            mc_P[0] = StartPos;
            mc_P[1] = StartPos + mc_startPosTan;
            mc_P[2] = StartPos + mc_targetPosTan;
            mc_P[3] = StartPos + mc_targetPos;
            List<Vector3> r = new List<Vector3>();
            for (float t = 0; t < 1.0f; t += 0.02f)
                r.Add(mc_calPos(t));
            return r.ToArray();
        }

        /// <summary>
        /// Cubic Bezier in Bernstein form. Example: t = 0.5 weighs the four points 0.125, 0.375,
        /// 0.375 and 0.125.
        /// </summary>
        public Vector3 mc_calPos(float t)
        {
            return (1.0f - t) * (1.0f - t) * (1.0f - t) * mc_P[0]
            + 3.0f * (1.0f - t) * (1.0f - t) * t * mc_P[1]
            + 3.0f * (1.0f - t) * t * t * mc_P[2]
            + t * t * t * mc_P[3];
        }

        /// <summary>
        /// Direction along the last hundredth of the curve, used to keep flying past the end.
        /// </summary>
        public Vector3 mc_calExceedDir()
        {
            return VectorX.Direction(mc_calPos(0.99f), mc_calPos(1f));
        }

        public float mc_calExceedSpeed(Vector3 current, Vector3 Prev)
        {
            return Vector3.Distance(current, Prev);
        }

        /// <summary>
        /// Approximates the curve length by chords between samples 0.1 apart in t; mc_calPre
        /// divides speed by it to get the parameter rate.
        /// </summary>
        public float mc_calLength()
        {
            float v = 0;
            for (float t = 0; t < 1; t += 0.1f)
                v += Vector3.Distance(mc_calPos(t), mc_calPos(t + 0.1f));
            return v;
        }
		
        /// <summary>
        /// Curve step. mc_PredictTime runs ahead at the parameter rate, and mc_curveBlend is damped
        /// toward it, which smooths small timing errors. Below 0.999 the object moves toward the
        /// curve point by at most speed × fixedDeltaTime per step. After that it keeps moving along
        /// mc_ExceedDir, with a step from MathX.Lerp between the last on-curve step and speed ×
        /// fixedDeltaTime.
        /// </summary>
        public void mc_calFixed(GameObject obj)
        {
            if (isLookAt) {
                m_calLookAt(obj.transform);
            }
            mc_PredictTime += Time.fixedDeltaTime * mc_factorTime;
            mc_CurrentTime = mc_curveBlend + Time.fixedDeltaTime * mc_factorTime;
            mc_curveBlend = Mathf.SmoothDamp(mc_CurrentTime, mc_PredictTime, ref SmoothTime, 0.15f, Mathf.Infinity, Time.fixedDeltaTime);
            if (mc_curveBlend < 0.999f) {
                obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition, mc_calPos(mc_curveBlend), speed * Time.fixedDeltaTime);
                mc_OutOfTarget = false;
            } else {
// The last on-curve step length is measured only on the first frame past the end.
if (!mc_OutOfTarget) {
                    mc_exceedSpeed = mc_calExceedSpeed(posLCurt, posLPrev);
                }
                obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition, obj.transform.localPosition +
                    mc_ExceedDir * MathX.Lerp(mc_exceedSpeed, speed * Time.fixedDeltaTime, Mathf.Clamp01(mc_curveBlend - 0.8f)), speed * Time.deltaTime);
                mc_OutOfTarget = true;
            }
        }

        /// <summary>
        /// Curve set-up. Example with defaults and no lock: mc_targetPos (0,0,3) and
        /// mc_targetPosTan (0,3,3) turn into an offset of (0,3,0), giving control points start,
        /// start+(0,3,0), start+(0,3,3) and start+(0,0,3). With a locked target the object needs a
        /// parent, because the target center is turned into parent space.
        /// </summary>
        public void mc_calPre(GameObject obj)
        {
            StartLPos = obj.transform.localPosition;
            mc_targetPosTan = mc_targetPosTan - mc_targetPos;
            Debug.Log(obj.transform.parent);
            if (moveToLockTarget && info.Target != null) {
                TargetPos = obj.transform.parent.InverseTransformPoint(info.getTargetCenter());
            } else
                TargetPos = obj.transform.localPosition + mc_targetPos;
            mc_P[0] = StartLPos;
            mc_P[1] = StartLPos + mc_startPosTan;
            mc_P[2] = TargetPos + mc_targetPosTan;
            mc_P[3] = TargetPos;
            mc_ExceedDir = mc_calExceedDir();
            // Parameter rate is speed divided by curve length. Example: speed 6 on a 3-unit curve
            // gives 2, so the curve takes about 0.5 s. mc_PredictTime starts at the elapsed time
            // times this rate, so a late object jumps ahead on the path.
            mc_factorTime = speed / mc_calLength();
            mc_PredictTime = Mathf.Max(timeCalCurrent * mc_factorTime, 0f);
            obj.transform.localPosition = mc_calPos(mc_curveBlend);
            m_PreCal(obj);
            m_getPosRec(obj);
            if (isLookAt) {
                obj.transform.rotation = Quaternion.LookRotation(VectorX.Direction(mc_calPos(0f), mc_calPos(0.01f)));
            }
            if (mc_PredictTime > 0.1f)
                Debug.Log("curve lag " + mc_PredictTime);
            else
                Debug.Log("pre " + mc_PredictTime + " time " + (1 / mc_factorTime));
        }

        /// <summary>
        /// Chord-length approximation of the projectile path, with samples 0.1 apart in t;
        /// mp_calPre divides speed by it.
        /// </summary>
        public float mp_calLength()
        {
            float v = 0f;
            for (float t = 0f; t < 1.0f; t += 0.1f)
                v += Vector3.Distance(VectorX.Projectile(mp_StartPos, TargetPos, mp_Range, mp_Angle.x, mp_Velocity, t, gravityForce) + mp_StartPos,
                    VectorX.Projectile(mp_StartPos, TargetPos, mp_Range, mp_Angle.x, mp_Velocity, t + 0.1f, gravityForce) + mp_StartPos);
            return v;
        }

        public void mp_calPos(float t, Transform tr)
        {
            tr.position = VectorX.Projectile(mp_StartPos, TargetPos, mp_Range, mp_Angle.x, mp_Velocity, t, gravityForce) + mp_StartPos;
        }

        /// <summary>
        /// Projectile step. The path parameter advances at mp_factorTime and is damped toward the
        /// value predicted from elapsed time with 0.3 s smoothing, then the world position is set
        /// directly.
        /// </summary>
        public void mp_calFixed(GameObject obj)
        {
            if (isLookAt) {
                m_calLookAt(obj.transform);
            }
            mp_CurrentTime += mp_factorTime * Time.deltaTime;
            mp_PredictTime = Mathf.Max(timeCalCurrent * mp_factorTime, 0f);
            mp_CurrentTime = Mathf.SmoothDamp(mp_CurrentTime, mp_PredictTime, ref SmoothTime, 0.3f, Mathf.Infinity, Time.deltaTime);
            mp_calPos(mp_CurrentTime, obj.transform);
        }

        /// <summary>
        /// Projectile set-up. It picks the launch angle, random between mp_Angle.x and y, clamped
        /// to 5..85 and stored back in x, then the range and target, then the launch velocity and
        /// the parameter rate.
        /// </summary>
        public void mp_calPre(GameObject obj)
        {
            mp_StartPos = obj.transform.position;
            if (mp_Angle.x != mp_Angle.y) {
                mp_Angle.x = Mathf.Clamp(UnityEngine.Random.Range(mp_Angle.x, mp_Angle.y), 5f, 85f);
            }

            if (moveToLockTarget && info.Target != null) {
                mp_Range = Vector3.Distance(obj.transform.position, info.getTargetCenter());
                // Random.Range with its bounds swapped still returns a value between them, so the
                // range is jittered by up to ±mp_RangeOffsetTarget and then kept at 0.5 or more.
                if (mp_RangeOffsetTarget > 0)
                    mp_Range += UnityEngine.Random.Range(mp_RangeOffsetTarget, -mp_RangeOffsetTarget);
                mp_Range = Mathf.Max(0.5f, mp_Range);
                TargetPos = info.Target.position;
                mp_Velocity = VectorX.ProjectileInitialVelocity(mp_StartPos, TargetPos, mp_Range, mp_Angle.x, out mp_calAngle, gravityForce);
                // If the velocity routine reports a steeper angle than requested, that angle is
                // kept, capped at 85 degrees.
                if (mp_calAngle > mp_Angle.x)
                    mp_Angle.x = mp_calAngle;
                mp_Angle.x = Mathf.Min(mp_Angle.x, 85f);
            } else {
                if (mp_RangeDefault.x != mp_RangeDefault.y) {
                    mp_Range = Mathf.Max(0.5f,
						UnityEngine.Random.Range(mp_RangeDefault.x, mp_RangeDefault.y));
                } else {
                    mp_Range = Mathf.Max(0.5f, mp_RangeDefault.x);
                }

                // Without a lock, the target lies mp_Range ahead along the object's forward.
                TargetPos = obj.transform.position + obj.transform.forward * mp_Range;
                mp_Velocity = VectorX.ProjectileInitialVelocity(mp_StartPos, TargetPos, mp_Range, mp_Angle.x, out mp_calAngle, gravityForce);
            }
            mp_factorTime = speed / mp_calLength();
        }

        /// <summary>
        /// Example: StartTime 10, SearchStart 0.2 and SearchEnd 1 accept Time.time from 10.2 to 11
        /// inclusive. The elapsed time is also stored in curTime.
        /// </summary>
        public bool calSearchTime()
        {
            curTime = Time.time - StartTime;
            if (curTime >= SearchStart && curTime <= SearchEnd)
                return true;
            return false;
        }

        /// <summary>
        /// Editor layout: event rows start 37.5 below the node top and step by HighEvent. Example:
        /// two events with HighEvent 25 sit at 37.5 and 62.5, and the node grows to 25 + 3 × 25 =
        /// 100.
        /// </summary>
        public void calRec()
        {
            rect.width = Width;
            rect.height = 25;

            float OffsetHigh = rect.height + 12.5f;
            Events.ForEach(e => {
                e.EventOffset = new Vector2(Width, OffsetHigh);
                OffsetHigh += HighEvent; 
            });
            rect.height += (Events.Count + 1) * HighEvent;
        }

        /// <summary>
        /// Popup labels in the form "id name (type) Action count".
        /// </summary>
        public void calEventList()
        {
            eventList = new string[Events.Count];
            for (int i = 0; i < Events.Count; i++) {
                eventList[i] = Events[i].evtID + " " + Events[i].name + " (" + Events[i].EventType + ") Action " + Events[i].Actions.Count;
            }
        }

        /// <summary>
        /// Adds a trigger collider of the chosen shape and, unless one exists, a Rigidbody without
        /// gravity and with all movement frozen, so trigger events occur while the skill code moves
        /// the object through its transform. The object goes on the Damage layer.
        /// </summary>
        public void AddCollider(GameObject g)
        {
            switch (ColliderType) {
                case cType.Box:
                    BoxCollider tb = g.AddComponent<BoxCollider>();
                    tb.isTrigger = true;
                    tb.center = boxCenter;
                    tb.size = boxSize;
                    break;
                case cType.Sphere:
                    SphereCollider ts = g.AddComponent<SphereCollider>();
                    ts.isTrigger = true;
                    ts.center = sphereCenter;
                    ts.radius = sphereRadius;
                    break;
                case cType.Capsule:
                    CapsuleCollider tc = g.AddComponent<CapsuleCollider>();
                    tc.isTrigger = true;
                    tc.center = capsuleCenter;
                    tc.radius = capsuleRadius;
                    tc.height = capsuleHigh;
                    tc.direction = (int)capsuleDirection;
                    break;
                case cType.Mesh:
                    MeshCollider tm = g.AddComponent<MeshCollider>();
                    tm.isTrigger = true;
                    tm.convex = meshCovex;
                    tm.sharedMesh = meshMesh;
                    break;
            }
            if (g.GetComponent<Rigidbody>()) {
                //already have
            } else {
                Rigidbody t = g.AddComponent<Rigidbody>();
                t.useGravity = false;
                t.constraints = (
					RigidbodyConstraints.FreezePositionX |
					RigidbodyConstraints.FreezePositionY |
					RigidbodyConstraints.FreezePositionZ |
					RigidbodyConstraints.FreezeRotationY |
					RigidbodyConstraints.FreezeRotationZ |
					RigidbodyConstraints.FreezeRotationX);
            }
            g.layer = LayerMask.NameToLayer("Damage");
        }

        /// <summary>
        /// Destroys one Collider on the object, the first that GetComponent finds.
        /// </summary>
        public void RemoveCollider(GameObject g)
        {
            Destroy(g.GetComponent<Collider>());
        }

        /// <summary>
        /// Starts every event of the given type, in list order.
        /// </summary>
        public void EventCall(SkillRootObject skillRoot, SkillObject skillObj, skillEvent.eType EventType)
        {
            Events.ForEach(e => {
                if (e.EventType == EventType)
                    e.StartEvent(skillRoot, skillObj);
            });
        }

        /// <summary>
        /// Same as above, but only for events the filter accepts; callers pass onHitCount tests.
        /// </summary>
        public void EventCall(SkillRootObject skillRoot, SkillObject skillObj, skillEvent.eType EventType, Func<skillEvent, bool> fx)
        {
            for (int i = 0; i < Events.Count; i++) {
                if (Events[i].EventType == EventType && fx(Events[i]))
                    Events[i].StartEvent(skillRoot, skillObj);
            }
        }

        public List<skillEvent> getEvent(skillEvent.eType E)
        {
            List<skillEvent> res = new List<skillEvent>();
            Events.ForEach(ev => { if (ev.EventType == E) res.Add(ev); });
            return res;
        }

        /// <summary>
        /// Decides whether a collider counts for this process. The owner's own collider passes only
        /// when the bit tested first is set in collisionTag. Other colliders pass on a set flag:
        /// Allie accepts the owner's side (Player and Character tags for a Player owner, Monster
        /// and Creature for a Monster owner), Enemy the other side (only ChaDirector.main for a
        /// Monster owner), and two further bits accept the Prop and Land tags.
        /// </summary>
        public bool calTag(UnitDirector ownerDir, Collider hit)
        {
            if (ownerDir.transform == hit.transform) {
                //if the same body
                if ((collisionTag & (simpleTag)16) == (simpleTag)16) {
                    return true;
                }
            } else {
                if ((collisionTag & simpleTag.Allie) == simpleTag.Allie) {
                    if (ownerDir.unitType == UnitDirector.types.Player) {
                        if (hit.CompareTag("Player") || hit.CompareTag("Character")) {
                            return true;
                        }
                    } else if (ownerDir.unitType == UnitDirector.types.Monster) {
                        if (hit.CompareTag("Monster") || hit.CompareTag("Creature"))
                            return true;
                    }
                }
                if ((collisionTag & simpleTag.Enemy) == simpleTag.Enemy) {
                    if (ownerDir.unitType == UnitDirector.types.Player) {
                        if (hit.CompareTag("Monster") || hit.CompareTag("Creature")) {
                            return true;
                        }
                    } else if (ownerDir.unitType == UnitDirector.types.Monster) {
                        if (ChaDirector.main != null && hit.transform == ChaDirector.main.transform)
                            return true;
                    }
                }
                if ((collisionTag & simpleTag.land) == simpleTag.land) {
                    if (hit.CompareTag("Prop")) {
                        return true;
                    }
                }
                if ((collisionTag & (simpleTag)8) == (simpleTag)8) {
                    if (hit.CompareTag("Land")) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when both directors exist and share a team.
        /// </summary>
        public bool calSameTeam(UnitDirector ownerDir, UnitDirector targetDir)
        {
            if (ownerDir != null && targetDir != null)
                if (ownerDir.team == targetDir.team)
                    return true;
            return false;
        }

        /// <summary>
        /// Rebuilds the event lookup and each event's action lookup; a repeated evtID or actID
        /// makes Dictionary.Add throw.
        /// </summary>
        public void calEventDict()
        {
            EventDict = new Dictionary<int, skillEvent>();
            Events.ForEach(e => {
                EventDict.Add(e.evtID, e);
                e.calActionDict();
            });
        }

        /// <summary>
        /// Removes the selected event, refreshes the labels and resets the selection; EventDict
        /// changes only when calEventDict runs.
        /// </summary>
        public void removeEvent()
        {
            Events.RemoveAt(removeEventIndex);
            calEventList();
            selectEventIndex = 0;
        }

        /// <summary>
        /// A new event takes unq as its id, and unq then grows.
        /// </summary>
        public void addEvent()
        {
            Debug.Log(newEventType + " " + prcID + " " + unq);
            Events.Add(new skillEvent(newEventType, prcID, unq));
            calEventList();
            unq++;
        }

        /// <summary>
        /// OnInterrupt events fire. Actions of every other event are marked interrupted, so
        /// StartAction skips them when Interrupt_Stop is set.
        /// </summary>
        public void Interrupt(SkillRootObject skillRoot, SkillObject skillObj)
        {
            Events.ForEach(ev => {
                if (ev.EventType == skillEvent.eType.OnInterrupt)
                    ev.StartEvent(skillRoot, skillObj);
                else {
                    ev.Actions.ForEach(act => {
                        act.Interrupt();
                    });
                }
            });
        }
		
        /// <summary>
        /// Tells spawned objects that have a skillOnEndAction component that the action ended.
        /// </summary>
        public void EndAction()
        {
            Events.ForEach(ev => {
                ev.Actions.ForEach(act => {
                    if (act.objInScn != null && act.objInScn.GetComponent<skillOnEndAction>()) {
                        act.objInScn.GetComponent<skillOnEndAction>().EndUnitAction();
                    }
                });
            });
        }

        /// <summary>
        /// Blends each charged value from its base toward its max by cr, and Mathf.Lerp clamps cr
        /// to 0..1. Example: LifeTime 2, LifeTimeMax 6 and cr 0.5 give 4; onHitCount 1 toward 3
        /// gives 2 after rounding. The base value is overwritten, so each clone applies this once,
        /// from StartSkill.
        /// </summary>
        public void AdjChargeRate(float cr)
        {
            if (haveChargeRate) {
                LifeTime = Mathf.Lerp(LifeTime, LifeTimeMax, cr);
                switch (ProcessType) {
                    case pType.Lunch:
                        AnimationMoveSpeed = Mathf.Lerp(AnimationMoveSpeed, AnimationMoveSpeedMax, cr);
                        break;
                    case pType.Move:
                        speed = Mathf.Lerp(speed, speedMax, cr);
                        switch (MoveType) {
                            case mType.Straight:
                                ms_Acceleration = Mathf.Lerp(ms_Acceleration, ms_AccelerationMax, cr);
                                break;
                        }
                        break;
                    case pType.Search:
                        break;
                }
                Events.ForEach(ev => {
                    switch (ev.EventType) {
                        case skillEvent.eType.OnHit:
                            ev.onHitCount = Mathf.RoundToInt(Mathf.Lerp(ev.onHitCount, ev.onHitCountMax, cr));
                            break;
                        case skillEvent.eType.OnTime:
                            ev.time = Mathf.Lerp(ev.time, ev.timeMax, cr);
                            break;
                        case skillEvent.eType.OnTimeInterval:
                            ev.startTime = Mathf.Lerp(ev.startTime, ev.startTimeMax, cr);
                            ev.endTime = Mathf.Lerp(ev.endTime, ev.endTimeMax, cr);
                            ev.intervalTime = Mathf.Lerp(ev.intervalTime, ev.intervalTimeMax, cr);
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Lists the callObj prefabs of all actions, nulls included, for ReloadObjList, and warns
        /// about fade settings that chkFadeError rejects.
        /// </summary>
        public List<GameObject> FindAllObj()
        {
            List<GameObject> objList = new List<GameObject>();
            Events.ForEach(ev => {
                ev.Actions.ForEach(act => {
                    if (act.ActionType == skillAction.aType.callObj) {
                        objList.Add(act.callObj);
                        if (act.chkFadeError())
                            Debug.LogWarning("Fade Eror @ prc " + prcID + ", ev " + ev.evtID + ", act " + act.actID);
                    }
                });
            });
            return objList;
        }

        /// <summary>
        /// Removes ObjectPoolSaveChild first, then destroys each spawned object.
        /// </summary>
        public void DestroyAllObjInScn()
        {
            Events.ForEach(ev => {
                ev.Actions.ForEach(act => {
                    if (act.ActionType == skillAction.aType.callObj && act.objInScn != null) {
                        if (act.objInScn.GetComponent<ObjectPoolSaveChild>()) {
                            MonoBehaviour.Destroy(act.objInScn.GetComponent<ObjectPoolSaveChild>());
                        }
                        MonoBehaviour.Destroy(act.objInScn);
                    }
                });
            });
        }

        /// <summary>
        /// Re-stamps every event and action with this process's id, and each action with its
        /// event's id, after ids change.
        /// </summary>
        public void ReFixPrcID()
        {
            Events.ForEach(ev => {
                ev.prcID = prcID;
                ev.Actions.ForEach(act => {
                    act.prcID = prcID;
                    act.evtID = ev.evtID;
                });
            });
        }
    }

    /// <summary>
    /// Marks a process field for the editor. showType records which constructor was used: 0
    /// general, 1 by process type, 2 by collider type, 3 by process type with a named sub field and
    /// value, and 4 by move type, which also sets Move as the process type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class ProcessFieldTypeAttribute : Attribute
    {
        public int showType;
        public int subData = -10;
        public skillProcess.pType AtbType;
        public skillProcess.cType cType;
        public skillProcess.mType mType;
        public string subDataName;
        public string Header = string.Empty;
        public bool CurveEditor;
        public bool isCharge;

        public ProcessFieldTypeAttribute()
        {
            showType = 0;
        }

        public ProcessFieldTypeAttribute(skillProcess.pType pType)
        {
            AtbType = pType;
            showType = 1;
        }

        public ProcessFieldTypeAttribute(skillProcess.cType cType)
        {
            this.cType = cType;
            showType = 2;
        }

        public ProcessFieldTypeAttribute(skillProcess.pType pType, string fieldName, int subData)
        {
            AtbType = pType;
            showType = 3;
            subDataName = fieldName;
            this.subData = subData;
        }

        public ProcessFieldTypeAttribute(skillProcess.mType mType)
        {
            AtbType = skillProcess.pType.Move;
            this.mType = mType;
            showType = 4;
        }
    }

    /// <summary>
    /// One trigger of a process. Its type decides whether recEnable, the trigger code or EventCall
    /// starts it, and StartEvent runs its actions in order. The OnHit and timing fields are
    /// per-type settings with charge maxima.
    /// </summary>
    [System.Serializable]
    public class skillEvent
    {
        /// <summary>
        /// Values are grouped by tens; StartAction tests 30..39 for the hit types.
        /// </summary>
        public enum eType
        {
            OnEnable = 10,
            OnDisable = 11,
            OnTime = 20,
            OnTimeInterval = 21,
            OnHit = 30,
            OnAnyHit = 31,
            OnPreAnim = 40,
            OnPosAnim = 41,
            OnEndAnim = 42,
            OnInterrupt = 100
        }

        public int prcID;
        public int evtID;
        public string name;
        public eType EventType;
        [EventFieldType(eType.OnHit)]
        public int onHitCount;
        [EventFieldType(eType.OnHit, isCharge = true)]
        public int onHitCountMax;
        [EventFieldType(eType.OnTime)]
        public float time;
        [EventFieldType(eType.OnTime, isCharge = true)]
        public float timeMax;
        [EventFieldType(eType.OnTimeInterval)]
        public float startTime;
        [EventFieldType(eType.OnTimeInterval, isCharge = true)]
        public float startTimeMax;
        [EventFieldType(eType.OnTimeInterval)]
        public float endTime;
        [EventFieldType(eType.OnTimeInterval, isCharge = true)]
        public float endTimeMax;
        [EventFieldType(eType.OnTimeInterval)]
        public float intervalTime;
        [EventFieldType(eType.OnTimeInterval, isCharge = true)]
        public float intervalTimeMax;

        /// <summary>
        /// calActionDict builds ActionDict, which clones share; Actions is copied per clone.
        /// </summary>
        public Dictionary<int, skillAction> ActionDict = new Dictionary<int, skillAction>();
        public List<skillAction> Actions = new List<skillAction>();
        /// <summary>
        /// Process id for the next addAction call; it is used once, then reset to -1.
        /// </summary>
        public int addProcessID = -1;

        //for GUI
        public Vector2 EventOffset;
        public bool hide;
        public int unq;
        public skillAction.aType nActionType;
        public int removeActionIndex;

        public skillEvent(eType EventType, int prcID, int evtID)
        {
            this.prcID = prcID;
            this.evtID = evtID;
            this.EventType = EventType;
        }

        public skillEvent()
        {
        }

        public void StartEvent(SkillRootObject skillRoot, SkillObject skillObj)
        {
            for (int i = 0; i < Actions.Count; i++) {
                Actions[i].StartAction(skillRoot, skillObj);
            }
        }

        /// <summary>
        /// Clone with copied actions. ActionDict still maps to the source's actions, so lookups
        /// through it, as in CreateSkillProcess, return those and not the copies in r.Actions.
        /// </summary>
        public skillEvent Clone()
        {
            var r = MemberwiseClone() as skillEvent;
            r.Actions = new List<skillAction>();
            r.ActionDict = ActionDict;
            Actions.ForEach(act => r.Actions.Add(act.Clone()));
            return r;
        }

        /// <summary>
        /// A repeated actID makes Dictionary.Add throw.
        /// </summary>
        public void calActionDict()
        {
            ActionDict = new Dictionary<int, skillAction>();
            Actions.ForEach(act => ActionDict.Add(act.actID, act));
        }

        public void removeAction()
        {
            Actions.RemoveAt(removeActionIndex);
        }

        /// <summary>
        /// A new action takes unq as its id; a pending addProcessID makes it call that process.
        /// </summary>
        public void addAction()
        {
            Actions.Add(new skillAction(prcID, evtID, unq, nActionType));
            if (addProcessID > -1) {
                Actions[Actions.Count - 1].callProcessID = addProcessID;
                addProcessID = -1;
            }
            unq++;
        }

        public void addAction(int callPrcID)
        {
            Actions.Add(new skillAction(prcID, evtID, unq, callPrcID));
            unq++;
        }
    }

    /// <summary>
    /// Marks an event field with the event type it belongs to; isCharge marks the max counterpart.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class EventFieldTypeAttribute : Attribute
    {
        public skillEvent.eType AtbType;
        public bool isCharge;
        public bool isMultiEnumVal;

        public EventFieldTypeAttribute(skillEvent.eType nType)
        {
            AtbType = nType;
        }
    }

    /// <summary>
    /// One step run by an event: spawn a process, pooled object or sound, destroy the process
    /// object, send damage or animation messages, tint the owner or stop movement. Spawned objects
    /// are placed from the offset fields and stored in objInScn, where interruption and clean-up
    /// can reach them.
    /// </summary>
    [System.Serializable]
    public class skillAction
    {
        public enum aType
        {
            callObj,
            callSfx,
            callProcess,
            destroySelf,
            castDamage,
            StopCall,
            SendMsgPosAct,
            SendMsgEndAct,
            ChangeOwnerTint,
            stopMove
        }

        /// <summary>
        /// Where a spawned object is parented (parent) or measured from (offsetType). Both use the
        /// same numbers, which getRefObj maps to transforms.
        /// </summary>
        public enum parent
        {
            world = -1,
            ProcessRoot = 0,
            thisProcess = 1,
            owner = 2,
            ownerBone = 3,
            hitObj = 4,
            hitObjBone = 5
        }


        public enum offsetType
        {
            world = -1,
            ProcessRoot = 0,
            thisProcess = 1,
            owner = 2,
            ownerBone = 3,
            hitObj = 4,
            hitObjBone = 5
        }

        /// <summary>
        /// RelativeRotation applies offSetRotation in the Relative node's space, RootRotation in
        /// the skill root's space.
        /// </summary>
        public enum offsetRotationTypes
        {
            RelativeRotation = 0,
            RootRotation = 1
        }

        public skillAction(int prcID, int evtID, int actID, aType Type)
        {
            this.actID = actID;
            this.evtID = evtID;
            this.prcID = prcID;
            ActionType = Type;
        }

        public skillAction(int prcID, int evtID, int actID, int callPrcID)
        {
            this.actID = actID;
            this.evtID = evtID;
            this.prcID = prcID;
            ActionType = aType.callProcess;
            callProcessID = callPrcID;
        }

        public skillAction(int prcID, int evtID, int actID, UnityEngine.GameObject obj)
        {
            this.actID = actID;
            this.evtID = evtID;
            this.prcID = prcID;
            ActionType = aType.callObj;
            callObj = obj;
        }

        public skillAction()
        {
        }

        /// <summary>
        /// Runs unless the action was interrupted while Interrupt_Stop is set. The switch creates
        /// or acts, and anything spawned is then placed by the offset block below.
        /// </summary>
        public void StartAction(SkillRootObject SkillRoot, SkillObject skillObj)
        {
            if (!interrupt_Current || !Interrupt_Stop) {
                GameObject objCallFromThis = null;
                switch (ActionType) {
                    // The called process is spawned under the ParentNode transform with the
                    // current process's info.
                    case aType.callProcess:
                        int type = (int)SkillRoot.skillData.AllProcessDict[prcID].EventDict[evtID].EventType;
                        if (type >= 30 && type < 40) {
                            objCallFromThis = fxCallProcess(callProcessID, skillObj.ProcessData.info
                                , SkillRoot.skillData, SkillRoot, getRefObj((int)ParentNode, SkillRoot, skillObj));
                        } else {
                            objCallFromThis = fxCallProcess(callProcessID, skillObj.ProcessData.info
                                , SkillRoot.skillData, SkillRoot, getRefObj((int)ParentNode, SkillRoot, skillObj));
                        }
                        break;
                    // A temporary object is placed with the offsets, so the pooled object can be
                    // taken at that pose. Fade and trigger links are set, then the temporary
                    // object is destroyed.
                    case aType.callObj:
                        GameObject objTemp = new GameObject();
                        calCallObj(SkillRoot, skillObj, ref objTemp);
                        objCallFromThis = fxCallObject(skillObj, objTemp);
                        SkillObjFade objAppear = objCallFromThis.GetComponent<SkillObjFade>();
                        if (objAppear == null) {
                            objAppear = objCallFromThis.AddComponent<SkillObjFade>();
                        }
                        objAppear.GetRenderer();
                        if (debugSkillSystem)
                            objAppear.debugObj();
                        objAppear.StartFade(ObjFadeIn, ObjFadeOut);

                        SkillObjTrig objTrig = objCallFromThis.GetComponent<SkillObjTrig>();
                        if (objTrig != null)
                            objTrig.skillObj = skillObj;
                        MonoBehaviour.Destroy(objTemp);
                        break;
                    // The sound object is launched at tempCallPos and moved into place by the
                    // offset block.
                    case aType.callSfx:
                        objCallFromThis = fxCallSfx();
                        SkillObjFade objVar = objCallFromThis.GetComponent<SkillObjFade>();
                        if (objVar == null) {
                            objVar = objCallFromThis.AddComponent<SkillObjFade>();
                        }
                        objVar.GetAudio(objCallFromThis.GetComponent<AudioSource>());
                        objVar.StartFade(sfxFadeIn, sfxFadeOut);
                        break;
                    // Extensions hear onDestroy first. Deactivation stops the object's callbacks
                    // and coroutines at once, and the Destroy follows 10 s later.
                    case aType.destroySelf:
                        sendExtObjMsg(SkillObjExtFx.Ev.onDestroy, skillObj);
                        skillObj.gameObject.SetActive(false);
                        MonoBehaviour.Destroy(skillObj.gameObject, 10f);
                        break;
                    // For timer search, damage is sent only while currentHitCollider is still in
                    // hitUnit, which recTriggerExit updates; other processes always send it.
                    case aType.castDamage:
                        if (skillObj.ProcessData.ProcessType == skillProcess.pType.Search && skillObj.ProcessData.SearchType == skillProcess.sType.Timmer) {
                            if (skillObj.ProcessData.info.hitUnit.Contains(skillObj.ProcessData.currentHitCollider))
                                castDamage(skillObj);
                        } else
                            castDamage(skillObj);
                        sendExtObjMsg(SkillObjExtFx.Ev.onCastDamage, skillObj);
                        break;
                    case aType.SendMsgPosAct:
                        SkillRoot.skillData.info.OwnerNode.SendMessage("recSkillSysAtkPos", skillObj.ProcessData.info.ActSerieal + "#" + skillObj.ProcessData.Serial);
                        break;
                    case aType.SendMsgEndAct:
                        SkillRoot.skillData.info.OwnerNode.SendMessage("recSkillSysAtkEnd", skillObj.ProcessData.info.ActSerieal + "#" + skillObj.ProcessData.Serial);
                        break;
                    // Tints whichever of the character and monster extensions the owner has.
                    case aType.ChangeOwnerTint:	
                        if (SkillRoot.skillData.info.OwnerDirector.extendCha != null) {
                            SkillRoot.skillData.info.OwnerDirector.extendCha.chaEffect.efxAuraTint(new EffectAuraTint.Data(tintColor, tintSpeed, tintDelay));
                        }
                        if (SkillRoot.skillData.info.OwnerDirector.extendMon != null) {
                            SkillRoot.skillData.info.OwnerDirector.extendMon.monEffect.efxAuraTint(new EffectAuraTint.Data(tintColor, tintSpeed, tintDelay));
                        }
                        break;
                    // Clearing FixedUpdateFx drops every fixed-step hook, including the movement
                    // steps, position tracking and a timer search's SearchIntervalFx.
                    case aType.stopMove:
                        skillObj.ProcessData.FixedUpdateFx = null;
                        sendExtObjMsg(SkillObjExtFx.Ev.onStopMove, skillObj);
                        break;
                }
                // Placement: parent under the Relative node, start at its origin, optionally snap
                // height through Yto0, add the position offset and scale, set rotation in the
                // chosen space, then reparent to ParentNode. Setting transform.parent keeps the
                // world pose, so each reparent changes only which node the object follows.
                if (objCallFromThis != null) {
				    //Adjust Offset
                    refObjPra = getRefObj((int)ParentNode, SkillRoot, skillObj);
                    refObjRel = getRefObj((int)Relative, SkillRoot, skillObj);
                    objCallFromThis.transform.parent = refObjRel;
                    objCallFromThis.transform.localPosition = Vector3.zero;
                    if (snapGround)
                        objCallFromThis.transform.position = objCallFromThis.transform.position.Yto0();
                    objCallFromThis.transform.localPosition += offSetPosition;
                    objCallFromThis.transform.localScale = offSetScale;
                    if (RotationRelative == offsetRotationTypes.RelativeRotation) {
                        objCallFromThis.transform.localEulerAngles = offSetRotation;
                    } else {
                        // Parenting briefly under the skill root makes localEulerAngles mean
                        // root-space angles; returning to refObjRel keeps that world rotation.
                        objCallFromThis.transform.parent = getRefObj(0, SkillRoot, skillObj);
                        objCallFromThis.transform.localEulerAngles = offSetRotation;
                        objCallFromThis.transform.parent = refObjRel;
                    }
                    objCallFromThis.transform.parent = refObjPra;

                    // A pooled object parented somewhere other than the effect root is registered
                    // with that parent's ObjectPoolSaveChild, together with each Behaviour's
                    // enabled state. Entries for destroyed objects or for behaviours no longer
                    // directly under the parent are dropped.
                    if (ActionType == aType.callObj) {
                        if (refObjPra != null && refObjPra != ClientManager.EffectRoot) {
                            ObjectPoolSaveChild ObjSv = refObjPra.gameObject.GetComponent<ObjectPoolSaveChild>();
                            ObjectPoolMember objMem = objCallFromThis.GetComponent<ObjectPoolMember>();
                            if (ObjSv == null)
                                ObjSv = refObjPra.gameObject.AddComponent<ObjectPoolSaveChild>(); 
                            if (objMem != null)
                                if (!ObjSv.Child.Contains(objMem)) {
                                    ObjSv.Child.Add(objMem);
                                    ObjSv.Child.RemoveAll(c => c == null);
                                }
                            objCallFromThis.GetComponents<Behaviour>().ForEach_(behave => {
                                if (behave.GetType() != typeof(Transform))
                                    if (!ObjSv.ChildBehavEnabled.ContainsKey(behave)) {
                                        ObjSv.ChildBehavEnabled.Add(behave, behave.enabled);
                                    }
                            });
                            ObjSv.ChildBehavEnabled.RemoveAll((k, v) => {
                                if (k == null)
                                    return true;
                                if (k.transform.parent != ObjSv.transform) {
                                    return true;
                                }
                                return false;
                            });
                        }
                        // Interrupt, EndAction and DestroyAllObjInScn reach the spawned object
                        // through objInScn; each clone of the action keeps its own.
                        objInScn = objCallFromThis;
                    } else if (ActionType == aType.callSfx) {
                        objInScn = objCallFromThis;
                    }
                    // SkillObjExtFx components join the process object's objExt list and receive
                    // sendExtObjMsg events.
                    if (objCallFromThis.GetComponent<SkillObjExtFx>()) {
                        skillObj.objExt.Add(objCallFromThis.GetComponent<SkillObjExtFx>());
                    }
                }
            }
        }

        /// <summary>
        /// Same placement as in StartAction, applied to a temporary object to find the spawn pose.
        /// </summary>
        public void calCallObj(SkillRootObject SkillRoot, SkillObject skillObj, ref GameObject actObj)
        {
            refObjPra = getRefObj((int)ParentNode, SkillRoot, skillObj);
            refObjRel = getRefObj((int)Relative, SkillRoot, skillObj);
            actObj.transform.parent = refObjRel;
            actObj.transform.localPosition = Vector3.zero;
            if (snapGround)
                actObj.transform.position = actObj.transform.position.Yto0();
            actObj.transform.localPosition += offSetPosition;
            actObj.transform.localScale = offSetScale;
            if (RotationRelative == offsetRotationTypes.RelativeRotation) {
                actObj.transform.localEulerAngles = offSetRotation;
            } else {
                actObj.transform.parent = getRefObj(0, SkillRoot, skillObj);
                actObj.transform.localEulerAngles = offSetRotation;
                actObj.transform.parent = refObjRel;
            }
            actObj.transform.parent = refObjPra;
        }

        public void setObjTr(ref GameObject actObj, GameObject tempObj)
        {
            actObj.transform.position = tempObj.transform.position;
            actObj.transform.rotation = tempObj.transform.rotation;
            actObj.transform.parent = tempObj.transform.parent;
        }

        /// <summary>
        /// Sends the reaction to currentHitCollider: the Prop and Land tags get recReaction_Prop,
        /// everything else recReaction_Unit. A receiver without the method is ignored.
        /// </summary>
        public void castDamage(SkillObject skillObj)
        {
            if (skillObj.ProcessData.currentHitCollider.CompareTag("Prop") ||
                skillObj.ProcessData.currentHitCollider.CompareTag("Land"))
                skillObj.ProcessData.currentHitCollider.SendMessage("recReaction_Prop",
                    new Action.ReactionInfo(skillObj.ProcessData.info.ActSerieal, skillObj.ProcessData.info.OwnerNode,
                        skillObj.transform, skillObj.ProcessData.currentHitCollider.transform, true, calDirFromOwner, overideActID), SendMessageOptions.DontRequireReceiver);
            else
                skillObj.ProcessData.currentHitCollider.SendMessage("recReaction_Unit",
                    new Action.ReactionInfo(skillObj.ProcessData.info.ActSerieal, skillObj.ProcessData.info.OwnerNode,
                        skillObj.transform, skillObj.ProcessData.currentHitCollider.transform, true, calDirFromOwner, overideActID), SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Spawns a process object whose Serial joins this action's ids, a per-root count of
        /// earlier calls from this action, and the called id. Example: the third call of action 2
        /// in event 0 of process 1 to process 5 gives "1_0_2_2_5". The SkillInfo clone gets the
        /// current time as timestamp; SkillObject.Start runs on a later frame.
        /// </summary>
        public GameObject fxCallProcess(int ID, SkillInfo info, SkillSystem SkillSystem, SkillRootObject SkillRoot, Transform ParentNode)
        {
            GameObject r = new GameObject("Process" + ID);
            r.transform.parent = ParentNode;
            SkillObject ObjTrigger = r.AddComponent<SkillObject>();
            ObjTrigger.skillRoot = SkillRoot;
            ObjTrigger.ProcessData = SkillSystem.AllProcessDict[ID].Clone();
            string unqSrl = prcID + "_" + evtID + "_" + actID;
            if (!SkillRoot.skillUnqAction.ContainsKey(unqSrl))
                SkillRoot.skillUnqAction.Add(unqSrl, 0);
            callUnq = SkillRoot.skillUnqAction[unqSrl];
            ObjTrigger.ProcessData.Serial = unqSrl + "_" + callUnq + "_" + ID;
            SkillRoot.skillUnqAction[unqSrl]++;
            SkillInfo inf = info.Clone();
            inf.timestamp = Time.time;
            ObjTrigger.ProcessData.info = inf;
            return r;
        }
		
        public void fxCallProcessSync(SkillInfo info, int ID, Vector3 pos, Vector3 rot, string srcSerial)
        {
            string newSrl = prcID + "_" + evtID + "_" + actID + "_" + callUnq + "_" + ID;
            string t = string.Empty;
            UnitDirector ud = null;
            if (info.Target != null) {
                ud = info.Target.GetComponent<UnitDirector>();
            }
            if (ud != null) {
                if (ud.extendMon) {
                    t = "M" + ud.uniqueId;
                } else if (ud.extendCha) {
                    t = "P" + ud.uniqueId;
                }
            }
        }

        /// <summary>
        /// Spawns the called process under ParentNode, then puts it at the synced world position
        /// and Euler rotation; setting the parent again keeps that pose.
        /// </summary>
        public GameObject fxCallProcessSync(int ID, SkillInfo info, SkillSystem SkillSystem, SkillRootObject SkillRoot, SkillObject SkillObj, Vector3 pos, Vector3 rot)
        {
            GameObject r = fxCallProcess(ID, info, SkillSystem, SkillRoot, getRefObj((int)ParentNode, SkillRoot, SkillObj));
            r.transform.position = pos;
            r.transform.rotation = Quaternion.Euler(rot);
            r.transform.parent = getRefObj((int)ParentNode, SkillRoot, SkillObj);
            return r;
        }

        public GameObject fxCallSfx()
        {
            return AudioSFXLaunch.launchSFX(tempCallPos, Level.parentGroup_Sfx, callSfx, 1f, true, minDistance, maxDistance);
        }

        /// <summary>
        /// Picks the surface variant for the owner's surface when the prefab has an
        /// EffectSurfaceLoader, and creates a pool of 10 for a prefab on first use. It then asks
        /// UseObj for an object at refObj's pose with ObjLifeTime. A failing UseObj is logged, and
        /// an empty "errorCallObj" object is returned so the action can go on.
        /// </summary>
        public GameObject fxCallObject(SkillObject sklObj, GameObject refObj)
        {
            GameObject objTmp = callObj;
            if (SkillSystem.chkSurfaceLoader(objTmp))
                objTmp = SkillSystem.getSurfaceLoader(objTmp, sklObj.ProcessData.info.OwnerDirector.surface);
            if (debugSkillSystem) {
                if (!SkillSystem.ObjPool.ContainsKey(objTmp))
                    SkillSystem.ObjPool.Add(objTmp, new ObjectPool(
                        (GameObject)objTmp,
                        10, true, true, false, ClientManager.EffectRoot));
                SkillSystem.ObjPool[objTmp].ClearPool();
            }
            if (SkillSystem.ObjPool.ContainsKey(objTmp)) {
                try {
                    return SkillSystem.ObjPool[objTmp].UseObj(refObj.transform.position, refObj.transform.rotation, ObjLifeTime);
                } catch (Exception er) {
                    Debug.LogError(objTmp.name + " " + refObj.transform.position);
                    Debug.LogException(er);
                    return new GameObject("errorCallObj");
                }
            } else {
                SkillSystem.ObjPool.Add(objTmp, new ObjectPool(
                    (GameObject)objTmp,
                    10, true, true, false, ClientManager.EffectRoot));
                return SkillSystem.ObjPool[objTmp].UseObj(refObj.transform.position, refObj.transform.rotation, ObjLifeTime);
            }
        }

        /// <summary>
        /// Maps a parent or offsetType number to a transform. Bone cases look the name up in
        /// unitBonesHash to index unitBones. They fall back to the owner or target when no bone
        /// name is set, when the bone is missing, or when the target has no UnitDirector; the last
        /// two cases also log. Unknown numbers return null.
        /// </summary>
        public Transform getRefObj(int Case, SkillRootObject SkillRoot, SkillObject SkillObj)
        {
            switch (Case) {
                case (int)parent.world: 
                    return ClientManager.EffectRoot;
                case (int)parent.ProcessRoot:
                    return SkillRoot.transform;
                case (int)parent.thisProcess:
                    return SkillObj.transform;
                case (int)parent.owner:
                    return SkillRoot.skillData.info.OwnerNode;
                case (int)parent.ownerBone:
                    if (boneSnapOwner == string.Empty)
                        return SkillRoot.skillData.info.OwnerNode;
                    else {
                        if (SkillRoot.skillData.info.OwnerDirector.unitBonesHash.ContainsKey(boneSnapOwner)) {
                            return SkillRoot.skillData.info.OwnerDirector.unitBones[SkillRoot.skillData.info.OwnerDirector.unitBonesHash[boneSnapOwner]];
                        } else {
                            DebugX.Log("no Owner bone :" + boneSnapOwner + " \n Snap Owner");
                            return SkillRoot.skillData.info.OwnerNode;
                        }
                    }
                case (int)parent.hitObj:
                    return SkillObj.ProcessData.info.Target;
                case (int)parent.hitObjBone:
                    if (boneSnapTarget == string.Empty)
                        return SkillObj.ProcessData.info.Target;
                    else {
                        UnitDirector dir = SkillObj.ProcessData.info.Target.GetComponent<UnitDirector>();
                        if (dir != null) {
                            if (dir.unitBonesHash.ContainsKey(boneSnapTarget)) {
                                return dir.unitBones[dir.unitBonesHash[boneSnapTarget]];
                            } else {
                                DebugX.Log("no Target bone :" + boneSnapTarget + " \nSnap Target");
                                return SkillObj.ProcessData.info.Target;
                            }
                        } else {
                            DebugX.Log("target no UnitDirector \nSnapTarget");
                            return SkillObj.ProcessData.info.Target;
                        }
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Marks the action interrupted. With both Interrupt flags set, the spawned object is
        /// handed to its ObjectPoolMember's setInactive, or destroyed when it has none.
        /// </summary>
        public void Interrupt()
        {
            interrupt_Current = true;
            if (Interrupt_Destroy && Interrupt_Stop && objInScn != null) {
                if (objInScn.GetComponent<ObjectPoolMember>()) {
                    objInScn.GetComponent<ObjectPoolMember>().setInactive();
                } else {
                    MonoBehaviour.Destroy(objInScn);
                }
            }
        }

        /// <summary>
        /// Shallow copy: references such as objInScn and callObj are shared at copy time.
        /// </summary>
        public skillAction Clone()
        {
            var r = MemberwiseClone() as skillAction;
            return r;
        }

        public bool chkFadeError()
        {
            if (ActionType == aType.callObj)
                return chkFadeError(ObjFadeIn, ObjFadeOut);
            else if (ActionType == aType.callSfx)
                return chkFadeError(sfxFadeIn, sfxFadeOut);
            else
                return false;
        }

        /// <summary>
        /// True when both y values are positive and FadeIn.x + FadeIn.y exceeds FadeOut.x. Example:
        /// in (0.5, 0.3) and out (0.6, 1) give 0.8 &gt; 0.6, so true.
        /// </summary>
        bool chkFadeError(Vector2 FadeIn, Vector2 FadeOut)
        {
            if ((FadeOut.y > 0f && FadeIn.y > 0f && (FadeIn.x + FadeIn.y) > FadeOut.x)) {
                return true;
            } else
                return false;
        }

        public void sendExtObjMsg(SkillObjExtFx.Ev ev, SkillObject sObj)
        {
            sObj.objExt.ForEach(ext => {
                ext.recEvent(ev);
            });
        }

        /// <summary>
        /// Parent and offset node both default to the process object.
        /// </summary>
        public parent ParentNode = parent.thisProcess;
        public offsetType Relative = offsetType.thisProcess;
        public bool hide;
        public Transform refObjPra;
        public Transform refObjRel;
        /// <summary>
        /// Call count taken at the last fxCallProcess; it forms part of the spawned Serial.
        /// </summary>
        public int callUnq;
        [ActionFieldType(aType.callObj)]
        public float ObjLifeTime = 10;
        [ActionFieldType(aType.callObj)]
        public Vector2 ObjFadeIn = new Vector2(-1, -1);
        [ActionFieldType(aType.callObj)]
        public Vector2 ObjFadeOut = new Vector2(-1, -1);
        [ActionFieldType(aType.callProcess)]
        public int callProcessID = -1;
        [ActionFieldType(aType.callSfx)]
        public float minDistance = 3f;
        [ActionFieldType(aType.callSfx)]
        public float maxDistance = 7f;
        [ActionFieldType(aType.callSfx)]
        public Vector2 sfxFadeIn = new Vector2(0f, -1f);
        [ActionFieldType(aType.callSfx)]
        public Vector2 sfxFadeOut = new Vector2(0f, -1f);
        [ActionFieldType(aType.ChangeOwnerTint)]
        public float tintDelay;
        [ActionFieldType(aType.ChangeOwnerTint)]
        public Color tintColor = Color.white;
        [ActionFieldType(aType.ChangeOwnerTint)]
        public float tintSpeed = 2.6f;
        public int prcID;
        public int evtID;
        public int actID;
        public aType ActionType;
        [ActionFieldType(aType.callObj)]
        public GameObject callObj;
        [ActionFieldType(aType.callSfx)]
        public AudioClip callSfx;
        /// <summary>
        /// Set by Interrupt; after that StartAction runs only while Interrupt_Stop is false.
        /// </summary>
        public bool interrupt_Current;
        public bool Interrupt_Stop = true;
        public bool Interrupt_Destroy = true;
        [ActionFieldType(aType.castDamage)]
        public bool calDirFromOwner;
        [ActionFieldType(aType.castDamage)]
        public int overideActID ;
        public Vector3 offSetPosition;
        public Vector3 offSetRotation;
        public offsetRotationTypes RotationRelative;
        public bool snapGround;
        public string boneSnapOwner = string.Empty;
        public string boneSnapTarget = string.Empty;
        public Vector2 snapData = new Vector2(0.01f, 5f);
        public Vector3 offSetScale = Vector3.one;
        public GameObject objInScn;
        /// <summary>
        /// Sounds start here before the offset block moves them.
        /// </summary>
        readonly Vector3 tempCallPos = new Vector3(0f, -1000f, 0f);
    }

    /// <summary>
    /// Marks an action field as belonging to one action type, as shown for every type, or as tied
    /// to a parent value held in ParentShow.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class ActionFieldTypeAttribute : Attribute
    {
        public skillAction.aType AtbType;
        public bool normalShow;
        public bool ParentExt;
        public int ParentShow = -10;

        public ActionFieldTypeAttribute(skillAction.aType nType)
        {
            AtbType = nType;
            normalShow = false;
            ParentExt = false;
        }

        public ActionFieldTypeAttribute()
        {
            normalShow = true;
            ParentExt = false;
        }

        public ActionFieldTypeAttribute(skillAction.parent Parent)
        {
            ParentExt = true;
            ParentShow = (int)Parent;
        }
    }

    /// <summary>
    /// TimeOut ends the skill after SkillTimeOut; AnimSqen sums the animation times of the listed
    /// processes in calAnimTime.
    /// </summary>
    public enum actEndType
    {
        TimeOut = 0,
        AnimSqen = 1,
    }

    /// <summary>
    /// Runtime state of the instantiated copy: owner info, start time and the current Lunch
    /// animation with its serial.
    /// </summary>
    public SkillInfo info;
    public float StartTime;
    public actEndType ActEndType;
    public List<int> AnimSqen;
    public string CurrentAnim;
    /// <summary>
    /// Set by each Lunch process with a caster animation; callAnimEvent compares against it.
    /// </summary>
    public string CurrentAnimSerial = string.Empty;
    public float CurrentAnimMoveSpeed;
    public float CurrentAnimSquPreTime;
    public float CurrentAnimSquPosTime;
    public float CurrentAnimSquEndTime;
    public GameObject[] ObjList;
    /// <summary>
    /// A negative value makes waitCallAnimEnd send nothing.
    /// </summary>
    public float SkillTimeOut = -1;

    public float currentTime {
        get {
            return Time.time - StartTime;
        }
    }

    /// <summary>
    /// Creates a root holding the template; the caller still has to call StartSkill on its
    /// SkillRootObject.
    /// </summary>
    public static GameObject createSkillSystem(SkillSystem skillSys)
    {
        GameObject root = new GameObject("skilRoot");
        root.AddComponent<SkillRootObject>().templateData = skillSys;
        return root;
    }

    public static GameObject createSkillSystem(SkillSystem skillSys, Vector3 position, Quaternion rotation)
    {
        GameObject root = new GameObject("skilRoot");
        root.AddComponent<SkillRootObject>().templateData = skillSys;
        root.transform.position = position;
        root.transform.rotation = rotation;
        return root;
    }

    /// <summary>
    /// Instance set-up, run by SkillRootObject.StartSkill before it clones StartProcess, so clones
    /// share the EventDicts built here. Unity does not serialize Dictionary fields, so the
    /// Instantiate copy arrives without AllProcessDict and builds it; a repeated process id makes
    /// Add throw. Animation times are then read for every process, and calAnimTime derives the
    /// skill's pre, pos and end times.
    /// </summary>
    public void setupSkillSystem(SkillInfo info)
    {
        this.info = info;
        if (AllProcessDict == null) {
            AllProcessDict = new Dictionary<int, skillProcess>();
            AllProcessDict.Add(-2, StartProcess);
            StartProcess.calEventDict();
            for (int i = 0; i < AllProcessID.Count; i++) {
                AllProcessDict.Add(AllProcessID[i], AllProcess[i]);
                AllProcess[i].calEventDict();
            }	
        }
        findPrePosEnd(StartProcess);
        AllProcess.ForEach(prc => {
            findPrePosEnd(prc);
        });
        StartTime = info.timestamp;
        calAnimTime();
    }

    /// <summary>
    /// Collects the prefabs and clips of callObj and callSfx actions in AllProcess, skipping nulls,
    /// into the caller's lists.
    /// </summary>
    public void preload(ref List<GameObject> preload, ref List<AudioClip> preSfx)
    {
        for (int i = 0; i < AllProcess.Count; i++) {
            for (int j = 0; j < AllProcess[i].Events.Count; j++) {
                for (int k = 0; k < AllProcess[i].Events[j].Actions.Count; k++) {
                    if (AllProcess[i].Events[j].Actions[k].ActionType == skillAction.aType.callObj) {
                        if (AllProcess[i].Events[j].Actions[k].callObj != null)
                            preload.Add(AllProcess[i].Events[j].Actions[k].callObj);
                    } else if (AllProcess[i].Events[j].Actions[k].ActionType == skillAction.aType.callSfx) {
                        if (AllProcess[i].Events[j].Actions[k].callSfx != null)
                            preSfx.Add(AllProcess[i].Events[j].Actions[k].callSfx);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Rebuilds AllProcessID from the processes' own ids in list order and re-stamps the event and
    /// action ids.
    /// </summary>
    public void Reload()
    {
        AllProcessID = new List<int>();
        StartProcess.ReFixPrcID();
        AllProcess.ForEach(prc => {
            AllProcessID.Add(prc.prcID);
            prc.ReFixPrcID();
        });
    }

    public void ReFixAllPrcID()
    {
        AllProcess.ForEach(prc => {
            prc.ReFixPrcID();
        });
    }

    /// <summary>
    /// Creates a pool of 10 for each ObjList prefab that has none yet. A prefab with an
    /// EffectSurfaceLoader gets one pool per surface variant instead of one for itself.
    /// </summary>
    public void CreatePool()
    {
        ObjList.ForEach_(obj => {
            if (!ObjPool.ContainsKey(obj)) {
                EffectSurfaceLoader Loader = getSurfaceLoader(obj);
                if (Loader != null) {
                    // Each variant is checked on its own, because another skill may already have
                    // added it. The ContainsKey test above checks only the base prefab.
                    if (!ObjPool.ContainsKey(getSurfaceLoader(Loader, LandControl.surfaceTypes.Ground)))
                    ObjPool.Add(
                        getSurfaceLoader(
                            Loader, LandControl.surfaceTypes.Ground),
                        new ObjectPool(
                            getSurfaceLoader(
                                Loader, LandControl.surfaceTypes.Ground),
                            10, true, true, false, ClientManager.EffectRoot));
                    if (!ObjPool.ContainsKey(getSurfaceLoader(Loader, LandControl.surfaceTypes.Snow)))
                    ObjPool.Add(
                        getSurfaceLoader(
                            Loader, LandControl.surfaceTypes.Snow),
                        new ObjectPool(
                            getSurfaceLoader(
                                Loader, LandControl.surfaceTypes.Snow),
                            10, true, true, false, ClientManager.EffectRoot));
                    if (!ObjPool.ContainsKey(getSurfaceLoader(Loader, LandControl.surfaceTypes.Solid)))
                    ObjPool.Add(
                        getSurfaceLoader(
                            Loader, LandControl.surfaceTypes.Solid),
                        new ObjectPool(
                            getSurfaceLoader(
                                Loader, LandControl.surfaceTypes.Solid),
                            10, true, true, false, ClientManager.EffectRoot));
                    if (!ObjPool.ContainsKey(getSurfaceLoader(Loader, LandControl.surfaceTypes.Stone)))
                    ObjPool.Add(
                        getSurfaceLoader(
                            Loader, LandControl.surfaceTypes.Stone),
                        new ObjectPool(
                            getSurfaceLoader(
                                Loader, LandControl.surfaceTypes.Stone),
                            10, true, true, false, ClientManager.EffectRoot));
                    if (!ObjPool.ContainsKey(getSurfaceLoader(Loader, LandControl.surfaceTypes.Water)))
                    ObjPool.Add(
                        getSurfaceLoader(
                            Loader, LandControl.surfaceTypes.Water),
                        new ObjectPool(
                            getSurfaceLoader(
                                Loader, LandControl.surfaceTypes.Water),
                            10, true, true, false, ClientManager.EffectRoot));
                } else {
                    ObjPool.Add(
                        obj,
                        new ObjectPool(
                            (GameObject)obj,
                            10, true, true, false, ClientManager.EffectRoot));
                }
            }
        });
    }

    /// <summary>
    /// Pools keyed by prefab, static and shared by every skill; fxCallObject and CreatePool add to
    /// it.
    /// </summary>
    public static Dictionary<GameObject, ObjectPool> ObjPool = new Dictionary<GameObject, ObjectPool>();

    /// <summary>
    /// Drops all pools by replacing the dictionary.
    /// </summary>
    public static void ObjPoolReset()
    {
        ObjPool = new Dictionary<GameObject, ObjectPool>();
    }

    /// <summary>
    /// Unity's bool conversion makes this false when the component is missing.
    /// </summary>
    public static bool chkSurfaceLoader(GameObject obj)
    {
        return obj.GetComponent<EffectSurfaceLoader>();
    }

    public static EffectSurfaceLoader getSurfaceLoader(GameObject obj)
    {
        return obj.GetComponent<EffectSurfaceLoader>();
    }

    /// <summary>
    /// Variant for a surface. It fails when the prefab has no EffectSurfaceLoader, so callers check
    /// with chkSurfaceLoader first.
    /// </summary>
    public static GameObject getSurfaceLoader(GameObject obj, LandControl.surfaceTypes surface)
    {
        return obj.GetComponent<EffectSurfaceLoader>().getObject(surface);
    }	

    public static GameObject getSurfaceLoader(EffectSurfaceLoader loader, LandControl.surfaceTypes surface)
    {
        return loader.getObject(surface);
    }

    /// <summary>
    /// Rebuilds ObjList, which CreatePool reads, from StartProcess and every process.
    /// </summary>
    public void ReloadObjList()
    {
        List<GameObject> res = new List<GameObject>();
        res.AddRange(StartProcess.FindAllObj());
        AllProcess.ForEach(p => {
            res.AddRange(p.FindAllObj());
        });
        ObjList = res.ToArray();
    }

    /// <summary>
    /// Appends a process with the next id at the given editor position.
    /// </summary>
    public void AddProcess(float x, float y)
    {
        AllProcessID.Add(unqIDGen);
        AllProcess.Add(new skillProcess(unqIDGen, x, y));
        unqIDGen++;
    }

    /// <summary>
    /// Removes the same list position from both parallel lists.
    /// </summary>
    public void RemoveProcess(int index)
    {
        AllProcess.RemoveAt(index);
        AllProcessID.RemoveAt(index);
    }

    /// <summary>
    /// Appends a deep copy placed 10 below the source node, with a new id stamped through its
    /// events and actions.
    /// </summary>
    public void CloneProcess(int index)
    {
        AllProcess.Add(AllProcess[index].exDeepClone());
        skillProcess r = AllProcess[AllProcess.Count - 1];
        r.rect.y = r.rect.y + r.rect.height + 10;
        r.prcID = unqIDGen;
        r.ReFixPrcID();
        AllProcessID.Add(unqIDGen);
        unqIDGen++;
    }

    /// <summary>
    /// Example for AnimSqen with A (pre 0.2, pos 0.5, end 1.0, no time-out) then B (pos 0.3, end
    /// 0.8, time-out 1.2): pre = 0.2, end = 1.0 + 1.2 = 2.2 and pos = 0.5 + 1.2 = 1.7, since the
    /// last process adds its end or time-out to pos instead of its pos time. TimeOut sets pre to 0
    /// and both others to SkillTimeOut. Values are added to the current field values.
    /// </summary>
    public void calAnimTime()
    {
        if (ActEndType == actEndType.AnimSqen) {
            skillProcess mainPrc;
            for (int i = 0; i < AnimSqen.Count; i++) {
                mainPrc = getProcess(AnimSqen[i]);
                if (i == 0) {
                    CurrentAnimSquPreTime = mainPrc.AnimationPreTime;
                    
                }
                if (i < AnimSqen.Count - 1) {
                    if (getProcess(AnimSqen[i]).AnimetionTimeOut > 0) {
                        CurrentAnimSquEndTime += mainPrc.AnimetionTimeOut;
                    } else {
                        CurrentAnimSquEndTime += mainPrc.AnimationEndTime;
                    }
                    CurrentAnimSquPosTime += mainPrc.AnimationPosTime;     
                } else {
                    if (getProcess(AnimSqen[i]).AnimetionTimeOut > 0) {
                        CurrentAnimSquEndTime += mainPrc.AnimetionTimeOut;
                        CurrentAnimSquPosTime += mainPrc.AnimetionTimeOut;
                    } else {
                        CurrentAnimSquEndTime += mainPrc.AnimationEndTime;
                        CurrentAnimSquPosTime += mainPrc.AnimationEndTime;
                    }
                }
            }
        } else if (ActEndType == actEndType.TimeOut) {
            CurrentAnimSquPreTime = 0;
            CurrentAnimSquPosTime = SkillTimeOut;
            CurrentAnimSquEndTime = SkillTimeOut;
        }
    }

    /// <summary>
    /// Looks up by position in AllProcess, not by prcID. -2 means StartProcess, and any other
    /// out-of-range value gives null.
    /// </summary>
    public skillProcess getProcess(int index)
    {
        if (index == -2)
            return StartProcess;
        else if (index >= 0 && index < AllProcess.Count)
            return AllProcess[index];
        else
            return null;
    }

    /// <summary>
    /// Fills Lunch process timings from the owner. A monster supplies pre and chain trigger times
    /// by animation name where present; a player gets a pre time of 0 and its chain time. The end
    /// is the clip's length when the clip exists, and other owners keep -1.
    /// </summary>
    public void findPrePosEnd(skillProcess prc)
    {
        if (prc.ProcessType == skillProcess.pType.Lunch) {
            if (info.OwnerType == UnitDirector.types.Monster) {
                info.OwnerDirector.extendMon.monAnimation.atkAnimationPreAtkTriggerTime.ContainKeyDo(prc.casterAnimation, 
                    (d, key) => prc.AnimationPreTime = d[key]);
                info.OwnerDirector.extendMon.monAnimation.atkAnimationChainTriggerTime.ContainKeyDo(prc.casterAnimation,
                    (d, key) => prc.AnimationPosTime = d[key]);
                if (info.OwnerDirector.extendMon.monAnimation.myAnimation[prc.casterAnimation] != null) {
                    prc.AnimationEndTime = info.OwnerDirector.extendMon.monAnimation.myAnimation[prc.casterAnimation].length;
                }
            } else if (info.OwnerType == UnitDirector.types.Player) {
                prc.AnimationPreTime = 0;
                info.OwnerDirector.extendCha.chaAnimation.actChainTriggerTime.ContainKeyDo(prc.casterAnimation,
                    (d, key) => prc.AnimationPosTime = d[key]);
                if (info.OwnerDirector.extendCha.chaAnimation.myAnimation[prc.casterAnimation] != null) {
                    prc.AnimationEndTime = info.OwnerDirector.extendCha.chaAnimation.myAnimation[prc.casterAnimation].length;
                }
            }
        }
    }

    /// <summary>
    /// Compares two serials after dropping the last two characters of each non-empty one. Example:
    /// "1207" and "1209" both become "12" and match. A non-empty string shorter than two characters
    /// makes Remove throw.
    /// </summary>
    public static bool chkSrl(string srl1, string srl2)
    {
        if (srl1 != string.Empty)
            srl1 = srl1.Remove(srl1.Length - 2);
        if (srl2 != string.Empty)
            srl2 = srl2.Remove(srl2.Length - 2);
        return srl1 == srl2;
    }

    /// <summary>
    /// True when the owner node is tagged Player or Monster.
    /// </summary>
    public bool chkOwnerHost()
    {
        if (info.OwnerNode.CompareTag("Player") || info.OwnerNode.CompareTag("Monster"))
            return true;
        return false;
    }

    /// <summary>
    /// Who cast the skill and how: owner id and type, action, directors and nodes, current target,
    /// hit list, action serial, creation time and charge. Each spawned process gets its own clone.
    /// </summary>
    [System.Serializable]
    public class SkillInfo
    {
        public int ownerId = -1;
        public UnitDirector.types OwnerType = UnitDirector.types.NPC;
        public int actionId = -1;
        public UnitDirector OwnerDirector;
        public Transform Target;
        public Transform OwnerTarget;
        public Transform[] TargetAll;
        /// <summary>
        /// Colliders overlapping the process; StartSkill resets it, and Clone copies it.
        /// </summary>
        public List<Collider> hitUnit;
        public Transform OwnerNode;
        public int ActSerieal = -1;
        /// <summary>
        /// Creation time in seconds; timeDelay and movement times are measured from it.
        /// </summary>
        public float timestamp;
        public float timeDelay;
        /// <summary>
        /// Charge from 0 to 1 that AdjChargeRate blends with.
        /// </summary>
        public float ChargeRate;

        public SkillInfo()
        {
            hitUnit = new List<Collider>();
        }

        public SkillInfo(int newOwnerId, UnitDirector.types ownerType, int newActionId,
            Transform OwnerTarget, Transform nOwnerNode,
            int Serieal, float nTimeStampInSec)
        {
            ownerId = newOwnerId;
            OwnerType = ownerType;
            actionId = newActionId;
            Target = null;
            OwnerNode = nOwnerNode;
            timestamp = nTimeStampInSec;
            OwnerDirector = getOwnerDir(OwnerNode);
            this.OwnerTarget = OwnerTarget;
            hitUnit = new List<Collider>();
            ActSerieal = Serieal;
        }

        public SkillInfo(int newOwnerId, UnitDirector.types ownerType, int newActionId, Transform newTarget,
            Transform OwnerTarget, Transform nOwnerNode,
            int Serieal, float nTimeStampInSec,
            float ChargeRate)
        {
            ownerId = newOwnerId;
            OwnerType = ownerType;
            actionId = newActionId;
            Target = newTarget;
            OwnerNode = nOwnerNode;
            timestamp = nTimeStampInSec;
            OwnerDirector = getOwnerDir(OwnerNode);
            this.OwnerTarget = OwnerTarget;
            hitUnit = new List<Collider>();
            ActSerieal = Serieal;
            this.ChargeRate = ChargeRate;
        }

        /// <summary>
        /// Shallow copy, except that hitUnit gets its own list.
        /// </summary>
        public SkillInfo Clone()
        {
            SkillInfo t = MemberwiseClone() as SkillInfo;
            if (hitUnit != null) {
                t.hitUnit = new List<Collider>(hitUnit);
            }
            return t;
        }

        public UnitDirector getOwnerDir(Transform source)
        {
            return source != null ? source.GetComponent<UnitDirector>() : null;
        }

        /// <summary>
        /// Needs a Target with a UnitDirector; its nodeCenter is the aim point.
        /// </summary>
        public Vector3 getTargetCenter()
        {
            return Target.GetComponent<UnitDirector>().nodeCenter.position;
        }
    }

}
