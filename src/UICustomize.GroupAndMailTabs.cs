/*
 * Drives the lobby's group screen (a friend tab and a guild tab), the shop tab's per-frame update
 * and the mail screen (an inbox tab and an invitation tab) as part of UICustomize.
 * UILobby.modeTabs[3] picks the group tab (0 friend, 1 guild) and UILobby.modeTabs[5] picks the
 * mail tab (0 inbox, 1 invitation). The group side keeps its state in uiAccListData.selectedIndex,
 * uiAccListData_Unit, groupUnitData and groupProfileCharacterSelected; the mail side keeps its
 * state in uiMailListData.selectedIndex and uiMailList_Object. User actions send requests through
 * NetworkManager.main, often after a UINotice confirmation whose buttons name callback methods
 * here by string, and the rec*_UIUpdate handlers rebuild the active tab when replies arrive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

using System;
using System.Collections.Generic;
using System.Linq;

public partial class UICustomize : MonoBehaviour
{
    #region Group Panel
    /// <summary>
    /// Row click handler for the group list. Clicking the row that is already selected clears the
    /// selection to -1, and any other row becomes the new selection. With no selection, the profile
    /// and inspect panels close and the guild tab shows either the guild profile (the account is in
    /// a guild, ID not -1) or the guild creation panel. With a selection whose unit data is not
    /// cached yet, both panels and both tool bars stay hidden while the row is still highlighted.
    /// </summary>
    void groupListSelect(object value)
    {
        if (uiAccListData.selectedIndex != (int)value)
            uiAccListData.selectedIndex = (int)value;
        else
            uiAccListData.selectedIndex = -1;

        if (uiAccListData.selectedIndex == -1)
        {
            groupProfileClose();
            groupInspectClose();

            // Refresh the tool bar here after groupInspectClose so that it reads the panel's
            // now-inactive state.
            if (UILobby.modeTabs[3] == 0) // Friend
                groupManageToolUpdate_Friend();
            else if (UILobby.modeTabs[3] == 1) // Guild
            {
                if (DataManager.dataAccount.dataGuild.ID != -1)
                {
                    groupManageToolUpdate_Guild();
                    groupGuildProfileShow();
                }
                else
                    groupGuildCreateShow();
            }

            uiAccListDeselect();
        }
        else
        {
            // A false result means the lobby is not in Group mode or the unit data was not cached
            // and has just been requested, so nothing valid can be shown for the row yet.
            if (!groupListSelectProcess())
            {
                groupProfileClose();
                groupInspectClose();

                groupManageToolObject[0].SetActive(false);
                groupManageToolObject[1].SetActive(false);
            }

            uiAccListSelect(uiAccListData.selectedIndex);
        }
    }
    /// <summary>
    /// Looks up the selected account's full unit data in the cache for the current tab and, when
    /// found, shows its profile and refreshes the tools. If it is not cached, it clears
    /// groupUnitData, requests the data and returns false. It returns false with no side effects
    /// when the lobby is not in Group mode or nothing is selected.
    /// </summary>
    public bool groupListSelectProcess()
    {
        if (UILobby.mode != UILobby.Modes.Group)
            return false;

        if (uiAccListData.selectedIndex == -1)
            return false;

        bool isDone = false;

        if (UILobby.modeTabs[3] == 0) // Friend
        {
            // Linear scan by uniqueID. It has no break, so if the cache held the same ID twice,
            // the last entry would win.
            for (int i = 0; i < DataManager.unitData_Friend.Count; i++)
            {
                if (DataManager.unitData_Friend[i].uniqueID == uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID)
                {
                    isDone = true;
                    groupUnitData = DataManager.unitData_Friend[i];
                }
            }

            if (!isDone)
            {
                // Clear the stale unit so that panels do not show the previously selected account
                // while the request is pending.
                groupUnitData = null;
                // The second argument differs by tab (400 here, 410 for guild members).
                NetworkManager.main.reqUnitData(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID.ToString(), 400);
            }
        }
        else if (UILobby.modeTabs[3] == 1) // Guild
        {
            for (int i = 0; i < DataManager.unitData_Guild.Count; i++)
            {
                if (DataManager.unitData_Guild[i].uniqueID == uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID)
                {
                    isDone = true;
                    groupUnitData = DataManager.unitData_Guild[i];
                }
            }

            if (!isDone)
            {
                groupUnitData = null;
                NetworkManager.main.reqUnitData(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID.ToString(), 410);
            }
        }

        if (isDone)
        {
            groupProfileShow();

            // Refresh the inspect panel only if it is already open; selecting a row alone does not
            // open it.
            if (groupInspectObject.activeSelf)
                groupInspectOpen();

            if (UILobby.modeTabs[3] == 0) // Friend
                groupManageToolUpdate_Friend();
            else if (UILobby.modeTabs[3] == 1) // Guild
            {
                if (DataManager.dataAccount.dataGuild.ID != -1)
                    groupManageToolUpdate_Guild();

                // A selected member replaces both the guild-level panels (create and guild
                // profile) with the member's own profile.
                groupGuildCreateHide();
                groupGuildProfileHide();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes the "count/limit" label for a tab using fixed limits of 40 friends and 30 guild
    /// members; for example, 12 friends shows "12/40". An account with no guild (ID -1) shows
    /// "0/30".
    /// </summary>
    void groupListTotalUpdate(int tabIndex)
    {
        if (tabIndex == 0) // Friend
            groupListTotalText[0].text = DataManager.dataAccount.dataFriend.Count + "/" + 40;
        else if (tabIndex == 1) // Guild
        {
            if (DataManager.dataAccount.dataGuild.ID != -1)
                groupListTotalText[1].text = DataManager.dataAccount.dataGuild.guildMember.Count + "/" + 30;
            else
                groupListTotalText[1].text = "0/" + 30;
        }
    }

    /// <summary>
    /// Hides both tool bars. It is used when the inspect panel opens, because both update methods
    /// also keep the bars hidden while that panel is active.
    /// </summary>
    void groupManageToolReset()
    {
        groupManageToolObject[0].SetActive(false);
        groupManageToolObject[1].SetActive(false);
    }
    /// <summary>
    /// Friend tab tools: shown only with a selection and the inspect panel closed. Button 0 is
    /// always enabled; button 1 (guild invite) is enabled only when this account leads its guild
    /// and the selected friend is not already in guild.guildMember.
    /// </summary>
    void groupManageToolUpdate_Friend()
    {
        if (uiAccListData.selectedIndex != -1 && !groupInspectObject.activeSelf)
        {
            imageButtonToggle(groupManageToolImage[0], true);

            bool isInvited = false;
            for (int i = 0; i < DataManager.dataAccount.dataGuild.guildMember.Count; i++)
            {
                if (uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID == DataManager.dataAccount.dataGuild.guildMember[i].ID)
                {
                    isInvited = true;
                    break;
                }
            }

            imageButtonToggle(groupManageToolImage[1], DataManager.dataAccount.isGuildLeader() && !isInvited);

            groupManageToolObject[0].SetActive(true);
        }
        else
        {
            groupManageToolObject[0].SetActive(false);
        }
    }
    /// <summary>
    /// Guild tab tools. isOwner here means the selected row is this account itself, so all three
    /// buttons are disabled on your own row. Buttons 2 and 4 also require this account to be guild
    /// leader, and button 3 requires that the member is not already a friend.
    /// </summary>
    void groupManageToolUpdate_Guild()
    {
        if (uiAccListData.selectedIndex != -1 && !groupInspectObject.activeSelf)
        {
            bool isOwner = (DataManager.dataAccount.uniqueID == uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID);

            imageButtonToggle(groupManageToolImage[2], !isOwner && DataManager.dataAccount.isGuildLeader());
            imageButtonToggle(groupManageToolImage[3], !isOwner && !DataManager.dataAccount.isFriend(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID));
            imageButtonToggle(groupManageToolImage[4], !isOwner && DataManager.dataAccount.isGuildLeader());

            groupManageToolObject[1].SetActive(true);
        }
        else
        {
            groupManageToolObject[1].SetActive(false);
        }
    }

    /// <summary>
    /// Fills the side profile for the selected row. The frame and background tints follow the tab
    /// (green for friends, purple for guild), and the icon is one of three sprites: friend, guild
    /// leader, or guild member. The character browser restarts at the first character, and the solo
    /// rank comes from a linear search of DataManager.rankSoloData by account ID. It does nothing
    /// when no row is selected.
    /// </summary>
    void groupProfileShow()
    {
        if (uiAccListData.selectedIndex != -1)
        {
            Color frameProfileColor = UILobby.modeTabs[3] == 0 ? new Color(0.5f, 1f, 0f, 1f) : new Color(0.75f, 0, 1, 1);

            #region Icon
            if (UILobby.modeTabs[3] == 0) // Friend
                groupProfileImages[0].sprite = groupProfileSprites[0];
            else // Guild
            {
                if (uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID == DataManager.dataAccount.dataGuild.guildLeader)
                    groupProfileImages[0].sprite = groupProfileSprites[2];
                else
                    groupProfileImages[0].sprite = groupProfileSprites[1];
            }

            groupProfileImages[1].color = frameProfileColor;
            groupProfileImages[3].color = UILobby.modeTabs[3] == 0 ? new Color(0, 1f, 0.171875f, 0.25f) : new Color(0.625f, 0, 1f, 0.25f);
            #endregion

            #region Nick
            groupProfileTexts[0].text = uiAccListData_Unit[uiAccListData.selectedIndex].NickName;
            #endregion

            #region Get Character
            // Reset to the first character on every new profile, because the previous account may
            // have had more characters.
            groupProfileCharacterSelected = 0;
            groupProfileCharacterUpdate();
            #endregion

            #region Ranking
            ConfigRanking config = ConfigRanking.GetData();
            int ranking = -1;
            for (int i = 0; i < DataManager.rankSoloData.data.Count; i++)
            {
                if (uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID == DataManager.rankSoloData.data[i].getAccountID())
                {
                    // Rank positions are stored zero-based; for example, no = 0 is displayed as
                    // "1" below.
                    ranking = DataManager.rankSoloData.data[i].no;
                    break;
                }
            }

            // An account missing from the solo ranking shows "000" and "UNRANKED" in grey instead
            // of a number.
            if (ranking == -1) // UNRANKED
            {
                groupProfileTexts[4].text = "000";
                groupProfileTexts[5].text = "UNRANKED";
                groupProfileTexts[4].color = groupProfileTexts[5].color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
            else
            {
                groupProfileTexts[4].text = (ranking + 1).ToString();
                groupProfileTexts[5].text = ConfigRanking.getRankNameFromPosition(0, ranking);
                groupProfileTexts[4].color = groupProfileTexts[5].color = Color.white;
            }
            #endregion

            groupProfileObject.SetActive(true);
        }
    }
    /// <summary>
    /// Shows the current character of groupUnitData as "n/total", with its name, level and class
    /// avatar. An index at or past the end of the list, such as 0 when the account has no
    /// characters, blanks the slot.
    /// </summary>
    void groupProfileCharacterUpdate()
    {
        if (uiAccListData.selectedIndex != -1)
        {
            if (groupProfileCharacterSelected < groupUnitData.dataCharacters.Count)
            {
                groupProfileTexts[1].text = (groupProfileCharacterSelected + 1) + "/" + groupUnitData.dataCharacters.Count;
                groupProfileTexts[2].text = groupUnitData.dataCharacters[groupProfileCharacterSelected].Name;
                groupProfileTexts[3].text = groupUnitData.dataCharacters[groupProfileCharacterSelected].lv.ToString();
                // The avatar index comes from the class value divided by 100, minus one; for
                // example, a class value of 300 selects playerAvatar[2].
                groupProfileImages[2].sprite = playerAvatar[((int)groupUnitData.dataCharacters[groupProfileCharacterSelected].classType / 100) - 1];
            }
            else
            {
                groupProfileTexts[1].text = string.Empty;
                groupProfileTexts[2].text = string.Empty;
                groupProfileTexts[3].text = string.Empty;
                groupProfileImages[2].sprite = spriteEmpty;
            }
        }
    }
    /// <summary>
    /// Steps the shared character index by move (+1 or -1; any other value only refreshes). It
    /// updates the profile and, if open, the inspect panel, so both show the same character.
    /// </summary>
    public void groupProfileCharacterMove(int move)
    {
        if (move == 1)
        {
            groupProfileCharacterSelected++;
            // Moves wrap around the list: stepping forward from the last character goes to the
            // first, and stepping back from the first goes to the last. With an empty list,
            // stepping back keeps the index at 0.
            if (groupProfileCharacterSelected > groupUnitData.dataCharacters.Count - 1)
                groupProfileCharacterSelected = 0;
        }
        else if (move == -1)
        {
            groupProfileCharacterSelected--;
            if (groupProfileCharacterSelected < 0)
                groupProfileCharacterSelected = Mathf.Max(0, groupUnitData.dataCharacters.Count - 1);
        }
        // Refresh after the wrap so that the labels never read an index outside the list.
        groupProfileCharacterUpdate();

        if (groupInspectObject.activeSelf)
            groupInspectCharacterUpdate();
    }
    void groupProfileClose()
    {
        if (groupProfileObject.activeSelf)
            groupProfileObject.SetActive(false);
    }

    /// <summary>
    /// Opens the detailed inspect view for the selected account. The tool bars are hidden first,
    /// because both tool update methods treat an open inspect panel as a reason to keep them
    /// hidden.
    /// </summary>
    public void groupInspectOpen()
    {
        if (uiAccListData.selectedIndex != -1)
        {
            groupInspectText[0].text = uiAccListData_Unit[uiAccListData.selectedIndex].NickName;

            groupInspectCharacterUpdate();

            groupManageToolReset();

            groupInspectObject.SetActive(true);
        }
    }
    /// <summary>
    /// Like groupProfileCharacterUpdate, but it also starts streaming a 3D avatar built from the
    /// character's class and its first three base equipment slots into groupInspectAvatarImage,
    /// with a loading notice object.
    /// </summary>
    void groupInspectCharacterUpdate()
    {
        if (uiAccListData.selectedIndex != -1)
        {
            if (groupProfileCharacterSelected < groupUnitData.dataCharacters.Count)
            {
                groupInspectText[1].text = (groupProfileCharacterSelected + 1) + "/" + groupUnitData.dataCharacters.Count;

                DataStateCharacter dataCharacter = groupUnitData.dataCharacters[groupProfileCharacterSelected];
                groupInspectText[2].text = dataCharacter.Name;
                groupInspectText[3].text = dataCharacter.lv.ToString();
                groupInspectImage[0].sprite = playerAvatar[((int)dataCharacter.classType / 100) - 1];

                AvatarStreamingBegin(dataCharacter.classType, dataCharacter.equipmentSetBase[0], dataCharacter.equipmentSetBase[1], dataCharacter.equipmentSetBase[2], groupInspectAvatarImage, groupInspectAvatarLoadingNoticeObject);
            }
            else
            {
                groupInspectText[1].text = string.Empty;
                groupInspectText[2].text = string.Empty;
                groupInspectText[3].text = string.Empty;
                groupInspectImage[0].sprite = spriteEmpty;
            }
        }
    }
    /// <summary>
    /// Deactivating the panel before refreshing the tools matters: the tool update methods check
    /// groupInspectObject.activeSelf and would keep the bars hidden otherwise. The avatar stream is
    /// cleared only when the panel was actually open.
    /// </summary>
    public void groupInspectClose()
    {
        if (groupInspectObject.activeSelf)
        {
            groupInspectObject.SetActive(false);

            avstClear();
        }

        if (UILobby.modeTabs[3] == 0) // Friend
            groupManageToolUpdate_Friend();
        else if (UILobby.modeTabs[3] == 1) // Guild
        {
            // Guild tools are refreshed only for accounts that belong to a guild.
            if (DataManager.dataAccount.dataGuild.ID != -1)
                groupManageToolUpdate_Guild();
        }
    }

    public void groupFriendRemove()
    {
        // Confirmation dialog: the three arrays line up by button index, and each button routes to
        // groupFriendRemoveCallback with the matching value from the last array (Yes passes true,
        // Cancel passes false).
        UINotice.Open(canvas, "Remove Friend", "Are you sure you want to remove friend \"Friend Nickname\" ?", this, new bool[] { false, true, true }, new string[] { string.Empty, "Yes", "Cancel" }, new string[] { "groupFriendRemoveCallback", "groupFriendRemoveCallback", "groupFriendRemoveCallback" }, new object[] { null, true, false });
    }
    /// <summary>
    /// Runs when a button in the removal dialog is pressed. A value of true sends the removal
    /// request for the row selected at that moment; the list itself is rebuilt later by
    /// recFriendRemove_UIUpdate.
    /// </summary>
    public void groupFriendRemoveCallback(object value)
    {
        if ((bool)value)
        {
            NetworkManager networkMan = NetworkManager.main;

            networkMan.reqFriendRemove(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID.ToString());
        }
    }

    /// <summary>
    /// Sends the invite and shows the success notice at once, without waiting for a server reply.
    /// </summary>
    public void groupFriendInviteToGuild()
    {
        NetworkManager.main.reqGuildInvite(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID.ToString());

        UINotice.Open(main.canvas, "Guild Invitation", "Your guild invitation has been sent successfully.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new object[3]);
    }

    public void recFriendRequest_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 0) // Friend
        {
        }
    }

    public void recFriendAccept_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 0) // Friend
        {
        }
    }

    /// <summary>
    /// Rebuilds the friend list only while the friend tab is visible; otherwise nothing on screen
    /// needs updating.
    /// </summary>
    public void recFriendRemove_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 0) // Friend
        {
            groupTabInitialize(0);
        }
    }

    /// <summary>
    /// Shows the guild creation panel and enables its button only when three conditions hold: at
    /// least 1000 beru, at least 30 tokens (written as not below 30), and at least one Active
    /// character of level 10 or higher. For example, 1500 beru with 29 tokens leaves the button
    /// disabled even with a qualifying character.
    /// </summary>
    void groupGuildCreateShow()
    {
        bool isCanCreate = (DataManager.dataAccount.beru >= 1000) && !(DataManager.dataAccount.token < 30);

        bool isCanCreate2 = false;
        for (int i = 0; i < DataManager.dataAccount.dataCharacters.Count; i++)
        {
            // Characters that are not Active are skipped, so a high-level inactive character does
            // not qualify.
            if (DataManager.dataAccount.dataCharacters[i].State != DataStateCharacter.States.Active)
                continue;

            if (DataManager.dataAccount.dataCharacters[i].lv >= 10)
            {
                isCanCreate2 = true;
                break;
            }
        }

        imageButtonToggle(groupGuildCreateButton, isCanCreate && isCanCreate2);

        if (!groupGuildCreateObject.activeSelf)
            groupGuildCreateObject.SetActive(true);
    }
    void groupGuildCreateHide()
    {
        if (groupGuildCreateObject.activeSelf)
            groupGuildCreateObject.SetActive(false);
    }
    /// <summary>
    /// Opens the on-screen keyboard pre-filled with the current name label; keyboardMode 1 tags
    /// which input is being edited.
    /// </summary>
    public void groupGuildCreateSetName()
    {
        keyboardMode = 1;
        keyboard = TouchScreenKeyboard.Open(groupGuildCreateText[0].text, TouchScreenKeyboardType.Default);
    }
    /// <summary>
    /// The confirmation opens when the account check passes, the name is not the default label and
    /// the name is longer than 5 characters (for example, "Wolves" with 6 characters passes and
    /// "Wolf" fails). Because &amp;&amp; binds tighter than ||, running in the editor opens it
    /// regardless of these checks.
    /// </summary>
    public void groupGuildCreate()
    {
        if (UILobby.ChkAccountVerifiedUnlockFeature(this) && groupGuildCreateText[0].text != "Your Guild Name" && groupGuildCreateText[0].text.Length > 5 || Application.isEditor)
            UINotice.Open(canvas, "Create Guild", "Are you sure you want to create guild \"" + groupGuildCreateText[0].text + "\" ?", this, new bool[] { false, true, true }, new string[] { string.Empty, "Yes", "Cancel" }, new string[] { "groupGuildCreateCallback", "groupGuildCreateCallback", "groupGuildCreateCallback" }, new object[] { null, true, false });
    }
    /// <summary>
    /// A value of true sends the creation request with the label text; the reply arrives through
    /// recGuildCreate_UIUpdate or recGuildCreateNameInvalid_UIUpdate.
    /// </summary>
    public void groupGuildCreateCallback(object value)
    {
        if ((bool)value)
        {
            NetworkManager networkMan = NetworkManager.main;

            networkMan.reqGuildCreate(groupGuildCreateText[0].text);
        }
    }

    /// <summary>
    /// Fills the guild summary panel: name, rank name and badge, ordinal position, active member
    /// count, guild level, bonus beru and the member multiplier. The leader sees objects[1] and
    /// everyone else sees objects[2].
    /// </summary>
    void groupGuildProfileShow()
    {
        bool isOwner = DataManager.dataAccount.uniqueID == DataManager.dataAccount.dataGuild.guildLeader;

        ConfigRanking config = ConfigRanking.GetData();

        groupGuildProfileText[0].text = DataManager.dataAccount.dataGuild.guildName;

        // FindIndex returns -1 when the guild is not in the guild ranking, which selects the
        // unranked branch below.
        int rankingIndex = DataManager.rankGuildData.data.FindIndex(g => g.getID() == DataManager.dataAccount.dataGuild.ID);
        int rankOrder = 0;
        if (rankingIndex != -1)
        {
            string rankName = ConfigRanking.getRankNameFromPosition(1, DataManager.rankGuildData.data[rankingIndex].no);
            groupGuildProfileText[1].text = rankName;
            rankOrder = (DataManager.rankGuildData.data[rankingIndex].no + 1);

            groupGuildProfileRankObject[0].SetActive(false);
            // Badges 1 to 4 match rank names exactly; a rank name other than these four leaves all
            // five badges off.
            groupGuildProfileRankObject[1].SetActive(rankName == "IRON");
            groupGuildProfileRankObject[2].SetActive(rankName == "BRONZE");
            groupGuildProfileRankObject[3].SetActive(rankName == "SILVER");
            groupGuildProfileRankObject[4].SetActive(rankName == "GOLD");
        }
        else
        {
            // No Ranking
            groupGuildProfileText[1].text = "UNRANKED";

            groupGuildProfileRankObject[0].SetActive(true);
            groupGuildProfileRankObject[1].SetActive(false);
            groupGuildProfileRankObject[2].SetActive(false);
            groupGuildProfileRankObject[3].SetActive(false);
            groupGuildProfileRankObject[4].SetActive(false);
        }

        if(rankOrder > 0)
        {
            groupGuildProfileText[2].text = rankOrder.ToString();
            // Ordinal suffix from the one-based position: 1 gives "ST", 2 gives "ND", 3 gives
            // "RD", and any other, such as 4, gives "TH".
            groupGuildProfileText[3].text = (rankOrder == 1) ? "ST" : ((rankOrder == 2) ? "ND" : ((rankOrder == 3) ? "RD" : "TH"));
            groupGuildProfileText[2].color = Color.white;
            groupGuildProfileText[3].color = Color.white;
            groupGuildProfileRankObject[5].gameObject.SetActive(false);
        }
        else
        {
            // An unranked guild shows config.guild with "TH" and turns on extra object 5 instead
            // of a position.
            groupGuildProfileText[2].text = config.guild.ToString();
            groupGuildProfileText[3].text = "TH";
            groupGuildProfileText[2].color = Color.white;
            groupGuildProfileText[3].color = Color.white;
            groupGuildProfileRankObject[5].gameObject.SetActive(true);
        }

        int activeMember = 0, guildLevel = 0, bonusBeru = 0;
        // Fills all three values through ref parameters, so the zero initial values above are only
        // defaults.
        DataManager.dataAccount.dataGuild.getActiveCharacterData(ref activeMember, ref guildLevel, ref bonusBeru);

        groupGuildProfileText[4].text = activeMember.ToString();
        groupGuildProfileText[5].text = guildLevel.ToString();

        // Worked example: with 4 active members and a per-member factor of 0.5, the multiplier is
        // 2.0, a base bonusBeru of 100 shows floor(100 * 3.0) = 300, and the label reads "2.0%".
        float multiplier = ((float)(activeMember) * config.getGuildMemberMultiplier());
        groupGuildProfileText[6].text = Mathf.FloorToInt((float)(bonusBeru) * (multiplier + 1)).ToString();
        groupGuildProfileText[7].text = string.Format("{0:0.0}%", multiplier);

        if (isOwner)
        {
            groupGuildProfileObject[1].SetActive(true);
            groupGuildProfileObject[2].SetActive(false);
        }
        else
        {
            groupGuildProfileObject[1].SetActive(false);
            groupGuildProfileObject[2].SetActive(true);
        }

        if (!groupGuildProfileObject[0].activeSelf)
            groupGuildProfileObject[0].SetActive(true);
    }
    void groupGuildProfileHide()
    {
        if (groupGuildProfileObject[0].activeSelf)
            groupGuildProfileObject[0].SetActive(false);
    }
    /// <summary>
    /// Lets the dialog continue to the disband confirmation only when this account is the sole
    /// member left; otherwise it shows only an OK notice.
    /// </summary>
    public void groupGuildProfileDisband()
    {
        if (DataManager.dataAccount.dataGuild.guildMember.Count > 1)
            UINotice.Open(main.canvas, "Disband Guild", "You cannot disband the guild unless it has no members left except you.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new object[3]);
        else
            UINotice.Open(canvas, "Disband Guild", "Are you sure you want to disband guild ?", this, new bool[] { false, true, true }, new string[] { string.Empty, "Yes", "Cancel" }, new string[] { "groupGuildProfileDisbandCallback", "groupGuildProfileDisbandCallback", "groupGuildProfileDisbandCallback" }, new object[] { null, true, false });
    }
    /// <summary>
    /// A value of true sends reqGuildLeave for the last remaining member.
    /// </summary>
    public void groupGuildProfileDisbandCallback(object value)
    {
        if ((bool)value)
        {
            NetworkManager networkMan = NetworkManager.main;

            networkMan.reqGuildLeave();
        }
    }

    public void groupGuildProfileLeave()
    {
        UINotice.Open(canvas, "Leave Guild", "Are you sure you want to leave guild ?", this, new bool[] { false, true, true }, new string[] { string.Empty, "Yes", "Cancel" }, new string[] { "groupGuildProfileLeaveCallback", "groupGuildProfileLeaveCallback", "groupGuildProfileLeaveCallback" }, new object[] { null, true, false });
    }
    /// <summary>
    /// A value of true sends the leave request; recGuildLeave_UIUpdate rebuilds the guild tab
    /// afterward.
    /// </summary>
    public void groupGuildProfileLeaveCallback(object value)
    {
        if ((bool)value)
        {
            NetworkManager networkMan = NetworkManager.main;

            networkMan.reqGuildLeave();
        }
    }

    public void groupGuildMemberKick()
    {
        UINotice.Open(canvas, "Kick Member", "Are you sure you want to kick guild member \"Member Nickname\" ?", this, new bool[] { false, true, true }, new string[] { string.Empty, "Yes", "Cancel" }, new string[] { "groupGuildMemberKickCallback", "groupGuildMemberKickCallback", "groupGuildMemberKickCallback" }, new object[] { null, true, false });
    }
    /// <summary>
    /// The selection is checked again here, because the row could have been deselected while the
    /// dialog was open.
    /// </summary>
    public void groupGuildMemberKickCallback(object value)
    {
        if ((bool)value && uiAccListData.selectedIndex != -1)
        {
            NetworkManager networkMan = NetworkManager.main;

            networkMan.reqGuildKick(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID.ToString());
        }
    }

    public void groupGuildMemberPromote()
    {
        // The nickname is read when the dialog opens, so this expects a selected row.
        UINotice.Open(canvas, "Promote Member", "Are you sure you want to promote member \"" + uiAccListData_Unit[uiAccListData.selectedIndex].NickName + "\" to leader ?", this, new bool[] { false, true, true }, new string[] { string.Empty, "Yes", "Cancel" }, new string[] { "groupGuildMemberPromoteCallback", "groupGuildMemberPromoteCallback", "groupGuildMemberPromoteCallback" }, new object[] { null, true, false });
    }
    /// <summary>
    /// A value of true, with a row still selected, asks the server to make that member the guild
    /// leader.
    /// </summary>
    public void groupGuildMemberPromoteCallback(object value)
    {
        if ((bool)value && uiAccListData.selectedIndex != -1)
        {
            NetworkManager networkMan = NetworkManager.main;

            networkMan.reqGuildPromote(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID.ToString());
        }
    }

    /// <summary>
    /// Sends the request and shows the success notice straight away, only when a row is selected.
    /// </summary>
    public void groupGuildMemberReqFriend()
    {
        if (uiAccListData.selectedIndex != -1)
        {
            NetworkManager.main.reqFriendRequest(uiAccListData_Unit[uiAccListData.selectedIndex].uniqueID.ToString());

            UINotice.Open(main.canvas, "Friend Request", "Your friend request has been sent successfully.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new object[3]);
        }
    }

    /// <summary>
    /// Each of these guild reply handlers rebuilds the guild tab only while the lobby shows that
    /// tab.
    /// </summary>
    public void recGuildInfo_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
            groupTabInitialize(1);
        }
    }

    public void recGuildCreate_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
            groupTabInitialize(1);
        }
    }

    /// <summary>
    /// The invalid-name notice is shown only while the guild tab is visible.
    /// </summary>
    public void recGuildCreateNameInvalid_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
            UINotice.Open(canvas, "Notice", "Your guild name is invalid please try again.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new object[3]);
        }
    }

    public void recGuildInvite_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
        }
    }

    public void recGuildAccept_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
        }
    }

    public void recGuildDecline_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
        }
    }

    public void recGuildKick_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
            groupTabInitialize(1);
        }
    }

    public void recGuildLeave_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
            groupTabInitialize(1);
        }
    }

    public void recGuildPromote_UIUpdate()
    {
        if (UILobby.mode == UILobby.Modes.Group && UILobby.modeTabs[3] == 1) // Guild
        {
            groupTabInitialize(1);
        }
    }
    #endregion

    #region Shop Tab Control
    /// <summary>
    /// Advances the shop tab transitions using the shared fade curve; it is expected to run once
    /// per frame.
    /// </summary>
    void shopUpdate()
    {
        shopTabControl.Update(tabGroup_FadeCurve);
    }
    #endregion

    #region Mail Tab Control
    public void mailEnter()
    {
        Debug.LogWarning("Enter to Mail");
    }
    /// <summary>
    /// Rebuilds a mail tab from scratch: it clears the selection and info, hides the reading pane,
    /// builds the tab's filtered and sorted mail list, binds it to that tab's scroll area with
    /// mailListSelect as the row handler, and then refreshes the info for the tab.
    /// </summary>
    void mailTabInitialize(int tabIndex)
    {
        mailListReset();
        mailContentHide();
        mailInfoClear();

        // Create List
        if (tabIndex == 0) // Inbox
        {
            uiMailList_Object = mailCreateList(false);

            uiMailListInitialize(mailScrollArea[0], mailListSelect, 80f, 5f, true);
        }
        else if (tabIndex == 1) // Invitation
        {
            uiMailList_Object = mailCreateList(true);

            uiMailListInitialize(mailScrollArea[1], mailListSelect, 80f, 5f, true);
        }
        mailUpdateInfo(tabIndex);
    }
    public void mailExit()
    {
        Debug.LogWarning("Exit from Mail");
    }
    /// <summary>
    /// Advances both the mail tab fades and the info group fades with the same curve on each call.
    /// </summary>
    void mailUpdate()
    {
        mailTabControl.Update(tabGroup_FadeCurve);

        mailInfoGroup_Control.update(tabGroup_FadeCurve);
    }
    #endregion

    #region Mail List Control
    /// <summary>
    /// Discards the old selection by replacing the list data object after clearing it.
    /// </summary>
    void mailListReset()
    {
        uiMailListData.Clear();
        uiMailListData = new UIMailListData();
    }

    /// <summary>
    /// Filters the account's mail by kind: the invitation tab gets every mail whose invitation type
    /// is not None, and the inbox gets the rest. The result is sorted newest first by time;
    /// OrderByDescending is stable, so mails with equal times keep their stored order.
    /// </summary>
    List<DataStateMail> mailCreateList(bool isInvitation)
    {
        List<DataStateMail> temp = new List<DataStateMail>();

        for (int i = 0; i < DataManager.dataAccount.dataMails.Count; i++)
        {
            if (isInvitation)
            {
                if(DataManager.dataAccount.dataMails[i].invitation != DataStateMail.InvitationType.None)
                    temp.Add(DataManager.dataAccount.dataMails[i]);
            }
            else
            {
                if (DataManager.dataAccount.dataMails[i].invitation == DataStateMail.InvitationType.None)
                    temp.Add(DataManager.dataAccount.dataMails[i]);
            }
        }     

        var cTemp = temp.OrderByDescending(element => element.time).ToList();

        temp = cTemp.ToList();

        return temp;
    }

    /// <summary>
    /// Row click handler for the mail list, with the same toggle rule as the group list. For a
    /// selected inbox mail with attachments, up to four slots are filled: usable items first with
    /// their quantities, then equipment at quantity 1. For example, 3 usable items plus 2 equipment
    /// fill slots 0 to 2 and slot 3 with the first equipment piece, and the second piece is not
    /// shown.
    /// </summary>
    void mailListSelect(object value)
    {
        if (uiMailListData.selectedIndex != (int)value)
            uiMailListData.selectedIndex = (int)value;
        else
            uiMailListData.selectedIndex = -1;

        // Clear the info before either branch so that a deselect does not leave the previous
        // mail's details behind.
        mailInfoClear();

        if (uiMailListData.selectedIndex == -1)
        {
            mailContentHide();

            uiMailListDeselect();
        }
        else
        {
            mailContentText[0].text = uiMailList_Object[uiMailListData.selectedIndex].title;
            mailContentText[1].text = uiMailList_Object[uiMailListData.selectedIndex].from;
            mailContentText[2].text = TimeX.GetDateFromUnix(uiMailList_Object[uiMailListData.selectedIndex].time);
            mailContentText[3].text = TimeX.GetTimeFromUnix(uiMailList_Object[uiMailListData.selectedIndex].time);
            mailContentText[4].text = uiMailList_Object[uiMailListData.selectedIndex].content;

            if (UILobby.modeTabs[5] == 0) // Inbox
            {
                if (uiMailList_Object[uiMailListData.selectedIndex].ChkAttachment())
                {
                    // A quantity of -1 marks an unused slot, which the display loop below hides.
                    int[] attachQuanArray = new int[] { -1, -1, -1, -1 };
                    Sprite[] attachIconArray = new Sprite[4];

                    int tempAttachIndex = 0;
                    for (int i = 0; i < uiMailList_Object[uiMailListData.selectedIndex].itemUsable.Count; i++)
                    {
                        attachIconArray[tempAttachIndex] = ClientManager.getItemIcon(uiMailList_Object[uiMailListData.selectedIndex].itemUsable[i].id);
                        attachQuanArray[tempAttachIndex] = uiMailList_Object[uiMailListData.selectedIndex].itemUsable[i].quan;
                        tempAttachIndex += 1;
                        if (tempAttachIndex >= 4)
                            break;
                    }
                    if (tempAttachIndex < 4)
                    {
                        for (int i = 0; i < uiMailList_Object[uiMailListData.selectedIndex].itemEquipment.Count; i++)
                        {
                            attachIconArray[tempAttachIndex] = ClientManager.getItemIcon(uiMailList_Object[uiMailListData.selectedIndex].itemEquipment[i].id);
                            attachQuanArray[tempAttachIndex] = 1;
                            tempAttachIndex += 1;
                            if (tempAttachIndex >= 4)
                                break;
                        }
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        if (attachQuanArray[i] > -1)
                        {
                            mailContentImage[i].sprite = attachIconArray[i];
                            mailContentImage[i].gameObject.SetActive(true);

                            // Quantity labels sit at text indices 5 to 8, after the five header
                            // and body fields.
                            mailContentText[5 + i].text = "x" + attachQuanArray[i];
                            mailContentText[5 + i].gameObject.SetActive(true);
                        }
                        else
                        {
                            mailContentImage[i].gameObject.SetActive(false);

                            mailContentText[5 + i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        mailContentImage[i].gameObject.SetActive(false);

                        mailContentText[5 + i].gameObject.SetActive(false);
                    }
                }
            }
            else if (UILobby.modeTabs[5] == 1) // Invitation
            {
            }

            // The pane and the row highlight must be updated after selectedIndex is set, since
            // mailContentShow reads the selected mail.
            mailContentShow();
            uiMailListSelect(uiMailListData.selectedIndex);

            // Only unread mail sends a read request, so reopening a mail does not send it again.
            if (!uiMailList_Object[uiMailListData.selectedIndex].read)
                NetworkManager.main.reqMailRead(uiMailList_Object[uiMailListData.selectedIndex].id);
        }
    }
    /// <summary>
    /// Shows the reading pane for the selected mail and hides the empty placeholder. The inbox
    /// shows the reward area only when the mail has attachments, and the invitation tab always
    /// shows Accept/Delete instead.
    /// </summary>
    void mailContentShow()
    {
        mailContentObject[0].SetActive(true);

        if (UILobby.modeTabs[5] == 0) // Inbox
        {
            if (uiMailList_Object[uiMailListData.selectedIndex].ChkAttachment())
                mailContentObject[1].SetActive(true);
            else
                mailContentObject[1].SetActive(false);

            mailContentObject[2].SetActive(false); // Accept/Delete
        }
        else if (UILobby.modeTabs[5] == 1) // Invitation
        {
            mailContentObject[1].SetActive(false); // Reward

            mailContentObject[2].SetActive(true); // Accept/Delete
        }

        mailContentObject[3].SetActive(false); // Empty
    }
    /// <summary>
    /// Hides the reading pane and shows the empty placeholder in its place.
    /// </summary>
    void mailContentHide()
    {
        mailContentObject[0].SetActive(false);

        mailContentObject[3].SetActive(true); // Empty
    }
    /// <summary>
    /// Requests the attachments of the selected mail; it does nothing with no selection.
    /// </summary>
    public void mailGetAttachment()
    {
        if (uiMailListData.selectedIndex != -1)
            NetworkManager.main.reqMailGetAttach(uiMailList_Object[uiMailListData.selectedIndex].id);
    }
    /// <summary>
    /// Accepts an invitation according to its type: a friend invitation passes the sender ID as a
    /// string and a guild invitation casts it to int, and both pass the mail ID. Mail with any
    /// other invitation type sends nothing.
    /// </summary>
    public void mailAccept()
    {
        if (uiMailListData.selectedIndex != -1)
        {
            if (uiMailList_Object[uiMailListData.selectedIndex].invitation == DataStateMail.InvitationType.Friend)
                NetworkManager.main.reqFriendAccept(uiMailList_Object[uiMailListData.selectedIndex].fromID.ToString(), uiMailList_Object[uiMailListData.selectedIndex].id);
            else if (uiMailList_Object[uiMailListData.selectedIndex].invitation == DataStateMail.InvitationType.Guild)
                NetworkManager.main.reqGuildAccept((int)uiMailList_Object[uiMailListData.selectedIndex].fromID, uiMailList_Object[uiMailListData.selectedIndex].id);
        }
    }
    public void mailDelete()
    {
        if (uiMailListData.selectedIndex != -1)
        {
            UINotice.Open(main.canvas, "Delete Mail", "Are you sure you want to delete selected mail?", this, new bool[] { false, true, true }, new string[] { string.Empty, "Yes", "Cancel" }, new string[] { "mailDeleteCallback", "mailDeleteCallback", "mailDeleteCallback" }, new object[] { null, true, false });
        }
    }
    /// <summary>
    /// A value of true, with a mail still selected, sends the delete request for that mail's ID.
    /// </summary>
    public void mailDeleteCallback(object value)
    {
        if ((bool)value && uiMailListData.selectedIndex != -1)
            NetworkManager.main.reqMailDelete(uiMailList_Object[uiMailListData.selectedIndex].id);
    }
    #endregion
}
