/*
 * Runs several panels of the lobby customize screen. These are a stat preview that compares a
 * highlighted slot against the current character, syncing of the character model's first three
 * equipment pieces, skill upgrades, the inventory tab, the equipment upgrade panel with its timed
 * effect, and the friend and guild lists. Confirm actions open a UINotice whose buttons name a
 * callback method, and that callback sends a NetworkManager request. The public rec-prefixed
 * methods rebuild panels from DataManager account data. Most panels share uiInventoryData and
 * uiInventorySlotData, which are replaced on each tab change, and a selectedIndex of -1 means no
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class UICustomize : MonoBehaviour
{
	/// <summary>
	/// Builds a what-if copy of the current character's six equipment ids and three passive skill
	/// ids, then swaps in the slot's ids at the position chosen by playerSetupMode. It recomputes
	/// HP, attack, defense and critical rate with ProcessManager and shows the difference against
	/// playerParamValue_Base, which must already hold the current values. Example: mode 2 with a
	/// slot of UniqueID 57 replaces only equipSetUniqueId[2] and equipSetBaseId[2].
	/// </summary>
	private void playerParamCompareUpdate(int inventorySlotIndex)
	{
		UIX.InventorySlot uiInventorySlot = uiInventorySlotData[inventorySlotIndex];
		var dataChar = DataManager.dataAccount.getCurrentCharacter();
		var dataBaseChar = DataBase.AccessData<DataBaseCharacter>((int)dataChar.classType);
		
		// Set State-Based values
		var equipSetUniqueId = new int[6];
		// Fresh arrays filled element by element, so the substitution below never writes into the
		// character's own equipmentSet or skillPassiveSet.
		var equipSetBaseId = new int[6];
		var passiveSetBaseId = new int[3];
		for (int i = 0; i < 6; i++)
		{
			equipSetUniqueId[i] = dataChar.equipmentSet[i];
			equipSetBaseId[i] = dataChar.equipmentSetBase[i];
			
			// Only the first three entries of skillPassiveSet are read.
			if (i < 3)
			{ passiveSetBaseId[i] = dataChar.skillPassiveSet[i]; }
		}
		// Update by Slot Compare Value
		if (playerSetupMode < 10) // Equipment
		{
			// Modes 0 to 5 map straight to the equipment index; a mode below 0, such as -1,
			// matches no case and leaves the set unchanged.
			switch (playerSetupMode)
			{
				case 0: equipSetUniqueId[0] = uiInventorySlot.UniqueID; equipSetBaseId[0] = uiInventorySlot.BaseID; break;
				case 1: equipSetUniqueId[1] = uiInventorySlot.UniqueID; equipSetBaseId[1] = uiInventorySlot.BaseID; break;
				case 2: equipSetUniqueId[2] = uiInventorySlot.UniqueID; equipSetBaseId[2] = uiInventorySlot.BaseID; break;
				case 3: equipSetUniqueId[3] = uiInventorySlot.UniqueID; equipSetBaseId[3] = uiInventorySlot.BaseID; break;
				case 4: equipSetUniqueId[4] = uiInventorySlot.UniqueID; equipSetBaseId[4] = uiInventorySlot.BaseID; break;
				case 5: equipSetUniqueId[5] = uiInventorySlot.UniqueID; equipSetBaseId[5] = uiInventorySlot.BaseID; break;
			}
		}
		else if (playerSetupMode < 20) // Skill
		{
			// Modes 10 and 11 compare nothing, while 12 to 14 replace passive slots 0 to 2.
			// Passives are keyed only by BaseID, so no unique id is touched.
			switch (playerSetupMode)
			{
				case 10: break; // No Battle Skill for compare
				case 11: break; // No Normal Attack Skill for compare
				case 12: passiveSetBaseId[0] = uiInventorySlot.BaseID; break;
				case 13: passiveSetBaseId[1] = uiInventorySlot.BaseID; break;
				case 14: passiveSetBaseId[2] = uiInventorySlot.BaseID; break;
			}
		}
		else if (playerSetupMode < 30) // Item
		{
			// Nothing is substituted here, so the stats below are computed from the unchanged set.
			if (playerSetupMode == 20) {} // No Quick-Use Item for compare
		}
		else // Config
		{
			// Config modes likewise leave the set untouched.
			switch (playerSetupMode)
			{
				case 30: break; // No Burst Setting for compare
				case 31: break; // No Field-Walk Setting for compare
			}
		}
		
		// Declare custom-equip snapshot data
		var equipSetStateCustom = new DataStateItemEquipment []
		{
			DataManager.dataAccount.getItemEquipment(equipSetUniqueId[0]),
			DataManager.dataAccount.getItemEquipment(equipSetUniqueId[1]),
			DataManager.dataAccount.getItemEquipment(equipSetUniqueId[2]),
			DataManager.dataAccount.getItemEquipment(equipSetUniqueId[3]),
			DataManager.dataAccount.getItemEquipment(equipSetUniqueId[4]),
			DataManager.dataAccount.getItemEquipment(equipSetUniqueId[5])
		};
		
		// Calculate Character Parameter (Consider Upgrade Effect)
		playerParamValue_Compare[0] = ProcessManager.characterGetParameter_HPMax(false, dataBaseChar, dataChar, equipSetStateCustom, equipSetUniqueId, equipSetBaseId, passiveSetBaseId, new int[0]);
		// equipSetStateCustom is looked up from the possibly substituted unique ids, so the
		// candidate item's own state feeds the calculation alongside its base id.
		playerParamValue_Compare[1] = ProcessManager.characterGetParameter_Attack(false, dataBaseChar, dataChar, equipSetStateCustom, equipSetUniqueId, equipSetBaseId, passiveSetBaseId, new int[0]);
		playerParamValue_Compare[2] = ProcessManager.characterGetParameter_Defend(false, dataBaseChar, dataChar, equipSetStateCustom, equipSetUniqueId, equipSetBaseId, passiveSetBaseId, new int[0]);
		playerParamValue_Compare[3] = ProcessManager.characterGetParameter_CriticalRate(false, dataBaseChar, dataChar, equipSetStateCustom, equipSetUniqueId, equipSetBaseId, passiveSetBaseId, new int[0]);
		
		// Update UI Obj
		if (playerParamValue_Base[0] != playerParamValue_Compare[0])
		{
			// HP has its own text element and colours that text directly. The other three stats
			// share playerParamText[3] as one rich-text block.
			playerParamText[1].text = playerParamValue_Compare[0].ToString();
			
			// A gain leaves the arrow at identity rotation in green; a loss turns it 180 degrees
			// around z and makes it red.
			if (playerParamValue_Base[0] < playerParamValue_Compare[0])
			{ playerParamArrow[0].rectTransform.localRotation = Quaternion.identity; playerParamArrow[0].color = playerParamText[1].color = new Color(166f / 255f, 1f, 0f, 1f); }
			else
			{ playerParamArrow[0].rectTransform.localRotation = Quaternion.Euler(0f, 0f, 180f); playerParamArrow[0].color = playerParamText[1].color = new Color(255f / 255f, 0f, 0f, 1f); }
			
			playerParamArrow[0].gameObject.SetActive(true);
		}
		else
		{
			// Equal values show no number and hide the arrow.
			playerParamText[1].text = string.Empty;
			playerParamArrow[0].gameObject.SetActive(false);
		}
		
		string paramStr = string.Empty;
		string paramArrow = string.Empty;
		
		// Stats 1 to 3 build one line each, and a stat with no change gives an empty line so the
		// rows stay aligned. Example: attack 120 to 135, defense unchanged, crit 5 to 3 gives
		// "<color=#a7ff00ff>135</color>", an empty line, then "<color=#ff0000ff>3</color>".
		for (int i = 1; i < 4; i++)
		{
			if (playerParamValue_Base[i] != playerParamValue_Compare[i])
			{
				paramArrow = playerParamValue_Compare[i].ToString();
				
				if (playerParamValue_Base[i] < playerParamValue_Compare[i])
				{ playerParamArrow[i].rectTransform.localRotation = Quaternion.identity; playerParamArrow[i].color = new Color(166f / 255f, 1f, 0f, 1f); paramArrow = "<color=#a7ff00ff>" + paramArrow + "</color>"; }
				else
				{ playerParamArrow[i].rectTransform.localRotation = Quaternion.Euler(0f, 0f, 180f); playerParamArrow[i].color = new Color(255f / 255f, 0f, 0f, 1f); paramArrow = "<color=#ff0000ff>" + paramArrow + "</color>"; }
				
				playerParamArrow[i].gameObject.SetActive(true);
			}
			else
			{
				paramArrow = string.Empty;
				playerParamArrow[i].gameObject.SetActive(false);
			}
			
			// The separator goes before the second and third lines only, so the block always holds
			// exactly two newlines, like the text set by playerParamCompareClear.
			paramStr += (i != 1 ? "\n" : string.Empty) + paramArrow;
		}
		
		playerParamText[3].text = paramStr;
	}
	/// <summary>
	/// Returns the compare display to its empty state. The "\n\n" keeps the three-line layout of
	/// the shared text element.
	/// </summary>
	private void playerParamCompareClear()
	{
		playerParamText[1].text = string.Empty;
		
		playerParamArrow[0].gameObject.SetActive(false);
		playerParamArrow[1].gameObject.SetActive(false);
		playerParamArrow[2].gameObject.SetActive(false);
		playerParamArrow[3].gameObject.SetActive(false);
		
		playerParamText[3].text = "\n\n";
	}
	
	/// <summary>
	/// Does nothing unless playerCharEquip_UpdateFlag has set the flag. It records the first three
	/// equipmentSetBase ids, then handles each of those three slots whose ChaDirector.main.equipId
	/// differs. Such a slot is stripped for -1 or has its piece streamed for any other id. The flag
	/// is cleared afterwards, so repeated calls do nothing until the flag is raised again.
	/// </summary>
	private void playerCharEquip_UpdateModel()
	{
		if (playerCharEquip_ChangeFlag == true)
		{
			var dataChar = DataManager.dataAccount.getCurrentCharacter();
			// playerCharEquip_CurrentID is updated before the streaming tasks finish, so a later
			// flag check compares against the requested ids, not the loaded ones.
			playerCharEquip_CurrentID[0] = dataChar.equipmentSetBase[0];
			playerCharEquip_CurrentID[1] = dataChar.equipmentSetBase[1];
			playerCharEquip_CurrentID[2] = dataChar.equipmentSetBase[2];
			for (int i = 0; i < 3; i++)
			{
				if (ChaDirector.main.equipId[i] != dataChar.equipmentSetBase[i])
				{
					if (dataChar.equipmentSetBase[i] == -1)
					{
						ChaDirector.main.recStrip(i);
					}
					else
					{
						StartEquipmentStreamingTask(ChaDirector.main, dataChar.equipmentSetBase[i], i);
					}
				}
			}
			playerCharEquip_ChangeFlag = false;
			
			Debug.LogWarning("Change Character Model Equipment");
		}
	}
	/// <summary>
	/// The flag is true when any of the first three base ids differs from the last applied ones;
	/// slots 3 to 5 never trigger a model change.
	/// </summary>
	private void playerCharEquip_UpdateFlag(DataStateCharacter character)
	{
		playerCharEquip_ChangeFlag = (playerCharEquip_CurrentID[0] != character.equipmentSetBase[0] || playerCharEquip_CurrentID[1] != character.equipmentSetBase[1] || playerCharEquip_CurrentID[2] != character.equipmentSetBase[2]) ? true : false;
	}
	
	/// <summary>
	/// Fills the skill upgrade panel from the skill's current level. Level 10 or above shows a
	/// maxed state with the upgrade button off and a full 380-unit gauge. Otherwise the cost and
	/// success chance come from tables indexed by the current level, and the cost is kept in
	/// playerSkillUp_Cost for playerSkillUp.
	/// </summary>
	private void playerSkillUpInitialize(int skillID)
	{
		var dataChar = DataManager.dataAccount.getCurrentCharacter();
		int level = dataChar.GetSkillLevel(skillID);
		
		// Update Text
		if (level >= 10)
		{
			playerSkillUp_Text[0].text = "10/10";
			playerSkillUp_Text[1].text = "-";
			playerSkillUp_Text[2].text = "-";
			
			// Button Toggle
			imageButtonToggle(playerSkillUp_Button[0], false);
			playerSkillUp_Button[1].gameObject.SetActive(false);
			
			// Fix Gauge to Max Size
			playerSkillUp_Gauge.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 380f);
		}
		else
		{
			playerSkillUp_Text[0].text = level + "/10";
			// Skill ids below 900000000 use upgradeCost and the rest use upgradeCostMercenary.
			if (skillID < 900000000)
			{	playerSkillUp_Cost = DataBaseSkill.upgradeCost[level];
				playerSkillUp_Text[1].text = playerSkillUp_Cost.ToString(); }
			else
			{
				playerSkillUp_Cost = DataBaseSkill.upgradeCostMercenary[level];
				playerSkillUp_Text[1].text = playerSkillUp_Cost.ToString();
			}
			// Indexing by the current level means entry 0 gives the chance for going from 0 to 1,
			// so each table needs entries 0 to 9.
			playerSkillUp_Text[2].text = DataBaseSkill.upgradeChance[level] + "%";
			
			// Button Toggle
			imageButtonToggle(playerSkillUp_Button[0], true);
			playerSkillUp_Button[1].gameObject.SetActive(true);
			
			// Set Gauge Size
			playerSkillUp_Gauge.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ((float)level / 10f) * 380f);
		}
	}
	/// <summary>
	/// Returns silently when beru is below the stored cost. Otherwise it opens a three-button
	/// notice with the first button hidden, where Yes passes true and Cancel passes false to
	/// playerSkillUpCallback. The dialog text reads the name of the selected slot.
	/// </summary>
	public void playerSkillUp()
	{
		if (DataManager.dataAccount.beru < playerSkillUp_Cost)
		{ return; }
		
		UINotice.Open(canvas, "Upgrade Skill",
			"Are you sure you want to upgrade skill\n" + "\"" + uiInventorySlotData[uiInventoryData.selectedIndex].name + "\" ?", this,
			new bool[3] {false, true, true},
			new string[3] {string.Empty, "Yes", "Cancel"}, new string[3] {"playerSkillUpCallback", "playerSkillUpCallback", "playerSkillUpCallback"}, new object[3] {null, true, false});
	}
	/// <summary>
	/// The dialog stays open between the two calls, so the setup mode and selection are checked
	/// again before the request sends the playing slot and the skill's BaseID.
	/// </summary>
	public void playerSkillUpCallback(object value)
	{
		if ((bool)value == true && playerSetupMode != -1 && uiInventoryData.selectedIndex != -1)
		{ NetworkManager.main.reqUpgradeSkill(DataManager.dataAccount.chaPlayingSlot, uiInventorySlotData[uiInventoryData.selectedIndex].BaseID); }
	}
	/// <summary>
	/// Refreshes only if the selected slot still holds the upgraded skill. The slot's quantity
	/// field carries the skill level. The label is rewritten only when that slot is currently
	/// instantiated in slotActive, and playerInvenSlotSelect then redraws the selection. The log
	/// line runs in every case.
	/// </summary>
	public void recUpgradeSkill_UIUpdate(int skillID)
	{
		if (playerSetupMode != -1 && uiInventoryData.selectedIndex != -1 && uiInventorySlotData[uiInventoryData.selectedIndex].BaseID == skillID)
		{
			uiInventorySlotData[uiInventoryData.selectedIndex].quantity = DataManager.dataAccount.getCurrentCharacter().GetSkillLevel(skillID);
			
			if (uiInventoryData.slotActive.ContainsKey(uiInventoryData.selectedIndex) == true)
			{ uiInventoryData.slotActive[uiInventoryData.selectedIndex].uiText[0].text = uiInventorySlotData[uiInventoryData.selectedIndex].quantity + string.Empty; }
			playerInvenSlotSelect(uiInventoryData.selectedIndex);
		}
		Debug.LogWarning("Display Success Efx");
	}
	public void recUpgradeSkillFail_UIUpdate(int skillID)
	{
		Debug.LogWarning("Display Fail Efx");
	}
	
	/// <summary>
	/// Writes two columns with matching line counts: labels on the left and values on the right.
	/// The values start with an empty line so they sit beside the item name. The localize key pads
	/// the id to six digits, so item 42 reads "000042&gt;name". An itemSet of -1 shows dashes.
	/// </summary>
	private void playerItemTextUpdate()
	{
		var dataChar = DataManager.dataAccount.getCurrentCharacter();
		var localizeItem = ClientManager.loadLocalize("ItemUse");
		
		if (dataChar.itemSet != -1)
		{
			DataBaseItemUsable dataBaseItemUsable = DataBase.AccessData<DataBaseItemUsable>(dataChar.itemSet);
			playerItemText[0].text = "<color=#ffffffff>" + localizeItem.getContent(string.Format("{0:000000}>name", dataChar.itemSet)).text + "</color>" + "\nStock\nRecovery\nCooldown";
			playerItemText[1].text = "\n" + DataManager.dataAccount.GetItemUsable_Quantity(dataChar.itemSet) + "\n" + dataBaseItemUsable.getAttributeDesc() + "\n" + dataBaseItemUsable.cooldown + " Seconds";
		}
		else
		{
			playerItemText[0].text = "<color=#ffffffff>Not Available</color>" + "\nStock\nRecovery\nCooldown";
			playerItemText[1].text = "\n" + "-" + "\n" + "-" + "\n" + "-";
		}
	}
	
	/// <summary>
	/// Resets the info group and refreshes the slot total each time the inventory opens.
	/// </summary>
	public void invenEnter()
	{
		invenInfoGroupControl.reset();
		
		invenTotalTextUpdate();
		
		Debug.LogWarning("Enter to Inventory");
	}
	/// <summary>
	/// The old list is reset before the new one is built, since the reset replaces both
	/// uiInventoryData and uiInventorySlotData. Tab 0 lists usable items and tab 1 equipment, both
	/// with 8 columns, 140-unit slots and 5-unit padding. Any other index leaves the list empty.
	/// </summary>
	private void invenTabInitialize(int tabIndex)
	{
		invenSlotReset();
		invenInfoGroupControl.toggle(false);
		
		if (tabIndex == 0)
		{
			uiInventorySlotData = UIX.BuildInventorySlot(UIX.InventorySlot.enumType.usable);
			uiInventorySlotInitialize(invenScrollArea, invenSlotSelect, 8, 140f, 5f, UIInventoryData.DisplayLabelModes.Quantity, true);
		}
		else if (tabIndex == 1)
		{
			uiInventorySlotData = UIX.BuildInventorySlot(UIX.InventorySlot.enumType.equipment);
			uiInventorySlotInitialize(invenScrollArea, invenSlotSelect, 8, 140f, 5f, UIInventoryData.DisplayLabelModes.Equipment, true);
		}
		
		invenManageToolReset();
	}
	public void invenExit()
	{
		Debug.LogWarning("Exit from Inventory");
	}
	/// <summary>
	/// The info group is animated at speed 4.8, and only while the shared content fade's x is
	/// non-zero.
	/// </summary>
	private void invenUpdate()
	{
		invenTabControl.Update(tabGroup_FadeCurve);
		if (invenTabControl.shareContentGroup_Control.fade.x != 0f)
		{ invenInfoGroupControl.update(tabGroup_FadeCurve, 4.8f); }
	}
	
	/// <summary>
	/// Clear is called on the old instance before a new one replaces it, and the slot list starts
	/// empty.
	/// </summary>
	private void invenSlotReset()
	{
		uiInventoryData.Clear();
		uiInventoryData = new UIInventoryData();
		
		uiInventorySlotData = new List<UIX.InventorySlot>();
	}
	/// <summary>
	/// Selecting the already selected index deselects it: the tools and info group are hidden and
	/// the deselect coroutine runs. Any other index becomes the selection. The slot is read as a
	/// usable item when UILobby.modeTabs[1] is 0 and as equipment when it is 1. The delete button
	/// follows getFlagValue(0) of the matching database record.
	/// </summary>
	public void invenSlotSelect(object value)
	{
		int index = (int)value;
		
		if (uiInventoryData.selectedIndex == index)
		{
			uiInventoryData.selectedIndex = -1;
			
			invenManageToolReset();
			invenInfoGroupControl.toggle(false);
			
			StartCoroutine(uiInventorySlotDeselect());
		}
		else
		{
			uiInventoryData.selectedIndex = index;
			
			string slotName = "<color=#44ff44ff>" + uiInventorySlotData[uiInventoryData.selectedIndex].name + "</color>";
			string slotDesc = uiInventorySlotData[uiInventoryData.selectedIndex].desc;
			
			if (UILobby.modeTabs[1] == 0)
			{
				invenDescFix.text = slotName;
				invenDescSlide.setText(slotDesc);
				invenInfoGroupControl.toggle(true);
				
				imageButtonToggle(invenDeleteButton, DataBase.AccessData<DataBaseItemUsable>(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID).getFlagValue(0));
				
				// BaseIDs 30 to 35 inclusive show tool object 0 instead of 1. invenUseItem accepts
				// the same range, so the two checks must stay in step.
				if (uiInventorySlotData[uiInventoryData.selectedIndex].BaseID > 29 && uiInventorySlotData[uiInventoryData.selectedIndex].BaseID < 36)
				{
					invenManageToolObjects[0].SetActive(true);
					invenManageToolObjects[1].SetActive(false);
				}
				else
				{
					invenManageToolObjects[0].SetActive(false);
					invenManageToolObjects[1].SetActive(true);
				}
			}
			else if (UILobby.modeTabs[1] == 1)
			{
				DataBaseItemEquipment dataBase = DataBase.AccessData<DataBaseItemEquipment>(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID);
				
				invenDescFix.text = slotName + "  " + uiInventorySlotData[uiInventoryData.selectedIndex].attribute;
				invenDescSlide.setText(slotDesc);
				invenInfoGroupControl.toggle(true);
				
				imageButtonToggle(invenDeleteButton, dataBase.getFlagValue(0));
				
				invenManageToolObjects[0].SetActive(false);
				invenManageToolObjects[1].SetActive(true);
			}
		}
	}
	/// <summary>
	/// Opens a confirm dialog whose Yes and Cancel both route to invenSlotDeleteCallback with true
	/// or false.
	/// </summary>
	public void invenSlotDelete()
	{
		UINotice.Open(canvas, "Delete Item", "Are you sure you want to delete\nselected item ?", this,
			new bool[3] {false, true, true},
			new string[3] {string.Empty, "Yes", "Cancel"}, new string[3] {"invenSlotDeleteCallback", "invenSlotDeleteCallback", "invenSlotDeleteCallback"}, new object[3] {null, true, false});
	}
	/// <summary>
	/// A usable item is deleted by BaseID with the whole stack quantity. Equipment is deleted by
	/// its UniqueID.
	/// </summary>
	public void invenSlotDeleteCallback(object value)
	{
		if ((bool)value == true && uiInventoryData.selectedIndex != -1)
		{
			if (UILobby.modeTabs[1] == 0)
			{ NetworkManager.main.reqDeleteItemUsable(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID, uiInventorySlotData[uiInventoryData.selectedIndex].quantity); }
			else if (UILobby.modeTabs[1] == 1)
			{ NetworkManager.main.reqDeleteItemEquipment(uiInventorySlotData[uiInventoryData.selectedIndex].UniqueID); }
		}
	}
	
	/// <summary>
	/// Rebuilds the usable list with the layout stored in the current uiInventoryData, passing
	/// false where a tab change passes true. It then redraws the slots and the total.
	/// </summary>
	public void recDeleteItemUsable_UIUpdate_Inven()
	{
		uiInventorySlotData = UIX.BuildInventorySlot(UIX.InventorySlot.enumType.usable);
		uiInventorySlotInitialize(uiInventoryData.scrollArea, uiInventoryData.action, uiInventoryData.capViewColumn, uiInventoryData.slotSize, uiInventoryData.slotPadding, uiInventoryData.displayLabel, false);
		uiInventorySlotUpdate(true);
		
		invenTotalTextUpdate();
	}
	/// <summary>
	/// Same rebuild as the usable case, for the equipment list.
	/// </summary>
	public void recDeleteItemEquipment_UIUpdate_Inven()
	{
		uiInventorySlotData = UIX.BuildInventorySlot(UIX.InventorySlot.enumType.equipment);
		uiInventorySlotInitialize(uiInventoryData.scrollArea, uiInventoryData.action, uiInventoryData.capViewColumn, uiInventoryData.slotSize, uiInventoryData.slotPadding, uiInventoryData.displayLabel, false);
		uiInventorySlotUpdate(true);
		
		invenTotalTextUpdate();
	}
	
	/// <summary>
	/// Counts list entries, not stack sizes, against the inventorySlot capacity. Example: 12 usable
	/// entries, 30 equipment entries and capacity 50 give "42/50".
	/// </summary>
	private void invenTotalTextUpdate()
	{
		invenTotalText.text = (DataManager.dataAccount.dataItemUsable.Count + DataManager.dataAccount.dataItemEquipment.Count) + "/" + DataManager.dataAccount.inventorySlot;
	}
	
	/// <summary>
	/// Default tool state: delete off, tool 0 hidden, tool 1 shown, the same as for an item outside
	/// the 30 to 35 range.
	/// </summary>
	private void invenManageToolReset()
	{
		imageButtonToggle(invenDeleteButton, false);
		invenManageToolObjects[0].SetActive(false);
		invenManageToolObjects[1].SetActive(true);
	}
	
	/// <summary>
	/// Only an expandTotal of 5 or 10 opens a checkout, and only when
	/// ChkAccountVerifiedUnlockFeature returns true. The checkout method is set before
	/// shopCheckoutOpen is called.
	/// </summary>
	public void invenExpandSlot(int expandTotal)
	{
		if (UILobby.ChkAccountVerifiedUnlockFeature(this) == true)
		{
			if (expandTotal == 5)
			{
				UIShop.main.shopCheckoutMethod = UIShop.ModeCheckout.UsingSapphires;
				UIShop.main.shopCheckoutOpen("Inventory Slot Expansion x5", ClientManager.getItemIcon(900200), "expand", "bbm.i.expand.900200.5", false);
			}
			else if (expandTotal == 10)
			{
				UIShop.main.shopCheckoutMethod = UIShop.ModeCheckout.UsingSapphires;
				UIShop.main.shopCheckoutOpen("Inventory Slot Expansion x10", ClientManager.getItemIcon(900201), "expand", "bbm.i.expand.900201.10", false);
			}
		}
	}
	
	/// <summary>
	/// Acts only on a selected item with BaseID 30 to 35. It sends the slot's RefSlotIndex, not the
	/// list index.
	/// </summary>
	public void invenUseItem()
	{
		if (uiInventoryData.selectedIndex != -1 && uiInventorySlotData[uiInventoryData.selectedIndex].BaseID > 29 && uiInventorySlotData[uiInventoryData.selectedIndex].BaseID < 36)
		{
			int inventorySlotIndex = uiInventorySlotData[uiInventoryData.selectedIndex].RefSlotIndex;
			NetworkManager.main.reqUpdateStamina(DataManager.dataAccount.chaPlayingSlot, 1, inventorySlotIndex);
		}
	}
	
	public void upgradeEnter()
	{
		Debug.LogWarning("Enter to Upgrade");
	}
	/// <summary>
	/// Shows option panels 0 and 1 and hides the detail panel 2 until a slot is picked. Tabs 0 to 2
	/// list weapons, equipment and accessories in a 5-column upgradable layout.
	/// </summary>
	private void upgradeTabInitialize(int tabIndex)
	{
		upgradeSlotReset();
		
		upgradeOpt_UI[0].SetActive(true);
		upgradeOpt_UI[1].SetActive(true);
		upgradeOpt_UI[2].SetActive(false);
		
		upgradeUP_EfxGroupControl.reset();
		
		if (tabIndex == 0)
		{
			uiInventorySlotData = UIX.BuildInventorySlotUpgrade(ConfigUpgrade.CategoryGroup.Weapon);
		}
		else if (tabIndex == 1)
		{
			uiInventorySlotData = UIX.BuildInventorySlotUpgrade(ConfigUpgrade.CategoryGroup.Equipment);
		}
		else if (tabIndex == 2)
		{
			uiInventorySlotData = UIX.BuildInventorySlotUpgrade(ConfigUpgrade.CategoryGroup.Accessory);
		}
		
		uiInventorySlotInitialize(upgradeScrollArea, upgradeInvenSlotSelect, 5, 140f, 5f, UIInventoryData.DisplayLabelModes.Upgradable, true);
	}
	public void upgradeExit()
	{
		Debug.LogWarning("Exit from Upgrade");
	}
	/// <summary>
	/// The upgrade effect group fades at speed 2.4, half the inventory info group's speed.
	/// </summary>
	private void upgradeUpdate()
	{
		upgradeTabControl.Update(tabGroup_FadeCurve);
		upgradeUP_EfxGroupControl.update(tabGroup_FadeCurve, 2.4f);
	}
	
	private void upgradeSlotReset()
	{
		uiInventoryData.Clear();
		uiInventoryData = new UIInventoryData();
		
		uiInventorySlotData = new List<UIX.InventorySlot>();
	}
	/// <summary>
	/// Unlike the inventory tab, picking a slot never deselects it. The ids and name are copied
	/// into upgradeData_* so the confirm and request steps do not depend on the list index.
	/// </summary>
	public void upgradeInvenSlotSelect(object value)
	{
		uiInventoryData.selectedIndex = (int)value;
		
		if (upgradeOpt_UI[0].activeSelf == true)
		{ upgradeOpt_UI[0].SetActive(false); }
		if (upgradeOpt_UI[1].activeSelf == true)
		{ upgradeOpt_UI[1].SetActive(false); }
		
		upgradeData_BaseId = uiInventorySlotData[uiInventoryData.selectedIndex].BaseID;
		upgradeData_UniqueId = uiInventorySlotData[uiInventoryData.selectedIndex].UniqueID;
		upgradeData_Name = uiInventorySlotData[uiInventoryData.selectedIndex].name;
		
		if (upgradeOpt_UI[2].activeSelf == false)
		{ upgradeOpt_UI[2].SetActive(true); }
		
		recUpgradeUP_UpdateUI();
	}
	/// <summary>
	/// Opens the confirm only when both a base id and a unique id are set.
	/// </summary>
	public void upgradeUP_Start()
	{
		if (upgradeData_BaseId != -1 && upgradeData_UniqueId != -1)
		{ UINotice.Open(canvas, "Upgrade Item",
			"Are you sure you want to upgrade item\n" + "\"" + upgradeData_Name + "\" ?", this,
			new bool[3] {false, true, true},
			new string[3] {string.Empty, "Yes", "Cancel"}, new string[3] {"upgradeUP_Callback", "upgradeUP_Callback", "upgradeUP_Callback"}, new object[3] {null, true, false}); }
	}
	public void upgradeUP_Callback(object value)
	{
		if ((bool)value == true)
		{
			Debug.LogWarning("Start Upgrade Item...");
			NetworkManager.main.reqEquipmentUpgrade(DataManager.dataAccount.chaPlayingSlot, upgradeData_UniqueId);
		}
	}
	/// <summary>
	/// Fills the detail panel for the stored item. The beru cost depends on type and upgrade count
	/// uc and turns red when unaffordable. Each config value table holds four ints per upgrade
	/// count, read from uc * 4. The first listed stat takes targetValues 0 and 1 as next and plus
	/// values, and the second takes 2 and 3. Example: uc 2 reads indices 8 to 11.
	/// </summary>
	public void recUpgradeUP_UpdateUI()
	{
		if (uiInventoryData.selectedIndex != -1)
		{
			var dataBase = DataBase.AccessData<DataBaseItemEquipment>(upgradeData_BaseId);
			var dataState = DataManager.dataAccount.getItemEquipment(upgradeData_UniqueId);
			ConfigUpgrade dataConfig = ConfigUpgrade.GetData();
			
			upgradeUP_Image[0].sprite = uiInventorySlotData[uiInventoryData.selectedIndex].icon;
			upgradeUP_Text[0].text = upgradeData_Name;
			
			int beruCost = ConfigUpgrade.getUpgradeBeruCost(dataBase.type, dataState.uc);
			upgradeUP_Text[5].text = beruCost.ToString();
			upgradeUP_Text[5].color = (beruCost <= DataManager.dataAccount.beru) ? Color.white : Color.red;
			
			string paramName = string.Empty;
			string beforeValue = string.Empty;
			string nextValue = string.Empty;
			string plusValue = string.Empty;
			int effectMiss = 0;
			
			List<DataBaseItemEquipment.Effect.Parameters> avaiableStat = new List<DataBaseItemEquipment.Effect.Parameters>();
			int[] targetValues = new int[4];
			int ucModifier = dataState.uc * 4;
			
			// Types below Chest use the weapon tables, types below Headgear the armor tables,
			// Headgear its own, and Talisman, Ring and Amulet the accessory tables. Any other type
			// leaves the list empty and writes no stat rows.
			if (dataBase.type < DataBaseItemEquipment.Types.Chest)
			{
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtWeapon[0]);
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtWeapon[1]);
				
				targetValues[0] = dataConfig.prmvWeapon[ucModifier + 0];
				targetValues[1] = dataConfig.prmvWeapon[ucModifier + 1];
				targetValues[2] = dataConfig.prmvWeapon[ucModifier + 2];
				targetValues[3] = dataConfig.prmvWeapon[ucModifier + 3];
			}
			else if (dataBase.type < DataBaseItemEquipment.Types.Headgear)
			{
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtArmor[0]);
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtArmor[1]);
				
				targetValues[0] = dataConfig.prmvArmor[ucModifier + 0];
				targetValues[1] = dataConfig.prmvArmor[ucModifier + 1];
				targetValues[2] = dataConfig.prmvArmor[ucModifier + 2];
				targetValues[3] = dataConfig.prmvArmor[ucModifier + 3];
			}
			else if (dataBase.type == DataBaseItemEquipment.Types.Headgear)
			{
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtHeadgear[0]);
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtHeadgear[1]);
				
				targetValues[0] = dataConfig.prmvHeadgear[ucModifier + 0];
				targetValues[1] = dataConfig.prmvHeadgear[ucModifier + 1];
				targetValues[2] = dataConfig.prmvHeadgear[ucModifier + 2];
				targetValues[3] = dataConfig.prmvHeadgear[ucModifier + 3];
			}
			else if (dataBase.type == DataBaseItemEquipment.Types.Talisman || dataBase.type == DataBaseItemEquipment.Types.Ring || dataBase.type == DataBaseItemEquipment.Types.Amulet)
			{
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtAccessory[0]);
				avaiableStat.Add((DataBaseItemEquipment.Effect.Parameters)dataConfig.prmtAccessory[1]);
				
				targetValues[0] = dataConfig.prmvAccessory[ucModifier + 0];
				targetValues[1] = dataConfig.prmvAccessory[ucModifier + 1];
				targetValues[2] = dataConfig.prmvAccessory[ucModifier + 2];
				targetValues[3] = dataConfig.prmvAccessory[ucModifier + 3];
			}
			
			// Rows follow parameter ids 0 to 3 in enum order, not config order. effectMiss counts
			// rows already written, so every row but the first starts with a newline.
			for (int i = 0; i < 4; i++)
			{
				if (avaiableStat.Contains((DataBaseItemEquipment.Effect.Parameters)i))
				{
					if (effectMiss > 0) { paramName += "\n"; beforeValue += "\n"; nextValue += "\n"; plusValue += "\n"; }
					paramName += DataBaseItemEquipment.Effect.getParameterDefineShort((DataBaseItemEquipment.Effect.Parameters)i);
					beforeValue += dataState.getUpgradeValue((DataBaseItemEquipment.Effect.Parameters)i);
					
					int targetIndex = avaiableStat.FindIndex(p => (int)p == i);
					if (targetIndex != -1)
					{ nextValue += targetValues[targetIndex * 2]; plusValue += targetValues[(targetIndex * 2) + 1]; }
					else
					{ nextValue += "X"; plusValue += "X"; }
					
					effectMiss++;
				}
			}
			
			upgradeUP_Text[1].text = paramName;
			upgradeUP_Text[2].text = beforeValue;
			upgradeUP_Text[3].text = nextValue;
			upgradeUP_Text[4].text = plusValue;
			
			upgradeUP_Text[6].text = dataState.uc.ToString();
			// Shows uc + 1 as the next level, or repeats maxUpgrade once it is reached.
			upgradeUP_Text[7].text = (dataState.uc == dataConfig.maxUpgrade) ? dataConfig.maxUpgrade.ToString() : (dataState.uc + 1).ToString();
			
			// Change Button State
			bool buttonChange = (beruCost <= DataManager.dataAccount.beru);
			// When affordable, images 4 and 5 appear, 6 to 8 turn white, and image 9 accepts
			// clicks. Otherwise those images are hidden or greyed to 0.5 and clicks are blocked.
			if (buttonChange == true)
			{
				upgradeUP_Image[4].gameObject.SetActive(true);
				upgradeUP_Image[5].gameObject.SetActive(true);
				
				upgradeUP_Image[6].color = Color.white;
				upgradeUP_Image[7].color = Color.white;
				upgradeUP_Image[8].color = Color.white;
				
				upgradeUP_Image[9].raycastTarget = true;
			}
			else
			{
				upgradeUP_Image[4].gameObject.SetActive(false);
				upgradeUP_Image[5].gameObject.SetActive(false);
				
				upgradeUP_Image[6].color = new Color(0.5f, 0.5f, 0.5f, 1f);
				upgradeUP_Image[7].color = new Color(0.5f, 0.5f, 0.5f, 1f);
				upgradeUP_Image[8].color = new Color(0.5f, 0.5f, 0.5f, 1f);
				
				upgradeUP_Image[9].raycastTarget = false;
			}
			
			// upgradeFlag becomes true once uc is above 0, set only if the selected slot still
			// holds the same unique id, and then all slots are redrawn.
			if (uiInventorySlotData[uiInventoryData.selectedIndex].UniqueID == dataState.uid)
			{ uiInventorySlotData[uiInventoryData.selectedIndex].upgradeFlag = (dataState.uc > 0) ? true : false; }
			uiInventorySlotUpdate(true);
		}
	}
	
	/// <summary>
	/// Image 3 is shown only on success, then the effect sequence starts.
	/// </summary>
	public void recUpgradeUP_Result(bool success)
	{
		upgradeUP_Image[3].gameObject.SetActive(success);
		
		StartCoroutine(upgradeUP_ProcessEfx());
	}
	/// <summary>
	/// Timeline: the effect shows at 0.4 s, the sound plays at 1.18 s, the panel refreshes with the
	/// new values at 1.9 s, and the effect hides at 2.9 s.
	/// </summary>
	private System.Collections.IEnumerator upgradeUP_ProcessEfx()
	{
		yield return new WaitForSeconds(0.4f);
		
		upgradeUP_EfxGroupControl.toggle(true);
		
		yield return new WaitForSeconds(0.78f);
		
		UISound.Play(UISound.Clips.Upgrade);
		
		yield return new WaitForSeconds(0.72f);
		
		recUpgradeUP_UpdateUI();
		
		yield return new WaitForSeconds(1f);
		
		upgradeUP_EfxGroupControl.toggle(false);
	}
	
	public void groupEnter()
	{
		Debug.LogWarning("Enter to Group");
	}
	/// <summary>
	/// Resets the list, total, profile, inspect view and tools, then copies each friend's or guild
	/// member's ID and nickname into a new list. That list is assigned to uiAccListData_Unit before
	/// uiAccListInitialize runs. On the guild tab, an ID of -1 shows the create panel with a
	/// default name instead of the profile.
	/// </summary>
	private void groupTabInitialize(int tabIndex)
	{
		groupListReset();
		groupListTotalUpdate(tabIndex);
		groupProfileClose();
		groupInspectClose();
		groupManageToolReset();
		
		if (tabIndex == 0)
		{
			var altUiAccListData = new List<UIAccountList>();
			for (int i = 0; i < DataManager.dataAccount.dataFriend.Count; i++)
			{
				var uiAccountList = new UIAccountList();
				uiAccountList.uniqueID = DataManager.dataAccount.dataFriend[i].ID;
				uiAccountList.NickName = DataManager.dataAccount.dataFriend[i].nickName;
				
				altUiAccListData.Add(uiAccountList);
			}
			uiAccListData_Unit = altUiAccListData;
			uiAccListInitialize(groupScrollArea[0], groupListSelect, 80f, 5f, UIAccountListData.DisplayLabelModes.Friend, true);
		}
		else if (tabIndex == 1)
		{
			var altUiAccListData = new List<UIAccountList>();
			for (int i = 0; i < DataManager.dataAccount.dataGuild.guildMember.Count; i++)
			{
				var uiAccountList = new UIAccountList();
				uiAccountList.uniqueID = DataManager.dataAccount.dataGuild.guildMember[i].ID;
				uiAccountList.NickName = DataManager.dataAccount.dataGuild.guildMember[i].nickName;
				
				altUiAccListData.Add(uiAccountList);
			}
			uiAccListData_Unit = altUiAccListData;
			uiAccListInitialize(groupScrollArea[1], groupListSelect, 80f, 5f, UIAccountListData.DisplayLabelModes.GuildMember, true);
			
			if (DataManager.dataAccount.dataGuild.ID != -1)
			{ groupGuildProfileShow(); groupGuildCreateHide(); }
			else
			{ groupGuildCreateText[0].text = "Your Guild Name"; groupGuildProfileHide(); groupGuildCreateShow(); }
		}
	}
	/// <summary>
	/// Closes any open inspect view on leaving the group screen.
	/// </summary>
	public void groupExit()
	{
		Debug.LogWarning("Exit from Group");
		
		groupInspectClose();
	}
	private void groupUpdate()
	{
		groupTabControl.Update(tabGroup_FadeCurve);
	}
	
	/// <summary>
	/// Same clear-then-replace pattern as the inventory resets, for the account list.
	/// </summary>
	private void groupListReset()
	{
		uiAccListData.Clear();
		uiAccListData = new UIAccountListData();
	}
}
