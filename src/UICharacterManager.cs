/*
 * Drives the character select, delete and create screens. It also renders 3D previews of
 * characters into textures shown in the list. Update runs the fade controllers and per-screen
 * animation every frame. Coroutines build an off-screen preview rig, then pose one of three
 * preview characters at a time and render it into a per-slot or shared RenderTexture. Network
 * requests for deleting or creating a character are sent from here, and the matching *_UpdateUI
 * and *Fail methods refresh the list once the request returns. Selection state lives in
 * selectCharacter_SelectedIndex, which the delete, create and lobby actions all read.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using static UIX;

public partial class UICharacterManager : MonoBehaviour
{
	
	/// <summary>
	/// Set in Awake, so if more than one instance exists, the last one to wake is the one other
	/// code reaches.
	/// </summary>
	public static UICharacterManager main;
	
	public Canvas mainCanvas;
	/// <summary>
	/// Easing curve shared by every fade controller and by the create-menu scale pulse.
	/// </summary>
	public AnimationCurve mainAnimationCurve = new AnimationCurve();
	
	public CanvasGroup groupCharacterManage;
	
	public CanvasGroup groupCharacterSelectPanel;
	
	public UIScrollArea selectList_ScrollArea;
	public RectTransform selectList_ContentRect;
	public UIElementCollector selectList_UICollector;
	/// <summary>
	/// Slot index to its list entry, filled lazily by selectCreateList; entries are built once and
	/// reused on later calls.
	/// </summary>
	private Dictionary<int, UIElementCollector> selectList_UICollectors = new Dictionary<int, UIElementCollector>();
	public Image[] selectListButton;
	public RectTransform[] selectListScrollArrowRect;
	public Material selectList_BorderMaterial;
	/// <summary>
	/// Index 0 tints unselected entries and index 1 tints the selected entry, as applied in
	/// selectCharacter.
	/// </summary>
	private readonly Color[] selectList_BorderColor = new Color[] {
		new Color(0.89411765f, 0.89411765f, 0.95686275f, 1.00000000f),
		new Color(1.00000000f, 1.00000000f, 1.00000000f, 1.00000000f)
	};
	/// <summary>
	/// -1 means no slot is selected; selectEnterLobby does nothing while it is -1.
	/// </summary>
	private int selectCharacter_SelectedIndex = -1;
	
	public CanvasGroup groupDelete;
	public Text deleteText;
	/// <summary>
	/// Entry 0 is a format string filled with the remaining seconds; entry 1 is shown once the
	/// delete request is sent.
	/// </summary>
	private string[] deleteContents = new string[]
	{
		"Character will be deleted in {0} seconds", 
		"Character is being deleted."
	};
	/// <summary>
	/// Length of the delete countdown in seconds.
	/// </summary>
	private int deleteCountdown = 30;
	/// <summary>
	/// Moment the visible count starts dropping: one second after the panel opens, so the full
	/// count stays on screen for that first second.
	/// </summary>
	private float deleteStartTime;
	/// <summary>
	/// Latch so deleteCharacterStart is sent only once per countdown.
	/// </summary>
	private bool deleteStartProcess;
	private float deleteEndTime;
	public RectTransform deleteGaugeRect;
	public GameObject deleteButton;
	
	public CanvasGroup groupCharacterCreate;
	private int keyboardMode;
	private TouchScreenKeyboard keyboard;

	public CanvasGroup[] groupCharacterCreateClass;
	/// <summary>
	/// Six controllers, used in pairs: class index i toggles controllers i and i + 3 together (see
	/// createSelectClass).
	/// </summary>
	private CanvasGroupControl[] groupCharacterCreateClass_Control = new CanvasGroupControl[]
	{
		new CanvasGroupControl(),
		new CanvasGroupControl(),
		new CanvasGroupControl(),
		new CanvasGroupControl(),
		new CanvasGroupControl(),
		new CanvasGroupControl()
	};
	public RectTransform[] createMenuTransform;
	/// <summary>
	/// Per-menu fade state for the three class menus; the selected menu gets (0, 1) and the others
	/// are reset to zero.
	/// </summary>
	private Vector2[] createMenuFades = new Vector2[]
	{
		Vector2.zero,
		Vector2.zero,
		Vector2.zero
	};
	public GameObject[] createMenuGameObject;
	public RawImage createCharacterImage;
	private int createCharacter_SelectedIndex;
	public Text createName;
	public Image[] createPreviewButton;
	private int createPreviewMode;

	/// <summary>
	/// One texture shared by every create-screen preview; static, so it outlives this component and
	/// is built only once.
	/// </summary>
	private static RenderTexture createChaImage;
	private static bool createRTTInitialized = false;
	
	public Sprite[] avpSprite;

	private Transform avpRoot;
	public Camera avpCamera;

	/// <summary>
	/// Slot index to the texture that slot's list image displays; static, so textures survive
	/// between instances and are reused.
	/// </summary>
	private static Dictionary<int, RenderTexture> selectChaImages = new Dictionary<int, RenderTexture>();

	public GameObject[] avpChaObject;
	/// <summary>
	/// Index 0, 1 and 2 are matched against character class codes 100, 200 and 300 throughout this
	/// class.
	/// </summary>
	private ChaDirector[] avpCharacter = new ChaDirector[3];
	
	private bool avpInitialized;
	
	public GameObject shopObject;
	public RectTransform shopCheckoutRoot;
	
	private void Awake()
	{
		main = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Each canvas group is attached to its fade controller with false as its starting state.
		groupCharacterManageControl.initial(groupCharacterManage, false);
		groupCharacterSelectPanelControl.initial(groupCharacterSelectPanel, false);
		groupCharacterDeletePanelControl.initial(groupDelete, false);
		groupCharacterCreateControl.initial(groupCharacterCreate, false);
		groupCharacterCreateClass_Control[0].initial(groupCharacterCreateClass[0], false);
		groupCharacterCreateClass_Control[1].initial(groupCharacterCreateClass[1], false);
		groupCharacterCreateClass_Control[2].initial(groupCharacterCreateClass[2], false);
		groupCharacterCreateClass_Control[3].initial(groupCharacterCreateClass[3], false);
		groupCharacterCreateClass_Control[4].initial(groupCharacterCreateClass[4], false);
		groupCharacterCreateClass_Control[5].initial(groupCharacterCreateClass[5], false);
		// Sets up the shop last, after every fade group is registered.
		shopInitilize();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Each screen ticks its own fades. The keyboard check runs last so a finished name entry
		// lands in the same frame.
		manageUpdate();
		selectUpdate();
		deleteUpdate();
		createUpdate();
		checkKeyboard();
	}
	
	private void manageUpdate()
	{
		// The manage group passes 2.4 as an extra argument; the other groups use the update
		// overload without it.
		groupCharacterManageControl.update(mainAnimationCurve, 2.4f);
	}

	private void selectUpdate()
	{
		groupCharacterSelectPanelControl.update(mainAnimationCurve);
		if (groupCharacterSelectPanelControl.fade.x > 0.0f)
		{
			// Moves between 0 and 1 at 8.4 radians per second, so both arrows bob 12 units either
			// side of rest.
			float arrowWave = (Mathf.Sin(Time.time * 8.4f) + 1.0f) * 0.5f;
			// The left arrow shows only once the list has scrolled more than 50 units left;
			// otherwise it is parked at x = -1000, off screen.
			if (selectList_ContentRect.anchoredPosition.x < -50.0f)
			{selectListScrollArrowRect[0].anchoredPosition = new Vector2(MathX.Lerp(-12.0f, 12.0f, arrowWave), 0.0f);}
			else
			{selectListScrollArrowRect[0].anchoredPosition = new Vector2(-1000.0f, 0.0f);}
			// The right arrow shows until the content's left edge reaches -(width - 1230); past
			// that it is parked at x = 1000.
			if (selectList_ContentRect.anchoredPosition.x > -(selectList_ContentRect.sizeDelta.x - 1230.0f))
			{selectListScrollArrowRect[1].anchoredPosition = new Vector2(MathX.Lerp(12.0f, -12.0f, arrowWave), 0.0f);}
			else
			{selectListScrollArrowRect[1].anchoredPosition = new Vector2(1000.0f, 0.0f);}
		}
	}
	/// <summary>
	/// Builds a list entry for any slot that has none yet and lays them out 360 units apart. Then
	/// it hands the entry rects to the scroll area and sizes the content. Example with 4 slots:
	/// entries sit at x = 50, 410, 770 and 1130, and the content is 4 × 360 + 100 = 1540 wide.
	/// </summary>
	public void selectCreateList()
	{
		RectTransform[] rects = new RectTransform[DataManager.dataAccount.chaSlotTotal];
		
		avpCamera.gameObject.SetActive(true);
		int[] characterImageSelect = new int[DataManager.dataAccount.chaSlotTotal];
		DataStateCharacter copyChr = null;
		avpCamera.backgroundColor = new Color(0.125f, 0.125f, 0.140625f, 1.0f);
		for (int i = 0; i < DataManager.dataAccount.chaSlotTotal; i++)
		{
			if (selectList_UICollectors.ContainsKey(i) == false)
			{
				GameObject Collector;
				// Slot 0 takes over the template object itself; every later slot is a copy of it,
				// so the template must not be destroyed elsewhere.
				if (i == 0)
				{Collector = selectList_UICollector.gameObject;}
				else
				{Collector = Instantiate(selectList_UICollector.gameObject) as GameObject;}
				Collector.name = "List" + i;
				Collector.transform.SetParent(selectList_ContentRect.transform);
				Collector.transform.SetSiblingIndex(i);
				selectList_UICollectors[i] = Collector.GetComponent<UIElementCollector>();
				selectList_UICollectors[i].uiRectTransform.localScale = Vector3.one;
				selectList_UICollectors[i].uiRectTransform.anchoredPosition = new Vector2((i * 360.0f) + 50.0f, 0.0f);
				// Stores the slot number as the button's value; selectCharacter receives it boxed
				// as object and casts it back to int.
				selectList_UICollectors[i].uiButtonEvent[0].value = i;
				// Clearing first keeps a reused template from stacking duplicate selectCharacter
				// handlers.
				selectList_UICollectors[i].uiButtonEvent[0]._pointerUpEvent.RemoveAllListeners();
				selectList_UICollectors[i].uiButtonEvent[0]._pointerUpEvent.AddListener(selectCharacter);
				selectList_UICollectors[i].uiImage[0].color = Color.clear;
				selectList_UICollectors[i].uiImage[0].material = null;
				selectList_UICollectors[i].uiImage[1].color = selectList_BorderColor[0];
				selectList_UICollectors[i].uiText[3].text = (i + 1).ToString();
				// Only newly built entries get content here; existing entries are refreshed by the
				// delete and create completion handlers.
				selectListSetContent(DataManager.dataAccount.dataCharacters[i], selectList_UICollectors[i]);
			}
			rects[i] = selectList_UICollectors[i].uiRectTransform;
		}
		selectList_ScrollArea.elementRects = rects;
		selectList_ContentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, DataManager.dataAccount.chaSlotTotal * 360.0f + 100.0f);
	}
	
	/// <summary>
	/// Fills one list entry. Empty slots show the placeholder object (uiGameObject[1]); occupied
	/// slots show name, level, experience, class icon and stamina.
	/// </summary>
	private void selectListSetContent(DataStateCharacter character, UIElementCollector element)
	{
		if (character.State == DataStateCharacter.States.Empty)
		{
			element.uiRawImage[0].gameObject.SetActive(false);
			element.uiGameObject[0].SetActive(false);
			element.uiGameObject[1].SetActive(true);
		}
		else
		{
			element.uiText[0].text = character.Name;
			element.uiText[1].text = character.lv.ToString();
			DataBasePlayer chaData = DataBase.AccessData<DataBasePlayer>();
			// Experience is shown as a floored percentage of the amount needed for the current
			// level, read from the player table. For example, 450 of 1200 becomes 37%.
			element.uiText[2].text = Mathf.FloorToInt(((float)character.exp / (float)chaData.exp[character.lv]) * 100.0f) + "%";
			// Class codes map to icons by classType / 100 - 1, so code 200 uses avpSprite[1].
			element.uiImage[2].sprite = avpSprite[(((int)character.classType) / 100) - 1];
			int maxStamina = DataBase.AccessData<DataBasePlayer>().GetStaminaMax(character.lv);
			// The stamina bar is 200 units at full stamina. The ratio is clamped, so stamina above
			// the level maximum still fills only 200.
			float staminaBarRatio = Mathf.Clamp01((float)character.stv / maxStamina);
			element.uiRects[0].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 200.0f * staminaBarRatio);
			element.uiRawImage[0].gameObject.SetActive(true);
			element.uiGameObject[0].SetActive(true);
			element.uiGameObject[1].SetActive(false);
		}
	}
	
	/// <summary>
	/// Full select-screen setup: preload the asset bundles for the default objects and every
	/// character, build the preview rig, then build the list. After that it renders each Active
	/// character into its slot texture one at a time. The camera is left disabled and the preview
	/// characters hidden when it finishes.
	/// </summary>
	public IEnumerator selectScreenInitialize()
	{
		// Starts fetching shop data if the shop isn't ready yet; the rest of setup does not wait
		// for it.
		if (PremiumShop.initialized == false)
		{NetworkManager.main.reqShopData();}

		List<string> streamingAssetList = new List<string>();
		ClientManager.main.streamingAssetListUpdate(ref streamingAssetList, DataManager.assetGetStreamingBundleList_DefaultObject());
		for (int i = 0; i < DataManager.dataAccount.dataCharacters.Count; i++)
		{
			ClientManager.main.streamingAssetListUpdate(ref streamingAssetList, DataManager.assetGetStreamingBundleList_Character(DataManager.dataAccount.dataCharacters[i]));
		}
		yield return DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(streamingAssetList.ToArray()));
		
		yield return avpInitialize();
		
		yield return new WaitForEndOfFrame();
		
		selectCreateList();
		
		ChaDirector cha = null;
		for (int i = 0; i < DataManager.dataAccount.dataCharacters.Count; i++)
		{
			if (DataManager.dataAccount.dataCharacters[i].State == DataStateCharacter.States.Active)
			{
				// Shows only the preview character whose index j matches the class code (j + 1) ×
				// 100; cha ends up as that character.
				for (int j = 0; j < 3; j++)
				{
					bool matching = (int)(DataManager.dataAccount.dataCharacters[i].classType) == ((j + 1) * 100);
					avpCharacter[j].gameObject.SetActive(matching);
					if (matching == true)
					{cha = avpCharacter[j];}
				}
				yield return new WaitForEndOfFrame();

				// Equipment slots 0 to 2: a value above -1 is equipped, and -1 strips the slot.
				for (int j = 0; j < 3; j++)
				{
					if (DataManager.dataAccount.dataCharacters[i].equipmentSetBase[j] > -1)
					{cha.recEquip(DataManager.dataAccount.dataCharacters[i].equipmentSetBase[j], j);}
					else
					{cha.recStrip(j);}
				}
				cha.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				cha.chaAnimation.transform.localRotation = Quaternion.identity;
				yield return new WaitForEndOfFrame();
				
				// Waits until the character's pending customisation queue is empty, so the
				// snapshot shows the finished outfit.
				while (cha.chaCustom.mrpQueue.Count > 0)
				{yield return new WaitForEndOfFrame();}
				
				yield return new WaitForEndOfFrame();
				cha.chaAnimation.playCostumeIdle();
				yield return new WaitForEndOfFrame();
				
				// Points the disabled camera at this slot's texture. The explicit Render call
				// below then draws one frame into it.
				yield return StartCoroutine(selectGetChaImage(i));
				selectList_UICollectors[i].uiRawImage[0].texture = selectChaImages[i];
				selectList_UICollectors[i].uiRawImage[0].color = Color.white;
				avpCamera.Render();
			}
		}
		// The camera is left off and its target cleared, so the slot images keep their last
		// rendered frame.
		avpCamera.gameObject.SetActive(false);

		selectImageClear();
		for (int j = 0; j < 3; j++)
		{avpCharacter[j].gameObject.SetActive(false);}
	}
	
	// select
	public void enterSelectScreen(int index)
	{
		selectListButton[0].gameObject.SetActive(false);
		selectListButton[1].gameObject.SetActive(false);
		selectCharacter_SelectedIndex = index;
		selectCharacter(selectCharacter_SelectedIndex);
		
		StartCoroutine(enterSelectScreen_Process());
	}
	private IEnumerator enterSelectScreen_Process()
	{
		// The manage group appears after 0.48 s and the select panel 0.64 s after that.
		yield return new WaitForSeconds(0.48f);
		groupCharacterManageControl.toggle(true);
		yield return new WaitForSeconds(0.64f);
		groupCharacterSelectPanelControl.toggle(true);
	}
	/// <summary>
	/// Takes object because it is also the pointer-up handler on each list button. It highlights
	/// the chosen entry, un-highlights the rest and picks which action button to show. Button 0 is
	/// shown for an Active character and button 1 for any other state. An index outside the
	/// character list only updates the highlight.
	/// </summary>
	public void selectCharacter(object index)
	{
		selectCharacter_SelectedIndex = (int)index;
		foreach (KeyValuePair<int, UIElementCollector> selection in selectList_UICollectors)
		{
			if (selection.Key == selectCharacter_SelectedIndex)
			{
				selection.Value.uiImage[0].color = selectList_BorderColor[1];
				selection.Value.uiImage[0].material = selectList_BorderMaterial;
				selection.Value.uiImage[1].color = selectList_BorderColor[1];
				selection.Value.uiGameObject[2].SetActive(true);
				selection.Value.uiGameObject[3].SetActive(true);
			}
			else
			{
				selection.Value.uiImage[0].color = Color.clear;
				selection.Value.uiImage[0].material = null;
				selection.Value.uiImage[1].color = selectList_BorderColor[0];
				selection.Value.uiGameObject[2].SetActive(false);
				selection.Value.uiGameObject[3].SetActive(false);
			}
		}
		if (selectCharacter_SelectedIndex > -1 && selectCharacter_SelectedIndex < DataManager.dataAccount.dataCharacters.Count)
		{
			if (DataManager.dataAccount.dataCharacters[selectCharacter_SelectedIndex].State == DataStateCharacter.States.Active)
			{
				selectListButton[0].gameObject.SetActive(true);
				selectListButton[1].gameObject.SetActive(false);
			}
			else
			{
				selectListButton[0].gameObject.SetActive(false);
				selectListButton[1].gameObject.SetActive(true);
			}
			StartCoroutine(selectCharacterAnimation());
		}
	}
	/// <summary>
	/// Turns the chosen character into a live preview: after posing, the camera is enabled with the
	/// slot's texture as target, so the list image keeps updating. The slot texture must already
	/// exist from selectGetChaImage; only Active characters are posed here.
	/// </summary>
	private IEnumerator selectCharacterAnimation()
	{
		avpCamera.gameObject.SetActive(false);
		avpCamera.targetTexture = null;
		// One frame with the camera off and untargeted, so the old slot image is not overwritten
		// while characters switch.
		yield return new WaitForEndOfFrame();
		// preview
		if (DataManager.dataAccount.dataCharacters[selectCharacter_SelectedIndex].State == DataStateCharacter.States.Active)
		{
			ChaDirector cha = null;
			for (int i = 0; i < 3; i++)
			{
				bool matching = (int)(DataManager.dataAccount.dataCharacters[selectCharacter_SelectedIndex].classType) == ((i + 1) * 100);
				avpCharacter[i].gameObject.SetActive(matching);
				if (matching == true)
				{cha = avpCharacter[i];}
			}
			yield return new WaitForEndOfFrame();
			cha.chaAnimation.playCostumeIdle();
			yield return new WaitForEndOfFrame();
			for (int i = 0; i < 3; i++)
			{
				if (DataManager.dataAccount.dataCharacters[selectCharacter_SelectedIndex].equipmentSetBase[i] > -1)
				{cha.recEquip(DataManager.dataAccount.dataCharacters[selectCharacter_SelectedIndex].equipmentSetBase[i], i);}
				else
				{cha.recStrip(i);}
			}
			cha.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			cha.chaAnimation.transform.localRotation = Quaternion.identity;
			// A short delay before rendering into the slot's texture, so the new pose and
			// equipment are drawn rather than the previous character.
			yield return new WaitForSeconds(0.1f);
			avpCamera.targetTexture = selectChaImages[selectCharacter_SelectedIndex];
			avpCamera.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Records the selected slot as the playing slot and moves to the lobby; it does nothing while
	/// no slot is selected.
	/// </summary>
	public void selectEnterLobby()
	{
		if (selectCharacter_SelectedIndex != -1)
		{
			DataManager.dataAccount.chaPlayingSlot = selectCharacter_SelectedIndex;
			ClientManager.main.lobbyEnter(UILobby.Modes.Lobby);
		}
	}
	/// <summary>
	/// Opens a purchase checkout for one extra character slot. It does nothing unless the account
	/// check passes and the shop has loaded.
	/// </summary>
	public void selectExpandSlot()
	{
		if (UILobby.ChkAccountVerifiedUnlockFeature(this) == true)
		{
			if (PremiumShop.initialized)
			{
				UIShop.main.shopCheckoutMethod = 1;
				UIShop.main.shopCheckoutOpen("Character Slot Expansion x1", ClientManager.getItemIcon(900300), "expand", "bbm.i.expand.900300.1", false);
			}
		}
	}
	
	public void selectCreateCharacter()
	{
		enterCreateScreen();
	}
	
	/// <summary>
	/// Rebuilds the select screen. When asked, it scrolls to the far right: position = -max(content
	/// width - view width, 0). For example, content 1540 wide in a 1230 view gives -310. It always
	/// ends by selecting the last slot (chaSlotTotal - 1), whether or not it scrolled.
	/// </summary>
	public IEnumerator updateSelectScreen_Process(bool focusToLastSlot)
	{
		groupCharacterSelectPanelControl.toggle(false);
		yield return StartCoroutine(selectScreenInitialize());
		if (focusToLastSlot == true)
		{selectList_ScrollArea.contentRect.anchoredPosition = new Vector2(-Mathf.Clamp(selectList_ScrollArea.contentRect.sizeDelta.x - selectList_ScrollArea.viewRect.sizeDelta.x, 0.0f, float.PositiveInfinity), 0.0f);}
		enterSelectScreen(DataManager.dataAccount.chaSlotTotal - 1);
	}
	
	// delete
	private void deleteUpdate()
	{
		// Runs the countdown while the delete panel is enabled. Once Time.time passes
		// deleteEndTime, the delete request is sent exactly once.
		groupCharacterDeletePanelControl.update(mainAnimationCurve);	
		if (groupCharacterDeletePanelControl.enabled == true)
		{
			if (Time.time > deleteEndTime)
			{
				if (deleteStartProcess == false)
				{
					deleteStartProcess = true;
					deleteCharacterStart();
				}
			}
			else
			{
				int curDeleteCountdown = 0;
				// Before deleteStartTime the count stays at 30. After it, the count is 30 minus
				// the whole seconds elapsed: at 4.5 s it shows 26, and the gauge is (30 - 26) / 30
				// × 800 ≈ 107 units wide.
				if (Time.time >= deleteStartTime)
				{curDeleteCountdown = deleteCountdown - Mathf.FloorToInt(Time.time - deleteStartTime);}
				else
				{curDeleteCountdown = 30;}
				deleteText.text = string.Format(deleteContents[0], curDeleteCountdown);
				deleteGaugeRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (30.0f - curDeleteCountdown) * (1.0f / 30.0f) * 800.0f);
			}
		}
	}
	
	/// <summary>
	/// Opens the delete confirmation for the selected slot, only if it holds an Active character.
	/// The countdown ends 31 s from now: one second of full display plus 30 counting down.
	/// </summary>
	public void deleteCharacter()
	{
		if (selectCharacter_SelectedIndex > -1 && selectCharacter_SelectedIndex < DataManager.dataAccount.dataCharacters.Count)
		{
			if (DataManager.dataAccount.dataCharacters[selectCharacter_SelectedIndex].State == DataStateCharacter.States.Active)
			{
				deleteStartProcess = false;
				deleteStartTime = Time.time + 1.0f;
				deleteEndTime = Time.time + (deleteCountdown + 1);
				deleteButton.SetActive(true);
				deleteText.text = string.Format(deleteContents[0], deleteCountdown);
				// The gauge starts at width 1 instead of 0.
				deleteGaugeRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1.0f);
				groupCharacterDeletePanelControl.toggle(true);
			}
		}
	}
	
	/// <summary>
	/// Checks again that the slot is still valid and Active before sending the request, since it
	/// fires on a timer.
	/// </summary>
	private void deleteCharacterStart()
	{
		if (selectCharacter_SelectedIndex > -1 && selectCharacter_SelectedIndex < DataManager.dataAccount.dataCharacters.Count)
		{
			if (DataManager.dataAccount.dataCharacters[selectCharacter_SelectedIndex].State == DataStateCharacter.States.Active)
			{
				deleteText.text = deleteContents[1];
				deleteGaugeRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 800.0f);
				// Hides the cancel button while the request is in flight, so the text and full
				// gauge stay as shown.
				deleteButton.SetActive(false);
				NetworkManager.main.reqDeleteCharacter(selectCharacter_SelectedIndex);
			}
		}
	}
	
	public void deleteCharacterCancel()
	{
		groupCharacterDeletePanelControl.toggle(false);
	}
	
	/// <summary>
	/// Called once a delete succeeds: redraws that slot (now usually the empty layout), closes the
	/// panel and reselects the slot so the action buttons match its new state.
	/// </summary>
	public void deleteCharacterComplete_UpdateUI(int slot)
	{
		selectListSetContent(DataManager.dataAccount.dataCharacters[slot], selectList_UICollectors[slot]);
		
		groupCharacterDeletePanelControl.toggle(false);
		selectCharacter(slot);
	}
	/// <summary>
	/// Closes the delete panel and shows a one-button notice.
	/// </summary>
	public void deleteCharacterFail_UpdateUI()
	{
		deleteCharacterCancel();
		UINotice.Open(mainCanvas, "Notice", "Can't delete character please try again.", this,
			new bool[] {true, false, false}, new string[] {"OK", string.Empty, string.Empty}, new string[] {string.Empty, string.Empty, string.Empty}, new object[] {null, null, null});
	}
	
	// create
	private void createUpdate()
	{
		// All six class-panel controllers are ticked every frame, even while the create screen is
		// hidden.
		groupCharacterCreateControl.update(mainAnimationCurve);
		groupCharacterCreateClass_Control[0].update(mainAnimationCurve);
		groupCharacterCreateClass_Control[1].update(mainAnimationCurve);
		groupCharacterCreateClass_Control[2].update(mainAnimationCurve);
		groupCharacterCreateClass_Control[3].update(mainAnimationCurve);
		groupCharacterCreateClass_Control[4].update(mainAnimationCurve);
		groupCharacterCreateClass_Control[5].update(mainAnimationCurve);
		
		if (groupCharacterCreateControl.fade.x > 0.0f)
		{
			for (int i = 0; i < 3; i++)
			{
				createMenuFades[i] = MathX.Fade01(createMenuFades[i], 12.0f);
				// Each class menu is scaled between 0.9 and 1.1 by its fade value passed through
				// the shared curve; only the selected menu has a non-zero target.
				createMenuTransform[i].localScale = VectorX.LerpV3(Vector3.one * 0.9f, Vector3.one * 1.1f, mainAnimationCurve.Evaluate(createMenuFades[i].x));
			}
		}
	}
	
	/// <summary>
	/// Defaults to class 0 and the first preview mode, binds the shared create texture to the
	/// screen image, then fades from the select panel to the create screen.
	/// </summary>
	public void enterCreateScreen()
	{
		createSelectClass(0);
		createCharacterImage.texture = createGetChaImage();
		createPreviewMode = 0;
		createPreviewButton[0].color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
		createPreviewButton[1].color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
		StartCoroutine(enterCreateScreen_Process());
	}
	private IEnumerator enterCreateScreen_Process()
	{
		yield return new WaitForSeconds(0.1f);
		groupCharacterSelectPanelControl.toggle(false);
		yield return new WaitForSeconds(0.58f);
		// The create screen frames the preview from y = 0.56; the select screen uses 0.38.
		avpCamera.transform.localPosition = new Vector3(0.0f, 0.56f, -3.2f);
		selectImageClear();
		avpCamera.targetTexture = createChaImage;
		groupCharacterCreateControl.toggle(true);
	}
	public void leaveCreateScreen()
	{
		StartCoroutine(leaveCreateScreen_Process());
	}
	private IEnumerator leaveCreateScreen_Process()
	{
		yield return new WaitForSeconds(0.1f);
		groupCharacterCreateControl.toggle(false);
		yield return new WaitForSeconds(0.58f);
		avpCamera.transform.localPosition = new Vector3(0.0f, 0.38f, -3.2f);
		createImageClear();
		groupCharacterSelectPanelControl.toggle(true);
	}
	
	/// <summary>
	/// classIndex must be 0 to 2. It selects controllers classIndex and classIndex + 3, one of the
	/// three menus, and the preview character at that index. Every controller is reset first, so
	/// switching classes never leaves two panels showing.
	/// </summary>
	public void createSelectClass(int classIndex)
	{
		createCharacter_SelectedIndex = classIndex;
		groupCharacterCreateClass_Control[0].reset();
		groupCharacterCreateClass_Control[1].reset();
		groupCharacterCreateClass_Control[2].reset();
		groupCharacterCreateClass_Control[3].reset();
		groupCharacterCreateClass_Control[4].reset();
		groupCharacterCreateClass_Control[5].reset();
		groupCharacterCreateClass_Control[createCharacter_SelectedIndex].toggle(true);
		groupCharacterCreateClass_Control[createCharacter_SelectedIndex + 3].toggle(true);
		createMenuFades[0] = Vector2.zero;
		createMenuGameObject[0].SetActive(false);
		createMenuFades[1] = Vector2.zero;
		createMenuGameObject[1].SetActive(false);
		createMenuFades[2] = Vector2.zero;
		createMenuGameObject[2].SetActive(false);
		createMenuFades[classIndex].x = 0.0f;
		createMenuFades[classIndex].y = 1.0f;
		createMenuGameObject[classIndex].SetActive(true);
		
		StartCoroutine(createCharacterPreview());
	}
	/// <summary>
	/// Poses the preview character for the chosen class in its default gear (createPreviewMode 0)
	/// or its avatar gear (any other mode), with slot 2 stripped. The camera is then pointed at the
	/// shared create texture.
	/// </summary>
	private IEnumerator createCharacterPreview()
	{
		avpCamera.gameObject.SetActive(false);
		avpCamera.targetTexture = null;
		yield return new WaitForEndOfFrame();
		ChaDirector cha = null;
		for (int i = 0; i < 3; i++)
		{
			bool matching = createCharacter_SelectedIndex == i;
			avpCharacter[i].gameObject.SetActive(matching);
			// Yields once per character inside the loop, so activations are spread over three
			// frames.
			yield return new WaitForEndOfFrame();
			if (matching == true)
			{cha = avpCharacter[i];}
		}
		yield return new WaitForEndOfFrame();
		cha.chaAnimation.playCostumeIdle();
		yield return new WaitForEndOfFrame();
		if (createPreviewMode == 0)
		{
			cha.recEquip(DataBaseCharacter.defaultWeapon[createCharacter_SelectedIndex], 0);
			cha.recEquip(DataBaseCharacter.defaultEquipment[createCharacter_SelectedIndex], 1);
		}
		else
		{
			cha.recEquip(DataBaseCharacter.defaultWeaponAvatar[createCharacter_SelectedIndex], 0);
			cha.recEquip(DataBaseCharacter.defaultEquipmentAvatar[createCharacter_SelectedIndex], 1);
		}
		cha.recStrip(2);
		yield return new WaitForEndOfFrame();
		
		while (cha.chaCustom.mrpQueue.Count > 0)
		{yield return new WaitForEndOfFrame();}
		
		yield return new WaitForEndOfFrame();
		cha.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		cha.chaAnimation.transform.localRotation = Quaternion.identity;
		yield return new WaitForSeconds(0.1f);
		avpCamera.targetTexture = createChaImage;
		avpCamera.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Opens the on-screen keyboard with the current name; mode 1 tells checkKeyboard to write the
	/// result back to createName.
	/// </summary>
	public void createSetName()
	{
		keyboardMode = 1;
		keyboard = TouchScreenKeyboard.Open(createName.text, TouchScreenKeyboardType.Default);
	}
	
	/// <summary>
	/// Swaps the highlight between the two preview buttons and re-equips the current class's
	/// preview character at once. Choosing the mode already shown does nothing.
	/// </summary>
	public void createPreviewModeToggle(int mode)
	{
		if (createPreviewMode != mode)
		{
			if (mode == 0)
			{
				createPreviewButton[0].color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
				createPreviewButton[1].color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
				ChaDirector cha = avpCharacter[createCharacter_SelectedIndex];
				cha.recEquip(DataBaseCharacter.defaultWeapon[createCharacter_SelectedIndex], 0);
				cha.recEquip(DataBaseCharacter.defaultEquipment[createCharacter_SelectedIndex], 1);
			}
			else
			{
				createPreviewButton[0].color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
				createPreviewButton[1].color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
				ChaDirector cha = avpCharacter[createCharacter_SelectedIndex];
				cha.recEquip(DataBaseCharacter.defaultWeaponAvatar[createCharacter_SelectedIndex], 0);
				cha.recEquip(DataBaseCharacter.defaultEquipmentAvatar[createCharacter_SelectedIndex], 1);
			}
			createPreviewMode = mode;
		}
	}
	
	/// <summary>
	/// The request uses the slot selected on the select screen. The class code is (index + 1) ×
	/// 100, so class 0 is sent as 100, the same mapping used to pick preview characters.
	/// </summary>
	public void createCharacter()
	{
		NetworkManager.main.reqCreateCharacter(selectCharacter_SelectedIndex, (createCharacter_SelectedIndex + 1) * 100, createName.text);
	}
	public void createCharacterComplete_UpdateUI(int slot)
	{
		StartCoroutine(createCharacterComplete_Process(slot));
	}
	/// <summary>
	/// Once creation succeeds, the slot entry is redrawn and its new character posed. The routine
	/// waits for the create screen to fade out, then returns the camera to select framing. It
	/// renders the slot image and after 0.58 s turns the camera back on, so the new slot shows a
	/// live preview.
	/// </summary>
	private IEnumerator createCharacterComplete_Process(int slot)
	{
		yield return new WaitForEndOfFrame();
		groupCharacterCreateControl.toggle(false);
		
		selectListSetContent(DataManager.dataAccount.dataCharacters[slot], selectList_UICollectors[slot]);

		ChaDirector cha = null;
		for (int i = 0; i < 3; i++)
		{
			bool matching = (int)(DataManager.dataAccount.dataCharacters[slot].classType) == ((i + 1) * 100);
			avpCharacter[i].gameObject.SetActive(matching);
			if (matching == true)
			{cha = avpCharacter[i];}
		}
		cha.chaAnimation.playCostumeIdle();
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < 3; i++)
		{
			if (DataManager.dataAccount.dataCharacters[slot].equipmentSetBase[i] > -1)
			{cha.recEquip(DataManager.dataAccount.dataCharacters[slot].equipmentSetBase[i], i);}
			else
			{cha.recStrip(i);}
		}
		cha.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		cha.chaAnimation.transform.localRotation = Quaternion.identity;
		yield return new WaitForEndOfFrame();

		while (cha.chaCustom.mrpQueue.Count > 0)
		{yield return new WaitForEndOfFrame();}
		
		// wait for transition
		while (groupCharacterCreateControl.fade.x > 0.0f)
		{yield return new WaitForEndOfFrame();}
		if (DataManager.dataAccount.dataCharacters[slot].State == DataStateCharacter.States.Active)
		{
			selectListButton[0].gameObject.SetActive(true);
			selectListButton[1].gameObject.SetActive(false);
		}
		else
		{
			selectListButton[0].gameObject.SetActive(false);
			selectListButton[1].gameObject.SetActive(true);
		}
		avpCamera.transform.localPosition = new Vector3(0.0f, 0.38f, -3.2f);

		yield return new WaitForEndOfFrame();
		yield return StartCoroutine(selectGetChaImage(slot));
		selectList_UICollectors[slot].uiRawImage[0].texture = selectChaImages[slot];
		selectList_UICollectors[slot].uiRawImage[0].color = Color.white;
		avpCamera.Render();
		
		yield return new WaitForSeconds(0.58f);
		avpCamera.gameObject.SetActive(true);
		groupCharacterSelectPanelControl.toggle(true);
	}
	/// <summary>
	/// Each creation failure shows a one-button notice with its own message.
	/// </summary>
	public void createCharacterFail_NameInvalid()
	{
		UINotice.Open(mainCanvas, "Notice", "Your character name is invalid please try again.", this,
			new bool[] {true, false, false}, new string[] {"OK", string.Empty, string.Empty}, new string[] {string.Empty, string.Empty, string.Empty}, new object[] {null, null, null});
	}
	public void createCharacterFail_NameExist()
	{
		UINotice.Open(mainCanvas, "Notice", "Your character name is already exist please try again.", this,
			new bool[] {true, false, false}, new string[] {"OK", string.Empty, string.Empty}, new string[] {string.Empty, string.Empty, string.Empty}, new object[] {null, null, null});
	}
	public void createCharacterFail_UpdateUI()
	{
		UINotice.Open(mainCanvas, "Notice", "Can't create new character please try again.", this,
			new bool[] {true, false, false}, new string[] {"OK", string.Empty, string.Empty}, new string[] {string.Empty, string.Empty, string.Empty}, new object[] {null, null, null});
	}

	/// <summary>
	/// Gets a 512×512 texture for this slot ready: built on first use, then released and re-created
	/// on each call. It waits until the GPU copy exists. The camera is left disabled and targeted
	/// at the texture, so nothing is drawn until the caller calls Render.
	/// </summary>
	public IEnumerator selectGetChaImage(int index)
	{
		if (avpCamera.gameObject.activeSelf == true)
		{avpCamera.gameObject.SetActive(false);}
		
		if (!selectChaImages.ContainsKey(index))
		{
			selectChaImages[index] = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
			selectChaImages[index].name = "CharacterAvatar" + index;
			selectChaImages[index].anisoLevel = 0;
			selectChaImages[index].filterMode = FilterMode.Bilinear;
			selectChaImages[index].wrapMode = TextureWrapMode.Clamp;
			selectChaImages[index].generateMips = false;
			selectChaImages[index].mipMapBias = 0.25f;
			selectChaImages[index].antiAliasing = 2;
		}
		selectChaImages[index].Release();
		avpCamera.targetTexture = selectChaImages[index];
		avpCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		selectChaImages[index].Create();
		while (selectChaImages[index].IsCreated() == false)
		{yield return new WaitForEndOfFrame();}
	}
	
	private void selectImageClear()
	{
		avpCamera.targetTexture = null;
	}
	
	/// <summary>
	/// Binds the camera to the shared create texture, building it the first time only, and returns
	/// it. Unlike the slot textures, it is not released before Create.
	/// </summary>
	public RenderTexture createGetChaImage()
	{
		if (avpCamera.gameObject.activeSelf == true)
		{avpCamera.gameObject.SetActive(false);}
		
		if (createRTTInitialized == false)
		{
			createChaImage = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);
			createChaImage.name = "CharacterAvatar";
			createChaImage.anisoLevel = 0;
			createChaImage.filterMode = FilterMode.Bilinear;
			createChaImage.wrapMode = TextureWrapMode.Clamp;
			createChaImage.generateMips = false;
			createChaImage.mipMapBias = 0.25f;
			createChaImage.antiAliasing = 2;
			createRTTInitialized = true;
		}
		avpCamera.targetTexture = createChaImage;
		avpCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		createChaImage.Create();
		return createChaImage;
	}
	
	private void createImageClear()
	{
		avpCamera.targetTexture = null;
	}
	
	/// <summary>
	/// Builds the preview rig once per instance: a root at y = -500, a camera, a background
	/// billboard and three preview characters created a frame apart. The camera replaces whatever
	/// object the avpCamera field held before.
	/// </summary>
	public IEnumerator avpInitialize()
	{
		if (avpInitialized == false)
		{
			avpRoot = new GameObject("AvatarPreviewGroup").transform;
			// Placed 500 units below the origin; the camera's 1 to 10 clip range keeps it to the
			// preview characters and the billboard.
			avpRoot.transform.position = new Vector3(0.0f, -500.0f, 0.0f);
			avpRoot.transform.rotation = Quaternion.identity;

			avpCamera = new GameObject("AvatarPreview_Camera").AddComponent<Camera>();
			avpCamera.transform.SetParent(avpRoot);
			avpCamera.transform.localPosition = new Vector3(0.0f, 0.38f, -3.2f);
			avpCamera.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			// A depth of -5 puts this camera before cameras with higher depth, and it is disabled
			// below until a routine needs it.
			avpCamera.depth = -5.0f;
			avpCamera.fieldOfView = 36.0f;
			avpCamera.nearClipPlane = 1.0f;
			avpCamera.farClipPlane = 10.0f;
			avpCamera.clearFlags = CameraClearFlags.SolidColor;
			avpCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			avpCamera.useOcclusionCulling = false;
			
			GameObject avpBG = new GameObject("AvatarPreview_BG");
			avpBG.AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>("GUI/Meshes/stmPlant_SharedBillboard_bounds2x");
			MeshRenderer bgRenderer = avpBG.AddComponent<MeshRenderer>();
			bgRenderer.sharedMaterial = Resources.Load<Material>("GUI/Materials/matGUI_AvatarPreviewBG_Login");
			bgRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			bgRenderer.receiveShadows = false;
			avpBG.transform.SetParent(avpRoot);
			avpBG.transform.localPosition = new Vector3(0.0f, 0.28f, 2.96f);
			avpBG.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			avpBG.transform.localScale = new Vector3(18.0f, 18.0f, 18.0f);
			
			avpCamera.gameObject.SetActive(false);
			yield return new WaitForEndOfFrame();
			// initial preview
			avpCharacter[0] = ClientManager.main.createNewCharacter(false, ChaDirector.modes.CostumeStage, avpChaObject[0], Vector3.zero, -100, "AvatarPreview_Alan", DataBaseCharacter.types.Swordsman, 0, 0, -1, -1, -1);
			yield return new WaitForEndOfFrame();
			avpCharacter[1] = ClientManager.main.createNewCharacter(false, ChaDirector.modes.CostumeStage, avpChaObject[1], Vector3.zero, -200, "AvatarPreview_Elona", DataBaseCharacter.types.Archer, 0, 0, -1, -1, -1);
			yield return new WaitForEndOfFrame();
			avpCharacter[2] = ClientManager.main.createNewCharacter(false, ChaDirector.modes.CostumeStage, avpChaObject[2], Vector3.zero, -300, "AvatarPreview_Stella", DataBaseCharacter.types.Magician, 0, 0, -1, -1, -1);
			yield return new WaitForEndOfFrame();
			// Every preview character stands at the rig origin facing the camera; only the one for
			// the current class is kept active.
			for (int i = 0; i < 3; i++)
			{
				avpCharacter[i].transform.SetParent(avpRoot);
				avpCharacter[i].transform.localPosition = Vector3.zero;
				avpCharacter[i].transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			}
			avpInitialized = true;
		}
	}
	
	/// <summary>
	/// Checks the keyboard every frame until it reports done, then applies the text for the current
	/// mode and clears the mode so it is read only once.
	/// </summary>
	private void checkKeyboard()
	{
		if (keyboard != null && keyboardMode != 0)
		{
			if (keyboard.done == true)
			{
				string kbvalue;
				switch (keyboardMode)
				{
					case 1:
						kbvalue = keyboard.text;
						// Blank or whitespace-only input puts back the "Character Name"
						// placeholder.
						if (kbvalue.Trim() == string.Empty || string.IsNullOrEmpty(kbvalue))
						{createName.text = "Character Name";}
						else
						{createName.text = kbvalue;}
						break;
				}
				keyboardMode = 0;
			}
		}
	}

	/// <summary>
	/// Creates the shop UI from its prefab and moves its checkout node under shopCheckoutRoot, so
	/// the checkout appears inside this screen.
	/// </summary>
	private void shopInitilize()
	{
		GameObject shopUI = Instantiate(shopObject) as GameObject;
		UIShop shopComp = shopUI.GetComponent<UIShop>();
		shopComp.nodeCheckout.SetParent(shopCheckoutRoot);
	}

	/// <summary>
	/// Frees the GPU memory of every preview texture. The textures stay in the static dictionary,
	/// and selectGetChaImage calls Create again before reuse.
	/// </summary>
	void OnDestroy()
	{
		if (this.avpCamera != null)
		{this.avpCamera.targetTexture = null;}
		foreach (KeyValuePair<int, RenderTexture> chaImage in selectChaImages)
		{
			if (chaImage.Value != null && chaImage.Value.IsCreated())
			{chaImage.Value.Release();}
		}
		if (createChaImage != null && createChaImage.IsCreated())
		{createChaImage.Release();}
	}
}
