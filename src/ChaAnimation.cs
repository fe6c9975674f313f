/*
 * Drives a character's legacy Unity Animation component. Each act, move, jump and attack call sets
 * the state enum, assigns currentClip (which stamps the clip's start time and, in gameplay, loads
 * that clip's motion curves) and then plays or crossfades the clip. Timed follow-ups run as
 * coroutines that wait out a clip and call a method by name through SendMessage, but only if the
 * state and the shared currentCallbackId still match, so any newer action cancels older ones.
 * FixedUpdate swaps face textures on the head material for blinking, hurt or closed eyes, chosen
 * from the state's numeric band, and triggers idle relax clips in the lobby. A separate coroutine
 * applies impulse torques to hair bones from the hair root's movement, and the getClip queries
 * sample the current clip's curves by the time since it started; createAnimation must fill the
 * face texture cache before any face update runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that owns the character's clip playback state. Its public references to the
/// CharacterController, director, customisation and effect components are used directly by the
/// action methods; myAnimation is fetched in Awake.
/// </summary>
[AddComponentMenu("BlastBreaker/Unit/Character/Animation")]
public class ChaAnimation : MonoBehaviour
{
    /// <summary>
    /// Default crossfade length in seconds. Relax callbacks subtract it from the clip length so the
    /// fade back to idle starts just before the clip ends.
    /// </summary>
    private static readonly float timeBlendAnim = 0.2f;
    /// <summary>
    /// Upper bound on the rotational part of the hair swing magnitude, so fast head turns add at
    /// most 0.35 on top of the linear speed.
    /// </summary>
    private static readonly float hairRootClampMagnitude = 0.35f;
    /// <summary>
    /// Scale applied to the hair root's rotation velocity before it is mixed with its linear
    /// velocity.
    /// </summary>
    private static readonly float hairRootRotationEffect = 0.3f;
    /// <summary>
    /// Prepended to gameplay clip names. Start sets it to "_" in the lobby and to empty otherwise,
    /// to match the set of clips it keeps, so "ActIdle" resolves to "_ActIdle" in the lobby.
    /// </summary>
    public string animationPrefix = "_";

    public Animation myAnimation;
    public CharacterController chaControl;
    public ChaDirector chaDirector;
    public ChaCustom chaCustom;
    public Animation hairAnimation;
    public ChaEffect chaEffect;

    /// <summary>
    /// Backing field for state. Write through the property so that leaving the Emotion state clears
    /// the emotion clips.
    /// </summary>
    public ChaAnimation.states state_ = ChaAnimation.states.Idle;
    /// <summary>
    /// Backing field for currentClip. Assigning through the property also stamps
    /// currentClipStartTime and may load curves.
    /// </summary>
    private string currentClip_ = string.Empty;
    /// <summary>
    /// Time.time when currentClip was last assigned. The getClip queries and the lobby relax timer
    /// measure elapsed time from here.
    /// </summary>
    private float currentClipStartTime;
    /// <summary>
    /// Curves for the current gameplay clip, sampled by the getClip methods. They are replaced only
    /// when the currentClip setter's Play-mode condition holds; otherwise the previous clip's
    /// curves remain.
    /// </summary>
    private UnitMotionCurve currentClipCurves;
    /// <summary>
    /// Token shared by all timed callbacks. Each callback captures the value when it is scheduled
    /// and acts only if it still matches, so regenerating it cancels every pending callback.
    /// </summary>
    private int currentCallbackId;

    /// <summary>
    /// Emotion being shown. actEmotion reads it without a null check, and actEmotionClear and
    /// actEmotionClearClip compare its type to decide which clips to unload.
    /// </summary>
    public dbEmotionElement currentEmotionData;
    /// <summary>
    /// Face currently on the head material, used to skip redundant texture swaps.
    /// </summary>
    private DataBaseCharacter.emotions emotion;
    /// <summary>
    /// Random 0–3 s phase added to the blink curve so that characters do not blink in unison.
    /// </summary>
    private float faceBlinkOffsetTime;

    public bool syncLandingFlag;
    public bool syncLandingEfxFlag;
    public bool syncLandTouchEfxFlag;
    /// <summary>
    /// Seconds of idle before a lobby relax clip plays. It is re-rolled to 6–9 s in Play mode and
    /// 4–7 s in Guest mode after each relax.
    /// </summary>
    private float relaxDuration = 0.8f;
    /// <summary>
    /// Surface and clip cached by jumpLanding, so the landing sound is loaded from Resources only
    /// when none is cached or the director's surface has changed.
    /// </summary>
    private LandControl.surfaceTypes sfxLandingSurface;
    private AudioClip sfxLandingClip;
    public Dictionary<string, float> actChainTriggerTime = new Dictionary<string, float>();
    public Dictionary<string, float> actEfxTriggerTime = new Dictionary<string, float>();

    /// <summary>
    /// Time.time of the previous hair sample. The elapsed time since then turns per-sample
    /// differences into per-second velocities.
    /// </summary>
    private float hairRootLastTime;
    private float hairRootElapsedTime;

    /// <summary>
    /// Previous hair root forward, right and up axis endpoints. Differences against them give the
    /// rotation velocity.
    /// </summary>
    public Vector3 hairRootPrevF;
    public Vector3 hairRootPrevR;
    public Vector3 hairRootPrevU;
    public Vector3 hairRootRotationVelocity;

    /// <summary>
    /// Face textures keyed by emotion integer value. createAnimation fills keys 0 to 3 as Normal,
    /// Blink1, Blink2 and CloseEye, and setEmotionBlink indexes those keys directly.
    /// </summary>
    private Dictionary<int, Texture2D> faceEmotionTextures = new Dictionary<int, Texture2D>();

    public string syncLandingClipName = string.Empty;
    public string[] syncLandingEfxData = new string[0];

    /// <summary>
    /// World position of the hair root at the previous sample.
    /// </summary>
    public Vector3 hairRootLastPos = Vector3.zero;
    public Vector3 hairRootVelocity = Vector3.zero;
    private Vector3 hairRootDirection;

    /// <summary>
    /// Scratch values for the current hair sample: the root's local position, and that position
    /// plus each world axis.
    /// </summary>
    private Vector3 hairRoot_LocalPosition = Vector3.zero;
    private Vector3 hairRoot_Forward = Vector3.zero;
    private Vector3 hairRoot_Right = Vector3.zero;
    private Vector3 hairRoot_Up = Vector3.zero;

    /// <summary>
    /// Whether the hair loop applies torque on this sample. In Guest mode it is recomputed each
    /// sample from the distance to the main character; when false, the hair controls are stopped.
    /// </summary>
    public bool calculateHairProcedural = true;

    /// <summary>
    /// Reciprocal of the elapsed seconds between hair samples. With the 0.04 s wait it is about 25.
    /// </summary>
    private float _deltaT;
    private float _magnitude;
    /// <summary>
    /// 0 when no second footstep is pending, 1 while sfxFootStep_PlayNextStep is waiting, which
    /// blocks overlapping step pairs.
    /// </summary>
    private int sfxFootStep_Toggle;

    // Property: state
    public ChaAnimation.states state
    {
        get
        {
            return this.state_;
        }
        // Leaving Emotion for any other state first calls actEmotionClear with None. The current
        // emotion's clips are then unloaded after 0.25 s and a Ready weapon goes back to carry,
        // unless that emotion's type is itself None. Moves between non-emotion states do nothing
        // extra.
        set
        {
            if (this.state_ == ChaAnimation.states.Emotion && value != ChaAnimation.states.Emotion)
            {
                this.actEmotionClear(Emotion.Types.None, 0.25f);
            }

            this.state_ = value;
        }
    }

    // Property: currentClip
    public string currentClip
    {
        get
        {
            return this.currentClip_;
        }
        // Every assignment resets the clip clock to Time.time. Curves are fetched from the
        // director only in Play mode outside the lobby and for names not starting with "Emo". The
        // value must be non-null whenever that check is reached.
        set
        {
            this.currentClip_ = value;
            this.currentClipStartTime = Time.time;

            if (!ClientManager.stayInLobby && this.chaDirector.mode == ChaDirector.modes.Play && !value.StartsWith("Emo"))
            {
                this.currentClipCurves = this.chaDirector.getClipCurves(value);
            }
        }
    }

    // Method: Awake
    private void Awake()
    {
        // Runs before Start, so myAnimation is set by the time Start enumerates its clips.
        this.myAnimation = this.GetComponent<Animation>();
    }

    // Method: Start
    private void Start()
    {
        // The lobby keeps only "_"-prefixed gameplay clips and the game outside the lobby keeps
        // only unprefixed ones. Names are collected first and removed after the loop, so the
        // Animation is not changed while it is being enumerated.
        if (ClientManager.stayInLobby)
        {
            this.animationPrefix = "_";
            List<string> list = new List<string>();

            foreach (AnimationState animationState in this.myAnimation)
            {
                // Drops the unprefixed battle set, e.g. "ActIdle" and "MoveRunMax". "_ActIdle"
                // survives because it starts with an underscore.
                if (animationState.name.StartsWith("Atk") || animationState.name.StartsWith("Act") || animationState.name.StartsWith("Jump") || animationState.name.StartsWith("Mission") || animationState.name.StartsWith("MoveRun") || animationState.name.StartsWith("MoveBreak") || animationState.name.StartsWith("Ex"))
                {
                    list.Add(animationState.name);
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                this.myAnimation.RemoveClip(list[i]);
            }
        }
        else
        {
            this.animationPrefix = string.Empty;
            List<string> list = new List<string>();

            foreach (AnimationState animationState2 in this.myAnimation)
            {
                // Only underscored Act, Jump and Move clips are removed here; every other name
                // stays.
                if (animationState2.name.StartsWith("_Act") || animationState2.name.StartsWith("_Jump") || animationState2.name.StartsWith("_Move"))
                {
                    list.Add(animationState2.name);
                }
            }

            for (int j = 0; j < list.Count; j++)
            {
                this.myAnimation.RemoveClip(list[j]);
            }
        }

        // Assigns layers by substring, so the order of checks matters. A higher layer takes
        // priority in legacy blending, which lets hurt (50), bounce (55–56), fall (60) and awake
        // (70) override movement (10–11), jumps (20–21) and combo attacks (30). Because Contains
        // is used, prefixed names match too, e.g. "_ActIdle" gets layer 1.
        foreach (AnimationState animationState3 in this.myAnimation)
        {
            if (animationState3.name.Contains("Act"))
            {
                if (animationState3.name.Contains("ActIdle"))
                {
                    animationState3.layer = 1;
                }
                else if (animationState3.name.Contains("ActDodge") || animationState3.name.Contains("ActBlock"))
                {
                    animationState3.layer = 40;
                }
                else if (animationState3.name.Contains("ActHurt"))
                {
                    animationState3.layer = 50;
                }
                else if (animationState3.name.Contains("ActBounce"))
                {
                    // "ActBounceForwardEnd" gets 55 and "ActBounceForward" gets 56, so an end clip
                    // sits one layer below its start clip.
                    if (animationState3.name.Contains("End"))
                    {
                        animationState3.layer = 55;
                    }
                    else
                    {
                        animationState3.layer = 56;
                    }
                }
                else if (animationState3.name.Contains("ActFall"))
                {
                    animationState3.layer = 60;
                }
                else if (animationState3.name.Contains("ActAwake"))
                {
                    animationState3.layer = 70;
                }
                else
                {
                    // Any other Act clip falls to layer 2. Act is tested before Move, so
                    // "ActMercDashForward" lands here rather than in the Move layers.
                    animationState3.layer = 2;
                }
            }
            else if (animationState3.name.Contains("Move"))
            {
                if (animationState3.name.Contains("MoveBreak"))
                {
                    animationState3.layer = 10;
                }
                else
                {
                    animationState3.layer = 11;
                }
            }
            else if (animationState3.name.Contains("Jump"))
            {
                if (animationState3.name.Contains("JumpLand"))
                {
                    animationState3.layer = 20;
                }
                else
                {
                    animationState3.layer = 21;
                }
            }
            else if (animationState3.name.Contains("Atk") && animationState3.name.Contains("Combo"))
            {
                animationState3.layer = 30;
            }
        }

        // SyncLayer keeps clips on layer 5 in step with each other, and AlwaysAnimate keeps the
        // character animating while off screen.
        this.myAnimation.SyncLayer(5);
        this.faceBlinkOffsetTime = UnityEngine.Random.Range(0f, 3f);
        this.myAnimation.cullingType = AnimationCullingType.AlwaysAnimate;

        // Chooses the opening clip by director mode. Play and Guest use the prefixed idle; stage
        // select and costume use their own fixed names. Any other mode plays nothing here.
        switch (this.chaDirector.mode)
        {
            case ChaDirector.modes.Play:
                this.myAnimation.Play(this.animationPrefix + "ActIdle");
                this.currentClip = this.animationPrefix + "ActIdle";
                this.state = ChaAnimation.states.Idle;
                break;
            case ChaDirector.modes.Guest:
                this.myAnimation.Play(this.animationPrefix + "ActIdle");
                this.currentClip = this.animationPrefix + "ActIdle";
                this.state = ChaAnimation.states.Idle;
                break;
            case ChaDirector.modes.SelectStage:
                this.myAnimation.Play("LobbySSIdle");
                this.currentClip = "LobbySSIdle";
                this.state = ChaAnimation.states.Idle;
                break;
            case ChaDirector.modes.CostumeStage:
                this.myAnimation.Play("CostumeIdlePS");
                this.currentClip = "CostumeIdlePS";
                this.state = ChaAnimation.states.Idle;
                break;
        }

        // Initial wait before the first lobby relax; FixedUpdate re-rolls it after each relax.
        this.relaxDuration = UnityEngine.Random.Range(6f, 9f);
    }

    // Method: FixedUpdate
    private void FixedUpdate()
    {
        // Face and relax logic run only once the director reports ready.
        if (this.chaDirector.mode == ChaDirector.modes.Play)
        {
            if (this.chaDirector.isReady)
            {
                // Idle shows the blink cycle. Other states take a fixed face from their numeric
                // band: 50–59 (hurt and bounce) show Hurt, 60–69 (fall and raise) and Dead show
                // CloseEye, and everything else shows Normal. Example: BounceBackward = 55 gives
                // Hurt, FallForward = 61 gives CloseEye.
                if (this.state == ChaAnimation.states.Idle)
                {
                    this.setEmotionBlink();
                    if (ClientManager.stayInLobby)
                    {
                        // Relax fires once the current clip has run longer than relaxDuration.
                        // Because actRelaxToIdle reassigns currentClip, the timer restarts after
                        // each relax. Example: idle since t = 10 with relaxDuration 7 triggers
                        // once t > 17.
                        if (Time.time - this.currentClipStartTime > this.relaxDuration)
                        {
                            this.relaxDuration = UnityEngine.Random.Range(6f, 9f);
                            this.actRelax();
                        }
                    }
                }
                else if ((int)this.state > 49 && (int)this.state < 60)
                {
                    this.setEmotion(DataBaseCharacter.emotions.Hurt);
                }
                else if (((int)this.state > 59 && (int)this.state < 70) || this.state == ChaAnimation.states.Dead)
                {
                    this.setEmotion(DataBaseCharacter.emotions.CloseEye);
                }
                else
                {
                    this.setEmotion(DataBaseCharacter.emotions.Normal);
                }
            }
        }
        else if (this.chaDirector.mode == ChaDirector.modes.Guest)
        {
            // Guest characters relax in the lobby on a shorter 4–7 s timer and never update their
            // face here.
            if (this.chaDirector.isReady && this.state == ChaAnimation.states.Idle && ClientManager.stayInLobby)
            {
                if (Time.time - this.currentClipStartTime > this.relaxDuration)
                {
                    this.relaxDuration = UnityEngine.Random.Range(4f, 7f);
                    this.actRelax();
                }
            }
        }
        else if (this.chaDirector.mode == ChaDirector.modes.CostumeStage)
        {
            if (this.chaDirector.isReady)
            {
            }
        }
        else if (this.chaDirector.mode == ChaDirector.modes.SelectStage && this.chaDirector.isReady)
        {
            // Stage select shows blinking regardless of state.
            this.setEmotionBlink();
        }
    }

    // Method: actLobbySSIdle
    public void actLobbySSIdle()
    {
        // Hard-cuts to the stage-select idle, stopping all other clips.
        this.state = ChaAnimation.states.Idle;
        this.currentClip = "LobbySSIdle";
        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
    }

    // Method: actLobbySSSelect
    public void actLobbySSSelect()
    {
        // Plays the selected pose once. A callback at the clip's full length returns to
        // LobbySSIdle if the state is still Idle and no newer callback has been scheduled.
        this.state = ChaAnimation.states.Idle;
        this.currentClip = "LobbySSSelected";
        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);

        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length, "actLobbySSIdle", ChaAnimation.states.Idle, this.currentCallbackId));
    }

    // Method: actLobbyOSIdle
    public void actLobbyOSIdle()
    {
        // Crossfades to the lobby idle with no callback; it stays until another act call.
        this.state = ChaAnimation.states.Idle;
        this.currentClip = "LobbyOSIdle";
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
    }

    // Method: actLobbyOSRelax
    public void actLobbyOSRelax()
    {
        // Schedules the return to LobbyOSIdle at the clip length minus the blend time, so for a 3
        // s clip the idle crossfade starts at 2.8 s and finishes as the clip ends.
        this.state = ChaAnimation.states.Relax;
        this.currentClip = "LobbyOSRelax";
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);

        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length - ChaAnimation.timeBlendAnim, "actLobbyOSIdle", ChaAnimation.states.Relax, this.currentCallbackId));
    }

    // Method: actLobbyOSInspect
    public void actLobbyOSInspect()
    {
        // Repeated calls while already inspecting are ignored, so the clip is not restarted
        // mid-play.
        if (this.state != ChaAnimation.states.Inspect)
        {
            this.state = ChaAnimation.states.Inspect;
            this.currentClip = "LobbyOSInspect";

            // If the clip is still playing (fading out from an earlier inspect), CrossFadeQueued
            // with PlayNow starts a fresh copy from the beginning instead of resuming the fading
            // one.
            if (this.myAnimation.IsPlaying(this.currentClip))
            {
                this.myAnimation.CrossFadeQueued(this.currentClip, ChaAnimation.timeBlendAnim, QueueMode.PlayNow);
            }
            else
            {
                this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
            }

            this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
            this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length - ChaAnimation.timeBlendAnim, "actLobbyOSIdle", ChaAnimation.states.Inspect, this.currentCallbackId));
        }
    }

    // Method: actCostumeIdle
    public void actCostumeIdle()
    {
        this.state = ChaAnimation.states.Idle;
        this.currentClip = "CostumeIdlePS";
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
    }

    // Method: actCostumeRelax
    public void actCostumeRelax()
    {
        // Same pattern as actLobbyOSRelax: the return to actCostumeIdle is scheduled one blend
        // time before the clip ends.
        this.state = ChaAnimation.states.Relax;
        this.currentClip = "CostumeRelax";
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);

        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length - ChaAnimation.timeBlendAnim, "actCostumeIdle", ChaAnimation.states.Relax, this.currentCallbackId));
    }

    // Method: playCostumeIdleMercenary
    public void playCostumeIdleMercenary()
    {
        // Plays the mercenary costume idle immediately, with no blend.
        this.state = ChaAnimation.states.Idle;
        this.currentClip = "CostumeIdleMerc";
        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
    }

    // Method: playCostumeIdle
    public void playCostumeIdle()
    {
        this.state = ChaAnimation.states.Idle;
        this.currentClip = "CostumeIdlePS";
        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
    }

    // Method: actMissionComplete
    public float actMissionComplete()
    {
        // Random.Range with ints excludes the upper bound, so this picks MissionComplete1 or
        // MissionComplete2.
        this.state = ChaAnimation.states.MissionComplete;
        this.currentClip = "MissionComplete" + UnityEngine.Random.Range(1, 3);

        // The fresh id voids pending callbacks. After the clip's full length, actIdle runs if the
        // state is still MissionComplete. The clip length is returned so the caller can time what
        // follows.
        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length, "actIdle", ChaAnimation.states.MissionComplete, this.currentCallbackId));

        return this.myAnimation[this.currentClip].length;
    }

    // Method: actorPlayAnimation
    public void actorPlayAnimation(string animationClipName)
    {
        // Plays nothing. It only records the name, which restarts the clip clock and, in Play
        // mode, loads the clip's curves.
        this.currentClip = animationClipName;
    }

    // Method: actIdleFirstAppear
    public IEnumerator actIdleFirstAppear()
    {
        // Coroutine: cuts to idle and stamps the director's stationary start time, then after 0.4
        // s crossfades into the same idle clip again over 0.2 s.
        this.state = ChaAnimation.states.Idle;
        this.chaDirector.syncStationaryStartTime = Time.time;
        this.currentClip = this.animationPrefix + "ActIdle";
        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);

        yield return new WaitForSeconds(0.4f);

        this.myAnimation.CrossFade(this.currentClip, 0.2f, PlayMode.StopAll);

        yield break;
    }

    // Method: actIdle
    public void actIdle()
    {
        // Equivalent to actIdle(0f). Having no parameters lets SendMessage callbacks target it by
        // name.
        this.actIdle(0f);
    }

    // Method: actIdle
    public void actIdle(float additiveBlendTime)
    {
        // isWaiting is cleared on every call, even when already idle. The rest is skipped when
        // idle, so repeated calls do not restart the crossfade.
        this.chaDirector.isWaiting = false;

        if (this.state != ChaAnimation.states.Idle)
        {
            // Returning from an emotion does not restart the director's stationary timer;
            // returning from any other state does.
            if (this.state != ChaAnimation.states.Emotion)
            {
                this.chaDirector.syncStationaryStartTime = Time.time;
            }

            // The state is set before the clip so that leaving Emotion triggers the emotion clip
            // cleanup. The blend is timeBlendAnim plus the extra, e.g. 0.2 + 0.1 = 0.3 s.
            this.state = ChaAnimation.states.Idle;
            this.currentClip = this.animationPrefix + "ActIdle";
            this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim + additiveBlendTime, PlayMode.StopAll);
        }
    }

    // Method: actRespawn
    public void actRespawn()
    {
        // Like actIdle, but it always resets the stationary timer and cuts to idle with Play
        // instead of a crossfade.
        this.chaDirector.isWaiting = false;

        if (this.state != ChaAnimation.states.Idle)
        {
            this.chaDirector.syncStationaryStartTime = Time.time;
            this.state = ChaAnimation.states.Idle;
            this.currentClip = this.animationPrefix + "ActIdle";
            this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
        }
    }

    // Method: actRelax
    public void actRelax()
    {
        // Picks ActRelax0 to ActRelax3 (the int range excludes 4), with the animation prefix.
        this.state = ChaAnimation.states.Relax;
        this.currentClip = this.animationPrefix + "ActRelax" + UnityEngine.Random.Range(0, 4);

        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        // If the chosen relax is still fading out, a zero-length queued crossfade restarts it from
        // the start; otherwise it blends in normally. After its full length, actRelaxToIdle runs
        // if the state is still Relax.
        if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation.CrossFadeQueued(this.currentClip, 0.0f, QueueMode.PlayNow);
        }
        else
        {
            this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        }

        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length, "actRelaxToIdle", ChaAnimation.states.Relax, this.currentCallbackId));
    }

    // Method: actRelaxToIdle
    public void actRelaxToIdle()
    {
        // Returns to idle without touching isWaiting or the stationary timer, unlike actIdle.
        this.state = ChaAnimation.states.Idle;
        this.currentClip = this.animationPrefix + "ActIdle";
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
    }

    // Method: actEmotionClear
    public void actEmotionClear(Emotion.Types newEmotion, float removeClipDelay)
    {
        // Does nothing when no emotion is set or the new emotion has the same type, so reselecting
        // an emotion keeps its clips. Otherwise both of its clips are queued for removal after
        // removeClipDelay.
        if (this.currentEmotionData != null && this.currentEmotionData.type != newEmotion)
        {
            if (this.currentEmotionData.preAnimation != null)
            {
                this.StartCoroutine(this.actEmotionClearClip(this.currentEmotionData.preAnimation.name, removeClipDelay, this.currentEmotionData.type));
            }

            if (this.currentEmotionData.loopAnimation != null)
            {
                this.StartCoroutine(this.actEmotionClearClip(this.currentEmotionData.loopAnimation.name, removeClipDelay, this.currentEmotionData.type));
            }

            // An emotion that raised the weapon to Ready has it put back to carry immediately, not
            // after the delay.
            if (this.currentEmotionData.weaponAttachType == ChaCustom.weaponAttachTypes.Ready)
            {
                this.chaCustom.attachWeaponSwapToCarry();
            }
        }
    }

    // Method: actEmotionClearClip
    private IEnumerator actEmotionClearClip(string clipName, float delay, Emotion.Types type)
    {
        // After the delay, the clip is removed only if it still exists and either no emotion is
        // set or the emotion now shown is of a different type. If the same type was selected again
        // meanwhile, the clip is kept.
        yield return new WaitForSeconds(delay);

        if (this.currentEmotionData != null)
        {
            if (this.currentEmotionData.type != type && this.myAnimation[clipName] != null)
            {
                this.myAnimation.RemoveClip(clipName);
            }
        }
        else if (this.myAnimation[clipName] != null)
        {
            this.myAnimation.RemoveClip(clipName);
        }

        yield break;
    }

    // Method: actEmotion
    public void actEmotion()
    {
        // Requires currentEmotionData to be set. Its clips are added under their own names only
        // when missing, because actEmotionClearClip may already have removed them or they may
        // still be loaded.
        this.state = ChaAnimation.states.Emotion;

        if (this.currentEmotionData.preAnimation != null && this.myAnimation[this.currentEmotionData.preAnimation.name] == null)
        {
            this.myAnimation.AddClip(this.currentEmotionData.preAnimation, this.currentEmotionData.preAnimation.name);
        }

        if (this.currentEmotionData.loopAnimation != null && this.myAnimation[this.currentEmotionData.loopAnimation.name] == null)
        {
            this.myAnimation.AddClip(this.currentEmotionData.loopAnimation, this.currentEmotionData.loopAnimation.name);
        }

        // Three paths. Once plays the pre clip and then returns to idle; otherwise a pre clip
        // plays and hands over to the loop; with no pre clip the loop starts directly. Once mode
        // therefore needs a pre clip.
        if (this.currentEmotionData.animationMode == Emotion.Modes.Once)
        {
            this.currentClip = this.currentEmotionData.preAnimation.name;
            this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);

            // Weapon-ready emotions cut in with Play instead of crossfading. In both cases a clip
            // that is still playing is restarted as a queued copy, so it runs from the start.
            if (this.currentEmotionData.weaponAttachType == ChaCustom.weaponAttachTypes.Ready)
            {
                if (this.myAnimation.IsPlaying(this.currentClip))
                {
                    this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow, PlayMode.StopAll);
                }
                else
                {
                    this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
                }
            }
            else if (this.myAnimation.IsPlaying(this.currentClip))
            {
                this.myAnimation.CrossFadeQueued(this.currentClip, ChaAnimation.timeBlendAnim, QueueMode.PlayNow, PlayMode.StopAll);
            }
            else
            {
                this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
            }

            // actIdle is called 0.2 s before the clip ends, e.g. at 1.3 s for a 1.5 s clip,
            // provided the state is still Emotion and no newer callback has been scheduled.
            this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length - 0.2f, "actIdle", ChaAnimation.states.Emotion, this.currentCallbackId));
        }
        else if (this.currentEmotionData.preAnimation != null)
        {
            this.currentClip = this.currentEmotionData.preAnimation.name;
            this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);

            if (this.currentEmotionData.weaponAttachType == ChaCustom.weaponAttachTypes.Ready)
            {
                if (this.myAnimation.IsPlaying(this.currentClip))
                {
                    this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow, PlayMode.StopAll);
                }
                else
                {
                    this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
                }
            }
            else if (this.myAnimation.IsPlaying(this.currentClip))
            {
                this.myAnimation.CrossFadeQueued(this.currentClip, ChaAnimation.timeBlendAnim, QueueMode.PlayNow, PlayMode.StopAll);
            }
            else
            {
                this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
            }

            // After the full pre clip, actEmotionToLoop runs if nothing newer has replaced it.
            this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length, "actEmotionToLoop", ChaAnimation.states.Emotion, this.currentCallbackId));
        }
        else
        {
            // No callback is scheduled: the loop clip stays until another act call changes the
            // state.
            this.currentClip = this.currentEmotionData.loopAnimation.name;

            if (this.currentEmotionData.weaponAttachType == ChaCustom.weaponAttachTypes.Ready)
            {
                if (this.myAnimation.IsPlaying(this.currentClip))
                {
                    this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow, PlayMode.StopAll);
                }
                else
                {
                    this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
                }
            }
            else if (this.myAnimation.IsPlaying(this.currentClip))
            {
                this.myAnimation.CrossFadeQueued(this.currentClip, ChaAnimation.timeBlendAnim, QueueMode.PlayNow, PlayMode.StopAll);
            }
            else
            {
                this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
            }
        }
    }

    // Method: actEmotionToLoop
    private void actEmotionToLoop()
    {
        // Invoked only by name through animationCallback. Unlike in actEmotion, the queued
        // restarts here do not pass PlayMode.StopAll.
        this.state = ChaAnimation.states.Emotion;
        this.currentClip = this.currentEmotionData.loopAnimation.name;

        if (this.currentEmotionData.weaponAttachType == ChaCustom.weaponAttachTypes.Ready)
        {
            if (this.myAnimation.IsPlaying(this.currentClip))
            {
                this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
            }
            else
            {
                this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
            }
        }
        else if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation.CrossFadeQueued(this.currentClip, ChaAnimation.timeBlendAnim, QueueMode.PlayNow);
        }
        else
        {
            this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        }
    }

    // Method: moveRun
    public void moveRun()
    {
        // Guard so per-frame calls do not restart the run crossfade; only a state change starts
        // it.
        if (this.state != ChaAnimation.states.RunMax)
        {
            this.state = ChaAnimation.states.RunMax;
            this.currentClip = this.animationPrefix + "MoveRunMax";
            this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        }
    }

    // Method: moveBreak
    public void moveBreak()
    {
        // Always restarts: a break that is still playing is stopped first, so the 0.28 s crossfade
        // begins from the clip's start. actIdle follows after the clip length unless another
        // action has taken over.
        this.state = ChaAnimation.states.MoveBreak;
        this.chaDirector.syncStationaryStartTime = Time.time;
        this.currentClip = this.animationPrefix + "MoveBreak";

        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation.Stop(this.currentClip);
            this.myAnimation.CrossFade(this.currentClip, 0.28f, PlayMode.StopAll);
        }
        else
        {
            this.myAnimation.CrossFade(this.currentClip, 0.28f, PlayMode.StopAll);
        }

        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length, "actIdle", ChaAnimation.states.MoveBreak, this.currentCallbackId));
    }

    // Method: moveSprint
    public void moveSprint()
    {
        // Uses the fixed name MoveSprint without the prefix and cuts in with no blend.
        this.state = ChaAnimation.states.SpecialMoveSprint;
        this.currentClip = "MoveSprint";
        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
    }

    // Method: moveFloat
    public void moveFloat()
    {
        this.state = ChaAnimation.states.SpecialMoveFloat;
        this.currentClip = this.animationPrefix + "MoveFloat";
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
    }

    // Method: jumpStart
    public void jumpStart()
    {
        // Enters the jump with a short 0.12 s blend into the rising clip. Later weights come from
        // jump.
        this.state = ChaAnimation.states.Jump;
        this.myAnimation.CrossFade(this.animationPrefix + "JumpUpMax", 0.12f, PlayMode.StopAll);
    }

    // Method: jump
    public void jump(float blendFactor)
    {
        // On entering the jump from action, idle, landing, hurt, bounce, dodge or float, the
        // previous clip fades to zero weight over 0.12 s and is then stopped.
        if (this.state != ChaAnimation.states.Jump)
        {
            if (this.state == ChaAnimation.states.Action)
            {
                this.StartCoroutine(this.jumpClearPreAnimation(this.currentClip, 0.12f));
            }
            else if (this.state == ChaAnimation.states.Idle || this.state == ChaAnimation.states.Landing || this.state == ChaAnimation.states.Hurt || this.state == ChaAnimation.states.BounceForward || this.state == ChaAnimation.states.BounceBackward || this.state == ChaAnimation.states.Dodge || this.state == ChaAnimation.states.SpecialMoveFloat)
            {
                this.StartCoroutine(this.jumpClearPreAnimation(this.currentClip, 0.12f));
            }
        }

        this.state = ChaAnimation.states.Jump;

        // Weights are set instantly (fade 0) on each call. A second jump while rising gives
        // JumpUp2 full weight and leaves the other clips as they were. Otherwise JumpUp2 is zeroed
        // on step 2 and the three base clips are mixed by blendFactor. Example: rising with 0.3
        // gives Up 0.7, Mid 0.3, Down 0; falling with 0.3 gives Up 0, Mid 0.3, Down 0.7.
        if (this.chaDirector.jumpStep == 2 && this.chaDirector.isJumpingUp)
        {
            this.myAnimation.Blend(this.animationPrefix + "JumpUp2", 1f, 0f);
        }
        else
        {
            if (this.chaDirector.jumpStep == 2)
            {
                this.myAnimation.Blend(this.animationPrefix + "JumpUp2", 0f, 0f);
            }

            if (this.chaDirector.isJumpingUp)
            {
                this.myAnimation.Blend(this.animationPrefix + "JumpUpMax", 1f - blendFactor, 0f);
                this.myAnimation.Blend(this.animationPrefix + "JumpMidMax", blendFactor, 0f);
                this.myAnimation.Blend(this.animationPrefix + "JumpDownMax", 0f, 0f);
            }
            else
            {
                this.myAnimation.Blend(this.animationPrefix + "JumpUpMax", 0f, 0f);
                this.myAnimation.Blend(this.animationPrefix + "JumpMidMax", blendFactor, 0f);
                this.myAnimation.Blend(this.animationPrefix + "JumpDownMax", 1f - blendFactor, 0f);
            }
        }
    }

    // Method: jumpClearPreAnimation
    private IEnumerator jumpClearPreAnimation(string clipName, float clearTime)
    {
        // Fades the given clip's weight to zero over clearTime, then stops it only if the
        // character is still jumping. A state change during the fade leaves the clip playing.
        this.myAnimation.Blend(clipName, 0f, clearTime);

        yield return new WaitForSeconds(clearTime);

        if (this.state == ChaAnimation.states.Jump)
        {
            this.myAnimation.Stop(clipName);
        }

        yield break;
    }

    // Method: jumpLanding
    public void jumpLanding()
    {
        // Plays the landing clip. Then, for the player only, plays a landing sound at the
        // director's position at 30% of the user SFX volume.
        this.jumpLandingApply(this.animationPrefix + "JumpLand");

        if (this.chaDirector.isPlayer)
        {
            // Reloads the sound from Resources when none is cached or the surface differs from the
            // cached one, and records the new surface.
            if (this.sfxLandingClip == null || this.sfxLandingSurface != this.chaDirector.surface)
            {
                this.sfxLandingSurface = this.chaDirector.surface;
                this.sfxLandingClip = (object)Resources.Load("Efx/Move/SFX/sfxMove_Landing") as AudioClip;
            }

            AudioSource.PlayClipAtPoint(this.sfxLandingClip, this.chaDirector.transform.position, Config.userConfig.sfxVolume * 0.3f);
        }
    }

    // Method: jumpActionLanding
    public void jumpActionLanding(string landingOverrideAnimationName)
    {
        // An empty override falls back to the prefixed JumpLand clip.
        this.jumpLandingApply(landingOverrideAnimationName != string.Empty ? landingOverrideAnimationName : this.animationPrefix + "JumpLand");
    }

    // Method: jumpLandingApply
    public void jumpLandingApply(string animationName)
    {
        // Stamps the stationary timer and takes a new callback id before playing, so callbacks
        // from the airborne action are cancelled.
        this.state = ChaAnimation.states.Landing;
        this.chaDirector.syncStationaryStartTime = Time.time;
        this.currentClip = animationName;

        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        // A landing that is already playing is rewound to time 0 and hard-restarted, so
        // consecutive landings each play in full; otherwise it crossfades in. actIdle follows
        // after the clip length if the state is still Landing.
        if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation[this.currentClip].normalizedTime = 0f;
            this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
        }
        else
        {
            this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        }

        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length, "actIdle", ChaAnimation.states.Landing, this.currentCallbackId));
    }

    // Method: attack
    public void attack(string animationClipName, float actPreDuration, bool enableChainCombo)
    {
        // Starts an attack in two phases timed by attackCallback: first actPreDuration, after
        // which a chained action may be queued, then the rest of the clip.
        this.state = ChaAnimation.states.Action;
        this.chaDirector.syncStationaryStartTime = Time.time;
        this.currentClip = animationClipName;

        // A clip that is still playing is restarted as a queued copy, so a repeated attack starts
        // from its first frame.
        if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
        }
        else
        {
            this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
        }

        this.StopCoroutine("attackCallback");
        this.StopCoroutine("attackEndingCallback");

        // The post duration is clamped at zero. A 1.2 s clip with a 0.5 s pre phase gives 0.7 s,
        // but a 1.5 s pre phase gives 0.
        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.StartCoroutine(this.attackCallback(animationClipName, actPreDuration, Mathf.Max(0f, this.myAnimation[this.currentClip].length - actPreDuration), this.currentCallbackId, enableChainCombo));
    }

    // Method: attackCallback
    private IEnumerator attackCallback(string clipName, float actPreDuration, float actPostDuration, int callbackId, bool enableChainCombo)
    {
        // The id is checked after the pre phase, so a newer action cancels this attack before its
        // combo window opens.
        yield return new WaitForSeconds(actPreDuration);

        if (callbackId == this.currentCallbackId)
        {
            // Opens the combo window: actQueueUsed is reset, and for the player with chaining
            // enabled the director is told to execute a queued action.
            this.chaDirector.actQueueUsed = false;

            if (this.chaDirector.isPlayer && enableChainCombo)
            {
                this.chaDirector.actQueueExecute = true;
            }

            // A new id is taken for the post phase. Anything that regenerates it, such as a
            // chained attack, voids the ending below.
            this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
            int callId = this.currentCallbackId;

            yield return new WaitForSeconds(actPostDuration);

            // The ending runs only if no queued action was used and no newer callback has been
            // scheduled.
            if (!this.chaDirector.actQueueUsed && callId == this.currentCallbackId)
            {
                if (this.chaDirector.isActing)
                {
                    // Grounded with an end animation set: cut to it with no blend and let
                    // attackEndingCallback return to idle after its length. Otherwise reset
                    // movement, stop both run clips and, for a player or mercenary, idle with a
                    // 0.1 s extra blend.
                    if (this.chaControl.isGrounded && this.chaDirector.actCurrentData.animEndFlag)
                    {
                        this.currentClip = this.chaDirector.actCurrentData.animEnd;

                        if (this.myAnimation.IsPlaying(this.currentClip))
                        {
                            this.myAnimation.CrossFadeQueued(this.currentClip, 0.0f, QueueMode.PlayNow);
                        }
                        else
                        {
                            this.myAnimation.CrossFade(this.currentClip, 0.0f, PlayMode.StopAll);
                        }

                        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
                        this.StartCoroutine(this.attackEndingCallback(this.currentClip, this.myAnimation[this.currentClip].length, this.currentCallbackId));
                    }
                    else
                    {
                        this.chaDirector.moveReset();

                        if (this.myAnimation.IsPlaying("MoveRunMin") || this.myAnimation.IsPlaying("MoveRunMax"))
                        {
                            this.myAnimation.Stop("MoveRunMin");
                            this.myAnimation.Stop("MoveRunMax");
                        }

                        if (this.chaDirector.isPlayer || this.chaDirector.isMercenary)
                        {
                            this.chaDirector.idleApply(0.1f);
                        }
                    }
                }

                // actFinish runs on both branches, and also when the director is no longer acting.
                this.chaDirector.actFinish();
            }
        }

        yield break;
    }

    // Method: attackEndingCallback
    private IEnumerator attackEndingCallback(string animationClipName, float waitTime, int callbackId)
    {
        yield return new WaitForSeconds(waitTime);

        // Returns to idle only if the state is still Action and no newer callback has replaced
        // this one.
        if (callbackId == this.currentCallbackId && this.state == ChaAnimation.states.Action)
        {
            this.chaDirector.moveReset();
            this.chaDirector.idleApply(0.1f);
        }

        yield break;
    }

    // Method: attackCharge
    public void attackCharge(string animationClipName)
    {
        // Starts like attack but schedules no callbacks, so the clip stays until another call
        // changes the state.
        this.state = ChaAnimation.states.Action;
        this.chaDirector.syncStationaryStartTime = Time.time;
        this.currentClip = animationClipName;

        if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
        }
        else
        {
            this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
        }
    }

    // Method: actDodge
    public void actDodge()
    {
        // No callback here; the state stays Dodge until another act call.
        this.currentClip = "ActDodge";
        this.state = ChaAnimation.states.Dodge;
        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
    }

    // Method: actDodgeEnd
    public void actDodgeEnd()
    {
        // Reuses the falling jump clip under the BounceEnd state. actIdle follows at 80% of its
        // length, e.g. 0.8 s for a 1 s clip.
        this.currentClip = this.animationPrefix + "JumpDownMax";
        this.state = ChaAnimation.states.BounceEnd;
        this.chaDirector.syncStationaryStartTime = Time.time;
        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length * 0.8f, "actIdle", ChaAnimation.states.BounceEnd, this.currentCallbackId));
    }

    // Method: actBlockGround
    public void actBlockGround()
    {
        // Block clips use a 0.125 s blend and no callback, on the ground and in the air alike.
        this.currentClip = "ActBlockGround";
        this.state = ChaAnimation.states.Block;
        this.myAnimation.CrossFade(this.currentClip, 0.125f, PlayMode.StopAll);
    }

    // Method: actBlockAir
    public void actBlockAir()
    {
        this.currentClip = "ActBlockAir";
        this.state = ChaAnimation.states.Block;
        this.myAnimation.CrossFade(this.currentClip, 0.125f, PlayMode.StopAll);
    }

    // Method: actHurt
    public void actHurt(CollisionFlags collisionFlags)
    {
        // The player picks ground or air from the CharacterController and always uses state Hurt.
        // Other characters use the given collision flags and the specific HurtGround or HurtAir
        // state.
        if (this.chaDirector.isPlayer)
        {
            this.state = ChaAnimation.states.Hurt;

            if (this.chaControl.isGrounded)
            {
                this.currentClip = "ActHurtGround";

                if (this.myAnimation.IsPlaying(this.currentClip))
                {
                    this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
                }
                else
                {
                    this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
                }
            }
            else
            {
                this.currentClip = "ActHurtAir";

                if (this.myAnimation.IsPlaying(this.currentClip))
                {
                    this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
                }
                else
                {
                    this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
                }
            }
        }
        else if (collisionFlags == CollisionFlags.CollidedBelow)
        {
            // Only flags exactly equal to CollidedBelow count as ground. Any combination, such as
            // CollidedBelow with CollidedSides, takes the air branch.
            this.state = ChaAnimation.states.HurtGround;
            this.currentClip = "ActHurtGround";

            if (this.myAnimation.IsPlaying(this.currentClip))
            {
                this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
            }
            else
            {
                this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
            }
        }
        else
        {
            this.state = ChaAnimation.states.HurtAir;
            this.currentClip = "ActHurtAir";

            if (this.myAnimation.IsPlaying(this.currentClip))
            {
                this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
            }
            else
            {
                this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
            }
        }
    }

    // Method: actBounce
    public void actBounce(ChaAnimation.bounceDirections direction)
    {
        // The clip name is built from the enum member name, giving ActBounceForward or
        // ActBounceBackward.
        if (direction == ChaAnimation.bounceDirections.Forward)
        {
            this.state = ChaAnimation.states.BounceForward;
        }
        else
        {
            this.state = ChaAnimation.states.BounceBackward;
        }

        this.currentClip = "ActBounce" + direction.ToString();

        if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
        }
        else
        {
            this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
        }
    }

    // Method: actBounceEnd
    public void actBounceEnd()
    {
        // Any state other than BounceForward ends with the backward clip.
        if (this.state == ChaAnimation.states.BounceForward)
        {
            this.currentClip = "ActBounceForwardEnd";
        }
        else
        {
            this.currentClip = "ActBounceBackwardEnd";
        }

        this.state = ChaAnimation.states.BounceEnd;
        this.chaDirector.syncStationaryStartTime = Time.time;

        // Both follow-ups share one id. The bounce effect is sent to chaEffect at 20% of the clip
        // and actIdle runs at 80%, e.g. 0.2 s and 0.8 s for a 1 s clip. Either is skipped if the
        // state leaves BounceEnd or a newer action runs.
        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        this.StartCoroutine(this.animationEffectCallback(this.myAnimation[this.currentClip].length * 0.2f, "efxBounceEnd", ChaAnimation.states.BounceEnd, this.currentCallbackId));
        this.StartCoroutine(this.animationCallback(this.myAnimation[this.currentClip].length * 0.8f, "actIdle", ChaAnimation.states.BounceEnd, this.currentCallbackId));
    }

    // Method: actRaise
    public void actRaise()
    {
        // Regenerates the id only to cancel pending callbacks; no new callback is scheduled. The
        // backward bounce clip plays without a blend.
        this.currentCallbackId = Callback.GenerateId(this.currentCallbackId, 1000000);
        this.state = ChaAnimation.states.BounceBackward;
        this.currentClip = "ActBounceBackward";

        if (this.myAnimation.IsPlaying(this.currentClip))
        {
            this.myAnimation.PlayQueued(this.currentClip, QueueMode.PlayNow);
        }
        else
        {
            this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
        }
    }

    // Method: actFall
    public void actFall(int fallFromBounceStyle)
    {
        // Falls forward only from BounceForward; every other state falls backward.
        if (this.state == ChaAnimation.states.BounceForward)
        {
            this.state = ChaAnimation.states.FallForward;
            this.currentClip = "ActFallForward";
        }
        else
        {
            this.state = ChaAnimation.states.FallBackward;
            this.currentClip = "ActFallBackward";
        }

        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        // fallCallback runs after the clip length with no id or state check.
        this.StartCoroutine(this.fallCallback(this.currentClip, this.myAnimation[this.currentClip].length, fallFromBounceStyle));
    }

    // Method: fallCallback
    private IEnumerator fallCallback(string clipName, float delayTime, int fallFromBounceStyle)
    {
        yield return new WaitForSeconds(delayTime);

        // If the director flagged a fatal bounce, the character is marked dead and not falling,
        // the stationary timer restarts, and UIPlay.main's continueTrigger coroutine starts with
        // true. Otherwise the coroutine waits the director's fall delay and logs an error if the
        // character has become dead meanwhile.
        if (this.chaDirector.bounceDeadFlag)
        {
            this.chaDirector.isDead = true;
            this.chaDirector.isFalling = false;
            this.chaDirector.syncStationaryStartTime = Time.time;
            UIPlay.main.StartCoroutine(UIPlay.main.continueTrigger(true));
        }
        else if (fallFromBounceStyle == 2)
        {
            yield return new WaitForSeconds(ChaDirector.fallDelay);

            if (this.chaDirector.isDead)
            {
                DebugX.LogError("Request Fall -> Awake on isDead State");
            }
        }
        else
        {
            yield return new WaitForSeconds(ChaDirector.fallDelay);

            if (this.chaDirector.isDead)
            {
                DebugX.LogError("Request Fall -> Awake on isDead State");
            }
        }

        yield break;
    }

    // Method: actSleep
    public void actSleep()
    {
        // Lays the character down with the forward fall clip but no callback, so nothing follows
        // until actAwake.
        this.state = ChaAnimation.states.FallForward;
        this.currentClip = "ActFallForward";
        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
    }

    // Method: actAwake
    public void actAwake()
    {
        // Gets up forward from FallForward and backward from any other state, mirroring actFall.
        if (this.state == ChaAnimation.states.FallForward)
        {
            this.state = ChaAnimation.states.AwakeForward;
            this.currentClip = "ActAwakeForward";
        }
        else
        {
            this.state = ChaAnimation.states.AwakeBackward;
            this.currentClip = "ActAwakeBackward";
        }

        this.myAnimation.CrossFade(this.currentClip, ChaAnimation.timeBlendAnim, PlayMode.StopAll);
        this.StartCoroutine(this.animationAwakeCallback(this.myAnimation[this.currentClip].length));
    }

    // Method: animationAwakeCallback
    private IEnumerator animationAwakeCallback(float delayTime)
    {
        // Runs after the awake clip with no id or state check. It restores the director's obstruct
        // and life flags, returns the camera to side scroll, idles, then clears the dead view.
        yield return new WaitForSeconds(delayTime);

        this.chaDirector.obstruct.enabled = true;
        this.chaDirector.isWaiting = true;
        this.chaDirector.isFalling = false;
        this.chaDirector.isDead = false;
        CameraControl.main.mode = CameraControl.modes.SideScroll;
        this.actIdle();
        CameraControl.main.ClearDeadView();

        yield break;
    }

    // Method: actMoveMercenaryOffset
    public void actMoveMercenaryOffset(bool forwardDirection)
    {
        // Sets RunMax so that a following moveRun call finds RunMax and does not replace the dash
        // clip.
        this.state = ChaAnimation.states.RunMax;

        if (forwardDirection)
        {
            this.currentClip = "ActMercDashForward";
        }
        else
        {
            this.currentClip = "ActMercDashBackward";
        }

        this.myAnimation.Play(this.currentClip, PlayMode.StopAll);
    }

    // Method: hairProceduralStart
    public void hairProceduralStart()
    {
        // Stopping by name first leaves a single hair loop running when this is called repeatedly.
        // Both calls use the string form, which StopCoroutine needs in order to match.
        this.StopCoroutine("hairProcedural");
        this.StartCoroutine("hairProcedural");
    }

    // Method: hairProcedural
    private IEnumerator hairProcedural()
    {
        while (true)
        {
            // Samples every 0.04 s of scaled game time, not every frame.
            yield return new WaitForSeconds(0.04f);

            // Guests simulate hair only within 6 units on x of the main character.
            if (this.chaDirector.mode == ChaDirector.modes.Guest && ChaDirector.main != null)
            {
                this.calculateHairProcedural = Mathf.Abs(ChaDirector.main.thisTransform.position.x - this.chaDirector.thisTransform.position.x) < 6f;
            }

            if (this.calculateHairProcedural)
            {
                // Axis endpoints are the local position plus each world axis. Comparing them with
                // the previous sample measures how far the bone turned.
                this.hairRoot_LocalPosition = this.chaCustom.hairRootBone.localPosition;
                this.hairRoot_Forward = this.hairRoot_LocalPosition + this.chaCustom.hairRootBone.forward;
                this.hairRoot_Right = this.hairRoot_LocalPosition + this.chaCustom.hairRootBone.right;
                this.hairRoot_Up = this.hairRoot_LocalPosition + this.chaCustom.hairRootBone.up;

                // Divides by the real elapsed time. E.g. 0.05 s gives _deltaT = 20, and a 0.1 unit
                // move then becomes a velocity of 2 units per second.
                this.hairRootElapsedTime = Time.time - this.hairRootLastTime;
                this._deltaT = 1f / this.hairRootElapsedTime;

                this.hairRootVelocity = (this.chaCustom.hairRootBone.position - this.hairRootLastPos) * this._deltaT;
                this.hairRootLastPos = this.chaCustom.hairRootBone.position;

                // Rotation velocity is the summed change of the three axis endpoints per second,
                // scaled by 0.3 afterwards.
                this.hairRootRotationVelocity = this.hairRoot_Forward - this.hairRootPrevF;
                this.hairRootRotationVelocity += this.hairRoot_Right - this.hairRootPrevR;
                this.hairRootRotationVelocity += this.hairRoot_Up - this.hairRootPrevU;
                this.hairRootRotationVelocity = this.hairRootRotationVelocity * this._deltaT;

                this.hairRootPrevF = this.hairRoot_Forward;
                this.hairRootPrevR = this.hairRoot_Right;
                this.hairRootPrevU = this.hairRoot_Up;

                this.hairRootRotationVelocity *= ChaAnimation.hairRootRotationEffect;

                this.hairRootLastTime = Time.time;
                // The direction mixes linear and rotational velocity. The magnitude adds linear
                // speed to the rotational speed capped at 0.35. Example: speed 2 and rotation 1
                // give 2.35.
                this.hairRootDirection = this.hairRootVelocity + this.hairRootRotationVelocity;
                this._magnitude = this.hairRootVelocity.magnitude + Mathf.Min(this.hairRootRotationVelocity.magnitude, ChaAnimation.hairRootClampMagnitude);

                // Each hair bone gets an impulse torque about the cross product of the reversed
                // motion direction and the bone's right axis, scaled by the magnitude and
                // HairBoneControl.swingForceMaximum.
                for (int i = 0; i < this.chaCustom.hairControls.Length; i++)
                {
                    this.chaCustom.hairControls[i].AddTorque(Vector3.Cross(-this.hairRootDirection.normalized, this.chaCustom.hairControls[i].transform.right) * this._magnitude * HairBoneControl.swingForceMaximum, ForceMode.Impulse);
                }
            }
            else
            {
                // When out of range, every control is stopped on each sample.
                for (int i = 0; i < this.chaCustom.hairControls.Length; i++)
                {
                    this.chaCustom.hairControls[i].Stop();
                }
            }
        }
    }

    // Method: hairProceduralDisable
    public void hairProceduralDisable()
    {
        // Calls Disable on each hair control. It does not stop the hairProcedural coroutine.
        for (int i = 0; i < this.chaCustom.hairControls.Length; i++)
        {
            this.chaCustom.hairControls[i].Disable();
        }
    }

    // Method: animationCallback
    private IEnumerator animationCallback(float delayTime, string callbackFunction, ChaAnimation.states requireState, int callbackId)
    {
        // Shared delayed dispatcher. After the delay it invokes the named method on this
        // GameObject through SendMessage, but only if the state equals requireState and the id
        // still matches. SendMessage also reaches private targets such as actEmotionToLoop.
        yield return new WaitForSeconds(delayTime);

        if (this.state == requireState && this.currentCallbackId == callbackId)
        {
            this.SendMessage(callbackFunction);
        }

        yield break;
    }

    // Method: animationEffectCallback
    private IEnumerator animationEffectCallback(float delayTime, string callbackFunction, ChaAnimation.states requireState, int callbackId)
    {
        // Same rule as animationCallback, but the message goes to chaEffect's GameObject.
        yield return new WaitForSeconds(delayTime);

        if (this.state == requireState && this.currentCallbackId == callbackId)
        {
            this.chaEffect.SendMessage(callbackFunction);
        }

        yield break;
    }

    // Method: getClipTurningTrigger
    public bool getClipTurningTrigger()
    {
        // Samples the turning switch at the time since the clip started; true when its absolute
        // value exceeds 0.5. Requires currentClipCurves to be set.
        return 0.5f < Mathf.Abs(this.currentClipCurves.getSwitchTurning(Time.time - this.currentClipStartTime));
    }

    // Method: getClipMoveDirection
    public float getClipMoveDirection()
    {
        // Writes the sampled rotation into the director's nodeMotion and returns its x Euler angle
        // wrapped into 0–360.
        this.chaDirector.nodeMotion.localRotation = this.currentClipCurves.getMotionQuaternion(Time.time - this.currentClipStartTime);
        return Mathf.Repeat(this.chaDirector.nodeMotion.localRotation.eulerAngles.x, 360f);
    }

    // Method: getClipMoveSpeed
    public float getClipMoveSpeed()
    {
        // Speeds within ±0.005 are reported as exactly 0.
        float a = this.currentClipCurves.getMoveSpeed(Time.time - this.currentClipStartTime);
        return Mathf.Abs(a) < 0.005f ? 0f : a;
    }

    // Method: getClipRWeaponTrailTrigger
    public bool getClipRWeaponTrailTrigger()
    {
        // Without curves, the trail and render triggers return false.
        return this.currentClipCurves != null ? 0.5f < this.currentClipCurves.getSwitchRTrail(Time.time - this.currentClipStartTime) : false;
    }

    // Method: getClipLWeaponTrailTrigger
    public bool getClipLWeaponTrailTrigger()
    {
        return this.currentClipCurves != null ? 0.5f < this.currentClipCurves.getSwitchLTrail(Time.time - this.currentClipStartTime) : false;
    }

    // Method: getClipRWeaponRenderTrigger
    public bool getClipRWeaponRenderTrigger()
    {
        // Render triggers invert the hide curve: the weapon counts as shown while the hide value
        // is within ±0.5.
        return this.currentClipCurves != null ? Mathf.Abs(this.currentClipCurves.getHideRWeapon(Time.time - this.currentClipStartTime)) < 0.5f : false;
    }

    // Method: getClipLWeaponRenderTrigger
    public bool getClipLWeaponRenderTrigger()
    {
        return this.currentClipCurves != null ? Mathf.Abs(this.currentClipCurves.getHideLWeapon(Time.time - this.currentClipStartTime)) < 0.5f : false;
    }

    // Method: getClipRDamageTrigger
    public bool getClipRDamageTrigger()
    {
        // Damage switches are on above 0.5 and require currentClipCurves to be set.
        return 0.5f < this.currentClipCurves.getSwitchRDamage(Time.time - this.currentClipStartTime);
    }

    // Method: getClipLDamageTrigger
    public bool getClipLDamageTrigger()
    {
        return 0.5f < this.currentClipCurves.getSwitchLDamage(Time.time - this.currentClipStartTime);
    }

    // Method: setEmotion
    private void setEmotion(DataBaseCharacter.emotions newEmotion)
    {
        // Swaps textures only when the emotion changes. An emotion with no cached texture shows
        // key 0, the Normal face loaded by createAnimation.
        if (newEmotion != this.emotion)
        {
            if (this.faceEmotionTextures.ContainsKey((int)newEmotion))
            {
                this.setFaceMaterialTexture(this.faceEmotionTextures[(int)newEmotion]);
            }
            else
            {
                this.setFaceMaterialTexture(this.faceEmotionTextures[0]);
            }

            this.emotion = newEmotion;
        }
    }

    // Method: setEmotionBlink
    private void setEmotionBlink()
    {
        // The blink curve is sampled at 1.2× speed plus this character's offset. Bands: below 0.4
        // Normal, 0.4–0.6 Blink1, 0.6–0.8 Blink2, 0.8 and above CloseEye. Example: 0.7 selects key
        // 2, Blink2. Each branch writes the material only when the face changes.
        float a = this.chaCustom.faceBlinkCurve.Evaluate(Time.time * 1.2f + this.faceBlinkOffsetTime);

        if (a < 0.4f)
        {
            if (this.emotion != DataBaseCharacter.emotions.Normal)
            {
                this.setFaceMaterialTexture(this.faceEmotionTextures[0]);
                this.emotion = DataBaseCharacter.emotions.Normal;
            }
        }
        else if (a < 0.6f)
        {
            if (this.emotion != DataBaseCharacter.emotions.Blink1)
            {
                this.setFaceMaterialTexture(this.faceEmotionTextures[1]);
                this.emotion = DataBaseCharacter.emotions.Blink1;
            }
        }
        else if (a < 0.8f)
        {
            if (this.emotion != DataBaseCharacter.emotions.Blink2)
            {
                this.setFaceMaterialTexture(this.faceEmotionTextures[2]);
                this.emotion = DataBaseCharacter.emotions.Blink2;
            }
        }
        else if (this.emotion != DataBaseCharacter.emotions.CloseEye)
        {
            this.setFaceMaterialTexture(this.faceEmotionTextures[3]);
            this.emotion = DataBaseCharacter.emotions.CloseEye;
        }
    }

    // Method: setFaceMaterialTexture
    private void setFaceMaterialTexture(Texture2D faceTexture)
    {
        // Sets the _HeadTex property on the character material.
        this.chaCustom.chaMaterial.SetTexture("_HeadTex", faceTexture);
    }

    // Method: createAnimation
    public void createAnimation()
    {
        // Rebuilds the cache with keys 0–3 in the order setEmotionBlink indexes. The director's
        // person and type must be set before this runs.
        this.faceEmotionTextures = new Dictionary<int, Texture2D>();
        this.faceEmotionTextures.Add(0, ClientManager.getChaFace(this.chaDirector.chaPerson, this.chaDirector.chaType, DataBaseCharacter.emotions.Normal));
        this.faceEmotionTextures.Add(1, ClientManager.getChaFace(this.chaDirector.chaPerson, this.chaDirector.chaType, DataBaseCharacter.emotions.Blink1));
        this.faceEmotionTextures.Add(2, ClientManager.getChaFace(this.chaDirector.chaPerson, this.chaDirector.chaType, DataBaseCharacter.emotions.Blink2));
        this.faceEmotionTextures.Add(3, ClientManager.getChaFace(this.chaDirector.chaPerson, this.chaDirector.chaType, DataBaseCharacter.emotions.CloseEye));
    }

    // Method: efxFootStep_Create
    public void efxFootStep_Create()
    {
        // Swordsman, Archer and Magician get identical footstep events on both the prefixed and
        // unprefixed run clips; other types get none.
        string methodName = "sfxFootStep_Play";

        switch (this.chaDirector.chaType)
        {
            case DataBaseCharacter.types.Swordsman:
                this.createFootStepEvent("_MoveRunMax", 0.0333f, 0.2667f, methodName);
                this.createFootStepEvent("MoveRunMax", 0.0333f, 0.2667f, methodName);
                break;
            case DataBaseCharacter.types.Archer:
                this.createFootStepEvent("_MoveRunMax", 0.0333f, 0.2667f, methodName);
                this.createFootStepEvent("MoveRunMax", 0.0333f, 0.2667f, methodName);
                break;
            case DataBaseCharacter.types.Magician:
                this.createFootStepEvent("_MoveRunMax", 0.0333f, 0.2667f, methodName);
                this.createFootStepEvent("MoveRunMax", 0.0333f, 0.2667f, methodName);
                break;
        }
    }

    // Method: createFootStepEvent
    private void createFootStepEvent(string animationName, float time, float offsetToNextStep, string methodName)
    {
        // The event calls sfxFootStep_Play at the given clip time, with the next-step offset as
        // its float argument. DontRequireReceiver suppresses the error when no component has that
        // method.
        AnimationEvent animationEvent = new AnimationEvent();
        animationEvent.time = time;
        animationEvent.floatParameter = offsetToNextStep;
        animationEvent.functionName = methodName;
        animationEvent.messageOptions = SendMessageOptions.DontRequireReceiver;

        this.myAnimation[animationName].clip.AddEvent(animationEvent);
    }

    // Method: sfxFootStep_Play
    private void sfxFootStep_Play(float offsetToNextStep)
    {
        // Only the player makes footstep sounds. The toggle lets one step pair run at a time: the
        // first sound plays now and the second after offsetToNextStep.
        if (this.chaDirector.isPlayer && this.sfxFootStep_Toggle == 0)
        {
            this.sfxFootStep_Toggle = 1;

            if (Config.userConfig.sfxEnabled)
            {
                AudioSource.PlayClipAtPoint(this.chaDirector.moveStepSFX[0], this.chaDirector.transform.position, Config.userConfig.sfxVolume * 0.2f);
            }

            // Passes the clip current at this moment, so the second step is skipped if the run
            // clip has changed.
            this.StartCoroutine(this.sfxFootStep_PlayNextStep(offsetToNextStep, this.currentClip));
        }
    }

    // Method: sfxFootStep_PlayNextStep
    private IEnumerator sfxFootStep_PlayNextStep(float delay, string requireAnimationName)
    {
        yield return new WaitForSeconds(delay);

        // Clears the toggle, then plays the second step only if the same clip is still current,
        // the state is RunMax and sound is enabled. Example: an event at 0.0333 s with a 0.2667 s
        // offset puts the second step about 0.3 s into the clip.
        if (this.sfxFootStep_Toggle == 1)
        {
            this.sfxFootStep_Toggle = 0;

            if (this.currentClip == requireAnimationName && this.state == ChaAnimation.states.RunMax && Config.userConfig.sfxEnabled)
            {
                AudioSource.PlayClipAtPoint(this.chaDirector.moveStepSFX[1], this.chaDirector.transform.position, Config.userConfig.sfxVolume * 0.2f);
            }
        }

        yield break;
    }

    // Method: collapeAnimationForCostumeMode
    public void collapeAnimationForCostumeMode()
    {
        // Removes every gameplay clip in both prefixed and unprefixed forms, including the Move
        // clips that Start's lobby filter keeps. Only clips whose names start with other words,
        // such as the Lobby and Costume ones, remain.
        List<string> list = new List<string>();

        foreach (AnimationState animationState in this.myAnimation)
        {
            if (animationState.name.StartsWith("Atk") || animationState.name.StartsWith("Act") || animationState.name.StartsWith("_Act") || animationState.name.StartsWith("Jump") || animationState.name.StartsWith("_Jump") || animationState.name.StartsWith("Mission") || animationState.name.StartsWith("Move") || animationState.name.StartsWith("_Move") || animationState.name.StartsWith("Ex"))
            {
                list.Add(animationState.name);
            }
        }

        for (int i = 0; i < list.Count; i++)
        {
            this.myAnimation.RemoveClip(list[i]);
        }
    }

    // Nested Type: bounceDirections
    public enum bounceDirections
    {
        /// <summary>
        /// Member names are appended to "ActBounce" by actBounce, so renaming them changes which
        /// clip is looked up.
        /// </summary>
        Forward,
        Backward
    }

    // Nested Type: fallDirections
    public enum fallDirections
    {
        Forward,
        Backward
    }

    // Nested Type: states
    public enum states
    {
        /// <summary>
        /// The numeric bands matter: FixedUpdate treats 50–59 as hurt and 60–69 as fallen when
        /// choosing the face.
        /// </summary>
        Relax = 0,
        Emotion = 1,
        Idle = 5,
        IdleDamaged = 6,
        RunMin = 10,
        RunMax = 11,
        MoveBreak = 12,
        Jump = 20,
        JumpUp = 21,
        JumpMiddle = 22,
        JumpDown = 23,
        Landing = 25,
        LandTouch = 26,
        Action = 30,
        Dodge = 40,
        Block = 41,
        Hurt = 50,
        HurtGround = 51,
        HurtAir = 52,
        Bounce = 53,
        BounceForward = 54,
        BounceBackward = 55,
        BounceEnd = 56,
        BounceForwardEnd = 57,
        BounceBackwardEnd = 58,
        Fall = 60,
        FallForward = 61,
        FallBackward = 62,
        FallForwardImpact = 63,
        FallBackwardImpact = 64,
        RaiseEnd = 65,
        Awake = 70,
        AwakeForward = 71,
        AwakeBackward = 72,
        /// <summary>
        /// Dead lies outside the fall band, so FixedUpdate tests it separately for the closed-eye
        /// face.
        /// </summary>
        Dead = 100,
        AwakeIframe = 150,
        Inspect = 200,
        MissionComplete = 300,
        SpecialMoveSprint = 400,
        SpecialMoveDoubleJump = 401,
        SpecialMoveFloatStart = 402,
        SpecialMoveFloat = 403,
        SpecialMoveFloatEnd = 404,
        Event = 1000,
        Sit = 2001,
        LiftWeapon = 2002,
        SayHi = 2003,
        Clap = 2004,
        Laugh = 2005,
        Agree = 2006,
        Bow = 2007,
        Happy = 2008,
        Try = 2009,
        No = 2010,
        Angry = 2011,
        Facepalm = 2012
    }
}
