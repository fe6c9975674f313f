/*
 * Drives a monster's legacy Animation component. Each act, move, jump and Atk method sets a states
 * value and currentClip, then cross-fades the clip, and many of them start coroutines that fire
 * once the clip length has passed. Those coroutines capture currentCallbackId and act only if no
 * newer action has bumped it, which is how a later action cancels earlier follow-ups. Follow-ups
 * hand control back to MonDirector and MonAI (atkFinish, attack interval timers, chain attacks)
 * and return to idle through idleApply. The hitbox routines at the end temporarily clear damage
 * flags on monDirector.monDamageControl and later restore the saved values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("BlastBreaker/Unit/Monster/Animation")]
public class MonAnimation : MonoBehaviour
{
    /// <summary>
    /// Backing field for currentClip; writing it directly skips the StartAnimTime and
    /// CurrentAnimCurve updates that the property performs.
    /// </summary>
    public string currentClip_ = string.Empty;
    public string syncLandingClipName = string.Empty;
    public string[] syncLandingEfxData = new string[] { };

    /// <summary>
    /// Set by the five-argument Atk; the two-argument Atk passes empty strings for both.
    /// </summary>
    public string skillSystemSrl = string.Empty;
    public string skillSystemActSrl = string.Empty;

    /// <summary>
    /// Every write restarts StartAnimTime and looks the new clip up in this monster's
    /// MonMontionCurve table from DataBase, so the curve follows the clip name whenever the lookup
    /// succeeds.
    /// </summary>
    public string currentClip
    {
        get
        {
            return currentClip_;
        }
        set
        {
            StartAnimTime = Time.time;
            currentClip_ = value;
            // Any failure in the lookup, such as a missing clip key, only logs a warning;
            // CurrentAnimCurve then keeps the curve of the previous clip.
            try
            {
                CurrentAnimCurve = DataBase.AccessData<DataBaseMonster>(monDirector.MonId).MonMontionCurve[currentClip_];
            }
            catch { Debug.LogWarning("no current clip " + currentClip_); };
        }
    }
    /// <summary>
    /// Must be assigned before any act method runs, because most methods read stats, grounded flags
    /// or AI timers through it.
    /// </summary>
    public MonDirector monDirector;
    public MonAI monAI;
    public Animation myAnimation;
    /// <summary>
    /// Read by moveRun, actTurn, jump, actFall, actAwake and several coroutines to decide whether a
    /// clip is already active or a delayed callback is still valid.
    /// </summary>
    public states state = states.Idle;
    public states stateSyncPrev = states.Idle;

    /// <summary>
    /// Default cross-fade time in seconds; actTurn also subtracts it from the turn clip length so
    /// the turn hands over before it ends.
    /// </summary>
    private float timeBlendAnim = 0.2f;
    /// <summary>
    /// Cross-fade time for attack and attack-end clips, used instead of timeBlendAnim.
    /// </summary>
    public float fadeInAtk = 0.1f;

    /// <summary>
    /// Time.time when currentClip was last set; Atk moves it back by any skipped pre-attack time so
    /// Time.time minus StartAnimTime matches the clip's playback time.
    /// </summary>
    public float StartAnimTime;
    public UnitMotionCurve CurrentAnimCurve;

    public Dictionary<string, int> atkAnimationString2Int = new Dictionary<string, int>();
    public Dictionary<int, string> atkAnimationInt2String = new Dictionary<int, string>();
    /// <summary>
    /// Clip name to the time into the clip at which animationAtkCallback offers a chain attack;
    /// clips without an entry are checked only at their end.
    /// </summary>
    public Dictionary<string, float> atkAnimationChainTriggerTime = new Dictionary<string, float>();
    /// <summary>
    /// Clip name to the length of the pre-attack part; Atk jumps to this time when skipPreAtk is
    /// set, and animationAtkCallback shortens its waits by it.
    /// </summary>
    public Dictionary<string, float> atkAnimationPreAtkTriggerTime = new Dictionary<string, float>();
    public Dictionary<string, float> actEfxTriggerTime = new Dictionary<string, float>();

    /// <summary>
    /// Callback token: each new action calls getCurrentCallbackId to bump it, and every delayed
    /// coroutine compares its captured copy, so one scheduled by an earlier action does nothing
    /// once a newer action has started.
    /// </summary>
    public int currentCallbackId = 0;
    /// <summary>
    /// actBounce appends the member name to "ActBounce", so these names must match the clip names
    /// ActBounceForward and ActBounceBack.
    /// </summary>
    public enum bounceDirections
    {
        Forward = 0,
        Back = 1
    }
    public enum states
    {
        Idle = 0,
        Ambush = 1,
        RunMin = 10,
        RunMax = 11,
        Turn_L = 12,
        Turn_R = 13,
        JumpStart = 20,
        Jump = 21,
        JumpUp = 22,
        JumpMid = 23,
        JumpDown = 24,
        JumpEnd = 25,
        Attack = 30,
        HurtGround = 50,
        HurtAir = 51,
        BounceForward = 52,
        BounceBack = 53,
        FallBack = 54,
        FallForward = 55,
        CrushBack = 56,
        CrushForward = 57,
        Pull = 60,
        Raise = 61,
        RaiseEnd = 62,
        AwakeForward = 71,
        AwakeBack = 72,
        Dead = 100,
    }

    public bool syncLandingFlag = false;
    public bool syncLandingEfxFlag = false;

    /// <summary>
    /// Cached on Awake so myAnimation is set before Start assigns layers.
    /// </summary>
    void Awake()
    {
        myAnimation = GetComponent<Animation>();
    }

    /// <summary>
    /// Assigns each clip an animation layer from substrings in its name; in legacy Unity animation
    /// higher layers get their weight first, so hurt, bounce, fall, awake and dead clips override
    /// movement and attacks. The else-if chain sets the Act layers, and the independent ifs after
    /// it may overwrite that value.
    /// </summary>
    void Start()
    {
        foreach (AnimationState tempState in myAnimation)
        {
            if (tempState.name.Contains("ActIdle"))
            {
                tempState.layer = 1;
            }
            else if (tempState.name.Contains("ActHurt"))
            {
                tempState.layer = 40;
            }
            else if (tempState.name.Contains("ActBounce"))
            {
                tempState.layer = 55;
            }
            else if (tempState.name.Contains("ActFall"))
            {
                tempState.layer = 60;
            }
            else if (tempState.name.Contains("ActAwake"))
            {
                tempState.layer = 70;
            }
            else if (tempState.name.Contains("ActDead"))
            {
                tempState.layer = 100;
            }

            // Separate ifs, not part of the chain above: a later match overwrites any layer set
            // earlier for the same clip.
            if (tempState.name.Contains("Turn"))
            {
                tempState.layer = 6;
            }
            if (tempState.name.Contains("MoveRun"))
            {
                tempState.layer = 5;
            }
            if (tempState.name.Contains("Jump"))
            {
                // Landing clips go on 11, one above the other Jump clips on 10, so landing
                // outweighs any airborne blend still fading out.
                if (tempState.name.Contains("Land"))
                {
                    tempState.layer = 11;
                }
                else
                {
                    tempState.layer = 10;
                }
            }
            if (tempState.name.Contains("Atk") || tempState.name.Contains("ActSkill"))
            {
                // Attack or skill names containing an underscore go one layer above those without.
                if (tempState.name.Contains("_"))
                {
                    tempState.layer = 31;
                }
                else
                {
                    tempState.layer = 30;
                }
            }
        }

        // Layer 5 holds the MoveRun clips; SyncLayer keeps their playback speeds in step so
        // blending between them stays aligned.
        myAnimation.SyncLayer(5);
    }

    void Update()
    {

    }

    /// <summary>
    /// Also stamps monDirector.syncStationaryStartTime with the current time, as the landing,
    /// charge, fall and dead clips do.
    /// </summary>
    public void actIdle()
    {
        state = states.Idle;
        currentClip = "ActIdle";
        monDirector.syncStationaryStartTime = Time.time;

        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
    }

    /// <summary>
    /// Blend time is timeBlendAnim plus the offset, clamped at zero; animationAtkCallback passes
    /// -timeBlendAnim, giving 0.2 - 0.2 = 0 and an instant switch.
    /// </summary>
    public void actIdle(float addtimeblend)
    {
        state = states.Idle;
        currentClip = "ActIdle";
        monDirector.syncStationaryStartTime = Time.time;

        myAnimation.CrossFade(currentClip, Mathf.Max(0f, timeBlendAnim + addtimeblend), PlayMode.StopAll);
    }

    public void idleApply()
    {
        idleApply(0f);
    }

    /// <summary>
    /// Ends any acting attack first, then plays idle only when standing: a non-flyer must be
    /// grounded and a flyer must have isFlyOnGround. Otherwise control goes to
    /// monDirector.jumpResetUpPhase instead of the idle clip.
    /// </summary>
    public void idleApply(float additiveBlendTime)
    {
        if (monDirector.isActing)
        {
            monDirector.atkFinish();
        }
        if ((monDirector.unitControl.isGrounded && !monDirector.monStats.FlyAble) || (monDirector.isFlyOnGround && monDirector.monStats.FlyAble))
        {
            actIdle(additiveBlendTime);
        }
        else
        {
            monDirector.jumpResetUpPhase();
        }
    }

    /// <summary>
    /// A moveScroll of -1 picks Turn_R and any other value picks Turn_L; calls during an attack are
    /// ignored. The callback fires timeBlendAnim before the clip ends, so a 0.8 s turn hands over
    /// at 0.6 s while still playing.
    /// </summary>
    public void actTurn(int moveScroll)
    {
        if (state != states.Attack)
        {
            currentClip = "Turn" + (moveScroll == -1 ? "_R" : "_L");
            state = moveScroll == -1 ? states.Turn_R : states.Turn_L;
            // No StopAll here, so clips on other layers such as idle or run keep playing beneath
            // the turn; turnCallBack relies on that to see what to return to.
            myAnimation.CrossFade(currentClip, 0.01f);
            StartCoroutine(turnCallBack(currentClip, myAnimation[currentClip].length - timeBlendAnim, getCurrentCallbackId()));
        }
    }

    /// <summary>
    /// Returns to whichever clip is still playing beneath the turn. state is set to Idle before
    /// moveRun because moveRun ignores calls while state is Turn_L or Turn_R, and clearBlendAnim
    /// fades the turn out over timeBlendAnim.
    /// </summary>
    public IEnumerator turnCallBack(string turnAnim, float delay, int callbackID)
    {
        yield return new WaitForSeconds(delay);
        if (currentCallbackId == callbackID)
        {
            if (myAnimation.IsPlaying("MoveRunMin"))
            {
                DebugX.Log("to moverun min");
                state = states.Idle;
                StartCoroutine(clearBlendAnim(turnAnim, timeBlendAnim));
                moveRun();
            }
            else if (myAnimation.IsPlaying("MoveRunMax"))
            {
                DebugX.Log("to moverun max");
                state = states.Idle;
                StartCoroutine(clearBlendAnim(turnAnim, timeBlendAnim));
                moveRun();
            }
            else if (myAnimation.IsPlaying("ActIdle"))
            {
                DebugX.Log("to Idle");
                actIdle();
            }
        }
    }

    /// <summary>
    /// Fades anim's weight to zero over time seconds, then stops it.
    /// </summary>
    public IEnumerator clearBlendAnim(string anim, float time)
    {
        myAnimation.Blend(anim, 0, time);
        yield return new WaitForSeconds(time);
        myAnimation.Stop(anim);
    }

    /// <summary>
    /// Play is used instead of CrossFade, so Ambush starts at full weight at once with everything
    /// else stopped.
    /// </summary>
    public void actAmbush()
    {
        state = states.Ambush;
        myAnimation.Play("Ambush", PlayMode.StopAll);
        currentClip = "Ambush";

        monDirector.setAIWaitTime(0.2f, 10);
    }

    /// <summary>
    /// Picks max or min run from monDirector.isMovingMax. Re-entering the same run state does
    /// nothing, so repeated calls do not restart the fade; during a turn it also does nothing and
    /// turnCallBack resumes the run afterwards.
    /// </summary>
    public void moveRun()
    {
        if (monDirector.isMovingMax)
        {
            if (state != states.RunMax && state != states.Turn_L && state != states.Turn_R)
            {
                state = states.RunMax;
                currentClip = "MoveRunMax";

                myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
            }
        }
        else
        {
            if (state != states.RunMin && state != states.Turn_L && state != states.Turn_R)
            {
                state = states.RunMin;
                currentClip = "MoveRunMin";

                myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
            }
        }
    }

    /// <summary>
    /// Plays a caller-named clip without touching state, so the guards in the other moveRun
    /// overload do not see it.
    /// </summary>
    public void moveRun(string anim)
    {
        currentClip = anim;
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
    }

    /// <summary>
    /// After the JumpStart clip length, animationCallback sends jumpCallBack, which reaches
    /// monDirector.JumpCallBackFromAnimation only if state is still JumpStart and the token is
    /// unchanged.
    /// </summary>
    public void jumpStart()
    {
        state = states.JumpStart;
        currentClip = "JumpStart";
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
        currentCallbackId = getCurrentCallbackId();
        StartCoroutine(animationCallback(myAnimation["JumpStart"].length, "jumpCallBack", states.JumpStart, currentCallbackId));
    }

    public void jumpCallBack()
    {
        monDirector.JumpCallBackFromAnimation();
    }

    float tempBlendF;
    /// <summary>
    /// JumpMid gets no weight until blendFactor passes 0.35, then grows by 1.57 per unit: 0.85
    /// gives (0.85 - 0.35) * 1.57 = 0.785 for JumpMid and 0.215 for JumpUp or JumpDown.
    /// </summary>
    public void jump(float blendFactor)
    {
        tempBlendF = Mathf.Max(0f, blendFactor - 0.35f) * 1.57f;
        // On entering Jump from idle, hurt, bounce, pull, crush or landing, the previous clip is
        // faded out over 0.12 s; while already in Jump only a lingering JumpStart is cleared, over
        // 0.1 s.
        if (state != states.Jump)
        {
            if (state == states.Idle ||
            state == states.HurtGround ||
            state == states.HurtAir ||
            state == states.BounceForward ||
            state == states.BounceBack ||
            state == states.Pull ||
            state == states.CrushBack ||
            state == states.CrushForward ||
            state == states.JumpEnd
            )
            {
                StartCoroutine(jumpClearPreAnimation(currentClip, 0.12f));
            }
        }
        else
        {
            if (currentClip == "JumpStart")
            {
                StartCoroutine(jumpClearPreAnimation(currentClip, 0.1f));
            }
        }
        state = states.Jump;
        // Rising blends JumpUp with JumpMid and zeroes JumpDown; falling fades JumpUp out over
        // 0.25 s and blends JumpMid with JumpDown. The DrawRay calls only draw the current weights
        // in the scene view for five seconds.
        if (monDirector.isJumpingUp)
        {
            myAnimation.Blend("JumpDown", 0f, 0f);
            myAnimation.Blend("JumpMid", tempBlendF, 0f);
            myAnimation.Blend("JumpUp", 1f - tempBlendF, 0f);
        }
        else
        {
            Debug.DrawRay(new Vector3(1f - blendFactor + 3f, 0.5f, 1f), Vector3.up * myAnimation["JumpUp"].weight, Color.blue, 5f);
            Debug.DrawRay(new Vector3(1f - blendFactor + 3f, 0.5f, 2f), Vector3.up * myAnimation["JumpDown"].weight, Color.red, 5f);
            myAnimation.Blend("JumpUp", 0f, 0.25f);
            myAnimation.Blend("JumpMid", tempBlendF, 0f);
            myAnimation.Blend("JumpDown", 1f - tempBlendF, 0f);
        }
    }

    /// <summary>
    /// Stops the faded clip only if the monster is still in Jump; if another action took over
    /// meanwhile, the clip is left to that action.
    /// </summary>
    IEnumerator jumpClearPreAnimation(string clipName, float clearTime)
    {
        myAnimation.Blend(clipName, 0, clearTime);
        yield return new WaitForSeconds(clearTime);
        if (state == states.Jump)
        {
            myAnimation.Stop(clipName);
        }
    }

    /// <summary>
    /// Cross-fades to JumpUp or JumpDown once per phase change; if the target clip is already
    /// playing, only state is updated.
    /// </summary>
    public void jumpFly()
    {
        if (monDirector.isJumpingUp)
        {
            if (state != states.JumpUp)
            {
                state = states.JumpUp;
                if (myAnimation.IsPlaying("JumpUp") == false)
                {
                    myAnimation.CrossFade("JumpUp", 0.2f, PlayMode.StopAll);
                }
            }
            if (stateSyncPrev != states.JumpUp)
            {
            }
        }
        else
        {
            if (state != states.JumpDown)
            {
                state = states.JumpDown;
                if (myAnimation.IsPlaying("JumpDown") == false)
                {
                    myAnimation.CrossFade("JumpDown", 0.2f, PlayMode.StopAll);
                }
            }
            if (stateSyncPrev != states.JumpDown)
            {
            }

        }
    }

    public void jumpEnd()
    {
        jumpEndApply("JumpLand");
    }

    /// <summary>
    /// An empty override falls back to JumpLand.
    /// </summary>
    public void jumpActionEnd(string landingOverrideAnimationName)
    {
        jumpEndApply((landingOverrideAnimationName != string.Empty ? landingOverrideAnimationName : "JumpLand"));
    }

    /// <summary>
    /// Marks JumpEnd, bumps the token and schedules jumpEndCallBack for the landing clip's length.
    /// </summary>
    public void jumpEndApply(string animationName)
    {
        state = states.JumpEnd;
        currentCallbackId = getCurrentCallbackId();
        monDirector.syncStationaryStartTime = Time.time;
        currentClip = animationName;
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);

        StartCoroutine(jumpEndCallBack(myAnimation[currentClip].length, currentCallbackId));
    }
    /// <summary>
    /// If no newer action started during the landing, the attack cycle is closed and the next
    /// attack interval is offset by 0.01 to 0.5 s. If one did start, the interval timer is set to
    /// now and AtkDelay to 0.01, and atkFinish is not called.
    /// </summary>
    public IEnumerator jumpEndCallBack(float delay, int callbackId)
    {
        yield return new WaitForSeconds(delay);
        if (currentCallbackId == callbackId)
        {
            monAI.AtkDecide = false;
            monDirector.monAI.AtkIntervalX.lastTime = Time.time + UnityEngine.Random.Range(0.01f, 0.5f);
            monDirector.atkFinish();
        }
        else
        {
            monDirector.monAI.AtkIntervalX.lastTime = Time.time;
            monDirector.monStats.AtkDelay = 0.01f;
        }
    }

    public void Atk(string anim, bool skipPreAtk)
    {
        Atk(anim, skipPreAtk, true, string.Empty, string.Empty);
    }

    /// <summary>
    /// Stores the skill identifiers, switches to Attack and cross-fades with fadeInAtk; if the clip
    /// is already playing its time is reset to 0, so the attack restarts instead of continuing.
    /// </summary>
    public void Atk(string anim, bool skipPreAtk, bool callback, string skillSystemActSrl, string skillSystemSrl)
    {
        this.skillSystemSrl = skillSystemSrl;
        this.skillSystemActSrl = skillSystemActSrl;
        currentClip = anim;
        currentCallbackId = getCurrentCallbackId();
        state = states.Attack;

        if (myAnimation.IsPlaying(currentClip))
        {
            myAnimation.CrossFade(anim, fadeInAtk, PlayMode.StopAll);
            myAnimation[anim].time = 0;
        }
        else
        {
            myAnimation.CrossFade(anim, fadeInAtk, PlayMode.StopAll);
        }

        // Skipping jumps to the clip's pre-attack time, 0 when unlisted, and moves StartAnimTime
        // back by the same amount; a 0.4 s pre-attack sets time to 0.4 and StartAnimTime to now
        // minus 0.4.
        if (skipPreAtk)
        {
            myAnimation[anim].time = atkAnimationPreAtkTriggerTime.ContainsKey(anim) ? atkAnimationPreAtkTriggerTime[anim] : 0f;
            StartAnimTime -= myAnimation[anim].time;
        }
        if (callback)
        {
            // Passes the full clip length; animationAtkCallback itself subtracts the skipped part.
            StartCoroutine(animationAtkCallback(myAnimation[anim].length, skipPreAtk, currentCallbackId));
        }
    }

    /// <summary>
    /// Bumps the token first so any pending animationAtkCallback or atkChargeLoop finds a newer id
    /// and does nothing. It then records the attack's use time and plays the end clip, chains into
    /// attack 0 if available, or finishes and returns to idle with a 0.1 to 0.5 s offset on the
    /// interval timer.
    /// </summary>
    public void ForceAtkEnd()
    {
        currentCallbackId = getCurrentCallbackId();
        AddLastActTime();
        if (monDirector.actData.haveAnim_End)
        {
            AtkEnd(monDirector.actData.animation_end);
        }
        else
        {
            if (monDirector.monStats.MonAtk[monDirector.actCurrent_Key].CheckChain(0))
            {
                monAI.thinkChainAtk(0);
            }
            else
            {
                monDirector.atkFinish();
                monAI.AtkDecide = false;
                monDirector.monAI.AtkIntervalX.lastTime = Time.time + UnityEngine.Random.Range(0.1f, 0.5f);
                idleApply();
            }
        }
    }

    /// <summary>
    /// Stamps the current attack's LastTimeUse and the AI interval timer with now and copies the
    /// attack's Delay into AtkDelay; an unknown actCurrent_Key only logs a warning and changes
    /// nothing.
    /// </summary>
    public void AddLastActTime()
    {
        if (monDirector.monStats.MonAtk.ContainsKey(monDirector.actCurrent_Key))
        {
            monDirector.monAI.AtkIntervalX.lastTime = Time.time;
            monDirector.monStats.MonAtk[monDirector.actCurrent_Key].LastTimeUse = Time.time;
            monDirector.monStats.AtkDelay = monDirector.monStats.MonAtk[monDirector.actCurrent_Key].Delay;
        }
        else
        {
            Debug.LogWarning("no key \" " + monDirector.actCurrent_Key + " \" ");
        }
    }

    /// <summary>
    /// Plays the charge clip, then atkChargeLoop switches to loopAnim after one clip length. If
    /// anim is already playing, CrossFadeQueued with PlayNow starts a fresh copy at once rather
    /// than continuing the running one.
    /// </summary>
    public void atkCharge(string anim, string loopAnim)
    {
        state = states.Attack;        
        currentCallbackId = getCurrentCallbackId();
        monDirector.syncStationaryStartTime = Time.time;

        currentClip = anim;
        if (myAnimation.IsPlaying(currentClip))
        {
            myAnimation.CrossFadeQueued(currentClip, 0.100f, QueueMode.PlayNow);
        }
        else
        {
            myAnimation.CrossFade(currentClip, 0.100f, PlayMode.StopAll);
        }
        StartCoroutine(atkChargeLoop(myAnimation[currentClip].length, loopAnim, currentCallbackId));
    }

    /// <summary>
    /// Switches to the loop clip only if no other action has bumped the token during the charge;
    /// nothing here ends the loop.
    /// </summary>
    public IEnumerator atkChargeLoop(float waitTime, string loopAnim, int callbackID)
    {
        yield return new WaitForSeconds(waitTime);
        if (currentCallbackId == callbackID)
        {
            currentClip = loopAnim;
            monDirector.syncStationaryStartTime = Time.time;
            if (myAnimation.IsPlaying(currentClip))
            {
                myAnimation.CrossFadeQueued(currentClip, 0.100f, QueueMode.PlayNow);
            }
            else
            {
                myAnimation.CrossFade(currentClip, 0.100f, PlayMode.StopAll);
            }
        }
    }

    /// <summary>
    /// Writes the end clip's start, length and end time to the director, so a 0.6 s clip started at
    /// t gives actEnd = t + 0.6. The getCurrentCallbackId call in the StartCoroutine line bumps the
    /// token, making earlier attack callbacks stale.
    /// </summary>
    public void AtkEnd(string animEnd)
    {
        currentClip = animEnd;
        monDirector.actStart = Time.time;
        monDirector.actLenght = myAnimation[animEnd].length;
        monDirector.actEnd = monDirector.actStart + monDirector.actLenght;

        if (myAnimation.IsPlaying(animEnd))
        {
            myAnimation.CrossFadeQueued(animEnd, fadeInAtk, QueueMode.PlayNow);
        }
        else
        {
            myAnimation.CrossFade(animEnd, fadeInAtk, PlayMode.StopAll);
        }

        StartCoroutine(animationEndAtkCallback(myAnimation[animEnd].length, getCurrentCallbackId()));
    }

    /// <summary>
    /// Defaults to the front variant.
    /// </summary>
    public void actHurt()
    {
        actHurt(true);
    }

    /// <summary>
    /// Clip choice in order: flyers use ActHurtAir; static monsters facing the centre use
    /// ActHurtGround_L when front is true and _R otherwise; grounded monsters use ActHurtGround;
    /// the rest use ActHurtAir. An already playing clip restarts from 0, so repeated hits replay
    /// it.
    /// </summary>
    public void actHurt(bool front)
    {
        currentCallbackId = getCurrentCallbackId();

        if (monDirector.monStats.FlyAble)
        {
            currentClip = "ActHurtAir";
            state = states.HurtAir;
        }
        else if (monDirector.monStats.StaticMonster && monDirector.monStats.StaticMonsterFaceToCenter)
        {
            currentClip = "ActHurtGround" + (front ? "_L" : "_R");
            state = states.HurtGround;
        }
        else if (monDirector.unitControl.isGrounded)
        {
            currentClip = "ActHurtGround";
            state = states.HurtGround;
        }
        else
        {
            currentClip = "ActHurtAir";
            state = states.HurtAir;
        }

        monAI.AtkDecide = false;
        if (myAnimation.IsPlaying(currentClip))
        {
            myAnimation.CrossFade(currentClip, 0.1f, PlayMode.StopAll);
            myAnimation[currentClip].time = 0;
        }
        else
        {
            myAnimation.CrossFade(currentClip, 0.1f, PlayMode.StopAll);
        }
    }

    /// <summary>
    /// Bumping the token makes every pending follow-up fail its id check, so none of them can
    /// switch the clip away from ActDead afterwards.
    /// </summary>
    public void actDead()
    {
        currentCallbackId = getCurrentCallbackId();

        currentClip = "ActDead";
        monDirector.syncStationaryStartTime = Time.time;
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
    }

    /// <summary>
    /// Builds the clip name from the enum member and plays it at once with no fade, stopping every
    /// other clip.
    /// </summary>
    public void actBounce(bounceDirections direction)
    {
        currentCallbackId = getCurrentCallbackId();
        currentClip = "ActBounce" + direction.ToString();
        myAnimation.Play(currentClip, PlayMode.StopAll);
    }

    /// <summary>
    /// Pull reuses the ActBounceBack clip under its own Pull state, restarting it from 0 if it was
    /// already playing.
    /// </summary>
    public void actPull()
    {
        currentCallbackId = getCurrentCallbackId();
        state = states.Pull;
        currentClip = "ActBounceBack";
        if (myAnimation.IsPlaying(currentClip))
        {
            myAnimation.Play(currentClip, PlayMode.StopAll);
            myAnimation[currentClip].time = 0;
        }
        else
        {
            myAnimation.Play(currentClip, PlayMode.StopAll);
        }
    }

    /// <summary>
    /// Falls the way the preceding bounce went: BounceForward leads to ActFallForward, and every
    /// other state to ActFallBack.
    /// </summary>
    public void actFall(bool Crush)
    {
        currentCallbackId = getCurrentCallbackId();
        string newClip = string.Empty;
        switch (state)
        {
            case states.BounceForward:
                state = states.FallForward;
                newClip = "ActFallForward";
                break;

            case states.BounceBack:
                state = states.FallBack;
                newClip = "ActFallBack";
                break;

            default:
                state = states.FallBack;
                newClip = "ActFallBack";
                break;
        }
        currentClip = newClip;
        monDirector.syncStationaryStartTime = Time.time;
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
    }

    /// <summary>
    /// Same result as actFall, but the caller picks the direction instead of it being read from
    /// state.
    /// </summary>
    public void actFall_frw(bool isFallForward)
    {
        currentCallbackId = getCurrentCallbackId();
        string newClip = string.Empty;

        switch (isFallForward)
        {
            case false:
                state = states.FallBack;
                newClip = "ActFallBack";
                break;

            case true:
                state = states.FallForward;
                newClip = "ActFallForward";
                break;
        }
        currentClip = newClip;
        monDirector.syncStationaryStartTime = Time.time;
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
    }

    /// <summary>
    /// Plays a caller-named fall clip while still setting FallForward or FallBack, so actAwake
    /// later picks the matching awake clip.
    /// </summary>
    public void actFall(bool isFallForward, string FallAnim)
    {
        currentCallbackId = getCurrentCallbackId();
        string newClip = FallAnim;

        switch (isFallForward)
        {
            case false:
                state = states.FallBack;
                break;

            case true:
                state = states.FallForward;
                break;
        }
        currentClip = newClip;
        monDirector.syncStationaryStartTime = Time.time;
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
    }

    /// <summary>
    /// Changes only the clip; state keeps its fall value so actAwake still finds an awake clip
    /// afterwards.
    /// </summary>
    public void actFallLoop()
    {
        currentClip = "ActFallLoop";
        myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);
    }

    /// <summary>
    /// Only FallForward or FallBack has an awake clip; from any other state the token is bumped and
    /// nothing plays. After the awake clip's length, animationAwakeCallBack returns to idle if
    /// state and token are unchanged.
    /// </summary>
    public void actAwake()
    {
        currentCallbackId = getCurrentCallbackId();

        string newClip = string.Empty;
        switch (state)
        {
            case states.FallForward:
                state = states.AwakeForward;
                newClip = "ActAwakeForward";
                break;
            case states.FallBack:
                state = states.AwakeBack;
                newClip = "ActAwakeBack";
                break;
        }
        if (newClip != string.Empty)
        {
            currentClip = newClip;
            myAnimation.CrossFade(currentClip, timeBlendAnim, PlayMode.StopAll);

            currentCallbackId = getCurrentCallbackId();
            StartCoroutine(animationAwakeCallBack(myAnimation[currentClip].length, state, currentCallbackId));
        }
        else
        {
        }
    }

    /// <summary>
    /// After delayTime it invokes callbackFunction by name through SendMessage on this GameObject,
    /// but only if both state and token still match the values captured at scheduling.
    /// </summary>
    IEnumerator animationCallback(float delayTime, string callbackFunction, states requireState, int callbackId)
    {
        yield return new WaitForSeconds(delayTime);
        if (state == requireState && currentCallbackId == callbackId)
        {
            SendMessage(callbackFunction);
        }
    }

    IEnumerator animationAwakeCallBack(float delayTime, states requireState, int callbackId)
    {
        yield return new WaitForSeconds(delayTime);
        if (state == requireState && currentCallbackId == callbackId)
        {
            SendMessage("actIdle");
        }
    }

    /// <summary>
    /// Waits until the chain trigger time, offers a chain attack there, and otherwise waits out the
    /// rest before ending the attack. A 2.0 s clip with chain time 1.2 and a skipped 0.4 s
    /// pre-attack gives AnimTime 1.6, W1 0.8 and W2 0.8; without a chain entry W1 is the whole
    /// length and W2 is 0.
    /// </summary>
    IEnumerator animationAtkCallback(float AnimTime, bool skipPreAtk, int callbackId)
    {
        float W1 = 0;
        float W2 = 0;

        // Subtracts the skipped pre-attack part so waits are measured from the jump-in point. A
        // clip without an entry has nothing to skip.
        AnimTime = (skipPreAtk && atkAnimationPreAtkTriggerTime.ContainsKey(currentClip)) ? AnimTime - atkAnimationPreAtkTriggerTime[currentClip] : AnimTime;

        if (atkAnimationChainTriggerTime.ContainsKey(currentClip))
        {
            W1 = atkAnimationChainTriggerTime[currentClip];
            W1 = (skipPreAtk && atkAnimationPreAtkTriggerTime.ContainsKey(currentClip)) ? W1 - atkAnimationPreAtkTriggerTime[currentClip] : W1;
            W2 = AnimTime - W1;
        }
        else
        {
            W1 = AnimTime;
            W2 = 0;
        }

        yield return new WaitForSeconds(W1);

        // State and token are checked after each wait, because a hurt, fall or new attack in
        // between makes this run stale.
        if (state == states.Attack && currentCallbackId == callbackId)
        {
            if (monDirector.monStats.MonAtk[monDirector.actCurrent_Key].CheckChain(0))
            {
                monAI.thinkChainAtk(0);
            }
            else
            {
                yield return new WaitForSeconds(W2);

                // AddFallVelocity and AddLastActTime run before the second check, so they apply
                // even if the attack was interrupted during W2.
                AddFallVelocity();

                AddLastActTime();
                if (state == states.Attack && currentCallbackId == callbackId)
                {
                    if (monDirector.actData.haveAnim_End)
                    {
                        AtkEnd(monDirector.actData.animation_end);
                    }
                    else
                    {
                        monDirector.atkFinish();
                        monAI.AtkDecide = false;
                        monDirector.monAI.AtkIntervalX.lastTime = Time.time + UnityEngine.Random.Range(0.1f, 0.5f);
                        // The negative offset cancels timeBlendAnim, so idle replaces the finished
                        // attack without a fade.
                        idleApply(-timeBlendAnim);
                    }
                }
            }
        }
    }

    /// <summary>
    /// AddFallVelocity runs before the token check, so it applies even if a newer action has
    /// started; the interval offset on completion is 0.01 to 0.3 s.
    /// </summary>
    IEnumerator animationEndAtkCallback(float delayTime, int callbackId)
    {
        yield return new WaitForSeconds(delayTime);
        AddFallVelocity();
        if (callbackId == currentCallbackId)
        {
            monDirector.atkFinish();
            monAI.AtkDecide = false;
            monDirector.monAI.AtkIntervalX.lastTime = Time.time + UnityEngine.Random.Range(0.01f, 0.3f);
            idleApply();
        }
    }

    /// <summary>
    /// Increments and returns the token, wrapping once it passes 100000: a token of 100000 becomes
    /// 100001 and is reset, so the call returns 0. Callers that also assign the result store the
    /// value already written here.
    /// </summary>
    public int getCurrentCallbackId()
    {
        currentCallbackId++;
        if (currentCallbackId > 100000)
        {
            currentCallbackId = 0;
        }
        return currentCallbackId;
    }

    /// <summary>
    /// While jumping, copies the controller's current vertical velocity into
    /// monDirector.additiveFallingVelocity; on the ground nothing changes.
    /// </summary>
    private void AddFallVelocity()
    {
        if(monDirector.isJumping)
        {
            monDirector.additiveFallingVelocity = monDirector.unitControl.velocity.y;
        }        
    }

    /// <summary>
    /// Handle of the pending restore coroutine, kept so a new request can stop it.
    /// </summary>
    IEnumerator treadDisHitbox = null;
    /// <summary>
    /// Flag values captured when a disable coroutine started; _extendDisabled records whether that
    /// coroutine also cleared the extended nodes.
    /// </summary>
    bool _oldCastDamage;
    bool[] _oldCastDamageAry = new bool[0];
    bool _extendDisabled = false;

    /// <summary>
    /// Clears the base flag for time seconds. A pending restore is stopped and its saved values put
    /// back first, otherwise the new coroutine would capture the already cleared flag as its
    /// original value.
    /// </summary>
    void DisMainHitbox(float time)
    {
        if (treadDisHitbox != null)
        {
            StopCoroutine(treadDisHitbox);
            resetHitBox(_extendDisabled);
        }
        // The new coroutine touches only the base flag, so a later reset must not rewrite the
        // extended nodes.
        _extendDisabled = false;
        treadDisHitbox = waitEnableMainCollider(time);
        StartCoroutine(treadDisHitbox);
    }

    void DisAllHitbox(float time)
    {
        if (treadDisHitbox != null)
        {
            StopCoroutine(treadDisHitbox);
            // Same as DisMainHitbox, but also restores the extended nodes (when the pending coroutine
            // disabled them) so their saved flags are real originals when waitEnableAllCollider captures them again.
            resetHitBox(_extendDisabled);
        }
        _extendDisabled = true;
        treadDisHitbox = waitEnableAllCollider(time);
        StartCoroutine(treadDisHitbox);
    }

    /// <summary>
    /// Restores the base flag and, when disExtend is set, each extended node with HpIndex of 0 or
    /// more from the array filled by waitEnableAllCollider; nodes with a negative HpIndex were
    /// never changed and are skipped.
    /// </summary>
    void resetHitBox(bool disExtend)
    {
        // 초기 상태로 복구한다.
        monDirector.monDamageControl.useBaseColliderCastDamage = _oldCastDamage;

        if(disExtend)
            monDirector.monDamageControl.ExtendNode.ForEach_((e, i) => { if (e.HpIndex >= 0)e.CurrentRecDamage = _oldCastDamageAry[i]; });
    }

    /// <summary>
    /// Saves then clears the base flag and restores the saved value after time seconds, unless
    /// DisMainHitbox or DisAllHitbox stops it first.
    /// </summary>
    IEnumerator waitEnableMainCollider(float time)
    {
        _oldCastDamage = monDirector.monDamageControl.useBaseColliderCastDamage;
        monDirector.monDamageControl.useBaseColliderCastDamage = false;

        yield return new WaitForSeconds(time);

        monDirector.monDamageControl.useBaseColliderCastDamage = _oldCastDamage;
    }

    /// <summary>
    /// Like waitEnableMainCollider, but also saves and clears CurrentRecDamage on every extended
    /// node with HpIndex of 0 or more; the array is sized to ExtendNode so index i lines up with
    /// node i on restore.
    /// </summary>
    IEnumerator waitEnableAllCollider(float time)
    {
        _oldCastDamage = monDirector.monDamageControl.useBaseColliderCastDamage;
        _oldCastDamageAry = new bool[monDirector.monDamageControl.ExtendNode.Length];

        monDirector.monDamageControl.useBaseColliderCastDamage = false;
        monDirector.monDamageControl.ExtendNode.ForEach_((e, i) => { if (e.HpIndex >= 0)
            {
                _oldCastDamageAry[i] = e.CurrentRecDamage;
                e.CurrentRecDamage = false;
            }
        });

        yield return new WaitForSeconds(time);

        monDirector.monDamageControl.useBaseColliderCastDamage = _oldCastDamage;
        monDirector.monDamageControl.ExtendNode.ForEach_((e, i) => { if (e.HpIndex >= 0)e.CurrentRecDamage = _oldCastDamageAry[i]; });
    }
}
