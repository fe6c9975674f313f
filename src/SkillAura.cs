/*
 * Runs an area-of-effect aura on top of SkillBullet. StartSkill places the aura on its owner,
 * blends size and tick period by charge rate, and stamps StartTime, which all later timing is
 * measured from. The trigger callbacks add colliders to DetectUnit and give each one a single
 * entry hit through HitUnit while the AoeTime window is open. FixedUpdate then waits for the
 * window to open and calls AOETrigger on every detected collider once per Interval.z until it
 * closes, while LateUpdate keeps the aura on the owner. Two context-menu helpers export the
 * settings as SkillSystem process data or clone the object.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System;

[AddComponentMenu("BlastBreaker/Skill/Aura")]
public class SkillAura : SkillBullet
{
    public enum AuraTypes
    {
        skillActive,
        skillCharge,
        efxOnly,
    }

    [Header("--Aura Setup-------------")]
    public bool isFollowOwner = true;

    public AuraTypes Type;

    /// <summary>
    /// x and y are the uncharged and fully charged sizes, blended by MathX.Lerp with
    /// info.ChargeRate in StartSkill; z holds that result and is passed to ResizeCollinder.
    /// </summary>
    public Vector3 AuraSize = Vector3.one;
    /// <summary>
    /// Same blend as AuraSize; z is the tick period that FixedUpdate hands to AoeInterval.Check.
    /// </summary>
    public Vector3 Interval = Vector3.one;
    public IntervalX AoeInterval = new IntervalX();    

    /// <summary>
    /// x is the delay after StartTime before hits begin, and y is when they stop. StartSkill
    /// subtracts DelayTime from both, so (0.5, 3) with a 0.2 delay becomes (0.3, 2.8).
    /// </summary>
    public Vector2 AoeTime = Vector2.one;
    public bool StartAoeDamage = false;
    public float StartTime = 0;
    /// <summary>
    /// Seconds after StartTime before LateUpdate stops following the owner; the default of 10000
    /// keeps the aura following for as long as it normally lives.
    /// </summary>
    public float unFollowAuraDelay = 10000;

    /// <summary>
    /// Colliders currently inside the trigger: added on enter even outside the hit window, removed
    /// on exit, and purged of destroyed entries before each pulse.
    /// </summary>
    public List<Collider> DetectUnit = new List<Collider>();
    /// <summary>
    /// Instance IDs that already took the entry hit. Exit does not remove them, so leaving and
    /// re-entering gives no second entry hit.
    /// </summary>
    public List<int> HitUnit = new List<int>();

    /// <summary>
    /// Two phases: before the window opens, wait for StartTime + AoeTime.x, fire one pulse only if
    /// that offset is positive, and stamp lastTime; after that, tick through AoeInterval.
    /// </summary>
    void FixedUpdate()
    {
        if (EnebleSkill)
        {
            UpdateFade();
            if (!StartAoeDamage)
            {
                if (Time.time > StartTime + AoeTime.x)
                {
                    StartAoeDamage = true;
                    if (AoeTime.x > 0)
                    {
                        ApplyAoeDamage();
                    }
                    AoeInterval.lastTime = Time.time;
                }
            }
            else
            {             
                // Checks keep running after StartTime + AoeTime.y, but no pulse fires past that
                // point.
                if (AoeInterval.Check(Time.time, Interval.z))
                {
                    if (Time.time < StartTime + AoeTime.y)
                    {
                        ApplyAoeDamage();
                    }
                }
            }

            spinBullet();
        }
    }
    /// <summary>
    /// Only the position is copied from the owner node, never its rotation.
    /// </summary>
    void LateUpdate()
    {
        if (EnebleSkill && isFollowOwner)
        {
            transform.position = info.OwnerNode.position;

            if(Time.time > StartTime+unFollowAuraDelay)
            {
                isFollowOwner = false;
            }
        }
    }

    public void OnTriggerEnter(Collider c)
    {
        recTriggerEnter(c);
    }

    void OnTriggerExit(Collider c)
    {
        recTriggerExit(c);
    }

    /// <summary>
    /// Player and Character tags must pass chkHitCondition with both teams; a target without a
    /// UnitDirector counts as team 0. Creature, Monster, Prop and Land skip the team check, and
    /// other tags are ignored. The entry hit needs StartTime + x &lt;= now &lt;= StartTime + y,
    /// both ends inclusive. With StartTime 10 and AoeTime (0.5, 3), a unit entering at 11 is hit at
    /// once, while one entering at 9 would only be detected and picked up by later ticks.
    /// </summary>
    public void recTriggerEnter(Collider c)
    {
        UnitDirector.types targetType;

        int isTeamOwner = 0;
        int isTeamTarget = 0;

        isTeamOwner = info.OwnerDirector.team;

        if (c.GetComponent<UnitDirector>())
        {
            isTeamTarget = c.GetComponent<UnitDirector>().team;
        }

        if (c.CompareTag("Player") || c.CompareTag("Character"))
        {
            targetType = UnitDirector.types.Character;
            if (chkHitCondition(info.targetType, info.ownerType, targetType, isTeamOwner, isTeamTarget))
            {
                if (!HitUnit.Contains(c.GetInstanceID()))
                {
                    if (Time.time >= StartTime + AoeTime.x && Time.time <= StartTime + AoeTime.y)
                    {
                        HitUnit.Add(c.GetInstanceID());
                        AOETrigger(c);
                    }
                }
                if (!DetectUnit.Contains(c))
                    DetectUnit.Add(c);
            }
        }
        else if (c.CompareTag("Creature") || c.CompareTag("Monster"))
        {
            targetType = UnitDirector.types.Monster;
            if (!HitUnit.Contains(c.GetInstanceID()))
            {
                if (Time.time >= StartTime + AoeTime.x && Time.time <= StartTime + AoeTime.y)
                {
                    HitUnit.Add(c.GetInstanceID());
                    AOETrigger(c);
                }
            }
            if (!DetectUnit.Contains(c))
                DetectUnit.Add(c);
        }
        else if (c.CompareTag("Prop") || c.CompareTag("Land"))
        {
            if (!HitUnit.Contains(c.GetInstanceID()))
            {
                if (Time.time >= StartTime + AoeTime.x && Time.time <= StartTime + AoeTime.y)
                {
                    HitUnit.Add(c.GetInstanceID());
                    AOETrigger(c);
                }
            }
            if (!DetectUnit.Contains(c))
                DetectUnit.Add(c);
        }
    }

    public void recTriggerExit(Collider c)
    {
        if (DetectUnit.Contains(c))
            DetectUnit.Remove(c);
    }

    /// <summary>
    /// List.Contains and the == test go through UnityEngine.Object equality, so destroyed colliders
    /// count as null and are dropped here.
    /// </summary>
    public void DetectUnitClearNull()
    {
        if (DetectUnit.Contains(null))
        {
            DetectUnit.RemoveAll(none =>
            {
                return none == null;
            });
        }
    }

    /// <summary>
    /// Ignores HitUnit, so every collider still inside is triggered on every tick. Stamping
    /// lastTime restarts the interval from this pulse.
    /// </summary>
    public void ApplyAoeDamage()
    {
        DetectUnitClearNull();
        DetectUnit.ForEach(c =>
        {
            if (c != null)
                AOETrigger(c);
        });
        AoeInterval.lastTime = Time.time;
    }

    /// <summary>
    /// isAoeAura is set before the base call runs, and info is read only after it. The owner is
    /// messaged with DontRequireReceiver, so an owner that has no actLoadEfx_GetAura handler raises
    /// no error.
    /// </summary>
    public override void StartSkill(SkillControl.SkillInfo newInfo)
    {
        isAoeAura = true;
        base.StartSkill(newInfo);

        transform.position = info.OwnerNode.position;

        AuraSize.z = MathX.Lerp(AuraSize.x, AuraSize.y, info.ChargeRate);
        Interval.z = MathX.Lerp(Interval.x, Interval.y, info.ChargeRate);

        if(newInfo.DelayTime>0)
        {
            AoeTime.x -= newInfo.DelayTime;
            AoeTime.y -= newInfo.DelayTime;

        }
        DetectUnitClearNull();
        StartTime = Time.time;

        info.OwnerNode.SendMessage("actLoadEfx_GetAura", this, SendMessageOptions.DontRequireReceiver);

        ResizeCollinder(AuraSize.z);
    }

    /// <summary>
    /// SpinSpeed.z is in turns per second: 0.5 becomes 180 degrees per second about world up,
    /// pivoting on the aura's own position.
    /// </summary>
    public void spinBullet()
    {
        if (isSpin)
        {
            transform.RotateAround(transform.position, Vector3.up, SpinSpeed.z * 360 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Needs a parent that carries a SkillControl. GetComponentsInChildren includes this object
    /// itself, so its own renderers, audio, animations, particles and tints are collected along
    /// with its descendants'. TintData is rebuilt from scratch on each call.
    /// </summary>
    public void PreSetup()
    {
        Root = transform.parent.GetComponent(typeof(SkillControl)) as SkillControl;

        childObj = gameObject.GetComponentsInChildren(typeof(Transform));

        List<Renderer> tmpRend = new List<Renderer>();
        List<AudioSource> tmpSdr = new List<AudioSource>();
        List<Animation> tmpAnim = new List<Animation>();
        List<ParticleSystem> tmpPS = new List<ParticleSystem>();
        TintData = new List<EffectAuraTint>();

        for (int i = 0; i < childObj.Length; i++)
        {
            if ((childObj[i] as Transform).GetComponent<Renderer>())
            {
                tmpRend.Add((childObj[i] as Transform).GetComponent<Renderer>());
            }
            if (childObj[i].GetComponent<AudioSource>())
            {
                tmpSdr.Add(childObj[i].GetComponent<AudioSource>());
            }

            if (childObj[i].GetComponent<Animation>())
            {
                tmpAnim.Add(childObj[i].GetComponent<Animation>());
            }

            if (childObj[i].GetComponent<ParticleSystem>())
            {
                tmpPS.Add(childObj[i].GetComponent<ParticleSystem>());
            }

            if (childObj[i].GetComponent<EffectAuraTint>())
            {
                TintData.Add(childObj[i].GetComponent<EffectAuraTint>());
            }
        }
        BulletRenderer = tmpRend.ToArray();
        BulletAudio = tmpSdr.ToArray();
        BulletAnimation = tmpAnim.ToArray();
        BulletParticleSystem = tmpPS.ToArray();
    }

    /// <summary>
    /// Waits AoeTime.x seconds before the prop receives damage from this transform, lining up with
    /// the opening of the hit window.
    /// </summary>
    private void recReaction_PropLocal(PropDamageControl propTarget)
    {
        StartCoroutine(returnPropReact(propTarget));       
    }

    IEnumerator returnPropReact(PropDamageControl propTarget)
    {
        yield return new WaitForSeconds(AoeTime.x);
        propTarget.recApplyDamage(transform);
    }

    /// <summary>
    /// Collider shape is taken from the first match in the order Box, Sphere, Capsule, Mesh. Timing
    /// uses LifeTime.x, AoeTime and the uncharged Interval.x. Without any collider, no Search or
    /// OnAnyHit data is written and only effect events are produced. The result goes to
    /// SkillSystem.PrcTempCopy.
    /// </summary>
    [ContextMenu("Copy to SkillSys Editor(aura)")]
    private void copytoPrcDataTemp()
    {
        SkillSystem.skillProcess temp = new SkillSystem.skillProcess();
        if (GetComponent<Collider>())
        {
            if (GetComponent<BoxCollider>())
            {
                BoxCollider tmp = GetComponent<BoxCollider>();
                temp.ColliderType = SkillSystem.skillProcess.cType.Box;
                temp.boxCenter = tmp.center;
                temp.boxSize = tmp.size;
            }
            else if (GetComponent<SphereCollider>())
            {
                SphereCollider tmp = GetComponent<SphereCollider>();
                temp.ColliderType = SkillSystem.skillProcess.cType.Sphere;
                temp.sphereCenter = tmp.center;
                temp.sphereRadius = tmp.radius;
            }
            else if (GetComponent<CapsuleCollider>())
            {
                CapsuleCollider tmp = GetComponent<CapsuleCollider>();
                temp.ColliderType = SkillSystem.skillProcess.cType.Capsule;
                temp.capsuleCenter = tmp.center;
                temp.capsuleDirection = (SkillSystem.skillProcess.capsuleDir)tmp.direction;
                temp.capsuleHigh = tmp.height;
                temp.capsuleRadius = tmp.radius;
            }
            else if (GetComponent<MeshCollider>())
            {
                MeshCollider tmp = GetComponent<MeshCollider>();
                temp.ColliderType = SkillSystem.skillProcess.cType.Mesh;
                temp.meshCovex = tmp.convex;
                temp.meshMesh = tmp.sharedMesh;
            }


            temp.ProcessType = SkillSystem.skillProcess.pType.Search;
            temp.LifeTime = LifeTime.x;
            temp.SearchStart = AoeTime.x;
            temp.SearchEnd = AoeTime.y;
            temp.SearchInterval = Interval.x;
            SkillSystem.skillEvent AoeDamage = new SkillSystem.skillEvent();
            AoeDamage.EventType = SkillSystem.skillEvent.eType.OnAnyHit;

            SkillSystem.skillAction AoeAction = new SkillSystem.skillAction();
            AoeAction.ActionType = SkillSystem.skillAction.aType.castDamage;

            AoeDamage.Actions.Add(AoeAction);
            temp.Events.Add(AoeDamage);
        }

        EfxData.ForEach(efx =>
        {

            // Effects that share a StartTime are grouped into one OnTime event rather than each
            // getting a new one.
            SkillSystem.skillEvent tmpEvt = temp.Events.Find(ev => { return ev.EventType == SkillSystem.skillEvent.eType.OnTime && ev.time == efx.StartTime; });
            SkillSystem.skillAction callEfxAction = new SkillSystem.skillAction();
            callEfxAction.ActionType = SkillSystem.skillAction.aType.callObj;
            callEfxAction.callObj = efx.Obj;
            callEfxAction.offSetPosition = efx.position;
            callEfxAction.offSetRotation = efx.rotation;
            callEfxAction.offSetScale = efx.scale;
            callEfxAction.snapGround = efx.SnapGround;

            // Parent defaults to thisProcess; only a Follow effect on StartPoint, OwnerPoint or
            // SnapBone is reparented. SnapTransfrom changes only the offset reference.
            callEfxAction.ParentNode = SkillSystem.skillAction.parent.thisProcess;
            switch (efx.SnapType)
            {
                case SkillControl.SkillEfxData.Snap.StartPoint:
                    callEfxAction.Relative = SkillSystem.skillAction.offsetType.ProcessRoot;
                    if (efx.Follow)
                    { callEfxAction.ParentNode = SkillSystem.skillAction.parent.ProcessRoot; }
                    break;
                case SkillControl.SkillEfxData.Snap.OwnerPoint:
                    callEfxAction.Relative = SkillSystem.skillAction.offsetType.owner;
                    if (efx.Follow)
                    { callEfxAction.ParentNode = SkillSystem.skillAction.parent.owner; }
                    break;
                case SkillControl.SkillEfxData.Snap.SnapBone:
                    callEfxAction.Relative = SkillSystem.skillAction.offsetType.ownerBone;
                    callEfxAction.boneSnapOwner = efx.SnapBone;
                    if (efx.Follow)
                    { callEfxAction.ParentNode = SkillSystem.skillAction.parent.ownerBone; }
                    break;
                case SkillControl.SkillEfxData.Snap.SnapTransfrom:
                    callEfxAction.Relative = SkillSystem.skillAction.offsetType.thisProcess;


                    break;
                default:
                    break;
            }

            if (tmpEvt != null)
            {
                tmpEvt.Actions.Add(callEfxAction);
            }
            else
            {

                SkillSystem.skillEvent PlayEfxEvent = new SkillSystem.skillEvent();
                PlayEfxEvent.EventType = SkillSystem.skillEvent.eType.OnTime;
                PlayEfxEvent.time = efx.StartTime;
                PlayEfxEvent.Actions.Add(callEfxAction);
                temp.Events.Add(PlayEfxEvent);
            }


        });

        // IDs are list indexes. Each event's unq starts at its action count and rises once per
        // action, so an event with 3 actions ends at 6.
        temp.unq = temp.Events.Count;
        for (int i = 0; i < temp.Events.Count; i++)
        {
            temp.Events[i].evtID = i;
            temp.Events[i].unq = temp.Events[i].Actions.Count;
            for (int a = 0; a < temp.Events[i].Actions.Count; a++)
            {
                temp.Events[i].Actions[a].actID = a;
                temp.Events[i].unq++;
            }
        }

        SkillSystem.PrcTempCopy = temp;
    }

    /// <summary>
    /// Removing SkillAura from the clone leaves only its other components. Names follow the parent:
    /// "objEfxCha" parents give the parent name plus "_Ae", and "objefx_mon" parents need a name of
    /// at least 16 characters or Insert throws. Any other parent leaves Instantiate's default name.
    /// </summary>
    [ContextMenu("Create SkillSys Obj")]
    private void createSysObj()
    {
        GameObject newObj = GameObject.Instantiate(gameObject);
        if (transform.parent.gameObject.name.Contains("objEfxCha"))
        {
            newObj.name = transform.parent.gameObject.name + "_Ae";
        }
        else if (transform.parent.gameObject.name.Contains("objefx_mon"))
        {
            newObj.name = transform.parent.gameObject.name.Insert(16, "x_Au");
        }


        DestroyImmediate(newObj.GetComponent<SkillAura>());
    }
}
