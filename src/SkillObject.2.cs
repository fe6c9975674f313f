/*
 * Runs one spawned skill process on its own GameObject. Start calls recEnable, which lets the
 * cloned process attach its movement hooks, schedules timed and animation events against the spawn
 * delay, arms lifetime destruction and adds a trigger collider. Unity callbacks forward to the
 * process's delegate fields, and a coroutine fires LateFixed after every physics step. Trigger
 * contacts feed hitUnit. Search processes resolve hits in LateTriggerEnter or, for timer search,
 * in SearchIntervalFx; both end in recTriggerEnter, which counts hits and fires OnHit events.
 * ReactApply turns a reported reaction into a damage call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//프로세스에서 호출하는 오브젝트에 들어가는 스크립트
public class SkillObject : MonoBehaviour
{
    /// <summary>
    /// Root that spawned this object. It and ProcessData are assigned right after AddComponent,
    /// before Start runs on a later frame, and Start needs both.
    /// </summary>
    public SkillRootObject skillRoot;
    /// <summary>
    /// Per-object clone of a process definition. Update, FixedUpdate, LateUpdate and the LateFixed
    /// pump invoke its ObjFx delegates, and methods here add or remove themselves on them.
    /// </summary>
    public SkillSystem.skillProcess ProcessData;
    /// <summary>
    /// Reference point for distance sorting and the front test: the owner node's position when
    /// there is one, otherwise this object's position. LateTriggerEnter, the timer check in
    /// recEnable and SearchIntervalFx each overwrite it before use.
    /// </summary>
    Vector3 RefPos;
    /// <summary>
    /// Extension components of spawned objects, filled by skillAction.StartAction and notified
    /// through sendExtObjMsg.
    /// </summary>
    public List<SkillObjExtFx> objExt = new List<SkillObjExtFx>();
    /// <summary>
    /// Working copy of hitUnit for one LateTriggerEnter pass, so sorting and filtering do not
    /// reorder the shared list.
    /// </summary>
    List<Collider> tempCollider;
    /// <summary>
    /// Keys of coroutines still waiting. Each coroutine adds its key on start and removes it when
    /// done, so entries left at OnDestroy belong to ones cut short.
    /// </summary>
    List<string> CoroutineList = new List<string>();

    public void Awake()
    {
    }

    /// <summary>
    /// recEnable must run first. It calls StartSkill, which attaches the movement delegates and
    /// resets hitUnit, before the object registers with the root and the LateFixed pump starts.
    /// </summary>
    public void Start()
    {
        recEnable();
        skillRoot.AddSkillObject(this);
        StartCoroutine(LateFixed());
        StartCoroutine(initStartSearch());
    }

    /// <summary>
    /// Update, FixedUpdate and LateUpdate only forward to the matching delegate; with nothing
    /// attached the delegate is null and the frame does nothing.
    /// </summary>
    public void Update()
    {
        if (ProcessData.UpdateFx != null)
            ProcessData.UpdateFx(gameObject);
    }

    public void FixedUpdate()
    {
        if (ProcessData.FixedUpdateFx != null)
            ProcessData.FixedUpdateFx(gameObject);
    }

    public void LateUpdate()
    {
        if (ProcessData.LateUpdateFx != null)
            ProcessData.LateUpdateFx(gameObject);
    }

    /// <summary>
    /// Search processes only record a collider that passes calTag here and defer the hit to the
    /// next LateFixed call, so contacts from one physics step are sorted and handled together.
    /// Other process types count the hit at once.
    /// </summary>
    public void OnTriggerEnter(Collider HitCollider)
    {
        if (ProcessData.ProcessType == SkillSystem.skillProcess.pType.Search) {
            if (ProcessData.calTag(ProcessData.info.OwnerDirector, HitCollider)) {
                if (!ProcessData.info.hitUnit.Contains(HitCollider))
                    ProcessData.info.hitUnit.Add(HitCollider);
                // Removing before adding keeps exactly one subscription, however many colliders
                // enter in the same step.
                ProcessData.LateFixed -= LateTriggerEnter;
                ProcessData.LateFixed += LateTriggerEnter;
            }
        } else {
            // Non-search processes apply the search window and tag test inside recTriggerEnter.
            recTriggerEnter(HitCollider);
        }
    }

    public void OnTriggerExit(Collider HitCollider)
    {
        recTriggerExit(HitCollider);
    }

    /// <summary>
    /// Runs once after a physics step. It copies hitUnit, optionally drops targets behind the
    /// owner, orders the rest, passes each collider not yet in SearchRecord to recTriggerEnter,
    /// then unsubscribes itself. A collider stays in SearchRecord once handled, so remaining inside
    /// the trigger does not repeat the hit.
    /// </summary>
    public void LateTriggerEnter(GameObject g)
    {
        tempCollider = new List<Collider>(ProcessData.info.hitUnit);
        RefPos = ProcessData.info.OwnerNode != null ? ProcessData.info.OwnerNode.position : g.transform.position;
        // A negative dot product with the owner's forward means the target lies behind it.
        // Example: an owner at the origin facing +z and a target at (0,0,-2) give a dot of -1, so
        // the target is removed.
        if (ProcessData.SearchFrontOnly) {
            tempCollider.RemoveAll(c => Vector3.Dot(ExMethode.Direction(RefPos, c.transform.position).normalized, ProcessData.info.OwnerNode.forward) < 0f);
        }
        switch (ProcessData.SearchOrder) { //to select target
			case SkillSystem.skillProcess.sOrderType.near:
				// Sorting descending by squared distance and then reversing gives nearest first;
				// squared distance keeps the order without a square root. Example: distances 1 and
				// 3 give 1 and 9, so the collider at 1 comes first.
				tempCollider = tempCollider.OrderByDescending(c => ExMethode.DirectionWithVal(RefPos, c.transform.position).sqrMagnitude).Reverse().ToList();
                break;
            case SkillSystem.skillProcess.sOrderType.far:		
                tempCollider = tempCollider.OrderByDescending(c => ExMethode.DirectionWithVal(RefPos, c.transform.position).sqrMagnitude).ToList();
                break;
            case SkillSystem.skillProcess.sOrderType.random:		
                // A fresh random key per element shuffles the order.
                tempCollider = tempCollider.OrderByDescending(c => UnityEngine.Random.value).ToList();
                break;
        }
        // calSearchTime is checked per collider. A pass outside SearchStart..SearchEnd handles
        // nothing, and a collider it skips stays out of SearchRecord for a later pass.
        tempCollider.ForEach(c => {
            if (ProcessData.calSearchTime() && !ProcessData.SearchRecord.Contains(c)) {
                recTriggerEnter(c);
                ProcessData.SearchRecord.Add(c);
            }
        });
        ProcessData.LateFixed -= LateTriggerEnter;		
    }

    /// <summary>
    /// Fires OnDisable events and removes the trigger collider, then deregisters from the root,
    /// which moves pooled children under the effect root.
    /// </summary>
    public void OnDestroy()
    {
        recDisable();
        if (skillRoot != null) {
            skillRoot.RemoveSkillObject(this);
        }
        // Each key still listed belongs to a timed, animation or fixed-step coroutine that never
        // reached its end; each one is logged as a warning.
        if (CoroutineList.Count > 0) {
            CoroutineList.ForEach(crl => {
                DebugX.LogWarning(crl);
            });
        }
    }

    /// <summary>
    /// Pump that invokes LateFixed after every physics step for the object's whole life;
    /// LateTriggerEnter relies on it to run after the trigger callbacks of that step.
    /// </summary>
    public IEnumerator LateFixed()
    {
        while (true) {
            yield return new WaitForFixedUpdate();
            if (ProcessData.LateFixed != null)
                ProcessData.LateFixed(gameObject);
        }
    }

    /// <summary>
    /// With a positive SearchStart, schedules one LateTriggerEnter pass once the delay has passed.
    /// Colliders that OnTriggerEnter recorded in hitUnit earlier are then resolved when the window
    /// opens. With zero or less it does nothing.
    /// </summary>
    public IEnumerator initStartSearch()
    {
        if (ProcessData.SearchStart > 0f) {
            yield return new WaitForSeconds(ProcessData.SearchStart);
            ProcessData.LateFixed -= LateTriggerEnter;
            ProcessData.LateFixed += LateTriggerEnter;
        }
    }

    /// <summary>
    /// Prepares the process for this object, in order: StartSkill attaches hooks, StartFx runs the
    /// movement set-up, the search window and timer are fixed, timed events are scheduled against
    /// the spawn delay, OnEnable fires, lifetime destruction is armed, and last the trigger
    /// collider is added.
    /// </summary>
    public void recEnable()
    {
        ProcessData.StartSkill(skillRoot.skillData, ProcessData);
        if (ProcessData.StartFx != null)
            ProcessData.StartFx(gameObject);
        // Only Search processes use a window; others get 0 to infinity, so calSearchTime always
        // passes for them.
        if (ProcessData.ProcessType != SkillSystem.skillProcess.pType.Search) {
            ProcessData.SearchStart = 0;
            ProcessData.SearchEnd = float.PositiveInfinity;
        }

        // Timer search resolves hits from SearchIntervalFx on FixedUpdate instead of on trigger
        // entry. The interval tracker's lastTime is seeded with SearchStart added to the current
        // time.
        if (ProcessData.ProcessType == SkillSystem.skillProcess.pType.Search && ProcessData.SearchType == SkillSystem.skillProcess.sType.Timmer) {
            ProcessData.FixedUpdateFx += SearchIntervalFx;
            ProcessData.SearchIntervalX = new IntervalX(ProcessData.SearchInterval);
            ProcessData.SearchIntervalX.lastTime = Time.time + ProcessData.SearchStart;
            // After the first physics step, if nothing overlaps (or, with SearchFrontOnly, nothing
            // in front), OnHit events set to a hit count of 0 fire, so a zero-hit event can react
            // to an empty first check.
            StartCoroutine(waitEndFixed<GameObject>(gameObject, g => {
                if (ProcessData.info.hitUnit.Count == 0) {
                    ProcessData.EventCall(skillRoot, this, SkillSystem.skillEvent.eType.OnHit, ev => ev.onHitCount == 0);
                } else if (ProcessData.SearchFrontOnly) {
                    bool callHit0 = true; 
                    ProcessData.info.hitUnit.ForEach(c => { 
                        RefPos = ProcessData.info.OwnerNode != null ? ProcessData.info.OwnerNode.position : g.transform.position;
                        if (Vector3.Dot(ExMethode.Direction(RefPos, c.transform.position).normalized, ProcessData.info.OwnerNode.forward) >= 0f) {
                            callHit0 = false;
                        }
                    });
                    if (callHit0) {
                        ProcessData.EventCall(skillRoot, this, SkillSystem.skillEvent.eType.OnHit, ev => ev.onHitCount == 0);
                    }
                }
            }));
        }

        // timeDelay is how late this object starts compared with info.timestamp, and is never
        // negative. Example: timestamp 5.0 and Time.time 5.2 give 0.2, so a LifeTime of 10 becomes
        // 9.8 and an OnTime event at 1.0 waits 0.8 s.
        ProcessData.info.timeDelay = Mathf.Max(Time.time - ProcessData.info.timestamp, 0f);
        ProcessData.LifeTime -= ProcessData.info.timeDelay;
        ProcessData.Events.ForEach(ev => {
            switch (ev.EventType) {
                case SkillSystem.skillEvent.eType.OnTime:
                    StartCoroutine(callOnTimeEvent(ev.time - ProcessData.info.timeDelay, ev));
                    break;
                case SkillSystem.skillEvent.eType.OnTimeInterval:
                    // One coroutine per tick from startTime up to but not including endTime.
                    // Example: 0, 1 and 0.25 schedule ticks at 0, 0.25, 0.5 and 0.75, each shifted
                    // by timeDelay. intervalTime must be positive for the loop to end.
                    for (float t = ev.startTime; t < ev.endTime; t += ev.intervalTime) {
                        StartCoroutine(callOnTimeEvent(t - ProcessData.info.timeDelay, ev));
                    }
                    break;
                case SkillSystem.skillEvent.eType.OnPreAnim:
                    StartCoroutine(callAnimEvent(ProcessData.AnimationPreTime - ProcessData.info.timeDelay, ProcessData.Serial, ev));
                    break;
                case SkillSystem.skillEvent.eType.OnPosAnim:
                    StartCoroutine(callAnimEvent(ProcessData.AnimationPosTime - ProcessData.info.timeDelay, ProcessData.Serial, ev));
                    break;
                case SkillSystem.skillEvent.eType.OnEndAnim:
                    // A positive AnimetionTimeOut replaces the animation's own end time for
                    // OnEndAnim.
                    if (ProcessData.AnimetionTimeOut > 0) {
                        StartCoroutine(callAnimEvent(ProcessData.AnimetionTimeOut - ProcessData.info.timeDelay, ProcessData.Serial, ev));
                    } else {
                        StartCoroutine(callAnimEvent(ProcessData.AnimationEndTime - ProcessData.info.timeDelay, ProcessData.Serial, ev));
                    }
                    break;
            }
        });
        ProcessData.EventCall(skillRoot, this, SkillSystem.skillEvent.eType.OnEnable);
        // Zero or more arms destruction after LifeTime. A negative value, reached when timeDelay
        // exceeds the lifetime, destroys the object now; Destroy takes effect after this frame, so
        // the code below still runs.
        if (ProcessData.LifeTime >= 0) {
            StartCoroutine(waitDisable(ProcessData.LifeTime));
        } else {
            if (skillRoot != null) {
                skillRoot.RemoveSkillObject(this);
            }
            MonoBehaviour.Destroy(gameObject);
        }
        ProcessData.AddCollider(gameObject);
    }

    /// <summary>
    /// Counterpart of recEnable, called from OnDestroy: fires OnDisable events and removes the
    /// collider.
    /// </summary>
    public void recDisable()
    {
        ProcessData.EventCall(skillRoot, this, SkillSystem.skillEvent.eType.OnDisable);
        ProcessData.RemoveCollider(gameObject);
    }

    /// <summary>
    /// A zero or negative time waits one frame before removal.
    /// </summary>
    public IEnumerator waitDisable(float time)
    {
        if (time > 0f)
            yield return new WaitForSeconds(time);
        else
            yield return null;
        if (skillRoot != null) {
            skillRoot.RemoveSkillObject(this);
        }
        MonoBehaviour.Destroy(gameObject);
    }

    /// <summary>
    /// Runs fx with item after the next physics step; its key in CoroutineList marks it as pending
    /// until then.
    /// </summary>
    public IEnumerator waitEndFixed<T>(T item, Action<T> fx)
    {
        CoroutineList.Add("waitEndFixed" + item);
        yield return new UnityEngine.WaitForFixedUpdate();
        fx(item);
        CoroutineList.Remove("waitEndFixed" + item);
    }

    /// <summary>
    /// Starts the event's actions after time seconds. The time is already reduced by timeDelay, so
    /// a late spawn fires sooner.
    /// </summary>
    public IEnumerator callOnTimeEvent(float time, SkillSystem.skillEvent e)
    {
        CoroutineList.Add("callOnTimeEvent" + time + e.EventType + e.prcID);
        yield return new WaitForSeconds(time);
        e.StartEvent(skillRoot, this);
        CoroutineList.Remove("callOnTimeEvent" + time + e.EventType + e.prcID);
    }

    /// <summary>
    /// Fires only if the skill's CurrentAnimSerial still equals the serial captured at scheduling.
    /// A later Lunch process with a caster animation sets a new serial in StartSkill, and this
    /// process's pending animation events are then dropped.
    /// </summary>
    public IEnumerator callAnimEvent(float time, string seriel, SkillSystem.skillEvent e)
    {
        CoroutineList.Add("callAnimEvent" + time + e.EventType + ProcessData.prcID);
        yield return new WaitForSeconds(time);
        if (seriel == skillRoot.skillData.CurrentAnimSerial)
            e.StartEvent(skillRoot, this);
        CoroutineList.Remove("callAnimEvent" + time + e.EventType + ProcessData.prcID);
    }

    /// <summary>
    /// Destroys this GameObject after time seconds.
    /// </summary>
    public void Clear(float time)
    {
        Destroy(gameObject, time);
    }

    /// <summary>
    /// FixedUpdate hook for timer search. Each time the interval check passes, hitUnit is reordered
    /// in place, every collider in it (or only those in front) goes through recTriggerEnter, and
    /// OnHit events with a count of 0 fire when none did. Unlike LateTriggerEnter, nothing is
    /// recorded, so a target still overlapping is hit again on the next interval.
    /// </summary>
    public void SearchIntervalFx(GameObject g)
    {
        if (ProcessData.SearchIntervalX.Check(Time.time)) {
            // With the reset, Hitcount restarts every interval, so an OnHit event for count 1
            // fires once per interval rather than once per object.
            if (ProcessData.ResetHitCountEachInterval) {
                ProcessData.Hitcount = 0;
            }
            // RefPos is set before the switch for every order, so the front check below uses the
            // current position.
            RefPos = ProcessData.info.OwnerNode != null ? ProcessData.info.OwnerNode.position : g.transform.position;
            switch (ProcessData.SearchOrder) { //to select target
				case SkillSystem.skillProcess.sOrderType.near:
					ProcessData.info.hitUnit = ProcessData.info.hitUnit.OrderByDescending(c => ExMethode.DirectionWithVal(RefPos, c.transform.position).sqrMagnitude).Reverse().ToList();

					break;
				case SkillSystem.skillProcess.sOrderType.far:		
					ProcessData.info.hitUnit = ProcessData.info.hitUnit.OrderByDescending(c => ExMethode.DirectionWithVal(RefPos, c.transform.position).sqrMagnitude).ToList();
					break;
				case SkillSystem.skillProcess.sOrderType.random:		
					ProcessData.info.hitUnit = ProcessData.info.hitUnit.OrderByDescending(c => UnityEngine.Random.value).ToList();
					break;
            }
            bool callHit0 = true;
            ProcessData.info.hitUnit.ForEach(c => {
                if (ProcessData.SearchFrontOnly) {
                    if (Vector3.Dot(ExMethode.Direction(RefPos, c.transform.position).normalized, ProcessData.info.OwnerNode.forward) >= 0f) {
                        recTriggerEnter(c);
                        callHit0 = false;
                    } 
                } else {
                    recTriggerEnter(c);
                    callHit0 = false;
                }
            });
            if (callHit0) {
                ProcessData.EventCall(skillRoot, this, SkillSystem.skillEvent.eType.OnHit, ev => ev.onHitCount == 0);
            }
        } 
    }

    /// <summary>
    /// Counts a hit only inside the search window and only for a collider calTag accepts. That
    /// collider becomes currentHitCollider and the Target, Hitcount rises, OnHit events whose
    /// onHitCount equals the new count fire, then every OnAnyHit event fires. Inside the window the
    /// collider joins hitUnit even when the tag test fails.
    /// </summary>
    public void recTriggerEnter(Collider c)
    {
        if (ProcessData.calSearchTime()) {
            if (ProcessData.calTag(ProcessData.info.OwnerDirector, c)) {
                ProcessData.currentHitCollider = c;
                ProcessData.info.Target = c.transform;
                ProcessData.Hitcount++;
                // Example: with onHitCount 2 the event fires on the second accepted hit only; a
                // third hit makes the count 3 and fires nothing for it.
                ProcessData.EventCall(skillRoot, this, SkillSystem.skillEvent.eType.OnHit, ev => ev.onHitCount == ProcessData.Hitcount);
                ProcessData.EventCall(skillRoot, this, SkillSystem.skillEvent.eType.OnAnyHit);
            }
            if (!ProcessData.info.hitUnit.Contains(c)) {
                ProcessData.info.hitUnit.Add(c);
            }
        }
    }

    /// <summary>
    /// Removes a leaving collider from hitUnit. For OnEnter search with ResetHitCountEachInterval
    /// it also leaves SearchRecord, so entering again counts as a new hit.
    /// </summary>
    public void recTriggerExit(Collider c)
    {
        if (ProcessData.info.hitUnit.Contains(c)) {
            ProcessData.info.hitUnit.Remove(c);
            if (ProcessData.SearchType == SkillSystem.skillProcess.sType.OnEnter
                && ProcessData.SearchRecord.Contains(c)
                && ProcessData.ResetHitCountEachInterval) {
                ProcessData.SearchRecord.Remove(c);
            }
        }
    }

    /// <summary>
    /// Applies the reaction only when the reacting unit's UnitDirector is not marked dead.
    /// </summary>
    public void recReaction_UnitBack(Action.ReactionInfo ReactionInfo)
    {	
        if (!ReactionInfo.reactorNode.GetComponent<UnitDirector>().isDead) {
            ReactApply(ReactionInfo);
        }	
    }

    /// <summary>
    /// Turns a reaction into a damage request when the skill owner is tagged Player, Character or
    /// Monster and damage applies. The reactor's tag picks characterDamage or monsterDamage. The 0
    /// or 1 direction flag is measured from the owner's transform or from this object's, as
    /// calDamgeFromOwner chooses.
    /// </summary>
    public void ReactApply(Action.ReactionInfo ReactionInfo)
    {
        if (ProcessData.info.OwnerNode.CompareTag("Player") || ProcessData.info.OwnerNode.CompareTag("Character") || ProcessData.info.OwnerNode.CompareTag("Monster")) {
            if (ReactionInfo.damageApply) {
                // Damage to a character comes only from a monster: characterDamage reads the
                // owner's monster record, and a character owner has none.
                if ((ReactionInfo.reactorNode.gameObject.CompareTag("Player") || ReactionInfo.reactorNode.gameObject.CompareTag("Character")) && ProcessData.info.OwnerDirector is MonDirector) {
                    ChaDirector cha = ReactionInfo.reactorNode.GetComponent(typeof(ChaDirector)) as ChaDirector;
                    // A positive overideActID replaces the skill's actionId in the damage call.
                    if (ReactionInfo.overideActID > 0) {
                        ProcessManager.characterDamage((ProcessData.info.OwnerDirector as MonDirector).MonId, 
                            ProcessData.info.ownerId, ReactionInfo.overideActID, getMoveAlternateFromDirection(ReactionInfo.calDamgeFromOwner ? ProcessData.info.OwnerDirector.transform : transform, 
                                ReactionInfo.reactorNode, cha.moveWorldDirection));
                    } else {
                        ProcessManager.characterDamage((ProcessData.info.OwnerDirector as MonDirector).MonId, 
                            ProcessData.info.ownerId, ProcessData.info.actionId, getMoveAlternateFromDirection(ReactionInfo.calDamgeFromOwner ? ProcessData.info.OwnerDirector.transform : transform, 
                                ReactionInfo.reactorNode, cha.moveWorldDirection));
                    }
                } else if (ReactionInfo.reactorNode.gameObject.CompareTag("Creature") || ReactionInfo.reactorNode.gameObject.CompareTag("Monster")) {
                    // Monster and Creature reactors also pass the index of the part that was hit.
                    MonDirector mon = ReactionInfo.reactorNode.GetComponent(typeof(MonDirector)) as MonDirector;
                    if (ReactionInfo.overideActID > 0) {
                        ProcessManager.monsterDamage(mon.uniqueId, 
                            ProcessData.info.ownerId, ReactionInfo.overideActID, getMoveAlternateFromDirection(ReactionInfo.calDamgeFromOwner ? ProcessData.info.OwnerDirector.transform : transform, 
                                ReactionInfo.reactorNode, mon.moveWorldDirection), ReactionInfo.damageOnPartIndex);
                    } else {
                        ProcessManager.monsterDamage(mon.uniqueId, 
                            ProcessData.info.ownerId, ProcessData.info.actionId, getMoveAlternateFromDirection(ReactionInfo.calDamgeFromOwner ? ProcessData.info.OwnerDirector.transform : transform, 
                                ReactionInfo.reactorNode, mon.moveWorldDirection), ReactionInfo.damageOnPartIndex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forwards to the process, which fires OnInterrupt events and marks every other event's
    /// actions interrupted.
    /// </summary>
    public void Interrupt()
    {
        ProcessData.Interrupt(skillRoot, this);
    }

    /// <summary>
    /// Restarts the particle system on the next frame through delayParticles.
    /// </summary>
    public void delayParticle(ParticleSystem pr)
    {
        StartCoroutine(delayParticles(pr));
    }

    /// <summary>
    /// Waits one frame, then clears existing particles, enables emission and plays, each including
    /// child systems, so the effect starts fresh.
    /// </summary>
    public IEnumerator delayParticles(ParticleSystem pr)
    {
        yield return null;
        pr.Clear(true);
        var emission = pr.emission;
        emission.enabled = true;
        pr.Play(true);
    }

    /// <summary>
    /// Returns 1 when target lies ahead of local along moveWorldDirection, else 0. Example: local
    /// (0,0,0), target (2,0,0) and direction (1,0,0) give a dot of 1 and return 1; direction
    /// (-1,0,0) returns 0. A dot of exactly 0 counts as 1.
    /// </summary>
    int getMoveAlternateFromDirection(Transform local, Transform target, Vector3 moveWorldDirection)
    {
        int targetRightDirection;
        if (Vector3.Dot(Vector3.Normalize(target.position - local.position), moveWorldDirection) >= 0)
            targetRightDirection = 1;
        else
            targetRightDirection = 0;
        return targetRightDirection;
    }
}
