/*
 * Runs the lobby screen as a singleton MonoBehaviour (main). It moves between the lobby, the
 * battle-prep panel and the sub-menus served by UICustomize and UIShop, slides or resizes HUD
 * canvas groups each frame from their fade values, and mirrors the current character's stats and
 * currency from DataManager. Start registers every canvas group hidden, then runs modeChange into
 * the static current mode and starts a ten-second quest-refresh loop. Update calls each section's
 * updater in a fixed order every frame. An offscreen preview camera renders mercenary and guest
 * characters into render textures, and connectStart/connectEnd drive a blocking "connecting"
 * overlay keyed by task id with a timeout.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UIFilterEffect;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using UnityEngine.Purchasing;

public class UILobby : MonoBehaviour
{
#region Initialize Variable
    /// <summary>
    /// Assigned in Awake, so it is usable from any other object's Start onward; the static helpers
    /// and other screens reach the lobby through it.
    /// </summary>
    public static UILobby main;

    /// <summary>
    /// Being static, this value outlives the component, so Start re-enters whatever mode was
    /// current when the lobby was last left; None (-1) matches no exit case in modeChange, so the
    /// first entry skips the exit phase.
    /// </summary>
    public static Modes mode = Modes.None;
    /// <summary>
    /// Holds whichever of Lobby or Battle was last left; modeSelect maps the Exit value (100) to
    /// it, so "back" from a sub-menu returns to the screen it was opened from.
    /// </summary>
    public static Modes modeExit = Modes.None;
    /// <summary>
    /// Last tab chosen in each sub-menu, indexed Status 0, Inventory 1, Upgrade 2, Group 3, Shop 4,
    /// Mail 5, Profile 6, Ranking 7, Option 8; static, so a reopened menu shows the same tab again.
    /// </summary>
    public static int[] modeTabs = new int[9];

    public CanvasGroup hudMenuBar_Group, hudMenuBar_InfoGroup, hudMenuBar_CurrencyGroup, hudMenuLobby_Group, hudCharacterControl_Group, hudTransition_Group;

    /// <summary>
    /// Shared easing curve; every updater feeds a group's fade.x (0 hidden, 1 shown) through it
    /// before lerping a position or width.
    /// </summary>
    public AnimationCurve hudGroup_FadeCurve = new AnimationCurve();
    /// <summary>
    /// Scratch vector reused by menuBarUpdate and menuLobbyUpdate; each writer sets both x and y
    /// before assigning it, so no value carries over between groups.
    /// </summary>
    private Vector2 menuAnchoredPositionProcess = Vector2.zero;

    /// <summary>
    /// Scaled by 0.1 in lobbyCameraControl, so the default 2 turns vertical drag velocity into zoom
    /// at a factor of 0.2.
    /// </summary>
    public static float lobbyCameraInput_Sensitive = 2f;
    private InputTouchTracker lobbyCameraInput = new InputTouchTracker(0);

    public Camera missionCamera;
    public Image imgPlayer;
    public Text textPlayerName, textPlayerLevel, textPlayerExp, textPlayerStamina, textPlayerBeru, textPlayerToken;
    public RectTransform[] rectPlayerGauge;
    /// <summary>
    /// Guard for modeChange; while true, further mode requests are dropped rather than queued.
    /// </summary>
    private bool modeChanging = false;
    public GameObject[] menuBarNotice;
    public Text[] menuBarInfoText;

    /// <summary>
    /// True between characterInputMove and characterInputStop; lobbyCameraControl ignores drags
    /// meanwhile, so steering the character does not also zoom the camera.
    /// </summary>
    private bool characterInputMoving = false;

    public CanvasGroup battleGroup;
    public GameObject[] BattleDataObjects;
    public Text[] BattleDataTexts;
    public Image[] BattleDataImages;
    public ParticleSystem[] BattleDataParticles;
    /// <summary>
    /// Maps the character's boostIndex (0 to 2) to a displayed boost level: indexes 0 and 1 give
    /// level 1, index 2 gives level 2.
    /// </summary>
    private int[] battleBoostLevel = new int[]{1, 1, 2};

    public CanvasGroup mercenarySelectGroup;
    public AnimationCurve mercenarySelectCurve = new AnimationCurve();
    public UIScrollArea missionMercList_ScrollArea;
    public RectTransform missionMercList_ContentRect;
    public UIElementCollector missionMercList_UICollector;
    private UIElementCollector[] missionMercList_UICollectors;
    public RectTransform[] missionMercScrollArrowRect;
    public Text missionMercInfoText;
    public Image mercenarySelectButton;
    /// <summary>
    /// -1 means no mercenary is chosen; mercenarySelectConfirm indexes mercenaryList with this
    /// value.
    /// </summary>
    private int mercenarySelect_SelectedIndex = -1;
    /// <summary>
    /// [0] is the unselected border colour, [1] the highlight applied to both border images of the
    /// chosen entry; components are divided by 256.
    /// </summary>
    private readonly Color[] missionMercList_BorderColor = new Color[2]{ new Color(44f / 256f, 48f / 256f, 60f / 256f, 1f), new Color(200f / 256f, 1f, 0f, 1f) };
    /// <summary>
    /// [0] draws skill icons fully opaque, [1] at half alpha.
    /// </summary>
    private readonly Color[] missionMercList_IconStateColor = new Color[2]{ Color.white, new Color(1f, 1f, 1f, 0.5f) };

    public CanvasGroup questInfoGroup;
    public Text[] questInfoText;
    private UIX.CanvasGroupControl questInfoGroupControl = new UIX.CanvasGroupControl();

    /// <summary>
    /// Static, so one 1024x1024 texture serves every lobby instance; inspectRTTInitialized tracks
    /// whether the object has been built.
    /// </summary>
    private static RenderTexture inspectRTT;
    public Sprite[] avatarSprite;
    /// <summary>
    /// Parent of the preview camera and characters, built by avpInitialize 500 units below the
    /// origin.
    /// </summary>
    private Transform avpRoot;
    public Camera avpCamera;
    /// <summary>
    /// One preview character per class, in Swordsman, Archer, Magician order; code picks an entry
    /// by matching classType against (index + 1) * 100.
    /// </summary>
    public ChaDirector[] avpCharacter = new ChaDirector[3];
    /// <summary>
    /// Last values drawn by infoUpdate: [0] level, [1] exp, [2] stamina, [3] beru, [4] token.
    /// Starting at -1 makes the first infoUpdate redraw everything, since the level never equals
    /// -1.
    /// </summary>
    private int[] infoLastUpdate = new int[5]{ -1, -1 ,-1, -1, -1 };

    private bool guestUnitReady = false;
    public Canvas guestUnitCanvas;
    public UIElementCollector guestUnitUI;
    private UIElementCollector[] guestUnitUIList = new UIElementCollector[0];
    /// <summary>
    /// One flag per guest slot, set when guestUnitSpawn creates that slot's label and character.
    /// </summary>
    private bool[] guestSpawnFlags = new bool[15];

    public CanvasGroup guestUnitInspectGroup;
    public RectTransform guestUnitInspectRect;
    public Text[] guestUnitInspectTexts;
    public Image[] guestUnitInspectImages;
    public RawImage guestUnitInspectAvatar;
    public Sprite[] guestUnitInspectClassSprites;
    public Image[] guestUnitInspectButton;
    /// <summary>
    /// x is the panel's current fade and y its target; guestUnitInspectUpdate advances x toward y
    /// with MathX.Fade01 every frame, and select and close only change y.
    /// </summary>
    private Vector2 guestUnitInspect_Fade = Vector2.zero;
    private RenderTexture guestUnitInspectData_Avatar;
    private int guestUnitInspectData_SelectIndex = -1;
    /// <summary>
    /// Preview character currently shown in the inspect panel; the drag rotation in
    /// guestUnitInspectUpdate turns it.
    /// </summary>
    private ChaDirector guestUnitInspectCharacter;
    /// <summary>
    /// Same x-current, y-target pair, used only by the label pulse in guestUnitSelectRespondEfx.
    /// </summary>
    private Vector2 guestUnitInspectRespond_Fade = Vector2.zero;
    /// <summary>
    /// Set by guestUnitInspectClose and consumed once the inspect group has fully faded out, so the
    /// preview is torn down only after the slide-out animation ends.
    /// </summary>
    public bool guestUnitInspectCheckout = false;
    public InputTouchTracker guestUnitInspectCameraInput = new InputTouchTracker(0);
    /// <summary>
    /// Width and height are overwritten every frame to the left half of the screen, in pixels from
    /// the bottom-left origin.
    /// </summary>
    private Rect guestUnitInspectCameraInputRect = new Rect(0f, 0f, 1f, 1f);

    public GameObject hudConnectingBlock;
    /// <summary>
    /// True from connectStart until connectEnd or the timeout; only then does connectUpdate check
    /// the timers.
    /// </summary>
    private bool hudConnectingEnabled = false;
    public CanvasGroup hudConnecting;
    public UIX.CanvasGroupControl hudConnectingControl = new UIX.CanvasGroupControl();
    private float hudConnectingStartTime = 0f;
    /// <summary>
    /// Task that currently owns the overlay; -1 means none, and connectEnd with a different id
    /// leaves the overlay up.
    /// </summary>
    private int hudConnectingTaskID = -1;
    /// <summary>
    /// Seconds after connectStart at which connectUpdate forces the overlay closed.
    /// </summary>
    private float hudConnectingTimeout = 12f;
#endregion

#region Flow Control
    void Awake ()
    {
		// Set here rather than in Start so other objects can use UILobby.main in their own Start;
		// GameManager.Initialize also runs before any Start.
		main = this;
        GameManager.Initialize();
	}

	void Start ()
    {
        Debug.LogWarning(Encryption.getProductName("bbm.i.currency.900001.100"));

        // The login event sends the account's uniqueID as both custom dimension 1 and custom
        // metric 1.
        if (Analytics.enable)
        {
            Analytics.main.LogScreen("Screen02 Lobby");
            Analytics.main.LogEvent(new EventHitBuilder().SetEventCategory("dataCollect").SetEventAction("RegisLogin").SetCustomDimension(1, DataManager.dataAccount.uniqueID.ToString()).SetCustomMetric(1, DataManager.dataAccount.uniqueID.ToString()));
        }

        gameObject.name = "01_UI";

        // Each group is registered hidden; the modeChange started below fades in only the groups
        // the entered mode needs.
        UIX.groupLobbyMenuBar.initial(hudMenuBar_Group, false);
        UIX.groupLobbyMenuBar_Info.initial(hudMenuBar_InfoGroup, false);
        UIX.groupLobbyMenuBar_Currency.initial(hudMenuBar_CurrencyGroup, false);
        UIX.groupLobbyMenu.initial(hudMenuLobby_Group, false);
        UIX.groupLobbyBattle.initial(battleGroup, false);
        UIX.groupLobbyCharacterControl.initial(hudCharacterControl_Group, false);
        UIX.groupLobbyUnitInspect.initial(guestUnitInspectGroup, false);
        hudConnectingControl.initial(hudConnecting, false);
        UIX.groupTransition.initial(hudTransition_Group, false);

        // Background and battle camera start off, so the lobby's scene camera is what shows until
        // a mode turns them on.
        UICustomize.main.backgroundToggle(false);
        battleCameraToggle(false);
        UIX.groupLobbyMercenarySelect.initial(mercenarySelectGroup, false);

        questInfoGroupControl.initial(questInfoGroup, false);

        // Fills the name, level, exp, stamina and avatar before the menu bar can fade in.
        infoInitialize();

        // playSFX is false so entering the lobby plays no button click; the coroutine runs over
        // later frames, so Start returns at once.
        StartCoroutine(modeChange(mode, false));

        // Secondary Update Checker
        StartCoroutine(secondaryUpdate());
    }

	void Update ()
    {
        // Test, Killer Hotkey
        if (Input.GetKeyDown(KeyCode.G))
        {
            UIX.groupLobbyMenuBar.toggle();
            UIX.groupLobbyMenu.toggle();
            UIX.groupLobbyCharacterControl.toggle();
        }

        // Each updater advances its own group's fade before using fade.x, so positions always
        // match the fade of the same frame.
        menuBarUpdate();
        menuLobbyUpdate();
        characterInputUpdate();
        battleUpdate();
        mercenaryUpdate();
        guestUnitInspectUpdate();

        connectUpdate();
        // Zoom is skipped while the inspect panel is shown, because dragging there rotates the
        // guest preview instead.
        if (mode == Modes.Lobby && !UIX.groupLobbyUnitInspect.enabled)
        {
            lobbyCameraControl();
        }

        UIX.groupTransition.update(hudGroup_FadeCurve);

        infoUpdate();

        // The quest banner group fades at rate 1.4 with the shared curve.
        questInfoGroupControl.update(hudGroup_FadeCurve, 1.4f);
    }

    /// <summary>
    /// Runs for the lobby's lifetime: checks the current character once at Start and then every 10
    /// seconds, and asks the server for the playing slot's quest data whenever ChkRefreshQuest
    /// reports true. It skips the check while there is no current character.
    /// </summary>
    private IEnumerator secondaryUpdate()
    {
        while(true)
        {
            DataStateCharacter character = DataManager.dataAccount.getCurrentCharacter();
            if(character != null && character.ChkRefreshQuest())
            {
                NetworkManager.main.reqQuestData(DataManager.dataAccount.chaPlayingSlot);
            }
            yield return new WaitForSeconds(10f);
        }
    }

    /// <summary>
    /// Values are grouped by range, and the code relies on that: modeChange treats any value &gt;=
    /// Status as a sub-menu shown over the UICustomize background with the transition cover, and
    /// tabSelect accepts modes from Status up to, but not including, Exit. Exit (100) is only a
    /// request value that modeSelect resolves to modeExit.
    /// </summary>
    public enum Modes
    {
        None = -1,
        Lobby,      // 1-Level
        Battle,     // 2-Level

        Status = 10,    // 3-Level, Call UICustomize
        Inventory,      // 3-Level, Call UICustomize
        Upgrade,        // 3-Level, Call UICustomize
        Group,          // 3-Level, Call UICustomize

        Shop = 14,      // 3-Level, Call UIShop

        Mail = 20,      // 2-Level, Call UIMail

        Profile = 30,   // 2-Level, Call UICustomize

        Ranking = 40,   // 2-Level, Call UICustomize

        Option = 90,    // 2-Level, Call UICustomize

        Exit = 100
    }

    /// <summary>
    /// Two-phase transition coroutine. The exit phase hides the current mode's UI, then a fixed
    /// 0.125 s pause, then the enter phase shows newMode's UI; mode is assigned only at the end so
    /// both phases can read the old mode. Example Lobby to Status: info bar off, wait 0.125 s, menu
    /// and character control off, transition cover on, wait 0.125 s, then UICustomize.playerEnter,
    /// tab menu on, showTab with modeTabs[0], cover off and background on, about 0.25 s in all.
    /// </summary>
    private IEnumerator modeChange(Modes newMode, bool playSFX)
    {
        Debug.Log(newMode.ToString() + "  " + mode.ToString());
        if(!modeChanging)
        {
            modeChanging = true;

            // Only the two top-level screens are remembered, so a chain of sub-menus still returns
            // to the screen it started from.
            if(mode == Modes.Lobby || mode == Modes.Battle)
            {
                modeExit = mode;
            }

            // Exit Phase
            if(playSFX) UISound.Play(UISound.Clips.MenuButton);
            switch (mode)
            {
                case Modes.Lobby:
                    // Lobby to Battle keeps the info bar and skips the pause, since Battle shows
                    // the same bar.
                    if (newMode != Modes.Battle)
                    {
                        UIX.groupLobbyMenuBar_Info.toggle(false);
                        yield return new WaitForSeconds(0.125f);
                    }
                    UIX.groupLobbyMenu.toggle(false);
                    UIX.groupLobbyCharacterControl.toggle(false);
                    // The transition cover hides the scene whenever the target is a sub-menu or
                    // Battle; Mail, Profile, Ranking and Option count too, since their values are
                    // above Status.
                    if(newMode >= Modes.Status || newMode == Modes.Battle)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                case Modes.Battle:
                    // Battle back to Lobby likewise keeps the info bar and skips the pause.
                    if (newMode != Modes.Lobby)
                    {
                        UIX.groupLobbyMenuBar_Info.toggle(false);
                        yield return new WaitForSeconds(0.125f);
                    }
                    UIX.groupLobbyBattle.toggle(false);
                    // From Battle the cover is raised only when returning to Lobby; a sub-menu's
                    // enter phase lowers it anyway.
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                // Each sub-menu exit follows the same steps: hide its tab menu, clear
                // UICustomize's tab content, call its exit hook, pause 0.125 s, and raise the
                // cover only when returning to Lobby, so moving between sub-menus keeps the
                // background and uses no cover.
                case Modes.Status:
                    UICustomize.main.playerTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.playerExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                case Modes.Inventory:
                    UICustomize.main.invenTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.invenExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                case Modes.Upgrade:
                    UICustomize.main.upgradeTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.upgradeExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                case Modes.Group:
                    UICustomize.main.groupTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.groupExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                // The Shop tab menu lives on UICustomize, but its exit hook is UIShop's.
                case Modes.Shop:
                    UICustomize.main.shopTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UIShop.main.shopExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                case Modes.Mail:
                    UICustomize.main.mailTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.mailExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                case Modes.Profile:
                    UICustomize.main.profileTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.profileExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;

                case Modes.Ranking:
                    UICustomize.main.rankTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.rankExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;
                case Modes.Option:
                    UICustomize.main.optionTabControl.tabMenuGroup_Control.toggle(false);
                    UICustomize.main.clearAllTabContent();
                    UICustomize.main.optionExit();
                    yield return new WaitForSeconds(0.125f);
                    if (newMode == Modes.Lobby)
                    {
                        UIX.groupTransition.toggle(true);
                    }
                break;
            }
            // Extra pause between the phases, so the cover finishes appearing before the next
            // screen is built.
            yield return new WaitForSeconds(0.125f);

            // Enter Phase
            switch (newMode)
            {
                case Modes.Lobby:
                    // Leaving a sub-menu or Battle turns off the background, the battle camera and
                    // the cover; on first entry from None they are already off and this is
                    // skipped.
                    if(mode >= Modes.Status || mode == Modes.Battle)
                    {
                        UICustomize.main.backgroundToggle(false);
                        battleCameraToggle(false);
                        UIX.groupTransition.toggle(false);
                    }
                    UIX.groupLobbyMenuBar.toggle(true);
                    // Counts are refreshed before the info group fades in, so the bar never shows
                    // stale numbers.
                    menuBarInfoUpdate();
                    UIX.groupLobbyMenuBar_Info.toggle(true);
                    UIX.groupLobbyMenuBar_Currency.toggle(true);
                    UIX.groupLobbyMenu.toggle(true);
                    UIX.groupLobbyCharacterControl.toggle(true);
                break;

                case Modes.Battle:
                    // Battle panel contents are filled before the group is shown; the background
                    // is turned off only when arriving from a sub-menu.
                    battleDataInitialize();
                    if (mode >= Modes.Status) UICustomize.main.backgroundToggle(false);
                    UIX.groupLobbyBattle.toggle(true);

                    UIX.groupLobbyMenuBar.toggle(true);
                    menuBarInfoUpdate();
                    UIX.groupLobbyMenuBar_Info.toggle(true);
                    UIX.groupLobbyMenuBar_Currency.toggle(true);
                    UIX.groupTransition.toggle(false);
                    // Turned on last, after the cover is dropped; battleCameraToggle puts the
                    // mission camera over the scene.
                    battleCameraToggle(true);
                break;

                case Modes.Status:
                    UICustomize.main.playerEnter();
                    UICustomize.main.playerTabControl.tabMenuGroup_Control.toggle(true);
                    // Restores the tab last chosen in this menu, from the static modeTabs.
                    UICustomize.main.showTab(Modes.Status, modeTabs[0]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;

                case Modes.Inventory:
                    UICustomize.main.invenEnter();
                    UICustomize.main.invenTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Inventory, modeTabs[1]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;

                case Modes.Upgrade:
                    UICustomize.main.upgradeEnter();
                    UICustomize.main.upgradeTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Upgrade, modeTabs[2]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;

                case Modes.Group:
                    UICustomize.main.groupEnter();
                    UICustomize.main.groupTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Group, modeTabs[3]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                    break;

                case Modes.Shop:
                    UIShop.main.shopEnter();
                    UICustomize.main.shopTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Shop, modeTabs[4]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;

                case Modes.Mail:
                    UICustomize.main.mailEnter();
                    UICustomize.main.mailTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Mail, modeTabs[5]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;

                case Modes.Profile:
                    UICustomize.main.profileEnter();
                    UICustomize.main.profileTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Profile, modeTabs[6]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;

                case Modes.Ranking:
                    UICustomize.main.rankEnter();
                    UICustomize.main.rankTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Ranking, modeTabs[7]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;

                case Modes.Option:
                    UICustomize.main.optionEnter();
                    UICustomize.main.optionTabControl.tabMenuGroup_Control.toggle(true);
                    UICustomize.main.showTab(Modes.Option, modeTabs[8]);
                    UIX.groupTransition.toggle(false);
                    UICustomize.main.backgroundToggle(true);
                break;
            }
            // Both phases are done; clearing modeChanging lets the next modeSelect start a
            // transition.
            mode = newMode;
            modeChanging = false;
        }
    }

    /// <summary>
    /// Entry point for menu buttons, which pass the mode as an int. A request for the current mode
    /// is ignored; Exit is replaced by modeExit, so from Inventory opened out of Battle the Exit
    /// button returns to Battle.
    /// </summary>
    public void modeSelect(int newMode)
    {
        if (newMode != (int)mode)
        {
            if (newMode == (int)Modes.Exit) newMode = (int)modeExit;
            StartCoroutine(modeChange((Modes)newMode, true));
        }
    }

    /// <summary>
    /// Only acts inside a sub-menu. The tab sound plays on every press, but showTab runs and
    /// modeTabs is updated only when the tab actually changes.
    /// </summary>
    public void tabSelect(int newTab)
    {
        if (mode >= Modes.Status && mode < Modes.Exit)
        {
            UISound.Play(UISound.Clips.TabButton);
            switch (mode)
            {
                case Modes.Status:
                    if (modeTabs[0] != newTab)
                    {
                        UICustomize.main.showTab(Modes.Status, newTab);
                        modeTabs[0] = newTab;
                    }
                    break;

                case Modes.Inventory:
                    if (modeTabs[1] != newTab)
                    {
                        UICustomize.main.showTab(Modes.Inventory, newTab);
                        modeTabs[1] = newTab;
                    }
                    break;

                case Modes.Upgrade:
                    if (modeTabs[2] != newTab)
                    {
                        UICustomize.main.showTab(Modes.Upgrade, newTab);
                        modeTabs[2] = newTab;
                    }
                    break;

                case Modes.Group:
                    if (modeTabs[3] != newTab)
                    {
                        UICustomize.main.showTab(Modes.Group, newTab);
                        modeTabs[3] = newTab;
                    }
                        break;

                case Modes.Shop:
                        if (modeTabs[4] != newTab)
                        {
                            UICustomize.main.showTab(Modes.Shop, newTab);
                            modeTabs[4] = newTab;
                        }
                        break;

                case Modes.Mail:
                        if (modeTabs[5] != newTab)
                        {
                            UICustomize.main.showTab(Modes.Mail, newTab);
                            modeTabs[5] = newTab;
                        }
                        break;

                case Modes.Profile:
                        if (modeTabs[6] != newTab)
                        {
                            UICustomize.main.showTab(Modes.Profile, newTab);
                            modeTabs[6] = newTab;
                        }
                        break;

                case Modes.Ranking:
                        if (modeTabs[7] != newTab)
                        {
                            UICustomize.main.showTab(Modes.Ranking, newTab);
                            modeTabs[7] = newTab;
                        }
                        break;

                case Modes.Option:
                        if (modeTabs[8] != newTab)
                        {
                            UICustomize.main.showTab(Modes.Option, newTab);
                            modeTabs[8] = newTab;
                        }
                        break;
            }
        }
    }

    /// <summary>
    /// Each of the three top-bar groups slides down into place while visible: y runs from 80 to 0
    /// as the curved fade goes 0 to 1, with a fixed x per group (bar 0, info 395, currency -245).
    /// Example: a curve value of 0.5 puts the group at y 40. Fully hidden groups are not
    /// repositioned.
    /// </summary>
    private void menuBarUpdate()
    {
        UIX.groupLobbyMenuBar.update(hudGroup_FadeCurve);
        if (UIX.groupLobbyMenuBar.fade.x > 0f)
        {
            menuAnchoredPositionProcess.x = 0;
            menuAnchoredPositionProcess.y = Mathf.Lerp(80f, 0f, hudGroup_FadeCurve.Evaluate(UIX.groupLobbyMenuBar.fade.x));
            UIX.groupLobbyMenuBar.canvasRect.anchoredPosition = menuAnchoredPositionProcess;
        }

        UIX.groupLobbyMenuBar_Info.update(hudGroup_FadeCurve);
        if (UIX.groupLobbyMenuBar_Info.fade.x > 0f)
        {
            menuAnchoredPositionProcess.x = 395;
            menuAnchoredPositionProcess.y = Mathf.Lerp(80f, 0f, hudGroup_FadeCurve.Evaluate(UIX.groupLobbyMenuBar_Info.fade.x));
            UIX.groupLobbyMenuBar_Info.canvasRect.anchoredPosition = menuAnchoredPositionProcess;
        }

        UIX.groupLobbyMenuBar_Currency.update(hudGroup_FadeCurve);
        if (UIX.groupLobbyMenuBar_Currency.fade.x > 0f)
        {
            menuAnchoredPositionProcess.x = -245;
            menuAnchoredPositionProcess.y = Mathf.Lerp(80f, 0f, hudGroup_FadeCurve.Evaluate(UIX.groupLobbyMenuBar_Currency.fade.x));
            UIX.groupLobbyMenuBar_Currency.canvasRect.anchoredPosition = menuAnchoredPositionProcess;
        }
    }

    /// <summary>
    /// The mail badge shows if any mail is unread, while the text shows the total mail count, not
    /// the unread count. The current character is dereferenced without a null check, so it must
    /// exist when this runs.
    /// </summary>
    private void menuBarInfoUpdate()
    {
        bool unreadMail = false;
        for (int a = 0; a < DataManager.dataAccount.dataMails.Count; a++)
        {
            if (!DataManager.dataAccount.dataMails[a].read)
            {
                unreadMail = true;
                break;
            }
        }
        menuBarNotice[0].SetActive(unreadMail);
        menuBarInfoText[0].text = DataManager.dataAccount.dataMails.Count.ToString();

        menuBarNotice[1].SetActive(false);
        // Slot 1 shows the active quest figure from getActiveQuest, with its badge always hidden;
        // slot 2's text is cleared.
        menuBarInfoText[1].text = DataManager.dataAccount.getCurrentCharacter().getActiveQuest().ToString();

        menuBarInfoText[2].text = string.Empty;
    }

    /// <summary>
    /// The lobby menu rises from y -100 to 100 as the curved fade goes 0 to 1.
    /// </summary>
    private void menuLobbyUpdate()
    {
        UIX.groupLobbyMenu.update(hudGroup_FadeCurve);
        if (UIX.groupLobbyMenu.fade.x > 0f)
        {
            menuAnchoredPositionProcess.x = 0;
            menuAnchoredPositionProcess.y = Mathf.Lerp(-100f, 100f, hudGroup_FadeCurve.Evaluate(UIX.groupLobbyMenu.fade.x));
            UIX.groupLobbyMenu.canvasRect.anchoredPosition = menuAnchoredPositionProcess;
        }
    }
    #endregion

#region Character Input
    /// <summary>
    /// Called while a move control is held. The target x lies 1.2 units times scrollDirection from
    /// the character's current x; at x 3 with direction -1 the target is 1.8.
    /// </summary>
    public void characterInputMove(float scrollDirection)
    {
        characterInputMoving = true;
        ChaDirector.main.recMove(scrollDirection, true, ChaDirector.main.thisTransform.position.x + (scrollDirection * 1.2f), 0f);
    }

    /// <summary>
    /// Stops the character where it stands and re-enables camera zoom.
    /// </summary>
    public void characterInputStop()
    {
        characterInputMoving = false;
        ChaDirector.main.recMoveStop(ChaDirector.main.thisTransform.position.x, 0f);
    }

    /// <summary>
    /// The control group narrows from 1720 to 1280 wide as it fades in.
    /// </summary>
    private void characterInputUpdate()
    {
        UIX.groupLobbyCharacterControl.update(hudGroup_FadeCurve);
        if (UIX.groupLobbyCharacterControl.fade.x > 0f)
        {
            UIX.groupLobbyCharacterControl.canvasRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(1720f, 1280f, hudGroup_FadeCurve.Evaluate(UIX.groupLobbyCharacterControl.fade.x)));
        }
    }

    /// <summary>
    /// Vertical drag speed changes the shared zoom rate, clamped to 0..1. Example: sensitivity 2
    /// gives factor 0.2, so a screen velocity of 0.5 adds 0.1.
    /// </summary>
    private void lobbyCameraControl()
    {
        lobbyCameraInput.Update();
        if (lobbyCameraInput.phase == InputTouchTracker.Phase.Move && !characterInputMoving)
        {
            CameraControl.camZoomRate += lobbyCameraInput.screenVelocity.y * (lobbyCameraInput_Sensitive * 0.1f);
            CameraControl.camZoomRate = Mathf.Clamp01(CameraControl.camZoomRate);
        }
    }
#endregion

#region Battle Control
    /// <summary>
    /// On: the mission camera gets depth 20 so it draws over the scene, and the main camera's
    /// culling mask 0 makes it render nothing. Off: depth 0 and mask -1, which renders all layers
    /// again.
    /// </summary>
    private void battleCameraToggle(bool state)
    {
        if(state)
        {
            missionCamera.depth = 20f;
            if (CameraControl.main != null) CameraControl.main.thisCamera.cullingMask = 0;
        }
        else
        {
            missionCamera.depth = 0f;
            if (CameraControl.main != null) CameraControl.main.thisCamera.cullingMask = -1;
        }
    }

    /// <summary>
    /// Fills the battle-prep panel from the current character and does nothing without one. The
    /// particle is stopped and cleared so a leftover effect from a previous boost does not show.
    /// </summary>
    private void battleDataInitialize()
    {
        DataStateCharacter data = DataManager.dataAccount.getCurrentCharacter();
        if(data != null)
        {
            BattleDataParticles[0].Stop();
            BattleDataParticles[0].Clear();

            // Continue Button
            if(data.saveBattleAvailable())
            {
                BattleDataObjects[0].SetActive(true);
                BattleDataObjects[1].SetActive(true);
                BattleDataTexts[0].color = Color.white;
            }
            else
            {
                BattleDataObjects[0].SetActive(false);
                BattleDataObjects[1].SetActive(false);
                BattleDataTexts[0].color = Color.gray;
            }

            // Class Image
            BattleDataObjects[2].SetActive(false);
            BattleDataObjects[3].SetActive(false);
            BattleDataObjects[4].SetActive(false);
            switch (data.classType)
            {
                case DataBaseCharacter.types.Swordsman:
                    BattleDataObjects[2].SetActive(true);
                    break;
                case DataBaseCharacter.types.Archer:
                    BattleDataObjects[3].SetActive(true);
                    break;
                case DataBaseCharacter.types.Magician:
                    BattleDataObjects[4].SetActive(true);
                    break;
            }

            // Information
            DataStateBattle.Parameter data2 = data.dataBattle.getParameter();
            BattleDataTexts[1].text = data2.Wave.ToString();
            // Time is in milliseconds and is shown as minutes:seconds:hundredths, with whole hours
            // dropped. Example: 125500 ms gives 125.5 s, floor 125, second 5, minute (125 - 5) /
            // 60 = 2, hundredths 12550 % 100 = 50, so "02:05:50".
            float timeprocess = (float)data2.Time * 0.001f;
            int timeFloor = Mathf.FloorToInt(timeprocess);
            int second = timeFloor % 60;
            int minute = ((timeFloor % 3600) - second) / 60;
            BattleDataTexts[2].text = string.Format("{0:00}:{1:00}:{2:00}", minute, second, Mathf.FloorToInt(((float)timeprocess * 100)) % 100);
            BattleDataTexts[3].text = data2.Score.ToString();

            // ADS Display
            battleUpdateBoostStatusUI(false);
        }
    }

    private void battleUpdate()
    {
        UIX.groupLobbyBattle.update(hudGroup_FadeCurve);

        // Killer Hotkey
        if (Input.GetKeyDown(KeyCode.N))
        {
            NetworkManager.main.reqADSBoost(DataManager.dataAccount.chaPlayingSlot, 1);
        }
        else if (Input.GetKeyDown(KeyCode.M))
        {
            NetworkManager.main.reqADSBoost(DataManager.dataAccount.chaPlayingSlot, 0);
        }
    }

    /// <summary>
    /// Plays a rewarded ad only when no boost is active. The overlay is opened under task 1 first,
    /// and each of the three callbacks, named by string on this component, closes task 1.
    /// </summary>
    public void battleDataViewADS()
    {
        DataStateCharacter data = DataManager.dataAccount.getCurrentCharacter();
        if (data.boostState == 1)
        {
        }
        else
        {
            connectStart(1);
            AdsManager.main.unityAds_Show("rewardedVideo", this, "battleBoost_ADSComplete", "battleBoost_ADSSkip", "battleBoost_ADSFail");
        }
    }

    /// <summary>
    /// The ad finished, so a boost is requested for the playing slot with argument 1.
    /// </summary>
    private void battleBoost_ADSComplete()
    {
        connectEnd(1);
        NetworkManager.main.reqADSBoost(DataManager.dataAccount.chaPlayingSlot, 1);
    }

    /// <summary>
    /// Skipping closes the overlay and only shows a notice; no boost is requested.
    /// </summary>
    private void battleBoost_ADSSkip()
    {
        connectEnd(1);
        UINotice.Open(UICustomize.main.canvas, "NOTICE", "You skipped ADS.", this, new bool[3] { true, false, false }, new string[3] { "OK", string.Empty, string.Empty }, new string[3] { string.Empty, string.Empty, string.Empty }, new System.Object[3] { null, null, null });
    }

    private void battleBoost_ADSFail()
    {
        connectEnd(1);
        UINotice.Open(UICustomize.main.canvas, "NOTICE", "Unable to retrieve ADS. Please retry at a later time.", this, new bool[3] { true, false, false }, new string[3] { "OK", string.Empty, string.Empty }, new string[3] { string.Empty, string.Empty, string.Empty }, new System.Object[3] { null, null, null });
    }

    /// <summary>
    /// boostState 1 means a boost is active: the lock (object 5) hides and object 6 or 7 shows for
    /// level 1 or 2. The HP text is 10 * level + 5 percent and the time text is 10 * level seconds,
    /// so level 1 shows 15% and 10 s and level 2 shows 25% and 20 s. boostIndex must be 0 to 2,
    /// because it indexes battleBoostLevel, objects 8 to 10 and images 0 to 2.
    /// </summary>
    public void battleUpdateBoostStatusUI(bool displayEfx)
    {
        // ADS lock or unlock
        DataStateCharacter data = DataManager.dataAccount.getCurrentCharacter();
        if (data != null)
        {
            if (data.boostState == 1)
            {
                BattleDataObjects[5].SetActive(false);
                BattleDataObjects[6].SetActive(battleBoostLevel[data.boostIndex] == 1);
                BattleDataObjects[7].SetActive(battleBoostLevel[data.boostIndex] == 2);
                BattleDataTexts[4].text = "Active Boost! Level " + battleBoostLevel[data.boostIndex];
            }
            else
            {
                BattleDataObjects[5].SetActive(true);
                BattleDataObjects[6].SetActive(false);
                BattleDataObjects[7].SetActive(false);
                BattleDataTexts[4].text = "View ADS to get following boost";
            }

            BattleDataTexts[5].text = "3 Free Continue Credit";
            BattleDataTexts[6].text = "HP is increased by " + ((10 * battleBoostLevel[data.boostIndex]) + 5) + "%";
            BattleDataTexts[7].text = "Increase limited time allowed\nfor each wave by " + (10 * battleBoostLevel[data.boostIndex]) + " seconds.";

            // Boost selector
            BattleDataObjects[8].SetActive(false);
            BattleDataObjects[9].SetActive(false);
            BattleDataObjects[10].SetActive(false);
            BattleDataObjects[8 + data.boostIndex].SetActive(true);
            // The three selector images are dimmed to grey and the chosen one is set black.
            BattleDataImages[0].color = new Color(0.25f, 0.25f, 0.25f, 1);
            BattleDataImages[1].color = new Color(0.25f, 0.25f, 0.25f, 1);
            BattleDataImages[2].color = new Color(0.25f, 0.25f, 0.25f, 1);
            BattleDataImages[data.boostIndex].color = Color.black;
        }

        // Particle
        if (displayEfx) BattleDataParticles[0].Play();
    }
#endregion

#region Stage Mercenary Select
    /// <summary>
    /// Builds the horizontal mercenary list. Entry 0 reuses the template object and the others are
    /// clones, each placed at x = index * 360 + 50, and the content is made count * 360 + 100 wide.
    /// Example with 3 mercenaries: x 50, 410, 770 and width 1180. It also activates the preview
    /// camera with a dark background ahead of missionMercenaryCreateList_GetAvatarImage.
    /// </summary>
    public void missionMercenaryCreateList()
    {
        missionMercList_UICollectors = new UIElementCollector[DataManager.mercenaryList.Length];
        GameObject noticeObj;
        RectTransform[] contentRect = new RectTransform[DataManager.mercenaryList.Length];
        avpCamera.gameObject.SetActive(true);

        int[] flags = new int[DataManager.mercenaryList.Length];
        avpCamera.backgroundColor = new Color(32f / 256f, 32f / 256f, 36f / 256f, 1);

        for (int a = 0; a < DataManager.mercenaryList.Length; a++)
        {
            if (a == 0) noticeObj = missionMercList_UICollector.gameObject;
            else noticeObj = Instantiate(missionMercList_UICollector.gameObject);
            noticeObj.name = "List" + a;
            noticeObj.transform.SetParent(missionMercList_ContentRect.transform);
            noticeObj.transform.SetSiblingIndex(a);

            missionMercList_UICollectors[a] = noticeObj.GetComponent<UIElementCollector>();
            missionMercList_UICollectors[a].uiRectTransform.localScale = Vector3.one;
            missionMercList_UICollectors[a].uiRectTransform.anchoredPosition = new Vector2((float)a * 360f + 50f, 0);
            contentRect[a] = missionMercList_UICollectors[a].uiRectTransform;

            // The button carries its list index as its value; listeners are removed first so a
            // reused object never has missionMercenarySelect attached twice.
            missionMercList_UICollectors[a].uiButtonEvent[0].value = a;
            missionMercList_UICollectors[a].uiButtonEvent[0]._pointerUpEvent.RemoveAllListeners();
            missionMercList_UICollectors[a].uiButtonEvent[0]._pointerUpEvent.AddListener(missionMercenarySelect);
            missionMercList_UICollectors[a].uiImage[0].color = missionMercList_BorderColor[0];
            missionMercList_UICollectors[a].uiImage[1].color = Color.white;
            missionMercList_UICollectors[a].uiText[0].text = DataManager.mercenaryList[a].Name;
            missionMercList_UICollectors[a].uiText[1].text = DataManager.mercenaryList[a].lv.ToString();
            if (DataManager.mercenaryList[a].mercSkillActiveSet > -1)
            {
                // Skill set ids divided by 10000 give the icon id, so an id of 120003 selects icon
                // 12; -1 means no skill and shows the empty sprite.
                missionMercList_UICollectors[a].uiText[2].text = DataManager.mercenaryList[a].GetSkillLevel(DataManager.mercenaryList[a].mercSkillActiveSet).ToString();
                missionMercList_UICollectors[a].uiImage[2].sprite = ClientManager.getSkillIcon(DataManager.mercenaryList[a].mercSkillActiveSet / 10000);
            }
            else
            {
                missionMercList_UICollectors[a].uiText[2].text = string.Empty;
                missionMercList_UICollectors[a].uiImage[2].sprite = UICustomize.main.spriteEmpty;
            }
            if(DataManager.mercenaryList[a].mercSkillPassiveSet > -1)
            {
                missionMercList_UICollectors[a].uiText[3].text = DataManager.mercenaryList[a].GetSkillLevel(DataManager.mercenaryList[a].mercSkillPassiveSet).ToString();
                missionMercList_UICollectors[a].uiImage[3].sprite = ClientManager.getSkillIcon(DataManager.mercenaryList[a].mercSkillPassiveSet / 10000);
            }
            else
            {
                missionMercList_UICollectors[a].uiText[3].text = string.Empty;
                missionMercList_UICollectors[a].uiImage[3].sprite = UICustomize.main.spriteEmpty;
            }
            missionMercList_UICollectors[a].uiImage[4].color = missionMercList_IconStateColor[0];
            missionMercList_UICollectors[a].uiImage[5].color = missionMercList_IconStateColor[0];
        }
        missionMercList_ScrollArea.elementRects = contentRect;
        missionMercList_ContentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (float)DataManager.mercenaryList.Length * 360f + 100f);

        // info Text Translation
        missionMercInfoText.text = ClientManager.loadLocalize("UI").getText("merc_select>info");
    }

    /// <summary>
    /// For each mercenary: show the preview character whose class matches, dress it in the three
    /// base equipment slots (stripping slot values of -1), turn it to face the camera, and wait
    /// until chaCustom.mrpQueue is empty. Only then does it point the camera at that mercenary's
    /// texture and render once. The match relies on class values 100, 200 and 300, and the list
    /// must not exceed the 10 static texture slots.
    /// </summary>
    public IEnumerator missionMercenaryCreateList_GetAvatarImage()
    {
        ChaDirector cha = null;
        for (int a = 0; a < DataManager.mercenaryList.Length; a++)
        {

            for (int b = 0; b < 3; b++)
            {
                bool matching = (int)DataManager.mercenaryList[a].classType == ((b + 1) * 100);
                avpCharacter[b].gameObject.SetActive(matching); // Matching class character visible
                if (matching) cha = avpCharacter[b];
            }

            // The idle pose is set and a frame allowed to pass before equipment changes are
            // queued.
            cha.chaAnimation.playCostumeIdleMercenary();
            yield return new WaitForEndOfFrame();

            for (int c = 0; c < 3; c++)
            {
                if (DataManager.mercenaryList[a].equipmentSetBase[c] > -1)
                {
                    cha.recEquip(DataManager.mercenaryList[a].equipmentSetBase[c], c);
                }
                else
                {
                    cha.recStrip(c);
                }
            }

            cha.transform.localRotation = Quaternion.Euler(0, 180, 0);
            cha.chaAnimation.transform.localRotation = Quaternion.identity;

            yield return new WaitForEndOfFrame();
            while (cha.chaCustom.mrpQueue.Count > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            // One more frame after the queue drains, before the render.
            yield return new WaitForEndOfFrame();

            // mercGetImage deactivates the camera object, so Render is called explicitly to draw
            // this single frame into the texture.
            missionMercList_UICollectors[a].uiRawImage[0].texture = mercGetImage(a);
            missionMercList_UICollectors[a].uiRawImage[0].color = Color.white;
            avpCamera.Render();
        }
        // The camera target is cleared and all three preview characters are hidden, leaving the
        // rig idle for the inspect panel.
        avpCamera.gameObject.SetActive(false);
        mercImageClear();

        // Avatar Preview OFF
        for (int b = 0; b < 3; b++)
        {
            avpCharacter[b].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Button callback with the entry's list index as an object. It highlights that entry, resets
    /// all others, and fills the info text from the Skill localization. Keys use the skill group
    /// id, set id / 10000, padded to six digits: 120003 gives "000012&gt;name" and
    /// "000012&gt;info". Active skills are shown in red and passive skills in blue, and the confirm
    /// button appears only here.
    /// </summary>
    public void missionMercenarySelect(object index)
    {
        mercenarySelect_SelectedIndex = (int)index;

        for (int a = 0; a < missionMercList_UICollectors.Length; a++)
        {
            if (a == mercenarySelect_SelectedIndex)
            {
                missionMercList_UICollectors[a].uiImage[0].color = missionMercList_BorderColor[1];
                missionMercList_UICollectors[a].uiImage[1].color = missionMercList_BorderColor[1];
            }
            else
            {
                missionMercList_UICollectors[a].uiImage[0].color = missionMercList_BorderColor[0];
                missionMercList_UICollectors[a].uiImage[1].color = Color.white;
            }
        }

        LocalizeManager local = ClientManager.loadLocalize("UI");
        LocalizeManager localSkill = ClientManager.loadLocalize("Skill");
        string txt1 = string.Empty;
        string txt2 = string.Empty;
        if (DataManager.mercenaryList[mercenarySelect_SelectedIndex].mercSkillActiveSet > -1)
        {
            txt1 = localSkill.getText(string.Format("{0:000000}>name", DataManager.mercenaryList[mercenarySelect_SelectedIndex].mercSkillActiveSet / 10000)) + ": " + localSkill.getText(string.Format("{0:000000}>info", DataManager.mercenaryList[mercenarySelect_SelectedIndex].mercSkillActiveSet / 10000));
        }
        if(DataManager.mercenaryList[mercenarySelect_SelectedIndex].mercSkillPassiveSet > -1)
        {
            txt2 = localSkill.getText(string.Format("{0:000000}>name", DataManager.mercenaryList[mercenarySelect_SelectedIndex].mercSkillPassiveSet / 10000)) + ": " + localSkill.getText(string.Format("{0:000000}>info", DataManager.mercenaryList[mercenarySelect_SelectedIndex].mercSkillPassiveSet / 10000));
        }
        missionMercInfoText.text = "<color=#ff4068ff>" + txt1 + "</color>" + "\n" + "<color=#63a3ffff>" + txt2 + "</color>";
        mercenarySelectButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// mode 0 is a normal start and 1 a continue; a continue with no saved battle does nothing. The
    /// chosen mode is stored in DataManager.battleLoadSaveFlag. Every entry's selection is reset
    /// and the confirm button hidden, so the panel always opens with nothing chosen. The list must
    /// already have been built.
    /// </summary>
    public void mercenarySelect(int mode)         // Normal = 0 , Continue = 1
    {
        if (mode == 1)
        {
            if (!DataManager.dataAccount.getCurrentCharacter().saveBattleAvailable())
            {
                return;
            }
            DataManager.battleLoadSaveFlag = true;
        }
        else
        {
            DataManager.battleLoadSaveFlag = false;
        }
        UISound.Play(UISound.Clips.MenuButton);

        mercenarySelect_SelectedIndex = -1;
        mercenarySelectButton.gameObject.SetActive(false);

        for (int a = 0; a < missionMercList_UICollectors.Length; a++)
        {
            missionMercList_UICollectors[a].uiImage[0].color = missionMercList_BorderColor[0];
            missionMercList_UICollectors[a].uiImage[1].color = Color.white;
        }

        UIX.groupLobbyMercenarySelect.toggle(true);
    }

    /// <summary>
    /// While the selector is visible, the scroll arrows bob 12 units either way using a sine at 8.4
    /// rad/s mapped to 0..1. The left arrow shows once the content has scrolled left past -50. The
    /// right arrow shows until the content's right edge reaches a 1230-wide view. Example: a
    /// 1180-wide list has threshold 50, so at position 0 the right arrow is parked off-screen at
    /// 1000.
    /// </summary>
    private void mercenaryUpdate()
    {
        UIX.groupLobbyMercenarySelect.update(mercenarySelectCurve);

        if (UIX.groupLobbyMercenarySelect.fade.x > 0f)
        {
            float sin = (Mathf.Sin(Time.time * 8.4f) + 1f) * 0.5f;

            if (missionMercList_ContentRect.anchoredPosition.x < -50f)
            {
                missionMercScrollArrowRect[0].anchoredPosition = new Vector2(MathX.Lerp(-12, 12, sin), 0f);
            }
            else
            {
                missionMercScrollArrowRect[0].anchoredPosition = new Vector2(-1000, 0f);
            }

            if (missionMercList_ContentRect.anchoredPosition.x > -(missionMercList_ContentRect.sizeDelta.x - 1230f))
            {
                missionMercScrollArrowRect[1].anchoredPosition = new Vector2(MathX.Lerp(12, -12, sin), 0f);
            }
            else
            {
                missionMercScrollArrowRect[1].anchoredPosition = new Vector2(1000, 0f);
            }
        }
    }

    public void mercenarySelectClose()
    {
        UIX.groupLobbyMercenarySelect.toggle(false);
    }

    /// <summary>
    /// Valid only after missionMercenarySelect has set an index, which is also what reveals this
    /// button.
    /// </summary>
    public void mercenarySelectConfirm()
    {
        DataManager.mercenary = DataManager.mercenaryList[mercenarySelect_SelectedIndex];
        ClientManager.main.stageEnter(4);
    }
#endregion

#region Quest Complete Information
    /// <summary>
    /// Shows one quest-complete banner with the quest's name and param[3] for 2.8 s, lets it fade
    /// for 0.5 s, then plays the beru sound and waits another 0.5 s, about 3.8 s in all.
    /// questInfoUpdate waits on this before taking the next notice.
    /// </summary>
    public IEnumerator questInfoProcess(DataStateQuest quest)
    {
        questInfoText[0].text = string.Format("Quest <color=#ffffffff>{0}</color> Complete!", quest.getNameContent());
        questInfoText[1].text = quest.param[3].ToString();
        questInfoGroupControl.toggle(true);

        UISound.Play(UISound.Clips.QuestComplete);
        yield return new WaitForSeconds(2.8f);
        questInfoGroupControl.toggle(false);
        yield return new WaitForSeconds(0.5f);

        UISound.Play(UISound.Clips.GetBeru);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Endless loop: every 2 seconds it drains DataManager.questCompleteNotices, playing the
    /// banners one after another. The current character is read for each notice without a null
    /// check.
    /// </summary>
    public IEnumerator questInfoUpdate()
    {
        while(true)
        {
            yield return new WaitForSeconds(2f);
            while(DataManager.questCompleteNotices.Count > 0)
            {
                DataStateCharacter character = DataManager.dataAccount.getCurrentCharacter();
                // A notice is removed only after its banner finishes, so notices play strictly one
                // at a time in arrival order. A notice whose id does not index the current
                // character's quests is dropped without a banner.
                if(DataManager.questCompleteNotices[0].id < character.dataQuests.Count)
                {
                    yield return StartCoroutine(questInfoProcess(character.dataQuests[DataManager.questCompleteNotices[0].id]));
                    DataManager.questCompleteNotices.RemoveAt(0);
                }
                else
                {
                    DataManager.questCompleteNotices.RemoveAt(0);
                }
            }
        }
    }
#endregion

#region Avatar Preview Ultility
    /// <summary>
    /// Returns the render texture for one mercenary index, building it the first time: 512x512 with
    /// a 16-bit depth buffer, bilinear, clamped, no mips, 2x MSAA. Slots are static and limited to
    /// 10, and OnDestroy releases them. The preview camera is switched off and aimed at the
    /// texture, so the caller must call Render itself.
    /// </summary>
    public RenderTexture mercGetImage(int index)
    {
        if(avpCamera.gameObject.activeSelf) avpCamera.gameObject.SetActive(false);

        if (!mercRTTInitialized[index])
        {
            mercImages[index] = new RenderTexture(512, 512, 16);
            mercImages[index].name = "MercenaryAvatar" + index;
            mercImages[index].anisoLevel = 0;
            mercImages[index].filterMode = FilterMode.Bilinear;
            mercImages[index].wrapMode = TextureWrapMode.Clamp;
            mercImages[index].generateMips = false;
            mercImages[index].mipMapBias = 0.25f;
            mercImages[index].antiAliasing = 2;

            mercRTTInitialized[index] = true;
        }
        avpCamera.targetTexture = mercImages[index];
        avpCamera.rect = new Rect(0f, 0f, 1f, 1f);

        mercImages[index].Create();
        return mercImages[index];
    }

    /// <summary>
    /// Detaches the camera so later renders no longer write into the last mercenary's texture.
    /// </summary>
    private void mercImageClear()
    {
        avpCamera.targetTexture = null;
    }

    private static bool[] mercRTTInitialized = new bool[10];
    private static RenderTexture[] mercImages = new RenderTexture[10];

    /// <summary>
    /// Same pattern as mercGetImage, with one shared 1024x1024 texture. Create is called only when
    /// the GPU resource is missing, so after inspectClearImage releases it, the next call recreates
    /// it on the same object.
    /// </summary>
    public RenderTexture inspectGetImage()
    {
        if (!inspectRTTInitialized)
        {
            inspectRTT = new RenderTexture(1024, 1024, 16);
            inspectRTT.name = "InspectAvatar";
            inspectRTT.anisoLevel = 0;
            inspectRTT.filterMode = FilterMode.Bilinear;
            inspectRTT.wrapMode = TextureWrapMode.Clamp;
            inspectRTT.generateMips = false;
            inspectRTT.mipMapBias = 0.25f;
            inspectRTT.antiAliasing = 2;

            inspectRTTInitialized = true;
        }

        avpCamera.targetTexture = inspectRTT;
        avpCamera.rect = new Rect(0f, 0f, 1f, 1f);
        if(!inspectRTT.IsCreated())
        {
            inspectRTT.Create();
        }

        return inspectRTT;
    }

    /// <summary>
    /// The camera is detached before Release, so it never renders into a released texture.
    /// </summary>
    public void inspectClearImage()
    {
        if(inspectRTT != null && inspectRTT.IsCreated())
        {
            avpCamera.targetTexture = null;
            inspectRTT.Release();
        }
    }

    private static bool inspectRTTInitialized = false;

    /// <summary>
    /// Builds the preview rig 500 units below the origin: a camera 3.2 units back at height 0.5
    /// with a 36° field of view and a clip range of 1 to 10, kept inactive. It then creates one
    /// costume-stage character per class, yielding a frame after each. Each is parented at the rig
    /// origin and turned 180° to face the camera. The avpCamera field is replaced by the new
    /// camera.
    /// </summary>
    public IEnumerator avpInitialize()
    {
        avpRoot = new GameObject("AvatarPreviewGroup").transform;
        avpRoot.transform.position = new Vector3(0f, -500f, 0f);
        avpRoot.transform.rotation = Quaternion.identity;

        avpCamera = new GameObject("AvatarPreview_Camera").AddComponent<Camera>();
        avpCamera.transform.SetParent(avpRoot);
        avpCamera.transform.localPosition = new Vector3(0f, 0.500f, -3.2f);
        avpCamera.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        avpCamera.depth = -5f;
        avpCamera.fieldOfView = 36f;
        avpCamera.nearClipPlane = 1f;
        avpCamera.farClipPlane = 10f;
        avpCamera.clearFlags = CameraClearFlags.SolidColor;
        avpCamera.backgroundColor = new Color(0f, 0f, 0f, 1f);
        avpCamera.useOcclusionCulling = false;
        avpCamera.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();

        avpCharacter[0] = ClientManager.main.createNewCharacter(false, ChaDirector.modes.CostumeStage, Pathfinder.main.lobbyAvatarPreview_ChaObject[0], Vector3.zero, -100, "AvatarPreview_Alan", DataBaseCharacter.types.Swordsman, 0, 0, -1, -1, -1);
        yield return new WaitForEndOfFrame();

        avpCharacter[1] = ClientManager.main.createNewCharacter(false, ChaDirector.modes.CostumeStage, Pathfinder.main.lobbyAvatarPreview_ChaObject[1], Vector3.zero, -200, "AvatarPreview_Elona", DataBaseCharacter.types.Archer, 0, 0, -1, -1, -1);
        yield return new WaitForEndOfFrame();

        avpCharacter[2] = ClientManager.main.createNewCharacter(false, ChaDirector.modes.CostumeStage, Pathfinder.main.lobbyAvatarPreview_ChaObject[2], Vector3.zero, -300, "AvatarPreview_Stella", DataBaseCharacter.types.Magician, 0, 0, -1, -1, -1);
        yield return new WaitForEndOfFrame();

        for (int a = 0; a < 3; a++)
        {
            avpCharacter[a].transform.SetParent(avpRoot);
            avpCharacter[a].transform.localPosition = Vector3.zero;
            avpCharacter[a].transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
    }
#endregion

#region UI Information
    /// <summary>
    /// Runs only when chaPlayingSlot is a valid index into the character list. Exp shows as a
    /// floored percentage of the level's requirement: 450 of 1000 shows "45%". The avatar sprite
    /// index is classType / 100 - 1, so classes 100, 200 and 300 give 0, 1 and 2. The gauges are
    /// left to the first infoUpdate.
    /// </summary>
    private void infoInitialize()
    {
        if (DataManager.dataAccount.dataCharacters.Count > DataManager.dataAccount.chaPlayingSlot)
        {
            DataStateCharacter data = DataManager.dataAccount.getCurrentCharacter();
            DataBasePlayer database = DataBase.AccessData<DataBasePlayer>(0);

            textPlayerName.text = data.Name;
            textPlayerLevel.text = data.lv.ToString();
            textPlayerExp.text = Mathf.FloorToInt((((float)data.exp / (float)database.exp[data.lv])) * 100) + "%";
            textPlayerStamina.text = data.stv + "/" + database.GetStaminaMax(data.lv);
            imgPlayer.sprite = avatarSprite[((int)data.classType / 100) - 1];
        }
    }

    /// <summary>
    /// Dirty-checked redraw: each value is written only when it differs from infoLastUpdate. A
    /// level change also recomputes exp and stamina, since both depend on level. Beru and token
    /// update even when there is no current character.
    /// </summary>
    public void infoUpdate()
    {
        DataStateCharacter data = DataManager.dataAccount.getCurrentCharacter();
        if(data != null)
        {
            if(infoLastUpdate[0] != data.lv)
            {
                textPlayerLevel.text = data.lv.ToString();
                infoLastUpdate[0] = data.lv;

                DataBasePlayer database = DataBase.AccessData<DataBasePlayer>(0);
                textPlayerExp.text = Mathf.FloorToInt((((float)data.exp / (float)database.exp[data.lv])) * 100) + "%";
                infoLastUpdate[1] = data.exp;
                // Gauges are 130 wide when full; exp 300 of 1200 gives 32.5. Stamina is clamped to
                // 0..1 because stv can exceed the maximum, while exp is not clamped.
                rectPlayerGauge[0].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (130 * ((float)data.exp / (float)database.exp[data.lv])));

                int maxStamina = database.GetStaminaMax(data.lv);
                textPlayerStamina.text = data.stv + "/" + maxStamina;
                infoLastUpdate[2] = data.stv;
                rectPlayerGauge[1].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (130 * Mathf.Clamp01((float)data.stv / (float)maxStamina)));
            }

            if(infoLastUpdate[1] != data.exp)
            {
                DataBasePlayer database = DataBase.AccessData<DataBasePlayer>(0);
                textPlayerExp.text = Mathf.FloorToInt((((float)data.exp / (float)database.exp[data.lv])) * 100) + "%";
                infoLastUpdate[1] = data.exp;
                rectPlayerGauge[0].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (130 * ((float)data.exp / (float)database.exp[data.lv])));
            }

            if (infoLastUpdate[2] != data.stv)
            {
                DataBasePlayer database = DataBase.AccessData<DataBasePlayer>(0);
                int maxStamina = database.GetStaminaMax(data.lv);
                textPlayerStamina.text = data.stv + "/" + maxStamina;
                infoLastUpdate[2] = data.stv;
                rectPlayerGauge[1].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (130 * Mathf.Clamp01((float)data.stv / (float)maxStamina)));
            }
        }
        
        if (infoLastUpdate[3] != DataManager.dataAccount.beru)
        {
            textPlayerBeru.text = DataManager.dataAccount.beru.ToString();
            infoLastUpdate[3] = DataManager.dataAccount.beru;
        }

        if (infoLastUpdate[4] != DataManager.dataAccount.token)
        {
            textPlayerToken.text = DataManager.dataAccount.token.ToString();
            infoLastUpdate[4] = DataManager.dataAccount.token;
        }

    }
#endregion

#region GuestUnit - Spawner
    /// <summary>
    /// Goes through 15 guest slots, waiting 0.4 s after each, so it takes about 6 s even when slots
    /// are empty. Each non-null guest gets a label cloned from the hidden template at its spawn
    /// point and a character built from its class, hair and base equipment, registered in
    /// ClientManager.guests under its markID. The label shows the unit nickname found by markID
    /// (empty if none matches) above the guest name.
    /// </summary>
    public IEnumerator guestUnitSpawn()
    {
        guestUnitUIList = new UIElementCollector[15];
        guestUnitUI.gameObject.SetActive(false);

        string unitNickName = string.Empty;

        for (int a = 0; a < 15; a++)
        {
            if (DataManager.guestList[a] != null)
            {
                // Spawn Unit
                GameObject labelObj = Instantiate(guestUnitUI.gameObject);
                labelObj.name = "Unit Label " + a;
                labelObj.transform.SetParent(guestUnitCanvas.gameObject.transform);
                labelObj.transform.SetSiblingIndex(a);

                guestUnitUIList[a] = labelObj.GetComponent<UIElementCollector>();
                guestUnitUIList[a].uiRectTransform.anchoredPosition3D = Pathfinder.main.lobbyGuestSpawnPoint[a].getLabelPosition();

                unitNickName = string.Empty;
                for(int b = 0; b < DataManager.unitData.Count; b++)
                {
                    if(DataManager.unitData[b].uniqueID == DataManager.guestList[a].markID)
                    {
                        unitNickName = DataManager.unitData[b].NickName;
                        break;
                    }
                }

                guestUnitUIList[a].uiText[0].text = "<color=#FFFFAAFF><size=26>" + unitNickName + "</size></color>" + "\n" + DataManager.guestList[a].Name;
                // The label's button carries the slot index, which guestUnitSelect uses to index
                // guestList and guestUnitUIList.
                guestUnitUIList[a].uiButtonEvent[0].value = a;
                guestUnitUIList[a].uiButtonEvent[0]._pointerUpEvent.RemoveAllListeners();
                guestUnitUIList[a].uiButtonEvent[0]._pointerUpEvent.AddListener(guestUnitSelect);

                labelObj.SetActive(true);

                // Spawn Character
                ChaDirector guest = ClientManager.main.createNewCharacter(false, ChaDirector.modes.Guest, Pathfinder.main.lobbyGuest_ChaObject[a], Pathfinder.main.lobbyGuestSpawnPoint[a].getChaPosition(), -10, DataManager.guestList[a].Name, DataManager.guestList[a].classType, DataManager.guestList[a].hairStyle, DataManager.guestList[a].hairColor, DataManager.guestList[a].equipmentSetBase[0], DataManager.guestList[a].equipmentSetBase[1], DataManager.guestList[a].equipmentSetBase[2]);
                ClientManager.guests.Add(DataManager.guestList[a].markID, guest);

                guestSpawnFlags[a] = true;
            }

            yield return new WaitForSeconds(0.4f);
        }
    }
#endregion



    #region GuestUnit - Unitlabel
    /// <summary>
    /// Called by a guest label's button. The label pulse and the panel fill run as separate
    /// coroutines, so the pulse plays while the preview is prepared.
    /// </summary>
    public void guestUnitSelect(object selectIndex)
    {
        guestUnitInspectData_SelectIndex = (int)selectIndex;

        StartCoroutine(guestUnitSelectRespondEfx());
        StartCoroutine(guestUnitSelectProcess());
    }

    /// <summary>
    /// Scales the tapped label from 0.004 up to 0.006 and back following sin(x * pi), peaking at x
    /// = 0.5, then sets it exactly to 0.004 once x reaches the target.
    /// </summary>
    public IEnumerator guestUnitSelectRespondEfx()
    {
        guestUnitInspectRespond_Fade.x = 0f;
        guestUnitInspectRespond_Fade.y = 1f;

        while (guestUnitInspectRespond_Fade.x < guestUnitInspectRespond_Fade.y)
        {
            guestUnitInspectRespond_Fade = MathX.Fade01(guestUnitInspectRespond_Fade, 4.6f);
            guestUnitUIList[guestUnitInspectData_SelectIndex].uiRectTransform.localScale = VectorX.LerpV3(Vector3.one * 0.004f, Vector3.one * 0.006f, Mathf.Sin(guestUnitInspectRespond_Fade.x * 3.1415927f));

            yield return new WaitForEndOfFrame();
            if (guestUnitInspectRespond_Fade.x >= guestUnitInspectRespond_Fade.y)
            {
                guestUnitUIList[guestUnitInspectData_SelectIndex].uiRectTransform.localScale = Vector3.one * 0.004f;
            }
        }
    }

    /// <summary>
    /// Fills the inspect panel for the selected guest, prepares the preview character, renders it
    /// into the inspect texture, then opens the panel. Slots with skill id -1 hide their icon and
    /// level: two active slots use images 0 to 1 and texts 5 to 6, three passive slots use images 2
    /// to 4 and texts 7 to 9. The class icon index is classType / 100 - 1.
    /// </summary>
    public IEnumerator guestUnitSelectProcess()
    {
        DataStateCharacter data = DataManager.guestList[guestUnitInspectData_SelectIndex];

        // Adjust Info
        string unitNickName = string.Empty;
        for (int b = 0; b < DataManager.unitData.Count; b++)
        {
            if (DataManager.unitData[b].uniqueID == data.markID)
            {
                unitNickName = DataManager.unitData[b].NickName;
                break;
            }
        }
        guestUnitInspectTexts[0].text = unitNickName;
        guestUnitInspectTexts[1].text = data.Name;
        guestUnitInspectTexts[2].text = data.classType.ToString();
        guestUnitInspectTexts[3].text = data.lv.ToString();
        guestUnitInspectTexts[4].text = "-";

        // Active Skills
        for (int a = 0; a < 2; a++)
        {
            if (data.skillActiveSet[a] != -1)
            {
                guestUnitInspectImages[a].gameObject.SetActive(true);
                guestUnitInspectImages[a].sprite = ClientManager.getSkillIcon(data.skillActiveSet[a] / 10000);
                guestUnitInspectTexts[5 + a].gameObject.SetActive(true);
                guestUnitInspectTexts[5 + a].text = data.GetSkillLevel(data.skillActiveSet[a]).ToString();
            }
            else
            {
                guestUnitInspectImages[a].gameObject.SetActive(false);
                guestUnitInspectTexts[5 + a].gameObject.SetActive(false);
            }
        }

        // Passive Skills
        for (int a = 0; a < 3; a++)
        {
            if (data.skillPassiveSet[a] != -1)
            {
                guestUnitInspectImages[2 + a].gameObject.SetActive(true);
                guestUnitInspectImages[2 + a].sprite = ClientManager.getSkillIcon(data.skillPassiveSet[a] / 10000);
                guestUnitInspectTexts[7 + a].gameObject.SetActive(true);
                guestUnitInspectTexts[7 + a].text = data.GetSkillLevel(data.skillPassiveSet[a]).ToString();
            }
            else
            {
                guestUnitInspectImages[2 + a].gameObject.SetActive(false);
                guestUnitInspectTexts[7 + a].gameObject.SetActive(false);
            }
        }

        // Class Icon
        guestUnitInspectImages[5].sprite = guestUnitInspectClassSprites[((int)data.classType / 100) - 1];

        // Copy Character For Preview
        avpCamera.backgroundColor = new Color(32f / 256f, 32f / 256f, 36f / 256f, 1);
        // Only the preview character for the guest's class stays active; the others are hidden.
        guestUnitInspectCharacter = null;
        for (int a = 0; a < 3; a++)
        {
            bool matching = (int)data.classType == ((a + 1) * 100);
            if (matching)
            {
                if (!avpCharacter[a].gameObject.activeSelf) avpCharacter[a].gameObject.SetActive(true);
                guestUnitInspectCharacter = avpCharacter[a];
            }
            else
            {
                if (avpCharacter[a].gameObject.activeSelf) avpCharacter[a].gameObject.SetActive(false);
            }
        }

        // Costume Idle
        guestUnitInspectCharacter.chaAnimation.playCostumeIdle();
        yield return new WaitForEndOfFrame();

        // Load Equipment
        for (int a = 0; a < 3; a++)
        {
            if (data.equipmentSetBase[a] > -1)
            {
                guestUnitInspectCharacter.recEquip(data.equipmentSetBase[a], a);
            }
            else
            {
                guestUnitInspectCharacter.recStrip(a);
            }
        }

        guestUnitInspectCharacter.transform.localRotation = Quaternion.Euler(0, 180, 0);
        guestUnitInspectCharacter.chaAnimation.transform.localRotation = Quaternion.identity;

        // Avatar Draw
        yield return new WaitForSeconds(0.28f);

        guestUnitInspectAvatar.texture = inspectGetImage();
        guestUnitInspectAvatar.color = Color.white;
        avpCamera.Render();

        yield return new WaitForEndOfFrame();
        // With its object active and a target texture, the camera keeps rendering every frame, so
        // drag rotation in guestUnitInspectUpdate appears live.
        avpCamera.gameObject.SetActive(true);

        // Invite Button Activation
        UICustomize.imageButtonToggle(guestUnitInspectButton[0], DataManager.dataAccount.isGuildLeader());
        UICustomize.imageButtonToggle(guestUnitInspectButton[1], true);

        UIX.groupLobbyUnitInspect.toggle(true);
        // Setting the target to 1 makes guestUnitInspectUpdate slide the panel in.
        guestUnitInspect_Fade.y = 1;
    }

    /// <summary>
    /// The panel slides up from its height plus 100 below to 0 as its fade rises. While shown,
    /// horizontal drags on the left half of the screen spin the preview, scaled to a 1280-wide
    /// reference: 100 px on a 1920-wide screen turns it about 56°. Once fully hidden after a close,
    /// it hides the character, stops the camera and releases the texture, once only.
    /// </summary>
    private void guestUnitInspectUpdate()
    {
        UIX.groupLobbyUnitInspect.update(hudGroup_FadeCurve);
        guestUnitInspect_Fade = MathX.Fade01(guestUnitInspect_Fade, 3.2f);
        guestUnitInspectRect.anchoredPosition = new Vector2(0f, MathX.Lerp(-(guestUnitInspectRect.sizeDelta.y + 100f), 0f, hudGroup_FadeCurve.Evaluate(guestUnitInspect_Fade.x)));

        if (UIX.groupLobbyUnitInspect.fade.x > 0f)
        {
            // Camera Movement
            guestUnitInspectCameraInputRect.width = Screen.width * 0.5f;
            guestUnitInspectCameraInputRect.height = Screen.height;
            guestUnitInspectCameraInput.Update(guestUnitInspectCameraInputRect);
            if (guestUnitInspectCameraInput.phase == InputTouchTracker.Phase.Move)
            {
                guestUnitInspectCharacter.chaAnimation.transform.localRotation *= Quaternion.Euler(0, -guestUnitInspectCameraInput.deltaPosition.x * (1280f / Screen.width) * 0.84f, 0);
            }
        }
        else if (guestUnitInspectCheckout)
        {
            guestUnitInspectCharacter.gameObject.SetActive(false);
            avpCamera.gameObject.SetActive(false);
            inspectClearImage();

            guestUnitInspectCheckout = false;
        }
    }

    /// <summary>
    /// The index is cleared at once, while cleanup waits for the fade-out through
    /// guestUnitInspectCheckout.
    /// </summary>
    public void guestUnitInspectClose()
    {
        UIX.groupLobbyUnitInspect.toggle(false);
        guestUnitInspect_Fade.y = 0f;

        guestUnitInspectData_SelectIndex = -1;
        guestUnitInspectCheckout = true;
    }

    /// <summary>
    /// Guest accounts are stopped by ChkAccountVerifiedUnlockFeature. inviteMode 0 sends a guild
    /// invite and 1 a friend request to the selected guest's markID. The confirmation notice opens
    /// right after the request call, without waiting for a reply, and the matching button is
    /// disabled.
    /// </summary>
    public void guestUnitInspectInvite(int inviteMode)
    {
        if (UILobby.ChkAccountVerifiedUnlockFeature(this))
        {
            DataStateCharacter data = DataManager.guestList[guestUnitInspectData_SelectIndex];

            // Adjust Info
            string unitNickName = string.Empty;
            for (int b = 0; b < DataManager.unitData.Count; b++)
            {
                if (DataManager.unitData[b].uniqueID == data.markID)
                {
                    unitNickName = DataManager.unitData[b].NickName;
                    break;
                }
            }

            if (inviteMode == 0)
            {
                Debug.Log("Invite Mode = " + inviteMode + ", ID = " + data.markID + ", Nickname = " + unitNickName);
                NetworkManager.main.reqGuildInvite(data.markID.ToString());
                UINotice.Open(UICustomize.main.canvas, "Guild Invitation", "Your guild invitation has been sent successfully.", this, new bool[3] { true, false, false }, new string[3] { "OK", string.Empty, string.Empty }, new string[3] { string.Empty, string.Empty, string.Empty }, new System.Object[3] { null, null, null });
                UICustomize.imageButtonToggle(guestUnitInspectButton[0], false);
            }
            else if (inviteMode == 1)
            {
                Debug.Log("Invite Mode = " + inviteMode + ", ID = " + data.markID + ", Nickname = " + unitNickName);
                NetworkManager.main.reqFriendRequest(data.markID.ToString());
                UINotice.Open(UICustomize.main.canvas, "Friend Request", "Your friend request has been sent successfully.", this, new bool[3] { true, false, false }, new string[3] { "OK", string.Empty, string.Empty }, new string[3] { string.Empty, string.Empty, string.Empty }, new System.Object[3] { null, null, null });
                UICustomize.imageButtonToggle(guestUnitInspectButton[1], false);
            }
        }
    }
#endregion

    /// <summary>
    /// Static, so other screens can use it. Returns false for a Guest account, showing a notice on
    /// UICustomize's canvas or else on UIPlay's, and no notice if neither exists. Any other account
    /// type returns true.
    /// </summary>
    public static bool ChkAccountVerifiedUnlockFeature(Component callbackComponent)
    {
        if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Guest)
        {
            if (UICustomize.main != null)
            {
                UINotice.Open(UICustomize.main.canvas, "Notice", "Unable to use feature as Guest Account" + "\n" + "Please verify your account first.", callbackComponent, new bool[3] { true, false, false }, new string[3] { "OK", string.Empty, string.Empty }, new string[3] { string.Empty, string.Empty, string.Empty }, new System.Object[3] { null, null, null });
            }
            else if (UIPlay.main != null)
            {
                UINotice.Open(UIPlay.main.mainCanvas, "Notice", "Unable to use feature as Guest Account" + "\n" + "Please verify your account first.", callbackComponent, new bool[3] { true, false, false }, new string[3] { "OK", string.Empty, string.Empty }, new string[3] { string.Empty, string.Empty, string.Empty }, new System.Object[3] { null, null, null });
            }

            return false;
        }
        return true;
    }

    /// <summary>
    /// The input block appears at once. The spinner group is reset, and connectUpdate fades it in
    /// only after 1.2 s, so quick tasks never show it. A second call replaces the owning task id.
    /// </summary>
    public void connectStart(int taskID)
    {
        hudConnectingTaskID = taskID;
        hudConnectingControl.reset();
        hudConnectingStartTime = Time.time;
        hudConnectingEnabled = true;
        hudConnectingBlock.SetActive(true);
    }

    /// <summary>
    /// Closes the overlay whatever task owns it.
    /// </summary>
    public void connectEnd()
    {
        connectEnd(-1);
    }
    /// <summary>
    /// A specific id closes the overlay only if it still owns it, so a late callback from an older
    /// task cannot close a newer task's overlay.
    /// </summary>
    public void connectEnd(int taskID)
    {
        if (taskID == -1)
        {
            hudConnectingTaskID = -1;
            hudConnectingEnabled = false;
            hudConnectingControl.toggle(false);
            hudConnectingBlock.SetActive(false);
        }
        else
        {
            if (hudConnectingTaskID == taskID)
            {
                hudConnectingTaskID = -1;
                hudConnectingEnabled = false;
                hudConnectingControl.toggle(false);
                hudConnectingBlock.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Example: started at time 10, the spinner appears after 11.2 and the overlay is forced closed
    /// after 22. The group keeps updating after that, so its fade-out finishes.
    /// </summary>
    private void connectUpdate()
    {
        if (hudConnectingEnabled)
        {
            // Timeout
            if (Time.time > hudConnectingStartTime + 1.2f && hudConnectingControl.enabled == false)
            {
                hudConnectingControl.toggle(true);
            }
            if (Time.time > hudConnectingStartTime + hudConnectingTimeout)
            {
                connectEnd(-1);
            }
        }
        hudConnectingControl.update(hudGroup_FadeCurve, 6.4f);
    }

    public void openTutorial()
    {
        Application.OpenURL("https://www.youtube.com/watch?v=lFGrY8ACKcs&feature=youtu.be&loop=1&rel=0&vq=large");
    }

    /// <summary>
    /// Detaches the preview camera, then releases every created static texture. The texture objects
    /// and their flags stay in the static arrays, so a later lobby reuses them: mercGetImage calls
    /// Create again, and inspectGetImage calls it when IsCreated is false.
    /// </summary>
    void OnDestroy()
    {
        if (avpCamera != null)
        {
            avpCamera.targetTexture = null;
        }
        for (int i = 0; i < 10; i++)
        {
            if (mercImages[i] != null && mercImages[i].IsCreated())
            {
                mercImages[i].Release();
            }
        }
        if (inspectRTT != null && inspectRTT.IsCreated())
        {
            inspectRTT.Release();
        }
    }


    public static void localizeInitialization()
    {
        LocalizeManager local = ClientManager.loadLocalize("UI");
    }
}
