/*
 * Moves a skill bullet along a line in its parent's local space, optionally with a vertical sine
 * wave. Each physics step it computes where the bullet should be from the time elapsed since the
 * skill request, then eases toward that point. StartSkill fixes the acceleration from the charge
 * rate, can aim the direction at a locked target, and records the local start position that CalPos
 * measures from. PreSetup caches the parent SkillControl and child components, and two editor menu
 * commands export the bullet as skill-system data or clone it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("BlastBreaker/Skill/Bullet Straight")]
public class SkillBulletStraight : SkillBullet
{
    /// <summary>
    /// Only z drives motion; StartSkill overwrites it with a value between x and y chosen by
    /// info.ChargeRate.
    /// </summary>
    public Vector3 Acceleration = Vector3.zero;
    public bool isSinWave = false;
    /// <summary>
    /// Height and time scale of the sine offset, used only when isSinWave is set.
    /// </summary>
    public float sinAmp = 0f;
    public float sinLeng = 1f;
    public Vector3 TargetPos = Vector3.zero;

    /// <summary>
    /// Lower and upper bounds on the accelerated speed in CalPos.
    /// </summary>
    public Vector2 ClampSpeed = new Vector2(0f, 100f);

    public Vector3 BulletLocalRotation = Vector3.zero;
    /// <summary>
    /// Travel direction in the parent's local space. CalPos uses it unnormalized, so its length
    /// scales the distance travelled; a length of 2 doubles it.
    /// </summary>
    public Vector3 BulletLocalDirection = Vector3.zero;
    public bool isAutoLock = false;
    /// <summary>
    /// Applies one spin step before the first physics update.
    /// </summary>
    void Start()
    {
        spinBullet();
    }
    private void Update()
    {

    }
    /// <summary>
    /// Local position captured at the end of StartSkill; CalPos offsets from it.
    /// </summary>
    private Vector3 StartPos = Vector3.zero;
    /// <summary>
    /// SmoothDamp velocity state carried between FixedUpdate calls.
    /// </summary>
    private Vector3 SmoothVeloctiy = Vector3.zero;
    private void FixedUpdate()
    {
        if (EnebleSkill)
        {      
            UpdateFade();
            spinBullet();
            // The position comes from elapsed time since the request rather than per-frame
            // accumulation, so frame timing does not drift the path. SmoothDamp over 0.15 seconds
            // closes the gap gradually when the bullet starts late.
            TargetPos = CalPos(Time.time - info.reqTimeStampInSec);
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, TargetPos, ref SmoothVeloctiy, 0.15f);
            // The history shifts after moving, so DebugSpeed reflects this step's travel.
            PosWPrev = PosWCurrent;
            PosWCurrent = this.transform.position;
            DebugSpeed = (PosWPrev - PosWCurrent).magnitude / Time.deltaTime + "";
        }
    }
    /// <summary>
    /// Returns the local position for an elapsed time; negative time is treated as 0, which holds
    /// the bullet at StartPos.
    /// </summary>
    public Vector3 CalPos(float time)
    {
        time = Mathf.Max(time, 0f);
        //移動向量加速度「等加速度直線運動」
        float AccV = Mathf.Clamp(Speed.z + Acceleration.z * time, ClampSpeed.x, ClampSpeed.y);
        // Distance is time times the average of the start speed and the clamped current speed.
        // Example: Speed.z 10, acceleration 2 and time 3 give a speed of 16 and a distance of
        // (10+16)×3/2 = 39; with ClampSpeed.y at 12, the speed is 12 and the distance 33.
        float TotalD = ((Speed.z + AccV) * time) / (2f);
        // The sine offset is added along the parent-local up axis, because the result is a local
        // position.
        return (isSinWave ?
            StartPos + BulletLocalDirection * TotalD + Vector3.up * (sinAmp * MathX.SinPi(time * sinLeng)) : //sin波移動
        StartPos + BulletLocalDirection * TotalD);                              //直線移動向量
        
    }
    public override void StartSkill(SkillControl.SkillInfo newInfo)
    {
        base.StartSkill(newInfo);


        // Acceleration.x and y bound the charged acceleration, interpolated by info.ChargeRate
        // into z, the only component CalPos reads.
        Acceleration.z = MathX.Lerp(Acceleration.x, Acceleration.y, info.ChargeRate);

        if (isAutoLock && info.LockTarget != null)
        {
            // Direction from bullet to target, converted from world space into the parent's local
            // space to match CalPos. It replaces the configured direction only when a lock target
            // exists.
            BulletLocalDirection = this.transform.parent.InverseTransformDirection(VectorX.Direction(transform.position, info.LockTarget.position));
            Debug.DrawRay(this.transform.position, BulletLocalDirection, Color.red, 5);
        }
        if (isLookAt)
        {
            // Faces the world-space form of the travel direction.
            this.transform.rotation = Quaternion.LookRotation(transform.parent.TransformDirection(BulletLocalDirection.normalized));
        }
        // Captured after aiming, so every later CalPos call measures from the launch point.
        StartPos = transform.localPosition;
    }
    
    public void spinBullet()
    {
        // Spins about the travel direction, converted to world space, at SpinSpeed.z turns per
        // second.
        if (isSpin)
            transform.RotateAround(this.transform.position, transform.parent.TransformDirection( BulletLocalDirection.normalized), SpinSpeed.z * 360 * Time.deltaTime);
    }
    /// <summary>
    /// Caches components the same way as SkillBulletProjectile.PreSetup, then also turns the bullet
    /// to face BulletLocalDirection when isLookAt is set.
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

        if (isLookAt)
        {
            this.transform.rotation = Quaternion.LookRotation(transform.parent.TransformDirection(BulletLocalDirection.normalized));
        }
    }

    /// <summary>
    /// Builds the same skillProcess layout as SkillBulletProjectile's export, from the collider and
    /// EfxData, and stores it in SkillSystem.PrcTempCopy.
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
        EfxData.ForEach(efx => {
            // Grouping uses exact float equality on StartTime.
            SkillSystem.skillEvent OnTimeEvent = newPrc.Events.Find(ev => ev.EventType == SkillSystem.skillEvent.eType.OnTime && ev.time == efx.StartTime);
            SkillSystem.skillAction Act = new SkillSystem.skillAction();
            Act.ActionType = SkillSystem.skillAction.aType.callObj;
            Act.callObj = efx.Obj;
            Act.offSetPosition = efx.position;
            Act.offSetRotation = efx.rotation;
            Act.offSetScale = efx.scale;
            Act.snapGround = efx.SnapGround;
            Act.ParentNode = SkillSystem.skillAction.parent.thisProcess;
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
        // evtID and actID become list indices, and each event's unq ends at twice its action
        // count.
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
    /// Clones this object with an "_Sr" naming scheme based on the parent's name, then removes this
    /// component from the clone.
    /// </summary>
    [ContextMenu("Create SkillSys Obj")]
    private void createSysObj()
    {
        GameObject newobj = GameObject.Instantiate(this.gameObject) as GameObject;

        if (this.gameObject.transform.parent.gameObject.name.Contains("objEfxCha"))
        {
            newobj.name = this.gameObject.transform.parent.gameObject.name + "_Sr";
        }
        else if (this.gameObject.transform.parent.gameObject.name.Contains("objefx_mon"))
        {
            newobj.name = this.gameObject.transform.parent.gameObject.name.Insert(16, "x_Sr");
        }
        GameObject.DestroyImmediate(newobj.GetComponent<SkillBulletStraight>());
    }
}
