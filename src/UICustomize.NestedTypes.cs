/*
 * Holds several helper types nested inside UICustomize: a pending equip request, two
 * scrolling-list holders, and a tab menu animator. The two list holders share one pattern. Rows in
 * use are kept in listActive by index, and clearing them hides each row and hands it back to a
 * pool queue on UICustomize.main, so a later refill can reuse the rows instead of creating new
 * ones. MenuTabControl wraps a tab strip, one shared content group and one content group per tab.
 * Its Update must run every frame for the fades, highlight images and slide-in position to
 * advance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class UICustomize : MonoBehaviour
{
	/// <summary>
	/// Holds what is needed to equip one item on a character later, once its streaming work is
	/// done.
	/// </summary>
	public class CharacterEquipmentStreamingTaskData
	{
		/// <summary>
		/// The constructor does not set this, so it starts false until other code sets it.
		/// </summary>
		public bool StreamingBundle;
		public ChaDirector targetCharacter;
		public int equipmentBaseID;
		public int equipmentSlotIndex;
		public string equipmentBundleName = string.Empty;
		public CharacterEquipmentStreamingTaskData(ChaDirector newTargetCharacter, int newEquipmentBaseID, int newEquipmentSlotIndex, string newEquipmentBundleName)
		{
			targetCharacter = newTargetCharacter;
			equipmentBaseID = newEquipmentBaseID;
			equipmentSlotIndex = newEquipmentSlotIndex;
			equipmentBundleName = newEquipmentBundleName;
		}
		/// <summary>
		/// Passes the stored base ID and slot index to the character's recEquip.
		/// </summary>
		public void Equip()
		{
			targetCharacter.recEquip(equipmentBaseID, equipmentSlotIndex);
		}
	}

	private partial class UIMailListData
	{
		/// <summary>
		/// Sets the content size to Vector2.one and refreshes the scrollbar before releasing rows,
		/// so the scroll area no longer reports the old content height.
		/// </summary>
		public void Clear()
		{
			this.ready = false;
			if (this.scrollArea != null)
			{
				this.scrollArea.contentRect.sizeDelta = Vector2.one;
				this.scrollArea.updateScrollbar();
			}
			// Each active row is deactivated and queued on the shared mail pool, not destroyed, so
			// it can be taken out of the queue again.
			using (Dictionary<int, UIElementCollector>.Enumerator enumerator = this.listActive.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, UIElementCollector> current = enumerator.Current;
					current.Value.gameObject.SetActive(false);
					UICustomize.main.uiMailListQueue.Enqueue(current.Value);
				}
			}
			this.listActive.Clear();
			this.listActive = new Dictionary<int, UIElementCollector>();
		}
		/// <summary>
		/// Releases one row to the pool; an index with no active row does nothing.
		/// </summary>
		public void ClearList(int index)
		{
			if (this.listActive.ContainsKey(index))
			{
				this.listActive[index].gameObject.SetActive(false);
				UICustomize.main.uiMailListQueue.Enqueue(this.listActive[index]);
				this.listActive.Remove(index);
			}
		}
	}

	private class UIRankListData
	{
		public enum DisplayStyles
		{
			Solo,
			Guild
		}
		public bool ready;
		public UIScrollArea scrollArea;
		public UICustomize.UIRankListData.DisplayStyles displayStyle;
		public float listHeight = 1f;
		public float listPadding = 1f;
		public int contentRowTotal = 1;
		public Dictionary<int, UIElementCollector> listActive = new Dictionary<int, UIElementCollector>();
		/// <summary>
		/// Starts at -1, before any row has been selected.
		/// </summary>
		public int selectedIndex = -1;
		public UnityAction<object> action;
		public UIRankListData()
		{
		}
		/// <summary>
		/// Same release pattern as the mail list, except rows go back to the rank pool queue.
		/// </summary>
		public void Clear()
		{
			this.ready = false;
			if (this.scrollArea != null)
			{
				this.scrollArea.contentRect.sizeDelta = Vector2.one;
				this.scrollArea.updateScrollbar();
			}
			using (Dictionary<int, UIElementCollector>.Enumerator enumerator = this.listActive.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, UIElementCollector> current = enumerator.Current;
					current.Value.gameObject.SetActive(false);
					UICustomize.main.uiRankListQueue.Enqueue(current.Value);
				}
			}
			this.listActive.Clear();
			this.listActive = new Dictionary<int, UIElementCollector>();
		}
		public void ClearList(int index)
		{
			if (this.listActive.ContainsKey(index))
			{
				this.listActive[index].gameObject.SetActive(false);
				UICustomize.main.uiRankListQueue.Enqueue(this.listActive[index]);
				this.listActive.Remove(index);
			}
		}
	}
	[Serializable]
	public class MenuTabControl
	{
		[HideInInspector]
		public UIX.CanvasGroupControl tabMenuGroup_Control = new UIX.CanvasGroupControl();
		public Image[] tabMenuSelectedBG;
		[HideInInspector]
		public UIX.CanvasGroupControl[] tabContentGroup_Control;
		[HideInInspector]
		public UIX.CanvasGroupControl shareContentGroup_Control = new UIX.CanvasGroupControl();
		private Vector2 tmpAnchoredPositionProcess = Vector2.zero;
		private Color tmpColor = Color.white;
		/// <summary>
		/// The number of tabs comes from newTabMenuSelectedBG.Length, so newTabContentGroup needs
		/// at least that many entries. Every highlight image starts hidden and fully transparent.
		/// </summary>
		public MenuTabControl(CanvasGroup newTabMenuGroup, Image[] newTabMenuSelectedBG, CanvasGroup newShareContentGroup, CanvasGroup[] newTabContentGroup)
		{
			this.tabMenuGroup_Control.initial(newTabMenuGroup, false);
			this.shareContentGroup_Control.initial(newShareContentGroup, false);
			this.tabContentGroup_Control = new UIX.CanvasGroupControl[newTabMenuSelectedBG.Length];
			this.tabMenuSelectedBG = newTabMenuSelectedBG;
			for (int i = 0; i < this.tabContentGroup_Control.Length; i++)
			{
				this.tabContentGroup_Control[i] = new UIX.CanvasGroupControl();
				this.tabContentGroup_Control[i].initial(newTabContentGroup[i], false);
				this.tabMenuSelectedBG[i].gameObject.SetActive(false);
				this.tabMenuSelectedBG[i].color = Color.clear;
			}
		}
		/// <summary>
		/// Uses unscaled delta time, so the fades keep moving while Time.timeScale is zero.
		/// </summary>
		public void Update(AnimationCurve curve)
		{
			this.tabMenuGroup_Control.update(curve, 3.2f, Time.unscaledDeltaTime);
			this.shareContentGroup_Control.update(curve, 3.2f, Time.unscaledDeltaTime);
			for (int i = 0; i < this.tabContentGroup_Control.Length; i++)
			{
				this.tabContentGroup_Control[i].update(curve, 3.2f, Time.unscaledDeltaTime);
				// Each tab's highlight alpha follows that tab's content fade. tmpColor stays
				// white, so only the alpha changes.
				this.tmpColor.a = this.tabContentGroup_Control[i].fade.x;
				this.tabMenuSelectedBG[i].color = this.tmpColor;
				// Keeps the highlight's active state matching whether that tab's content object is
				// active, and only calls SetActive when the two differ.
				if (this.tabContentGroup_Control[i].canvasGroup.gameObject.activeSelf && !this.tabMenuSelectedBG[i].gameObject.activeSelf)
				{
					this.tabMenuSelectedBG[i].gameObject.SetActive(true);
				}
				else if (!this.tabContentGroup_Control[i].canvasGroup.gameObject.activeSelf && this.tabMenuSelectedBG[i].gameObject.activeSelf)
				{
					this.tabMenuSelectedBG[i].gameObject.SetActive(false);
				}
			}
			// Slides the tab menu in from x = -790 to 0 along the curve. For example, if the curve
			// gives 0.5 the menu sits at x = -395. At a fade of exactly zero the position is left
			// unchanged.
			if (this.tabMenuGroup_Control.fade.x > 0f)
			{
				this.tmpAnchoredPositionProcess.x = Mathf.Lerp(-790f, 0f, curve.Evaluate(this.tabMenuGroup_Control.fade.x));
				this.tmpAnchoredPositionProcess.y = 0f;
				this.tabMenuGroup_Control.canvasRect.anchoredPosition = this.tmpAnchoredPositionProcess;
			}
		}
		/// <summary>
		/// Fades in the chosen tab and resets all the others without a fade. An index outside the
		/// array resets every tab.
		/// </summary>
		public void ToggleTab(int tabIndex)
		{
			for (int i = 0; i < this.tabContentGroup_Control.Length; i++)
			{
				if (tabIndex == i)
				{
					this.tabContentGroup_Control[i].toggle(true);
				}
				else
				{
					this.tabContentGroup_Control[i].reset();
				}
			}
		}
		/// <summary>
		/// Fades out the shared content and every tab's content.
		/// </summary>
		public void ClearContent()
		{
			this.shareContentGroup_Control.toggle(false);
			for (int i = 0; i < this.tabContentGroup_Control.Length; i++)
			{
				this.tabContentGroup_Control[i].toggle(false);
			}
		}
	}
}
