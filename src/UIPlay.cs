/*
 * Runs the in-battle heads-up display and its input buttons from one MonoBehaviour, which
 * publishes itself as UIPlay.main in Awake. Start binds each CanvasGroup to a UIX control or a
 * shared UIX group and builds the shop. Update then calls one update method per panel, in a fixed
 * order, every frame. Most of those methods read DataManager battle state and ease a Vector2 whose
 * y is set as the goal and whose x is drawn. Button handlers and other scripts call the public
 * open, trigger and input methods, which set those goals, change Time.timeScale or start
 * coroutines that run multi-step effects. Several effects play while time is frozen, so they
 * advance on unscaled or real time instead of Time.deltaTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static UICustomize;
using UnityEngine.UI;

public class UIPlay : MonoBehaviour
{
    /// <summary>
    /// Assigned to the live instance in Awake, so other scripts can call the public methods here
    /// without holding a reference.
    /// </summary>
    public static UIPlay main = null;

    /// <summary>
    /// When true, movement and attack input are rejected by chaMove, chkMove and chkInputAttack.
    /// This class only ever sets it to true, in Awake and in Lock, so play input starts blocked.
    /// </summary>
    [HideInInspector]
    public bool locking = false;
    public Canvas mainCanvas;

    public CanvasGroup groupStatus;
    public CanvasGroup groupProgress;
    public CanvasGroup groupController;
    /// <summary>
    /// Shared easing curve passed to most panel fades: battle info, boss gauge, pause, shop, wave
    /// report, reward and the connecting indicator.
    /// </summary>
    public AnimationCurve globalPanelFadeCurve = new AnimationCurve();

    public Text textHUD_Time;
    public Text textHUD_HitCount;
    /// <summary>
    /// Cached in Start from textHUD_HitCount, so infoUpdate can move and scale the hit counter
    /// every frame without fetching the rect again.
    /// </summary>
    private RectTransform textHUD_HitCount_Rect;
    public Image imageHUD_Hits;
    public Image imageHUD_HitLevel;
    public Image imageHUD_HitFlare;
    public Image imageHUD_HitHilight;
    private Vector2 textHUD_HitCount_TempPos = Vector2.zero;
    private Vector3 textHUD_HitCount_Scale = Vector3.one;
    /// <summary>
    /// Hit-counter pop progress. infoUpdate sets x to 0 and y to 1 on each new hit, then eases x
    /// and maps it through imageHUD_HitLevelFadeCurve to slide and shrink the number into place.
    /// </summary>
    private Vector2 imageHUD_HitCountFade = Vector2.zero;
    public Sprite[] imageHUD_HitLevelSprites = new Sprite[0];
    private Vector2 imageHUD_HitLevelFade = Vector2.zero;
    /// <summary>
    /// The flare blend gets x set to 1 on each new hit while y stays 0, so the flare appears at
    /// full strength and is eased back toward clear.
    /// </summary>
    private Vector2 imageHUD_HitFlareFade = Vector2.zero;
    /// <summary>
    /// Start and end colours for the hit highlight: the same blue, fully transparent and then fully
    /// opaque, blended by imageHUD_HitHilightFade.x.
    /// </summary>
    private readonly Color[] imageHUD_HitHilightColor = new Color[]{ new Color(0.0f, 0.5f, 1.0f, 0.0f), new Color(0.0f, 0.5f, 1.0f, 1.0f) };
    /// <summary>
    /// Set to 1 only on the first hit of a chain or on a hit-level change, so the blue highlight
    /// flashes for those events and not for every hit.
    /// </summary>
    private Vector2 imageHUD_HitHilightFade = Vector2.zero;
    public AnimationCurve imageHUD_HitLevelFadeCurve = new AnimationCurve();

    public AnimationCurve buttonActionCurve = new AnimationCurve();
    private readonly Vector3[] act_HilightScaleMinMax = new Vector3[] { new Vector3(2.0f, 2.0f, 2.0f), new Vector3(1.2f, 1.2f, 1.2f) };
    /// <summary>
    /// Transparent-white to opaque-white pair used to fade the hit flare image.
    /// </summary>
    private readonly Color[] act_HilightColorBlend = new Color[] { new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f) };

    public AnimationCurve buttonCommandCurve = new AnimationCurve();
    public AnimationCurve buttonCommandCurveActive = new AnimationCurve();
    private Color imageCmd_EfxColor = Color.white;

    public CanvasGroup eventMissionStart;
    public CanvasGroup eventMissionComplete;
    public CanvasGroup eventBattleStart;
    public CanvasGroup eventBattleEnd;
    public CanvasGroup eventMissionBG;
    public Image eventMissionBGImage;
    public AnimationCurve eventMissionFadeCurve = new AnimationCurve();
    public AnimationCurve eventMissionMoveCurve = new AnimationCurve();
    public AnimationCurve eventMissionBGFadeCurve = new AnimationCurve();
    public AnimationCurve eventMissionBGScaleCurve = new AnimationCurve();

    public bool autoAttack = true;
    public Image dangerImage;
    public CanvasRenderer dangerGlow;
    public AnimationCurve dangerCurve = new AnimationCurve();
    public AnimationCurve dangerCurveVertical = new AnimationCurve();
    /// <summary>
    /// Drives the danger banner. dangerUpdate reads its fade.x to scale the image and to set the
    /// glow alpha.
    /// </summary>
    private UIX.ButtonControl dangerImageControl = new UIX.ButtonControl();
    private Color[] dangerGlowColor = new Color[] { new Color(0.5f, 0.0f, 0.0f, 0.0f), new Color(1.0f, 0.0f, 0.0f, 1.0f) };
    private Vector2 waveNotice_TempPos = Vector2.zero;
    private Color waveNotice_TempColor = new Color(1.0f, 0.0f, 0.0f, 0.0f);

    public Image infoAvatar;
    public Sprite[] infoAvatarSprite;
    public RectTransform infoHPGaugeRoot;
    /// <summary>
    /// Written by other scripts as a future Time.time. Until that moment, infoUpdate shakes the HP
    /// gauge root vertically by up to 3 units around y = -20.
    /// </summary>
    public float infoHPShakeEndTime;
    public Text infoHP_Txt;
    public Image infoHP_Gauge;
    private RectTransform infoHP_Gauge_Rect;
    private Vector2 infoRect_TempPos = Vector2.zero;
    /// <summary>
    /// Current HP divided by max HP, recomputed every frame in infoUpdate. It picks the gauge
    /// colour and the target width.
    /// </summary>
    private float infoHP_Rate = 1.0f;
    /// <summary>
    /// x is the drawn gauge width and y is the target width (220 at full HP). Keeping both lets the
    /// bar ease toward new values instead of jumping.
    /// </summary>
    private Vector2 infoHP_GaugeWidth = new Vector2(220.0f, 220.0f);
    /// <summary>
    /// Index 0 is used while the HP rate is above 0.2 and index 1 at or below it.
    /// </summary>
    private Color[] infoHP_GaugeColor = new Color[] { Color.green, Color.red };

    /// <summary>
    /// Scratch values for infoTimeContent, kept as fields so the per-frame formatting reuses them.
    /// </summary>
    private int infoTimeRawSeconds;
    private int infoTimeResultSeconds;
    private int TimeResultMinutes;

    /// <summary>
    /// Values last shown for hit level and hit count. infoUpdate compares them with DataManager
    /// each frame and restarts animations only when they differ.
    /// </summary>
    private int infoHitLevel;
    private int infoHitLevelCurrent;
    private int infoHitCount;
    private int infoHitCountCurrent;
    private float infoHitCountFade;

    public CanvasGroup battleInfoGroup;
    public Text[] battleInfoTexts;
    public RectTransform[] battleInfoRects;
    public UIX.CanvasGroupControl battleInfoGroupControl = new UIX.CanvasGroupControl();
    public CanvasGroup battleInfoBossGaugeGroup;
    public UIX.CanvasGroupControl battleInfoBossGaugeGroupControl = new UIX.CanvasGroupControl();
    /// <summary>
    /// Like infoHPShakeEndTime, but for the boss HP gauge in battleInfoUpdate, which shakes around
    /// y = 0.
    /// </summary>
    public float battleInfoBossGaugeShakeEndTime;
    /// <summary>
    /// Only index 2 is touched here, when waveReportCloseProcess resizes it after a wave.
    /// </summary>
    public Image[] infoProgress_Gauge;

    private Vector2 battleInfoRect_TempPos = Vector2.zero;
    private float battleBossHP_Rate = 1.0f;
    /// <summary>
    /// x is the trailing width drawn on battleInfoRects[2] and y is the target (360 at full boss
    /// HP). The trailing bar catches up with the instant bar on battleInfoRects[1].
    /// </summary>
    private Vector2 battleBossHP_GaugeWidth = new Vector2(360.0f, 360.0f);
    /// <summary>
    /// Holds the boss entry found in DataManager.monsterState on the last frame a boss was present.
    /// </summary>
    private DataStateMonster battleBossHPState;

    public Sprite[] boosterInfoIcons;
    /// <summary>
    /// UI slots for active boosters. boosterInfoUpdate fills the first ones and hides the rest.
    /// </summary>
    public UIElementCollector[] boosterInfoObjects;

    /// <summary>
    /// Static, so the choice outlives this component. autoPlayInitialize re-reads it in Start to
    /// pick the icon.
    /// </summary>
    public static bool autoPlayEnabled = false;
    public Image autoPlayIconImage;
    public Sprite[] autoPlayIcon;
    private InputTouchTracker chaDodgeInput = new InputTouchTracker(0);
    private bool chaMoveProcess;
    private bool chaDodgeActivate = false;
    /// <summary>
    /// Nearest-enemy distance cache. monDetect refreshes monDetectRangeLast at most every 0.1 s and
    /// returns the cached value in between, and moveUpdate stores the result in monDetectRange.
    /// </summary>
    private float monDetectRange = float.PositiveInfinity;
    private float monDetectLastTime = 0.0f;
    private float monDetectRangeLast = 0.0f;

    /// <summary>
    /// Index into the class's attack combo list. It picks which combo starts next, and moveUpdate
    /// uses it to look up the matching range before deciding to walk.
    /// </summary>
    private int inputAttack_StartPatternIndex = 0;
    /// <summary>
    /// Counts attack presses made while the character is acting. Manual chaining in inputAutoUpdate
    /// needs at least one, and both a new attack start and a queued chain reset it.
    /// </summary>
    private int inputAttack_PressStock = 0;
    /// <summary>
    /// Serial number of the action that last received a queued chain, or -1 for none. Comparing it
    /// with actCurrent_SerialNumber stops the same action from queuing a chain twice.
    /// </summary>
    private int inputAttack_ChainApplySerialNumber = -1;

    /// <summary>
    /// Same cycling index as inputAttack_StartPatternIndex, but for the overdrive combo list.
    /// </summary>
    private int inputOverdrive_StartPatternIndex = 0;
    public Animator inputOverdriveGaugeEfxAnimator;
    /// <summary>
    /// Overdrive stock count last shown. A difference from DataManager plays the Add or Remove
    /// animation and refreshes the text.
    /// </summary>
    private int inputOverdriveGaugeCurrent;
    public Text inputOverdriveGaugeText;
    public RectTransform inputOverdriveGaugeTextRect;
    /// <summary>
    /// x is set to 1 whenever the overdrive count changes. inputOverdriveUpdate eases it and maps
    /// it through inputOverdriveGaugeTextCurve into a scale pop.
    /// </summary>
    private Vector2 inputOverdriveGaugeTextFade = Vector2.zero;
    public AnimationCurve inputOverdriveGaugeTextCurve = new AnimationCurve();
    public Image[] inputOverdriveGaugeImages;
    /// <summary>
    /// x is the smoothed overdrive fill drawn on both gauge images, and y is the exact point ratio
    /// from DataManager.
    /// </summary>
    private Vector2 inputOverdriveGaugeBlend = Vector2.zero;

    public CanvasGroup[] cooldownReadyGroups;
    public Image[] skillIcon;
    public Image[] skillCooldown_Gauge;
    public CanvasRenderer[] skillCooldown_GaugeRenderer;
    public Text[] skillCooldown_Text;
    public Animator[] skillReadyEfxAnimator;
    /// <summary>
    /// Per skill slot: 0 while cooling down, 1 once the Ready animation has played. The Ready
    /// animation therefore fires once per cooldown, and also once on the first frame because the
    /// array starts at zero.
    /// </summary>
    private int[] skillCooldown_State = new int[2];
    private int skillMercCooldown_State;
    public Image skillMercButtonImage;
    public Image skillMercCooldown_Gauge;
    public CanvasRenderer skillMercCooldown_GaugeRenderer;
    public Text skillMercCooldown_Text;
    public Animator skillMercReadyEfxAnimator;

    public Image itemIcon;
    public Text itemQuantity;
    public Image itemCooldown_Gauge;
    public CanvasRenderer itemCooldown_GaugeRenderer;
    public Text itemCooldown_Text;
    private int itemCooldown_State;
    public Animator itemReadyEfxAnimator;
    /// <summary>
    /// Scratch value for the heal amount of the item effect being applied in chaItemInput.
    /// </summary>
    private int chaItemHeal;

    /// <summary>
    /// Chooses which cut-in label rect is shown and moved: index 0 for Overdrive, index 1 for
    /// Xceed.
    /// </summary>
    public enum cutInModes
    {
        Overdrive = 0,
        Xceed = 1
    }
    private cutInModes cutInMode;
    public CanvasGroup cutInGroup;
    public RectTransform cutInGroupRect;
    public RectTransform cutInAvatarRect;
    public RectTransform cutInAvatarSubRect;
    public Sprite[] cutInSprites;
    public Image[] cutInImages;
    public RectTransform[] cutInOverdriveLabelRects;
    public RectTransform cutInBGSplashRect;
    public UIX.CanvasGroupControl cutInGroupControl = new UIX.CanvasGroupControl();
    public AnimationCurve cutInGroupControlCurve = new AnimationCurve();
    /// <summary>
    /// Speed passed with cutInGroupControlCurve to the cut-in group, and reused for the continue
    /// panel fade in Update.
    /// </summary>
    private readonly float cutInGroupControlCurveSpeed = 6.4f;
    /// <summary>
    /// Seconds, in unscaled time, that the cut-in holds its avatar before it starts to retract and
    /// hide.
    /// </summary>
    private readonly float cutInGroupControlDuration = 0.7f;
    public AnimationCurve cutInGroupYScaleCurve = new AnimationCurve();
    /// <summary>
    /// These three fades drive the cut-in layers. cutInOpen zeroes them, and cutInOpenProgress sets
    /// their y goals at staggered times.
    /// </summary>
    private Vector2 cutInAvatarMoveFade = Vector2.zero;
    private Vector2 cutInAvatarScaleFade = Vector2.zero;
    private Vector2 cutInBGSplashFade = Vector2.zero;
    private Vector2 cutInAnchorPos = Vector2.zero;
    private Vector3 cutInGroupScale = Vector3.one;
    /// <summary>
    /// cutInOpenProgress waits this minus 0.1 s, so 0.025 s, before starting the background splash.
    /// </summary>
    private readonly float cutInAvatarMoveDelay = 0.125f;
    private readonly float cutInAvatarMoveSpeed = 0.84f;
    private readonly float cutInAvatarScaleSpeed = 1.0f;
    public AnimationCurve cutInAvatarMoveCurve = new AnimationCurve();
    public AnimationCurve cutInAvatarScaleCurve = new AnimationCurve();
    private readonly float cutInBGSplashSpeed = 1.2f;
    public AnimationCurve cutInBGSplashMoveCurve = new AnimationCurve();

    public CanvasGroup enemyStrongerGroup;

    public CanvasGroup dmgChargeGroup;
    public RectTransform dmgChargeRootRect;
    private UIX.CanvasGroupControl dmgChargeGroupControl = new UIX.CanvasGroupControl();
    /// <summary>
    /// Starts at (1,1). Each charge impact sets x back to 0, so the root rect jolts by up to 6
    /// units in x and 2 in y along dmgChargeRootRectCurve and then settles.
    /// </summary>
    private Vector2 dmgChargeRootRectFade = new Vector2(1.0f, 1.0f);
    public Text dmgChargeText;
    public RectTransform dmgChargeTextRect;
    private Vector2 dmgChargeTextFade = Vector2.zero;
    /// <summary>
    /// The charge percentage text blends from white toward the warm colour as dmgChargeTextFade.x
    /// rises after an impact.
    /// </summary>
    private Color[] dmgChargeTextColors = new Color[] { Color.white, new Color(1.0f, 0.78431f, 0.43137f, 1.0f) };
    public RectTransform dmgChargeLabelRect;
    public CanvasGroup dmgChargeEfxGroup;
    public RectTransform dmgChargeEfxRect;
    private Vector2 dmgChargeEfxGroupFade = Vector2.zero;
    public CanvasRenderer dmgChargeBGRenderer;
    public CanvasGroup dmgChargeGaugeGroup;
    public Image[] dmgChargeGauge;
    /// <summary>
    /// One fade per charge pip, sized in Start to match dmgChargeGauge. dmgChargeOpen and
    /// dmgChargeUpdate index it in step with dmgChargeGauge.
    /// </summary>
    private Vector2[] dmgChargeGaugeFade;
    private readonly Color[] dmgChargeGaugeColors = new Color[] { Color.red, new Color(1.00392f, 0.92549f, 0.79607f, 1.0f) };
    private Vector2 dmgChargeRectPositionTemp = Vector2.zero;
    private Color dmgChargeGaugeCurrentColor = Color.white;
    /// <summary>
    /// Number of pips in use for the current charge window. Pips at or beyond it are drawn clear.
    /// </summary>
    private int dmgChargeMaxStack;
    public RectTransform dmgChargeTimeGaugeRect;
    /// <summary>
    /// Length in seconds of a charge window. The time gauge sweeps across it, and later presses may
    /// add fewer stacks.
    /// </summary>
    private readonly float dmgChargeTimeDuration = 1.8f;
    /// <summary>
    /// x is the Time.time when the window opened and y is when it ends (x + 1.8).
    /// </summary>
    private Vector2 dmgChargeTime = Vector2.zero;
    /// <summary>
    /// Start and end x of the time gauge. dmgChargeOpen computes them from the pip count, for
    /// example -10 + 12 × -25 = -310 up to -10 for 12 pips.
    /// </summary>
    private Vector2 dmgChargeTimeGaugePositionMinMax = Vector2.zero;
    private float dmgChargeTimeGaugeRate;
    /// <summary>
    /// Set by dmgChargeCloseDelay, so dmgChargeUpdate starts the close coroutine only once per
    /// window. dmgChargeOpen clears it.
    /// </summary>
    private bool dmgChargeClosing;

    public AnimationCurve dmgChargeGroupCurve = new AnimationCurve();
    public AnimationCurve dmgChargeRootRectCurve = new AnimationCurve();
    public AnimationCurve dmgChargeGaugePositionCurve = new AnimationCurve();
    public AnimationCurve dmgChargeSummaryFadeCurve = new AnimationCurve();
    private Vector2 dmgChargeSummaryTextFade = Vector2.zero;
    /// <summary>
    /// Starts at one, and dmgChargeCloseDelay later sets y to 0, fading the pip row and background
    /// out as the summary slides in.
    /// </summary>
    private Vector2 dmgChargeSummaryGaugeFade = Vector2.one;
    /// <summary>
    /// 1-based stack number whose pip plays the impact slide, or -1 when no impact is pending.
    /// </summary>
    private int dmgChargeImpactEfxStack = -1;

    public CanvasGroup[] groupDamageEfx;
    public RectTransform[] groupDamageEfx_Rect;
    public AnimationCurve groupDamageEfxCurve = new AnimationCurve();
    /// <summary>
    /// Time each damage effect last fired. Index 0 is hard and 1 is soft. Each effect is limited to
    /// one trigger per 0.125 s.
    /// </summary>
    private float[] damageEfxLastTime = new float[2];
    /// <summary>
    /// Keeps hit-stop coroutines from overlapping. A second hard hit during a freeze does not start
    /// another freeze.
    /// </summary>
    private bool dmgEfxHardFrameFreezeProcessing;
    public AnimationCurve groupVictoryEfxCurve = new AnimationCurve();

    public CanvasGroup storyGroup;
    public Image storyContent_Panel;
    public Text storyTitle_Text;
    public Text storyContent_Text;
    public Image storyNextIcon;
    public Image storySprite;
    public RectTransform storySpriteRoot;
    /// <summary>
    /// Story being shown, plus per-step localized title and content and a flag per step marking it
    /// as already advanced.
    /// </summary>
    private DataBaseStory storyData;
    private int storyStep_Current;
    private string[] storyStep_Title;
    private string[] storyStep_Content;
    private bool[] storyStep_Flags;
    private Vector2 missionEvent_TempPos = Vector2.zero;
    public AnimationCurve storyGroupCurve = new AnimationCurve();
    private readonly Color[] storyContentColorFade = new Color[] { new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f) };
    private Vector2 storyContentFade = Vector2.one;
    private Vector2 storySpriteFade = Vector2.zero;
    /// <summary>
    /// Sprite id currently shown, or -1. A step that repeats the same id keeps the sprite without
    /// reloading or refading it.
    /// </summary>
    private int storyLastSpriteId = -1;
    public AnimationCurve storyAlertCurve = new AnimationCurve();
    private Vector2 storyAlertFade = Vector2.one;
    public AnimationCurve storyShakeCurve = new AnimationCurve();
    private Vector2 storyShakeFade = Vector2.one;
    public Image storyBGImage;
    /// <summary>
    /// Index 0 is the colour being faded from and index 1 the colour being faded to. Each step
    /// shifts the old target into index 0.
    /// </summary>
    private Color[] storyBGColor = new Color[] { Color.clear, Color.clear };
    private Vector2 storyBGFade = Vector2.one;
    private Vector2 storyPanel_TempPos = Vector2.zero;

    public CanvasGroup pauseGroup;
    public GameObject[] pauseObjects;
    public Text[] pauseTexts;
    private UIX.CanvasGroupControl pauseGroupControl = new UIX.CanvasGroupControl();

    public CanvasGroup gameoverGroup;
    public AnimationCurve gameoverFadeCurve = new AnimationCurve();
    public CanvasGroup continueGroup;
    public Text[] continueValue;
    public Image[] continueImages;
    private UIX.CanvasGroupControl gameoverGroupControl = new UIX.CanvasGroupControl();
    private UIX.CanvasGroupControl continueGroupControl = new UIX.CanvasGroupControl();
    /// <summary>
    /// continueGroupEnabled blocks movement and attacks while the continue screen is up.
    /// continueScreenProcessing lets a quick continue cancel the pending time freeze.
    /// continueProcessing blocks double submission of a continue request.
    /// </summary>
    private bool continueGroupEnabled = false;
    private bool continueScreenProcessing = false;
    private bool continueProcessing = false;

    public CanvasGroup shopMenuGroup;
    public UIX.CanvasGroupControl shopMenuGroupControl = new UIX.CanvasGroupControl();
    public Text[] shopMenuText;
    public GameObject shopObject;
    public RectTransform[] shopRootNodes;
    [HideInInspector]
    public MenuTabControl shopTabControl;
    public CanvasGroup shopTabMenuGroup;
    public Image[] shopTabMenuSelected;
    [HideInInspector]
    public int shopTabIndex;
    public AnimationCurve tabGroup_FadeCurve = new AnimationCurve();

    public CanvasGroup warnGroup;
    public RectTransform[] warnTextRect;
    public AnimationCurve warnCurve = new AnimationCurve();
    /// <summary>
    /// Real-time stamps for the boss warning. The warning runs while Time.timeScale is 0, so it
    /// measures its own deltas with Time.realtimeSinceStartup.
    /// </summary>
    private float warnUpdateLastTime;
    private float warnStartTime;

    public CanvasGroup waveReportGroup;
    public Text[] waveReportTexts;
    public GameObject[] waveReportObjects;
    public RectTransform[] waveReportRects;
    public CanvasRenderer[] waveReportRenderers;
    private UIX.CanvasGroupControl waveReportGroupControl = new UIX.CanvasGroupControl();
    private Vector2 waveReportTempPosition = Vector2.zero;

    public CanvasGroup rewardGroup;
    public Text[] rewardText;
    public RawImage[] rewardImages;
    public GameObject[] rewardObjects;
    public Animator[] rewardEfxAnimator;
    /// <summary>
    /// Cleared once a reward request is sent, so repeated taps send nothing. It is set again only
    /// when the server reports failure.
    /// </summary>
    private bool rewardButtonEnabled = true;
    private UIX.CanvasGroupControl rewardGroupControl = new UIX.CanvasGroupControl();

    public enum ShareMethods
    {
        None = 0,
        Facebook = 1
    }

    private enum attackModes
    {
        Attack = 0,
        Overdrive = 1
    }

    public CanvasGroup noticeCanvasGroup;
    public AnimationCurve noticeCanvasGroupCurve = new AnimationCurve();
    private UIX.CanvasGroupControl noticeCanvasGroupControl = new UIX.CanvasGroupControl();
    public Text noticeText;
    /// <summary>
    /// Time.time when the current notice opened. noticeUpdate hides the notice after one second of
    /// scaled time.
    /// </summary>
    private float noticeStartTime;

    // Xceed
    public CanvasGroup xceedGroup;
    public UIX.CanvasGroupControl xceedGroupControl = new UIX.CanvasGroupControl();
    public AnimationCurve xceedGroupCurve = new AnimationCurve();

    public CanvasGroup hudConnecting;
    /// <summary>
    /// Id of the task that opened the connecting indicator, or -1. connectEnd with a matching id
    /// closes it.
    /// </summary>
    private int hudConnectingTaskID = -1;
    public UIX.CanvasGroupControl hudConnectingControl = new UIX.CanvasGroupControl();
    public AnimationCurve hudConnectingCurve = new AnimationCurve();
    private float hudConnectingStartTime;
    /// <summary>
    /// Seconds after connectStart when connectUpdate force-closes the indicator if no matching
    /// connectEnd arrived.
    /// </summary>
    private float hudConnectingTimeout = 12.0f;
    private bool hudConnectingEnabled;
    /// <summary>
    /// Activated immediately by connectStart, while the visible indicator waits 1.2 s before fading
    /// in.
    /// </summary>
    public GameObject hudConnectingBlock;

    void Awake()
    {
        // Publishes the instance and raises locking before any Start runs, so early calls into the
        // input handlers are ignored.
        UIPlay.main = this;
        GameManager.Initialize();
        locking = true;
    }

    void Start()
    {
        if (Analytics.enable)
        {
            Analytics.main.LogScreen("Screen03 Play Battle");
        }
        // May be null. The avatar sprite and the class-specific pause objects are then left unset.
        DataStateCharacter currentCharacter = DataManager.dataAccount.getCurrentCharacter();
        UIX.groupPlayStatus.initial(groupStatus);
        if (currentCharacter != null)
        {
            // Sprite index is the class value divided by 100, minus 1. A class value of 200 would
            // pick index 1. The same formula picks cut-in and continue avatars.
            infoAvatar.sprite = infoAvatarSprite[((int)currentCharacter.classType / 100) - 1];
        }
        infoHP_Gauge_Rect = infoHP_Gauge.rectTransform;
        UIX.groupPlayProgress.initial(groupProgress);
        textHUD_HitCount_Rect = textHUD_HitCount.rectTransform;
        UIX.groupPlayController.initial(groupController);
        autoPlayInitialize();
        battleInfoGroupControl.initial(battleInfoGroup);
        battleInfoBossGaugeGroupControl.initial(battleInfoBossGaugeGroup);
        // Keeps the overdrive gauge effect idle until inputOverdriveUpdate plays Add or Remove.
        inputOverdriveGaugeEfxAnimator.Stop();
        skillInitialize();
        itemInitialize();
        UIX.groupMissionEventStart.initial(eventMissionStart);
        UIX.groupMissionEventComplete.initial(eventMissionComplete);
        UIX.groupBattleEventStart.initial(eventBattleStart);
        UIX.groupBattleEventEnd.initial(eventBattleEnd);
        UIX.groupStageEventBG.initial(eventMissionBG);
        cutInGroupControl.initial(cutInGroup);
        // The hit counter, HITS label and level badge start invisible, and infoUpdate reveals them
        // on the first hit.
        textHUD_HitCount.color = Color.clear;
        imageHUD_Hits.color = Color.clear;
        imageHUD_HitLevel.color = Color.clear;
        dmgChargeGroupControl.initial(dmgChargeGroup);
        // Must run before any dmgChargeOpen call, because both dmgChargeOpen and dmgChargeUpdate
        // index this array with dmgChargeGauge's indices.
        dmgChargeGaugeFade = new Vector2[dmgChargeGauge.Length];
        for (int i = 0; i < dmgChargeGaugeFade.Length; i++)
        {
            dmgChargeGaugeFade[i] = Vector2.zero;
        }
        // Damage effect groups are bound in a fixed order: 0 hard, 1 soft, 2 dead, 3 victory. The
        // trigger methods and dmgEfxUpdate use the matching groupDamageEfx_Rect index.
        UIX.groupMissionDamageEfxHard.initial(groupDamageEfx[0]);
        UIX.groupMissionDamageEfxSoft.initial(groupDamageEfx[1]);
        UIX.groupMissionDamageEfxDead.initial(groupDamageEfx[2]);
        UIX.groupMissionDamageEfxVictory.initial(groupDamageEfx[3]);
        UIX.groupStory.initial(storyGroup);
        pauseGroupControl.initial(pauseGroup);
        // All three class panels are hidden first, and then only the one matching the current
        // class is shown. Classes other than these three leave all of them hidden.
        pauseObjects[0].SetActive(false);
        pauseObjects[1].SetActive(false);
        pauseObjects[2].SetActive(false);
        if (currentCharacter != null)
        {
            switch (currentCharacter.classType)
            {
                case DataBaseCharacter.types.Swordsman:
                    pauseObjects[0].SetActive(true);
                    break;

                case DataBaseCharacter.types.Archer:
                    pauseObjects[1].SetActive(true);
                    break;

                case DataBaseCharacter.types.Magician:
                    pauseObjects[2].SetActive(true);
                    break;
            }
        }
        // The shop is a separate prefab. Its tab groups feed MenuTabControl, and its shop and
        // checkout nodes are moved under this canvas's root nodes and sized to 1280×720.
        GameObject tr = Instantiate(shopObject) as GameObject;
        var uiShop = tr.GetComponent<UIShop>();
        shopTabControl = new MenuTabControl(shopTabMenuGroup, shopTabMenuSelected, uiShop.shopShareContentGroup, uiShop.shopTabContentGroup);
        uiShop.nodeShop.SetParent(shopRootNodes[0]);
        uiShop.nodeShop.localScale = Vector3.one;
        uiShop.nodeShop.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280.0f);
        uiShop.nodeShop.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 720.0f);
        uiShop.nodeCheckout.SetParent(shopRootNodes[1]);
        uiShop.nodeCheckout.localScale = Vector3.one;
        uiShop.nodeCheckout.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280.0f);
        uiShop.nodeCheckout.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 720.0f);
        shopMenuGroupControl.initial(shopMenuGroup);
        dangerImageControl.initial(dangerImage);
        // Reset right after initial so the danger banner starts hidden.
        dangerImageControl.reset();
        UIX.groupMissionWarn.initial(warnGroup);
        UIX.groupMissionEnemyStronger.initial(enemyStrongerGroup);
        continueGroupControl.initial(continueGroup);
        gameoverGroupControl.initial(gameoverGroup);
        waveReportGroupControl.initial(waveReportGroup);
        rewardGroupControl.initial(rewardGroup);
        noticeCanvasGroupControl.initial(noticeCanvasGroup);
        xceedGroupControl.initial(xceedGroup);
        hudConnectingControl.initial(hudConnecting);
    }

    /// <summary>
    /// Each panel's update runs once per frame in this order. Panels that must animate while
    /// Time.timeScale is 0 pass unscaled deltas themselves.
    /// </summary>
    void Update()
    {
        hudPlayUpdate();
        infoUpdate();
        battleInfoUpdate();
        moveUpdate();
        inputAutoUpdate();
        inputOverdriveUpdate();
        skillUpdate();
        itemUpdate();
        missionEventUpdate();
        cutInUpdate();
        dangerUpdate();
        dmgChargeUpdate();
        dmgEfxUpdate();
        storyUpdate();
        pauseUpdate();
        shopUpdate();
        waveReportUpdate();
        rewardUpdate();
        continueGroupControl.update(buttonActionCurve, cutInGroupControlCurveSpeed);
        // The game-over backdrop fades at speed 0.84 while the continue screen is up and at 3.2
        // otherwise.
        gameoverGroupControl.update(gameoverFadeCurve, continueGroupEnabled ? 0.84f : 3.2f);
        noticeUpdate();
        connectUpdate();
        // Editor-only keyboard shortcuts that call the same handlers as the on-screen buttons:
        // Slash press and release map to block phases 0 and 2.
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                mercenarySkillInput();
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                chaSkillInput(0);
            }
            if (Input.GetKeyDown(KeyCode.C))
            {
                chaSkillInput(1);
            }
            if (Input.GetKeyDown(KeyCode.Comma))
            {
                inputOverdrive();
            }
            if (Input.GetKeyDown(KeyCode.Period))
            {
                inputAttack();
            }
            if (Input.GetKeyDown(KeyCode.Slash))
            {
                chaBlockInput(0);
            }
            else if (Input.GetKeyUp(KeyCode.Slash))
            {
                chaBlockInput(2);
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                chaItemInput();
            }
        }
    }

    public void Lock()
    {
        // Hides the danger banner as well as blocking movement and attack input.
        dangerHide();
        locking = true;
    }

    /// <summary>
    /// Shows or hides the status, progress and controller groups together with the battle info
    /// panel.
    /// </summary>
    public void hudPlayToggle(bool value)
    {
        UIX.groupPlayStatus.toggle(value);
        UIX.groupPlayProgress.toggle(value);
        UIX.groupPlayController.toggle(value);
        battleInfoGroupControl.toggle(value);
    }

    private void hudPlayUpdate()
    {
        UIX.groupPlayStatus.update(buttonActionCurve, cutInBGSplashSpeed);
        UIX.groupPlayProgress.update(buttonActionCurve, cutInBGSplashSpeed);
        UIX.groupPlayController.update(buttonActionCurve, cutInBGSplashSpeed);
        // While the controller group's fade.x is exactly 0, every cooldown-ready overlay is forced
        // invisible, so no ready glow shows with the controls hidden.
        if (UIX.groupPlayController.fade.x == 0.0f)
        {
            for (int i = 0; i < cooldownReadyGroups.Length; i++)
            {
                cooldownReadyGroups[i].alpha = 0.0f;
            }
        }
    }

    private void infoUpdate()
    {
        infoHP_Rate = (float)DataManager.characterBattleParameter.HP / (float)DataManager.characterBattleParameter.HPMax;
        infoHP_GaugeWidth.y = 220.0f * infoHP_Rate;
        // Eases the drawn width in x toward the target in y. The bar slides rather than jumping
        // when HP changes.
        infoHP_GaugeWidth = MathX.FadeBetweenSmooth(infoHP_GaugeWidth, 16.0f);
        infoHP_Gauge_Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, infoHP_GaugeWidth.x);
        infoHP_Gauge.color = infoHP_Rate > 0.2f ? infoHP_GaugeColor[0] : infoHP_GaugeColor[1];
        infoRect_TempPos.x = 122.0f;
        if (infoHPShakeEndTime > Time.time)
        {
            infoRect_TempPos.y = -20.0f + (Mathf.Sin(Time.time * 64.0f) * 3.0f);
        }
        else
        {
            infoRect_TempPos.y = -20.0f;
        }
        infoHPGaugeRoot.anchoredPosition = infoRect_TempPos;
        // Any change in hit count restarts the pop. A positive count shows the number and flare,
        // and a drop to 0 hides the counter and label.
        infoHitCountCurrent = DataManager.characterBattleParameter.hitCount;
        if (infoHitCountCurrent != infoHitCount)
        {
            if (infoHitCountCurrent > 0)
            {
                imageHUD_HitCountFade.x = 0.0f;
                imageHUD_HitCountFade.y = 1.0f;
                textHUD_HitCount.text = DataManager.characterBattleParameter.hitCount.ToString();
                textHUD_HitCount.color = Color.white;
                imageHUD_Hits.color = Color.white;
                imageHUD_HitFlareFade.x = 1.0f;
                // Only the first hit of a chain also flashes the blue highlight.
                if (infoHitCountCurrent == 1)
                {
                    imageHUD_HitHilightFade.x = 1.0f;
                }
            }
            else
            {
                textHUD_HitCount.color = Color.clear;
                imageHUD_Hits.color = Color.clear;
            }
            infoHitCount = infoHitCountCurrent;
        }
        imageHUD_HitCountFade = MathX.Fade01(imageHUD_HitCountFade, 6.4f);
        float d10h = imageHUD_HitLevelFadeCurve.Evaluate(imageHUD_HitCountFade.x);
        // At the start of the pop d10h is 0, giving x = -294 and scale 2.2 by 1.7. At d10h = 1 it
        // settles at x = -254 with scale 1.
        textHUD_HitCount_TempPos.x = (-254.0f - MathX.Lerp(40.0f, 0.0f, d10h));
        textHUD_HitCount_TempPos.y = textHUD_HitCount_Rect.anchoredPosition.y;
        textHUD_HitCount_Rect.anchoredPosition = textHUD_HitCount_TempPos;
        textHUD_HitCount_Scale.x = 1.0f + (1.2f * (1.0f - d10h));
        textHUD_HitCount_Scale.y = 1.0f + (0.7f * (1.0f - d10h));
        textHUD_HitCount_Rect.localScale = textHUD_HitCount_Scale;
        imageHUD_HitFlareFade = MathX.Fade01(imageHUD_HitFlareFade, cutInAvatarScaleSpeed + 1.4f);
        imageHUD_HitFlare.color = ColorX.Lerp(act_HilightColorBlend[0], act_HilightColorBlend[1], imageHUD_HitFlareFade.x);
        imageHUD_HitHilightFade = MathX.Fade01(imageHUD_HitHilightFade, cutInAvatarScaleSpeed + 1.4f);
        imageHUD_HitHilight.color = ColorX.Lerp(imageHUD_HitHilightColor[0], imageHUD_HitHilightColor[1], imageHUD_HitHilightFade.x);
        // A level above 0 picks sprite level - 1 and resizes the badge to the sprite's pixel
        // width. Level 0 hides the badge.
        infoHitLevelCurrent = (int)DataManager.characterBattleParameter.hitCountLevel;
        if (infoHitLevelCurrent != infoHitLevel)
        {
            if (infoHitLevelCurrent > 0)
            {
                imageHUD_HitLevelFade.x = 0.0f;
                imageHUD_HitLevelFade.y = 1.0f;
                imageHUD_HitLevel.sprite = imageHUD_HitLevelSprites[infoHitLevelCurrent - 1];
                imageHUD_HitLevel.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imageHUD_HitLevel.sprite.rect.width);
                imageHUD_HitLevel.color = Color.white;
                imageHUD_HitHilightFade.x = 1.0f;
            }
            else
            {
                imageHUD_HitLevel.color = Color.clear;
            }
            infoHitLevel = infoHitLevelCurrent;
        }
        imageHUD_HitLevelFade = MathX.Fade01(imageHUD_HitLevelFade, 4.0f);
        // The level badge slides in from x = -439 to -139 as its fade reaches 1 through
        // imageHUD_HitLevelFadeCurve.
        textHUD_HitCount_TempPos.x = (-139.0f - MathX.Lerp(300.0f, 0.0f, imageHUD_HitLevelFadeCurve.Evaluate(imageHUD_HitLevelFade.x)));
        textHUD_HitCount_TempPos.y = imageHUD_HitLevel.rectTransform.anchoredPosition.y;
        imageHUD_HitLevel.rectTransform.anchoredPosition = textHUD_HitCount_TempPos;
    }

    /// <summary>
    /// Formats seconds as minutes:seconds:hundredths, dropping whole hours. Example: 125.5 gives
    /// raw 125, seconds 5, minutes (125 - 5) / 60 = 2 and hundredths 50, so the text is "02:05:50".
    /// 3725.5 also gives "02:05:50".
    /// </summary>
    private string infoTimeContent(float seconds)
    {
        infoTimeRawSeconds = Mathf.FloorToInt(seconds);
        infoTimeResultSeconds = infoTimeRawSeconds % 60;
        TimeResultMinutes = (infoTimeRawSeconds % 3600 - infoTimeResultSeconds) / 60;
        return string.Format("{0:00}:{1:00}:{2:00}", TimeResultMinutes, infoTimeResultSeconds, Mathf.FloorToInt(seconds * 100) % 100);
    }

    private void battleInfoUpdate()
    {
        battleInfoGroupControl.update(globalPanelFadeCurve);

        //progress
        battleBossHP_Rate = 0.0f;
        if (ClientManager.bossMonster != null && DataManager.monsterState.ContainsKey(ClientManager.bossMonster.uniqueId))
        {
            battleBossHPState = DataManager.monsterState[ClientManager.bossMonster.uniqueId];
            battleBossHP_Rate = (float)battleBossHPState.Hp / (float)battleBossHPState.HpMax;
        }
        // Toggles only on a change of state, so the gauge group is not re-toggled every frame.
        if (battleBossHP_Rate > 0.0f && battleInfoBossGaugeGroupControl.enabled == false)
        {
            battleInfoBossGaugeGroupControl.toggle(true);
        }
        else if (battleBossHP_Rate <= 0.0f && battleInfoBossGaugeGroupControl.enabled == true)
        {
            battleInfoBossGaugeGroupControl.toggle(false);
        }
        battleInfoBossGaugeGroupControl.update(globalPanelFadeCurve);

        // The gauge is positioned and sized only while its group is at least partly visible.
        if (battleInfoBossGaugeGroupControl.fade.x > 0.0f)
        {
            //position
            battleInfoRect_TempPos.x = -20.0f;
            if (battleInfoBossGaugeShakeEndTime > Time.time)
            {
                battleInfoRect_TempPos.y = 0.0f + (Mathf.Sin(Time.time * 64.0f) * 3.0f);
            }
            else
            {
                battleInfoRect_TempPos.y = 0.0f;
            }
            battleInfoRects[0].anchoredPosition = battleInfoRect_TempPos;
            //bossHPGauge
            battleBossHP_GaugeWidth.y = 360.0f * battleBossHP_Rate;
            battleBossHP_GaugeWidth = MathX.FadeBetweenSmooth(battleBossHP_GaugeWidth, 8.4f);
            // battleInfoRects[1] jumps straight to the exact HP width, while battleInfoRects[2]
            // follows the eased width. The gap between them shows recent damage.
            battleInfoRects[1].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 360.0f * battleBossHP_Rate);
            battleInfoRects[2].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, battleBossHP_GaugeWidth.x);
        }

        //info
        battleInfoTexts[0].text = infoTimeContent(DataManager.battleProgress.timeStock);
    }

    /// <summary>
    /// Shows one slot per active booster, 50 units apart. Booster ids 1 and 2 set icons 0 and 1,
    /// other ids keep whatever sprite the slot had, and slots beyond the list are hidden.
    /// </summary>
    public void boosterInfoUpdate()
    {
        int bcur = boosterInfoObjects.Length;
        for (int i = 0; i < bcur; i++)
        {
            if (i < DataManager.characterBattleParameter.boosterList.Count)
            {
                switch (DataManager.characterBattleParameter.boosterList[i])
                {
                    case 1: boosterInfoObjects[i].uiImage[0].sprite = boosterInfoIcons[0]; break;
                    case 2: boosterInfoObjects[i].uiImage[0].sprite = boosterInfoIcons[1]; break;
                }
                boosterInfoObjects[i].uiRectTransform.anchoredPosition = new Vector2(i * 50.0f, 0.0f);
                boosterInfoObjects[i].gameObject.SetActive(true);
            }
            else
            {
                boosterInfoObjects[i].gameObject.SetActive(false);
            }
        }
    }

    public void chaMove(float scrollDirection)
    {
        // Locked input makes movement requests return before anything changes, including
        // chaMoveProcess.
        if (locking == true)
        {
            return;
        }
        chaMoveProcess = true;
        if (ChaDirector.main.isActing == true)
        {
            // Moving out of an action puts Time.timeScale back to 1.
            Time.timeScale = 1.0f;
        }
        // Asks the director to move toward a point 1.2 units ahead in the given direction. With
        // scrollDirection 1 and the character at x = 10, the target is 11.2.
        ChaDirector.main.recMove(scrollDirection, true, ChaDirector.main.thisTransform.position.x + scrollDirection * 1.2f, 0.0f);
    }

    public void chaStop()
    {
        // Clears the moving flag, so moveUpdate will not call chaStop again until another chaMove
        // happens.
        chaMoveProcess = false;
        ChaDirector.main.recMoveStop(ChaDirector.main.thisTransform.position.x, 0.0f);
    }

    private bool chaDodgeUpdate()
    {
        return false;
    }

    /// <summary>
    /// Icon 0 means auto-play is on and icon 1 means it is off. autoPlayToggle keeps the same
    /// mapping.
    /// </summary>
    public void autoPlayInitialize()
    {
        if (autoPlayEnabled)
        {
            autoPlayIconImage.sprite = autoPlayIcon[0];
        }
        else
        {
            autoPlayIconImage.sprite = autoPlayIcon[1];
        }
    }

    public void autoPlayToggle()
    {
        autoPlayEnabled = !autoPlayEnabled;
        if (autoPlayEnabled)
        {
            autoPlayIconImage.sprite = autoPlayIcon[0];
        }
        else
        {
            autoPlayIconImage.sprite = autoPlayIcon[1];
        }
    }

    private float monDetect()
    {
        // Scans only when more than 0.1 s has passed since the last scan, which keeps the
        // per-frame cost down. Otherwise it returns the cached distance.
        if ((Time.time - monDetectLastTime) > 0.1f)
        {
            monDetectLastTime = Time.time;
            float detectRange = float.PositiveInfinity;
            CharacterController cc;
            foreach (var item in ClientManager.monsters)
            {
                // Only monsters that have a state entry and report Damageable count. With none of
                // them, the result stays positive infinity, so moveUpdate keeps walking.
                if (DataManager.monsterState.ContainsKey(item.Key) && DataManager.monsterState[item.Key].Damageable() == true)
                {
                    cc = item.Value.GetComponent<CharacterController>();
                    if (cc != null)
                    {
                        // With a CharacterController, its radius is subtracted from the monster's
                        // x before taking the distance, bringing the monster's near edge into
                        // account.
                        detectRange = Mathf.Min(detectRange, Mathf.Abs(item.Value.transform.position.x - cc.radius - ChaDirector.main.thisTransform.position.x));
                    }
                    else
                    {
                        detectRange = Mathf.Min(detectRange, Mathf.Abs(item.Value.transform.position.x - ChaDirector.main.thisTransform.position.x));
                    }
                }
            }
            monDetectRangeLast = detectRange;
            return monDetectRangeLast;
        }
        else
        {
            return monDetectRangeLast;
        }
    }

    private void moveUpdate()
    {
        // Runs every frame, whether or not auto-play is on. The character walks right whenever the
        // nearest target is beyond the current combo's range, and stops once it is within range.
        if (chkMove() == true)
        {
            monDetectRange = monDetect();
            // Example: a range of 2.5 at the current pattern index and a nearest enemy 4 units
            // away calls chaMove(1), and 2 units away calls chaStop if it was moving.
            if (monDetectRange > DataBaseCharacter.getAttackCombosRange(ChaDirector.main.chaType)[inputAttack_StartPatternIndex])
            {
                chaMove(1.0f);
            }
            else if (chaMoveProcess == true)
            {
                chaStop();
            }
        }
    }

    private bool chkMove()
    {
        // Movement is also blocked while the character is acting, dodging or blocking, as well as
        // during pause, the continue screen and locking.
        if (locking == true || pauseGroupControl.enabled == true || continueGroupEnabled == true || ChaDirector.main == null || ChaDirector.main.isActing == true || ChaDirector.main.isDodging == true || ChaDirector.main.isBlocking == true)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public void inputAttack()
    {
        // A press that starts a new attack opens a charge window of 12 pips at 5 each when
        // auto-play is off and no window is open. A press during an action is stocked for chaining
        // and adds a charge stack instead.
        if (chkInputAttack() == true)
        {
            if (inputAttackStart(attackModes.Attack) == true)
            {
                inputAttack_PressStock = 0;
                if (autoPlayEnabled == false && !dmgChargeGroupControl.enabled)
                {
                    // With 12 stacks at 5 each, a full window shows up to 60% on the charge text.
                    dmgChargeOpen(12, 5);
                }
            }
            else
            {
                if (ChaDirector.main.isActing == true)
                {
                    inputAttack_PressStock++;
                }
                if (autoPlayEnabled == false && dmgChargeGroupControl.enabled == true)
                {
                    dmgChargeAdd();
                }
            }
        }
    }

    private void inputAutoUpdate()
    {
        // Auto-play, when the character is not walking, tries overdrive first if any stock exists,
        // then a normal attack. If neither can start, it queues a chain into the running action.
        if (chkInputAttack() == true)
        {
            if (chaMoveProcess == false && autoPlayEnabled == true)
            {
                // The empty branches are intended: the calls in the conditions do the work, and &&
                // stops inputAttackStart(Overdrive) from running when the gauge is empty.
                if (DataManager.characterBattleParameter.overdriveGauge > 0 && inputAttackStart(attackModes.Overdrive) == true)
                {
                }
                else if (inputAttackStart(attackModes.Attack) == true)
                {
                }
                else
                {
                    // A chain is queued at most once per action serial number, and only inside the
                    // action's chain window. The Xceed key wins when it is set and the Xceed flag
                    // is raised, and that flag is consumed here.
                    if (inputAttack_ChainApplySerialNumber != ChaDirector.main.actCurrent_SerialNumber && ChaDirector.main.actIsInChainTime() == true)
                    {
                        if (ChaDirector.main.actAutoChain_XceedKey != string.Empty && DataManager.characterBattleParameter.overdriveApplyXceed == true)
                        {
                            DataManager.characterBattleParameter.overdriveApplyXceed = false;
                            ChaDirector.main.actSetQueueChain(ChaDirector.main.actAutoChain_XceedKey);
                            inputAttack_ChainApplySerialNumber = ChaDirector.main.actCurrent_SerialNumber;
                        }
                        else if (ChaDirector.main.actAutoChain_AutoKey != string.Empty)
                        {
                            ChaDirector.main.actSetQueueChain(ChaDirector.main.actAutoChain_AutoKey);
                            inputAttack_ChainApplySerialNumber = ChaDirector.main.actCurrent_SerialNumber;
                        }
                    }
                }
            }
            // Manual play chains only while acting. Overdrive combos chain without presses, and
            // other combos need at least one stocked press.
            if (autoPlayEnabled == false)
            {
                if (ChaDirector.main.isActing == true)
                {
                    if (inputAttack_ChainApplySerialNumber != ChaDirector.main.actCurrent_SerialNumber)
                    {
                        if (ChaDirector.main.actIsInChainTime() == true)
                        {
                            bool chainApply = false;
                            if (ChaDirector.main.actCurrentData.comboType == dbActionParametric.ComboTypes.OverdriveCombo)
                            {
                                chainApply = true;
                            }
                            else if (inputAttack_PressStock > 0)
                            {
                                chainApply = true;
                            }
                            if (chainApply == true)
                            {
                                if (ChaDirector.main.actAutoChain_XceedKey != string.Empty && DataManager.characterBattleParameter.overdriveApplyXceed == true)
                                {
                                    DataManager.characterBattleParameter.overdriveApplyXceed = false;
                                    ChaDirector.main.actSetQueueChain(ChaDirector.main.actAutoChain_XceedKey);
                                    inputAttack_ChainApplySerialNumber = ChaDirector.main.actCurrent_SerialNumber;
                                }
                                else if (ChaDirector.main.actAutoChain_AutoKey != string.Empty)
                                {
                                    ChaDirector.main.actSetQueueChain(ChaDirector.main.actAutoChain_AutoKey);
                                    // Only the auto-chain path clears the press stock. The Xceed
                                    // path leaves stocked presses in place.
                                    inputAttack_PressStock = 0;
                                    inputAttack_ChainApplySerialNumber = ChaDirector.main.actCurrent_SerialNumber;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private bool inputAttackStart(attackModes mode)
    {
        // A new combo starts only when the character is idle and outside its delay time. Otherwise
        // the method returns false and the callers fall back to chaining.
        if (ChaDirector.main.isActing == false && ChaDirector.main.actIsInDelayTime(0.0f) == false)
        {
            if (mode == attackModes.Attack)
            {
                ChaDirector.main.reqActionByID(DataBaseCharacter.getAttackCombos(ChaDirector.main.chaType)[inputAttack_StartPatternIndex]);
                inputAttackChangePattern();
            }
            else
            {
                // Overdrive with 3 or more stocks is counted as an Xceed use and anything less as
                // an Overdrive use, for the quest report sent in returnToLobby.
                if (DataManager.characterBattleParameter.overdriveGauge >= 3)
                {
                    DataManager.battleProgress.useXceed++;
                }
                else
                {
                    DataManager.battleProgress.useOverdrive++;
                }
                ChaDirector.main.reqActionByID(DataBaseCharacter.getOverdriveCombos(ChaDirector.main.chaType)[inputOverdrive_StartPatternIndex]);
                inputOverdriveChangePattern();
            }
            return true;
        }
        return false;
    }

    private void inputAttackChangePattern()
    {
        inputAttack_StartPatternIndex++;
        // Cycles through the combo list. With 3 combos the start index runs 0, 1, 2, 0.
        if (inputAttack_StartPatternIndex >= DataBaseCharacter.getAttackCombos(ChaDirector.main.chaType).Length)
        {
            inputAttack_StartPatternIndex = 0;
        }
    }

    public void inputOverdrive()
    {
        // The gauge check comes first, so the notice appears even when input is otherwise blocked.
        if (DataManager.characterBattleParameter.overdriveGauge > 0)
        {
            if (chkInputAttack() == true)
            {
                inputAttackStart(attackModes.Overdrive);
            }
        }
        else
        {
            noticeOpen("Not enough Overdrive gauge!");
        }
    }

    private void inputOverdriveChangePattern()
    {
        inputOverdrive_StartPatternIndex++;
        if (inputOverdrive_StartPatternIndex >= DataBaseCharacter.getOverdriveCombos(ChaDirector.main.chaType).Length)
        {
            inputOverdrive_StartPatternIndex = 0;
        }
    }

    private void inputOverdriveUpdate()
    {
        // Editor-only M key empties the overdrive points for testing the gauge.
        if (Application.isEditor == true)
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                DataManager.characterBattleParameter.overdrivePointCurrent = 0;
            }
        }
        inputOverdriveGaugeBlend.y = (float)DataManager.characterBattleParameter.overdrivePointCurrent / (float)DataManager.characterBattleParameter.overdrivePointMax;
        inputOverdriveGaugeBlend = MathX.FadeBetweenSmooth(inputOverdriveGaugeBlend, 16.0f);
        inputOverdriveGaugeImages[0].fillAmount = inputOverdriveGaugeBlend.x;
        inputOverdriveGaugeImages[1].fillAmount = inputOverdriveGaugeBlend.x;
        // Compares the stock count with the last shown value. It plays Add for an increase and
        // Remove for a decrease, then pops the text from scale 6.24 down toward 1.24 if the curve
        // runs from 1 to 0.
        if (DataManager.characterBattleParameter.overdriveGauge != inputOverdriveGaugeCurrent)
        {
            inputOverdriveGaugeText.text = DataManager.characterBattleParameter.overdriveGauge.ToString();
            if (DataManager.characterBattleParameter.overdriveGauge > inputOverdriveGaugeCurrent)
            {
                inputOverdriveGaugeEfxAnimator.Play("Add", 0, 0.0f);
            }
            else if (DataManager.characterBattleParameter.overdriveGauge < inputOverdriveGaugeCurrent)
            {
                inputOverdriveGaugeEfxAnimator.Play("Remove", 0, 0.0f);
            }
            inputOverdriveGaugeTextFade.x = 1;
            inputOverdriveGaugeCurrent = DataManager.characterBattleParameter.overdriveGauge;
        }
        inputOverdriveGaugeTextFade = MathX.Fade01(inputOverdriveGaugeTextFade, 6.4f);
        inputOverdriveGaugeTextRect.localScale = Vector3.one * (1.24f + (inputOverdriveGaugeTextCurve.Evaluate(inputOverdriveGaugeTextFade.x) * 5.0f));
    }

    private bool chkInputAttack()
    {
        // Unlike chkMove, this does not reject while acting, because presses during an action must
        // still reach the chain and charge logic.
        if (locking == true || pauseGroupControl.enabled == true || continueGroupEnabled == true || ChaDirector.main == null || ChaDirector.main.isDodging == true || ChaDirector.main.isBlocking == true)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private void skillInitialize()
    {
        // Exactly two character skill slots are assumed here and in skillUpdate.
        for (int i = 0; i < 2; i++)
        {
            skillCooldown_GaugeRenderer[i].SetAlpha(0.0f);
            skillCooldown_Text[i].color = Color.clear;
        }
        skillMercCooldown_GaugeRenderer.SetAlpha(0.0f);
        skillMercCooldown_Text.color = Color.clear;
    }

    // Slot Numbers
    // 0 = X
    // 1 = C
    public void chaSkillInput(int slotIndex)
    {
        // A slot with id -1 is empty and ignored. On a ready slot, the cooldown starts and the use
        // is counted only if the director accepts the skill.
        if (DataManager.characterBattleParameter.SkillID[slotIndex] > -1)
        {
            if (Time.time > DataManager.characterBattleParameter.SkillCooldownEnd[slotIndex])
            {
                if (ChaDirector.main.reqActionSkill(DataManager.characterBattleParameter.SkillID[slotIndex]) == true)
                {
                    DataManager.characterBattleParameter.SkillCooldownEnd[slotIndex] = Time.time + DataManager.characterBattleParameter.SkillCooldown[slotIndex];
                    DataManager.battleProgress.useSkill++;
                }
            }
            else
            {
                noticeOpen("Skill is not ready!");
            }
        }
    }

    private void skillUpdate()
    {
        //character skill button
        for (int i = 0; i < 2; i++)
        {
            if (DataManager.characterBattleParameter.SkillID[i] > -1)
            {
                // Example: a 10 s cooldown with 4 s left fills the gauge to 0.4 and shows "4".
                // With 3.2 s left it also shows "4", because the remainder is rounded up.
                if (DataManager.characterBattleParameter.SkillCooldownEnd[i] > Time.time)
                {
                    skillCooldown_State[i] = 0;
                    skillCooldown_GaugeRenderer[i].SetAlpha(1.0f);
                    skillCooldown_Gauge[i].fillAmount = (DataManager.characterBattleParameter.SkillCooldownEnd[i] - Time.time) / DataManager.characterBattleParameter.SkillCooldown[i];
                    skillCooldown_Text[i].color = Color.white;
                    skillCooldown_Text[i].text = Mathf.CeilToInt(DataManager.characterBattleParameter.SkillCooldownEnd[i] - Time.time).ToString();
                }
                else
                {
                    // The Ready animation plays once, on the first frame after cooldown ends, by
                    // flipping the state from 0 to 1.
                    if (skillCooldown_State[i] == 0)
                    {
                        skillCooldown_State[i] = 1;
                        skillReadyEfxAnimator[i].Play("Ready", 0, 0.0f);
                    }
                    skillCooldown_GaugeRenderer[i].SetAlpha(0.0f);
                    skillCooldown_Text[i].color = Color.clear;
                }
            }
            else
            {
                skillCooldown_GaugeRenderer[i].SetAlpha(0.0f);
            }
        }
        //mercenary skill button
        if (DataManager.mercenaryEnabled == true)
        {
            // Same logic for the mercenary, which also greys its button during cooldown and
            // restores white when ready.
            if (DataManager.mercenaryBattleParameter.SkillID > -1)
            {
                if (DataManager.mercenaryBattleParameter.SkillCooldownEnd > Time.time)
                {
                    skillMercCooldown_State = 0;
                    skillMercCooldown_GaugeRenderer.SetAlpha(1.0f);
                    skillMercCooldown_Gauge.fillAmount = (DataManager.mercenaryBattleParameter.SkillCooldownEnd - Time.time) / DataManager.mercenaryBattleParameter.SkillCooldown;
                    skillMercCooldown_Text.color = Color.white;
                    skillMercCooldown_Text.text = Mathf.CeilToInt(DataManager.mercenaryBattleParameter.SkillCooldownEnd - Time.time).ToString();
                    skillMercButtonImage.color = Color.gray;
                }
                else
                {
                    if (skillMercCooldown_State == 0)
                    {
                        skillMercCooldown_State = 1;
                        skillMercReadyEfxAnimator.Play("Ready", 0, 0.0f);
                    }
                    skillMercCooldown_GaugeRenderer.SetAlpha(0.0f);
                    skillMercCooldown_Text.color = Color.clear;
                    skillMercButtonImage.color = Color.white;
                }
            }
            else
            {
                skillMercCooldown_GaugeRenderer.SetAlpha(0.0f);
            }
        }
    }

    public void mercenarySkillInput()
    {
        // Unlike chaSkillInput, a mercenary skill use is not added to battleProgress.useSkill.
        if (DataManager.mercenaryEnabled == true && DataManager.mercenaryBattleParameter.SkillID > -1)
        {
            if (Time.time > DataManager.mercenaryBattleParameter.SkillCooldownEnd)
            {
                if (ChaDirector.mercenary.reqActionSkill(DataManager.mercenaryBattleParameter.SkillID) == true)
                {
                    DataManager.mercenaryBattleParameter.SkillCooldownEnd = Time.time + DataManager.mercenaryBattleParameter.SkillCooldown;
                }
            }
            else
            {
                noticeOpen("Assist skill is not ready!");
            }
        }
    }

    private void itemInitialize()
    {
        itemCooldown_GaugeRenderer.SetAlpha(0.0f);
        itemCooldown_Text.color = Color.clear;
    }

    public void chaItemInput()
    {
        if (DataManager.characterBattleParameter.ItemID > -1)
        {
            if (Time.time > DataManager.characterBattleParameter.ItemCooldownEnd)
            {
                // ItemStock is what was brought and ItemUsage is how many were used. With 3 and 2
                // one more use remains, and at 3 and 3 the notice is shown.
                if (DataManager.characterBattleParameter.ItemStock > DataManager.characterBattleParameter.ItemUsage)
                {
                    // Usage is counted before effects apply. It is reported back through
                    // itemRemoveUsageItem when leaving for the lobby.
                    ++DataManager.characterBattleParameter.ItemUsage;
                    DataBaseItemUsable itemData = DataBase.AccessData<DataBaseItemUsable>(DataManager.characterBattleParameter.ItemID);
                    for (int i = 0; i < itemData.effects.Count; i++)
                    {
                        if (itemData.effects[i].effectType == DataBaseItemUsable.Effect.Types.ChangeHitPoint)
                        {
                            if (itemData.effects[i].timeDefine == DataBaseItemUsable.Effect.TimeDefine.Direct)
                            {
                                if (itemData.effects[i].valueDefine == DataBaseItemUsable.Effect.ValueDefine.Direct)
                                {
                                    chaItemHeal = Mathf.FloorToInt(itemData.effects[i].value);
                                }
                                else
                                {
                                    // Percentage heals use value as a percent of max HP. A value
                                    // of 30 with HPMax 500 heals floor(150.0) = 150.
                                    chaItemHeal = Mathf.FloorToInt(DataManager.characterBattleParameter.HPMax * (itemData.effects[i].value * 0.01f));
                                }
                                // Heals are capped at HPMax. HP 450 + 150 with max 500 ends at
                                // 500.
                                if ((DataManager.characterBattleParameter.HP + chaItemHeal) > DataManager.characterBattleParameter.HPMax)
                                {
                                    DataManager.characterBattleParameter.HP = DataManager.characterBattleParameter.HPMax;
                                }
                                else
                                {
                                    DataManager.characterBattleParameter.HP += chaItemHeal;
                                }
                            }
                            else
                            {
                                // Effects with any other time define start a regeneration
                                // coroutine hosted on ClientManager.main.
                                ClientManager.main.StartCoroutine(ClientManager.main.threadItem_HPRegeneration(itemData.effects[i]));
                            }
                        }
                        else if (itemData.effects[i].effectType == DataBaseItemUsable.Effect.Types.ImmuneToDamage)
                        {
                            // Damage immunity sets the character's invulnerability end to now plus
                            // the effect duration, replacing any later end already set.
                            ChaDirector.main.iframeEndTime = Time.time + itemData.effects[i].duration;
                        }
                    }
                    // The cooldown starts only after a successful use, so failed attempts do not
                    // reset it.
                    DataManager.characterBattleParameter.ItemCooldownEnd = Time.time + DataManager.characterBattleParameter.ItemCooldown;
                    itemQuantityUpdate();
                }
                else
                {
                    noticeOpen("No more item available!");
                }
            }
            else
            {
                noticeOpen("Item is not ready!");
            }
        }
    }

    private void itemUpdate()
    {
        // With no item equipped, the cooldown widgets keep the hidden state set in itemInitialize.
        if (DataManager.characterBattleParameter.ItemID > -1)
        {
            if (DataManager.characterBattleParameter.ItemCooldownEnd > Time.time)
            {
                itemCooldown_State = 0;
                itemCooldown_GaugeRenderer.SetAlpha(1.0f);
                itemCooldown_Gauge.fillAmount = (DataManager.characterBattleParameter.ItemCooldownEnd - Time.time) / DataManager.characterBattleParameter.ItemCooldown;
                itemCooldown_Text.color = Color.white;
                itemCooldown_Text.text = Mathf.CeilToInt(DataManager.characterBattleParameter.ItemCooldownEnd - Time.time).ToString();
            }
            else
            {
                if (itemCooldown_State == 0)
                {
                    itemCooldown_State = 1;
                    itemReadyEfxAnimator.Play("Ready", 0, 0.0f);
                }
                itemCooldown_GaugeRenderer.SetAlpha(0.0f);
                itemCooldown_Text.color = Color.clear;
            }
        }
    }


    public void itemQuantityUpdate()
    {
        // Shows the remaining count as stock minus usage, and "x0" when no stock was brought.
        if (DataManager.characterBattleParameter.ItemStock > 0)
        {
            itemQuantity.text = "x" + (DataManager.characterBattleParameter.ItemStock - DataManager.characterBattleParameter.ItemUsage);
        }
        else
        {
            itemQuantity.text = "x0";
        }
    }

    public void itemRemoveUsageItem()
    {
        // Sends the used quantity to the server so the consumed items are removed. It sends
        // nothing when no item is equipped or none was used.
        if (DataManager.characterBattleParameter.ItemID != -1 && DataManager.characterBattleParameter.ItemUsage > 0)
        {
            Debug.LogWarning("Request -> itemRemoveUsageItem");
            NetworkManager.main.reqDeleteItemUsableByQuantity(DataManager.characterBattleParameter.ItemID, DataManager.characterBattleParameter.ItemUsage);
        }
    }

    // 0 = down
    // 2 = up
    public void chaBlockInput(int phase)
    {
        // Only phases 0 and 2 act. Any other value does nothing.
        if (ChaDirector.main != null)
        {
            if (phase == 0)
            {
                ChaDirector.main.recBlock();
            }
            else if (phase == 2)
            {
                ChaDirector.main.recBlockFinish();
            }
        }
    }

    private void cutInUpdate()
    {
        // Uses unscaled delta so the cut-in plays at full speed even while Time.timeScale is
        // changed.
        cutInGroupControl.update(cutInGroupControlCurve, cutInGroupControlCurveSpeed, Time.unscaledDeltaTime);
        if (cutInGroupControl.canvasGroup.alpha != 0.0f)
        {
            //group
            cutInGroupScale.y = cutInGroupYScaleCurve.Evaluate(cutInGroupControl.fade.x);
            cutInGroupRect.localScale = cutInGroupScale;
            //card
            cutInAvatarMoveFade = MathX.Fade01(cutInAvatarMoveFade, cutInAvatarMoveSpeed, Time.unscaledDeltaTime);
            // The avatar card moves from x = -100 to 260, and the background splash sweeps from
            // -1940 to 3600, each along its own curve.
            cutInAnchorPos.x = MathX.Lerp(-100.0f, 260.0f, cutInAvatarMoveCurve.Evaluate(cutInAvatarMoveFade.x));
            cutInAnchorPos.y = 12.0f;
            cutInAvatarRect.anchoredPosition = cutInAnchorPos;
            cutInBGSplashFade = MathX.Fade01(cutInBGSplashFade, cutInBGSplashSpeed, Time.unscaledDeltaTime);
            cutInAnchorPos.x = MathX.Lerp(-1940.0f, 3600.0f, cutInBGSplashMoveCurve.Evaluate(cutInBGSplashFade.x));
            cutInAnchorPos.y = 105.0f;
            cutInBGSplashRect.anchoredPosition = cutInAnchorPos;
            //avatar
            cutInAvatarScaleFade = MathX.Fade01(cutInAvatarScaleFade, cutInAvatarScaleSpeed, Time.unscaledDeltaTime);
            // The avatar scales from 1 up to 2.26 as cutInAvatarScaleCurve reaches 1.
            cutInAvatarSubRect.localScale = Vector3.one * (1.0f + (1.26f * cutInAvatarScaleCurve.Evaluate(cutInAvatarScaleFade.x)));
            cutInAnchorPos.x = MathX.Lerp(800.0f, 1240.0f, cutInAvatarMoveCurve.Evaluate(cutInAvatarMoveFade.x));
            // Only the label matching the current mode is moved from x = 800 to 1240. The two
            // modes use different y positions.
            if (cutInMode == cutInModes.Overdrive)
            {
                cutInAnchorPos.y = -149.0f;
                cutInOverdriveLabelRects[0].anchoredPosition = cutInAnchorPos;
            }
            else
            {
                cutInAnchorPos.y = -174.0f;
                cutInOverdriveLabelRects[1].anchoredPosition = cutInAnchorPos;
            }
        }
    }

    public void cutInOpen(cutInModes mode)
    {
        // Ignored while a cut-in is already enabled, so overlapping requests do not restart the
        // sequence.
        if (cutInGroupControl.enabled == false)
        {
            cutInMode = mode;
            cutInAvatarMoveFade = Vector2.zero;
            cutInAvatarScaleFade = Vector2.zero;
            cutInBGSplashFade = Vector2.zero;
            cutInOverdriveLabelRects[0].gameObject.SetActive(mode == cutInModes.Overdrive);
            cutInOverdriveLabelRects[1].gameObject.SetActive(mode == cutInModes.Xceed);
            // Assumes a current character exists. The sprite index uses the same class divided by
            // 100, minus 1 rule as the HUD avatar.
            Sprite characterSprite = cutInSprites[((int)DataManager.dataAccount.getCurrentCharacter().classType / 100) - 1];
            cutInImages[1].sprite = characterSprite;
            cutInImages[0].sprite = characterSprite;
            cutInAvatarRect.anchoredPosition = new Vector2(-100.0f, 12.0f);
            cutInAvatarSubRect.localScale = Vector3.one;
            // Forces a canvas rebuild so the reset positions and sprites are applied before the
            // first animated frame.
            Canvas.ForceUpdateCanvases();
            StartCoroutine(cutInOpenProgress());
        }
    }

    private IEnumerator cutInOpenProgress()
    {
        // Timeline in unscaled seconds: group on, splash at 0.025, avatar move and scale at 0.125,
        // avatar retract and group off 0.7 s after that.
        cutInGroupControl.toggle(true);
        float StartTime = Time.unscaledTime;
        while (Time.unscaledTime < StartTime + (cutInAvatarMoveDelay - 0.1f))
        {
            yield return new WaitForEndOfFrame();
        }
        // WaitForEndOfFrame yields once per frame. Measuring against Time.unscaledTime keeps these
        // waits running while time is slowed or frozen.
        cutInBGSplashFade.y = 1.0f;
        StartTime = Time.unscaledTime;
        while (Time.unscaledTime < StartTime + 0.1f)
        {
            yield return new WaitForEndOfFrame();
        }
        cutInAvatarMoveFade.y = 1.0f;
        cutInAvatarScaleFade.y = 1.0f;
        StartTime = Time.unscaledTime;
        while (Time.unscaledTime < StartTime + cutInGroupControlDuration)
        {
            yield return new WaitForEndOfFrame();
        }
        cutInAvatarMoveFade.y = 0.0f;
        cutInGroupControl.toggle(false);
    }

    /// <summary>
    /// Scratch scale reused by dangerUpdate each frame.
    /// </summary>
    private Vector3 danger_TempScale = Vector3.one;
    private void dangerUpdate()
    {
        // Runs on unscaled time, so the banner keeps animating during freezes. The width shrinks
        // from 3 to 1 while the height grows from 1 to 2.4, each along its own curve.
        dangerImageControl.updateIgnoreScaleTime(dangerCurve, 4.8f);
        danger_TempScale.x = MathX.Lerp(3.0f, 1.0f, dangerCurve.Evaluate(dangerImageControl.fade.x));
        danger_TempScale.y = MathX.Lerp(1.0f, 2.4f, dangerCurveVertical.Evaluate(dangerImageControl.fade.x));
        dangerImage.rectTransform.localScale = danger_TempScale;
        dangerGlow.SetAlpha(dangerImageControl.fade.x);

        // The enemy-stronger group is updated here because it has no update of its own.
        UIX.groupMissionEnemyStronger.update(buttonActionCurve, cutInAvatarScaleSpeed + 1.0f);
    }

    public void dangerShow()
    {
        dangerImageControl.toggle(true);
    }

    public void dangerHide()
    {
        dangerImageControl.toggle(false);
    }

    /// <summary>
    /// Shows the enemy-stronger banner for 1.2 scaled seconds, reusing the splash speed value as
    /// the wait, then hides it.
    /// </summary>
    public IEnumerator enemyStrongerProcess()
    {
        UIX.groupMissionEnemyStronger.toggle(true);
        yield return new WaitForSeconds(cutInBGSplashSpeed);
        UIX.groupMissionEnemyStronger.toggle(false);
    }

    private void dmgChargeUpdate()
    {
        dmgChargeGroupControl.update(dmgChargeGroupCurve, 12.0f);
        // Nothing in the charge panel moves unless its group is at least partly visible.
        if (dmgChargeGroupControl.fade.x > 0.0f)
        {
            //DMG Charge root
            dmgChargeRootRectFade = MathX.Fade01(dmgChargeRootRectFade, 21.0f);
            dmgChargeRectPositionTemp.x = 6.0f * dmgChargeRootRectCurve.Evaluate(dmgChargeRootRectFade.x);
            dmgChargeRectPositionTemp.y = 26.0f + (2.0f * dmgChargeRootRectCurve.Evaluate(dmgChargeRootRectFade.x));
            dmgChargeRootRect.anchoredPosition = dmgChargeRectPositionTemp;
            //DMG Charge Text
            dmgChargeTextFade = MathX.Fade01(dmgChargeTextFade, 6.4f);
            dmgChargeTextRect.localScale = Vector3.one * (1.36f + (inputOverdriveGaugeTextCurve.Evaluate(dmgChargeTextFade.x) * 2.0f));
            dmgChargeText.color = ColorX.LerpRGB(dmgChargeTextColors[0], dmgChargeTextColors[1], dmgChargeTextFade.x);
            dmgChargeEfxGroupFade = MathX.Fade01(dmgChargeEfxGroupFade, 4.8f);
            dmgChargeEfxGroup.alpha = dmgChargeGroupCurve.Evaluate(dmgChargeEfxGroupFade.x);
            dmgChargeRectPositionTemp.y = 0.0f;
            // The burst effect sits over the newest pip: 4 stacks put it at -174 - 100 = -274.
            dmgChargeRectPositionTemp.x = -174.0f - (25.0f * DataManager.characterBattleParameter.damageChargeStack);
            dmgChargeEfxRect.anchoredPosition = dmgChargeRectPositionTemp;
            dmgChargeEfxRect.localScale = VectorX.LerpV3(Vector3.one, Vector3.one * 3.0f, 1.0f - dmgChargeEfxGroupFade.x);
            //DMG Charge Gauge
            for (int i = 0; i < dmgChargeGauge.Length; i++)
            {
                // Pips below the stack count are lit, the newest in the highlight colour and the
                // others red. Unlit pips up to the max are clear and slide back.
                if (i < dmgChargeMaxStack)
                {
                    if (i < DataManager.characterBattleParameter.damageChargeStack)
                    {
                        if (i == (DataManager.characterBattleParameter.damageChargeStack - 1))
                        {
                            dmgChargeGaugeCurrentColor = dmgChargeGaugeColors[1];
                        }
                        else
                        {
                            dmgChargeGaugeCurrentColor = dmgChargeGaugeColors[0];
                        }
                        dmgChargeGaugeFade[i].y = 1.0f;
                    }
                    else
                    {
                        dmgChargeGaugeCurrentColor = Color.clear;
                        dmgChargeGaugeFade[i].y = 0.0f;
                    }
                    dmgChargeGauge[i].color = dmgChargeGaugeCurrentColor;
                    // Only the newest pip's slide-in is watched. The first frame its fade reaches
                    // 1 fires the impact: it clears the pending mark, jolts the root, pops the
                    // text and sets it to stack × per-stack, so 6 × 5 shows "30%".
                    if (dmgChargeImpactEfxStack > 0 && dmgChargeImpactEfxStack == i + 1)
                    {
                        var befFade = dmgChargeGaugeFade[i].x;
                        dmgChargeGaugeFade[i] = MathX.Fade01(dmgChargeGaugeFade[i], 12.0f);
                        if (befFade != dmgChargeGaugeFade[i].x && dmgChargeGaugeFade[i].x >= 1.0f)
                        {
                            dmgChargeImpactEfxStack = -1;
                            dmgChargeRootRectFade.x = 0.0f;
                            dmgChargeTextFade.x = 1.0f;
                            dmgChargeEfxGroupFade.x = 1.0f;
                            dmgChargeText.text = DataManager.characterBattleParameter.damageChargeStack * DataManager.characterBattleParameter.damageChargePerStack + "%";
                        }
                    }
                    else
                    {
                        dmgChargeGaugeFade[i] = MathX.Fade01(dmgChargeGaugeFade[i], 12.0f);
                    }
                    dmgChargeRectPositionTemp.y = 0.0f;
                    // Pip i slides in from x = -25i + 25 to -25i. Pip 2, for example, moves from
                    // -25 to -50.
                    dmgChargeRectPositionTemp.x = MathX.Lerp((i * -25.0f) + 25.0f, i * -25.0f, dmgChargeGaugePositionCurve.Evaluate(dmgChargeGaugeFade[i].x));
                    dmgChargeGauge[i].rectTransform.anchoredPosition = dmgChargeRectPositionTemp;
                }
                else
                {
                    dmgChargeGauge[i].color = Color.clear;
                }
            }
            //DMG Charge Summary
            dmgChargeSummaryTextFade = MathX.Fade01(dmgChargeSummaryTextFade, 4.8f);
            dmgChargeRectPositionTemp.y = -7.0f;
            // The summary moves the percentage text from x = 358 to 82 and the label from -260 to
            // -460 as dmgChargeSummaryTextFade rises.
            dmgChargeRectPositionTemp.x = MathX.Lerp(358, 82.0f, dmgChargeSummaryFadeCurve.Evaluate(dmgChargeSummaryTextFade.x));
            dmgChargeTextRect.anchoredPosition = dmgChargeRectPositionTemp;
            dmgChargeRectPositionTemp.y = 46.0f;
            dmgChargeRectPositionTemp.x = MathX.Lerp(-260.0f, -460, dmgChargeSummaryFadeCurve.Evaluate(dmgChargeSummaryTextFade.x));
            dmgChargeLabelRect.anchoredPosition = dmgChargeRectPositionTemp;
            dmgChargeSummaryGaugeFade = MathX.Fade01(dmgChargeSummaryGaugeFade, 16.0f);
            dmgChargeBGRenderer.SetAlpha(dmgChargeSummaryGaugeFade.x);
            dmgChargeGaugeGroup.alpha = dmgChargeSummaryGaugeFade.x;
            //DMG Charge Time
            dmgChargeTimeGaugeRate = (Time.time - dmgChargeTime.x) / dmgChargeTimeDuration;
            // The window stays open while ceil(max × time left) is above the stack count. With 12
            // pips and 0.9 s of 1.8 elapsed that is 6, so 6 stacks close the window at that
            // moment, and the time gauge stops moving once the check fails.
            if (Mathf.CeilToInt(dmgChargeMaxStack * (1 - dmgChargeTimeGaugeRate)) > DataManager.characterBattleParameter.damageChargeStack)
            {
                dmgChargeRectPositionTemp.y = 0.0f;
                dmgChargeRectPositionTemp.x = MathX.Lerp(dmgChargeTimeGaugePositionMinMax.x, dmgChargeTimeGaugePositionMinMax.y, dmgChargeTimeGaugeRate);
                dmgChargeTimeGaugeRect.anchoredPosition = dmgChargeRectPositionTemp;
            }
            else if (dmgChargeGroupControl.enabled == true && dmgChargeClosing == false)
            {
                StartCoroutine(dmgChargeCloseDelay());
            }
        }
    }

    public void dmgChargeOpen(int maxStack, int damagePerStack)
    {
        dmgChargeMaxStack = maxStack;
        // Each window restarts the shared stack count at 0 and records the per-stack percentage
        // used by the text.
        DataManager.characterBattleParameter.damageChargeStack = 0;
        DataManager.characterBattleParameter.damageChargePerStack = damagePerStack;
        for (int i = 0; i < dmgChargeGauge.Length; i++)
        {
            dmgChargeGauge[i].color = Color.clear;
            dmgChargeGaugeFade[i] = Vector2.zero;
        }
        // x set to 1 with y still at 1 means no jolt plays on open.
        dmgChargeRootRectFade.x = 1.0f;
        dmgChargeTextFade.x = 0.0f;
        dmgChargeEfxGroupFade.x = 0.0f;
        dmgChargeText.text = "0%";
        dmgChargeTime.x = Time.time;
        dmgChargeTime.y = Time.time + dmgChargeTimeDuration;
        dmgChargeClosing = false;
        dmgChargeTimeGaugeRate = 0.0f;
        dmgChargeTimeGaugePositionMinMax.x = -10.0f + (maxStack * -25.0f);
        dmgChargeTimeGaugePositionMinMax.y = -10;
        dmgChargeTimeGaugeRect.anchoredPosition = new Vector2(dmgChargeTimeGaugePositionMinMax.x, 0.0f);
        dmgChargeSummaryTextFade = Vector2.zero;
        dmgChargeTextRect.anchoredPosition = new Vector2(358.0f, -7.0f);
        dmgChargeLabelRect.anchoredPosition = new Vector2(-260.0f, 46.0f);
        dmgChargeSummaryGaugeFade = Vector2.one;
        dmgChargeBGRenderer.SetAlpha(1.0f);
        dmgChargeGaugeGroup.alpha = 1.0f;
        StopCoroutine(dmgChargeCloseDelay());
        dmgChargeGroupControl.toggle(true);
    }

    public void dmgChargeClose()
    {
        dmgChargeGroupControl.toggle(false);
    }

    /// <summary>
    /// Waits 0.125 s, slides in the summary and fades the pips, then hides the panel 0.84 s later,
    /// all on scaled time.
    /// </summary>
    private IEnumerator dmgChargeCloseDelay()
    {
        dmgChargeClosing = true;
        yield return new WaitForSeconds(12.0f / 96.0f);
        dmgChargeSummaryTextFade.y = 1;
        dmgChargeSummaryGaugeFade.y = 0;
        yield return new WaitForSeconds(0.84f);
        dmgChargeClose();
    }

    private void dmgChargeAdd()
    {
        // Presses after the window's end time add nothing.
        if (Time.time <= dmgChargeTime.y)
        {
            float gaugeRate = 1 - ((Time.time - dmgChargeTime.x) / dmgChargeTimeDuration);
            // A stack is added only while the count is below floor(max × time left). With 12 pips
            // at 0.9 s left that cap is 6, so later presses can add fewer stacks.
            if (DataManager.characterBattleParameter.damageChargeStack < Mathf.FloorToInt(dmgChargeMaxStack * gaugeRate))
            {
                DataManager.characterBattleParameter.damageChargeStack++;
                dmgChargeImpactEfxStack = DataManager.characterBattleParameter.damageChargeStack;
            }
        }
    }

    public void dmgEfxHardTrigger()
    {
        // Skipped if the last hard effect was under 0.125 s ago.
        if ((Time.time - damageEfxLastTime[0]) > 12.0f / 96.0f)
        {
            // A random tilt of up to 5 degrees each way makes repeated hard hits look different.
            groupDamageEfx_Rect[0].localRotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(-5.0f, 5.0f));
            UIX.groupMissionDamageEfxHard.enabled = true;
            // Forces the group fully visible, then toggles it off, so it fades out from full
            // strength each time.
            UIX.groupMissionDamageEfxHard.fade = Vector2.one;
            UIX.groupMissionDamageEfxHard.canvasGroup.alpha = 1.0f;
            UIX.groupMissionDamageEfxHard.canvasGroup.gameObject.SetActive(true);
            UIX.groupMissionDamageEfxHard.toggle(false);
            damageEfxLastTime[0] = Time.time;

            StartCoroutine(dmgEfxHardFrameFreeze());
        }
    }

    private IEnumerator dmgEfxHardFrameFreeze()
    {
        if (dmgEfxHardFrameFreezeProcessing == false)
        {
            dmgEfxHardFrameFreezeProcessing = true;
            // A hit-stop: after 0.125 scaled seconds, time freezes for 0.12 real seconds, then
            // Time.timeScale is set to 1.
            yield return new WaitForSeconds(12.0f / 96.0f);
            float start = Time.realtimeSinceStartup;
            Time.timeScale = 0.0f;
            // Measured with realtimeSinceStartup, because scaled time does not advance while
            // timeScale is 0.
            while (Time.realtimeSinceStartup - start < 0.12f)
            {
                yield return new WaitForEndOfFrame();
            }
            Time.timeScale = 1.0f;
            dmgEfxHardFrameFreezeProcessing = false;
        }
    }

    public void dmgEfxSoftTrigger()
    {
        if ((Time.time - damageEfxLastTime[1]) > 12.0f / 96.0f)
        {
            // Soft hits get any rotation from 0 to 360 degrees and no hit-stop.
            groupDamageEfx_Rect[1].localRotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(0.0f, 360.0f));
            UIX.groupMissionDamageEfxSoft.enabled = true;
            UIX.groupMissionDamageEfxSoft.fade = Vector2.one;
            UIX.groupMissionDamageEfxSoft.canvasGroup.alpha = 1.0f;
            UIX.groupMissionDamageEfxSoft.canvasGroup.gameObject.SetActive(true);
            UIX.groupMissionDamageEfxSoft.toggle(false);
            damageEfxLastTime[1] = Time.time;
        }
    }

    public IEnumerator dmgEfxDeadTrigger()
    {
        UIX.groupMissionDamageEfxDead.enabled = true;
        UIX.groupMissionDamageEfxDead.fade = Vector2.one;
        UIX.groupMissionDamageEfxDead.canvasGroup.alpha = 1.0f;
        UIX.groupMissionDamageEfxDead.canvasGroup.gameObject.SetActive(true);
        // Shakes the camera, then after one frame slows the game to half speed. This coroutine
        // does not restore the time scale.
        CameraControl.main.shakeEfxStart(0.032f, 0.5f);
        yield return new WaitForEndOfFrame();
        Time.timeScale = 0.5f;

        UIX.groupMissionDamageEfxDead.toggle(false);
    }

    public void dmgEfxUpdate()
    {
        UIX.groupMissionDamageEfxHard.update(groupDamageEfxCurve, 6.2f);
        if (UIX.groupMissionDamageEfxHard.fade.x > 0.0f)
        {
            // Hard and soft effects grow from 0.75 to full scale along buttonActionCurve as they
            // fade out.
            groupDamageEfx_Rect[0].localScale = VectorX.LerpV3(Vector3.one * 0.75f, Vector3.one, buttonActionCurve.Evaluate(1.0f - UIX.groupMissionDamageEfxHard.fade.x));
        }

        UIX.groupMissionDamageEfxSoft.update(groupDamageEfxCurve, 6.2f);
        if (UIX.groupMissionDamageEfxSoft.fade.x > 0.0f)
        {
            groupDamageEfx_Rect[1].localScale = VectorX.LerpV3(Vector3.one * 0.75f, Vector3.one, buttonActionCurve.Evaluate(1.0f - UIX.groupMissionDamageEfxSoft.fade.x));
        }

        UIX.groupMissionDamageEfxDead.update(gameoverFadeCurve, 0.6f);
        if (UIX.groupMissionDamageEfxDead.fade.x > 0.0f)
        {
            // The death overlay expands from 0.75 toward 3 times its size as it fades out, and the
            // victory overlay toward 2.
            groupDamageEfx_Rect[2].localScale = VectorX.LerpV3(Vector3.one * 0.75f, Vector3.one * 3.0f, 1.0f - UIX.groupMissionDamageEfxDead.fade.x);
        }

        UIX.groupMissionDamageEfxVictory.update(gameoverFadeCurve, 3.2f);
        if (UIX.groupMissionDamageEfxVictory.fade.x > 0.0f)
        {
            groupDamageEfx_Rect[3].localScale = VectorX.LerpV3(Vector3.one * 0.75f, Vector3.one * 2.0f, 1.0f - UIX.groupMissionDamageEfxVictory.fade.x);
        }
    }

    public IEnumerator dmgEfxVictoryTrigger()
    {
        UIX.groupMissionDamageEfxVictory.enabled = true;
        UIX.groupMissionDamageEfxVictory.fade = Vector2.one;
        UIX.groupMissionDamageEfxVictory.canvasGroup.alpha = 1.0f;
        UIX.groupMissionDamageEfxVictory.canvasGroup.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        UIX.groupMissionDamageEfxVictory.toggle(false);
        float startTime = Time.realtimeSinceStartup;
        // Freezes time, then for 2 real seconds sets Time.timeScale from groupVictoryEfxCurve at
        // half the elapsed time, so the curve is read from 0 to 1. Time.timeScale is set to 1 at
        // the end.
        Time.timeScale = 0.0f;
        while (Time.realtimeSinceStartup - startTime <= 2.0f)
        {
            yield return new WaitForEndOfFrame();
            Time.timeScale = groupVictoryEfxCurve.Evaluate((Time.realtimeSinceStartup - startTime) * 0.5f);
        }
        Time.timeScale = 1.0f;
    }

    private void missionEventUpdate()
    {
        // Each event banner sweeps across the screen from x = -1280 to 1280 along
        // eventMissionMoveCurve while its fade is above zero, keeping its own y.
        UIX.groupMissionEventStart.update(eventMissionFadeCurve, 0.6f);
        if (UIX.groupMissionEventStart.fade.x > 0.0f)
        {
            missionEvent_TempPos.x = Mathf.Lerp(-1280.0f, 1280.0f, eventMissionMoveCurve.Evaluate(UIX.groupMissionEventStart.fade.x));
            missionEvent_TempPos.y = UIX.groupMissionEventStart.canvasRect.anchoredPosition.y;
            UIX.groupMissionEventStart.canvasRect.anchoredPosition = missionEvent_TempPos;
        }
        UIX.groupMissionEventComplete.update(eventMissionFadeCurve, 0.6f);
        if (UIX.groupMissionEventComplete.fade.x > 0.0f)
        {
            missionEvent_TempPos.x = Mathf.Lerp(-1280.0f, 1280.0f, eventMissionMoveCurve.Evaluate(UIX.groupMissionEventComplete.fade.x));
            missionEvent_TempPos.y = UIX.groupMissionEventComplete.canvasRect.anchoredPosition.y;
            UIX.groupMissionEventComplete.canvasRect.anchoredPosition = missionEvent_TempPos;
        }
        UIX.groupBattleEventStart.update(eventMissionFadeCurve, 0.6f);
        if (UIX.groupBattleEventStart.fade.x > 0.0f)
        {
            missionEvent_TempPos.x = Mathf.Lerp(-1280.0f, 1280.0f, eventMissionMoveCurve.Evaluate(UIX.groupBattleEventStart.fade.x));
            missionEvent_TempPos.y = UIX.groupBattleEventStart.canvasRect.anchoredPosition.y;
            UIX.groupBattleEventStart.canvasRect.anchoredPosition = missionEvent_TempPos;
        }
        UIX.groupBattleEventEnd.update(eventMissionFadeCurve, 0.6f);
        if (UIX.groupBattleEventEnd.fade.x > 0.0f)
        {
            missionEvent_TempPos.x = Mathf.Lerp(-1280.0f, 1280.0f, eventMissionMoveCurve.Evaluate(UIX.groupBattleEventEnd.fade.x));
            missionEvent_TempPos.y = UIX.groupBattleEventEnd.canvasRect.anchoredPosition.y;
            UIX.groupBattleEventEnd.canvasRect.anchoredPosition = missionEvent_TempPos;
        }
        UIX.groupStageEventBG.update(eventMissionBGFadeCurve, 0.6f);
        if (UIX.groupStageEventBG.fade.x > 0.0f)
        {
            // The event background band collapses in height from 360 to 120 as its fade rises.
            eventMissionBGImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, MathX.Lerp(360.0f, 120.0f, eventMissionBGScaleCurve.Evaluate(UIX.groupStageEventBG.fade.x)));
        }
    }

    public void storyStart(int storyId)
    {
        storyData = DataBase.AccessData<DataBaseStory>(storyId);
        // One title, content and advanced flag per dialogue entry in the story data.
        storyStep_Title = new string[storyData.dialogueData.Count];
        storyStep_Content = new string[storyData.dialogueData.Count];
        storyStep_Flags = new bool[storyData.dialogueData.Count];
        LocalizeManager localize = ClientManager.loadLocalize("Story");
        string content = string.Empty;
        string[] ss;
        string charName = DataManager.dataAccount.getCurrentCharacter().Name;
        for (int i = 0; i < storyData.dialogueData.Count; i++)
        {
            // Keys are the story id, '>' and the two-digit step index. Story 7, step 3 looks up
            // "7>03".
            content = localize.getContent(storyId + ">" + string.Format("{0:00}", i)).text;
            // The text "N/A" gives an empty title and content for that step.
            if (content == "N/A")
            {
                storyStep_Title[i] = string.Empty;
                storyStep_Content[i] = string.Empty;
            }
            else
            {
                // Other text must contain a '#', splitting title from content, because ss[1] is
                // read. "[Name]" is replaced by the current character's name in both parts.
                ss = content.Split('#');
                storyStep_Title[i] = ss[0].Replace("[Name]", charName);
                storyStep_Content[i] = ss[1].Replace("[Name]", charName);
            }
            storyStep_Flags[i] = false;
        }
        storySpriteRoot.anchoredPosition = Vector2.zero;
        storyShakeFade = Vector2.one;
        storyTitle_Text.text = string.Empty;
        storyContent_Text.text = string.Empty;
        storyContent_Text.color = storyTitle_Text.color = storyNextIcon.color = storyContentColorFade[0];
        storySprite.color = storyContentColorFade[0];
        storySpriteFade = Vector2.zero;
        storyLastSpriteId = -1;
        storyContent_Panel.rectTransform.localScale = Vector3.one;
        storyAlertFade = Vector2.one;
        storyBGColor[0] = storyBGColor[1] = Color.clear;
        storyBGFade = Vector2.one;
        storyBGImage.color = Color.clear;
        // -1 marks that no step is shown yet. storyStepProgress increments it before displaying,
        // and the input handlers ignore taps until it is 0 or higher.
        storyStep_Current = -1;
        UIX.groupStory.toggle(true);
        StartCoroutine(storyStepProgress());
    }

    public void storyInputNext()
    {
        // Each step can be advanced once. The flag blocks repeated taps from starting several step
        // coroutines.
        if (storyStep_Current > -1 && storyStep_Flags[storyStep_Current] == false)
        {
            storyStep_Flags[storyStep_Current] = true;
            // The last step ends the story instead of advancing.
            if (storyStep_Current < storyStep_Flags.Length - 1)
            {
                StartCoroutine(storyStepProgress());
            }
            else
            {
                storyEnd();
            }
        }
    }

    public void storyInputSkip()
    {
        if (storyStep_Current > -1)
        {
            storyEnd();
        }
    }

    private void storyEnd()
    {
        // Only hides the story group. The step index is left as it was.
        UIX.groupStory.toggle(false);
    }

    private IEnumerator storyStepProgress()
    {
        // The first step waits 0.5 scaled seconds, which lets the panel start opening before text
        // appears.
        if (storyStep_Current == -1)
        {
            yield return new WaitForSeconds(0.5f);
        }
        storyStep_Current++;
        storyTitle_Text.text = storyStep_Title[storyStep_Current];
        storyContent_Text.text = storyStep_Content[storyStep_Current];
        storyContentFade.x = 0.0f;
        storyContent_Text.color = storyTitle_Text.color = storyNextIcon.color = storyContentColorFade[0];
        // Dialogue flag 3 shows a sprite, flag 0 plays the panel alert pulse, flag 1 shakes the
        // sprite and flag 2 fades to the entry's background colour. Steps without a flag reset
        // that effect.
        if (storyData.dialogueData[storyStep_Current].getFlagValue(3) == true)
        {
            var spriteId = storyData.dialogueData[storyStep_Current].spriteID;
            if (spriteId != storyLastSpriteId)
            {
                // Sprite id 12 loads bundle "asb_npcspr00012.unity3d" and asset "texSprite_00012".
                // Each asset is loaded only when the id differs from the one already shown.
                storySprite.sprite = DataManager.assetLoad<Sprite>(string.Format("asb_npcspr{0:00000}.unity3d", spriteId), string.Format("texSprite_{0:00000}", spriteId), string.Format("Assets/Bundles/Sprites/npcSpr{0:00000}/texSprite_{0:00000}.tga", spriteId));
                storySprite.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, storySprite.sprite.rect.width * 1.333f);
                storySprite.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, storySprite.sprite.rect.height * 1.333f);
                // The sprite is drawn 1.333 times its pixel size, offset so its pivot lands 130
                // units above the root's origin.
                storySprite.rectTransform.anchoredPosition = new Vector2((storySprite.sprite.rect.width * 1.333f * 0.5f) - (storySprite.sprite.pivot.x * 1.333f), 130.0f - (storySprite.sprite.pivot.y * 1.333f));
                storySpriteFade.x = 0.0f;
                storySpriteFade.y = 1.0f;
                storyLastSpriteId = spriteId;
            }
        }
        else
        {
            storySpriteFade.y = 0.0f;
            storyLastSpriteId = -1;
        }
        if (storyData.dialogueData[storyStep_Current].getFlagValue(0) == true)
        {
            storyAlertFade.x = 0.0f;
        }
        else
        {
            storyAlertFade.x = 1.0f;
            storyContent_Panel.rectTransform.localScale = Vector3.one;
        }
        if (storyData.dialogueData[storyStep_Current].getFlagValue(1) == true)
        {
            storyShakeFade.x = 0.0f;
        }
        else
        {
            storyShakeFade.x = 1.0f;
            storySpriteRoot.anchoredPosition = Vector2.zero;
        }
        // Restarts the background blend each step. Without flag 2, it fades from the previous
        // colour to clear.
        storyBGFade.x = 0.0f;
        if (storyData.dialogueData[storyStep_Current].getFlagValue(2) == true)
        {
            storyBGColor[0] = storyBGColor[1];
            storyBGColor[1] = storyData.dialogueData[storyStep_Current].bgColor;
        }
        else
        {
            storyBGColor[0] = storyBGColor[1];
            storyBGColor[1] = Color.clear;
        }
    }

    private void storyUpdate()
    {
        UIX.groupStory.update(storyGroupCurve);
        if (UIX.groupStory.fade.x > 0.0f)
        {
            // Title and content fade in together. The next icon follows them only after a step has
            // started.
            storyContentFade = MathX.Fade01(storyContentFade, 2.4f);
            storyContent_Text.color = storyTitle_Text.color = ColorX.Lerp(storyContentColorFade[0], storyContentColorFade[1], storyContentFade.x);
            if (storyStep_Current > -1)
            {
                storyNextIcon.color = storyTitle_Text.color;
            }
            else
            {
                storyNextIcon.color = storyContentColorFade[0];
            }
            storyPanel_TempPos.x = storyContent_Panel.rectTransform.anchoredPosition.x;
            // The panel rises from y = -299 to -4 with the group fade, and the next icon bobs
            // between -3 and 3 along a sine.
            storyPanel_TempPos.y = MathX.Lerp(-299.0f, -4.0f, storyGroupCurve.Evaluate(UIX.groupStory.fade.x));
            storyContent_Panel.rectTransform.anchoredPosition = storyPanel_TempPos;
            storyPanel_TempPos.x = storyNextIcon.rectTransform.anchoredPosition.x;
            storyPanel_TempPos.y = MathX.Lerp(-3.0f, 3.0f, (Mathf.Sin(Time.time * 12.0f) + 1.0f) * 0.5f);
            storyNextIcon.rectTransform.anchoredPosition = storyPanel_TempPos;
            storySpriteFade = MathX.Fade01(storySpriteFade, 3.6f);
            storySprite.color = ColorX.Lerp(storyContentColorFade[0], storyContentColorFade[1], storySpriteFade.x);
            storyAlertFade = MathX.Fade01(storyAlertFade, 3.0f);
            storyContent_Panel.rectTransform.localScale = VectorX.LerpV3(Vector3.one, Vector3.one * 1.08f, storyAlertCurve.Evaluate(storyAlertFade.x));
            storyShakeFade = MathX.Fade01(storyShakeFade, 2.4f);
            // Shake takes a new random offset of up to 12 units each frame, scaled by
            // storyShakeCurve, so it decays as the fade completes.
            storySpriteRoot.anchoredPosition = VectorX.LerpV2(Vector2.zero, new Vector2(Random.Range(-12.0f, 12.0f), Random.Range(-12.0f, 12.0f)), storyShakeCurve.Evaluate(storyShakeFade.x));
            storyBGFade = MathX.Fade01(storyBGFade, 6.4f);
            storyBGImage.color = ColorX.Lerp(storyBGColor[0], storyBGColor[1], storyBGFade.x);
        }
    }

    public void pauseTrigger(bool state)
    {
        // Pausing freezes time. pauseUpdate animates the panel on unscaled delta so it can still
        // appear.
        pauseGroupControl.toggle(state);
        if (state == true)
        {
            pauseTexts[0].text = DataManager.battleProgress.clearGroupTotal.ToString();
            // Total usage time comes in milliseconds. 125 500 ms becomes 125.5 s and shows
            // "02:05:50" in the same minutes:seconds:hundredths form as infoTimeContent.
            float usageTime = DataManager.battleProgress.getTotalUsageTime() * 0.001f;
            int rawSeconds = Mathf.FloorToInt(usageTime);
            int itemSeconds = rawSeconds % 60;
            int itemMinutes = (rawSeconds % 3600 - itemSeconds) / 60;
            pauseTexts[1].text = string.Format("{0:00}:{1:00}:{2:00}", itemMinutes, itemSeconds, Mathf.FloorToInt(usageTime * 100) % 100);
            pauseTexts[2].text = DataManager.battleProgress.getTotalScore().ToString();
            pauseTexts[3].text = DataManager.battleProgress.getTotalReward().ToString();
            Time.timeScale = 0.0f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }

    private void pauseUpdate()
    {
        // Unscaled delta, so the pause panel fades while Time.timeScale is 0.
        pauseGroupControl.update(globalPanelFadeCurve, 6.4f, Time.unscaledDeltaTime);
    }

    public void pauseShopOpen()
    {
        shopOpen();
    }

    public IEnumerator continueTrigger(bool state)
    {
        // Opening stops every monster's movement, disables global monster AI and blocks input. It
        // shows game over, adds the continue panel 1.2 s later, and freezes time 0.84 s after
        // that.
        if (state == true)
        {
            continueScreenProcessing = true;
            continueValue[0].text = "x" + DataManager.dataAccount.token;
            continueValue[1].text = "x" + DataManager.characterBattleParameter.continueCredit;
            continueValue[2].text = "USE " + ConfigBattle.GetData().continueCost + " TOKENS";
            DataStateCharacter character = DataManager.dataAccount.getCurrentCharacter();
            continueImages[0].sprite = infoAvatarSprite[((int)character.classType / 100) - 1];
            foreach (var item in ClientManager.monsters)
            {
                if (item.Value != null)
                {
                    item.Value.monAI.reqStopMove("UI Continue Menu");
                }
            }
            MonAI.GlobalAIThink = false;
            continueGroupEnabled = true;
            gameoverGroupControl.toggle(true);
            yield return new WaitForSeconds(1.2f);
            continueGroupControl.toggle(true);
            yield return new WaitForSeconds(0.84f);
            // A continue resolved during the waits clears continueScreenProcessing, so time is not
            // frozen after the panel has closed.
            if (continueScreenProcessing == true)
            {
                Time.timeScale = 0.0f;
            }
        }
        else
        {
            // Closing restores time first, because the following waits are in scaled seconds. The
            // character continues after 0.8 s and monster AI resumes 0.64 s later.
            continueValue[0].text = "x" + DataManager.dataAccount.token;
            continueValue[1].text = "x" + DataManager.characterBattleParameter.continueCredit;
            continueScreenProcessing = false;
            Time.timeScale = 1.0f;
            continueGroupEnabled = false;
            continueGroupControl.toggle(false);
            gameoverGroupControl.toggle(false);
            UIX.groupPlayController.toggle(true);
            yield return new WaitForSeconds(0.8f);
            ProcessManager.characterContinue();
            yield return new WaitForSeconds(0.64f);
            MonAI.GlobalAIThink = true;
        }
    }

    public void continueAction(int method)
    {
        // Ignored while a continue is already in progress. Method 0 asks the server to spend
        // tokens, and the result comes back through ContinueSuccess or ContinueFail. Any other
        // method spends one local continue credit at once.
        if (continueProcessing == false)
        {
            if (method == 0)
            {
                if (DataManager.dataAccount.token >= ConfigBattle.GetData().continueCost)
                {
                    continueProcessing = true;
                    NetworkManager.main.reqBattleContinue();
                }
            }
            else
            {
                if (DataManager.characterBattleParameter.continueCredit >= 1)
                {
                    continueProcessing = true;
                    DataManager.characterBattleParameter.continueCredit--;
                    ContinueSuccess();
                }
            }
        }
    }

    /// <summary>
    /// Clears the in-progress flag so the player can try again, leaving the continue screen open.
    /// </summary>
    public void ContinueFail()
    {
        continueProcessing = false;
    }

    public void ContinueSuccess()
    {
        // Starts the close half of continueTrigger and allows a later continue.
        StartCoroutine(continueTrigger(false));
        continueProcessing = false;
    }

    public void shopTab(int index)
    {
        // Stores the tab so the next shopOpen returns to it, then tells UIShop and the tab control
        // to switch.
        shopTabIndex = index;
        UIShop.main.shopTabInitialize(shopTabIndex);
        shopTabControl.ToggleTab(shopTabIndex);
    }

    private void shopOpen()
    {
        // Refreshes the currency labels, enters the shop, shows the tab menu, shared content and
        // shop panel, and reopens the last tab.
        shopInfoUpdate();
        UIShop.main.shopEnter();
        shopTabControl.tabMenuGroup_Control.toggle(true);
        shopTabControl.shareContentGroup_Control.toggle(true);
        shopMenuGroupControl.toggle(true);
        shopTab(shopTabIndex);
    }

    public void shopClose()
    {
        shopTabControl.tabMenuGroup_Control.toggle(false);
        shopTabControl.ClearContent();
        shopMenuGroupControl.toggle(false);
        UIShop.main.shopExit();
    }

    private void shopUpdate()
    {
        shopTabControl.Update(tabGroup_FadeCurve);
        // Unscaled delta, so the shop animates when opened from the frozen pause screen.
        shopMenuGroupControl.update(globalPanelFadeCurve, 3.2f, Time.unscaledDeltaTime);
    }

    public void shopInfoUpdate()
    {
        shopMenuText[0].text = DataManager.dataAccount.beru.ToString();
        shopMenuText[1].text = DataManager.dataAccount.token.ToString();
    }

    public void warnOpen(MonDirector boss)
    {
        // Freezes gameplay while the boss intro plays. The duration comes from the boss's opening
        // act and is shared with the camera cutscene.
        Time.timeScale = 0.0f;
        warnUpdateLastTime = Time.realtimeSinceStartup;
        warnStartTime = Time.realtimeSinceStartup;
        warnTextRect[0].localScale = Vector3.one * 1.2f;
        warnTextRect[1].anchoredPosition = new Vector2(0.0f, warnTextRect[1].anchoredPosition.y);
        StartCoroutine(warningProcess(boss));
    }

    private IEnumerator warningProcess(MonDirector boss)
    {
        UIX.groupMissionWarn.toggle(true);
        float duration = boss.playOpenAct();
        //cutscene start
        CameraControl.main.StartCoroutine(CameraControl.main.startBossCutscene(boss, duration));
        float xStart = 0.0f;
        while (true)
        {
            // Advances the warning group by the real-time delta since the last frame, because
            // scaled delta is zero during the freeze.
            UIX.groupMissionWarn.update(warnCurve, 3.2f, Time.realtimeSinceStartup - warnUpdateLastTime);
            // fade.x is doubled, so warnCurve is read over its whole range by halfway through the
            // fade. The text's height collapses from 8.4 to 1.2.
            warnTextRect[0].localScale = new Vector3(1.2f, MathX.Lerp(8.4f, 1.2f, warnCurve.Evaluate(UIX.groupMissionWarn.fade.x * 2.0f)), 1.2f);
            xStart += (Time.realtimeSinceStartup - warnUpdateLastTime) * 360.0f;
            // Scrolls the second text left at 360 units per real second, wrapping every 1280
            // units.
            warnTextRect[1].anchoredPosition = new Vector2(-Mathf.Repeat(xStart, 1280.0f), warnTextRect[1].anchoredPosition.y);
            warnUpdateLastTime = Time.realtimeSinceStartup;
            yield return new WaitForEndOfFrame();
            // After the intro duration, the warning is toggled off. Once it has fully faded, time
            // resumes and the coroutine ends.
            if (Time.realtimeSinceStartup - warnStartTime > duration && UIX.groupMissionWarn.enabled == true)
            {
                UIX.groupMissionWarn.toggle(false);
            }
            if (UIX.groupMissionWarn.fade.x <= 0.0f && UIX.groupMissionWarn.enabled == false)
            {
                Time.timeScale = 1.0f;
                break;
            }
        }
    }

    public IEnumerator waveReportOpenProcess(bool battleFail)
    {
        var delay = 0.24f;
        // A failed battle also hides the HUD and stops monster spawning and the countdown.
        if (battleFail == true)
        {
            hudPlayToggle(false);
            DataManager.battleProgress.spawnMonsterEnabled = false;
            DataManager.battleProgress.timeCountdownEnabled = false;
        }
        waveReportTexts[0].text = DataManager.battleProgress.clearGroupTotal.ToString();
        float usageTime = DataManager.battleProgress.getTotalUsageTime() * 0.001f;
        int rawSeconds = Mathf.FloorToInt(usageTime);
        int itemSeconds = rawSeconds % 60;
        int itemMinutes = (rawSeconds % 3600 - itemSeconds) / 60;
        waveReportTexts[1].text = string.Format("{0:00}:{1:00}:{2:00}", itemMinutes, itemSeconds, Mathf.FloorToInt(usageTime * 100) % 100);
        waveReportTexts[2].text = DataManager.battleProgress.getTotalScore().ToString();
        waveReportTexts[3].text = DataManager.battleProgress.getTotalReward().ToString();
        // The count of cleared groups mod 3 picks where the marker sits among three numbered
        // slots. Totals 4, 5 and 6 all label the slots 4, 5, 6, with the marker rects at -180, 0
        // and 180.
        int currentEstClearGroup = DataManager.battleProgress.clearGroupTotal % 3;
        if (currentEstClearGroup == 2)
        {
            currentEstClearGroup = DataManager.battleProgress.clearGroupTotal - 1;
            waveReportRects[0].anchoredPosition
                = waveReportRects[1].anchoredPosition
                = waveReportRects[2].anchoredPosition
                = Vector2.zero;
        }
        else if (currentEstClearGroup == 1)
        {
            currentEstClearGroup = DataManager.battleProgress.clearGroupTotal;
            waveReportRects[0].anchoredPosition
                = waveReportRects[1].anchoredPosition
                = waveReportRects[2].anchoredPosition
                = new Vector2(-180.0f, 0.0f);
        }
        else
        {
            currentEstClearGroup = DataManager.battleProgress.clearGroupTotal - 2;
            waveReportRects[0].anchoredPosition
                = waveReportRects[1].anchoredPosition
                = waveReportRects[2].anchoredPosition
                = new Vector2(180.0f, 0.0f);
        }
        waveReportTexts[4].text = currentEstClearGroup.ToString();
        waveReportTexts[5].text = (currentEstClearGroup + 1).ToString();
        waveReportTexts[6].text = (currentEstClearGroup + 2).ToString();
        // Every third cleared group, or any failure, shows the extra report objects and rebuilds
        // the monster pool. Then the panel stays until waveReportAction.
        if ((DataManager.battleProgress.clearGroupTotal != 0 && (DataManager.battleProgress.clearGroupTotal % 3) == 0) || battleFail == true)
        {
            waveReportObjects[0].SetActive(true);
            if (battleFail == false)
            {
                // Objects 1 and 2 appear only on a successful third group. A failure shows object
                // 0 alone.
                waveReportObjects[1].SetActive(true);
                waveReportObjects[2].SetActive(true);
            }
            else
            {
                waveReportObjects[1].SetActive(false);
                waveReportObjects[2].SetActive(false);
            }
            yield return new WaitForSeconds(0.8f);
            // Clearing and recreating the monster pool run as ClientManager coroutines and are
            // awaited in order before the panel appears.
            yield return ClientManager.main.StartCoroutine(ClientManager.main.battleClearMonsterPool());
            yield return new WaitForSeconds(0.1f);
            yield return ClientManager.main.StartCoroutine(ClientManager.main.battleCreateMonsterPool());
            yield return new WaitForSeconds(delay);
            waveReportGroupControl.toggle(true);
        }
        else
        {
            waveReportObjects[0].SetActive(false);
            waveReportObjects[1].SetActive(false);
            waveReportObjects[2].SetActive(false);
            yield return new WaitForSeconds(delay);
            waveReportGroupControl.toggle(true);
            // Ordinary groups show the report for 3 s and then close automatically.
            yield return new WaitForSeconds(3.0f);
            StartCoroutine(waveReportCloseProcess());
        }
    }

    public IEnumerator waveReportCloseProcess()
    {
        waveReportGroupControl.toggle(false);
        yield return new WaitForSeconds(0.125f);
        // Closing shows the enemy-stronger banner, resets the timer for the next group, sizes the
        // progress gauge, restores the HUD and starts the next battle phase.
        StartCoroutine(enemyStrongerProcess());
        yield return new WaitForSeconds(0.64f);
        DataManager.battleProgress.resetTimeForNextGroup();
        // Sizes infoProgress_Gauge[2] to 300 units times the share of the time cap now in stock,
        // clamped to 0..1, reusing the boss-gauge fields as scratch.
        battleBossHP_Rate = Mathf.Clamp01(DataManager.battleProgress.timeStock / DataManager.BattleProgress.timeStockCap);
        battleBossHP_GaugeWidth.x = battleBossHP_GaugeWidth.y = 300.0f * battleBossHP_Rate;
        infoProgress_Gauge[2].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, battleBossHP_GaugeWidth.x);
        hudPlayToggle(true);
        DataManager.battleProgress.startBattlePhase();
    }

    public void waveReportAction(int action)
    {
        // Action 0 opens the reward or leave confirmation, 1 continues to the next group and 2
        // saves through an ad.
        if (action == 0)
        {
            rewardOpen();
        }
        else if (action == 1)
        {
            StartCoroutine(waveReportCloseProcess());
        }
        else if (action == 2)
        {
            saveGame();
        }
    }

    private void waveReportUpdate()
    {
        waveReportGroupControl.update(globalPanelFadeCurve);
        if (waveReportGroupControl.fade.x != 0.0f)
        {
            // Repeat over 6.2831855 (2π), divided back into 0..1, makes a sawtooth at the sine's
            // period. Rect 0 grows from 0.1 to 0.6 while fading out, and rect 2 bobs between y =
            // 16 and 40.
            float d10h = Mathf.Repeat(Time.time * 8.4f + 1.5707964f, 6.2831855f) / 6.2831855f;
            waveReportRects[0].localScale = Vector3.one * MathX.Lerp(0.1f, 0.6f, d10h);
            waveReportRenderers[0].SetAlpha(globalPanelFadeCurve.Evaluate(1.0f - d10h));
            float d10i = (Mathf.Sin(Time.time * 8.4f) + 1.0f) * 0.5f;
            waveReportTempPosition.x = waveReportRects[2].anchoredPosition.x;
            waveReportTempPosition.y = MathX.Lerp(16.0f, 40.0f, d10i);
            waveReportRects[2].anchoredPosition = waveReportTempPosition;
        }
    }

    public void rewardOpen()
    {
        // With no reward earned, a Yes/No dialog asks to leave. Its buttons call leaveBattleResult
        // with false or true.
        if (DataManager.battleProgress.getTotalReward() <= 0)
        {
            UINotice.Open(mainCanvas, "LEAVE BATTLE", "Are you sure you want to leave a battle ?", this, new bool[] { false, true, true }, new string[] { string.Empty, "No", "Yes" }, new string[] { "leaveBattleResult", "leaveBattleResult", "leaveBattleResult" }, new object[] { null, false, true });
        }
        else
        {
            rewardEfxClear();
            // The reward screen freezes time and shows the reward next to double that amount.
            Time.timeScale = 0.0f;
            rewardText[0].text = rewardText[2].text = DataManager.battleProgress.getTotalReward().ToString();
            rewardText[1].text = rewardText[3].text = (DataManager.battleProgress.getTotalReward() * 2).ToString();
            Canvas.ForceUpdateCanvases();
            rewardGroupControl.toggle(true);
        }
    }

    public void rewardAction(int action)
    {
        if (action == 0)
        {
            rewardProcess(0);
        }
        else if (action == 1)
        {
            // Watching an ad raises the connecting indicator under task 1. Each ad callback is
            // named by string and ends that task.
            connectStart(1);
            AdsManager.main.unityAds_Show("rewardedVideo", this, "reward_ADSComplete", "reward_ADSSkip", "reward_ADSFail");
        }
        else if (action == 2)
        {
            rewardClose();
        }
    }

    private void rewardClose()
    {
        // Closing only hides the panel and unfreezes time. No reward request is sent.
        rewardGroupControl.toggle(false);
        Time.timeScale = 1.0f;
    }

    private void reward_ADSComplete()
    {
        connectEnd(1);
        Debug.Log("waveReward_ADSComplete");
        rewardProcess(1);
    }

    private void reward_ADSSkip()
    {
        connectEnd(1);
        Debug.Log("waveReward_ADSSkip");
        UINotice.Open(mainCanvas, "NOTICE", "You skipped ADS, returning to lobby.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { "rewardProcess", "rewardProcess", "rewardProcess" }, new object[] { 2, null, null });
    }

    private void reward_ADSFail()
    {
        connectEnd(1);
        Debug.Log("waveReward_ADSFail");
        UINotice.Open(mainCanvas, "NOTICE", "Unable to retrieve ADS. Please retry at a later time.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { "rewardProcess", "rewardProcess", "rewardProcess" }, new object[] { 3, null, null });
    }

    public void rewardProcess(int watchADSStatus)
    {
        // After one request, further calls are ignored until a failed result re-enables the
        // buttons.
        if (rewardButtonEnabled == false)
        {
            return;
        }
        // Statuses 0 and 2 request the normal reward and status 1 the ad-doubled one. The
        // booster-100 check adds its own flag. Status 3, from the ad failure notice, sends no
        // request.
        if (watchADSStatus == 0)
        {
            NetworkManager.main.reqBattleReward(DataManager.dataAccount.chaPlayingSlot, JsonUtility.ToJson(DataManager.battleGetSaveData()), 0, DataManager.characterBattleParameter.ChkBooster(100) == true ? 1 : 0);
            rewardButtonEnabled = false;
        }
        else if (watchADSStatus == 1)
        {
            NetworkManager.main.reqBattleReward(DataManager.dataAccount.chaPlayingSlot, JsonUtility.ToJson(DataManager.battleGetSaveData()), 1, DataManager.characterBattleParameter.ChkBooster(100) == true ? 1 : 0);
            rewardButtonEnabled = false;
        }
        else if (watchADSStatus == 2)
        {
            NetworkManager.main.reqBattleReward(DataManager.dataAccount.chaPlayingSlot, JsonUtility.ToJson(DataManager.battleGetSaveData()), 0, DataManager.characterBattleParameter.ChkBooster(100) == true ? 1 : 0);
            rewardButtonEnabled = false;
        }
    }

    public void rewardProcessResult(int doubleReward, bool success)
    {
        if (success == true)
        {
            // On success, the server's doubleReward value picks the reward animation, so it must
            // be 0 or 1. On failure, the only way on is back to the lobby.
            StartCoroutine(rewardEfxStart(doubleReward));
        }
        else
        {
            rewardButtonEnabled = true;
            UINotice.Open(mainCanvas, "NOTICE", "Can't connect to server.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { "returnToLobby", "returnToLobby", "returnToLobby" }, new object[] { null, null, null });
        }
    }

    public void rewardUpdate()
    {
        rewardGroupControl.update(globalPanelFadeCurve, 3.2f, Time.unscaledDeltaTime);
        // Feeds real time into both reward image materials, so their shader animation runs while
        // time is frozen.
        rewardImages[0].material.SetFloat(GameManager.shaPropId_Sec, Time.realtimeSinceStartup * 0.05f);
        rewardImages[1].material.SetFloat(GameManager.shaPropId_Sec, Time.realtimeSinceStartup * 0.05f);
    }

    public void leaveBattleResult(bool result)
    {
        if (result == true)
        {
            returnToLobby();
        }
    }

    private IEnumerator rewardEfxStart(int mode)
    {
        // Plays the reward music and sound, hides the choice objects, plays the chosen animation,
        // then shows the finish object after 2 real seconds.
        BGMControl.main.playBGM(BGMControl.Tracks.Track40, 1.0f);
        UISound.Play(UISound.Clips.RewardBeru);
        rewardObjects[0].SetActive(false);
        rewardObjects[1].SetActive(false);
        rewardObjects[2].SetActive(false);
        rewardEfxAnimator[mode].gameObject.SetActive(true);
        rewardEfxAnimator[mode].Play("Reward", 0, 0.0f);
        yield return new WaitForEndOfFrame();
        float endTime = Time.realtimeSinceStartup + 2.0f;
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return new WaitForEndOfFrame();
        }
        rewardObjects[3].SetActive(true);
    }

    private void rewardEfxClear()
    {
        // Restores the choice layout and hides both reward animations and the finish object, ready
        // for a fresh reward screen.
        rewardObjects[0].SetActive(true);
        rewardObjects[1].SetActive(true);
        rewardObjects[2].SetActive(true);
        rewardEfxAnimator[0].gameObject.SetActive(false);
        rewardEfxAnimator[1].gameObject.SetActive(false);
        rewardObjects[3].SetActive(false);
    }

    public void rewardEnd()
    {
        returnToLobby();
    }

    private void saveGame()
    {
        // Saving requires a completed ad. Only the complete callback leads to saveGameProcess, and
        // skip or failure just shows a notice.
        AdsManager.main.unityAds_Show("rewardedVideo", this, "saveGame_ADSComplete", "saveGame_ADSSkip", "saveGame_ADSFail");
    }

    private void saveGame_ADSComplete()
    {
        Debug.Log("saveGame_ADSComplete");
        UINotice.Open(mainCanvas, "NOTICE", "Save complete, now returning to lobby.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { "saveGameProcess", "saveGameProcess", "saveGameProcess" }, new object[] { null, null, null });
    }

    private void saveGame_ADSSkip()
    {
        Debug.Log("saveGame_ADSSkip");
        UINotice.Open(mainCanvas, "NOTICE", "Save incomplete, try again.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new object[] { null, null, null });
    }

    private void saveGame_ADSFail()
    {
        Debug.Log("saveGame_ADSFail");
        UINotice.Open(mainCanvas, "NOTICE", "Unable to retrieve ADS. Please retry at a later time.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new object[] { null, null, null });
    }

    public void saveGameProcess()
    {
        // Sends the battle save data for the playing slot. The server's answer arrives in
        // saveGameProcessResult.
        NetworkManager.main.reqBattleSaveData(DataManager.dataAccount.chaPlayingSlot, JsonUtility.ToJson(DataManager.battleGetSaveData()));
    }

    public void saveGameProcessResult(bool success)
    {
        if (success == true)
        {
            returnToLobby();
        }
        else
        {
            UINotice.Open(mainCanvas, "NOTICE", "Can't connect to server.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { "returnToLobby", "returnToLobby", "returnToLobby" }, new object[] { null, null, null });
        }
    }

    public void shareToSocialMedia(int shareMethodId)
    {
        // Every value, including None, shows the same unavailable notice.
        ShareMethods methodTarget = (ShareMethods)shareMethodId;
        UINotice.Open(mainCanvas, "Notice", "This feature isn't available right now.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new object[] { null, null, null });
    }

    private void noticeOpen(string message)
    {
        // Replaces any notice already open and restarts its one-second timer.
        noticeText.text = message;
        noticeStartTime = Time.time;
        noticeCanvasGroupControl.toggle(true);
        UISound.Play(UISound.Clips.Notice);
    }

    private void noticeUpdate()
    {
        noticeCanvasGroupControl.update(noticeCanvasGroupCurve, 6.4f);
        // Closes the notice one scaled second after it opened. While time is frozen the notice
        // stays up.
        if (noticeCanvasGroupControl.enabled == true && Time.time - noticeStartTime > 1.0f)
        {
            noticeCanvasGroupControl.toggle(false);
        }
    }

    public void returnToLobby()
    {
        // Before leaving, the item usage is reported, the ad boost is cleared for the slot and the
        // battle's skill, overdrive, Xceed and booster counts are sent. Time is unfrozen before
        // entering the lobby.
        itemRemoveUsageItem();
        NetworkManager.main.reqADSBoost(DataManager.dataAccount.chaPlayingSlot, 0);
        NetworkManager.main.reqQuestBattleUpdate(DataManager.dataAccount.chaPlayingSlot, DataManager.battleProgress.useSkill, DataManager.battleProgress.useOverdrive, DataManager.battleProgress.useXceed, DataManager.battleProgress.useBooster);
        Time.timeScale = 1.0f;
        ClientManager.main.lobbyEnter(UILobby.Modes.Battle);
    }

    public void connectStart(int taskID)
    {
        // A new start replaces any earlier task id and restarts the timeout and the input block.
        hudConnectingTaskID = taskID;
        hudConnectingControl.reset();
        hudConnectingStartTime = Time.time;
        hudConnectingEnabled = true;
        hudConnectingBlock.SetActive(true);
    }

    public void connectEnd()
    {
        // Closes the indicator whatever task opened it.
        connectEnd(-1);
    }

    public void connectEnd(int taskID)
    {
        if (taskID == -1)
        {
            hudConnectingTaskID = -1;
            hudConnectingEnabled = false;
            hudConnectingControl.toggle(false);
            hudConnectingBlock.SetActive(false);
        }
        else if (hudConnectingTaskID == taskID)
        {
            hudConnectingTaskID = -1;
            hudConnectingEnabled = false;
            hudConnectingControl.toggle(false);
            hudConnectingBlock.SetActive(false);
        }
    }
    private void connectUpdate()
    {
        if (hudConnectingEnabled == true)
        {
            // The indicator becomes visible only after 1.2 s, so quick requests never flash it.
            // After hudConnectingTimeout seconds it is forced closed.
            if (Time.time > (hudConnectingStartTime + 1.2f) && hudConnectingControl.enabled == false)
            {
                hudConnectingControl.toggle(true);
            }
            if (Time.time > (hudConnectingStartTime + hudConnectingTimeout))
            {
                connectEnd(-1);
            }
        }
        hudConnectingControl.update(globalPanelFadeCurve, 6.4f);
    }
}
