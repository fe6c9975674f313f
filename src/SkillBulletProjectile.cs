/*
 * Moves a skill bullet along an arc from its start position to a target point. It advances a curve
 * parameter at a rate that turns the skill's speed into distance per second along that arc.
 * StartSkill picks the target, range, launch angle and initial velocity. FixedUpdate then calls
 * setPosition each physics step and records the previous and current world positions, which are
 * used to detect descent and to face and spin the bullet. BulletTrigger can halt flight on
 * "Land"-tagged colliders and spawn a landing effect, and two editor context-menu commands export
 * the bullet as skill-system data or clone it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("BlastBreaker/Skill/Bullet Projectile")]
public class SkillBulletProjectile : SkillBullet {

    /// <summary>
    /// Angle returned by VectorX.ProjectileInitialVelocity; in auto mode it raises Angle when it is
    /// larger.
    /// </summary>
    private float calAngle;
    /// <summary>
    /// Curve-parameter units per second, equal to Speed.z divided by the measured arc length; set
    /// at the end of StartSkill.
    /// </summary>
    private float FactorTime = 0f;
    public bool ManualProjectile = true;
    public bool RandomAngle = false;
    public Vector2 RandomAngleRange = Vector2.zero;
    public bool RandomRange = false;
    public float RandomRangeInAuto = 0f;
    public Vector2 RandomRangeInManual = Vector2.zero;
    public Vector3 TargetPos = Vector3.zero;
    public float Range = 1f;
    public float Velocity = 1f;
    public float Angle = 30f;
    /// <summary>
    /// Curve parameter passed to VectorX.Projectile; 0 is the start, and CalLengthInProjectile
    /// measures the path from 0 to 1.
    /// </summary>
    public float CurrentTime = 0f;
    /// <summary>
    /// Curve parameter implied by wall-clock time since info.reqTimeStampInSec; CurrentTime is
    /// smoothed toward it.
    /// </summary>
    public float PredictTime = 0f;
    /// <summary>
    /// Velocity state that Mathf.SmoothDamp carries between calls while smoothing CurrentTime.
    /// </summary>
    public float SmoothVeloctiy;
    private Vector3 StartPosition = Vector3.zero;
    /// <summary>
    /// The same gravity value is passed to every path and launch-velocity call in this class, so
    /// the flight path and the launch velocity agree.
    /// </summary>
    public static readonly float gravityForce = -14f;


    /// <summary>
    /// When true, contact with a "Land"-tagged collider can stop the bullet.
    /// </summary>
    public bool hitLand = false;
    /// <summary>
    /// When true, land contact stops the bullet only once isDown is set.
    /// </summary>
    public bool hitDown = false;
    /// <summary>
    /// Maximum raycast distance when searching for the land point to snap to.
    /// </summary>
    public float snapRange = 1f;
    /// <summary>
    /// Rate at which the stopped bullet lerps to the snap point; 5 reaches it after 0.2 seconds,
    /// since Lerp clamps t at 1.
    /// </summary>
    public float snapSpeed=5f;
    /// <summary>
    /// Latched true on the first step where the bullet's height drops; it is not cleared in this
    /// class.
    /// </summary>
    private bool isDown = false;
    /// <summary>
    /// Raycast direction used to place the landing effect: straight down, along the last step's
    /// motion, or none, which keeps the contact position.
    /// </summary>
    public snapDir snapType = snapDir.none;


    public GameObject hitLandEfx = null;
    public enum snapDir
    {
        none,
        Down,
        Velocity
    }
    private void Update()
    {
    }
    private void FixedUpdate()
    {
        if (EnebleSkill)
        {
            UpdateFade();
            // setPosition must run before the history shifts so that PosWPrev and PosWCurrent
            // describe this step's motion, which isDown, spinBullet and the Velocity snap raycast
            // rely on.
            setPosition();
            PosWPrev = PosWCurrent;
            PosWCurrent = this.transform.position;

            // Logs the measured speed only near the start of the arc, while the curve parameter is
            // below 0.1.
            if (CurrentTime < 0.1f)
            { DebugSpeed = "time " + CurrentTime + " ,speed " + (PosWPrev - PosWCurrent).magnitude / Time.deltaTime + " velocity " + Velocity; }
            
            // One downward step sets isDown for the rest of the flight; later upward steps do not
            // undo it.
            if (!isDown)
                isDown = PosWCurrent.y - PosWPrev.y<0;


            LookAt();
            spinBullet();

        }
    }
    /// <summary>
    /// Approximates the arc length by summing straight chords between samples at parameters 0, 0.1,
    /// … 1. Each sample is offset by StartPosition, like the live position. Float accumulation
    /// leaves i at about 1.0000001 after ten additions, so the loop runs ten times.
    /// </summary>
    public float CalLengthInProjectile()
    {
        float newLen = 0f;
        for (float i = 0f; i < 1f; i += 0.1f)
        {
            newLen += Vector3.Distance(VectorX.Projectile(StartPosition, TargetPos, Range, Angle, Velocity, i, gravityForce) + StartPosition, VectorX.Projectile(StartPosition, TargetPos, Range, Angle, Velocity, i + 0.1f, gravityForce) + StartPosition);
        }
        return newLen;
    }
    
    public override void StartSkill(SkillControl.SkillInfo newInfo)
    {
        base.StartSkill(newInfo);
        // Recorded before any target is chosen; every later path call measures from this point.
        StartPosition = this.transform.position;

        if (RandomAngle)
        {
            // Random launch angle, limited to 5–85 degrees.
            Angle = Mathf.Clamp(UnityEngine.Random.Range(RandomAngleRange.x, RandomAngleRange.y), 5f, 85f);
        }

        // Manual mode fires along the bullet's forward axis for a set or random distance; auto
        // mode aims at the lock target.
        if (ManualProjectile)
        {
            if (RandomRange)
            {
                // A random range is floored at 0; both branches then place TargetPos Range units
                // ahead along forward.
                Range = Mathf.Max(0, UnityEngine.Random.Range(RandomRangeInManual.x, RandomRangeInManual.y));
                TargetPos = this.transform.position + this.transform.forward * Range;
            }
            else
            {
                TargetPos = this.transform.position + this.transform.forward * Range;
            }
            
                Velocity = VectorX.ProjectileInitialVelocity(StartPosition, TargetPos, Range, Angle, out calAngle, gravityForce);
        }        
        else
        {
            // Without a lock target, the bullet aims 2 units ahead along its forward axis.
            if (newInfo.LockTarget!=null)
            {
                TargetPos = newInfo.LockTarget.position ;
            }
            else
            {
                TargetPos = this.transform.position + this.transform.forward* 2;
            }
            if (RandomRange) {
                // Distance to the target, jittered by up to ±RandomRangeInAuto and floored at 0.
                // For example, distance 8 with jitter 3 gives a Range between 5 and 11, while
                // TargetPos stays on the target.
                Range = Mathf.Max(Vector3.Distance(this.transform.position, TargetPos) + UnityEngine.Random.Range(-RandomRangeInAuto, RandomRangeInAuto), 0);
            }
            else
            {
                Range = Vector3.Distance(this.transform.position, TargetPos);
            }
            Velocity = VectorX.ProjectileInitialVelocity(StartPosition, TargetPos, Range, Angle, out calAngle, gravityForce);
     
            // Only raises Angle; a smaller returned angle leaves the configured one in place.
            if (calAngle > Angle) {
                Angle = calAngle;
            }
        }
        // Example: Speed.z 10 and an arc length of 20 give 0.5 per second, so the parameter
        // reaches 1 after 2 seconds.
        FactorTime = (Speed.z / CalLengthInProjectile());
    }
    private void setPosition()
    {
        
        // In flight, CurrentTime both advances by the per-frame rate and is pulled toward the time
        // implied by the request timestamp. A bullet that starts late or stalls therefore catches
        // up over about 0.3 seconds instead of jumping.
        if (!stopMove)
        {

            CurrentTime += FactorTime * Time.deltaTime;
            // Elapsed seconds since the request, times FactorTime; before the timestamp it stays
            // 0.
            PredictTime = Mathf.Max((Time.time - info.reqTimeStampInSec) * FactorTime,0);
            CurrentTime = Mathf.SmoothDamp(CurrentTime, PredictTime, ref SmoothVeloctiy, 0.3f);
            transform.position = VectorX.Projectile(StartPosition, TargetPos, Range, Angle, Velocity, CurrentTime, gravityForce) + StartPosition;
            
            
        }
        else
        {
            // After landing, t grows by snapSpeed per second and the bullet slides from xPos
            // toward hitPos.
            t += Time.deltaTime * snapSpeed;

            
                transform.position = Vector3.Lerp(xPos, hitPos, t);
        }
       
    }
    /// <summary>
    /// Lerp progress, used only after stopMove is set.
    /// </summary>
    private float t = 0f;
    /// <summary>
    /// Landing snap target and start point; both are written only in BulletTrigger's effect branch.
    /// </summary>
    private Vector3 hitPos = Vector3.zero;
    private Vector3 xPos = Vector3.zero;
    /// <summary>
    /// Rotation and instance of the spawned landing effect; hit holds the raycast result used to
    /// find hitPos.
    /// </summary>
    private Quaternion hitRor = Quaternion.identity;
    private GameObject newObj = null;
    private RaycastHit hit = new RaycastHit();
    /// <summary>
    /// Set on a qualifying land contact; switches setPosition from arc flight to the landing lerp.
    /// </summary>
    private bool stopMove;

    public override void BulletTrigger(Collider HitCollider)
    {
        // The base handling runs for every collider; land handling follows only when hitLand is
        // set and the collider is tagged "Land".
        base.BulletTrigger(HitCollider);
        if (hitLand && HitCollider.CompareTag("Land"))
        {
            // With hitDown set, contact while still rising does not stop the bullet; without it,
            // any land contact does.
            if ((hitDown&&isDown)||(!hitDown))
            {
                Clear(0f);
                stopMove = true;
            }

            // This branch does not depend on the stop check above, so a contact that does not stop
            // the bullet can still spawn the effect.
            if (EnebleSkill&&hitLandEfx!=null)
            {
                // Both start at the contact point, so on a missed raycast or with snapType none
                // the bullet stays put and the effect appears here.
                hitPos = transform.position;
                xPos = transform.position;
                switch (snapType)
                {
                    case snapDir.Down:
                        if (Physics.Raycast(transform.position, Vector3.down, out hit, snapRange, LayerMaskX.land()))
                        {
                            hitPos = hit.point;
                        }
                        break;
                    case snapDir.Velocity:
                        // Casts along the direction from the previous to the current position, the
                        // travel of the last step.
                        if (Physics.Raycast(transform.position, ExMethode.Direction(PosWPrev, PosWCurrent).normalized , out hit, snapRange, LayerMaskX.land()))
                        {
                            hitPos = hit.point;
                        }
                        break;
                }


                hitRor = this.transform.rotation;
                // The effect copies the bullet's rotation and is reparented under
                // ClientManager.EffectRoot.
                newObj = Instantiate(hitLandEfx, hitPos, hitRor) as GameObject;
                newObj.transform.parent = ClientManager.EffectRoot;
            }
        }

    }
    /// <summary>
    /// Rotates about the bullet's own position around its last motion direction, at SpinSpeed.z
    /// turns per second.
    /// </summary>
    public void spinBullet()
    {
        if (isSpin)
            transform.RotateAround(this.transform.position, (PosWCurrent - PosWPrev).normalized, SpinSpeed.z * 360 * Time.deltaTime);
    }
    /// <summary>
    /// Caches the parent SkillControl and collects renderers, audio sources, animations and
    /// particle systems from this object and its children into the base arrays. Each transform
    /// contributes at most one of each type, since GetComponent returns only the first, and a
    /// parent transform is required.
    /// </summary>
    public void PreSetup()
    {
        Root = transform.parent.GetComponent(typeof(SkillControl)) as SkillControl;
        childObj = this.gameObject.GetComponentsInChildren(typeof(Transform));

        List<Renderer> newRender = new List<Renderer>();
        List<AudioSource> newAudio = new List<AudioSource>();
        List<Animation> newAnimation = new List<Animation>();
        List<ParticleSystem> newParticleSystem = new List<ParticleSystem>();

        for (int i = 0; i < childObj.Length; i++)
        {
            if ((childObj[i] as Transform).GetComponent<Renderer>())
            {
                newRender.Add((childObj[i] as Transform).GetComponent<Renderer>());
            }
            if (childObj[i].GetComponent<AudioSource>())
            {
                newAudio.Add(childObj[i].GetComponent<AudioSource>());
            }
            if (childObj[i].GetComponent<Animation>())
            {
                newAnimation.Add(childObj[i].GetComponent<Animation>());
            }
            if (childObj[i].GetComponent<ParticleSystem>())
            {
                newParticleSystem.Add(childObj[i].GetComponent<ParticleSystem>());
            }

        }
        BulletRenderer = newRender.ToArray();
        BulletAudio = newAudio.ToArray();
        BulletAnimation = newAnimation.ToArray();
        BulletParticleSystem = newParticleSystem.ToArray();
    }

    /// <summary>
    /// Builds a SkillSystem.skillProcess describing this bullet and stores it in the static
    /// SkillSystem.PrcTempCopy. A collider, checked in the order box, sphere, capsule, mesh,
    /// supplies the shape. Each EfxData entry becomes a callObj action.
    /// </summary>
    [ContextMenu("Copy to SkillSys Editor")]
    private void copytoPrcDataTemp()
    {
        SkillSystem.skillProcess newPrc = new SkillSystem.skillProcess();

        if (GetComponent<Collider>())
        {
            if (GetComponent<BoxCollider>())
            {
                BoxCollider cObj = (GetComponent<BoxCollider>());
                newPrc.ColliderType = SkillSystem.skillProcess.cType.Box;
                newPrc.boxCenter = cObj.center;
                newPrc.boxSize = cObj.size;
            }
            else if (GetComponent<SphereCollider>())
            {

                SphereCollider cObj = (GetComponent<SphereCollider>());
                newPrc.ColliderType = SkillSystem.skillProcess.cType.Sphere;
                newPrc.sphereCenter = cObj.center;
                newPrc.sphereRadius = cObj.radius;
            }
            else if (GetComponent<CapsuleCollider>())
            {
                CapsuleCollider cObj = (GetComponent<CapsuleCollider>());

                newPrc.ColliderType = SkillSystem.skillProcess.cType.Capsule;
                newPrc.capsuleCenter = cObj.center;
                newPrc.capsuleDirection = (SkillSystem.skillProcess.capsuleDir)cObj.direction;
                newPrc.capsuleHigh = cObj.height;
                newPrc.capsuleRadius = cObj.radius;
            }
            else if (GetComponent<MeshCollider>())
            {
                MeshCollider cObj = (GetComponent<MeshCollider>());
                newPrc.ColliderType = SkillSystem.skillProcess.cType.Mesh;
                newPrc.meshCovex = cObj.convex;
                newPrc.meshMesh = cObj.sharedMesh;
            }
            // With any collider, the process becomes a search over 0–1000 at interval 0, lasting
            // LifeTime.x, with one OnAnyHit event whose single action casts damage.
            newPrc.ProcessType = SkillSystem.skillProcess.pType.Search;
            newPrc.LifeTime = LifeTime.x;
            newPrc.SearchStart = 0f;
            newPrc.SearchEnd = 1000f;
            newPrc.SearchInterval = 0f;
            SkillSystem.skillEvent anyAct = new SkillSystem.skillEvent();
            anyAct.EventType = SkillSystem.skillEvent.eType.OnAnyHit;
            SkillSystem.skillAction dmg = new SkillSystem.skillAction();
            dmg.ActionType = SkillSystem.skillAction.aType.castDamage;

            anyAct.Actions.Add(dmg);
            
            newPrc.Events.Add(anyAct);
            
        }
        // Effects sharing a start time are grouped into one OnTime event; the lookup and new
        // events both use time.
        EfxData.ForEach(efx => {
            // The match is exact float equality, so start times of 0.5 and 0.5001 produce separate
            // events.
            SkillSystem.skillEvent OnTimeEvent = newPrc.Events.Find(ev => ev.EventType == SkillSystem.skillEvent.eType.OnTime && ev.time == efx.StartTime);
            SkillSystem.skillAction Act = new SkillSystem.skillAction();
            Act.ActionType = SkillSystem.skillAction.aType.callObj;
            Act.callObj = efx.Obj;
            Act.offSetPosition = efx.position;
            Act.offSetRotation = efx.rotation;
            Act.offSetScale = efx.scale;
            Act.snapGround = efx.SnapGround;
            Act.ParentNode = SkillSystem.skillAction.parent.thisProcess;
            // The snap type picks what the offsets are relative to. Follow also parents the
            // spawned object to that same node; otherwise it stays under this process.
            // SnapTransfrom never changes the parent.
            switch (efx.SnapType)
            {
                case SkillControl.SkillEfxData.Snap.StartPoint:
                    Act.Relative = SkillSystem.skillAction.offsetType.ProcessRoot;
                    if (efx.Follow)
                    {
                        Act.ParentNode = SkillSystem.skillAction.parent.ProcessRoot;
                    }
                    break;
                case SkillControl.SkillEfxData.Snap.OwnerPoint:
                    Act.Relative = SkillSystem.skillAction.offsetType.owner;
                    if (efx.Follow)
                    {
                        Act.ParentNode = SkillSystem.skillAction.parent.owner;
                    }
                    break;
                case SkillControl.SkillEfxData.Snap.SnapBone:
                    Act.Relative = SkillSystem.skillAction.offsetType.ownerBone;
                    Act.boneSnapOwner = efx.SnapBone;

                    if (efx.Follow)
                    {
                        Act.ParentNode = SkillSystem.skillAction.parent.ownerBone;
                    }
                    break;
                case SkillControl.SkillEfxData.Snap.SnapTransfrom:
                    Act.Relative = SkillSystem.skillAction.offsetType.thisProcess;
                    break;
                default:
                    break;
            }
                if (OnTimeEvent != null)
                {
                    OnTimeEvent.Actions.Add(Act);
                }
                else
                {
                    SkillSystem.skillEvent newEvent = new SkillSystem.skillEvent();
                    newEvent.EventType = SkillSystem.skillEvent.eType.OnTime;
                    newEvent.time = (efx.StartTime);
                    newEvent.Actions.Add(Act);
                    newPrc.Events.Add(newEvent);
                }

        });
        newPrc.unq = newPrc.Events.Count;//一個事件
        // Numbering runs after all events exist, so evtID and actID are list indices. Each event's
        // unq ends at twice its action count: 3 actions give 3, then one more per action, so 6.
        for (int i = 0; i < newPrc.Events.Count; i++)
        {
            newPrc.Events[i].evtID = i;
            newPrc.Events[i].unq = newPrc.Events[i].Actions.Count;//各自幾個動作

            for (int k = 0; k < newPrc.Events[i].Actions.Count; k++)
            {
                newPrc.Events[i].Actions[k].actID = k;
                newPrc.Events[i].unq++; //一個動作 

            }

        }
        

        SkillSystem.PrcTempCopy = newPrc;
    }
    /// <summary>
    /// Clones this object, names the clone from the parent's name, and strips this component from
    /// the clone. The clone keeps its default name when the parent matches neither pattern, and a
    /// parent is required.
    /// </summary>
    [ContextMenu("Create SkillSys Obj")]
    private void createSysObj()
    {
        GameObject newobj = GameObject.Instantiate(this.gameObject) as GameObject;
        Debug.Log(this.gameObject.transform.parent.gameObject.name);
        if (this.gameObject.transform.parent.gameObject.name.Contains("objEfxCha"))
        {
            newobj.name = this.gameObject.transform.parent.gameObject.name + "_Pr";
        }
        else if (this.gameObject.transform.parent.gameObject.name.Contains("objefx_mon"))
        {
            // Inserts the suffix at character index 16 of the parent name.
            newobj.name = this.gameObject.transform.parent.gameObject.name.Insert(16, "x_Pr");
        }
        GameObject.DestroyImmediate(newobj.GetComponent<SkillBulletProjectile>());
    }
}
