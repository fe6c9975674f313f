/*
 * Drives one skill projectile or area effect in Unity. Awake leaves it inert, and StartSkill
 * brings it to life: it resolves charge-dependent values, schedules its own destruction, enables
 * its renderers, audio and particles, and spawns timed child effects and tints. Triggers go
 * through BulletTrigger, which sends recReaction_Prop or recReaction_Unit messages to what was
 * hit. recReaction_UnitBack and recReaction_PropBack take a ReactionInfo, apply damage through
 * ReactApply and clear the bullet once HitCount reaches MaxHits. Every removal path through
 * DestroyBullet reports to Root before destroying, and OnDestroy launches chained bullets only
 * when ClearImmediately has stored a timestamp.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Linq;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Skill/Bullet")]
public class SkillBullet : MonoBehaviour
{
	//show effect info
    public bool ShowGizmo = false;
    public bool EfxToggle = false;

    /// <summary>
    /// Set by StartSkill, setSkillInfo or SetBulletInfo; triggers, destruction and OnDestroy
    /// chaining all read it, so one of these must run first.
    /// </summary>
    protected SkillControl.SkillInfo info;
    public Component[] childObj;

    public bool InterruptAble = false;

    public bool isFading = false;
    public bool isFadeIn = false;
    public bool isFadeOut = false;
    public float FadeInTime = 0;
    public float FadeOutTime = 0;
    /// <summary>
    /// These four arrays must be assigned, even if empty: EnableThis and DisableThis loop over
    /// them, and Awake calls DisableThis.
    /// </summary>
    public Renderer[] BulletRenderer;
    public AudioSource[] BulletAudio;
    public Animation[] BulletAnimation;
    public ParticleSystem[] BulletParticleSystem;

    public bool isLookAt = false;
    public bool calDirFromOwner = false;
    public bool isSpin = false;
    /// <summary>
    /// MaxHits is computed by StartSkill from MaxHitCount, while HitCount only rises in ReactApply
    /// when a hit passes chkHitCondition.
    /// </summary>
    public int MaxHits = 0;
    public int HitCount = 0;

    /// <summary>
    /// For LifeTime, Speed, Scacle and SpinSpeed, x and y are the ends of the charge range and
    /// StartSkill writes the blended value into z.
    /// </summary>
    public Vector3 LifeTime = Vector3.one;
    public Vector3 Speed = Vector3.one;
    public Vector3 Scacle = Vector3.one;
    public bool haveStartTime = true;
    /// <summary>
    /// StartSkill and DestroyBullet set this to (0,1) for a fade-in and (1,0) for a fade-out; x is
    /// the value written to shader alpha and audio volume.
    /// </summary>
    public Vector2 FadeBlend = Vector2.zero;

    /// <summary>
    /// LookAt aims along the difference between these two world positions.
    /// </summary>
    protected Vector3 PosWCurrent = Vector3.zero;
    protected Vector3 PosWPrev = Vector3.zero;
    public Vector3 SpinSpeed = Vector3.zero;
    /// <summary>
    /// Blended over charge like LifeTime, then floored into MaxHits.
    /// </summary>
    public Vector3 MaxHitCount = Vector3.one;
    public int HitCountDown = 1;

    /// <summary>
    /// Stays -1 unless ClearImmediately stores a time; OnDestroy spawns chain bullets only when
    /// this is zero or more.
    /// </summary>
    public float TimeStampDestroy = -1;

    public List<SkillControl.SkillEfxData> EfxData = new List<SkillControl.SkillEfxData>();
    public List<EffectAuraTint> TintData = new List<EffectAuraTint>();
    /// <summary>
    /// BulletTrigger sets both to the same collider; GetChainPoint and OnDestroy use
    /// LastHitCollinder to place chain bullets.
    /// </summary>
    public Collider LastHitCollinder;
    public Collider LastHitUnit;

    public bool EnebleSkill = false;
    
    public SkillControl Root;

    public enum DestroyTypes
    {
        Self = 0,
        Parent,
        Root,
    }

    public Vector3 PosLCurrent = Vector3.zero;
    public Vector3 PosLPrev = Vector3.zero;
    public string DebugSpeed;

    [HideInInspector]
    protected bool isAoeAura = false;
    public enum DamageDirTypes
    {
        UpToCollinder = 0,
        FollowZdir,
        RevetZdir,
    }
    public DamageDirTypes DamageDirType = DamageDirTypes.UpToCollinder;

	
	// Use this for initialization
	void Awake ()
	{
        // Keeps the bullet hidden, silent and non-colliding until StartSkill; this requires a
        // Rigidbody on the same object.
        DisableThis();
    }

    void Start()
    {
    }
    public void setSkillInfo(SkillControl.SkillInfo newInfo)
    {
        info = newInfo;
    }
	public virtual void StartSkill(SkillControl.SkillInfo newInfo)
    {
        info = newInfo;
		// Only bullets with a collider are registered with Unit under UniqueSubId, and
		// DestroyBullet and ClearChild unregister under the same check.
		if(transform.GetComponent<Collider>())
		{
			if (info.OwnerDirector.unitType == UnitDirector.types.Character)
			{
				// A non-player character's id is offset by 10000000, so the id it registers
				// differs from a player's with the same base id.
				info.UniqueSubId += info.OwnerDirector.GetComponent<ChaDirector>().isPlayer ? 0 : 10000000;
			}
			else if (info.OwnerDirector.unitType == UnitDirector.types.Monster)
			{
				
			}
			Unit.addSkillEffect(info.UniqueSubId,this.transform);
		}
        Speed.z = MathX.Lerp(Speed.x, Speed.y, info.ChargeRate);
        LifeTime.z = MathX.Lerp(LifeTime.x, LifeTime.y, info.ChargeRate);
        Scacle.z = MathX.Lerp(Scacle.x, Scacle.y, info.ChargeRate);
        SpinSpeed.z = MathX.Lerp(SpinSpeed.x, SpinSpeed.y, info.ChargeRate);

        // Flooring turns the blended count into an integer, so a blended 2.7 gives MaxHits 2.
        MaxHits = Mathf.FloorToInt(MathX.Lerp(MaxHitCount.x, MaxHitCount.y, info.ChargeRate));

        // The delay already spent is taken off the lifetime; a blended 3 with DelayTime 0.5 leaves
        // 2.5 seconds, and a negative result makes DestroyBullet remove the bullet at once.
        LifeTime.z -= info.DelayTime;
        StartCoroutine(DestroyBullet(LifeTime.z));

        PosWCurrent = transform.position;
        PosWPrev = PosWCurrent;
        PosLCurrent = transform.localPosition;
        PosLPrev = PosLCurrent;
        // EnableThis ends in StartFade, which resets alpha and volume for a fade-in or for full
        // visibility.
        EnableThis();

        // This multiplies the current scale, so each further StartSkill call compounds it.
        transform.localScale *= Scacle.z;
        // This reseeds Unity's global Random from the request time in milliseconds, so runs with
        // the same request time draw the same random sequence; it affects every Random user.
        UnityEngine.Random.seed = (int)(info.reqTimeStampInSec * 1000);
        for (int i = 0; i < EfxData.Count; i++)
        {
            // Effect start times are shifted by the same delay; a negative result starts the
            // effect after a zero wait.
            StartCoroutine(EfxStart(EfxData[i].StartTime - newInfo.DelayTime, EfxData[i]));
        }

        TintData.ForEach(tint =>
        {
            // Each tint is delivered to the owner node after its own delay.
            StartCoroutine(TintStart(tint.getData(),info.OwnerNode));
        });
        
    }

    IEnumerator EfxStart(float WaitTime, SkillControl.SkillEfxData data)
    {
        // A non-positive wait still yields, so no effect spawns inside the StartSkill call itself.
        if (WaitTime > 0)
        {
            yield return new WaitForSeconds(WaitTime);
        }
        else
        {
            yield return new WaitForSeconds(0f);
        }

        if (data != null && data.Obj != null)
        {
            Vector3 startPos = transform.position;
            // SnapType picks the spawn point and the transform the effect attaches to; any other
            // type keeps the bullet position and whatever FollowTransform already held.
            switch (data.SnapType)
            {
                case SkillControl.SkillEfxData.Snap.StartPoint:
                    startPos = Root.transform.position;
        			data.FollowTransform = Root.transform;
                    break;

                case SkillControl.SkillEfxData.Snap.OwnerPoint:
                    startPos = info.OwnerNode.transform.position;
        			data.FollowTransform = info.OwnerNode.transform;
                    break;

                case SkillControl.SkillEfxData.Snap.SnapBone:
                    // A bone missing from unitBonesHash throws, and the catch only logs, leaving
                    // startPos at the bullet and FollowTransform unchanged.
                    try
                    {
                        startPos = info.OwnerDirector.unitBones[info.OwnerDirector.unitBonesHash[data.SnapBone]].position;
						data.FollowTransform = info.OwnerDirector.unitBones[info.OwnerDirector.unitBonesHash[data.SnapBone]];
                    }
                    catch (System.Exception)
                    {
                        DebugX.LogWarning(Root.gameObject.name + "-" + gameObject.name + " " + data.Obj + " " + data.SnapBone + " pos :" + data.position);
                    }
                    break;

                case SkillControl.SkillEfxData.Snap.SnapTransfrom:
                    startPos = transform.position;
			        data.FollowTransform = transform;
                    break;
            }
			// A '#' in the prefab name has it resolved by surface through EffectSurfaceLoader, and
			// the result overwrites data.Obj, so later spawns use the resolved prefab directly.
			if(data.Obj.name.Contains("#"))
			{
				data.Obj = data.Obj.GetComponent<EffectSurfaceLoader>().getObject(info.OwnerDirector.surface);
			}
            if (data.SnapGround)
            {
                // Casts down 5 units from just above the point against the solid mask; on a miss
                // the unsnapped point is kept.
                Vector3 rayOriginPos = startPos + Vector3.up * 0.01f;
                RaycastHit hit;
                if (Physics.Raycast(rayOriginPos, -Vector3.up, out hit, 5f, (int)LayerMaskX.solid()))
                {
                    startPos = hit.point;
                }
            }
            data.ObjInScene = GameObject.Instantiate(data.Obj, startPos, transform.rotation) as GameObject;
            data.ObjInScene.SendMessage("GetUnitDer", info.OwnerDirector, SendMessageOptions.DontRequireReceiver);

            // With refRoot on a bone or transform snap, the effect is first parented to Root, so
            // the position offset below is applied in Root's space before it is reparented to
            // FollowTransform.
            if (data.refRoot && (data.SnapType == SkillControl.SkillEfxData.Snap.SnapBone || data.SnapType == SkillControl.SkillEfxData.Snap.SnapTransfrom))
            {
                data.ObjInScene.transform.parent = Root.transform;
            }
            else
			{
				if(data.FollowTransform!=null)
				{
            		data.ObjInScene.transform.parent = data.FollowTransform;
				}
				else
				{
					UnityEngine.Debug.LogWarning("no follow");
					data.ObjInScene.transform.parent = this.transform;
				}	
            }

            // The offset is added to the current local position, while rotation and scale are set
            // outright.
            data.ObjInScene.transform.localPosition += data.position;
            data.ObjInScene.transform.localEulerAngles = data.rotation;
            data.ObjInScene.transform.localScale = data.scale;
            if (data.refRoot && (data.SnapType == SkillControl.SkillEfxData.Snap.SnapBone || data.SnapType == SkillControl.SkillEfxData.Snap.SnapTransfrom))
            {
                // Reparenting through Transform.parent keeps the world pose set while under Root.
                data.ObjInScene.transform.parent = data.FollowTransform;
            }
            // Non-following effects are moved under EffectRoot after placement, so they keep their
            // pose but no longer track the bone or bullet.
            if (!data.Follow)
            {
                data.ObjInScene.transform.parent = ClientManager.EffectRoot;
            }
        }
    }

    IEnumerator TintStart(EffectAuraTint.Data tintData, Transform MsgObj)
    {
        yield return new WaitForSeconds(tintData.delay);
        // Sent without DontRequireReceiver, so the owner is expected to handle efxAuraTint.
        MsgObj.SendMessage("efxAuraTint", tintData);
    }

    public void LookAt()
    {
        // A zero direction is skipped because LookRotation needs a non-zero forward vector.
        if (isLookAt && (PosWCurrent - PosWPrev != Vector3.zero))
        {
            transform.rotation = Quaternion.LookRotation((PosWCurrent - PosWPrev),transform.up);
        }
    }

    public void StartFade()
    {
        // A fade-in starts fully transparent and silent; otherwise alpha is 1, volume is the
        // user's sfx volume, and no fade runs.
        if (isFadeIn)
        {
            FadeBlend = new Vector2(0, 1);
            for (int i = 0; i < BulletRenderer.Length; i++)
            {
                BulletRenderer[i].material.SetFloat(GameManager.shaPropId_SkillAlpha, FadeBlend.x);
            }
            for (int i = 0; i < BulletAudio.Length; i++)
            {
                BulletAudio[i].volume = FadeBlend.x * Config.userConfig.sfxVolume;
            }

            isFading = true;
        }
        else
        {
            FadeBlend = new Vector2(1, 1);
            for (int i = 0; i < BulletRenderer.Length; i++)
            {
                BulletRenderer[i].material.SetFloat(GameManager.shaPropId_SkillAlpha, FadeBlend.x);
            }
            for (int i = 0; i < BulletAudio.Length; i++)
            {
                BulletAudio[i].volume = FadeBlend.x * Config.userConfig.sfxVolume;
            }
            isFading = false;
        }
    }

    public void UpdateFade()
    {
        // This is meant to be called each frame from elsewhere; the rate is the inverse of the
        // fade time, so a time of zero gives an infinite rate.
        if (isFadeIn)
        {
            FadeBlend = MathX.Fade01(FadeBlend, 1 / FadeInTime);
            if (FadeBlend.x >= 1)
            {
                isFadeIn = false;
                isFading = false;
            }
        }
        else
        {
            // When no fade-in is running, FadeBlend still advances at the fade-out rate, but it is
            // only applied once DestroyBullet sets isFading.
            FadeBlend = MathX.Fade01(FadeBlend, 1 / FadeOutTime);
        }
        if (isFading)
        {
            for (int i = 0; i < BulletRenderer.Length; i++)
            {
                BulletRenderer[i].material.SetFloat(GameManager.shaPropId_SkillAlpha, FadeBlend.x);
            }
            for (int i = 0; i < BulletAudio.Length; i++)
            {
                BulletAudio[i].volume = FadeBlend.x * Config.userConfig.sfxVolume;
            }
        }
    }

    /// <summary>
    /// The delay selects the branch: a negative delay destroys in the same frame, zero waits one
    /// frame, and a positive delay waits that long, ending with a fade when isFadeOut is set.
    /// </summary>
    public IEnumerator DestroyBullet(float time)
    {
        if (time<0)
        {
			if(transform.GetComponent<Collider>())
			{
	            Unit.removeSkillEffect(info.UniqueSubId);
	            // For Player or Monster owners, the effect registered in ClientManager under the
	            // same id is also told to ClearImmediately.
	            if (info.OwnerNode.CompareTag("Player") || info.OwnerNode.CompareTag("Monster"))
	            {
	                if (ClientManager.skillEffects.ContainsKey(info.UniqueSubId))
	                {
	                    ClientManager.skillEffects[info.UniqueSubId].SendMessage("ClearImmediately", Time.time, SendMessageOptions.DontRequireReceiver);
	                }
	            }
			}
			// Every branch reports to Root before Destroy, so Root can track its remaining
			// children.
			Root.reportChildDestory();
            Destroy(gameObject);
        }
        else if (!isFadeOut)
        {
            if (time > 0)
            {
                yield return new WaitForSeconds(time);
            }
            else
            {
                yield return null;
            }
            
			if(transform.GetComponent<Collider>())
			{
            	if (ClientManager.skillEffects.ContainsKey(info.UniqueSubId))
            	{
                	ClientManager.skillEffects.Remove(info.UniqueSubId);
            	}
			}
			Root.reportChildDestory();
            Destroy(gameObject);
        }
        else
        {
            // With time 3 and FadeOutTime 1, the bullet stays fully visible for 2 seconds, fades
            // during the last second, then is removed.
            yield return new WaitForSeconds(time - FadeOutTime);
            isFading = true;
            FadeBlend = new Vector2(1, 0);
            yield return new WaitForSeconds(FadeOutTime);
			
			if(transform.GetComponent<Collider>())
			{
            	if (ClientManager.skillEffects.ContainsKey(info.UniqueSubId))
            	{
                	ClientManager.skillEffects.Remove(info.UniqueSubId);
            	}
			}
			Root.reportChildDestory();
            Destroy(gameObject);
        }
	}

    public void Clear(float time)
    {
        // Spawned effects are destroyed right away, including those parented elsewhere, even when
        // the bullet itself is removed later.
        StartCoroutine(DestroyBullet(time));

        EfxData.ForEach(efx =>
        {
            if (efx.ObjInScene != null)
            {
                Destroy(efx.ObjInScene);
            }
        });
    }

    public void ClearImmediately(float timeStamp)
    {
        // Storing a timestamp here is the only path in this class that lets OnDestroy fire chain
        // bullets.
        TimeStampDestroy = timeStamp;
        Clear(-1);
    }

    public void ClearInterrupt()
    {
        // Only effects marked DestroyOnInterrupt are removed; the others stay in the scene.
        StartCoroutine(DestroyBullet(-1));

        EfxData.ForEach(efx =>
        {
            if (efx.ObjInScene != null && efx.DestroyOnInterrupt)
            {
                Destroy(efx.ObjInScene);
            }
        });
    }

    /// <summary>
    /// This destroys without reporting to Root and without removing spawned effects.
    /// </summary>
    public void ClearChild()
    {
		
		if(transform.GetComponent<Collider>())
		{
			if (ClientManager.skillEffects.ContainsKey(info.UniqueSubId))
			{
			    ClientManager.skillEffects.Remove(info.UniqueSubId);
			}
		}
        Destroy(gameObject);
    }


    public void OnTriggerEnter(Collider HitCollider)
    {
        recTriggerEnter(HitCollider);
    }

    /// <summary>
    /// This is public so other components can forward their trigger events into the same hit logic.
    /// </summary>
    public void recTriggerEnter(Collider HitCollider)
    {
        BulletTrigger(HitCollider);
    }

    public void recTriggerExit(Collider HitCollider)
    {
    }

    public void ResizeCollinder(float size)
    {
		// Only the first collider type found is scaled: box, then sphere, then capsule.
		if(gameObject.GetComponent<BoxCollider>())
		{
			gameObject.GetComponent<BoxCollider>().size *= size;
		}
		else if(gameObject.GetComponent<SphereCollider>())
		{
			gameObject.GetComponent<SphereCollider>().radius *= size;
		}
		else if(gameObject.GetComponent<CapsuleCollider>())
		{
			gameObject.GetComponent<CapsuleCollider>().radius *= size;
			gameObject.GetComponent<CapsuleCollider>().height *= size;
		}
    }

    public virtual void BulletTrigger(Collider HitCollider)
    {
		// Colliders listed in the owner's damageControlList are ignored entirely.
		if(info.OwnerDirector.damageControlList.Contains(HitCollider.gameObject.GetInstanceID()))
		{
			return;
		}
        if (HitCollider.CompareTag("Prop") || HitCollider.CompareTag("Land"))
        {
            // HitCount only rises in ReactApply, so this limits confirmed hits, not messages sent;
            // with MaxHits 0 every trigger just turns collision detection off.
            if (HitCount < MaxHits)
            {
                LastHitCollinder = HitCollider;
                LastHitUnit = HitCollider;
                
                HitCollider.SendMessage("recReaction_Prop", new Action.ReactionInfo(info.UniqueSubId, info.OwnerNode, this.transform, HitCollider.transform, true, calDirFromOwner), SendMessageOptions.DontRequireReceiver);

            }
            else
            {
                GetComponent<Rigidbody>().detectCollisions = false;
            }

        }
        else
        {
            if (HitCount < MaxHits)
            {
                LastHitCollinder = HitCollider;
                LastHitUnit = HitCollider;
                // Character targets are checked for team here, which needs a ChaDirector on the
                // hit collider; monster targets are filtered later by chkHitCondition.
                if (HitCollider.CompareTag("Player") || HitCollider.CompareTag("Character"))
                {
                    if (info.OwnerNode.GetComponent<MonDirector>())
                    {
                        HitCollider.SendMessage("recReaction_Unit", new Action.ReactionInfo(info.UniqueSubId, info.OwnerNode, this.transform, HitCollider.transform, true, calDirFromOwner), SendMessageOptions.DontRequireReceiver);
                    }
                    else if (info.OwnerNode.GetComponent<ChaDirector>() && HitCollider.GetComponent<ChaDirector>().team != info.OwnerDirector.extendCha.team)
                    {
                        HitCollider.SendMessage("recReaction_Unit", new Action.ReactionInfo(info.UniqueSubId, info.OwnerNode, this.transform, HitCollider.transform, true, calDirFromOwner), SendMessageOptions.DontRequireReceiver);
                    }
                }
                if (HitCollider.CompareTag("Creature") || HitCollider.CompareTag("Monster"))
                {
                    HitCollider.SendMessage("recReaction_Unit", new Action.ReactionInfo(info.UniqueSubId, info.OwnerNode, this.transform, HitCollider.transform, true, calDirFromOwner), SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                GetComponent<Rigidbody>().detectCollisions = false;
            }
        }
		
    }

    public void recReaction_UnitBack(Action.ReactionInfo ReactionInfo)
    {
		// A dead reactor is not damaged, but the hit limit is still checked.
		if(!ReactionInfo.reactorNode.GetComponent<UnitDirector>().isDead)
		{
        	ReactApply(ReactionInfo);
		}
        // MaxHits 0 means the limit never clears the bullet.
        if (MaxHits != 0)
        {
            if (HitCount >= MaxHits)
            {
                Clear(0);
            }
        }
    }


    public void ReactApply(Action.ReactionInfo ReactionInfo)
    {
        // Only owners tagged Player, Character or Monster apply anything; a reactor without a
        // UnitDirector is treated as team 0.
        if (info.OwnerNode.CompareTag("Player") || info.OwnerNode.CompareTag("Character") || info.OwnerNode.CompareTag("Monster"))
        {
            UnitDirector.types targetType;
            int OwnerTeam = 0;
            int HitTeam = 0;
            //is Owner Player/Monster
			OwnerTeam = info.OwnerDirector.team;

            if (ReactionInfo.reactorNode.GetComponent<UnitDirector>())
            {
                HitTeam = ReactionInfo.reactorNode.GetComponent<UnitDirector>().team;
            }

            //is target Player
            if (ReactionInfo.reactorNode.gameObject.CompareTag("Player") || ReactionInfo.reactorNode.gameObject.CompareTag("Character"))
            {
                targetType = UnitDirector.types.Character;
                if(chkHitCondition (info.targetType, info.ownerType, targetType, OwnerTeam, HitTeam))
                {
                    // Damage to a character comes only from a monster: characterDamage reads the
                    // owner's monster record, and a character owner has none.
                    if (ReactionInfo.damageApply && info.OwnerDirector is MonDirector)
                    {
                        ChaDirector HitChaDir = ReactionInfo.reactorNode.GetComponent(typeof(ChaDirector)) as ChaDirector;
                        ProcessManager.characterDamage((info.OwnerDirector as MonDirector).MonId, info.ownerId, info.actionId, getScrollDirection(calDirFromOwner ? info.OwnerDirector.transform : transform, ReactionInfo.reactorNode, HitChaDir.moveWorldDirection));
                    }
                    // The hit counts once the condition passes, even when no damage is sent.
                    HitCount++;
                }

            }//is target Monster
            else if (ReactionInfo.reactorNode.gameObject.CompareTag("Creature") || ReactionInfo.reactorNode.gameObject.CompareTag("Monster"))
            {
                targetType = UnitDirector.types.Monster;
                if (chkHitCondition(info.targetType, info.ownerType, targetType, OwnerTeam, HitTeam))
                {
                    if (ReactionInfo.damageApply)
                    {
                        MonDirector HitMonDir = ReactionInfo.reactorNode.GetComponent(typeof(MonDirector)) as MonDirector;
                        // getScrollDirection gives +1 when the reactor moves away from the source
                        // and -1 otherwise, with the source being the owner when calDirFromOwner
                        // is set.
                        ProcessManager.monsterDamage(HitMonDir.uniqueId, info.ownerId, info.actionId, getScrollDirection(calDirFromOwner ? info.OwnerDirector.transform : transform, ReactionInfo.reactorNode, HitMonDir.moveWorldDirection), ReactionInfo.damageOnPartIndex);
                    }
                    HitCount++;
                }
            }
            else if (ReactionInfo.reactorNode.gameObject.CompareTag("Prop"))
            {
                if (ReactionInfo.damageApply)
                {
                }
            }
        }

    }


    /// <summary>
    /// Allie succeeds only when both teams match, whatever the unit types. Enemy fails only for the
    /// same type on the same team, so a monster owner hitting a character of the same team still
    /// succeeds. Any other target type fails.
    /// </summary>
    public bool chkHitCondition(Skill.targetTypes skillType, UnitDirector.types OwnerType, UnitDirector.types HitType, int ownerTeam, int HitTeam)
    {
        if (skillType == Skill.targetTypes.Allie)
        {
            if (OwnerType == HitType)
            {
                if (ownerTeam == HitTeam)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (ownerTeam == HitTeam)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        else if (skillType == Skill.targetTypes.Enemy)
        {
            if (OwnerType == HitType)
            {
                if (ownerTeam == HitTeam)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    public void recReaction_Bullet()
    {

    }

    protected void recReaction_PropLocal(PropDamageControl propTarget)
    {
        // Prop damage is applied only when this bullet has a collider.
        if (this.transform.GetComponent<Collider>() != null)
        {
            propTarget.recApplyDamage(transform);
        }
    }

    void recReaction_PropBack(Action.ReactionInfo ReactionInfo)
    {
        // Unlike the unit path, there is no dead check before applying.
        ReactApply(ReactionInfo);
        if (MaxHits != 0)
        {
            if (HitCount >= MaxHits)
            {
                Clear(0);
            }
        }
    }

    /// <summary>
    /// Unlike BulletTrigger, this skips the hit limit, the damageControlList and the character team
    /// check.
    /// </summary>
    public void AOETrigger(Collider HitCollider)
    {
        if (HitCollider.CompareTag("Prop") || HitCollider.CompareTag("Land"))
        {
            HitCollider.SendMessage("recReaction_Prop", new Action.ReactionInfo(info.UniqueSubId, info.OwnerNode, this.transform, HitCollider.transform, true, calDirFromOwner), SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            if (HitCollider.CompareTag("Player") || HitCollider.CompareTag("Character"))
            {
                HitCollider.SendMessage("recReaction_Unit", new Action.ReactionInfo(info.UniqueSubId, info.OwnerNode, this.transform, HitCollider.transform, true, calDirFromOwner), SendMessageOptions.DontRequireReceiver);

            }
            if (HitCollider.CompareTag("Creature") || HitCollider.CompareTag("Monster"))
            {
                HitCollider.SendMessage("recReaction_Unit", new Action.ReactionInfo(info.UniqueSubId, info.OwnerNode, this.transform, HitCollider.transform, true, calDirFromOwner), SendMessageOptions.DontRequireReceiver);

            }
        }

    }


    public void OnDestroy()
    {
        if (info != null && info.ChainBullet != null)
        {
            if(info.ChainBullet.Count > 0)
            {
                // Chains fire only after ClearImmediately; lifetime expiry and Clear leave
                // TimeStampDestroy at -1.
                if (TimeStampDestroy >= 0)
                {
                    for (int i = 0; i < info.ChainBullet.Count; i++)
                    {
                        // Each chain bullet's own SkillBullet info is reused, so it must have been
                        // set earlier, and its request time becomes the clear time.
                        SkillControl.SkillInfo newSkillInfo = info.ChainBullet[i].GetComponent<SkillBullet>().info;
                        newSkillInfo.reqTimeStampInSec = TimeStampDestroy;
                        if (LastHitCollinder != null)
                        {
                            // GetChainPoint is used only when something was hit; otherwise each
                            // chain starts where this bullet died.
                            info.ChainBullet[i].transform.position = GetChainPoint(i);
                        }
                        else
                        {
                            info.ChainBullet[i].transform.position = transform.position;
                        }
                        info.ChainBullet[i].SendMessage("StartSkill", newSkillInfo, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

    public Vector3 GetChainPoint(int index)
    {
        DebugX.Log(index);
        Vector3 point = Vector3.zero;
        // ChainBulletOption must have an entry for every ChainBullet index.
        switch (info.ChainBulletOption[index])
        {
            case SkillControl.SkillInfo.ChainOption.OnGroundPoint:
                {
                    Ray LandCasting = new Ray(transform.position, Vector3.down);
                    int LayerMask = (int)LayerMaskX.prop();
                    RaycastHit LandCastloc;
                    // Casts 10 units down on the prop mask; a miss leaves the RaycastHit default
                    // point, Vector3.zero.
                    Physics.Raycast(LandCasting, out LandCastloc, 10f, LayerMask);
                    point = LandCastloc.point;
                }
                break;

            case SkillControl.SkillInfo.ChainOption.LastTransformPoint:
                {
                    point = transform.position;
                }
                break;

            case SkillControl.SkillInfo.ChainOption.TargetTransformPoint:
                {
                    if (LastHitCollinder != null)
                    {
                        point = LastHitCollinder.transform.position;
                    }
                    else
                    {
                        point = transform.position;
                    }
                }
                break;

            default:
                {
                    point = transform.position;
                }
                break;
        }

        return point;
    }
	
	
	public void SetBulletInfo(SkillControl.SkillInfo nInfo)
	{
		info = nInfo;
	}
    public void EnableThis()
    {
        EnebleSkill = true;

        // Like DisableThis, this needs a Rigidbody on the same object.
        GetComponent<Rigidbody>().detectCollisions = true;
        for (int i = 0; i < BulletAudio.Length; i++)
        {
            BulletAudio[i].volume = Config.userConfig.sfxVolume;
            BulletAudio[i].Play();
        }
        for (int i = 0; i < BulletAnimation.Length; i++)
        {
            BulletAnimation[i].Play();
        }
        for (int i = 0; i < BulletParticleSystem.Length; i++)
        {
            // Clearing before Play drops particles left over from before the bullet was disabled.
            BulletParticleSystem[i].Clear(true);
            ParticleSystem.EmissionModule emission = BulletParticleSystem[i].emission;
            emission.enabled = true;
            BulletParticleSystem[i].Play();
        }
        StartFade();
    }

    public void DisableThis()
    {
        EnebleSkill = false;

        GetComponent<Rigidbody>().detectCollisions = false;
        for (int i = 0; i < BulletAnimation.Length; i++)
        {
            BulletAnimation[i].Stop();
        }
        for (int i = 0; i < BulletParticleSystem.Length; i++)
        {
            BulletParticleSystem[i].Stop();
            BulletParticleSystem[i].Clear(true);
            ParticleSystem.EmissionModule emission = BulletParticleSystem[i].emission;
            emission.enabled = false;
        }
        for (int i = 0; i < BulletRenderer.Length; i++)
        {
            // Alpha 0 hides the renderers until StartFade sets alpha again.
            BulletRenderer[i].material.SetFloat("_SkillAlpha", 0);
        }
    }

    private float getScrollDirection(Transform local, Transform target, Vector3 moveWorldDirection)
    {
        // A zero offset normalizes to zero, which gives a dot of 0 and so +1.
        return (Vector3.Dot(Vector3.Normalize(target.position - local.position),moveWorldDirection) >= 0 ? 1f : -1f);
    }

    private int getMoveAlternateFromDirection(Transform local, Transform target, Vector3 moveWorldDirection)
    {
        // Same test as getScrollDirection, but it returns 1 or 0 instead of +1 or -1.
        if (Vector3.Dot(Vector3.Normalize(target.position - local.position), moveWorldDirection) >= 0)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public void preLoadEfx(ref List<GameObject> resObj)
    {
        for (int i = 0; i < EfxData.Count; i++)
        {
            // Each prefab is added as is, including null or repeated entries.
            resObj.Add(EfxData[i].Obj);
        }
    }

    public void sortEfx()
    {
        // OrderBy is stable, so effects with equal StartTime keep their order; the list is
        // replaced by a new one.
        EfxData = EfxData.OrderBy(ord => ord.StartTime).ToList();
    }
}
