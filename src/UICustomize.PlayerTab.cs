/*
 * Drives the player customization tab of the lobby: showing the current character's equipment,
 * active and passive skills, usable item and mercenary skills, and letting the user pick, equip,
 * strip or delete entries. A single integer, playerSetupMode, records the selected setup slot (-1
 * none, 0–5 equipment, 10–14 skills, 20 item, 30–31 mercenary) and every other method branches on
 * its range. Selecting a slot builds uiInventorySlotData and lays it out in that tab's scroll
 * area, and clicking an entry stores its position in uiInventoryData.selectedIndex. Equip, strip
 * and delete only send NetworkManager requests, and the rec*_UIUpdate methods then refresh icons,
 * the inventory grid, button states and parameter text, reading the selection that is still
 * stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class UICustomize : MonoBehaviour
{
    /// <summary>
    /// Resets selection and highlights, then fills the setup icons for the tab given by tabIndex (0
    /// equipment, 1 skills, 2 item, 3 mercenary) from the current character's saved sets, where -1
    /// in a set means an empty slot.
    /// </summary>
    void playerTabInitialize(int tabIndex)
    {
        // Clears the inventory grid and selection first, so no list from a previously shown tab
        // stays visible or selectable.
        playerInvenSlotReset();

        playerInfoGroupControl.toggle(false);
        playerSkillUp_GroupControl.toggle(false);
        // -1 means no setup slot is selected; playerSelectSlot compares against this to decide
        // between opening and closing a slot.
        playerSetupMode = -1;

        // Turns off every slot highlight, because none is selected once the tab is rebuilt.
        for (int i = 0; i < playerSetupHilight.Length; i++)
            playerSetupHilight[i].gameObject.SetActive(false);

        // Each method here looks up the current character again instead of caching it, so the data
        // it sees is whatever DataManager holds at the time of the call.
        DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();

        // playerSetupIcon is one flat array shared by all tabs: 0–5 equipment, 6–7 active skills,
        // 8–10 passive skills, 11 the usable item, 12–13 mercenary skills.
        if (tabIndex == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                // The slot is tested on equipmentSet, which playerManageToolUpdate_Equipment
                // compares with an inventory UniqueID, but the icon is fetched with
                // equipmentSetBase, the matching base ID of that equipped item.
                if (chaData.equipmentSet[i] != -1)
                    playerSetupIcon[i].sprite = ClientManager.getItemIcon(chaData.equipmentSetBase[i]);
                else
                    playerSetupIcon[i].sprite = spriteEmpty;
            }

            // Refreshes the character model so it shows the equipment currently saved.
            playerCharEquip_UpdateModel();
        }
        else if (tabIndex == 1)
        {
            // Skill icons are looked up by the stored skill value divided by 10000 with integer
            // division, e.g. 1230004 / 10000 gives 123, so the digits below 10000 do not affect
            // the icon.
            for (int i = 0; i < 2; i++)
            {
                if (chaData.skillActiveSet[i] != -1)
                    playerSetupIcon[6 + i].sprite = ClientManager.getSkillIcon(chaData.skillActiveSet[i] / 10000);
                else
                    playerSetupIcon[6 + i].sprite = spriteEmpty;
            }

            // Passive skills fill icons 8, 9 and 10, right after the two active-skill icons at 6
            // and 7.
            for (int i = 0; i < 3; i++)
            {
                if (chaData.skillPassiveSet[i] != -1)
                    playerSetupIcon[8 + i].sprite = ClientManager.getSkillIcon(chaData.skillPassiveSet[i] / 10000);
                else
                    playerSetupIcon[8 + i].sprite = spriteEmpty;
            }
        }
        else if (tabIndex == 2)
        {
            // The item set is a single base ID rather than an array, shown in icon 11.
            if (chaData.itemSet != -1)
                playerSetupIcon[11].sprite = ClientManager.getItemIcon(chaData.itemSet);
            else
                playerSetupIcon[11].sprite = spriteEmpty;

            // Item text is refreshed here because it belongs only to the item tab.
            playerItemTextUpdate();
        }
        else if (tabIndex == 3)
        {
            // Mercenary skills are single values, not arrays, and use the same divide-by-10000
            // icon lookup as the player skills.
            if (chaData.mercSkillActiveSet != -1)
                playerSetupIcon[12].sprite = ClientManager.getSkillIcon(chaData.mercSkillActiveSet / 10000);
            else
                playerSetupIcon[12].sprite = spriteEmpty;

            if (chaData.mercSkillPassiveSet != -1)
                playerSetupIcon[13].sprite = ClientManager.getSkillIcon(chaData.mercSkillPassiveSet / 10000);
            else
                playerSetupIcon[13].sprite = spriteEmpty;
        }

        // Runs after the icons are filled so that every strip, equip and delete button starts
        // disabled until a slot or entry is selected.
        playerManageToolReset();

        // Recalculates the parameter panel; with playerSetupMode at -1 this ends in
        // playerParamCompareClear.
        playerParamBaseUpdate();
    }
    /// <summary>
    /// Refreshes the character model on leaving, so the model shows the saved equipment and not a
    /// preview left by the compare view.
    /// </summary>
    public void playerExit()
    {
        playerCharEquip_UpdateModel();
        Debug.LogWarning("Exit from Player Customize");
    }

    /// <summary>
    /// Per-frame animation of the tab; the info and skill-up panels are advanced only while the
    /// shared content group's fade x component is non-zero, and 4.8f is passed on as their update
    /// rate.
    /// </summary>
    void playerUpdate()
    {
        playerTabControl.Update(tabGroup_FadeCurve);
        if (playerTabControl.shareContentGroup_Control.fade.x != 0)
        {
            playerInfoGroupControl.update(tabGroup_FadeCurve, 4.8f);
            playerSkillUp_GroupControl.update(tabGroup_FadeCurve, 4.8f);
        }
    }

    /// <summary>
    /// Opens the setup slot given by newSetupMode, or closes it when it is already the open one,
    /// building the inventory list that matches the slot and laying it out in that tab's scroll
    /// area.
    /// </summary>
    public void playerSelectSlot(int newSetupMode)
    {
        // Every call first drops the current list and selection and hides the info and skill-up
        // panels, so the later branches always start from an empty grid with all buttons off.
        playerInvenSlotReset();

        //ManageToolReset
        playerInfoGroupControl.toggle(false);
        playerSkillUp_GroupControl.toggle(false);
        for (int i = 0; i < playerSetupHilight.Length; i++)
            playerSetupHilight[i].gameObject.SetActive(false);
        playerManageToolReset();

        // Selecting the open slot a second time works as a toggle: the mode goes back to -1 and no
        // new list is built.
        if (playerSetupMode == newSetupMode)
        {
            playerSetupMode = -1;

            // The model is refreshed only while the lobby is in Status mode with its first tab on
            // index 0, the equipment tab.
            if (UILobby.mode == UILobby.Modes.Status && UILobby.modeTabs[0] == 0)
                playerCharEquip_UpdateModel();
        }
        else
        {
            // Empty list by default, so a mode that no branch below handles still leaves a valid,
            // empty list.
            uiInventorySlotData = new List<UIX.InventorySlot>();
            DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();
            // Sword is only a default; the switch below overwrites it for each equipment slot 0–5.
            playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Sword;
            UIScrollArea scrollArea = null;
            UIInventoryData.DisplayLabelModes displayLabel = UIInventoryData.DisplayLabelModes.None;

            // Ranges decide the tab: below 10 equipment, 10–19 skills, 20–29 item, 30 and above
            // mercenary.
            if (newSetupMode < 10) //Tab Char
            {
                scrollArea = playerTabScrollArea[0];
                bool equipmentIsFilled = false;

                // Weapon and body slots filter by the character's own class; slots 2–5 replace
                // this with AllClass below.
                playerSetupRequireClass = chaData.classType;

                switch (newSetupMode)
                {
                    // Slot 0 picks the weapon type from the class, e.g. an Archer gets Bow, and
                    // any class other than Swordsman or Archer falls to Staff.
                    case 0:
                        if (chaData.classType == DataBaseCharacter.types.Swordsman)
                            playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Sword;
                        else if (chaData.classType == DataBaseCharacter.types.Archer)
                            playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Bow;
                        else
                            playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Staff;
                        playerSetupHilight[0].gameObject.SetActive(true);
                        // Records whether the slot holds an item, which decides below whether the
                        // strip button starts enabled.
                        equipmentIsFilled = chaData.equipmentSet[0] != -1;
                        break;

                    // Slot 1 is the body slot; Swordsman gets Armor, Archer gets Suit and any
                    // other class gets Robe.
                    case 1:
                        if (chaData.classType == DataBaseCharacter.types.Swordsman)
                            playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Armor;
                        else if (chaData.classType == DataBaseCharacter.types.Archer)
                            playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Suit;
                        else
                            playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Robe;
                        playerSetupHilight[1].gameObject.SetActive(true);
                        equipmentIsFilled = chaData.equipmentSet[1] != -1;
                        break;

                    case 2:
                        // Headgear, talisman, amulet and ring slots list items of any class, so
                        // only the item type filters them.
                        playerSetupRequireClass = DataBaseCharacter.types.AllClass;
                        playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Headgear;
                        playerSetupHilight[2].gameObject.SetActive(true);
                        equipmentIsFilled = chaData.equipmentSet[2] != -1;
                        break;

                    case 3:
                        playerSetupRequireClass = DataBaseCharacter.types.AllClass;
                        playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Talisman;
                        playerSetupHilight[3].gameObject.SetActive(true);
                        equipmentIsFilled = chaData.equipmentSet[3] != -1;
                        break;

                    case 4:
                        playerSetupRequireClass = DataBaseCharacter.types.AllClass;
                        playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Amulet;
                        playerSetupHilight[4].gameObject.SetActive(true);
                        equipmentIsFilled = chaData.equipmentSet[4] != -1;
                        break;

                    case 5:
                        playerSetupRequireClass = DataBaseCharacter.types.AllClass;
                        playerSetupEquipmentSubType = DataBaseItemEquipment.Types.Ring;
                        playerSetupHilight[5].gameObject.SetActive(true);
                        equipmentIsFilled = chaData.equipmentSet[5] != -1;
                        break;
                }

                // Builds the grid from inventory items matching the chosen type and class filter;
                // the same two fields are reused to rebuild it after equip or delete.
                uiInventorySlotData = UIX.BuildInventorySlot(playerSetupEquipmentSubType, playerSetupRequireClass);
                displayLabel = UIInventoryData.DisplayLabelModes.Equipment;

                // Strip is available as soon as the slot is filled, even before any inventory
                // entry is picked.
                imageButtonToggle(playerSetupStripButton[0], equipmentIsFilled);
            }
            else if (newSetupMode < 20) //Tab Skill
            {
                scrollArea = playerTabScrollArea[1];

                bool skillIsFilled = false;
                // 0 for active skill slots 10–11 and 1 for passive slots 12–14; it chooses which
                // skill list is built.
                int skillType = 0;
                switch (newSetupMode)
                {
                    case 10:
                        playerSetupHilight[6].gameObject.SetActive(true);
                        skillIsFilled = chaData.skillActiveSet[0] != -1;
                        break;

                    case 11:
                        playerSetupHilight[7].gameObject.SetActive(true);
                        skillIsFilled = chaData.skillActiveSet[1] != -1;
                        break;

                    case 12:
                        playerSetupHilight[8].gameObject.SetActive(true);
                        skillIsFilled = chaData.skillPassiveSet[0] != -1;
                        skillType = 1;
                        break;

                    case 13:
                        playerSetupHilight[9].gameObject.SetActive(true);
                        skillIsFilled = chaData.skillPassiveSet[1] != -1;
                        skillType = 1;
                        break;

                    case 14:
                        playerSetupHilight[10].gameObject.SetActive(true);
                        skillIsFilled = chaData.skillPassiveSet[2] != -1;
                        skillType = 1;
                        break;
                }

                uiInventorySlotData = skillType == 0 ? UIX.BuildInventorySlotSkillActive() : UIX.BuildInventorySlotSkillPassive();
                displayLabel = UIInventoryData.DisplayLabelModes.Skill;

                imageButtonToggle(playerSetupStripButton[1], skillIsFilled);
            }
            else if (newSetupMode < 30) //Tab Item
            {
                // Only mode 20 is handled in the item range; other values between 21 and 29 build
                // nothing here.
                if (newSetupMode == 20)
                {
                    scrollArea = playerTabScrollArea[2];

                    playerSetupHilight[11].gameObject.SetActive(true);

                    uiInventorySlotData = UIX.BuildInventorySlot(UIX.InventorySlot.enumType.usable);
                    displayLabel = UIInventoryData.DisplayLabelModes.Quantity;

                    imageButtonToggle(playerSetupStripButton[2], chaData.itemSet != -1);
                }
            }
            else //Tab Mercenary
            {
                // Mercenary mode 30 lists the player's active skills, while 31 lists the separate
                // mercenary skill list.
                scrollArea = playerTabScrollArea[3];

                int skillType = 0;
                switch (newSetupMode)
                {
                    case 30:
                        playerSetupHilight[12].gameObject.SetActive(true);
                        break;

                    case 31:
                        playerSetupHilight[13].gameObject.SetActive(true);
                        skillType = 1;
                        break;
                }

                // Unlike the other tabs, the mercenary branch does not touch a strip button, so
                // strip stays off after the reset above.
                uiInventorySlotData = skillType == 0 ? UIX.BuildInventorySlotSkillActive() : UIX.BuildInventorySlotSkillMercenary();
                displayLabel = UIInventoryData.DisplayLabelModes.Skill;
            }

            // Stored only after the list is built, so the mode and uiInventorySlotData always
            // describe the same slot.
            playerSetupMode = newSetupMode;
            // Lays the list out with 5 visible columns, slot size 140 and padding 5, sending
            // clicks to playerInvenSlotSelect; the reinitialize calls in the rec methods reuse
            // these values from uiInventoryData.
            uiInventorySlotInitialize(scrollArea, playerInvenSlotSelect, 5, 140, 5, displayLabel, true);
        }

        // Recomputes parameters, which also clears the compare view because the selection was just
        // reset.
        playerParamBaseUpdate();
    }
    /// <summary>
    /// Sends a request to empty the open slot, but only if that slot currently holds something; the
    /// local UI is updated later by the matching rec method.
    /// </summary>
    public void playerSetupStrip()
    {
        if (playerSetupMode != -1)
        {
            DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();

            if (playerSetupMode < 10) //Equipment
            {
                // For equipment the mode number is also the equipment slot index, so mode 3 clears
                // slot 3; -1 is passed for both IDs.
                if (chaData.equipmentSet[playerSetupMode] != -1)
                    NetworkManager.main.reqSetEquipment(DataManager.dataAccount.chaPlayingSlot, playerSetupMode, -1, -1);
            }
            else if (playerSetupMode < 20) //Skill
            {
                // Skill modes map to array positions: 10 and 11 to active slots 0 and 1, 12 to 14
                // to passive slots 0 to 2.
                switch (playerSetupMode)
                {
                    case 10:
                        if (chaData.skillActiveSet[0] != -1)
                            NetworkManager.main.reqSetActiveSkill(DataManager.dataAccount.chaPlayingSlot, 0, -1);
                        break;
                    case 11:
                        if (chaData.skillActiveSet[1] != -1)
                            NetworkManager.main.reqSetActiveSkill(DataManager.dataAccount.chaPlayingSlot, 1, -1);
                        break;
                    case 12:
                        if (chaData.skillPassiveSet[0] != -1)
                            NetworkManager.main.reqSetPassiveSkill(DataManager.dataAccount.chaPlayingSlot, 0, -1);
                        break;
                    case 13:
                        if (chaData.skillPassiveSet[1] != -1)
                            NetworkManager.main.reqSetPassiveSkill(DataManager.dataAccount.chaPlayingSlot, 1, -1);
                        break;
                    case 14:
                        if (chaData.skillPassiveSet[2] != -1)
                            NetworkManager.main.reqSetPassiveSkill(DataManager.dataAccount.chaPlayingSlot, 2, -1);
                        break;
                }
            }
            else if (playerSetupMode < 30) //Item
            {
                if (playerSetupMode == 20)
                    NetworkManager.main.reqSetItem(DataManager.dataAccount.chaPlayingSlot, -1);
            }
        }
    }
    /// <summary>
    /// Sends the request that puts the selected inventory entry into the open slot; needs both an
    /// open slot and a selection, and the rec method that follows reads the same selectedIndex.
    /// </summary>
    public void playerSetupEquip()
    {
        if (playerSetupMode != -1 && uiInventoryData.selectedIndex != -1)
        {
            // The selected index points into uiInventorySlotData, which must still be the list
            // built for the current mode.
            UIX.InventorySlot slot = uiInventorySlotData[uiInventoryData.selectedIndex];
            DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();

            if (playerSetupMode < 10) //Equipment
            {
                // Equipment sends both the inventory item's UniqueID and its BaseID, while skills
                // and items send only the BaseID.
                NetworkManager.main.reqSetEquipment(DataManager.dataAccount.chaPlayingSlot, playerSetupMode, slot.UniqueID, slot.BaseID);
            }
            else if (playerSetupMode < 20) //Skill
            {
                // Modes 10 and 11 are active skills, 12 to 14 passive skills.
                if (playerSetupMode < 12)
                {
                    switch (playerSetupMode)
                    {
                        case 10:
                            NetworkManager.main.reqSetActiveSkill(DataManager.dataAccount.chaPlayingSlot, 0, slot.BaseID);
                            break;
                        case 11:
                            NetworkManager.main.reqSetActiveSkill(DataManager.dataAccount.chaPlayingSlot, 1, slot.BaseID);
                            break;
                    }
                }
                else
                {
                    switch (playerSetupMode)
                    {
                        case 12:
                            NetworkManager.main.reqSetPassiveSkill(DataManager.dataAccount.chaPlayingSlot, 0, slot.BaseID);
                            break;
                        case 13:
                            NetworkManager.main.reqSetPassiveSkill(DataManager.dataAccount.chaPlayingSlot, 1, slot.BaseID);
                            break;
                        case 14:
                            NetworkManager.main.reqSetPassiveSkill(DataManager.dataAccount.chaPlayingSlot, 2, slot.BaseID);
                            break;
                    }
                }
            }
            else if (playerSetupMode < 30) //Item
            {
                if (playerSetupMode == 20)
                    NetworkManager.main.reqSetItem(DataManager.dataAccount.chaPlayingSlot, slot.BaseID);
            }
            else //Mercenary
            {
                // Mercenary skills are single slots, so no slot index is passed.
                switch (playerSetupMode)
                {
                    case 30:
                        NetworkManager.main.reqSetMercenaryActiveSkill(DataManager.dataAccount.chaPlayingSlot, slot.BaseID);
                        break;
                    case 31:
                        NetworkManager.main.reqSetMercenaryPassiveSkill(DataManager.dataAccount.chaPlayingSlot, slot.BaseID);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the equipment UI after a set-equipment result: baseID -1 means the slot was
    /// emptied, any other value means the selected entry was equipped.
    /// </summary>
    public void recSetEquipment_UIUpdate(int baseID)
    {
        DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();

        if (baseID == -1)
        {
            // Drops the selection so the rebuilt grid has nothing selected after stripping.
            uiInventoryData.selectedIndex = -1;

            // Only modes 0–5 change an icon; each mode writes the icon with the same index.
            switch (playerSetupMode)
            {
                case 0:
                    playerSetupIcon[0].sprite = spriteEmpty;
                    break;
                case 1:
                    playerSetupIcon[1].sprite = spriteEmpty;
                    break;
                case 2:
                    playerSetupIcon[2].sprite = spriteEmpty;
                    break;
                case 3:
                    playerSetupIcon[3].sprite = spriteEmpty;
                    break;
                case 4:
                    playerSetupIcon[4].sprite = spriteEmpty;
                    break;
                case 5:
                    playerSetupIcon[5].sprite = spriteEmpty;
                    break;
            }
        }
        else
        {
            // Uses the still-selected entry's icon, so the selection must not change between the
            // equip request and this update.
            UIX.InventorySlot slot = uiInventorySlotData[uiInventoryData.selectedIndex];

            switch (playerSetupMode)
            {
                case 0:
                    playerSetupIcon[0].sprite = slot.icon;
                    break;
                case 1:
                    playerSetupIcon[1].sprite = slot.icon;
                    break;
                case 2:
                    playerSetupIcon[2].sprite = slot.icon;
                    break;
                case 3:
                    playerSetupIcon[3].sprite = slot.icon;
                    break;
                case 4:
                    playerSetupIcon[4].sprite = slot.icon;
                    break;
                case 5:
                    playerSetupIcon[5].sprite = slot.icon;
                    break;
            }
        }

        // Rebuilds the list because equipping changes which items are in use, then reinitializes
        // the grid with the layout saved on first open, passing false in place of the true used
        // there.
        uiInventorySlotData = UIX.BuildInventorySlot(playerSetupEquipmentSubType, playerSetupRequireClass);
        uiInventorySlotInitialize(uiInventoryData.scrollArea, uiInventoryData.action, uiInventoryData.capViewColumn, uiInventoryData.slotSize, uiInventoryData.slotPadding, uiInventoryData.displayLabel, false);

        // Parameters first, then buttons, then model flags; the button state reads the character
        // data just updated.
        playerParamBaseUpdate();
        playerManageToolUpdate_Equipment();
        // Applies the new equipment to the character model shown on screen.
        playerCharEquip_UpdateFlag(chaData);

        uiInventorySlotUpdate(true);
    }
    /// <summary>
    /// slotIndex 0 or 1 maps to icons 6 or 7; a non-empty result takes the icon of the selected
    /// inventory entry.
    /// </summary>
    public void recSetActiveSkill_UIUpdate(int slotIndex, int baseID)
    {
        if (baseID == -1)
            playerSetupIcon[slotIndex + 6].sprite = spriteEmpty;
        else
            playerSetupIcon[slotIndex + 6].sprite = uiInventorySlotData[uiInventoryData.selectedIndex].icon;

        playerParamBaseUpdate();
        playerManageToolUpdate_Skill();
        uiInventorySlotUpdate(true);
    }
    /// <summary>
    /// slotIndex 0 to 2 maps to icons 8 to 10, right after the active-skill icons.
    /// </summary>
    public void recSetPassiveSkill_UIUpdate(int slotIndex, int baseID)
    {
        if (baseID == -1)
            playerSetupIcon[slotIndex + 8].sprite = spriteEmpty;
        else
            playerSetupIcon[slotIndex + 8].sprite = uiInventorySlotData[uiInventoryData.selectedIndex].icon;

        playerParamBaseUpdate();
        playerManageToolUpdate_Skill();
        uiInventorySlotUpdate(true);
    }
    /// <summary>
    /// Item updates skip the parameter recalculation and refresh the item text instead.
    /// </summary>
    public void recSetItem_UIUpdate(int baseID)
    {
        if (baseID == -1)
            playerSetupIcon[11].sprite = spriteEmpty;
        else
            playerSetupIcon[11].sprite = uiInventorySlotData[uiInventoryData.selectedIndex].icon;

        playerManageToolUpdate_Item();
        playerItemTextUpdate();

        uiInventorySlotUpdate(true);
    }
    /// <summary>
    /// The icon is always taken from the selected entry; the baseID argument is not read, so this
    /// expects a selection to exist.
    /// </summary>
    public void recSetMercenaryActiveSkill_UIUpdate(int baseID)
    {
        UIX.InventorySlot slot = uiInventorySlotData[uiInventoryData.selectedIndex];
        playerSetupIcon[12].sprite = slot.icon;

        playerManageToolUpdate_Skill();
        uiInventorySlotUpdate(true);
    }
    public void recSetMercenaryPassiveSkill_UIUpdate(int baseID)
    {
        UIX.InventorySlot slot = uiInventorySlotData[uiInventoryData.selectedIndex];
        playerSetupIcon[13].sprite = slot.icon;

        playerManageToolUpdate_Skill();
        uiInventorySlotUpdate(true);
    }

    /// <summary>
    /// Click handler for a grid entry: value is the entry's position in uiInventorySlotData, boxed
    /// as object by the grid's callback. It fills the info panel by mode and enables the matching
    /// buttons.
    /// </summary>
    public void playerInvenSlotSelect(object value)
    {
        // Clicks while no slot is open are ignored, so selectedIndex stays as it was.
        if (playerSetupMode != -1)
        {
            uiInventoryData.selectedIndex = (int)value;
            // Entry names are wrapped in a rich-text color tag, here a fixed green.
            string name = "<color=#44ff44ff>" + uiInventorySlotData[uiInventoryData.selectedIndex].name + "</color>";
            string desc = uiInventorySlotData[uiInventoryData.selectedIndex].desc;

            if (playerSetupMode < 10)
            {
                // Equipment shows its attribute text after the name; skills in the next branches
                // show "Level" followed by the entry's quantity field.
                playerTabInventoryDescFix.text = name + "  " + uiInventorySlotData[uiInventoryData.selectedIndex].attribute;
                playerTabInventoryDescSlide.setText(desc);
                playerInfoGroupControl.toggle(true);
                playerManageToolUpdate_Equipment();
            }
            else if (playerSetupMode < 20)
            {
                playerTabInventoryDescFix.text = name + "  Level " + uiInventorySlotData[uiInventoryData.selectedIndex].quantity;
                playerTabInventoryDescSlide.setText(desc);
                playerInfoGroupControl.toggle(true);

                // Skill and mercenary selections also open the skill-up panel for the selected
                // skill's BaseID.
                playerSkillUpInitialize(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID);
                playerSkillUp_GroupControl.toggle(true);

                playerManageToolUpdate_Skill();
            }
            else if (playerSetupMode < 30)
            {
                if (playerSetupMode == 20)
                {
                    playerTabInventoryDescFix.text = name;
                    playerTabInventoryDescSlide.setText(desc);
                    playerInfoGroupControl.toggle(true);

                    playerManageToolUpdate_Item();
                }
            }
            else
            {
                playerTabInventoryDescFix.text = name + "  Level " + uiInventorySlotData[uiInventoryData.selectedIndex].quantity;
                playerTabInventoryDescSlide.setText(desc);
                playerInfoGroupControl.toggle(true);

                playerSkillUpInitialize(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID);
                playerSkillUp_GroupControl.toggle(true);

                playerManageToolUpdate_Skill();
            }

            // Updates the compare view for the clicked entry, whatever tab it belongs to.
            playerParamCompareUpdate(uiInventoryData.selectedIndex);
        }
    }
    /// <summary>
    /// Clears the old inventory display before replacing it, then gives a fresh empty data object
    /// and list, which leaves selectedIndex as set by a new UIInventoryData.
    /// </summary>
    void playerInvenSlotReset()
    {
        uiInventoryData.Clear();
        uiInventoryData = new UIInventoryData();
        uiInventorySlotData = new List<UIX.InventorySlot>();
    }
    /// <summary>
    /// Asks for confirmation before deleting; the first button is hidden and both visible buttons
    /// call playerInvenSlotDeleteCallback with true for Yes and false for Cancel.
    /// </summary>
    public void playerInvenSlotDelete()
    {
        UINotice.Open(canvas,
            "Delete Item",
            "Are you sure you want to delete\nselected item ?",
            this,
            new bool[] { false, true, true },
            new string[] { string.Empty, "Yes", "Cancel" },
            new string[] { "playerInvenSlotDeleteCallback", "playerInvenSlotDeleteCallback", "playerInvenSlotDeleteCallback" },
            new object[] { null, true, false });
    }
    /// <summary>
    /// Runs on the dialog's answer; only Yes goes on, and it rechecks that a slot is open and an
    /// entry selected, since the dialog gives no guarantee of either.
    /// </summary>
    public void playerInvenSlotDeleteCallback(object value)
    {
        if ((bool)value)
        {
            if (playerSetupMode != -1 && uiInventoryData.selectedIndex != -1)
            {
                // Equipment is deleted by UniqueID as single items, usable items by BaseID with
                // the whole quantity of the selected stack; skill and mercenary modes send
                // nothing.
                if (playerSetupMode < 10)
                    NetworkManager.main.reqDeleteItemEquipment(uiInventorySlotData[uiInventoryData.selectedIndex].UniqueID);
                else if (playerSetupMode == 20)
                    NetworkManager.main.reqDeleteItemUsable(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID, uiInventorySlotData[uiInventoryData.selectedIndex].quantity);
            }
        }
    }

    /// <summary>
    /// Rebuilds the usable-item list after a delete and reinitializes the grid with the saved
    /// layout.
    /// </summary>
    public void recDeleteItemUsable_UIUpdate_Status()
    {
        uiInventorySlotData = UIX.BuildInventorySlot(UIX.InventorySlot.enumType.usable);
        uiInventorySlotInitialize(uiInventoryData.scrollArea, uiInventoryData.action, uiInventoryData.capViewColumn, uiInventoryData.slotSize, uiInventoryData.slotPadding, uiInventoryData.displayLabel, false);

        playerManageToolUpdate_Item();
        uiInventorySlotUpdate(true);
    }
    /// <summary>
    /// Rebuilds the equipment list with the saved type and class filter, and clears the compare
    /// view since the compared item may be gone.
    /// </summary>
    public void recDeleteItemEquipment_UIUpdate_Status()
    {
        uiInventorySlotData = UIX.BuildInventorySlot(playerSetupEquipmentSubType, playerSetupRequireClass);
        uiInventorySlotInitialize(uiInventoryData.scrollArea, uiInventoryData.action, uiInventoryData.capViewColumn, uiInventoryData.slotSize, uiInventoryData.slotPadding, uiInventoryData.displayLabel, false);

        playerParamCompareClear();
        playerManageToolUpdate_Equipment();
        uiInventorySlotUpdate(true);
    }

    /// <summary>
    /// Disables every strip, equip and delete button in all tabs.
    /// </summary>
    void playerManageToolReset()
    {
        for (int i = 0; i < playerSetupStripButton.Length; i++)
            imageButtonToggle(playerSetupStripButton[i], false);

        for (int i = 0; i < playerInvenEquipButton.Length; i++)
            imageButtonToggle(playerInvenEquipButton[i], false);

        for (int i = 0; i < playerInvenDeleteButton.Length; i++)
            imageButtonToggle(playerInvenDeleteButton[i], false);
    }
    /// <summary>
    /// Sets the equipment buttons for the current selection: an equipped entry can only be
    /// stripped, an unequipped one can be equipped and maybe deleted. Without a selection, strip
    /// follows whether the open slot is filled.
    /// </summary>
    void playerManageToolUpdate_Equipment()
    {
        bool needReset = true;
        DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();

        if (uiInventoryData.selectedIndex != -1)
        {
            bool slotWasUsed = false;
            // The entry counts as in use if its UniqueID is in any equipment slot, not only the
            // open one, so an item worn elsewhere cannot be equipped or deleted here.
            for (int i = 0; i < chaData.equipmentSet.Length; i++)
            {
                if (chaData.equipmentSet[i] == uiInventorySlotData[uiInventoryData.selectedIndex].UniqueID)
                {
                    slotWasUsed = true;
                    break;
                }
            }

            if (slotWasUsed)
            {
                imageButtonToggle(playerInvenDeleteButton[0], false);
                imageButtonToggle(playerInvenEquipButton[0], false);
                imageButtonToggle(playerSetupStripButton[0], true);
                needReset = false;
            }
            else
            {
                // Delete is enabled from flag 0 of the item's equipment database record, looked up
                // by BaseID.
                DataBaseItemEquipment equipmentType = DataBase.AccessData<DataBaseItemEquipment>(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID);
                imageButtonToggle(playerInvenDeleteButton[0], equipmentType.getFlagValue(0));
                imageButtonToggle(playerInvenEquipButton[0], true);
            }
        }
        else
        {
            imageButtonToggle(playerInvenDeleteButton[0], false);
            imageButtonToggle(playerInvenEquipButton[0], false);
        }

        // needReset is true unless the selected entry is in use, in which case strip was already
        // turned on above.
        if (needReset)
        {
            bool activeStrip = false;
            switch (playerSetupMode)
            {
                case 0:
                    activeStrip = chaData.equipmentSet[0] != -1;
                    break;
                case 1:
                    activeStrip = chaData.equipmentSet[1] != -1;
                    break;
                case 2:
                    activeStrip = chaData.equipmentSet[2] != -1;
                    break;
                case 3:
                    activeStrip = chaData.equipmentSet[3] != -1;
                    break;
                case 4:
                    activeStrip = chaData.equipmentSet[4] != -1;
                    break;
                case 5:
                    activeStrip = chaData.equipmentSet[5] != -1;
                    break;
            }
            imageButtonToggle(playerSetupStripButton[0], activeStrip);
        }
    }
    /// <summary>
    /// Skill version of the button update; the lobby tab index (1 skill tab, else mercenary tab)
    /// chooses equip button 1 or 3 and whether strip is touched at all.
    /// </summary>
    void playerManageToolUpdate_Skill()
    {
        bool needReset = true;
        DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();

        if (uiInventoryData.selectedIndex != -1)
        {
            bool slotWasUsed = false;

            // Modes below 12 check the active set and 12–19 the passive set, so a skill already in
            // either slot of its kind counts as in use.
            if (playerSetupMode < 12) //Active
            {
                for (int i = 0; i < chaData.skillActiveSet.Length; i++)
                {
                    if (chaData.skillActiveSet[i] == uiInventorySlotData[uiInventoryData.selectedIndex].BaseID)
                    {
                        slotWasUsed = true;
                        break;
                    }
                }
            }
            else if (playerSetupMode < 20) //Passive
            {
                for (int i = 0; i < chaData.skillPassiveSet.Length; i++)
                {
                    if (chaData.skillPassiveSet[i] == uiInventorySlotData[uiInventoryData.selectedIndex].BaseID)
                    {
                        slotWasUsed = true;
                        break;
                    }
                }
            }
            else if (playerSetupMode == 30) //Mercenary Active
            {
                // Mercenary slots hold one value each, so in use means equal to that one value.
                slotWasUsed = chaData.mercSkillActiveSet == uiInventorySlotData[uiInventoryData.selectedIndex].BaseID;
            }
            else if (playerSetupMode == 31) //Mercenary Passive
            {
                slotWasUsed = chaData.mercSkillPassiveSet == uiInventorySlotData[uiInventoryData.selectedIndex].BaseID;
            }

            if (slotWasUsed)
            {
                // Only the skill tab has a strip button to enable; on the mercenary tab an in-use
                // skill just disables equip.
                if (UILobby.modeTabs[0] == 1) //Lobby Tab Skill
                {
                    imageButtonToggle(playerInvenEquipButton[1], false);
                    imageButtonToggle(playerSetupStripButton[1], true);
                    needReset = false;
                }
                else //Lobby Tab Mercenary
                {
                    imageButtonToggle(playerInvenEquipButton[3], false);
                }
            }
            else
            {
                // An unused selected skill can always be equipped.
                imageButtonToggle(playerInvenEquipButton[UILobby.modeTabs[0] == 1 ? 1 : 3], true);
            }
        }
        else
        {
            imageButtonToggle(playerInvenEquipButton[UILobby.modeTabs[0] == 1 ? 1 : 3], false);
        }

        // The strip reset is only done on the skill tab, based on whether the open skill slot is
        // filled.
        if (needReset)
        {
            if (UILobby.modeTabs[0] == 1)
            {
                bool activeStrip = false;
                switch (playerSetupMode)
                {
                    case 10:
                        activeStrip = chaData.skillActiveSet[0] != -1;
                        break;
                    case 11:
                        activeStrip = chaData.skillActiveSet[1] != -1;
                        break;
                    case 12:
                        activeStrip = chaData.skillPassiveSet[0] != -1;
                        break;
                    case 13:
                        activeStrip = chaData.skillPassiveSet[1] != -1;
                        break;
                    case 14:
                        activeStrip = chaData.skillPassiveSet[2] != -1;
                        break;
                }
                imageButtonToggle(playerSetupStripButton[1], activeStrip);
            }
        }
    }
    /// <summary>
    /// Item version of the button update; only entries whose BaseID is below 30 can be equipped
    /// into the item slot, and any selected entry may be deletable by its database flag.
    /// </summary>
    void playerManageToolUpdate_Item()
    {
        bool needReset = true;
        DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();

        if (uiInventoryData.selectedIndex != -1)
        {
            if (uiInventorySlotData[uiInventoryData.selectedIndex].BaseID < 30)
            {
                // In use means this BaseID is the one item set on the character.
                bool slotWasUsed = chaData.itemSet == uiInventorySlotData[uiInventoryData.selectedIndex].BaseID;

                if (slotWasUsed)
                {
                    imageButtonToggle(playerInvenDeleteButton[1], false);
                    imageButtonToggle(playerInvenEquipButton[2], false);
                    imageButtonToggle(playerSetupStripButton[2], true);
                    needReset = false;
                }
                else
                {
                    // Delete follows flag 0 of the usable item's database record, the same index
                    // used for equipment.
                    DataBaseItemUsable usableType = DataBase.AccessData<DataBaseItemUsable>(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID);
                    imageButtonToggle(playerInvenDeleteButton[1], usableType.getFlagValue(0));
                    imageButtonToggle(playerInvenEquipButton[2], true);
                }
            }
            else
            {
                // Entries with BaseID 30 or above keep equip disabled but can still be deleted
                // when their flag allows it.
                DataBaseItemUsable usableType = DataBase.AccessData<DataBaseItemUsable>(uiInventorySlotData[uiInventoryData.selectedIndex].BaseID);
                imageButtonToggle(playerInvenDeleteButton[1], usableType.getFlagValue(0));
                imageButtonToggle(playerInvenEquipButton[2], false);
            }
        }
        else
        {
            imageButtonToggle(playerInvenDeleteButton[1], false);
            imageButtonToggle(playerInvenEquipButton[2], false);
        }

        // Strip follows whether any item is set, not whether the selected entry is it.
        if (needReset)
        {
            imageButtonToggle(playerSetupStripButton[2], chaData.itemSet != -1);
        }
    }

    /// <summary>
    /// Recomputes HP, attack, defence and critical rate from class data, the character and the six
    /// equipped items, and writes them with name, level, experience and class to the text fields.
    /// </summary>
    void playerParamBaseUpdate()
    {
        DataStateCharacter chaData = DataManager.dataAccount.getCurrentCharacter();
        // Character database entries are looked up by the class enum value cast to int.
        DataBaseCharacter dbCha = DataBase.AccessData<DataBaseCharacter>((int)chaData.classType);
        DataBasePlayer dbPlayer = DataBase.AccessData<DataBasePlayer>(0);
        // One entry per equipment slot 0–5, fetched by the IDs in equipmentSet, including slots
        // that hold -1.
        DataStateItemEquipment[] dsiEquip = new DataStateItemEquipment[]
        {
            DataManager.dataAccount.getItemEquipment(chaData.equipmentSet[0]),
            DataManager.dataAccount.getItemEquipment(chaData.equipmentSet[1]),
            DataManager.dataAccount.getItemEquipment(chaData.equipmentSet[2]),
            DataManager.dataAccount.getItemEquipment(chaData.equipmentSet[3]),
            DataManager.dataAccount.getItemEquipment(chaData.equipmentSet[4]),
            DataManager.dataAccount.getItemEquipment(chaData.equipmentSet[5])
        };

        //Param: HP
        playerParamValue_Base[0] = ProcessManager.characterGetParameter_HPMax(false, dbCha, chaData, dsiEquip, new int[0]);
        playerParamText[0].text = playerParamValue_Base[0].ToString();
        //Param: Damage
        playerParamValue_Base[1] = ProcessManager.characterGetParameter_Attack(false, dbCha, chaData, dsiEquip, new int[0]);
        playerParamValue_Base[2] = ProcessManager.characterGetParameter_Defend(false, dbCha, chaData, dsiEquip, new int[0]);
        playerParamValue_Base[3] = ProcessManager.characterGetParameter_CriticalRate(false, dbCha, chaData, dsiEquip, new int[0]);
        // Attack, defence and critical rate share one text field, one value per line.
        playerParamText[2].text = playerParamValue_Base[1] + "\n" + playerParamValue_Base[2] + "\n" + playerParamValue_Base[3];
        //info
        playerParamText[4].text = "<color=#ffffbbff>" + chaData.Name + "</color>";
        playerParamText[5].text = chaData.lv.ToString();
        // Experience percent uses the level's entry in dbPlayer.exp as the total and floors, e.g.
        // 450 of 1000 gives 45%.
        playerParamText[6].text = (Mathf.FloorToInt(((float)chaData.exp / (float)dbPlayer.exp[chaData.lv]) * 100f)) + "%";
        playerParamText[7].text = chaData.classType.ToString();

        // Keeps the compare view in step with the new base values when an entry is selected in an
        // open slot, and clears it otherwise.
        if (playerSetupMode != -1 && uiInventoryData.selectedIndex != -1)
            playerParamCompareUpdate(uiInventoryData.selectedIndex);
        else
            playerParamCompareClear();

    }
}
