/*
 * Drives two pooled, virtualized scroll lists (mail and ranking) and the Unity lifecycle for the
 * customize screens. Each list's initialize method stores row geometry, sizes the scroll content,
 * parks the pooled rows under it and sets a ready flag. From then on, the matching update method
 * runs every frame from Update: it binds a row object only to slots that overlap the viewport and
 * sends off-screen rows back to their queue. Start has to build the queues and tab controls before
 * Update or any initialize call uses them, and Awake publishes the static instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.Utility;

public partial class UICustomize : MonoBehaviour
{
	/// <summary>
	/// Replaces the mail list state and sizes the content to rows times height plus gaps between
	/// rows. For example, 5 mails with height 100 and padding 10 give 500 + 40 = 540.
	/// </summary>
	private void uiMailListInitialize(UIScrollArea scrollArea, UnityEngine.Events.UnityAction<System.Object> action, float listHeight, float listPadding, bool resetScroll)
	{
		uiMailListData.Clear();
		uiMailListData = new UIMailListData();
		uiMailListData.listHeight = listHeight;
		uiMailListData.listPadding = listPadding;
		uiMailListData.action = action;
		// The content height is based on the mail count at this moment, but each update loops over
		// the live count.
		uiMailListData.contentRowTotal = uiMailList_Object.Count;
		uiMailListData.scrollArea = scrollArea;
		if(resetScroll){
			uiMailListData.scrollArea.contentRect.anchoredPosition = Vector2.zero;
		}
		uiMailListData.scrollArea.contentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (uiMailListData.contentRowTotal * uiMailListData.listHeight) + (uiMailListData.contentRowTotal - 1) * uiMailListData.listPadding);
		// Queued rows, including ones made in Start with no parent, are moved under this content
		// rect and hidden so later updates only need to position them.
		foreach (UIElementCollector v in uiMailListQueue) {
			v.gameObject.transform.SetParent(uiMailListData.scrollArea.contentRect);
			v.gameObject.SetActive(false);
		}
		// The ready flag is set before the first update call because every update returns early
		// without it.
		uiMailListData.ready = true;
		uiMailListUpdate();
	}

	private void uiMailListUpdate()
	{
		uiMailListUpdate(false);
	}

	/// <summary>
	/// With forceUpdate true, rows already on screen are rebound as well, so changed mail data or
	/// selection shows up; otherwise only newly visible rows are filled.
	/// </summary>
	private void uiMailListUpdate(bool forceUpdate)
	{
		if(!uiMailListData.ready){
			return;
		}
		if(uiMailListData.scrollArea == null){
			return;
		}
		if(!uiMailListData.scrollArea.gameObject.activeInHierarchy){
			return;
		}
		bool b = false;
		// cH is the viewport height, and anchoredPosition.y is how far the content has scrolled
		// down, both in the same units as listHeight.
		float cH = uiMailListData.scrollArea.viewRect.sizeDelta.y;
		float i1 = 0f;
		bool fB = false;
		for(int i = 0; i < uiMailList_Object.Count; i++){
			// i1 is the top offset of row i. With height 100 and padding 10, row 3 starts at 330.
			i1 = i * (uiMailListData.listHeight + uiMailListData.listPadding);
			// A row is visible when its span [i1, i1+height) overlaps [scroll, scroll+cH). With
			// scroll 250 and cH 300, row 3 (330 to 430) is visible, but row 5 at 550 is not,
			// because 550 > 550 is false.
			b = uiMailListData.scrollArea.contentRect.anchoredPosition.y < (i1 + uiMailListData.listHeight) && ( (uiMailListData.scrollArea.contentRect.anchoredPosition.y + cH) > i1 );
			if(b){
				fB = uiMailListData.listActive.ContainsKey(i);
				if( (!fB) || forceUpdate){
					UIElementCollector iEC = null;
					if(fB){
						iEC = uiMailListData.listActive[i];
					}
					else{
						// When the pool is empty, another row is cloned from the template and
						// parented here, so the pool grows to the largest number of rows ever
						// visible at once.
						if(uiMailListQueue.Count == 0){
							GameObject poolObject = GameObject.Instantiate(uiMailListTemplate.gameObject);
							poolObject.name = "MailListPool";
							poolObject.transform.SetParent(uiMailListData.scrollArea.contentRect);
							uiMailListQueue.Enqueue(poolObject.GetComponent<UIElementCollector>());
						}
						iEC = uiMailListQueue.Dequeue();
					}
					iEC.uiRectTransform.localScale = Vector3.one;
					// y is negative because rows stack downward from the content's top anchor.
					iEC.uiRectTransform.anchoredPosition = new Vector2(0, -(i * (uiMailListData.listHeight + uiMailListData.listPadding)) );
					iEC.uiText[0].text = uiMailList_Object[i].title;
					if(uiMailList_Object[i].ChkAttachment()){
						iEC.uiText[1].text = "Attachment";
						iEC.uiText[1].color = new Color(0.703125f, 0.83984375f, 1f, 1f);
					}
					else{
						iEC.uiText[1].text = "No Attachment";
						iEC.uiText[1].color = new Color(0.25f, 0.3125f, 0.390625f, 1f);
					}
					iEC.uiText[2].text = TimeX.GetDateFromUnix(uiMailList_Object[i].time);
					iEC.uiText[3].text = TimeX.GetTimeFromUnix(uiMailList_Object[i].time);
					// uiImage[1] is the selection mark. Rows bound here read selectedIndex, while
					// uiMailListSelect only touches rows already active.
					iEC.uiImage[1].gameObject.SetActive(i == uiMailListData.selectedIndex);
					if(uiMailList_Object[i].read){
						iEC.uiImage[2].color = Color.white;
					}
					else{
						iEC.uiImage[2].color = new Color(1f, 0.8828125f, 0.41796875f, 1f);
					}
					// The row index is stored in the button's value, and earlier listeners are
					// removed first. Without that, a recycled row would call the action once for
					// every time it had been bound.
					iEC.uiButtonEvent[0].value = i;
					iEC.uiButtonEvent[0]._pointerUpEvent.RemoveAllListeners();
					iEC.uiButtonEvent[0]._pointerUpEvent.AddListener(uiMailListData.action);
					iEC.gameObject.SetActive(true);
					// Only newly taken rows are added; calling Dictionary.Add again for a rebound
					// index would throw on the duplicate key.
					if(!fB){
						uiMailListData.listActive.Add(i, iEC);
					}
				}
			}
			else{
				// Rows leaving the viewport are hidden and returned to the queue so other indices
				// can reuse them.
				if(uiMailListData.listActive.ContainsKey(i)){
					uiMailListData.listActive[i].gameObject.SetActive(false);
					uiMailListQueue.Enqueue(uiMailListData.listActive[i]);
					uiMailListData.listActive.Remove(i);
				}
			}
			if(i > (uiMailList_Object.Count - 1)){
				break;
			}
		}
	}

	/// <summary>
	/// Moves the selection mark among the currently bound rows only; rows bound later get it from
	/// selectedIndex during the update.
	/// </summary>
	private void uiMailListSelect(Int32 index)
	{
		foreach(KeyValuePair<int, UIElementCollector> k in uiMailListData.listActive){
			if(k.Key == index){
				k.Value.uiImage[1].gameObject.SetActive(true);
			}
			else{
				k.Value.uiImage[1].gameObject.SetActive(false);
			}
		}
	}

	private void uiMailListDeselect()
	{
		foreach(KeyValuePair<int, UIElementCollector> k in uiMailListData.listActive){
			k.Value.uiImage[1].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Solo uses 50 display lines and guild 20, whatever the data holds. Height is lines times
	/// (height + padding) plus a 20-unit margin. For example, solo with 90 + 10 gives 50 * 100 + 20
	/// = 5020.
	/// </summary>
	private void uiRankListInitialize(UIScrollArea scrollArea, UnityEngine.Events.UnityAction<System.Object> action, float listHeight, float listPadding, UIRankListData.DisplayStyles displayStyle, bool resetScroll)
	{
		uiRankListData.Clear();
		uiRankListData = new UIRankListData();
		uiRankListData.listHeight = listHeight;
		uiRankListData.listPadding = listPadding;
		uiRankListData.displayStyle = displayStyle;
		uiRankListData.action = action;
		uiRankListData.contentRowTotal = (uiRankListData.displayStyle == UIRankListData.DisplayStyles.Solo ? 50 : 20);
		uiRankListData.scrollArea = scrollArea;
		if(resetScroll){
			uiRankListData.scrollArea.contentRect.anchoredPosition = Vector2.zero;
		}
		uiRankListData.scrollArea.contentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (uiRankListData.contentRowTotal * uiRankListData.listHeight) + (uiRankListData.contentRowTotal * uiRankListData.listPadding) + /* padding y */ 20);
		foreach (UIElementCollector v in uiRankListQueue) {
			v.gameObject.transform.SetParent(uiRankListData.scrollArea.contentRect);
			v.gameObject.SetActive(false);
		}
		uiRankListData.ready = true;
		uiRankListUpdate();
	}

	private void uiRankListUpdate()
	{
		uiRankListUpdate(false);
	}

	/// <summary>
	/// Binds ranking slots in two columns. Each slot i looks up the entry whose no equals i, so
	/// slots with no entry show an empty placeholder.
	/// </summary>
	private void uiRankListUpdate(bool forceUpdate)
	{
		if(!uiRankListData.ready){
			return;
		}
		if(uiRankListData.scrollArea == null){
			return;
		}
		if(!uiRankListData.scrollArea.gameObject.activeInHierarchy){
			return;
		}
		int r = 0;
		bool b = false;
		float cH = uiRankListData.scrollArea.viewRect.sizeDelta.y;
		float i1 = 0f;
		bool fB = false;
		bool fD = false;
		// fO is the viewer's own rank number and t is its list index; both stay -1 when the viewer
		// is absent, or has no guild (ID -1) in guild mode.
		int fO = -1;
		int t = -1;
		if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Solo){
			t = DataManager.rankSoloData.data.FindIndex(v => { return v.data[0] == DataManager.dataAccount.uniqueID; } );
			if(t > -1){
				fO = DataManager.rankSoloData.data[t].no;
			}
		}
		else{
			if(DataManager.dataAccount.dataGuild.ID != -1){
				t = DataManager.rankGuildData.data.FindIndex(v => { return v.data[0] == DataManager.dataAccount.dataGuild.ID; } );
				if(t > -1){
					fO = DataManager.rankGuildData.data[t].no;
				}
			}
		}
		ConfigRanking cR = ConfigRanking.GetData();
		// The number of slots comes from the ranking config, separately for solo and guild.
		int tOP = (uiRankListData.displayStyle == UIRankListData.DisplayStyles.Solo ? cR.solo : cR.guild);
		int fX = -1;
		for(int i = 0; i < tOP; i++){
			// For the viewer's own slot, the index found earlier is reused and the search is
			// skipped. Because fO is -1 when absent, this branch never matches in that case.
			if(i == fO){
				fX = t;
				fD = true;
			}
			else{
				if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Solo){
					fX = DataManager.rankSoloData.data.FindIndex(v => { return v.no == i; } );
				}
				else{
					fX = DataManager.rankGuildData.data.FindIndex(v => { return v.no == i; } );
				}
				if(fX > -1){
					fD = true;
				}
				else{
					fD = false;
				}
			}
			r = ( (i - (i % 2)) / 2);
			// The 10 matches the top margin used when positioning rows, so the visibility test
			// uses the same offsets as placement.
			i1 = ( 10f + (r * (uiRankListData.listHeight + uiRankListData.listPadding)) );
			b = ( ( uiRankListData.scrollArea.contentRect.anchoredPosition.y ) < (i1 + uiRankListData.listHeight) ) && ( ( (uiRankListData.scrollArea.contentRect.anchoredPosition.y + cH) ) > i1 );
			if(b){
				fB = uiRankListData.listActive.ContainsKey(i);
				if( (!fB) || forceUpdate){
					UIElementCollector iEC = null;
					if(fB){
						iEC = uiRankListData.listActive[i];
					}
					else{
						if(uiRankListQueue.Count == 0){
							GameObject poolObject = GameObject.Instantiate(uiRankListTemplate.gameObject);
							poolObject.name = "RankPool";
							poolObject.transform.SetParent(uiRankListData.scrollArea.contentRect);
							uiRankListQueue.Enqueue(poolObject.GetComponent<UIElementCollector>());
						}
						iEC = uiRankListQueue.Dequeue();
					}
					iEC.uiRectTransform.localScale = Vector3.one;
					// Even slots sit at x 10 and odd slots at x 495.
					iEC.uiRectTransform.anchoredPosition = new Vector2( (i % 2) == 0 ? 10 : 495, -( 10 + (r * (uiRankListData.listHeight + uiRankListData.listPadding))) );
					// fP holds the tier thresholds, starting with the solo ones; the guild branch
					// replaces them before the tier checks below.
					int[] fP = cR.soloRankPos;
					// The displayed rank is one-based, while slot i is zero-based.
					iEC.uiText[4].text = (i + 1).ToString();
					if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Solo){
						iEC.uiGameObject[2].SetActive(false);
						iEC.uiGameObject[3].SetActive(false);
						if(fD){
							iEC.uiText[0].text = DataManager.rankSoloData.data[fX].nname;
							// The time is floored to whole seconds and shown as minutes:seconds,
							// with hours dropped. For example, 3725.8 gives 3725, seconds 5,
							// minutes (125 - 5) / 60 = 2, so "02:05".
							float sEC = DataManager.rankSoloData.data[fX].getTimeSecond();
							int sEC_Total = Mathf.FloorToInt(sEC);
							int sEC_Seconds = sEC_Total % 60;
							int sEC_Minutes = ( (sEC_Total % 3600) - sEC_Seconds ) / 60;
							iEC.uiText[1].text = DataManager.rankSoloData.data[fX].getWave() + " / " + (string.Format("{0:00}:{1:00}", sEC_Minutes, sEC_Seconds));
							iEC.uiText[2].text = DataManager.rankSoloData.data[fX].getScore().ToString();
							// The avatar index is class / 100 - 1, so class 200 picks
							// playerAvatar[1]; playerEnter uses the same mapping.
							iEC.uiImage[5].sprite = playerAvatar[(int)DataManager.rankSoloData.data[fX].getCharacterClass() / 100 - 1];
							iEC.uiGameObject[0].SetActive(true);
							iEC.uiGameObject[1].SetActive(false);
						}
						else{
							iEC.uiText[0].text = string.Empty;
							iEC.uiText[1].text = string.Empty;
							iEC.uiText[2].text = string.Empty;
							iEC.uiGameObject[0].SetActive(false);
							iEC.uiGameObject[1].SetActive(true);
						}
						iEC.uiText[5].text = "Wave\nScore";
					}
					else if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Guild){
						fP = cR.guildRankPos;
						iEC.uiGameObject[0].SetActive(false);
						iEC.uiGameObject[1].SetActive(false);
						if(fD){
							iEC.uiText[0].text = DataManager.rankGuildData.data[fX].name;
							iEC.uiText[1].text = DataManager.rankGuildData.data[fX].getMember().ToString();
							iEC.uiText[2].text = DataManager.rankGuildData.data[fX].getScore().ToString();
							iEC.uiGameObject[2].SetActive(true);
							iEC.uiGameObject[3].SetActive(false);
						}
						else{
							iEC.uiText[0].text = string.Empty;
							iEC.uiText[1].text = string.Empty;
							iEC.uiText[2].text = string.Empty;
							iEC.uiGameObject[2].SetActive(false);
							iEC.uiGameObject[3].SetActive(true);
						}
						iEC.uiText[5].text = "Player\nScore";
					}
					// Tiers compare the zero-based slot against thresholds in order. With fP {3,
					// 10, 20}, slots 0 to 2 are GOLD, 3 to 9 SILVER, 10 to 19 BRONZE and the rest
					// IRON. Every branch sets each tier-styled element, so a recycled row never
					// keeps an earlier tier's look.
					if(i < fP[0]){
						iEC.uiText[3].text = "GOLD";
						iEC.uiImage[0].color = new Color(1, 0.75f, 0.25f, 1f);
						iEC.uiImage[1].gameObject.SetActive(true);
						iEC.uiImage[1].material = rankListCornerMaterials[0];
						iEC.uiImage[2].gameObject.SetActive(true);
						iEC.uiImage[2].color = new Color(0.3372f, 0.2039f, 0f, 1f);
						iEC.uiImage[3].color = iEC.uiText[3].color = new Color(1f, 0.6431f, 0f, 1f);
						iEC.uiText[4].color = new Color(1f, 0.9294f, 0.70588f, 1f);
						// uiImage[4] is shown only on the very first slot.
						if(i == 0){
							iEC.uiImage[4].gameObject.SetActive(true);
						}
						else{
							iEC.uiImage[4].gameObject.SetActive(false);
						}
						// In guild mode exactly one of uiGameObject[4] to [7] is active, one per
						// tier.
						if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Guild){
							iEC.uiGameObject[4].SetActive(true);
							iEC.uiGameObject[5].SetActive(false);
							iEC.uiGameObject[6].SetActive(false);
							iEC.uiGameObject[7].SetActive(false);
						}
					}
					else if(i < fP[1]){
						iEC.uiText[3].text = "SILVER";
						iEC.uiImage[0].color = new Color(0.29412f, 0.62745f, 1f, 1f);
						iEC.uiImage[1].gameObject.SetActive(true);
						iEC.uiImage[1].material = rankListCornerMaterials[1];
						iEC.uiImage[2].gameObject.SetActive(true);
						iEC.uiImage[2].color = new Color(0.1215f, 0.1294f, 0.3019f, 1f);
						iEC.uiImage[3].color = iEC.uiText[3].color = new Color(0.2588f, 0.6627f, 1f, 1f);
						iEC.uiText[4].color = new Color(0.8352f, 0.85098f, 0.86666f, 1f);
						iEC.uiImage[4].gameObject.SetActive(false);
						if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Guild){
							iEC.uiGameObject[4].SetActive(false);
							iEC.uiGameObject[5].SetActive(true);
							iEC.uiGameObject[6].SetActive(false);
							iEC.uiGameObject[7].SetActive(false);
						}
					}
					else if(i < fP[2]){
						iEC.uiText[3].text = "BRONZE";
						iEC.uiImage[0].color = new Color(1, 0.5f, 0.25f, 1f);
						iEC.uiImage[1].gameObject.SetActive(true);
						iEC.uiImage[1].material = rankListCornerMaterials[2];
						iEC.uiImage[2].gameObject.SetActive(true);
						iEC.uiImage[2].color = new Color(0.1843137f, 0, 0, 1f);
						iEC.uiImage[3].color = iEC.uiText[3].color = new Color(1f, 0.7294f, 0.55294f, 1f);
						iEC.uiText[4].color = new Color(1f, 0.792f, 0.6549f, 1f);
						iEC.uiImage[4].gameObject.SetActive(false);
						if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Guild){
							iEC.uiGameObject[4].SetActive(false);
							iEC.uiGameObject[5].SetActive(false);
							iEC.uiGameObject[6].SetActive(true);
							iEC.uiGameObject[7].SetActive(false);
						}
					}
					else{
						iEC.uiText[3].text = "IRON";
						iEC.uiImage[0].color = Color.white;
						// IRON hides the corner and backing images and clears the corner material
						// set by the higher tiers.
						iEC.uiImage[1].gameObject.SetActive(false);
						iEC.uiImage[1].material = null;
						iEC.uiImage[2].gameObject.SetActive(false);
						iEC.uiImage[3].color = iEC.uiText[3].color = Color.white;
						iEC.uiText[4].color = Color.white;
						iEC.uiImage[4].gameObject.SetActive(false);
						if(uiRankListData.displayStyle == UIRankListData.DisplayStyles.Guild){
							iEC.uiGameObject[4].SetActive(false);
							iEC.uiGameObject[5].SetActive(false);
							iEC.uiGameObject[6].SetActive(false);
							iEC.uiGameObject[7].SetActive(true);
						}
					}
					// uiImage[0] is tinted per tier above, but whether it is shown depends only on
					// whether this slot is selected.
					iEC.uiImage[0].gameObject.SetActive(i == uiRankListData.selectedIndex);
					iEC.uiButtonEvent[0].value = i;
					iEC.uiButtonEvent[0]._pointerUpEvent.RemoveAllListeners();
					iEC.uiButtonEvent[0]._pointerUpEvent.AddListener(uiRankListData.action);
					iEC.gameObject.SetActive(true);
					if(!fB){
						uiRankListData.listActive.Add(i, iEC);
					}
				}
			}
			else{
				// Slots scrolled out are hidden and recycled, just as in the mail list.
				if(uiRankListData.listActive.ContainsKey(i)){
					uiRankListData.listActive[i].gameObject.SetActive(false);
					uiRankListQueue.Enqueue(uiRankListData.listActive[i]);
					uiRankListData.listActive.Remove(i);
				}
			}
		}
	}

	/// <summary>
	/// Shows uiImage[0] only on the active row whose slot equals index; rows bound later follow
	/// selectedIndex.
	/// </summary>
	private void uiRankListSelect(Int32 index)
	{
		foreach(KeyValuePair<int, UIElementCollector> k in uiRankListData.listActive){
			if(k.Key == index){
				k.Value.uiImage[0].gameObject.SetActive(true);
			}
			else{
				k.Value.uiImage[0].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides the selection image on every active rank row; rows bound later still follow
	/// selectedIndex.
	/// </summary>
	private void uiRankListDeselect()
	{
		foreach(KeyValuePair<int, UIElementCollector> k in uiRankListData.listActive){
			k.Value.uiImage[0].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the static instance in Awake so it exists before this object's Start and Update run.
	/// </summary>
	private void Awake()
	{
		main = this;
	}
	
	/// <summary>
	/// Preloads data, fills the row pools and builds one tab control per screen. The pools hold 15
	/// inventory, 6 account, 6 mail and 8 rank rows. Each template is deactivated before cloning so
	/// the clones start inactive, and they stay unparented until a list initialize call adopts
	/// them.
	/// </summary>
	private void Start()
	{
		DataManager.dataAccountPreloadItemDataBase();
		ClientManager.preloadIconData();
		uiInventorySlotTemplate.gameObject.SetActive(false);
		uiInventorySlotQueue = new Queue<UIElementCollector>();
		for(int i = 0; i < 15; i++){
			GameObject poolObject = Instantiate(uiInventorySlotTemplate.gameObject);
			poolObject.name = "InventorySlotPool";
			uiInventorySlotQueue.Enqueue(poolObject.GetComponent<UIElementCollector>());
		}
		uiAccListTemplate.gameObject.SetActive(false);
		uiAccListQueue = new Queue<UIElementCollector>();
		for(int i = 0; i < 6; i++){
			GameObject poolObject = Instantiate(uiAccListTemplate.gameObject);
			poolObject.name = "AccountListPool";
			uiAccListQueue.Enqueue(poolObject.GetComponent<UIElementCollector>());
		}
		uiMailListTemplate.gameObject.SetActive(false);
		uiMailListQueue = new Queue<UIElementCollector>();
		for(int i = 0; i < 6; i++){
			GameObject poolObject = Instantiate(uiMailListTemplate.gameObject);
			poolObject.name = "MailListPool";
			uiMailListQueue.Enqueue(poolObject.GetComponent<UIElementCollector>());
		}
		uiRankListTemplate.gameObject.SetActive(false);
		uiRankListQueue = new Queue<UIElementCollector>();
		for(int i = 0; i < 8; i++){
			GameObject poolObject = Instantiate(uiRankListTemplate.gameObject);
			poolObject.name = "RankPool";
			uiRankListQueue.Enqueue(poolObject.GetComponent<UIElementCollector>());
		}
		playerTabControl = new MenuTabControl(playerTabMenuGroup, playerTabMenuSelected, playerShareContentGroup, playerTabContentGroup);

		playerInfoGroupControl.initial(playerInfoGroup);
		playerSkillUp_GroupControl.initial(playerSkillUp_Group);

		invenTabControl = new MenuTabControl(invenTabMenuGroup, invenTabMenuSelected, invenShareContentGroup, invenTabContentGroup);

		invenInfoGroupControl.initial(invenInfoGroup);

		upgradeTabControl = new MenuTabControl(upgradeTabMenuGroup, upgradeTabMenuSelected, upgradeShareContentGroup, upgradeTabContentGroup);

		upgradeUP_EfxGroupControl.initial(upgradeUP_EfxGroup);

		groupTabControl = new MenuTabControl(groupTabMenuGroup, groupTabMenuSelected, groupShareContentGroup, groupTabContentGroup);

		// The shop comes from a separate prefab: its shop and checkout nodes are moved under the
		// two root nodes and sized to 1280 by 720, and its content groups back the shop tab
		// control.
		GameObject cObj = Instantiate(shopObject);

		UIShop cShop = cObj.GetComponent<UIShop>();

		shopTabControl = new MenuTabControl(shopTabMenuGroup, shopTabMenuSelected, cShop.shopShareContentGroup, cShop.shopTabContentGroup);

		cShop.nodeShop.SetParent(shopRootNodes[0]);
		cShop.nodeShop.localScale = Vector3.one;
		cShop.nodeShop.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280);
		cShop.nodeShop.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 720);

		cShop.nodeCheckout.SetParent(shopRootNodes[1]);
		cShop.nodeCheckout.localScale = Vector3.one;
		cShop.nodeCheckout.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280);
		cShop.nodeCheckout.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 720);

		mailTabControl = new MenuTabControl(mailTabMenuGroup, mailTabMenuSelected, mailShareContentGroup, mailTabContentGroup);
		mailInfoGroup_Control.initial(mailInfoGroup);

		profileTabControl = new MenuTabControl(profileTabMenuGroup, profileTabMenuSelected, profileShareContentGroup, profileTabContentGroup);
		questUnlockGroupControl.initial(questUnlockGroup);

		rankTabControl = new MenuTabControl(rankTabMenuGroup, rankTabMenuSelected, rankShareContentGroup, rankTabContentGroup);

		rankRewardGroupControl.initial(rankRewardGroup);

		optionTabControl = new MenuTabControl(optionTabMenuGroup, optionTabMenuSelected, optionShareContentGroup, optionTabContentGroup);
	}

	/// <summary>
	/// Runs every per-frame update. The list updates do nothing until initialized and while their
	/// scroll area is inactive.
	/// </summary>
	private void Update()
	{
		uiInventorySlotUpdate();
		uiAccListUpdate();
		uiMailListUpdate();
		uiRankListUpdate();
		playerUpdate();
		invenUpdate();
		upgradeUpdate();
		groupUpdate();
		shopUpdate();
		mailUpdate();
		profileUpdate();
		rankUpdate();
		optionUpdate();
		AvatarStreamingUpdate();
		checkKeyboard();
		// Editor-only shortcuts: U requests shop data and O starts the first quest of the current
		// character.
		if(Application.isEditor){
			if(Input.GetKeyDown(KeyCode.U)){
				NetworkManager.main.reqShopData();
			}
			if(Input.GetKeyDown(KeyCode.O)){
				UILobby.main.StartCoroutine(UILobby.main.questInfoProcess(DataManager.dataAccount.getCurrentCharacter().dataQuests[0]));
			}
		}
	}

	/// <summary>
	/// Character equipment streaming is advanced in FixedUpdate rather than every rendered frame.
	/// </summary>
	private void FixedUpdate()
	{
		CharacterEquipmentStreamingTaskUpdate();
	}

	/// <summary>
	/// For the given mode, this shows the shared content group, fills the tab's content, then
	/// switches the tab, in that order. Shop initialization goes to UIShop.main because its content
	/// lives in the instantiated shop object.
	/// </summary>
	public void showTab(UILobby.Modes mode, int tabIndex)
	{
		switch(mode){
		case UILobby.Modes.Status:
			playerTabControl.shareContentGroup_Control.toggle(true);
			playerTabInitialize(tabIndex);
			playerTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Inventory:
			invenTabControl.shareContentGroup_Control.toggle(true);
			invenTabInitialize(tabIndex);
			invenTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Upgrade:
			upgradeTabControl.shareContentGroup_Control.toggle(true);
			upgradeTabInitialize(tabIndex);
			upgradeTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Group:
			groupTabControl.shareContentGroup_Control.toggle(true);
			groupTabInitialize(tabIndex);
			groupTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Shop:
			shopTabControl.shareContentGroup_Control.toggle(true);
			UIShop.main.shopTabInitialize(tabIndex);
			shopTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Mail:
			mailTabControl.shareContentGroup_Control.toggle(true);
			mailTabInitialize(tabIndex);
			mailTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Profile:
			profileTabControl.shareContentGroup_Control.toggle(true);
			profileTabInitialize(tabIndex);
			profileTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Ranking:
			rankTabControl.shareContentGroup_Control.toggle(true);
			rankTabInitialize(tabIndex);
			rankTabControl.ToggleTab(tabIndex);
			break;
		case UILobby.Modes.Option:
			optionTabControl.shareContentGroup_Control.toggle(true);
			optionTabInitialize(tabIndex);
			optionTabControl.ToggleTab(tabIndex);
			break;
		}
	}

	/// <summary>
	/// Clears the content of every tab control built in Start; calling it before Start would hit
	/// unassigned controls.
	/// </summary>
	public void clearAllTabContent()
	{
		playerTabControl.ClearContent();
		invenTabControl.ClearContent();
		upgradeTabControl.ClearContent();
		groupTabControl.ClearContent();
		shopTabControl.ClearContent();
		mailTabControl.ClearContent();
		profileTabControl.ClearContent();
		rankTabControl.ClearContent();
		optionTabControl.ClearContent();
	}

	/// <summary>
	/// On first entry only, copies the current character's three base equipment IDs and avatar; the
	/// flag stops later entries from overwriting them. Both info groups are reset on every entry.
	/// </summary>
	public void playerEnter()
	{
		if(!playerCharEquip_Initialized){
			DataStateCharacter dC = DataManager.dataAccount.getCurrentCharacter();
			playerCharEquip_CurrentID[0] = dC.equipmentSetBase[0];
			playerCharEquip_CurrentID[1] = dC.equipmentSetBase[1];
			playerCharEquip_CurrentID[2] = dC.equipmentSetBase[2];
			playerParamArrow[4].sprite = playerAvatar[(int)dC.classType / 100 - 1];
			playerCharEquip_Initialized = true;
		}
		playerInfoGroupControl.reset();
		playerSkillUp_GroupControl.reset();
		Debug.LogWarning("Enter to Player Customize");
	}
}
