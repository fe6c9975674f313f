/*
 * Builds the lobby customization menus from scene references assigned in the inspector, and runs
 * two pooled, scrolling lists: an inventory grid and a one-column account list. Each list has an
 * Initialize method, which stores the layout, sizes the scroll content to fit every entry and
 * hides the pooled row objects under the new content rect. It then sets the list's ready flag and
 * calls the matching Update method. Update draws only the rows that overlap the viewport. It takes
 * row objects from a queue, creating one from the template when the queue is empty, and returns
 * off-screen rows to that queue. Update does nothing until Initialize has run, and nothing while
 * the scroll area is inactive. The Select and Deselect helpers switch the highlight image on the
 * rows that are currently drawn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public partial class UICustomize : MonoBehaviour {
	public static UICustomize main;

	public Canvas canvas;
	public GameObject backgroundObject;

	public Sprite spriteEmpty;
	public UIElementCollector uiInventorySlotTemplate;
	/// <summary>
	/// Layout settings for the inventory grid, plus its ready flag, selected index and the map from
	/// data index to the slot object shown for it; Initialize replaces it with a new instance.
	/// </summary>
	private UIInventoryData uiInventoryData = new UIInventoryData();
	/// <summary>
	/// Inactive inventory slot objects ready for reuse; it only grows, by instantiating the
	/// template when a visible slot is needed and the queue is empty.
	/// </summary>
	private Queue<UIElementCollector> uiInventorySlotQueue = new Queue<UIElementCollector>();
	/// <summary>
	/// Source data for the grid; an entry's position in this list is both its key in slotActive and
	/// the value its button reports.
	/// </summary>
	private List<UIX.InventorySlot> uiInventorySlotData = new List<UIX.InventorySlot>();

	public UIElementCollector uiAccListTemplate;
	/// <summary>
	/// Layout settings, ready flag, selected index and the map of drawn rows for the account list,
	/// rebuilt by uiAccListInitialize.
	/// </summary>
	private UIAccountListData uiAccListData = new UIAccountListData();
	/// <summary>
	/// Pool of hidden account rows, filled the same way as the inventory slot queue.
	/// </summary>
	private Queue<UIElementCollector> uiAccListQueue = new Queue<UIElementCollector>();
	/// <summary>
	/// One account row is drawn per entry, and the entry's index is its row number.
	/// </summary>
	private List<UIAccountList> uiAccListData_Unit = new List<UIAccountList>();

	public UIElementCollector uiMailListTemplate;
	private UIMailListData uiMailListData = new UIMailListData();
	private Queue<UIElementCollector> uiMailListQueue = new Queue<UIElementCollector>();
	private List<DataStateMail> uiMailList_Object = new List<DataStateMail>();

	public UIElementCollector uiRankListTemplate;
	private UIRankListData uiRankListData = new UIRankListData();
	private Queue<UIElementCollector> uiRankListQueue = new Queue<UIElementCollector>();

	private Vector2 menuAnchoredPositionProcess = Vector2.zero;

	public AnimationCurve tabGroup_FadeCurve = new AnimationCurve();

	[HideInInspector]
	public MenuTabControl playerTabControl;
	public CanvasGroup playerTabMenuGroup;
	public CanvasGroup playerShareContentGroup;
	public CanvasGroup[] playerTabContentGroup;
	public Image[] playerTabMenuSelected;
	public UIScrollArea[] playerTabScrollArea;
	public CanvasGroup playerInfoGroup;
	private UIX.CanvasGroupControl playerInfoGroupControl = new UIX.CanvasGroupControl();
	public Text playerTabInventoryDescFix;
	public UIAnimateTextSlide playerTabInventoryDescSlide;
	public Image[] playerSetupIcon;
	public Image[] playerSetupHilight;
	public Image[] playerSetupStripButton;
	private int playerSetupMode = -1;
	private DataBaseCharacter.types playerSetupRequireClass = DataBaseCharacter.types.AllClass;
	private DataBaseItemEquipment.Types playerSetupEquipmentSubType;
	public Image[] playerInvenEquipButton;
	public Image[] playerInvenDeleteButton;
	public Text[] playerParamText;
	public Image[] playerParamArrow;
	private int[] playerParamValue_Base = new int[4];
	private int[] playerParamValue_Compare = new int[4];
	public Sprite[] playerAvatar;
	private bool playerCharEquip_Initialized;
	private bool playerCharEquip_ChangeFlag;
	private int[] playerCharEquip_CurrentID = new int[3];
	public CanvasGroup playerSkillUp_Group;
	private UIX.CanvasGroupControl playerSkillUp_GroupControl = new UIX.CanvasGroupControl();
	public Image[] playerSkillUp_Button;
	public Text[] playerSkillUp_Text;
	public Image playerSkillUp_Gauge;
	private int playerSkillUp_Cost;
	public Text[] playerItemText;

	[HideInInspector]
	public MenuTabControl invenTabControl;
	public CanvasGroup invenTabMenuGroup;
	public CanvasGroup invenShareContentGroup;
	public CanvasGroup[] invenTabContentGroup;
	public Image[] invenTabMenuSelected;
	public UIScrollArea invenScrollArea;
	public CanvasGroup invenInfoGroup;
	private UIX.CanvasGroupControl invenInfoGroupControl = new UIX.CanvasGroupControl();
	public Text invenDescFix;
	public UIAnimateTextSlide invenDescSlide;
	public GameObject[] invenManageToolObjects;
	public Text invenTotalText;
	public Image invenDeleteButton;

	[HideInInspector]
	public MenuTabControl upgradeTabControl;
	public CanvasGroup upgradeTabMenuGroup;
	public CanvasGroup upgradeShareContentGroup;
	public CanvasGroup[] upgradeTabContentGroup;
	public Image[] upgradeTabMenuSelected;
	public UIScrollArea upgradeScrollArea;
	private int upgradeData_BaseId = -1;
	private int upgradeData_UniqueId = -1;
	private string upgradeData_Name = string.Empty;
	public GameObject[] upgradeOpt_UI;
	public CanvasGroup upgradeUP_EfxGroup;
	public UIX.CanvasGroupControl upgradeUP_EfxGroupControl = new UIX.CanvasGroupControl();
	public Image[] upgradeUP_Image;
	public Text[] upgradeUP_Text;

	[HideInInspector]
	public MenuTabControl groupTabControl;
	public CanvasGroup groupTabMenuGroup;
	public CanvasGroup groupShareContentGroup;
	public CanvasGroup[] groupTabContentGroup;
	public Image[] groupTabMenuSelected;
	public UIScrollArea[] groupScrollArea;
	private DataStateUnit groupUnitData;
	public Text[] groupListTotalText;
	public GameObject[] groupManageToolObject;
	public Image[] groupManageToolImage;
	public GameObject groupProfileObject;
	public Sprite[] groupProfileSprites;
	public Image[] groupProfileImages;
	public Text[] groupProfileTexts;
	private int groupProfileCharacterSelected;
	public GameObject groupInspectObject;
	public Text[] groupInspectText;
	public Image[] groupInspectImage;
	public RawImage groupInspectAvatarImage;
	public GameObject groupInspectAvatarLoadingNoticeObject;
	public GameObject groupGuildCreateObject;
	public Image groupGuildCreateButton;
	public Text[] groupGuildCreateText;
	public Text[] groupGuildProfileText;
	public GameObject[] groupGuildProfileRankObject;
	public GameObject[] groupGuildProfileObject;

	public GameObject shopObject;
	public RectTransform[] shopRootNodes;
	[HideInInspector]
	public MenuTabControl shopTabControl;
	public CanvasGroup shopTabMenuGroup;
	public Image[] shopTabMenuSelected;

	[HideInInspector]
	public MenuTabControl mailTabControl;
	public CanvasGroup mailTabMenuGroup;
	public CanvasGroup mailShareContentGroup;
	public CanvasGroup[] mailTabContentGroup;
	public Image[] mailTabMenuSelected;
	public UIScrollArea[] mailScrollArea;
	public GameObject[] mailContentObject;
	public Text[] mailContentText;
	public Image[] mailContentImage;
	public CanvasGroup mailInfoGroup;
	private UIX.CanvasGroupControl mailInfoGroup_Control = new UIX.CanvasGroupControl();

	[HideInInspector]
	public MenuTabControl profileTabControl;
	public CanvasGroup profileTabMenuGroup;
	public CanvasGroup profileShareContentGroup;
	public CanvasGroup[] profileTabContentGroup;
	public Image[] profileTabMenuSelected;

	public CanvasGroup questUnlockGroup;
	private UIX.CanvasGroupControl questUnlockGroupControl = new UIX.CanvasGroupControl();
	public Text[] questTexts;
	public UIElementCollector[] questUI;
	private int questUnlockId;

	[HideInInspector]
	public MenuTabControl rankTabControl;
	public CanvasGroup rankTabMenuGroup;
	public CanvasGroup rankShareContentGroup;
	public CanvasGroup[] rankTabContentGroup;
	public Image[] rankTabMenuSelected;
	public UIScrollArea rankScrollArea;
	public Material[] rankListCornerMaterials;
	private int rankModeSelected;
	private readonly int[][] rankModeJumpStep = new int[][] { new int[] { 1, 21, 41, 61, 81 }, new int[] { 1, 11, 21, 31, 40 } };
	public GameObject[] leaderLeagueObject;
	public Text[] leaderLeagueText;
	public CanvasGroup rankRewardGroup;
	public UIX.CanvasGroupControl rankRewardGroupControl = new UIX.CanvasGroupControl();
	public GameObject[] rankRewardObjects;
	public Text[] rankRewardTexts;

	[HideInInspector]
	public MenuTabControl optionTabControl;
	public CanvasGroup optionTabMenuGroup;
	public CanvasGroup optionShareContentGroup;
	public CanvasGroup[] optionTabContentGroup;
	public Image[] optionTabMenuSelected;
	public Text[] optionTexts;
	public Image optionRegisterBut;
	public Toggle[] optionSoundToggle;
	public Slider[] optionSoundSlide;
	private bool optionSettingUpdate;
	private float optionSettingUpdateLastTime;

	private List<CharacterEquipmentStreamingTaskData> CharacterEquipmentStreamingTaskList = new List<CharacterEquipmentStreamingTaskData>();
	private bool avstEnabled;
	private ChaDirector avstCharacter;
	private RawImage targetRawImage;
	private GameObject avstLoadingObject;
	private DataBaseCharacter.types avstClassRequire = DataBaseCharacter.types.Swordsman;
	private int[] avstEquipmentRequire = new int[] { -1, -1, -1 };
	private string[] avstBundleRequire = new string[] { string.Empty, string.Empty, string.Empty };
	private bool avstChaRotateEnabled;
	private InputTouchTracker avstChaRotateInput = new InputTouchTracker(0);
	private Rect avstChaRotateInputRect = new Rect(0f, 0f, 1f, 1f);

	private int keyboardMode;
	private TouchScreenKeyboard keyboard;

	/// <summary>
	/// Lays out the inventory grid for a given scroll area and column count, sizes the content to
	/// hold every entry in uiInventorySlotData, then draws the visible slots. Fill
	/// uiInventorySlotData before calling, because the row count is taken from it here. The action
	/// runs when a slot is released, with the slot's data index as its argument.
	/// </summary>
	private void uiInventorySlotInitialize (UIScrollArea scrollArea, UnityEngine.Events.UnityAction<object> action, int capViewColumn, float slotSize, float slotPadding, UIInventoryData.DisplayLabelModes displayLabel, bool resetScroll) {
		// Clearing and then creating a new instance resets the selection, the active-slot map and
		// the ready flag, so only the settings assigned below carry over.
		uiInventoryData.Clear ();
		uiInventoryData = new UIInventoryData ();
		uiInventoryData.capViewColumn = capViewColumn;
		uiInventoryData.slotSize = slotSize;
		uiInventoryData.slotPadding = slotPadding;
		uiInventoryData.displayLabel = displayLabel;
		uiInventoryData.action = action;
		// Rows needed to hold every item, rounded up: 10 items in 4 columns gives 2.5, which
		// becomes 3 rows.
		uiInventoryData.contentRowTotal = Mathf.CeilToInt ((float)uiInventorySlotData.Count / (float)uiInventoryData.capViewColumn);
		uiInventoryData.scrollArea = scrollArea;

		// When the scroll position is kept, the first update draws whatever rows overlap the old
		// offset.
		if (resetScroll) {
			uiInventoryData.scrollArea.contentRect.anchoredPosition = Vector2.zero;
		}

		// Content height is rows times slot size plus the gaps between rows: 3 rows of 100 with
		// padding 10 gives 300 + 20 = 320.
		uiInventoryData.scrollArea.contentRect.SetSizeWithCurrentAnchors
		(
			RectTransform.Axis.Vertical
			,
			uiInventoryData.contentRowTotal * uiInventoryData.slotSize
			+
			(uiInventoryData.contentRowTotal - 1) * uiInventoryData.slotPadding
		);

		// Pooled slots may belong to an earlier scroll area, so they are moved under this content
		// rect and hidden before they are reused.
		foreach (UIElementCollector uiData in uiInventorySlotQueue) {
			uiData.gameObject.transform.SetParent (uiInventoryData.scrollArea.contentRect);
			uiData.gameObject.SetActive (false);
		}

		// Ready has to be set before the update call, or the update would return at its first
		// guard.
		uiInventoryData.ready = true;
		uiInventorySlotUpdate ();
	}

	private void uiInventorySlotUpdate () {
		uiInventorySlotUpdate (false);
	}
	/// <summary>
	/// Walks the grid row by row and, for each item, gives a visible row a slot object or takes the
	/// slot back from a row that has scrolled out of view. An item that already has a slot is left
	/// alone unless forceUpdate is true; in that case its slot is redrawn in place, which picks up
	/// changed data or equip state.
	/// </summary>
	private void uiInventorySlotUpdate (bool forceUpdate) {
		if (!uiInventoryData.ready)					return;
		if (uiInventoryData.scrollArea == null)		return;
		// Layout depends on the sizes of the live view rect, so nothing is drawn while the list is
		// hidden.
		if (!uiInventoryData.scrollArea.gameObject.activeInHierarchy) return;

		int index = 0;
		bool viewFlag = false;
		float viewHeight = uiInventoryData.scrollArea.viewRect.sizeDelta.y;
		float contentHeight = 0f;
		bool dataCreated = false;
		// The row loop is capped at 1000, so at most 1000 times capViewColumn items are ever
		// drawn; the breaks below usually end it sooner.
		for (int j = 0; j < 1000; j++) {
			// Top offset of row j: with slot size 100 and padding 10, row 3 starts at 330.
			contentHeight = j * (uiInventoryData.slotSize + uiInventoryData.slotPadding);

			// A row is visible when the scroll offset is above the row's bottom edge and the
			// view's bottom edge is below its top. With offset 250 and view height 400, row 3 (330
			// to 430) passes, because 250 < 430 and 650 > 330. Row 0 (0 to 100) fails, because 250
			// < 100 is false.
			viewFlag =
			(
				uiInventoryData.scrollArea.contentRect.anchoredPosition.y < (contentHeight + uiInventoryData.slotSize)
				&&
				(uiInventoryData.scrollArea.contentRect.anchoredPosition.y + viewHeight) > contentHeight
			);

			for (int i = 0; i < uiInventoryData.capViewColumn; i++) {
				if (index < uiInventorySlotData.Count) {
					if (viewFlag) {
						dataCreated = uiInventoryData.slotActive.ContainsKey (index);
						if (!dataCreated || forceUpdate) {
							UIElementCollector uiData = null;
							if (dataCreated) {
								uiData = uiInventoryData.slotActive [index];
							} else {
								// When the pool is empty, one new slot is created and queued, so
								// the Dequeue below never runs on an empty queue.
								if (uiInventorySlotQueue.Count == 0) {
									GameObject go = Instantiate (uiInventorySlotTemplate.gameObject) as GameObject;
									go.name = "InventorySlotPool";
									go.transform.SetParent (uiInventoryData.scrollArea.contentRect);
									uiInventorySlotQueue.Enqueue (go.GetComponent<UIElementCollector> ());
								}
								uiData = uiInventorySlotQueue.Dequeue ();
							}
							// SetParent keeps world position by default and can change local
							// scale, so the scale is set back to one each time.
							uiData.uiRectTransform.localScale = Vector3.one;

                            //상태창 칼럼수에 맞춰 배치
                            uiData.uiRectTransform.anchoredPosition =
                                new Vector2((i) * (uiInventoryData.slotSize + uiInventoryData.slotPadding), -(j * (uiInventoryData.slotSize + uiInventoryData.slotPadding)));

							// Image 0 is the icon and image 1 the selection highlight, which is
							// shown only on the slot at selectedIndex.
							uiData.uiImage [0].sprite = uiInventorySlotData [index].icon;
							uiData.uiImage [1].gameObject.SetActive (index == uiInventoryData.selectedIndex);

							// In Upgrade mode with modeTabs[2] at 0, the highlight and press
							// animation are orange; in every other case they are green.
							if (UILobby.mode == UILobby.Modes.Upgrade && UILobby.modeTabs [2] == 0) {
								uiData.uiImage [1].color = new Color (1f, 0.6328125f, 0.125f, 1f);
								uiData.uiButtonEvent [0].animateColorStart = new Color (1f, 0.6328125f, 0.125f, 0.75f);
								uiData.uiButtonEvent [0].animateColorEnd = new Color (1f, 0.6328125f, 0.125f, 0f);
							} else {
								uiData.uiImage [1].color = new Color (0.25f, 1f, 0f, 1f);
								uiData.uiButtonEvent [0].animateColorStart = new Color (0.25f, 1f, 0f, 0.5f);
								uiData.uiButtonEvent [0].animateColorEnd = new Color (0.25f, 1f, 0f, 0f);
							}
							// Image 2 starts faint; the branches below make it opaque for an item
							// the current character is using.
							uiData.uiImage [2].color = new Color (1f, 1f, 1f, 0.09375f);

							// This colour is finally applied to the icon image (uiImage[0]), so an
							// item in use shows a grey icon.
							Color labelTextColor = Color.white;
							// Upgradable mode hides the text and shows image 3 as a badge when the
							// item's upgradeFlag is set.
							if (uiInventoryData.displayLabel == UIInventoryData.DisplayLabelModes.Upgradable) {
								uiData.uiText [0].gameObject.SetActive (false);
								uiData.uiImage [3].gameObject.SetActive (uiInventorySlotData [index].upgradeFlag);
							} else if (uiInventoryData.displayLabel == UIInventoryData.DisplayLabelModes.Quantity) {
								DataStateCharacter characterData = DataManager.dataAccount.getCurrentCharacter ();
								// A consumable counts as in use only on the Status screen, when
								// its BaseID matches the character's itemSet.
								bool comsumeUsing = UILobby.mode == UILobby.Modes.Status && characterData.itemSet == uiInventorySlotData[index].BaseID;
								if (comsumeUsing) {
									uiData.uiImage [2].color = new Color (1f, 1f, 1f, 1f);
									labelTextColor = new Color(0.5f, 0.5f, 0.5f, 1f);
								}
								uiData.uiText [0].gameObject.SetActive (true);
								uiData.uiText [0].rectTransform.localScale = Vector3.one * 1.25f;
								uiData.uiText [0].text = uiInventorySlotData [index].quantity.ToString();
								uiData.uiImage [3].gameObject.SetActive (false);
							} else if (uiInventoryData.displayLabel == UIInventoryData.DisplayLabelModes.Equipment) {
								// Equipment is matched by UniqueID against each equipmentSet
								// entry, so only the exact item that is equipped gets the EQUIP
								// label, not its copies.
								bool equipmentUsing = false;
								DataStateCharacter characterData = DataManager.dataAccount.getCurrentCharacter ();
								for (int j0 = 0; j0 < characterData.equipmentSet.Length; j0++) {
									if (characterData.equipmentSet [j0] == uiInventorySlotData [index].UniqueID) {
										equipmentUsing = true;
										break;
									}
								}
								if (equipmentUsing) {
									uiData.uiImage [2].color = new Color (1f, 1f, 1f, 1f);
									uiData.uiText [0].gameObject.SetActive (true);
									uiData.uiText [0].rectTransform.localScale = Vector3.one * 1.1f;
									uiData.uiText[0].text = "EQUIP";
									labelTextColor = new Color (0.5f, 0.5f, 0.5f, 1f);
								} else {
									uiData.uiText [0].gameObject.SetActive (false);
								}
								uiData.uiImage[3].gameObject.SetActive(uiInventorySlotData[index].upgradeFlag);
							} else if (uiInventoryData.displayLabel == UIInventoryData.DisplayLabelModes.Skill) {
								bool skillUsing = false;
								DataStateCharacter characterData = DataManager.dataAccount.getCurrentCharacter ();
								// With modeTabs[0] at 1, the BaseID is checked against the active
								// and passive skill arrays; at 3, against the single merc active
								// and passive values. Any other tab value leaves skillUsing false.
								if (UILobby.modeTabs [0] == 1) {
									for (int j0 = 0; j0 < characterData.skillActiveSet.Length; j0++) {
										if (characterData.skillActiveSet [j0] == uiInventorySlotData [index].BaseID) {
											skillUsing = true;
											break;
										}
									}
									if (!skillUsing) {
										for (int j0 = 0; j0 < characterData.skillPassiveSet.Length; j0++) {
											if (characterData.skillPassiveSet [j0] == uiInventorySlotData [index].BaseID) {
												skillUsing = true;
												break;
											}
										}
									}
								} else if (UILobby.modeTabs [0] == 3) {
									skillUsing = characterData.mercSkillActiveSet == uiInventorySlotData [index].BaseID;
									if (!skillUsing) {
										skillUsing = characterData.mercSkillPassiveSet == uiInventorySlotData [index].BaseID;
									}
								}

								if (skillUsing) {
									uiData.uiImage [2].color = new Color (1f, 1f, 1f, 1f);
									labelTextColor = new Color (0.5f, 0.5f, 0.5f, 1f);
								}
								uiData.uiText [0].gameObject.SetActive (true);
								uiData.uiText [0].rectTransform.localScale = Vector3.one * 1.25f;
								uiData.uiText[0].text = uiInventorySlotData[index].quantity.ToString();
								uiData.uiImage [3].gameObject.SetActive (false);
							}
							uiData.uiImage [0].color = labelTextColor;

							// Listeners are cleared first because a pooled slot still carries the
							// handlers from the index it showed before. The caller's action then
							// runs before uiInventorySlotSelect moves the highlight.
							uiData.uiButtonEvent [0].value = (int) index;
							uiData.uiButtonEvent [0]._pointerUpEvent.RemoveAllListeners ();
							uiData.uiButtonEvent [0]._pointerUpEvent.AddListener (uiInventoryData.action);
							uiData.uiButtonEvent [0]._pointerUpEvent.AddListener (new UnityEngine.Events.UnityAction<object> (uiInventorySlotSelect));

							uiData.gameObject.SetActive (true);
							// A slot that was refreshed in place is already in the map, so only
							// slots newly taken from the pool are added.
							if (!dataCreated) {
								uiInventoryData.slotActive.Add (index, uiData);
							}
						}
					} else {
						// An off-screen row gives its slot back to the pool, which keeps the
						// number of live objects near the number of visible slots.
						if (uiInventoryData.slotActive.ContainsKey (index)) {
							uiInventoryData.slotActive [index].gameObject.SetActive (false);
							uiInventorySlotQueue.Enqueue (uiInventoryData.slotActive [index]);
							uiInventoryData.slotActive.Remove (index);
						}
					}
				}
				index++;
				// Stops the column loop after the last item; the check after it then ends the row
				// loop. With 10 items in 4 columns, row 2 draws indexes 8 and 9 and stops.
				if (index > uiInventorySlotData.Count - 1) break;
			}

			if (index > uiInventorySlotData.Count - 1) break;
		}
	}
	/// <summary>
	/// The value is the boxed int index set on the slot's button, so any other type throws on the
	/// cast. Only the slots drawn right now are toggled, and uiInventoryData.selectedIndex is left
	/// unchanged.
	/// </summary>
	private void uiInventorySlotSelect (object value) {
		int index = (int)value;
		foreach (KeyValuePair<int, UIElementCollector> pair in uiInventoryData.slotActive) {
			if (pair.Key == index) {
				pair.Value.uiImage [1].gameObject.SetActive (true);
			} else {
				pair.Value.uiImage [1].gameObject.SetActive (false);
			}
		}
	}
	/// <summary>
	/// Waits 0.1 seconds of real time, so the wait is not affected by Time.timeScale, then hides
	/// every highlight. It must be started with StartCoroutine.
	/// </summary>
	private IEnumerator uiInventorySlotDeselect () {
		yield return new WaitForSecondsRealtime (0.1f);
		foreach (KeyValuePair<int, UIElementCollector> pair in uiInventoryData.slotActive) {
			pair.Value.uiImage [1].gameObject.SetActive (false);
		}
	}
	/// <summary>
	/// Sets up the account list the same way as the inventory grid, with one full-width row per
	/// uiAccListData_Unit entry. displayLabel chooses the Friend or GuildMember colours and icons.
	/// </summary>
	private void uiAccListInitialize (UIScrollArea scrollArea, UnityEngine.Events.UnityAction<object> action, float listHeight, float listPadding, UIAccountListData.DisplayLabelModes displayLabel, bool resetScroll) {
		uiAccListData.Clear ();
		uiAccListData = new UIAccountListData ();
		uiAccListData.listHeight = listHeight;
		uiAccListData.listPadding = listPadding;
		uiAccListData.displayLabel = displayLabel;
		uiAccListData.action = action;
		uiAccListData.contentRowTotal = uiAccListData_Unit.Count;
		uiAccListData.scrollArea = scrollArea;

		if (resetScroll) {
			uiAccListData.scrollArea.contentRect.anchoredPosition = Vector2.zero;
		}
		// Five rows of height 80 with padding 4 give 400 + 16 = 416.
		uiAccListData.scrollArea.contentRect.SetSizeWithCurrentAnchors
		(
			RectTransform.Axis.Vertical
			,
			uiAccListData.contentRowTotal * uiAccListData.listHeight
			+
			(uiAccListData.contentRowTotal - 1) * uiAccListData.listPadding
		);

		// Parks pooled rows under the current content rect, as the inventory grid does.
		foreach (UIElementCollector uiData in uiAccListQueue) {
			uiData.gameObject.transform.SetParent (uiAccListData.scrollArea.contentRect);
			uiData.gameObject.SetActive (false);
		}

		uiAccListData.ready = true;
		uiAccListUpdate ();
	}

	private void uiAccListUpdate () {
		uiAccListUpdate (false);
	}
	/// <summary>
	/// Draws the account rows that overlap the viewport and returns off-screen rows to the pool.
	/// forceUpdate redraws rows that are already shown.
	/// </summary>
	private void uiAccListUpdate (bool forceUpdate) {
		if (!uiAccListData.ready) return;
		if (uiAccListData.scrollArea == null)	return;
		if (!uiAccListData.scrollArea.gameObject.activeInHierarchy)	return;

		bool viewFlag = false;
		float viewHeight = uiAccListData.scrollArea.viewRect.sizeDelta.y;
		float contentHeight = 0f;
		bool dataCreated = false;
		// Unlike the grid, this loop visits every entry and has no row cap.
		for (int i = 0; i < uiAccListData_Unit.Count; i++) {
			contentHeight = i * (uiAccListData.listHeight + uiAccListData.listPadding);

			// Same overlap test as the grid, using each row's height and padding.
			viewFlag =
			(
				uiAccListData.scrollArea.contentRect.anchoredPosition.y < (contentHeight + uiAccListData.listHeight)
				&&
				(uiAccListData.scrollArea.contentRect.anchoredPosition.y + viewHeight) > contentHeight
			);

			if (viewFlag) {
				dataCreated = uiAccListData.listActive.ContainsKey (i);
				if (!dataCreated || forceUpdate) {
					UIElementCollector uiData = null;
					if (dataCreated) {
						uiData = uiAccListData.listActive [i];
					} else {
						// Creates a row only when the pool is empty, so Dequeue always has an
						// item.
						if (uiAccListQueue.Count == 0) {
							GameObject go = Instantiate (uiAccListTemplate.gameObject) as GameObject;
							go.name = "AccountListPool";
							go.transform.SetParent (uiAccListData.scrollArea.contentRect);
							uiAccListQueue.Enqueue (go.GetComponent<UIElementCollector> ());
						}
						uiData = uiAccListQueue.Dequeue ();
					}
					uiData.uiRectTransform.localScale = Vector3.one;
					uiData.uiRectTransform.anchoredPosition =
					new Vector2(0, -(i * (uiAccListData.listHeight + uiAccListData.listPadding)));
					// Texts 1 and 2 are always set to the fixed string "Uncalculated".
					uiData.uiText [0].text = uiAccListData_Unit[i].NickName;
					uiData.uiText [1].text = "Uncalculated";
					uiData.uiText [2].text = "Uncalculated";
					uiData.uiImage [1].gameObject.SetActive (i == uiAccListData.selectedIndex);

					// These defaults stay in place for any display mode other than Friend and
					// GuildMember: white icon and highlight, and a faint grey outline.
					Color colorIcon = Color.white;
                    Color colorHilight = Color.white;
                    Color colorOutline = new Color(0.5f, 0.5f, 0.5f, 0.25f);
					Color[] colorsAnimate = new Color[2]{Color.white, Color.white};
					// Friends use a green palette whose press animation fades from alpha 0.7 to 0,
					// with profile sprite 0.
					if (uiAccListData.displayLabel == UIAccountListData.DisplayLabelModes.Friend) {
						colorIcon = colorHilight = colorsAnimate [0] = colorsAnimate [1] = new Color (0.5f, 1f, 0f, 1f);
						colorsAnimate [0].a = 0.7f; colorsAnimate [1].a = 0f;
						colorOutline = new Color (0f, 1f, 0.5f, 0.25f);
						uiData.uiImage [2].sprite = groupProfileSprites [0];
					} else if (uiAccListData.displayLabel == UIAccountListData.DisplayLabelModes.GuildMember) {
						colorHilight = colorsAnimate [0] = colorsAnimate [1] = new Color (0.75f, 0f, 1f, 1f);
						colorIcon = new Color (1f, 0.1f, 1f, 1f);
						colorsAnimate [0].a = 0.7f; colorsAnimate [1].a = 0f;
						colorOutline = new Color (0.5f, 0.25f, 1f, 0.4f);

						// The member whose uniqueID equals the guild's leader gets sprite 2 and a
						// second "Guild Master" line under the name; everyone else gets sprite 1.
						if (uiAccListData_Unit[i].uniqueID == DataManager.dataAccount.dataGuild.guildLeader) {
							uiData.uiImage [2].sprite = groupProfileSprites [2];
							uiData.uiText [0].text = uiAccListData_Unit [i].NickName + "\nGuild Master";
						} else {
							uiData.uiImage [2].sprite = groupProfileSprites [1];
						}
					}
					uiData.uiImage [1].color = colorHilight;
					uiData.uiImage [2].color = colorIcon;
					uiData.uiImage [5].color = colorOutline;
					uiData.uiButtonEvent [0].animateColorStart = colorsAnimate[0];
					uiData.uiButtonEvent [0].animateColorEnd = colorsAnimate[1];

					// Only the caller's action is attached; unlike the grid, no select handler is
					// added, so highlights change only through uiAccListSelect.
					uiData.uiButtonEvent [0].value = (int) i;
					uiData.uiButtonEvent [0]._pointerUpEvent.RemoveAllListeners ();
					uiData.uiButtonEvent [0]._pointerUpEvent.AddListener (uiAccListData.action);

					uiData.gameObject.SetActive (true);
					if (!dataCreated) {
						uiAccListData.listActive.Add (i, uiData);
					}
				}
			} else {
				// Off-screen rows go back to the pool and leave the active map.
				if (uiAccListData.listActive.ContainsKey (i)) {
					uiAccListData.listActive [i].gameObject.SetActive (false);
					uiAccListQueue.Enqueue (uiAccListData.listActive [i]);
					uiAccListData.listActive.Remove (i);
				}
			}
			if (i > uiAccListData_Unit.Count - 1) break;
		}
	}
	/// <summary>
	/// Shows the highlight on the drawn row at this index and hides it on all other drawn rows;
	/// rows not drawn are not affected.
	/// </summary>
	private void uiAccListSelect (int index) {
		foreach (KeyValuePair<int, UIElementCollector> pair in uiAccListData.listActive) {
			if (pair.Key == index) {
				pair.Value.uiImage [1].gameObject.SetActive (true);
			} else {
				pair.Value.uiImage [1].gameObject.SetActive (false);
			}
		}
	}
	/// <summary>
	/// Hides every highlight at once, with no delay, unlike the inventory's coroutine.
	/// </summary>
	private void uiAccListDeselect () {
		foreach (KeyValuePair<int, UIElementCollector> pair in uiAccListData.listActive) {
			pair.Value.uiImage[1].gameObject.SetActive(false);
		}
	}
}
