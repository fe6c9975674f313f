/*
 * Drives UI panel fades and builds the entries that the inventory, skill and upgrade lists show.
 * CanvasGroupControl and ButtonControl keep a current and a target fade in one vector: toggle only
 * sets the target, and a per-frame update call moves the current value toward it, applies the
 * alpha and switches the GameObject on or off. The static panel controls are shared across the
 * game and need initial before their first update. The slot builders read account data from
 * DataManager, drop worn equipment through getAllCharEqFx and contain, and fill name, description,
 * icon and attribute text per item.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UIX {

	// CanvasGroup ========================================
	public class CanvasGroupControl{
		// Attribute
		private CanvasGroup canvasGroup_;
		/// <summary>
		/// Cached from the group's own GameObject whenever canvasGroup is assigned.
		/// </summary>
		public RectTransform canvasRect;
		/// <summary>
		/// x moves toward y inside update; toggle sets only y, to 0 or 1, while initial, reset and
		/// show set both at once.
		/// </summary>
		public Vector2 fade = Vector2.zero; // fade current/target
		public bool enabled = false;
		/// <summary>
		/// Set back to 0 by initial and reset; nothing else in this class uses it.
		/// </summary>
		public int tab = 0;

		public CanvasGroup canvasGroup{
			get { 
				return canvasGroup_; 
			}
			// Assigning null throws NullReferenceException at GetComponent, so initial needs a
			// real group.
			set { 
				canvasGroup_ = value; 
				canvasRect = value.GetComponent<RectTransform>(); 
			}
		}

		/// <summary>
		/// Puts the panel straight into its final state with no fade, so the first update has
		/// nothing to animate.
		/// </summary>
		public void initial(CanvasGroup newCanvasGroup, bool newEnabled = false){
			this.canvasGroup = newCanvasGroup;
			this.enabled = newEnabled;
			this.tab = 0;

			if(this.enabled){
				this.fade = Vector2.one;
				this.canvasGroup.alpha = 1;
				this.canvasGroup.gameObject.SetActive(true);
			}else{
				this.fade = Vector2.zero;
				this.canvasGroup.alpha = 0;
				this.canvasGroup.gameObject.SetActive(false);
			}
		}
		
		// enable Method
		public void toggle(){
			toggle(!this.enabled);
		}
		/// <summary>
		/// Only records the target; alpha and active state change on later update calls, so a
		/// toggled panel that is never updated stays as it was.
		/// </summary>
		public void toggle(bool value){
			this.enabled = value;

			// set target in default
			this.fade.y = this.enabled ? 1f : 0f;
		}
		
		// === forced surpass
		// reset
		public void reset(){
			// off
			this.enabled = false;
			// surpass fade ease
			this.fade = Vector2.zero;
			// reset tab
			this.tab = 0;
			// force close
			if( this.canvasGroup != null ){
				// Alpha and active state are forced to match the zeroed fade, so a later update
				// does not animate from an old value; the null guard lets reset and show run
				// before initial.
				this.canvasGroup.alpha = 0;
				this.canvasGroup.gameObject.SetActive(false);
			}
		}
		// force show
		public void show(){
			// on
			this.enabled = true;
			// surpass fade ease
			this.fade = Vector2.one;
			// force show
			if( this.canvasGroup != null ){
				this.canvasGroup.alpha = 1;
				this.canvasGroup.gameObject.SetActive(true);
			}
		}

		// Slide Update
		public void update(AnimationCurve panelSlideCurve){
			// At the default speed of 3.2 per second a full fade from 0 to 1 takes 1 / 3.2 =
			// 0.3125 seconds.
			update(panelSlideCurve, 3.2f, Time.deltaTime);
		}
		public void update(AnimationCurve panelSlideCurve, float speed){
			update(panelSlideCurve, speed, Time.deltaTime);
		}
		/// <summary>
		/// time is the step length in seconds; the shorter overloads pass Time.deltaTime, so their
		/// fades follow Time.timeScale.
		/// </summary>
		public void update(AnimationCurve panelSlideCurve, float speed, float time){
			// fade ease
			if( fade.x != fade.y ){
				// fade in-hold-out
				fade.x += time * (speed * (fade.x < fade.y ? 1:-1));
				// over fade x
				fade.x = Mathf.Clamp01(fade.x);
				// Example: speed 3.2, time 0.1 and current 0.9 toward 1 give 1.22, clamped to 1,
				// so the fade lands exactly on the target and stops; the curve then maps that
				// progress to the alpha.
				canvasGroup.alpha = panelSlideCurve.Evaluate(fade.x);
			}

			// visible check
			if( canvasGroup.alpha <= 0f && !enabled ){
				// disable
				if( canvasGroup.gameObject.activeSelf ){
					// Deactivation waits until the alpha has reached zero and the panel is off, so
					// a fade-out finishes visibly first.
					canvasGroup.gameObject.SetActive(false);
				}
			}else{
				// enable
				if( !canvasGroup.gameObject.activeSelf ){
					// Any other state reactivates the object, so toggle(true) on a hidden panel
					// shows it again on the next update, fading up from zero.
					canvasGroup.gameObject.SetActive(true);
				}
			}
		}
	}


	// Button Control ========================================
	public class ButtonControl{
		// Attribute
		private Image image_;
		private RectTransform imageRect;
		public Vector2 fade = Vector2.zero; // fade current/target
		public bool enabled = false;
		
		/// <summary>
		/// Working copy of the image colour; only its alpha changes, and it is written back to the
		/// image on each fade step.
		/// </summary>
		Color color = Color.white;
		Color[] colorBlend = new Color[2]{Color.white, Color.clear};
		/// <summary>
		/// The image's starting alpha, taken by initial; update scales the fade by it, so an image
		/// that starts half transparent never fades above that.
		/// </summary>
		float colorAlphaMax = 1f;

		public Image image{
			get { 
				return image_; 
			}
			set { 
				image_ = value; 
				imageRect = value.GetComponent<RectTransform>(); 
			}
		}

		/// <summary>
		/// Uses whatever enabled already holds, unlike CanvasGroupControl.initial which takes it as
		/// a parameter, and leaves the image's alpha untouched.
		/// </summary>
		public void initial(Image newImage){
			this.image = newImage;
			
			this.color = newImage.color;
			this.colorAlphaMax = color.a;

			if(this.enabled){
				this.fade = Vector2.one;
				this.image.gameObject.SetActive(true);
			}else{
				this.fade = Vector2.zero;
				this.image.gameObject.SetActive(false);
			}
		}

		// enable Method
		public void toggle(){
			this.enabled = !this.enabled;
			
			// set target in default
			this.fade.y = this.enabled ? 1f : 0f;
		}
		public void toggle(bool value){
			this.enabled = value;
			
			// set target in default
			this.fade.y = this.enabled ? 1f : 0f;
		}
		// reset
		public void reset(){
			// off
			this.enabled = false;
			// surpass fade ease
			this.fade = Vector2.zero;
			// force close
			if( this.image != null ){
				// The stored colour's alpha is zeroed as well, so the visible check in update
				// keeps the image hidden until a toggle raises the target.
				this.color.a = 0f;
				this.image.color = color;
				this.image.gameObject.SetActive(false);
			}
		}
		
		// Slide Update
		public void update(AnimationCurve panelSlideCurve){
			update(panelSlideCurve, 3.2f);
		}
		public void update(AnimationCurve panelSlideCurve, float speed){
			// fade ease
			if( fade.x != fade.y ){
				// fade in-hold-out
				fade.x += Time.deltaTime * (speed * (fade.x < fade.y ? 1:-1));
				// over fade x
				fade.x = Mathf.Clamp01(fade.x);
				// Example: a starting alpha of 0.8 and fade 0.5 give an image alpha of 0.4.
				color.a = fade.x * colorAlphaMax;
				image.color = color;
			}

			// visible check
			if( color.a <= 0f && !enabled ){
				// disable
				if( image.gameObject.activeSelf ){
					// Deactivation waits until the stored alpha is zero and the button is off, so
					// a fade-out completes before the object disappears.
					image.gameObject.SetActive(false);
				}
			}else{
				// enable
				if( !image.gameObject.activeSelf ){
					image.gameObject.SetActive(true);
				}
			}
		}
		/// <summary>
		/// Fades at real-time speed whatever Time.timeScale is; with timeScale 0 the whole method
		/// does nothing, which also keeps the division below from dividing by zero.
		/// </summary>
		public void updateIgnoreScaleTime(AnimationCurve panelSlideCurve, float speed){
			if(Time.timeScale > 0){
				
				// fade ease
				if( fade.x != fade.y ){
					// fade in-hold-out
					float timeNormal = Time.deltaTime * (1f / Time.timeScale);
					// Dividing the scaled frame time by timeScale recovers real seconds: timeScale
					// 0.5 and deltaTime 0.01 give 0.02.
					fade.x += timeNormal * (speed * (fade.x < fade.y ? 1:-1));
					// over fade x
					fade.x = Mathf.Clamp01(fade.x);
					
					color.a = fade.x;
					image.color = color;
				}
				
				// visible check
				if( color.a <= 0f && !enabled ){
					// disable
					if( image.gameObject.activeSelf ){
						image.gameObject.SetActive(false);
					}
				}else{
					// enable
					if( !image.gameObject.activeSelf ){
						image.gameObject.SetActive(true);
					}
				}
				
			}
		}
	}

	// Inventory Slot ========================================
	public class InventorySlot{
		/// <summary>
		/// Position in the account list the slot was built from (equipment, usable items or the
		/// current character's skills), not an item id.
		/// </summary>
		public int RefSlotIndex;
		/// <summary>
		/// Data-table id of the item or skill, also used to look up icons and localized text.
		/// </summary>
		public int BaseID;
		/// <summary>
		/// Per-item id for equipment; -1 for usable items and skills.
		/// </summary>
		public int UniqueID;
		public UIX.InventorySlot.enumType Type;
		/// <summary>
		/// Stack size for usable items; skill slots store the skill level here.
		/// </summary>
		public int quantity;
		public string desc;
		public string name;
		public Sprite icon;
		/// <summary>
		/// Rich-text summary of base effects and upgrade bonuses; only equipment slots fill it.
		/// </summary>
		public string attribute;
		/// <summary>
		/// Read from flag 0 of the item's table entry.
		/// </summary>
		public bool destroyable;
		/// <summary>
		/// True when the item's uc count is above zero.
		/// </summary>
		public bool upgradeFlag;

		public enum enumType{
			/// <summary>
			/// Only nonItem and usable get explicit values; the rest follow on, so valuable is 2,
			/// equipment 3 and CraftItem 4.
			/// </summary>
			nonItem = -1, usable = 1, valuable, equipment, CraftItem
		};
	}

	// CG UI ========================================
	// Splash Panel ---------------------------
	public static CanvasGroupControl groupSplash = new CanvasGroupControl();
	// Login Panel ---------------------------
	public static CanvasGroupControl groupLogin = new CanvasGroupControl();
	
	// Character Manage Panel ---------------------------
	public static CanvasGroupControl groupCharacterManageControl = new CanvasGroupControl();
	/// <summary>
	/// Each static control starts without a CanvasGroup and needs initial before update, whose
	/// accesses are unguarded.
	/// </summary>
	public static CanvasGroupControl groupCharacterSelectPanelControl = new CanvasGroupControl();
	public static CanvasGroupControl groupCharacterDeletePanelControl = new CanvasGroupControl();
	public static CanvasGroupControl groupCharacterCreateControl = new CanvasGroupControl();

	// Loading Panel ---------------------------
	public static CanvasGroupControl groupLoading = new CanvasGroupControl();

	// Lobby Panel ---------------------------
	public static CanvasGroupControl groupLobbyMenuBar = new CanvasGroupControl();
	public static CanvasGroupControl groupLobbyMenuBar_Info = new CanvasGroupControl();
	public static CanvasGroupControl groupLobbyMenuBar_Currency = new CanvasGroupControl();
	public static CanvasGroupControl groupLobbyMenu = new CanvasGroupControl();
	public static CanvasGroupControl groupLobbyBattle = new CanvasGroupControl();
	public static CanvasGroupControl groupLobbyCharacterControl = new CanvasGroupControl();
	public static CanvasGroupControl groupLobbyMercenarySelect = new CanvasGroupControl();
	public static CanvasGroupControl groupLobbyUnitInspect = new CanvasGroupControl();
	// Tab Panel ---------------------------
	public static CanvasGroupControl groupCustomShop0 = new CanvasGroupControl();
	public static CanvasGroupControl groupCustomOption0 = new CanvasGroupControl();

	// Play Panel ---------------------------
	public static CanvasGroupControl groupPlayStatus = new CanvasGroupControl();
	public static CanvasGroupControl groupPlayProgress = new CanvasGroupControl();
	public static CanvasGroupControl groupPlayController = new CanvasGroupControl();

	public static CanvasGroupControl groupStageEventBG = new CanvasGroupControl();
	public static CanvasGroupControl groupMissionEventStart = new CanvasGroupControl();
	public static CanvasGroupControl groupMissionEventComplete = new CanvasGroupControl();

	public static CanvasGroupControl groupMissionWarn = new CanvasGroupControl();
	public static CanvasGroupControl groupMissionEnemyStronger = new CanvasGroupControl();
	
	public static CanvasGroupControl groupMissionDamageEfxHard = new CanvasGroupControl();
	public static CanvasGroupControl groupMissionDamageEfxSoft = new CanvasGroupControl();
	public static CanvasGroupControl groupMissionDamageEfxDead = new CanvasGroupControl();
	public static CanvasGroupControl groupMissionDamageEfxVictory = new CanvasGroupControl();

	public static CanvasGroupControl groupBattleEventStart = new CanvasGroupControl();
	public static CanvasGroupControl groupBattleEventEnd = new CanvasGroupControl();

	// Story Panel ---------------------------
	public static CanvasGroupControl groupStory = new CanvasGroupControl();

	// Notice Panel ---------------------------
	public static CanvasGroupControl groupNotice = new CanvasGroupControl();
	
	// Mask Panel ---------------------------
	public static CanvasGroupControl groupTransition = new CanvasGroupControl();
	// ---------------

	public static Color[] colorAlpha = new Color[2]{new Color(1f, 1f, 1f, 0f), // disable
													new Color(1f, 1f, 1f, 1f)}; // enable

	/// <summary>
	/// Indexed in the listed order, so index 0 is the E entry; entries built with three arguments
	/// get the Color constructor's default alpha of 1.
	/// </summary>
	public static Color[] colorMissionRankEfx = {new Color(0f, 1f, 0.125f, 1f),	// E
												new Color(0.25f, 0.359375f, 1f), // D
												new Color(1f, 0f, 0f), // R
												new Color(1f, 0.625f, 0f)}; // G
	
	
	/// <summary>
	/// Lists owned equipment of one type that the given class may use and that no character wears.
	/// RefSlotIndex keeps the position in dataItemEquipment so the caller can reach the state entry
	/// again.
	/// </summary>
	public static List<UIX.InventorySlot> BuildInventorySlot(DataBaseItemEquipment.Types EquipType, DataBaseCharacter.types classReq){
		List<UIX.InventorySlot> buildInventorySlot = new List<UIX.InventorySlot>();
		int[] charEqSet = getAllCharEqFx(UIX.getCharEqType.HideAll);	// 전체 캐릭터의 착용중인 아이템 리스트 받아오기
		
		LocalizeManager localEquip = ClientManager.loadLocalize ("ItemEquip");
		for (int i = 0; i < DataManager.dataAccount.dataItemEquipment.Count; i++) {
			DataBaseItemEquipment item = DataBase.AccessData<DataBaseItemEquipment>(DataManager.dataAccount.dataItemEquipment [i].id);
			// Example: with classReq AllClass every item of EquipType passes the class test, but
			// an item whose uid sits in any character's six equipment slots is still left out.
			if(item.type == EquipType && checkClassReq(item.requireClass, classReq) && !contain(charEqSet, DataManager.dataAccount.dataItemEquipment[i].uid)){
				UIX.InventorySlot slot = new UIX.InventorySlot();
				slot.RefSlotIndex = i;
				slot.BaseID = DataManager.dataAccount.dataItemEquipment[i].id;
				slot.UniqueID = DataManager.dataAccount.dataItemEquipment[i].uid;
				slot.Type = UIX.InventorySlot.enumType.equipment;
				slot.icon = ClientManager.getItemIcon(slot.BaseID);
				// Text keys pad the id to six digits, so id 1203 reads 001203>desc and
				// 001203>name.
				slot.desc = localEquip.getContent(string.Format("{0:000000}>desc", slot.BaseID)).text;
				slot.name = localEquip.getContent(string.Format("{0:000000}>name", slot.BaseID)).text;
				slot.destroyable = item.getFlagValue(0);
				slot.attribute = GetEquipmentAttributeDescription(item, DataManager.dataAccount.dataItemEquipment[i]);
				slot.upgradeFlag = DataManager.dataAccount.dataItemEquipment[i].uc > 0;
				buildInventorySlot.Add(slot);
			}
		}
		
		return buildInventorySlot;
	}
	public enum getCharEqType{
		HideAll, HideAll_ExceptSelf
	}
	private static int[] getAllCharEqFx(UIX.getCharEqType ty){
		// Six cells per character in character order; with three characters the array has 18 cells
		// and character 1's third slot lands at index 8.
		int[] charEqSetList = new int[DataManager.dataAccount.dataCharacters.Count * 6];		// 전체 캐릭터 * 6개 크기로 배열을 만들고
		for(int i = 0 ; i < DataManager.dataAccount.dataCharacters.Count ; i++){
			switch (ty) {
				case UIX.getCharEqType.HideAll:
					for(int j = 0 ; j < 6 ; j++){
						charEqSetList[i*6+j] = DataManager.dataAccount.dataCharacters[i].equipmentSet[j];	// 각각의 캐릭터에 대하여 착용중인 장비를 검색
					}
					break;
			
				case UIX.getCharEqType.HideAll_ExceptSelf:
					// The playing character's block is left at zero, so its own worn items are not
					// treated as worn and stay listable.
					if(i != DataManager.dataAccount.chaPlayingSlot){
						for(int j = 0 ; j < 6 ; j++){
							charEqSetList[i*6+j] = DataManager.dataAccount.dataCharacters[i].equipmentSet[j];	// 각각의 캐릭터에 대하여 착용중인 장비를 검색
						}
					}
					break;

				default:
					break;
			}
		}
		return charEqSetList;	// UID를 리턴
	}
	/// <summary>
	/// Callers pass the item's requirement first and the wanted class second: AllClass as the
	/// wanted class accepts every item, otherwise the two must match exactly.
	/// </summary>
	private static bool checkClassReq(DataBaseCharacter.types charClass, DataBaseCharacter.types classReq){
		if(classReq == DataBaseCharacter.types.AllClass) {return true;}
		else{ if(classReq == charClass){return true;}else{return false;}}
	}
	
	/// <summary>
	/// Builds slots for one category: usable items come with their stack count, equipment comes
	/// unfiltered by type but still without anything a character wears, and any other type logs a
	/// warning and yields an empty list.
	/// </summary>
	public static List<UIX.InventorySlot> BuildInventorySlot(UIX.InventorySlot.enumType Type){
		
		List<UIX.InventorySlot> buildInventorySlot = new List<UIX.InventorySlot>();
		switch (Type) {
			case UIX.InventorySlot.enumType.usable:
				LocalizeManager localUsable = ClientManager.loadLocalize ("ItemUse");
				for (int i = 0; i < DataManager.dataAccount.dataItemUsable.Count; i++) {
					DataBaseItemUsable item = DataBase.AccessData<DataBaseItemUsable>(DataManager.dataAccount.dataItemUsable [i].id);
					UIX.InventorySlot slot = new UIX.InventorySlot();
					slot.RefSlotIndex = i;
					slot.BaseID = DataManager.dataAccount.dataItemUsable[i].id;
					slot.UniqueID = -1;
					slot.Type = UIX.InventorySlot.enumType.usable;
					slot.icon = ClientManager.getItemIcon(slot.BaseID);
					slot.quantity = DataManager.dataAccount.dataItemUsable[i].quan;
					slot.desc = localUsable.getContent(string.Format("{0:000000}>desc", slot.BaseID)).text;
					slot.name = localUsable.getContent(string.Format("{0:000000}>name", slot.BaseID)).text;
					slot.destroyable = item.getFlagValue(0);
					buildInventorySlot.Add(slot);
				}
				break;
			case UIX.InventorySlot.enumType.equipment:
				LocalizeManager localEquip = ClientManager.loadLocalize ("ItemEquip");
				int[] charEqSet = getAllCharEqFx(UIX.getCharEqType.HideAll);	// 전체 캐릭터의 착용중인 아이템 리스트 받아오기
				for (int i = 0; i < DataManager.dataAccount.dataItemEquipment.Count; i++) {
					if(!contain(charEqSet, DataManager.dataAccount.dataItemEquipment[i].uid)){
						DataBaseItemEquipment item = DataBase.AccessData<DataBaseItemEquipment>(DataManager.dataAccount.dataItemEquipment [i].id);
						UIX.InventorySlot slot = new UIX.InventorySlot();
						slot.RefSlotIndex = i;
						slot.BaseID = DataManager.dataAccount.dataItemEquipment[i].id;
						slot.UniqueID = DataManager.dataAccount.dataItemEquipment[i].uid;
						slot.Type = UIX.InventorySlot.enumType.equipment;
						slot.icon = ClientManager.getItemIcon(slot.BaseID);
						slot.desc = localEquip.getContent(string.Format("{0:000000}>desc", slot.BaseID)).text;
						slot.name = localEquip.getContent(string.Format("{0:000000}>name", slot.BaseID)).text;
						slot.destroyable = item.getFlagValue(0);
						slot.attribute = GetEquipmentAttributeDescription(item, DataManager.dataAccount.dataItemEquipment[i]);
						slot.upgradeFlag = DataManager.dataAccount.dataItemEquipment[i].uc > 0;
						buildInventorySlot.Add(slot);
					}
				}
				break;
				
			default:
				Debug.LogWarning("wrong function");
				break;
		}
		
		return buildInventorySlot;
	}

	/// <summary>
	/// Keeps the current character's learned skills whose ids are in skillSet, in the character's
	/// own order; ids in skillSet that the character lacks produce no slot.
	/// </summary>
	private static List<UIX.InventorySlot> BuildInventorySlotSkill(int[] skillSet){
		List<UIX.InventorySlot> buildInventorySlot = new List<UIX.InventorySlot>();
		LocalizeManager localUsable = ClientManager.loadLocalize ("Skill");
		
		DataStateCharacter cha = DataManager.dataAccount.getCurrentCharacter();
		for (int i = 0; i < cha.dataSkill.Count; i++) {
			if(UIX.contain(skillSet, cha.dataSkill[i].id)){
				UIX.InventorySlot slot = new UIX.InventorySlot();
				slot.RefSlotIndex = i;
				slot.BaseID = cha.dataSkill[i].id;
				slot.UniqueID = -1;
				slot.Type = UIX.InventorySlot.enumType.nonItem;
				// Integer division drops the last four digits, so skill id 230105 uses icon 23 and
				// text key 000023>name; ids differing only in those digits share icon and text.
				slot.icon = ClientManager.getSkillIcon( (slot.BaseID / 10000) );
				slot.quantity = cha.dataSkill[i].lv;
				slot.desc = localUsable.getContent(string.Format("{0:000000}>desc", Mathf.FloorToInt( (slot.BaseID / 10000) ) )).text;
				slot.name = localUsable.getContent(string.Format("{0:000000}>name", Mathf.FloorToInt( (slot.BaseID / 10000) ) )).text;
				buildInventorySlot.Add(slot);
			}
		}
		return buildInventorySlot;
	}
	/// <summary>
	/// Linear scan that stops at the first match; an empty array returns false.
	/// </summary>
	static bool contain(int[] intArray, int find){
		bool buff = false;
		for (int i = 0; i < intArray.Length; i++) {
			if(intArray[i] == find){
				buff = true;
				break;
			}
		}
		
		return buff;
	}
	/// <summary>
	/// The three skill wrappers differ only in which id list from DataBaseCharacter filters the
	/// current character's skills; the mercenary list takes no class argument.
	/// </summary>
	public static List<UIX.InventorySlot> BuildInventorySlotSkillActive(){
		return BuildInventorySlotSkill(DataBaseCharacter.getSkillActiveList(DataManager.dataAccount.getCurrentCharacter().classType));
	}
	public static List<UIX.InventorySlot> BuildInventorySlotSkillPassive(){
		return BuildInventorySlotSkill(DataBaseCharacter.getSkillPassiveList(DataManager.dataAccount.getCurrentCharacter().classType));
	}
	public static List<UIX.InventorySlot> BuildInventorySlotSkillMercenary(){
		return BuildInventorySlotSkill(DataBaseCharacter.getMercenarySkillPassiveList());
	}
	/// <summary>
	/// Lists equipment for the upgrade screen: items worn by other characters are dropped but the
	/// playing character's stay, and only items with table flag 2 whose type falls in the chosen
	/// category are kept.
	/// </summary>
	public static List<UIX.InventorySlot> BuildInventorySlotUpgrade(ConfigUpgrade.CategoryGroup CategoryGroup){
		List<UIX.InventorySlot> buildInventorySlot = new List<UIX.InventorySlot>();
		
		LocalizeManager localEquip = ClientManager.loadLocalize ("ItemEquip");
		int[] charEqSet = getAllCharEqFx(UIX.getCharEqType.HideAll_ExceptSelf);	// 전체 캐릭터의 착용중인 아이템 리스트 받아오기
		
		for (int i = 0; i < DataManager.dataAccount.dataItemEquipment.Count; i++) {
			if(!contain(charEqSet, DataManager.dataAccount.dataItemEquipment[i].uid)){
				DataBaseItemEquipment item = DataBase.AccessData<DataBaseItemEquipment>(DataManager.dataAccount.dataItemEquipment [i].id);
				if(item.getFlagValue(2)){
					bool checkSelect = false;
					// ALL and Equipment rely on the declaration order of
					// DataBaseItemEquipment.Types: ALL keeps types declared before Gauntlet,
					// Equipment keeps Gauntlet through Hat inclusive; any other category selects
					// nothing.
					switch (CategoryGroup) {
						case ConfigUpgrade.CategoryGroup.ALL:
							if(item.type < DataBaseItemEquipment.Types.Gauntlet) { checkSelect = true; }
							break;
						case ConfigUpgrade.CategoryGroup.Equipment:
							if(item.type >= DataBaseItemEquipment.Types.Gauntlet && item.type <= DataBaseItemEquipment.Types.Hat) { checkSelect = true; }
							break;
						case ConfigUpgrade.CategoryGroup.Accessory:
							if( item.type == DataBaseItemEquipment.Types.Talisman || 
							    item.type == DataBaseItemEquipment.Types.Amulet || 
							    item.type == DataBaseItemEquipment.Types.Ring) { checkSelect = true; }
							break;
						default:
							break;
					}

					if(checkSelect){
						UIX.InventorySlot slot = new UIX.InventorySlot();
						slot.RefSlotIndex = i;
						slot.BaseID = DataManager.dataAccount.dataItemEquipment[i].id;
						slot.UniqueID = DataManager.dataAccount.dataItemEquipment[i].uid;
						slot.Type = UIX.InventorySlot.enumType.equipment;
						slot.icon = ClientManager.getItemIcon(slot.BaseID);
						slot.desc = localEquip.getContent(string.Format("{0:000000}>desc", slot.BaseID)).text;
						slot.name = localEquip.getContent(string.Format("{0:000000}>name", slot.BaseID)).text;
						slot.destroyable = item.getFlagValue(0);
						slot.attribute = GetEquipmentAttributeDescription(item, DataManager.dataAccount.dataItemEquipment[i]);
						slot.upgradeFlag = DataManager.dataAccount.dataItemEquipment[i].uc > 0;
						buildInventorySlot.Add(slot);
					}
				}
			}
		}
		
		return buildInventorySlot;
	}

	/// <summary>
	/// Returns one rich-text line: base effects joined by commas, then upgrade bonuses inside a
	/// colour tag, all wrapped in a size tag.
	/// </summary>
	private static string GetEquipmentAttributeDescription(DataBaseItemEquipment equipmentData, DataStateItemEquipment equipmentState){
		StringBuilder st  = new StringBuilder(50);
		StringBuilder stUpgrade  = new StringBuilder(50);
		
		st.Append("<size=22>");
		stUpgrade.Append("  <color=#44ff44ff>");
		
		// readonly
		for(int i = 0; i < equipmentData.effect.Count; i++){
			st.Append(equipmentData.effect[i].getAttribteString());
			if(i < equipmentData.effect.Count - 1){ st.Append(", "); }
		}

		// upgrade
		int plusUpgrded = 0;
		// Bonuses are read only when uc is positive; the four up cells stand for HP, Atk, Def and
		// Cri, and zero cells are skipped.
		if(equipmentState.uc > 0){
			for(int i = 0; i < 4; i++){
				if(equipmentState.up[i] != 0){
					// plusUpgrded counts bonuses already written, so separators go only between
					// them; effects A and B with up {0,3,0,2} give <size=22>A, B
					// <color=#44ff44ff>+Atk 3, +Cri 2</color></size>.
					if(plusUpgrded > 0) {stUpgrade.Append(", ");}
					if(i==0) {stUpgrade.Append("+HP "); stUpgrade.Append(equipmentState.up[0]);}
					else if(i==1) {stUpgrade.Append("+Atk "); stUpgrade.Append(equipmentState.up[1]);}
					else if(i==2) {stUpgrade.Append("+Def "); stUpgrade.Append(equipmentState.up[2]);}
					else if(i==3) {stUpgrade.Append("+Cri "); stUpgrade.Append(equipmentState.up[3]);}
					plusUpgrded++;
				}
			}
		}
		
		// upgrade
		stUpgrade.Append("</color>");
		// The colour tag is always added, so an item with no bonuses ends with an empty coloured
		// span.
		st.Append(stUpgrade.ToString()).Append("</size>");
		
		return st.ToString();
	}
}
