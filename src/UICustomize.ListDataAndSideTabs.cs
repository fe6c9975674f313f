/*
 * Implements the lobby's side tabs: the mail list and its notice, the quest panel, ranking,
 * options, a full-screen background, equipment bundle streaming and the avatar preview. The nested
 * list-data classes track which pooled row objects are visible by index, and their Clear and
 * ClearSlot/ClearList methods return those rows to UICustomize.main's queues. Tab entry points
 * fill the views once, and the Update-style methods (profileUpdate, rankUpdate, optionUpdate,
 * CharacterEquipmentStreamingTaskUpdate, AvatarStreamingUpdate) advance fades, countdowns, delayed
 * saves and streaming on each call. State lives in UICustomize fields shared across its partial
 * files, such as uiMailListData, rankModeSelected, the avst fields and
 * CharacterEquipmentStreamingTaskList.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public partial class UICustomize : MonoBehaviour
{
    /// <summary>
    /// Holds the state of one pooled item grid; slotActive maps an item index to the slot object
    /// now shown for it, and that object comes from and goes back to
    /// UICustomize.main.uiInventorySlotQueue, so UICustomize.main must be set before Clear or
    /// ClearSlot runs.
    /// </summary>
    private class UIInventoryData
    {
        /// <summary>
        /// Clear sets this back to false; nothing in this class sets it to true.
        /// </summary>
        public bool ready;
        public UIScrollArea scrollArea;
        public UIInventoryData.DisplayLabelModes displayLabel;
        public UnityAction<object> action;
        public int capViewColumn = 1;
        public float slotSize = 1f;
        public float slotPadding = 1f;
        public int contentRowTotal = 1;
        /// <summary>
        /// An object must be either in this map or in the pool queue, never both; Clear and
        /// ClearSlot move entries from here into the queue.
        /// </summary>
        public Dictionary<int,UIElementCollector> slotActive = new Dictionary<int,UIElementCollector>();
        /// <summary>
        /// -1 is the starting value, the same value rankListSelect uses for no selection.
        /// </summary>
        public int selectedIndex = -1;
        
        public enum DisplayLabelModes : int
        {
            None        = 0,
            Quantity    = 1,
            Equipment   = 2,
            Skill       = 3,
            Upgradable  = 4,
        }
        
        public UIInventoryData ()
        {
            
        }
        /// <summary>
        /// Empties the whole grid: shrinks the scroll content, hides and pools every visible slot,
        /// then starts a fresh map.
        /// </summary>
        public void Clear()
        {
            ready = false;
            
            if (scrollArea != null)
            {
                // A 1x1 content rect makes the scrollbar reflect an empty list; updateScrollbar
                // must follow the size change to pick it up.
                scrollArea.contentRect.sizeDelta = Vector2.one;
                scrollArea.updateScrollbar();
            }
            
            foreach (KeyValuePair<int,UIElementCollector> kv in slotActive)
            {
                // Each slot is hidden before it is queued, so a pooled object never stays visible
                // while it waits for reuse.
                kv.Value.gameObject.SetActive(false);
                UICustomize.main.uiInventorySlotQueue.Enqueue(kv.Value);
            }
            slotActive.Clear();
            // The map is both cleared and replaced, so any other code holding the old map sees it
            // empty rather than stale.
            slotActive = new Dictionary<int,UIElementCollector>();
        }
        /// <summary>
        /// Returns one slot to the pool; an index with no visible slot is ignored, so calling it
        /// twice for the same index is harmless.
        /// </summary>
        public void ClearSlot(int index)
        {
            if (slotActive.ContainsKey(index))
            {
                slotActive[index].gameObject.SetActive(false);
                UICustomize.main.uiInventorySlotQueue.Enqueue(slotActive[index]);
                slotActive.Remove(index);
            }
        }
    }
    
    /// <summary>
    /// Same pooling pattern as UIInventoryData, but for account rows with a row height and padding
    /// instead of grid columns, using the uiAccListQueue pool.
    /// </summary>
    private class UIAccountListData
    {
        public bool ready;
        public UIScrollArea scrollArea;
        public UIAccountListData.DisplayLabelModes displayLabel;
        public UnityAction<object> action;
        public float listHeight = 1f;
        public float listPadding = 1f;
        public int contentRowTotal = 1;
        public Dictionary<int,UIElementCollector> listActive = new Dictionary<int,UIElementCollector>();
        public int selectedIndex = -1;
        
        public enum DisplayLabelModes : int
        {
            None        = 0,
            Friend      = 1,
            GuildMember = 2,
        }
        
        public UIAccountListData ()
        {
            
        }
        /// <summary>
        /// Hides and pools every visible row, collapses the scroll content to 1x1 and starts a new
        /// map, as UIInventoryData.Clear does.
        /// </summary>
        public void Clear()
        {
            ready = false;
            
            if (scrollArea != null)
            {
                scrollArea.contentRect.sizeDelta = Vector2.one;
                scrollArea.updateScrollbar();
            }
            
            foreach (KeyValuePair<int,UIElementCollector> kv in listActive)
            {
                kv.Value.gameObject.SetActive(false);
                UICustomize.main.uiAccListQueue.Enqueue(kv.Value);
            }
            listActive.Clear();
            listActive = new Dictionary<int,UIElementCollector>();
        }
        /// <summary>
        /// Pools the row for one index; an index with no visible row does nothing.
        /// </summary>
        public void ClearList(int index)
        {
            if (listActive.ContainsKey(index))
            {
                listActive[index].gameObject.SetActive(false);
                UICustomize.main.uiAccListQueue.Enqueue(listActive[index]);
                listActive.Remove(index);
            }
        }
    }
    
    /// <summary>
    /// Plain record of an account id and display name; the name defaults to "Unnamed" until set.
    /// </summary>
    public class UIAccountList
    {
        public long uniqueID;
        public string NickName = "Unnamed";
        
        public UIAccountList ()
        {
            
        }
    }
    
    private partial class UIMailListData
    {
        public bool ready;
        public UIScrollArea scrollArea;
        public UnityAction<object> action;
        public float listHeight = 1f;
        public float listPadding = 1f;
        public int contentRowTotal = 1;
        /// <summary>
        /// Maps a list index to its visible pooled row, following the same rule as the other
        /// list-data classes.
        /// </summary>
        public Dictionary<int,UIElementCollector> listActive = new Dictionary<int,UIElementCollector>();
        public int selectedIndex = -1;
        
        public UIMailListData ()
        {
            
        }
    }
    
    
    /// <summary>
    /// Refreshes the mail tab after the selected mail may have changed; does nothing when no mail
    /// is selected (-1). It looks the selected entry's id up in the account's mails; if found, it
    /// updates the row and counters, otherwise it rebuilds the list for the current tab.
    /// </summary>
    public void mailUpdateUI ()
    {
        if (uiMailListData.selectedIndex != -1)
        {
            // Clears any visible notice first so a stale message does not stay over the refreshed
            // view.
            mailInfoClear();
            
            int selectedID = uiMailList_Object[uiMailListData.selectedIndex].id;
            bool mailExist = false;
            DataStateMail selectedMail = null;
            
            // Linear search by id; the first mail with a matching id wins.
            for (int i = 0; i < DataManager.dataAccount.dataMails.Count; i++)
            {
                if (DataManager.dataAccount.dataMails[i].id == selectedID)
                {
                    selectedMail = DataManager.dataAccount.dataMails[i];
                    mailExist = true;
                    break;
                }
            }
            
            if (mailExist)
            {
                // Copies the stored read flag back into the list entry so the unread count in
                // mailUpdateInfo matches the account data.
                uiMailList_Object[uiMailListData.selectedIndex].read = selectedMail.read;
                uiMailListUpdate(true);
                
                // UILobby.modeTabs[5] is the open mail tab; mailUpdateInfo writes counters 9 and
                // 10 for tab 0 and counters 11 and 12 for any other value.
                mailUpdateInfo(UILobby.modeTabs[5]);
            }
            else
            {
                //remove from list
                mailListReset();
                // The selected mail no longer exists, so the list is reset and the content view
                // hidden before rebuilding; this clears the selection the stale index pointed at.
                mailContentHide();
                
                // The list is rebuilt with the flag true only on tab 1, and the same tab index
                // picks the scroll area from mailScrollArea.
                uiMailList_Object = mailCreateList(UILobby.modeTabs[5] == 1);
                uiMailListInitialize(mailScrollArea[UILobby.modeTabs[5]], mailListSelect, 80.0f, 5.0f, true);
                mailUpdateInfo(UILobby.modeTabs[5]);
            }
        }
    }
    
    /// <summary>
    /// Counts unread entries and writes the total and unread counts for the given tab; e.g. 7 mails
    /// with 3 unread give "7" and "3", in texts 9 and 10 for tab 0 and in texts 11 and 12 for any
    /// other tab.
    /// </summary>
    private void mailUpdateInfo (int tab)
    {
        int unread = 0;
        
        for (int i = 0; i < uiMailList_Object.Count; i++)
        {
            if (!uiMailList_Object[i].read)
            {
                unread += 1;
            }
        }
        
        if (tab == 0)
        {
            mailContentText[9].text = uiMailList_Object.Count.ToString();
            mailContentText[10].text = unread.ToString();
        }
        else
        {
            mailContentText[11].text = uiMailList_Object.Count.ToString();
            mailContentText[12].text = unread.ToString();
        }
    }
    
    /// <summary>
    /// Shows a short message in text 13 and opens the notice group, which hides itself after the
    /// delay below.
    /// </summary>
    public void mailInfoShow (string content)
    {
        mailContentText[13].text = content;
        mailInfoGroup_Control.toggle(true);
        
        // Stopping any earlier hide by name restarts the 2-second timer, so the newest message
        // gets its full time on screen. Only coroutines started by name stop by name, so the hide
        // is started by name too.
        StopCoroutine("mailInfoHide");
        StartCoroutine("mailInfoHide");
    }
    /// <summary>
    /// WaitForSeconds uses scaled time, so a paused time scale keeps the notice open.
    /// </summary>
    private IEnumerator mailInfoHide ()
    {
        yield return new WaitForSeconds(2f);
        mailInfoGroup_Control.toggle(false);
    }
    /// <summary>
    /// Stops a pending hide and resets the notice group at once, so a later hide cannot fire on a
    /// newly shown notice.
    /// </summary>
    private void mailInfoClear ()
    {
        StopCoroutine("mailInfoHide");
        mailInfoGroup_Control.reset();
    }
    
    
    /// <summary>
    /// Only logs; entering the profile does no setup here.
    /// </summary>
    public void profileEnter ()
    {
        UnityEngine.Debug.LogWarning("Enter to Profile");
    }
    
    /// <summary>
    /// Only tab 0 (quests) has setup; any other index does nothing.
    /// </summary>
    private void profileTabInitialize (int tabIndex)
    {
        if (tabIndex == 0)
        {
            questInitialize();
        }
    }
    
    public void profileExit ()
    {
        UnityEngine.Debug.LogWarning("Exit from Profile");
    }
    
    /// <summary>
    /// Advances the tab fade and the unlock dialog fade on the shared curve, then refreshes the
    /// quest countdown texts, so it needs to be called every frame.
    /// </summary>
    private void profileUpdate ()
    {
        profileTabControl.Update(tabGroup_FadeCurve);
        questUnlockGroupControl.update(tabGroup_FadeCurve);
        
        questUnlockUpdate();
    }
    
    /// <summary>
    /// Fills the three quest rows. Verified accounts with quest data show each slot's quest;
    /// Verified accounts without data send a request instead; all other account types get blanked
    /// rows with text 6 shown.
    /// </summary>
    public void questInitialize ()
    {
        DataStateCharacter currCharacter = DataManager.dataAccount.getCurrentCharacter();
        
        if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Verified)
        {
            if (currCharacter.isQuestAvailable())
            {
                // questTime is a Unix timestamp shown as a date.
                questTexts[0].text = TimeX.GetDateFromUnix(currCharacter.questTime);
                
                for (int i = 0; i < 3; i++)
                {
                    DataStateQuest dataQuest;
                    bool unlockedQuest = false;
                    // A slot whose base quest has param[4] == 1 and for which
                    // MathX.checkIntBit(questUnlock, i) is true shows the extra quest at i+3; e.g.
                    // for slot 1 that is dataQuests[4], so dataQuests needs at least six entries
                    // once any slot qualifies.
                    if (currCharacter.dataQuests[i].param[4] == 1 && MathX.checkIntBit(currCharacter.questUnlock, i))
                    {
                        dataQuest = currCharacter.dataQuests[i+3];
                        unlockedQuest = true;
                    }
                    else
                    {
                        dataQuest = currCharacter.dataQuests[i];
                    }
                    
                    questUI[i].uiText[0].text = dataQuest.getNameContent();
                    questUI[i].uiText[1].text = dataQuest.getDescriptionContent();
                    // Shows param[1] over param[2], e.g. 3 and 10 give "3/10"; param[3] is shown
                    // as a plain number.
                    questUI[i].uiText[2].text = string.Format("{0}/{1}", dataQuest.param[1], dataQuest.param[2]);
                    questUI[i].uiText[3].text = dataQuest.param[3].ToString();
                    questUI[i].uiText[5].gameObject.SetActive(true);
                    questUI[i].uiText[6].gameObject.SetActive(false);
                    questUI[i].uiGameObject[0].SetActive(dataQuest.param[4] == 1);
                    
                    // For a base quest, object 2 is shown only while the unlock check for this
                    // slot is false; for the extra quest it is always hidden.
                    if (!unlockedQuest)
                    {
                        questUI[i].uiGameObject[1].SetActive(dataQuest.param[4] == 1);
                        questUI[i].uiGameObject[2].SetActive(!MathX.checkIntBit(currCharacter.questUnlock, i));
                    }
                    else
                    {
                        questUI[i].uiGameObject[1].SetActive(dataQuest.param[4] == 1);
                        questUI[i].uiGameObject[2].SetActive(false);
                    }
                }
            }
            else //account selected but player had no data. make request
            {
                // Rows are not filled in this call; they keep whatever they showed before until
                // questInitialize runs again.
                NetworkManager.main.reqQuestData(DataManager.dataAccount.chaPlayingSlot);
            }
        }
        else
        {
            // Text 4 holds the countdown; it is blanked here, and questUnlockUpdate writes it only
            // for accounts that are not Unregistered.
            for (int i = 0; i < 3; i++)
            {
                questUI[i].uiText[0].text = string.Empty;
                questUI[i].uiText[1].text = string.Empty;
                questUI[i].uiText[2].text = string.Empty;
                questUI[i].uiText[3].text = string.Empty;
                questUI[i].uiText[4].text = string.Empty;
                questUI[i].uiText[5].gameObject.SetActive(false);
                questUI[i].uiText[6].gameObject.SetActive(true);
                
                questUI[i].uiGameObject[0].SetActive(false);
                questUI[i].uiGameObject[1].SetActive(true);
                questUI[i].uiGameObject[2].SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Stores the slot index for questUnlockConfirm, shows the cost and opens the confirmation
    /// dialog, so it must run before questUnlockConfirm.
    /// </summary>
    public void questUnlock (int questIndex)
    {
        questTexts[1].text = DataManager.questUnlockCost.ToString();
        questUnlockId = questIndex;
        
        questUnlockGroupControl.toggle(true);
    }
    
    /// <summary>
    /// true sends the unlock request for the stored slot; either answer closes the dialog.
    /// </summary>
    public void questUnlockConfirm (bool value)
    {
        if (value)
        {
            NetworkManager.main.reqUnlockQuest(DataManager.dataAccount.chaPlayingSlot, questUnlockId);
        }
        questUnlockGroupControl.toggle(false);
    }
    
    /// <summary>
    /// Writes, for each row whose shown quest has param[4] == 1, the time left until local
    /// midnight. Both branches compute the same value; e.g. at 18:30:15 the value is 86400 − 66615
    /// = 19785 s, shown as "05:29:45".
    /// </summary>
    private void questUnlockUpdate ()
    {
        if (DataManager.dataAccount.accountType != DataStateAccount.AccountTypes.Unregistered)
        {
            DataStateCharacter currCharacter = DataManager.dataAccount.getCurrentCharacter();
            
            if (currCharacter.isQuestAvailable())
            {
                for (int i = 0; i < 3; i++)
                {
                    DataStateQuest currQuest;
                    bool unlockedQuest = false;
                    if (currCharacter.dataQuests[i].param[4] == 1 && MathX.checkIntBit(currCharacter.questUnlock, i))
                    {
                        currQuest = currCharacter.dataQuests[i+3];
                        unlockedQuest = true;
                    }
                    else
                    {
                        currQuest = currCharacter.dataQuests[i];
                    }
                    
                    if (!unlockedQuest)
                    {
                        if (currQuest.param[4] == 1)
                        {
                            // This is the device's local time, so the countdown targets the
                            // device's midnight, not a server clock.
                            DateTime date = DateTime.UtcNow.ToLocalTime();
                            
                            int hoursLeft   = date.Hour;
                            int minutesLeft = date.Minute;
                            int secondsLeft = date.Second;
                            
                            // The result is between 1 and 86400; at exactly 00:00:00 it is 86400,
                            // a TimeSpan of one day whose Hours is 0, so the text reads
                            // "00:00:00".
                            int timeLeft = (24 * 60 * 60) - ((hoursLeft * 60 * 60) + (minutesLeft * 60) + secondsLeft);
                            string timeLeftString = string.Empty;
                            
                            if (timeLeft > 0)
                            {
                                TimeSpan timeSpan = new TimeSpan(0, 0, 0, timeLeft);
                                timeLeftString = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                            }
                            else
                            {
                                timeLeftString = "00:00:00";
                            }
                            questUI[i].uiText[4].text = timeLeftString;
                        }
                    }
                    else
                    {
                        if (currQuest.param[4] == 1)
                        {
                            DateTime date = DateTime.UtcNow.ToLocalTime();
                            
                            int hoursLeft   = date.Hour;
                            int minutesLeft = date.Minute;
                            int secondsLeft = date.Second;
                            
                            int timeLeft = (24 * 60 * 60) - ((hoursLeft * 60 * 60) + (minutesLeft * 60) + secondsLeft);
                            string timeLeftString = string.Empty;
                            
                            if (timeLeft > 0)
                            {
                                TimeSpan timeSpan = new TimeSpan(0, 0, 0, timeLeft);
                                timeLeftString = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                            }
                            else
                            {
                                timeLeftString = "00:00:00";
                            }
                            questUI[i].uiText[4].text = timeLeftString;
                        }
                    }
                }
            }
        }
    }
    
    
    /// <summary>
    /// Only logs; entering ranking does no setup here.
    /// </summary>
    public void rankEnter ()
    {
        UnityEngine.Debug.LogWarning("Enter to Ranking");
    }
    
    /// <summary>
    /// Clears the rank list, then builds the solo (tab 0) or guild (tab 1) list with 160 and 5 and
    /// selects the matching league; any other index leaves the list cleared and empty.
    /// </summary>
    private void rankTabInitialize (int tabIndex)
    {
        rankListReset();
        
        if (tabIndex == 0)
        {
            // rankModeToggle(0) also calls uiRankListInitialize when the lobby mode is Ranking.
            uiRankListInitialize(rankScrollArea, rankListSelect, 160.0f, 5.0f, UIRankListData.DisplayStyles.Solo, true);
            rankModeToggle(0);
        }
        else if (tabIndex == 1)
        {
            uiRankListInitialize(rankScrollArea, rankListSelect, 160.0f, 5.0f, UIRankListData.DisplayStyles.Guild, true);
            rankModeToggle(1);
        }
    }
    
    public void rankExit ()
    {
        UnityEngine.Debug.LogWarning("Exit from Ranking");
    }
    
    /// <summary>
    /// Advances the tab fade, shows the time left in the selected league while the lobby is in
    /// Ranking mode, and always advances the reward dialog fade.
    /// </summary>
    private void rankUpdate ()
    {
        rankTabControl.Update(tabGroup_FadeCurve);
        
        if (UILobby.mode == UILobby.Modes.Ranking)
        {
            if (rankModeSelected == 0)
            {
                // Any non-zero rankModeSelected reads the guild season below.
                long timeNow = TimeX.GetUnixTimestamp();
                if (DataManager.rankSoloData.timeEnd > timeNow)
                {
                    // Both timestamps are added to DateTime's minimum value only to subtract them,
                    // so timeSpan equals timeEnd − timeNow seconds; e.g. 200000 s gives "2" days
                    // and "07:33:20".
                    DateTime dateLeft = new DateTime();
                    dateLeft = dateLeft.AddSeconds(DataManager.rankSoloData.timeEnd);
                    
                    DateTime dateNow = new DateTime();
                    dateNow = dateNow.AddSeconds(timeNow);
                    
                    TimeSpan timeSpan = dateLeft - dateNow;
                    
                    leaderLeagueText[5].text = timeSpan.Days.ToString();
                    leaderLeagueText[6].text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                }
                else
                {
                    // A season that has ended, or one whose end time is not yet known, shows
                    // zeros.
                    leaderLeagueText[5].text = "0";
                    leaderLeagueText[6].text = "00:00:00";
                }
            }
            else
            {
                long timeNow = TimeX.GetUnixTimestamp();
                if (DataManager.rankGuildData.timeEnd > timeNow)
                {
                    DateTime dateLeft = new DateTime();
                    dateLeft = dateLeft.AddSeconds(DataManager.rankGuildData.timeEnd);
                    
                    DateTime dateNow = new DateTime();
                    dateNow = dateNow.AddSeconds(timeNow);
                    
                    TimeSpan timeSpan = dateLeft - dateNow;
                    
                    leaderLeagueText[5].text = timeSpan.Days.ToString();
                    leaderLeagueText[6].text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                }
                else
                {
                    leaderLeagueText[5].text = "0";
                    leaderLeagueText[6].text = "00:00:00";
                }
            }
        }
        
        rankRewardGroupControl.update(tabGroup_FadeCurve);
    }
    
    /// <summary>
    /// Clears the old holder and replaces it, so selection and other fields start from their
    /// defaults.
    /// </summary>
    private void rankListReset ()
    {
        uiRankListData.Clear();
        uiRankListData = new UIRankListData();
    }
    
    /// <summary>
    /// Toggles selection: choosing the selected index again clears it to -1. E.g. with 4 selected,
    /// choosing 4 deselects and choosing 2 selects 2. value must hold a boxed int, or the cast
    /// throws.
    /// </summary>
    private void rankListSelect (System.Object value)
    {
        if (uiRankListData.selectedIndex != (int)value)
        {
            uiRankListData.selectedIndex = (int)value;
        }
        else
        {
            uiRankListData.selectedIndex = -1;
        }
        
        if (uiRankListData.selectedIndex == -1)
        {
            uiRankListDeselect();
        }
        else
        {
            uiRankListSelect(uiRankListData.selectedIndex);
        }
    }
    
    /// <summary>
    /// 0 shows the solo league objects and jump labels and 1 shows the guild ones; the list is
    /// rebuilt only in Ranking mode. Any other value is stored but changes nothing visible, and
    /// rankUpdate then treats it as guild.
    /// </summary>
    public void rankModeToggle (int league)
    {
        rankModeSelected = league;
        
        if (rankModeSelected == 0)
        {
            leaderLeagueObject[0].SetActive(true);
            leaderLeagueObject[1].SetActive(false);
            leaderLeagueObject[2].SetActive(true);
            leaderLeagueObject[3].SetActive(false);
            
            // The five labels come from the same row of rankModeJumpStep that rankModeJump uses,
            // so a label and its jump button match.
            leaderLeagueText[0].text = rankModeJumpStep[0][0].ToString();
            leaderLeagueText[1].text = rankModeJumpStep[0][1].ToString();
            leaderLeagueText[2].text = rankModeJumpStep[0][2].ToString();
            leaderLeagueText[3].text = rankModeJumpStep[0][3].ToString();
            leaderLeagueText[4].text = rankModeJumpStep[0][4].ToString();
            
            if (UILobby.mode == UILobby.Modes.Ranking)
            {
                uiRankListInitialize(rankScrollArea, rankListSelect, 160.0f, 5.0f, UIRankListData.DisplayStyles.Solo, true);
            }
        }
        else if (rankModeSelected == 1)
        {
            leaderLeagueObject[0].SetActive(false);
            leaderLeagueObject[1].SetActive(true);
            leaderLeagueObject[2].SetActive(false);
            leaderLeagueObject[3].SetActive(true);
            
            leaderLeagueText[0].text = rankModeJumpStep[1][0].ToString();
            leaderLeagueText[1].text = rankModeJumpStep[1][1].ToString();
            leaderLeagueText[2].text = rankModeJumpStep[1][2].ToString();
            leaderLeagueText[3].text = rankModeJumpStep[1][3].ToString();
            leaderLeagueText[4].text = rankModeJumpStep[1][4].ToString();
            
            if (UILobby.mode == UILobby.Modes.Ranking)
            {
                uiRankListInitialize(rankScrollArea, rankListSelect, 160.0f, 5.0f, UIRankListData.DisplayStyles.Guild, true);
            }
        }
    }
    
    /// <summary>
    /// Scrolls the rank list to the position given by step index of the current league. The step is
    /// 1-based, and entries sit two to a row of 165 units; e.g. step 21 gives jumpIndex 20 and y =
    /// 10 + 10·165 − 5 = 1655, and step 1 scrolls to the top.
    /// </summary>
    public void rankModeJump (int index)
    {
        if (rankModeSelected == 0)
        {
            int jumpIndex = rankModeJumpStep[0][index] - 1;
            if (jumpIndex == 0)
            {
                rankScrollArea.contentRect.anchoredPosition = new Vector2(0f, 0f);
            }
            else
            {
                // jumpIndex / 2 is already integer division, so steps 21 and 22 land on the same
                // row.
                rankScrollArea.contentRect.anchoredPosition = new Vector2(0f, 10f + (((int)(jumpIndex / 2)) * 165f - 5f));
            }
        }
        else
        {
            int jumpIndex = rankModeJumpStep[1][index] - 1;
            // For guilds any jumpIndex above 34 is clamped to 34, giving y = 10 + 17·165 − 5 =
            // 2810.
            if (jumpIndex + 6 > 40)
            {
                jumpIndex = 34;
            }
            if (jumpIndex == 0)
            {
                rankScrollArea.contentRect.anchoredPosition = new Vector2(0f, 0f);
            }
            else
            {
                rankScrollArea.contentRect.anchoredPosition = new Vector2(0f, 10f + (((int)(jumpIndex / 2)) * 165f - 5f));
            }
        }
    }
    
    
        /// <summary>
        /// Fills the reward dialog for the selected league from ConfigRanking in reverse order,
        /// with config index 3 in the first text, then opens it. Solo uses required waves and guild
        /// uses required scores, so each array needs at least four entries.
        /// </summary>
        public void rankRewardOpen ()
    {
        ConfigRanking config = ConfigRanking.GetData();
        
        if (rankModeSelected == 0)
        {
            rankRewardTexts[0].text = config.soloReqWave[3].ToString();
            rankRewardTexts[1].text = config.soloReqWave[2].ToString();
            rankRewardTexts[2].text = config.soloReqWave[1].ToString();
            rankRewardTexts[3].text = config.soloReqWave[0].ToString();
            
            rankRewardTexts[4].text = config.soloBaseReward[3].ToString();
            rankRewardTexts[5].text = config.soloBaseReward[2].ToString();
            rankRewardTexts[6].text = config.soloBaseReward[1].ToString();
            rankRewardTexts[7].text = config.soloBaseReward[0].ToString();
            
            rankRewardTexts[8].text = config.soloBonusReward[3].ToString();
            rankRewardTexts[9].text = config.soloBonusReward[2].ToString();
            rankRewardTexts[10].text = config.soloBonusReward[1].ToString();
            rankRewardTexts[11].text = config.soloBonusReward[0].ToString();
            
            rankRewardObjects[0].SetActive(true);
            rankRewardObjects[1].SetActive(false);
            rankRewardTexts[12].text = "SOLO RANKING REWARD";
        }
        else
        {
            rankRewardTexts[0].text = config.guildReqScore[3].ToString();
            rankRewardTexts[1].text = config.guildReqScore[2].ToString();
            rankRewardTexts[2].text = config.guildReqScore[1].ToString();
            rankRewardTexts[3].text = config.guildReqScore[0].ToString();
            
            rankRewardTexts[4].text = config.guildBaseReward[3].ToString();
            rankRewardTexts[5].text = config.guildBaseReward[2].ToString();
            rankRewardTexts[6].text = config.guildBaseReward[1].ToString();
            rankRewardTexts[7].text = config.guildBaseReward[0].ToString();
            
            rankRewardTexts[8].text = config.guildBonusReward[3].ToString();
            rankRewardTexts[9].text = config.guildBonusReward[2].ToString();
            rankRewardTexts[10].text = config.guildBonusReward[1].ToString();
            rankRewardTexts[11].text = config.guildBonusReward[0].ToString();
            
            rankRewardObjects[0].SetActive(false);
            rankRewardObjects[1].SetActive(true);
            rankRewardTexts[12].text = "GUILD RANKING REWARD";
        }
        
        rankRewardGroupControl.toggle(true);
    }
    
    /// <summary>
    /// Only starts the close; rankUpdate advances the fade.
    /// </summary>
    public void rankRewardClose ()
    {
        rankRewardGroupControl.toggle(false);
    }
    
    
    /// <summary>
    /// Only logs; entering options does no setup here.
    /// </summary>
    public void optionEnter ()
    {
        UnityEngine.Debug.LogWarning("Enter to Option");
    }
    
    /// <summary>
    /// Tab 0 fills the account menu and tab 1 the sound settings; other indexes do nothing.
    /// </summary>
    private void optionTabInitialize (int tabIndex)
    {
        if (tabIndex == 0)
        {
            optionMenuInitialize();
        }
        else if (tabIndex == 1)
        {
            optionSettingInitialize();
        }
    }
    
    public void optionExit ()
    {
        UnityEngine.Debug.LogWarning("Exit from Option");
    }
    
    /// <summary>
    /// Saves the config 3 s after the last setting change rather than on each change; e.g. changes
    /// at t = 10 and t = 11.5 save on the first call after t = 14.5. Time.time is scaled time.
    /// </summary>
    private void optionUpdate ()
    {
        optionTabControl.Update(tabGroup_FadeCurve);
        
        if (optionSettingUpdate && optionSettingUpdateLastTime + 3.0f < Time.time)
        {
            optionSettingUpdate = false;
            DataManager.configSave();
        }
    }
    
    public void optionSelectCharacter ()
    {
        ClientManager.main.characterSelectEnter();
    }
    
    /// <summary>
    /// In the editor nothing happens; in a build the process is killed right after the quit
    /// request.
    /// </summary>
    public void optionExitGame ()
    {
        if (!Application.isEditor)
        {
            Application.Quit();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
    
    /// <summary>
    /// Unregistered accounts see text 0 and the register button; every other account type sees text
    /// 1 and its name labeled as a Facebook account.
    /// </summary>
    public void optionMenuInitialize ()
    {
        if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Unregistered)
        {
            optionTexts[0].gameObject.SetActive(true);
            optionTexts[1].gameObject.SetActive(false);
            optionRegisterBut.gameObject.SetActive(true);
        }
        else
        {
            optionTexts[0].gameObject.SetActive(false);
            optionTexts[1].gameObject.SetActive(true);
            optionTexts[2].text = "Facebook Account\n" + DataManager.dataAccount.accName;
            optionRegisterBut.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Opens registration only for unregistered accounts, so a registered account can reach it
    /// without effect.
    /// </summary>
    public void optionRegister ()
    {
        if (DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Unregistered)
        {
            ClientManager.main.registerEnter();
        }
    }
    
    /// <summary>
    /// Shows the version and copies the stored settings into the controls. Assigning isOn or value
    /// on Unity UI controls fires their change events when the value differs, so any handlers wired
    /// to them also run here.
    /// </summary>
    public void optionSettingInitialize ()
    {
        optionTexts[3].text = "Blast Breaker Mobile\nVersion " + Config.systemConfig.version;
        
        optionSoundToggle[0].isOn = Config.userConfig.soundEnabled;
        optionSoundToggle[1].isOn = Config.userConfig.sfxEnabled;
        optionSoundToggle[2].isOn = Config.userConfig.bgmEnabled;
        
        optionSoundSlide[0].value = Config.userConfig.soundVolume;
        optionSoundSlide[1].value = Config.userConfig.sfxVolume;
        optionSoundSlide[2].value = Config.userConfig.bgmVolume;
    }
    
    /// <summary>
    /// Each setter stores one value and marks the config for a delayed save; none of them changes
    /// audio output here.
    /// </summary>
    public void optionSoundEnable (bool value)
    {
        Config.userConfig.soundEnabled = value;
        optionSettingFlag();
    }
    
    public void optionSoundChange (float value)
    {
        Config.userConfig.soundVolume = value;
        optionSettingFlag();
    }
    
    public void optionSFXEnable (bool value)
    {
        Config.userConfig.sfxEnabled = value;
        optionSettingFlag();
    }
    
    public void optionSFXChange (float value)
    {
        Config.userConfig.sfxVolume = value;
        optionSettingFlag();
    }
    
    public void optionBGMEnable (bool value)
    {
        Config.userConfig.bgmEnabled = value;
        optionSettingFlag();
    }
    
    public void optionBGMChange (float value)
    {
        Config.userConfig.bgmVolume = value;
        optionSettingFlag();
    }
    
    /// <summary>
    /// Restarts the 3 s save delay checked in optionUpdate.
    /// </summary>
    private void optionSettingFlag ()
    {
        optionSettingUpdateLastTime = Time.time;
        optionSettingUpdate = true;
    }
    
    
    /// <summary>
    /// While the background is shown, the main camera's culling mask is 0, so it draws no layers;
    /// hiding the background sets -1, which draws all layers. The camera is left as is when
    /// CameraControl.main is null.
    /// </summary>
    public void backgroundToggle (bool state)
    {       
        if (state)
        {
            backgroundObject.SetActive(true);
            
            if (CameraControl.main != null)
            {
                CameraControl.main.thisCamera.cullingMask = 0;
            }
        }
        else
        {
            backgroundObject.SetActive(false);
            
            if (CameraControl.main != null)
            {
                CameraControl.main.thisCamera.cullingMask = -1;
            }
        }
    }
    
    
    /// <summary>
    /// A disabled button is white at 25% alpha and stops receiving raycasts, so clicks pass through
    /// it.
    /// </summary>
    public static void imageButtonToggle (Image button, bool state)
    {
        button.color = state ? Color.white : new Color(1.0f, 1.0f, 1.0f, 0.25f);
        button.raycastTarget = state;
    }
    
    
    /// <summary>
    /// In the editor, equips at once. In a build, the bundle name uses the asb_wpn prefix for slot
    /// 0 and asb_eqm for other slots, with a six-digit zero-padded id, e.g. 1234 in slot 0 gives
    /// "asb_wpn001234.unity3d". A bundle already loaded equips now; otherwise the request is
    /// queued.
    /// </summary>
    private void StartEquipmentStreamingTask (ChaDirector newTargetCharacter, int newEquipmentBaseID, int newEquipmentSlotIndex)
    {
        if (Application.isEditor)
        {
            newTargetCharacter.recEquip(newEquipmentBaseID, newEquipmentSlotIndex);
        }
        else
        {
            string equipmentAssetBundleName = string.Empty;
            
            if (newEquipmentSlotIndex == 0)
            {
                equipmentAssetBundleName = string.Format("asb_wpn{0:000000}.unity3d", newEquipmentBaseID);
            }
            else
            {
                equipmentAssetBundleName = string.Format("asb_eqm{0:000000}.unity3d", newEquipmentBaseID);
            }
            
            if (DataManager.assetBundleLoaded.ContainsKey(equipmentAssetBundleName))
            {
                newTargetCharacter.recEquip(newEquipmentBaseID, newEquipmentSlotIndex);
            }
            else
            {
                CharacterEquipmentStreamingTaskList.Add(new CharacterEquipmentStreamingTaskData(newTargetCharacter, newEquipmentBaseID, newEquipmentSlotIndex, equipmentAssetBundleName));
            }
        }
    }
    
    /// <summary>
    /// Works on the head of the queue only, one task at a time: the first call starts preloading
    /// its bundle, and later calls wait until it appears in assetBundleLoaded, then equip and
    /// dequeue. A bundle that never appears keeps every later task waiting.
    /// </summary>
    private void CharacterEquipmentStreamingTaskUpdate ()
    {
        if (CharacterEquipmentStreamingTaskList.Count > 0)
        {
            if (!CharacterEquipmentStreamingTaskList[0].StreamingBundle)
            {
                DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(new string[]{CharacterEquipmentStreamingTaskList[0].equipmentBundleName}));
                CharacterEquipmentStreamingTaskList[0].StreamingBundle = true;
            }
            else
            {
                if (DataManager.assetBundleLoaded.ContainsKey(CharacterEquipmentStreamingTaskList[0].equipmentBundleName))
                {
                    CharacterEquipmentStreamingTaskList[0].Equip();
                    CharacterEquipmentStreamingTaskList.RemoveAt(0);
                }
            }
        }
    }
    
    /// <summary>
    /// Starts an avatar preview. It stores the class and the three equipment ids (-1 means none and
    /// gives an empty bundle name), hides the target image, shows the loading object, starts
    /// preloading, turns rotation off and sets avstEnabled so AvatarStreamingUpdate polls for the
    /// bundles.
    /// </summary>
    private void AvatarStreamingBegin (DataBaseCharacter.types classType, int reqWeapon, int reqArmor, int reqHeadgear, RawImage newTargetRawImage, GameObject loadingObject)
    {
        avstClassRequire = classType;
        avstEquipmentRequire[0] = reqWeapon;
        avstEquipmentRequire[1] = reqArmor;
        avstEquipmentRequire[2] = reqHeadgear;
        
        if (avstEquipmentRequire[0] != -1)
        {
            // Slot 0 uses the weapon prefix, and slots 1 and 2 use the equipment prefix, matching
            // StartEquipmentStreamingTask.
            avstBundleRequire[0] = string.Format("asb_wpn{0:000000}.unity3d", avstEquipmentRequire[0]);
        }
        else
        {
            avstBundleRequire[0] = string.Empty;
        }
        
        if (avstEquipmentRequire[1] != -1)
        {
            avstBundleRequire[1] = string.Format("asb_eqm{0:000000}.unity3d", avstEquipmentRequire[1]);
        }
        else
        {
            avstBundleRequire[1] = string.Empty;
        }
        
        if (avstEquipmentRequire[2] != -1)
        {
            avstBundleRequire[2] = string.Format("asb_eqm{0:000000}.unity3d", avstEquipmentRequire[2]);
        }
        else
        {
            avstBundleRequire[2] = string.Empty;
        }
        
        targetRawImage = newTargetRawImage;
        if (targetRawImage.gameObject.activeSelf)
        {
            targetRawImage.gameObject.SetActive(false);
        }
        
        avstLoadingObject = loadingObject;
        if (!avstLoadingObject.gameObject.activeSelf)
        {
            avstLoadingObject.gameObject.SetActive(true);
        }
        
        DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(avstBundleRequire));
        
        avstChaRotateEnabled = false;
        
        avstEnabled = true;
    }
    
    /// <summary>
    /// While avstEnabled is set, waits until every non-empty required bundle is loaded (the editor
    /// skips the check), then starts avstGetImage once by clearing the flag. After that it applies
    /// drag rotation to the preview character.
    /// </summary>
    private void AvatarStreamingUpdate ()
    {
        if (avstEnabled)
        {
            bool equipmentLoaded = true;
            
            if (!Application.isEditor)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (avstBundleRequire[i] != string.Empty && !DataManager.assetBundleLoaded.ContainsKey(avstBundleRequire[i]))
                    {
                        equipmentLoaded = false;
                        break;
                    }
                }
            }
            
            if (equipmentLoaded)
            {
                StartCoroutine(avstGetImage());
                avstEnabled = false;
            }
        }
        
        if (avstChaRotateEnabled && avstCharacter != null)
        {
            // The input area is 40% of the screen width and the full height; its position is not
            // set here.
            avstChaRotateInputRect.width = Screen.width * 0.4f;
            avstChaRotateInputRect.height = Screen.height;
            avstChaRotateInput.Update(avstChaRotateInputRect);
            
            if (avstChaRotateInput.phase == InputTouchTracker.Phase.Move)
            {
                // The yaw is −dx · (1280 / Screen.width) · 0.84 degrees, so the same fraction of
                // screen width turns the same angle on any resolution; e.g. a 100 px drag on a
                // 1920-wide screen turns −56 degrees.
                avstCharacter.chaAnimation.transform.localRotation *= Quaternion.Euler(0f, -(avstChaRotateInput.deltaPosition.x * (1280.0f / Screen.width) * (42.0f / 50.0f)), 0.0f);
            }
        }
    }
    
    /// <summary>
    /// Builds the preview over several frames. It shows only the preview character whose class
    /// value is (i+1)·100 (100, 200 or 300), plays idle, applies or strips each equipment slot,
    /// resets rotation, assigns the captured texture, renders the camera, then shows the image and
    /// enables rotation. If no class matches, avstCharacter keeps its earlier value.
    /// </summary>
    private IEnumerator avstGetImage ()
    {
        UILobby.main.avpCamera.backgroundColor = new Color(0.125f, 0.125f, 0.140625f, 1.0f);
        
        for (int i = 0; i < 3; i++)
        {
            bool matching = (int)avstClassRequire == (i + 1) * 100;
            
            if (matching)
            {
                if (!UILobby.main.avpCharacter[i].gameObject.activeSelf)
                {
                    UILobby.main.avpCharacter[i].gameObject.SetActive(true);
                }
                avstCharacter = UILobby.main.avpCharacter[i];
            }
            else
            {
                if (UILobby.main.avpCharacter[i].gameObject.activeSelf)
                {
                    UILobby.main.avpCharacter[i].gameObject.SetActive(false);
                }
            }
        }
        
        avstCharacter.chaAnimation.playCostumeIdle();
        
        // Waits a frame so the idle pose is in place before equipment is applied.
        yield return new WaitForEndOfFrame();
        
        for (int i = 0; i < 3; i++)
        {
            if (avstEquipmentRequire[i] > -1)
            {
                avstCharacter.recEquip(avstEquipmentRequire[i], i);
            }
            else
            {
                avstCharacter.recStrip(i);
            }
        }
        
        // The body faces 180 degrees and the drag rotation on chaAnimation is reset, so each
        // preview starts from the same facing and earlier drags are undone.
        avstCharacter.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        avstCharacter.chaAnimation.transform.localRotation = Quaternion.identity;
        
        yield return new WaitForEndOfFrame();
        
        // The texture is assigned before the render call, and the camera object is activated only
        // after a further frame.
        targetRawImage.texture = UILobby.main.inspectGetImage();
        targetRawImage.color = Color.white;
        UILobby.main.avpCamera.Render();
        
        yield return new WaitForEndOfFrame();
        
        UILobby.main.avpCamera.gameObject.SetActive(true);
        
        if (avstLoadingObject.gameObject.activeSelf)
        {
            avstLoadingObject.gameObject.SetActive(false);
        }
        targetRawImage.gameObject.SetActive(true);
        
        avstChaRotateEnabled = true;
    }
    
    /// <summary>
    /// Stops bundle polling and rotation; the character and camera are hidden and the image cleared
    /// only when a preview character was chosen. An avstGetImage run already in progress is not
    /// stopped here.
    /// </summary>
    private void avstClear ()
    {
        avstEnabled = false;
        avstChaRotateEnabled = false;
        
        if (avstCharacter != null)
        {
            avstCharacter.gameObject.SetActive(false);
            UILobby.main.avpCamera.gameObject.SetActive(false);
            UILobby.main.inspectClearImage();
        }
    }
    
    
    /// <summary>
    /// When the on-screen keyboard is done, mode 1 copies its text into the guild name field, and
    /// blank or whitespace-only text shows the "Your Guild Name" placeholder instead. keyboardMode
    /// returns to 0 for any finished keyboard, so each result is handled once.
    /// </summary>
    void checkKeyboard ()
    {
        if (keyboard != null && keyboardMode != 0)
        {
            if (keyboard.done)
            {
                switch (keyboardMode)
                {
                    case (1): //create guild
                        string tempText = keyboard.text;
                        if (tempText.Trim() != string.Empty && !string.IsNullOrEmpty(tempText))
                        {
                            groupGuildCreateText[0].text = tempText;
                        }
                        else
                        {
                            groupGuildCreateText[0].text = "Your Guild Name";
                        }
                    break;
                }
                
                keyboardMode = 0;
            }
        }
    }
    
    
    
    //===============================
    // * LINQ *
    //===============================
    
    private static bool ui (DataStateRankSolo v) { return (v.data[0] == DataManager.dataAccount.uniqueID); }
    /// <summary>
    /// True when a guild rank entry's data[0] equals the current account's guild ID;
    /// DataManager.dataAccount.dataGuild must be set when it runs.
    /// </summary>
    private static bool uj (DataStateRankGuild v) { return (v.data[0] == DataManager.dataAccount.dataGuild.ID); }
}
