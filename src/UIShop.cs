/*
 * Drives a shop screen with a pooled, scroll-virtualized product list, a detail panel for the
 * selected product, a bundle item browser and a checkout panel. A tab change loads one PremiumShop
 * product list into uiProductList_Object and calls uiProductListInitialize. After that, each
 * Update fills only the rows scrolled into the viewport, taking UIElementCollector rows from
 * uiProductListQueue and returning them when they scroll out. Pressing a row calls shopListSelect,
 * which toggles selectedIndex and fills the detail panel from PremiumShop.allItem or allBundle,
 * overlaid with StoreManager.storeMetaData when a key has store data. shopBuy then opens checkout,
 * which either buys at once through StoreManager (method 0) or fades in a confirm panel that sends
 * a NetworkManager request. Pooled rows are returned through the static main, so Awake must have
 * run before any list data is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using static UIX;

/// <summary>
/// The public arrays below are addressed by fixed index positions throughout, so the order of their
/// elements decides which text, image or object each method writes.
/// </summary>
public class UIShop : MonoBehaviour
{
    #region PRIVATE METHODS

    #region UI PRODUCT LIST

    /// <summary>
    /// Class that represents a product list to be shown in the UI for a context.
    /// </summary>
    class UIProductListData
    {
        /// <summary>
        /// Is the UI Product list ready for updating the product lists?
        /// </summary>
        public bool ready = false;

        /// <summary>
        /// Scroll rectangle where the product list will be shown.
        /// </summary>
        public UIScrollArea scrollArea;

        /// <summary>
        /// The UnityEvent to be called when a product is pressed.
        /// </summary>
        public UnityEngine.Events.UnityAction<System.Object> action;

        /// <summary>
        /// The height of each item in the item list, in pixels.
        /// </summary>
        public float listHeight = 1f;

        /// <summary>
        /// The padding between each item.
        /// </summary>
        public float listPadding = 1f;

        /// <summary>
        /// The total number of rows (vertical)
        /// </summary>
        public int contentRowTotal = 1;

        /// <summary>
        /// Dictionary that maps index positions to the current collectors.
        /// </summary>
        public Dictionary<int, UIElementCollector> listActive = new Dictionary<int, UIElementCollector>();

        /// <summary>
        /// Selected list item.
        /// </summary>
        public int selectedIndex = -1;

        public UIProductListData() { }

        /// <summary>
        /// Returns every shown row to the shared pool and marks the list not ready, so
        /// uiProductListUpdate does nothing until uiProductListInitialize sets ready again. The
        /// pool is reached through UIShop.main, so this depends on Awake having set it.
        /// </summary>
        public void Clear()
        {
            ready = false;
                    
            // Reset scroll rectangle
            if (scrollArea != null)
            {
                // Shrinks the content rect to 1 by 1 and refreshes the scrollbar, so the scroll
                // range no longer reflects the old list until the next initialize sets a new
                // height.
                scrollArea.contentRect.sizeDelta = Vector2.one;
                scrollArea.updateScrollbar();
            }

            // Deactive and return active list items to the queue
            foreach (KeyValuePair<int, UIElementCollector> elem in listActive)
            {
                // Rows are hidden before pooling; uiProductListUpdate reactivates a row only after
                // it has been filled and positioned.
                elem.Value.gameObject.SetActive(false);
                UIShop.main.uiProductListQueue.Enqueue(elem.Value);
            }

            // The dictionary is emptied and then replaced by a new one, so any other holder of the
            // old reference sees it empty.
            listActive.Clear();
            listActive = new Dictionary<int, UIElementCollector>();
        }

        /// <summary>
        /// Returns one row to the pool by its product index; an index with no shown row is ignored.
        /// </summary>
        public void ClearList(int index)
        {
            if (listActive.ContainsKey(index))
            {
                listActive[index].gameObject.SetActive(false);
                UIShop.main.uiProductListQueue.Enqueue(listActive[index]);
                listActive.Remove(index);
            }
        }
    }

	/// <summary>
	/// UI product list data to be handled in annother class.
	/// </summary>
    UIProductListData uiProductListData = new UIProductListData();

    /// <summary>
    /// UI product list queue containing reusable queue collectors.
    /// </summary>
    Queue<UIElementCollector> uiProductListQueue = new Queue<UIElementCollector>();

    /// <summary>
    /// Product objects for UI to use.
    /// </summary>
    List<PremiumShop.product> uiProductList_Object = new List<PremiumShop.product>();

    #endregion
    
    #region UI SHOP

    /// <summary>
    /// Sets the static instance that UIProductListData.Clear uses to reach the row pool.
    /// </summary>
    private void Awake()
    {
        // Static instance reference
        main = this;
    }

    /// <summary>
    /// Hides the template and prefills the pool with 10 row copies; they are not parented here but
    /// are moved under a scroll content rect in uiProductListInitialize.
    /// </summary>
    private void Start()
    {
        // Prepare Shop Product template.
        uiProductListTemplate.gameObject.SetActive(false);

        uiProductListQueue = new Queue<UIElementCollector>();
        for (int i = 0; i < 10; i++)
        {
            // The copy is made from the now inactive template, so it starts inactive as well.
            GameObject newCollector = GameObject.Instantiate(uiProductListTemplate.gameObject);
            newCollector.name = "ShopProductPool";

            // Only the UIElementCollector component is queued; the row's GameObject is reached
            // through it.
            uiProductListQueue.Enqueue(newCollector.GetComponent<UIElementCollector>());
        }

        // Setup Group Control
        shopCheckoutGroupControl.initial(shopCheckoutGroup, false);
    }

    /// <summary>
    /// Runs each frame: rows are added or recycled as the list scrolls, then the checkout fade
    /// advances.
    /// </summary>
    private void Update()
    {
        // Takes the non-forced path, so only rows that newly enter the viewport are filled; rows
        // already shown keep their content.
        uiProductListUpdate();
        shopUpdate();
    }

    /// <summary>
    /// Universal method for handling UI product list actions.
    /// </summary>
	/// <param name="scrollArea">UI Scroll Area to display the product list</param>
	/// <param name="action">OnClick method</param>
	/// <param name="listHeight">Height of a single product list item</param>
	/// <param name="listPadding">Spacing between each product list item</param>
	/// <param name="resetScroll">Should the scroll position be reset?</param>
    private void uiProductListInitialize(UIScrollArea scrollArea, UnityEngine.Events.UnityAction<System.Object> action, float listHeight, float listPadding, bool resetScroll)
    {
        // Clear
        this.uiProductListData.Clear();
        // The old data is cleared first, returning its rows to the pool, then replaced, so
        // selectedIndex goes back to -1 and no row mapping from the previous tab survives.
        this.uiProductListData = new UIProductListData();

        // Initialize variables
        this.uiProductListData.listHeight = listHeight;
        this.uiProductListData.listPadding = listPadding;
        this.uiProductListData.action = action;
        // One product per row: with 10 products, height 125 and padding 5, the content height set
        // below is 10*125 + 9*5 = 1295.
        this.uiProductListData.contentRowTotal = this.uiProductList_Object.Count;
        this.uiProductListData.scrollArea = scrollArea;

        // Reset scroll anchor
        if(resetScroll)
            this.uiProductListData.scrollArea.contentRect.anchoredPosition = Vector2.zero;

        // Calculate scroll rectangle size
        this.uiProductListData.scrollArea.contentRect.SetSizeWithCurrentAnchors(
            RectTransform.Axis.Vertical,
            (float)uiProductListData.contentRowTotal * uiProductListData.listHeight + (float)(uiProductListData.contentRowTotal - 1) * uiProductListData.listPadding
        );

        // Every pooled row, including those just returned by Clear, is moved under the new content
        // rect and hidden, so rows can serve whichever tab's scroll area is current.
        foreach (UIElementCollector queue in uiProductListQueue)
        {
            // The world position kept by SetParent does not matter, because the anchored position
            // is overwritten when the row is filled.
            queue.gameObject.transform.SetParent(this.uiProductListData.scrollArea.contentRect);
            queue.gameObject.SetActive(false);
        }

        // Initialization complete, allow items to show in the scroll area.
        uiProductListData.ready = true;

        // Update the list
        uiProductListUpdate();
    }

    /// <summary>
    /// The method handled when scrolling in the product list.
    /// </summary>
    private void uiProductListUpdate()
    {
		// Indicate not forced update
		uiProductListUpdate (false);
    }

	/// <summary>
	/// MEthod that optionally forces indexes to be updated.
	/// </summary>
	/// <param name="forceUpdate">Does it need to be forced?</param>
    private void uiProductListUpdate(bool forceUpdate)
    {
        // Don't update if list is not ready (initializing anyways)
        if (!uiProductListData.ready) return;
        
        // Don't update for various reasons
        if (uiProductListData.scrollArea == null) return;
        // While the list's scroll area is inactive in the hierarchy nothing is updated; rows are
        // filled on the first frame it becomes active again.
        if (!uiProductListData.scrollArea.gameObject.activeInHierarchy) return;

        // Local variable declaration
        int tempListRow = 0;
        bool tempCreation = false;

        // The viewport height is read from the view rect's sizeDelta.y and compared below with the
        // content rect's vertical scroll position.
        Vector2 tempScrollSize = uiProductListData.scrollArea.viewRect.sizeDelta;
        float tempScrollArea = tempScrollSize.y;
        float tempListOffset = 0.0f;

		bool tempIndexCheck = false;
		// Three price slots per product: slot 0 is a real-money price stored in hundredths, slots
		// 1 and 2 are whole-number prices matching checkout methods 1 and 2.
		bool[] tempDiscountActiveArray = new bool[3];
		float[] tempMainPriceArray = new float[3];
		// A discount value of -1 or 0 means no sale; only values above 0 show a sale price and
		// percentage.
		float[] tempDiscountPriceArray = new float[3];
		// USD is the default label; only an item with store metadata replaces it with that entry's
		// isoCurrencyCode.
		string currencyText = "USD";
        
        // Row i spans from i*(height+padding) to that plus height, measured down from the content
        // top. With height 125, padding 5, content scrolled to y=300 and a 400-pixel viewport, row
        // 2 (260 to 385) and row 5 (650 to 775) overlap 300..700 and are shown, while row 1 (130
        // to 255) and row 6 (from 780) are not.
        int uiProductListDataCount = uiProductList_Object.Count;
        // Every product is checked each frame, but a row is touched only when it enters the
        // viewport, is forced, or leaves the viewport while still in listActive.
        for (int i = 0; i < uiProductListDataCount; i++)
        {
            // Calculate item row index
            tempListRow = i;

            // Calculate item list offset
            tempListOffset = tempListRow * (uiProductListData.listHeight + uiProductListData.listPadding);

            // Error Prevention, clear indexes
            tempIndexCheck = false;
			// Slots are reset at the start of each product so values from the previous product
			// cannot leak into this one.
			tempDiscountActiveArray[0] = false;
			tempDiscountActiveArray[1] = false;
			tempDiscountActiveArray[2] = false;
			tempMainPriceArray[0] = tempMainPriceArray[1] = tempMainPriceArray[2] = 0;
			tempDiscountPriceArray[0] = tempDiscountPriceArray[1] = tempDiscountPriceArray[2] = -1;

            // Only process items that are within the scrollview area
            if(uiProductListData.scrollArea.contentRect.anchoredPosition.y < tempListOffset + uiProductListData.listHeight && uiProductListData.scrollArea.contentRect.anchoredPosition.y + tempScrollArea > tempListOffset)
            {
                // Indicate that item is currently active and in use
                tempIndexCheck = uiProductListData.listActive.ContainsKey(i);

                // If item is already active and in use, skip it.
                if (!tempIndexCheck || forceUpdate)
                {
                    tempCreation = false;

                    // Variables for the generation/rearrangement of the item list
                    // Resource to place in the product element
                    UIElementCollector targetCollector = null;

                    // Check if the item was ALREADY created here (because of force create)
                    if (tempIndexCheck)
                    {
                        // Queue is used, just modify the UI element
                        targetCollector = uiProductListData.listActive[i];
                    }
                    else
                    {
                        // The pool grows on demand when more rows are visible than pooled copies
                        // exist; the new row is parented here because the reparenting pass in
                        // uiProductListInitialize has already run.
                        if (uiProductListQueue.Count == 0)
                        {
                            GameObject newCollector = GameObject.Instantiate(uiProductListTemplate.gameObject);
                            newCollector.name = "ShopProductPool";

                            newCollector.transform.SetParent(uiProductListData.scrollArea.contentRect);
                            // Enqueued and then dequeued just below, so the pool returns to zero
                            // entries.
                            uiProductListQueue.Enqueue(newCollector.GetComponent<UIElementCollector>());
                        }

                        // Create the item element and parent it to the scroll area
                        targetCollector = uiProductListQueue.Dequeue();
                    }

                    // Modify item element positions
                    targetCollector.uiRectTransform.localScale = Vector3.one;
                    // x is a fixed 5-pixel inset; y places row i at -(i*(height+padding)), so row
                    // 3 with 125 and 5 sits at y=-390.
                    targetCollector.uiRectTransform.anchoredPosition = new Vector2(5, -(i * (uiProductListData.listHeight + uiProductListData.listPadding)));
                    
                    // Item label set
                    PremiumShop.productLabel.labelType tempLabelType = PremiumShop.productLabel.labelType.None;

					// Clear indexes
					tempDiscountActiveArray[0] = tempDiscountActiveArray[1] = tempDiscountActiveArray[2] = false;
					// With all slots cleared, a product whose key is not found leaves all three
					// price groups hidden.
					tempMainPriceArray[0] = tempMainPriceArray[1] = tempMainPriceArray[2] = 0;
					tempDiscountPriceArray[0] = tempDiscountPriceArray[1] = tempDiscountPriceArray[2] = -1;

					// Reset per row so one row's store currency code does not carry over to a
					// product without store metadata.
					currencyText = "USD";

                    // Modify texts and icons
                    if (uiProductList_Object[i].Type == PremiumShop.product.type.Item)
                    {
                        // Linear search of PremiumShop.allItem by key, first match wins; if no key
                        // matches, targetData stays null and the row's name, icon and prices are
                        // not written from item data.
                        PremiumShop.item targetData = null;
						
                        for (int j = 0; j < PremiumShop.allItem.data.Count; j++)
                        {
                            if (PremiumShop.allItem.data[j].key == uiProductList_Object[i].key)
                            {
                                targetData = PremiumShop.allItem.data[j];
                                break;
                            }
                        }

                        if (targetData != null)
                        {
							// Set main price
							if (StoreManager.storeMetaData.ContainsKey(targetData.key))
							{
								// The store's localizedPrice is converted to float and takes the
								// place of the val[3] price; its currency code replaces USD.
								tempMainPriceArray[0] = System.Convert.ToSingle(StoreManager.storeMetaData[targetData.key].localizedPrice);
								currencyText = StoreManager.storeMetaData[targetData.key].isoCurrencyCode;
							}
							else
							{
								// Without store metadata val[3] is in hundredths: 499 becomes
								// 4.99.
								tempMainPriceArray[0] = ((float)targetData.val[3]) * 0.01f;
							}
                            // val[4] and val[5] are whole-number prices copied unchanged.
                            tempMainPriceArray[1] = (float)targetData.val[4];
                            tempMainPriceArray[2] = (float)targetData.val[5];

							// Set sale price
							if (StoreManager.storeMetaData.ContainsKey(targetData.key))
							{
								// If localized price exists, then it should be primarily because of discounts anyway.
								tempDiscountPriceArray[0] = 0;
							}
							else
							{
								// sale[0] uses the same hundredths scale as val[3], so 399 becomes
								// 3.99.
								tempDiscountPriceArray[0] = ((float)targetData.sale[0]) * 0.01f;
							}
							tempDiscountPriceArray[1] = (float)targetData.sale[1];
							tempDiscountPriceArray[2] = (float)targetData.sale[2];

							// Does it contain prices?
							tempDiscountActiveArray[0] = targetData.val[3] > 0;

							// Price conditional checks
							if (tempDiscountActiveArray[0])
							{
								// A real-money price turns off both other price groups, so a
								// product shows either the money price or one or both of the other
								// two prices.
								tempDiscountActiveArray[1] = tempDiscountActiveArray[2] = false;
							}
							else
							{
								// Each of the other two prices is offered only when its value is
								// above 0.
								tempDiscountActiveArray[1] = targetData.val[4] > 0;
								tempDiscountActiveArray[2] = targetData.val[5] > 0;
							}

							// Texts

							// Item name
							if (targetData.val[0] == 0)
							{
								// Currency
								if (targetData.val[1] >= 900000 && targetData.val[1] < 900099)
								{
									// Inside the 900000 to 900098 id range, the store's localized
									// title is preferred when present, with one fixed suffix
									// removed and the result trimmed.
									if (StoreManager.storeMetaData.ContainsKey(targetData.key))
									{
										targetCollector.uiText[0].text = StoreManager.storeMetaData[targetData.key].localizedTitle.Replace("(Blast Breaker Mobile)", string.Empty).Trim();
									}
									else
									{										
										// {0:#,###} adds group separators: a val[2] of 12000 is
										// shown as 12,000.
										targetCollector.uiText[0].text = "Token Package (" + string.Format("{0:#,###}", targetData.val[2]) + ")";
									}

									// The icon comes from the id in val[1], not from the product
									// key.
									targetCollector.uiImage[1].sprite = ClientManager.getItemIcon(targetData.val[1]);
								}
                                else if (targetData.val[1] >= 900100 && targetData.val[1] < 900199)
                                {
                                    // The second id range, 900100 to 900198, always uses the
                                    // built-in package name; ids outside both ranges leave name
                                    // and icon unwritten.
                                    targetCollector.uiText[0].text = "Beru Package (" + string.Format("{0:#,###}", targetData.val[2]) + ")";
									
                                    targetCollector.uiImage[1].sprite = ClientManager.getItemIcon(targetData.val[1]);
                                }
							} else if(targetData.val[0] == 1)
							{
								// Equipment
								LocalizeManager loc = ClientManager.loadLocalize ("ItemEquip");

								// Localization keys are the id padded to six digits plus a suffix:
								// val[1] of 1234 gives 001234>name.
								targetCollector.uiText[0].text = loc.getContent(string.Format("{0:000000}>name", targetData.val[1])).text;

								targetCollector.uiImage[1].sprite = ClientManager.getItemIcon(targetData.val[1]);
							} else if(targetData.val[0] == 2)
							{
								// Playable
								if (targetData.val [1] < 100000)
								{
									// Use
									LocalizeManager loc = ClientManager.loadLocalize ("ItemUse");

									// Name followed by the quantity, so a val[2] of 1500 appends
									// x1,500.
									targetCollector.uiText[0].text = loc.getContent(string.Format("{0:000000}>name", targetData.val[1])).text + " x" + string.Format("{0:#,###}", targetData.val[2]);
									targetCollector.uiImage [1].sprite = ClientManager.getItemIcon (targetData.val [1]);
								} else if(targetData.val [1] < 200000)
								{
									// Value
									LocalizeManager loc = ClientManager.loadLocalize ("ItemValue");

									// Ids from 100000 up to 199999 read from the ItemValue
									// localization; ids of 200000 and above leave name and icon
									// unwritten in the row.
									targetCollector.uiText[0].text = loc.getContent(string.Format("{0:000000}>name", targetData.val[1])).text + " x"  + string.Format("{0:#,###}", targetData.val[2]);
									targetCollector.uiImage [1].sprite = ClientManager.getItemIcon (targetData.val [1]);
								}
							}

                            // Label is read only when the item was found; otherwise the None set
                            // above applies.
                            tempLabelType = targetData.label;
                        }
                    }
                    else
                    {
                        // Non-item products are looked up among bundles by the same key.
                        PremiumShop.bundle targetData = null;
						
                        for (int j = 0; j < PremiumShop.allBundle.data.Count; j++)
                        {
                            if (PremiumShop.allBundle.data[j].key == uiProductList_Object[i].key)
                            {
                                targetData = PremiumShop.allBundle.data[j];
                                break;
                            }
                        }

                        if (targetData != null)
                        {
							// Bundle prices follow the same layout as items: price[0] in
							// hundredths, price[1] and price[2] whole numbers.
							tempMainPriceArray[0] = ((float)targetData.price[0]) * 0.01f;
							tempMainPriceArray[1] = (float)targetData.price[1];
							tempMainPriceArray[2] = (float)targetData.price[2];

							tempDiscountPriceArray[0] = ((float)targetData.sale[0]) * 0.01f;
							tempDiscountPriceArray[1] = (float)targetData.sale[1];
							tempDiscountPriceArray[2] = (float)targetData.sale[2];

							tempDiscountActiveArray[0] = targetData.price[0] > 0;

							if (tempDiscountActiveArray[0])
							{
								tempDiscountActiveArray[1] = tempDiscountActiveArray[2] = false;
							}
							else
							{
								tempDiscountActiveArray[1] = targetData.price[1] > 0;
								tempDiscountActiveArray[2] = targetData.price[2] > 0;
							}
                            
							// A bundle row shows its first description as the title and a shared
							// bundle sprite: index 3 when UILobby.modeTabs[4] is 2, otherwise
							// index 2.
							targetCollector.uiText[0].text = targetData.desc[0];
							targetCollector.uiImage [1].sprite = shopContentSprites [UILobby.modeTabs[4] == 2 ? 3 : 2];

							tempLabelType = targetData.label;
                        }
                    }

					// Check if item or bundle prices exist
					if (tempDiscountActiveArray[0])
					{
						// {0:#,##0.##} shows up to two decimals, so 1200.5 is shown as 1,200.5 and
						// 4 as 4.
						targetCollector.uiText[1].text = "PRICE (" + currencyText + ")";
						targetCollector.uiText[2].text = string.Format("{0:#,##0.##}", tempMainPriceArray[0]);

						// Items with store metadata set this sale value to 0, so their sale badge
						// is always hidden.
						if (tempDiscountPriceArray[0] > 0)
						{
							targetCollector.uiGameObject[1].SetActive(true);
							targetCollector.uiText[3].text = string.Format("{0:#,##0.##}", tempDiscountPriceArray[0]);

							// The percentage is rounded up: main 4.99 and sale 3.99 give 1 -
							// 0.7996 = 0.2004, so 20.04 becomes -21%.
							string str = "-" + Mathf.CeilToInt(((1f - (tempDiscountPriceArray[0] / tempMainPriceArray[0])) * 100)) + "%";

							// The same percentage string is written to two text fields.
							targetCollector.uiText[4].text = 
								targetCollector.uiText[5].text = str;
						}
						else
						{
							targetCollector.uiGameObject[1].SetActive(false);
						}
						
						// The group is shown only after its texts are set.
						targetCollector.uiGameObject[0].SetActive(true);
					}
					else
					{
						targetCollector.uiGameObject[0].SetActive(false);
					}

					if (tempDiscountActiveArray[1])
					{
                        targetCollector.uiText[6].text = "PRICE";
                        // {0:#,##0} drops decimals and groups thousands: 1500 is shown as 1,500.
                        targetCollector.uiText[7].text = string.Format("{0:#,##0}", tempMainPriceArray[1]);

						if (tempDiscountPriceArray[1] > 0)
						{
                            targetCollector.uiGameObject[3].SetActive(true);
                            targetCollector.uiText[8].text = string.Format("{0:#,##0}", tempDiscountPriceArray[1]);

							// Same rounded-up percentage as slot 0: main 500 and sale 400 give
							// -20%.
							string str = "-" + Mathf.CeilToInt(((1f - (tempDiscountPriceArray[1] / tempMainPriceArray[1])) * 100)) + "%";

							targetCollector.uiText[9].text = 
								targetCollector.uiText[10].text = str;
						}
						else
						{
							targetCollector.uiGameObject[3].SetActive(false);
						}

                        targetCollector.uiGameObject[2].SetActive(true);
					}
					else
					{
                        targetCollector.uiGameObject[2].SetActive(false);
					}

					if (tempDiscountActiveArray[2])
					{
						// The third price has no sale display; only its main value is shown.
						targetCollector.uiText[11].text = string.Format("{0:#,##0}", tempMainPriceArray[2]);
                        targetCollector.uiGameObject[4].SetActive(true);
					}
					else
					{
						targetCollector.uiGameObject[4].SetActive(false);
					}

                    // Label actions
                    switch (tempLabelType)
                    {
                        // A label value not matched by any case leaves both badge images as they
                        // were on the pooled row.
                        case PremiumShop.productLabel.labelType.None:
							targetCollector.uiImage[2].gameObject.SetActive(false);
							targetCollector.uiImage[3].gameObject.SetActive(false);
                            break;
                        case PremiumShop.productLabel.labelType.New:
							targetCollector.uiImage[2].gameObject.SetActive(true);
							targetCollector.uiImage[3].gameObject.SetActive(false);
                            break;
                        case PremiumShop.productLabel.labelType.Hot:
							targetCollector.uiImage[2].gameObject.SetActive(false);
							targetCollector.uiImage[3].gameObject.SetActive(true);
                            break;
                    }

                    // Readjust button/action indexes
                    // Indexes should be reassigned for EVERY creation call, as it will be MAPPED to the listData index.
					targetCollector.uiImage [0].gameObject.SetActive (i == uiProductListData.selectedIndex);
                    // The button carries the product index, which shopListSelect receives as its
                    // boxed value.
                    targetCollector.uiButtonEvent[0].value = i;
                    // Listeners are removed before the current action is added, so a reused row
                    // calls only this list's action.
                    targetCollector.uiButtonEvent[0]._pointerUpEvent.RemoveAllListeners();
                    targetCollector.uiButtonEvent[0]._pointerUpEvent.AddListener(uiProductListData.action);

                    // Activate element
                    targetCollector.gameObject.SetActive(true);

                    // Add active item to list.
                    if (!tempIndexCheck)
                    {
                        // Only rows newly taken from the pool are recorded; a forced refresh of a
                        // shown row keeps its existing entry.
                        uiProductListData.listActive.Add(i, targetCollector);
                    }
                }
            }
            // Check if items are NOT in the list but are active
            else if (uiProductListData.listActive.ContainsKey(i))
            {
                // Return to queue and deactivate item, then remove from active index
                uiProductListData.listActive[i].gameObject.SetActive(false);
                // A row that left the viewport is hidden and pooled, which frees it for rows
                // entering on the other side.
                uiProductListQueue.Enqueue(uiProductListData.listActive[i]);
                uiProductListData.listActive.Remove(i);
            }
        }
    }

    /// <summary>
    /// Marks only rows currently shown; rows that appear later get their marker from the
    /// selectedIndex check made when they are filled.
    /// </summary>
    private void uiProductListSelect(int index)
    {
		foreach (KeyValuePair<int, UIElementCollector> elem in uiProductListData.listActive)
		{
			if (elem.Key == index)
			{
				// Show marker to indicate this item being selected
				elem.Value.uiImage[0].gameObject.SetActive (true);
			} else
			{
				// Hide marker to indicate that it is not being selected
				elem.Value.uiImage[0].gameObject.SetActive (false);
			}
		}
    }

	/// <summary>
	/// Hides the marker on every shown row; rows filled later compare against selectedIndex, which
	/// the caller has already set to -1.
	/// </summary>
	private void uiProductListDeselect()
	{
		foreach (KeyValuePair<int, UIElementCollector> elem in uiProductListData.listActive)
		{
			// Hide marker to indicate that it is not being selected
			elem.Value.uiImage[0].gameObject.SetActive (false);
		}
	}

    #endregion

    #endregion

    #region PUBLIC METHODS

    #region UI SHOP

	/// <summary>
	/// Called when coming into Shop.
	/// </summary>
    public void shopEnter()
    {
		// Only logs a warning; no shop state is set up here.
		Debug.LogWarning ("Enter to Shop");
    }

	/// <summary>
	/// Called when Tab Index is changed.
	/// </summary>
	/// <param name="tabIndex">New Tab Index</param>
    public void shopTabInitialize(int tabIndex)
    {
        // Close selected item
        shopContentHide();

        // Each tab hides the detail panel, loads a product list and rebuilds the list in that
        // tab's scroll area with rows 125 high and 5 apart, scrolled back to the top; tab 3 and
        // any other index only hide the panel.
        if (tabIndex == 0)
        {
            uiProductList_Object = PremiumShop.Currency.products;
            uiProductListInitialize(shopScrollArea[0], shopListSelect, 125, 5, true);
        }
        else if (tabIndex == 1)
        {
            // Tab 1 depends on which screen instance exists: the lobby gets avatar products and
            // the play screen gets booster products; with neither set, the previous list stays.
            if (UILobby.main != null)
            {
                uiProductList_Object = PremiumShop.Avatar.products;
                uiProductListInitialize(shopScrollArea[1], shopListSelect, 125, 5, true);
            }
            else if (UIPlay.main != null)
            {
                uiProductList_Object = PremiumShop.Booster.products;
                uiProductListInitialize(shopScrollArea[1], shopListSelect, 125, 5, true);
            }
        }
        else if (tabIndex == 2)
        {
            uiProductList_Object = PremiumShop.Items.products;
            uiProductListInitialize(shopScrollArea[2], shopListSelect, 125, 5, true);
        }
        else if (tabIndex == 3)
        {
            // Perks
        }
    }

	/// <summary>
	/// Called when leaving the Shop.
	/// </summary>
    public void shopExit()
    {
		Debug.LogWarning ("Exit from Shop");
    }

    /// <summary>
    /// Curve passed each frame to the checkout group control in shopUpdate.
    /// </summary>
    public UnityEngine.AnimationCurve tabGroup_FadeCurve = new AnimationCurve();

    /// <summary>
    /// Booster ID of the selected item, -1 if it is not a booster.
    /// </summary>
    private int isBoosterID = -1;

    private void shopUpdate()
    {
        // Passes the curve, 3.2f and unscaled delta time, so the checkout fade is not affected by
        // Time.timeScale.
        shopCheckoutGroupControl.update(tabGroup_FadeCurve, 3.2f, Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Pressing the selected row again clears the selection, and pressing another row moves it:
    /// with 2 selected, pressing 2 gives -1 and hides the panel, while pressing 4 gives 4 and
    /// refills and shows it.
    /// </summary>
    private void shopListSelect(System.Object value)
    {
        // The value is the boxed int index stored on the row's button event during the list
        // update.
        if (uiProductListData.selectedIndex != (int)value)
        {
            uiProductListData.selectedIndex = (int)value;
        }
        else
        {
            uiProductListData.selectedIndex = -1;
        }

        if (uiProductListData.selectedIndex == -1)
        {
            uiProductListDeselect();
            shopContentHide();
        }
        else
        {
            uiProductListSelect(uiProductListData.selectedIndex);

            shopContentInitialize();
            shopContentShow();
        }
    }

	/// <summary>
	/// Initialize the shop content information
	/// </summary>
    private void shopContentInitialize()
    {
        // Initialize bundle item content
        isBoosterID = -1;

        // Initialize item info
        PremiumShop.product targetProduct = uiProductList_Object[uiProductListData.selectedIndex];
        // Mirrors the row fill in uiProductListUpdate for the detail panel, adds descriptions,
        // picks the checkout method and returns the panel from bundle item view to product view.
        // It indexes uiProductList_Object with selectedIndex, so it must run only while a row is
        // selected.
        PremiumShop.productLabel.labelType tempLabelType = PremiumShop.productLabel.labelType.None;

		bool[] tempDiscountActiveArray = new bool[3];
		float[] tempMainPriceArray = new float[3];
		float[] tempDiscountPriceArray = new float[3];
		// As in the row fill, USD is replaced only by an item's store currency code.
		string currencyText = "USD";

		if (targetProduct.Type == PremiumShop.product.type.Item)
        {
            PremiumShop.item targetData = null;
			
			for (int i = 0; i < PremiumShop.allItem.data.Count; i++)
			{
				if (PremiumShop.allItem.data[i].key == targetProduct.key)
				{
					targetData = PremiumShop.allItem.data[i];
					break;
				}
			}
			
			if (targetData != null)
			{
				// Set main price
				if (StoreManager.storeMetaData.ContainsKey(targetData.key))
				{
					// Store metadata replaces the val[3] price and its currency code replaces USD.
					tempMainPriceArray[0] = System.Convert.ToSingle(StoreManager.storeMetaData[targetData.key].localizedPrice);
					currencyText = StoreManager.storeMetaData[targetData.key].isoCurrencyCode;
				}
				else
				{
					// Hundredths as in the row: 499 shows as 4.99.
					tempMainPriceArray[0] = ((float)targetData.val[3]) * 0.01f;
				}
				tempMainPriceArray[1] = (float)targetData.val[4];
				tempMainPriceArray[2] = (float)targetData.val[5];
				
				// Set sale price
				if (StoreManager.storeMetaData.ContainsKey(targetData.key))
				{
					// If localized price exists, then it should be primarily because of discounts anyway.
					tempDiscountPriceArray[0] = 0;
				}
				else
				{
					tempDiscountPriceArray[0] = ((float)targetData.sale[0]) * 0.01f;
				}
				tempDiscountPriceArray[1] = (float)targetData.sale[1];
				tempDiscountPriceArray[2] = (float)targetData.sale[2];
				
				// Does it contain prices?
				tempDiscountActiveArray[0] = targetData.val[3] > 0;
				
				// Price conditional checks
				if (tempDiscountActiveArray[0])
				{
					tempDiscountActiveArray[1] = tempDiscountActiveArray[2] = false;
				}
				else
				{
					tempDiscountActiveArray[1] = targetData.val[4] > 0;
					tempDiscountActiveArray[2] = targetData.val[5] > 0;
				}

                if (targetData.val[0] == 0)
                {
                    if (targetData.val[1] >= 900000 && targetData.val[1] < 900099)
                    {
                        // Texts
                        if (StoreManager.storeMetaData.ContainsKey(targetData.key))
                        {
                            shopContentTexts[0].text = StoreManager.storeMetaData[targetData.key].localizedTitle.Replace("(Blast Breaker Mobile)", string.Empty).Trim();
                        }
                        else
                        {
                            shopContentTexts[0].text = "Token Package (" + string.Format("{0:#,###}", targetData.val[2]) + ")";
                        }

                        shopContentImages[0].sprite = ClientManager.getItemIcon(targetData.val[1]);

                        // Both currency ranges use a fixed description instead of localized text.
                        shopContentTexts[1].text = "A currency that can be used to buy items in the premium shop.";
                    }
                    else if (targetData.val[1] >= 900100 && targetData.val[1] < 900199)
                    {
                        // Texts
                        shopContentTexts[0].text = "Beru Package (" + string.Format("{0:#,###}", targetData.val[2]) + ")";
						
                        shopContentImages[0].sprite = ClientManager.getItemIcon(targetData.val[1]);

                        shopContentTexts[1].text = "A currency used for paying for things in the world of Ariar.";
                    }
                }
                else if (targetData.val[0] == 1)
                {
                    // Equipment
                    LocalizeManager loc = ClientManager.loadLocalize("ItemEquip");

                    shopContentTexts[0].text = loc.getContent(string.Format("{0:000000}>name", targetData.val[1])).text;

                    // The description uses the same six-digit key with the desc suffix.
                    shopContentTexts[1].text = loc.getContent(string.Format("{0:000000}>desc", targetData.val[1])).text;

                    shopContentImages[0].sprite = ClientManager.getItemIcon(targetData.val[1]);
                }
                else if (targetData.val[0] == 2)
                {
                    // Playable
                    if (targetData.val[1] < 100000)
                    {
                        // Use
                        LocalizeManager loc = ClientManager.loadLocalize("ItemUse");

                        shopContentTexts[0].text = loc.getContent(string.Format("{0:000000}>name", targetData.val[1])).text + " x" + string.Format("{0:#,###}", targetData.val[2]);
                        shopContentTexts[1].text = loc.getContent(string.Format("{0:000000}>desc", targetData.val[1])).text;

                        // Playable items with an id from 100 up to 99999 are recorded as boosters;
                        // shopCheckoutOpen refuses them when the id is already in the character's
                        // booster list.
                        if (targetData.val[1] >= 100)
                        {
                            // Is a booster value, for determining confirmation
                            isBoosterID = targetData.val[1];
                        }
                    }
                    else if (targetData.val[1] < 200000)
                    {
                        // Value
                        LocalizeManager loc = ClientManager.loadLocalize("ItemValue");

                        shopContentTexts[0].text = loc.getContent(string.Format("{0:000000}>name", targetData.val[1])).text  + " x"  + string.Format("{0:#,###}", targetData.val[2]);
                        shopContentTexts[1].text = loc.getContent(string.Format("{0:000000}>desc", targetData.val[1])).text;
                    }

                    // Placed after both id branches, so the icon is set for every playable item,
                    // including ids of 200000 and above.
                    shopContentImages[0].sprite = ClientManager.getItemIcon(targetData.val[1]);
                }

                tempLabelType = targetData.label;

                // Items hide the bundle browse control; bundles show it further down.
                shopBundleObject[1].SetActive(false);
            }
        }
        else
        {
            PremiumShop.bundle targetData = null;
			
			for (int i = 0; i < PremiumShop.allBundle.data.Count; i++)
			{
				if (PremiumShop.allBundle.data[i].key == targetProduct.key)
				{
					targetData = PremiumShop.allBundle.data[i];
					break;
				}
			}
			
			if (targetData != null)
			{
				tempMainPriceArray[0] = ((float)targetData.price[0]) * 0.01f;
				tempMainPriceArray[1] = (float)targetData.price[1];
				tempMainPriceArray[2] = (float)targetData.price[2];
				
				tempDiscountPriceArray[0] = ((float)targetData.sale[0]) * 0.01f;
				tempDiscountPriceArray[1] = (float)targetData.sale[1];
				tempDiscountPriceArray[2] = (float)targetData.sale[2];
				
				tempDiscountActiveArray[0] = targetData.price[0] > 0;
				
				if (tempDiscountActiveArray[0])
				{
					tempDiscountActiveArray[1] = tempDiscountActiveArray[2] = false;
				}
				else
				{
					tempDiscountActiveArray[1] = targetData.price[1] > 0;
					tempDiscountActiveArray[2] = targetData.price[2] > 0;
				}

                // Texts
                shopContentTexts[0].text = targetData.desc[0];
                shopContentTexts[1].text = targetData.desc[1];
				// Same bundle sprite choice as the list rows, driven by UILobby.modeTabs[4].
				shopContentImages [0].sprite = shopContentSprites [UILobby.modeTabs[4] == 2 ? 3 : 2];
				
				tempLabelType = targetData.label;
				
                shopBundleObject[1].SetActive(true);
			}
        }

        if (tempDiscountActiveArray[0])
        {
            // The panel shows only the currency code here, with no PRICE label as the row has.
            shopContentTexts[2].text = currencyText;
            shopContentTexts[3].text = string.Format("{0:#,##0.##}", tempMainPriceArray[0]);

            if (tempDiscountPriceArray[0] > 0)
            {
                shopContentObject[3].SetActive(true);
                shopContentTexts[4].text = string.Format("{0:#,##0.##}", tempDiscountPriceArray[0]);

                // Rounded up as in the rows: main 100 and sale 75 give -25%.
                string str = "-" + Mathf.CeilToInt(((1f - (tempDiscountPriceArray[0] / tempMainPriceArray[0])) * 100)) + "%";

                shopContentTexts[6].text =
                    shopContentTexts[5].text = str;
            }
            else
            {
                shopContentObject[3].SetActive(false);
            }

            shopContentObject[2].SetActive(true);
        }
        else
        {
            shopContentObject[2].SetActive(false);
        }

        if (tempDiscountActiveArray[1])
        {
            // Whole-number format as in the rows.
            shopContentTexts[7].text = string.Format("{0:#,##0}", tempMainPriceArray[1]);

            if (tempDiscountPriceArray[1] > 0)
            {
                shopContentObject[5].SetActive(true);
                shopContentTexts[8].text = string.Format("{0:#,##0}", tempDiscountPriceArray[1]);

                string str = "-" + Mathf.CeilToInt(((1f - (tempDiscountPriceArray[1] / tempMainPriceArray[1])) * 100)) + "%";

                shopContentTexts[9].text =
                    shopContentTexts[10].text = str;
            }
            else
            {
                shopContentObject[5].SetActive(false);
            }

            shopContentObject[4].SetActive(true);
        }
        else
        {
            shopContentObject[4].SetActive(false);
        }

        if (tempDiscountActiveArray[2])
        {
            // The third price shows only its main value; its sale value is not displayed.
            shopContentTexts[11].text = string.Format("{0:#,##0}", tempMainPriceArray[2]);
            shopContentObject[6].SetActive(true);
        }
        else
        {
            shopContentObject[6].SetActive(false);
        }

		// A money price forces method 0. Otherwise the previous method is kept when its price
		// exists: previous 0 moves to 1 if the second price exists and to 2 if not, previous 1
		// moves to 2 only when the second price is missing, and previous 2 moves to 1 only when
		// the third is missing.
		if (tempDiscountActiveArray [0]) 
		{
			shopCheckoutSetMethod (0);
		} 
		else 
		{
			if (shopCheckoutMethod == 0) 
			{
				if (tempDiscountActiveArray[1]) 
				{
					shopCheckoutSetMethod (1);
				} 
				else 
				{
					shopCheckoutSetMethod (2);
				}
			} 
			else if (shopCheckoutMethod == 1) 
			{
				if (!tempDiscountActiveArray [1]) 
				{
					shopCheckoutSetMethod (2);
				}
			} 
			else 
			{
				if (!tempDiscountActiveArray [2]) 
				{
					shopCheckoutSetMethod (1);
				}
			}
		}

        // Label actions
        switch (tempLabelType)
        {
            // As in the rows, an unmatched label leaves both badge objects unchanged.
            case PremiumShop.productLabel.labelType.None:
                shopContentObject[7].gameObject.SetActive(false);
                shopContentObject[8].gameObject.SetActive(false);
                break;
            case PremiumShop.productLabel.labelType.New:
                shopContentObject[7].gameObject.SetActive(true);
                shopContentObject[8].gameObject.SetActive(false);
                break;
            case PremiumShop.productLabel.labelType.Hot:
                shopContentObject[7].gameObject.SetActive(false);
                shopContentObject[8].gameObject.SetActive(true);
                break;
        }

        // Returns to product view, the reverse of what shopBundleContentInitialize sets: bundle
        // item controls hidden and content object 9 shown.
        shopBundleObject[0].SetActive(false);
        shopBundleObject[2].SetActive(false);
        shopBundleObject[3].SetActive(false);
        shopContentObject[9].SetActive(true);
    }

    private void shopContentShow()
    {
        // Object 0 and object 1 are shown in turn, so the two states never overlap.
        shopContentObject[0].SetActive(true);
        shopContentObject[1].SetActive(false);
    }

    private void shopContentHide()
    {
        shopContentObject[0].SetActive(false);
        shopContentObject[1].SetActive(true);
    }

    public void shopBuy()
    {
        // Checkout opens only with a selection and when UILobby.ChkAccountVerifiedUnlockFeature
        // passes for this component.
        if (uiProductListData.selectedIndex != -1 && UILobby.ChkAccountVerifiedUnlockFeature(this))
        {
            shopCheckoutOpen();
        }
    }

    public void shopBundleOpen()
    {
        // Browsing always starts at the bundle's first item.
        shopBundleItemSelectedIndex = 0;
        shopBundleContentInitialize(shopBundleItemSelectedIndex);
    }

    public void shopBundleClose()
    {
        // Closing the bundle browser rebuilds the whole product view for the still-selected
        // product.
        shopContentInitialize();
    }

    /// <summary>
    /// Position in the current bundle's item list, reset by shopBundleOpen and wrapped by
    /// shopBundleContentSelect.
    /// </summary>
    private int shopBundleItemSelectedIndex = 0;
    public void shopBundleContentSelect(int move)
    {
        // The step is added before wrapping: in a 4-item bundle, index 3 plus 1 gives 4 and wraps
        // to 0, and index 0 minus 1 gives -1 and wraps to 3.
        shopBundleItemSelectedIndex += move;

        // Initialize item info
        PremiumShop.product targetProduct = uiProductList_Object[uiProductListData.selectedIndex];

        if (targetProduct.Type == PremiumShop.product.type.Bundle)
        {
            PremiumShop.bundle targetData = null;
            for (int i = 0; i < PremiumShop.allBundle.data.Count; i++)
            {
                if (PremiumShop.allBundle.data[i].key == targetProduct.key)
                {
                    targetData = PremiumShop.allBundle.data[i];
                    break;
                }
            }

            if (shopBundleItemSelectedIndex < 0)
            {
                // Going before the first item wraps to the last.
                shopBundleItemSelectedIndex = targetData.list.Length - 1;
            }
            else if (shopBundleItemSelectedIndex > targetData.list.Length - 1)
            {
                // Any index past the last wraps to the first, so a step of +5 from 0 in a 4-item
                // bundle lands on 0.
                shopBundleItemSelectedIndex = 0;
            }

            shopBundleContentInitialize(shopBundleItemSelectedIndex);
        }
    }

    /// <summary>
    /// Shows one item of the selected bundle in the detail panel's name, description and icon
    /// fields, along with the bundle title and a position such as 2/4. An out-of-range index leaves
    /// those fields unchanged, but the view still switches to bundle item mode.
    /// </summary>
    private void shopBundleContentInitialize(int itemIndex)
    {
        PremiumShop.product targetProduct = uiProductList_Object[uiProductListData.selectedIndex];

        if (targetProduct.Type == PremiumShop.product.type.Bundle)
        {
            PremiumShop.bundle targetData = null;

            for (int i = 0; i < PremiumShop.allBundle.data.Count; i++)
            {
                if (PremiumShop.allBundle.data[i].key == targetProduct.key)
                {
                    targetData = PremiumShop.allBundle.data[i];
                    break;
                }
            }

            if (targetData != null)
            {
                if (targetData.list.Length > itemIndex && itemIndex > -1)
                {
                    shopBundleText[0].text = targetData.desc[0];
                    // Position is one-based: index 1 of a 4-item bundle shows 2/4.
                    shopBundleText[1].text = (itemIndex + 1) + "/" + targetData.list.Length;
                    shopBundleImage[0].sprite = shopContentSprites[UILobby.modeTabs[4] == 2 ? 3 : 2];

                    // A bundle's list holds item keys, each resolved against PremiumShop.allItem.
                    string keyTarget = targetData.list[itemIndex];
                    PremiumShop.item targetItem = null;

                    for (int i = 0; i < PremiumShop.allItem.data.Count; i++)
                    {
                        if (PremiumShop.allItem.data[i].key == keyTarget)
                        {
                            targetItem = PremiumShop.allItem.data[i];
                            break;
                        }
                    }

                    if (targetItem.val[0] == 0)
                    {
                        if (targetItem.val[1] >= 900000 && targetItem.val[1] < 900099)
                        {
                            // Texts
                            shopContentTexts[0].text = "Token Package (" + targetItem.val[2] + ")";

                            shopContentImages[0].sprite = ClientManager.getItemIcon(targetItem.val[1]);

                            shopContentTexts[1].text = "A currency that can be used to buy items in the premium shop.";
                        }
                        else if (targetItem.val[1] >= 900100 && targetItem.val[1] < 900199)
                        {
                            // Texts
                            shopContentTexts[0].text = "Beru Package (" + targetItem.val[2] + ")";
                            shopContentImages[0].sprite = ClientManager.getItemIcon(targetItem.val[1]);
                            shopContentTexts[1].text = "A currency used for paying for things in the world of Ariar.";
                        }
                    }
                    else if (targetItem.val[0] == 1)
                    {
                        // Equipment
                        LocalizeManager loc = ClientManager.loadLocalize("ItemEquip");

                        // Same six-digit localization key scheme as the product view.
                        shopContentTexts[0].text = loc.getContent(string.Format("{0:000000}>name", targetItem.val[1])).text;

                        shopContentTexts[1].text = loc.getContent(string.Format("{0:000000}>desc", targetItem.val[1])).text;

                        shopContentImages[0].sprite = ClientManager.getItemIcon(targetItem.val[1]);
                    }
                    else if (targetItem.val[0] == 2)
                    {
                        // Playable
                        if (targetItem.val[1] < 100000)
                        {
                            // Use
                            LocalizeManager loc = ClientManager.loadLocalize("ItemUse");

                            shopContentTexts[0].text = loc.getContent(string.Format("{0:000000}>name", targetItem.val[1])).text + " x" + targetItem.val[2];
                            shopContentTexts[1].text = loc.getContent(string.Format("{0:000000}>desc", targetItem.val[1])).text;
                        }
                        else if (targetItem.val[1] < 200000)
                        {
                            // Value
                            LocalizeManager loc = ClientManager.loadLocalize("ItemValue");

                            shopContentTexts[0].text = loc.getContent(string.Format("{0:000000}>name", targetItem.val[1])).text + " x" + targetItem.val[2];
                            shopContentTexts[1].text = loc.getContent(string.Format("{0:000000}>desc", targetItem.val[1])).text;
                        }

                        // Set after both id branches, so every playable item in the bundle gets
                        // its icon.
                        shopContentImages[0].sprite = ClientManager.getItemIcon(targetItem.val[1]);
                    }
                }
            }
        }

        // Both label badges are hidden while a bundle item is shown.
        shopContentObject[7].gameObject.SetActive(false);
        shopContentObject[8].gameObject.SetActive(false);

        // Turns on the bundle item controls and hides content object 9 and the browse control, the
        // reverse of the end of shopContentInitialize.
        shopBundleObject[0].SetActive(true);
        shopBundleObject[2].SetActive(true);
        shopBundleObject[3].SetActive(true);
        shopContentObject[9].SetActive(false);

        shopBundleObject[1].SetActive(false);
    }

    #region UI CHECKOUT

    /// <summary>
    /// Fades the checkout canvas group; set up in Start and advanced every frame by shopUpdate.
    /// </summary>
    private CanvasGroupControl shopCheckoutGroupControl = new CanvasGroupControl();
    /// <summary>
    /// Store name, product type and key are captured when checkout opens and sent unchanged by
    /// shopCheckoutConfirm.
    /// </summary>
    private string shopCheckoutStoreName = "currency";
    private PremiumShop.product.type shopCheckoutProductType = PremiumShop.product.type.Item;
    private string shopCheckoutAccessKey = string.Empty;

    /// <summary>
    /// Called when the checkout button is pressed.
    /// </summary>
    public void shopCheckoutOpen()
    {
        // Using extended method for normalized data
        string storeName = "currency";
        // Store name mapping: in the lobby, modeTabs[4] of 1 gives avatar and 2 gives item, with
        // anything else giving currency; on the play screen, shopTabIndex 1 gives booster; all
        // other cases give currency.
        if (UILobby.main != null)
        {
            if (UILobby.modeTabs[4] == 1)
            {
                storeName = "avatar";
            }
            else if (UILobby.modeTabs[4] == 2)
            {
                storeName = "item";
            }
        }
        else if (UIPlay.main != null && UIPlay.main.shopTabIndex == 1)
        {
            storeName = "booster";
        }

        // Name and icon are taken from the detail panel, so they reflect whatever
        // shopContentInitialize or shopBundleContentInitialize last wrote there.
        shopCheckoutOpen(shopContentTexts[0].text, shopContentImages[0].sprite, storeName, uiProductList_Object[uiProductListData.selectedIndex].key, uiProductList_Object[uiProductListData.selectedIndex].Type == PremiumShop.product.type.Bundle);
    }

    /// <summary>
    /// Prices are looked up again by key here, rather than being read from the detail panel.
    /// </summary>
    public void shopCheckoutOpen(string productName, Sprite productIcon, string storeName, string accessKey, bool isBundle)
    {
		shopCheckoutStoreName = storeName;
        // Any non-bundle product is treated as an item.
        shopCheckoutProductType = isBundle ? PremiumShop.product.type.Bundle : PremiumShop.product.type.Item;
        shopCheckoutAccessKey = accessKey;

        float[] mainPrice = new float[3];
        float[] discountPrice = new float[3];

        if (isBundle)
        {
            PremiumShop.bundle targetData = null;

            for (int i = 0; i < PremiumShop.allBundle.data.Count; i++)
            {
                if (PremiumShop.allBundle.data[i].key == shopCheckoutAccessKey)
                {
                    targetData = PremiumShop.allBundle.data[i];
                    break;
                }
            }

            if (targetData != null)
            {
                // Bundle prices use the same hundredths scale for slot 0 as the panel.
                mainPrice[0] = ((float)targetData.price[0]) * 0.01f;
                mainPrice[1] = (float)targetData.price[1];
                mainPrice[2] = (float)targetData.price[2];

                discountPrice[0] = ((float)targetData.sale[0]) * 0.01f;
                discountPrice[1] = (float)targetData.sale[1];
                discountPrice[2] = (float)targetData.sale[2];
            }
        }
        else
        {
            PremiumShop.item targetData = null;

            for (int i = 0; i < PremiumShop.allItem.data.Count; i++)
            {
                if (PremiumShop.allItem.data[i].key == shopCheckoutAccessKey)
                {
                    targetData = PremiumShop.allItem.data[i];
                    break;
                }
            }

            if (targetData != null)
            {
                // Items read their prices from val[3..5] here, without the store metadata override
                // used in the panel.
                mainPrice[0] = ((float)targetData.val[3]) * 0.01f;
                mainPrice[1] = (float)targetData.val[4];
                mainPrice[2] = (float)targetData.val[5];

                discountPrice[0] = ((float)targetData.sale[0]) * 0.01f;
                discountPrice[1] = (float)targetData.sale[1];
                discountPrice[2] = (float)targetData.sale[2];

                // Additional check regarding boosters, since it should not allow a user to purchase already obtained booster
                if (isBoosterID != -1)
                {
                    // isBoosterID comes from the last shopContentInitialize. If that id is already
                    // in boosterList, a notice is shown on the customize or play canvas, whichever
                    // exists, and checkout stops before anything is shown or bought.
                    List<int> boostList = DataManager.characterBattleParameter.boosterList;

                    for (int i = 0; i < boostList.Count; i++)
                    {
                        if (boostList[i] == isBoosterID)
                        {
                            if (UICustomize.main != null)
                            {
                                UINotice.Open(UICustomize.main.canvas, "Notice", "You already have this Booster.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new System.Object[] { null, null, null });
                            }
                            else if (UIPlay.main != null)
                            {
                                UINotice.Open(UIPlay.main.mainCanvas, "Notice", "You already have this Booster.", this, new bool[] { true, false, false }, new string[] { "OK", string.Empty, string.Empty }, new string[] { string.Empty, string.Empty, string.Empty }, new System.Object[] { null, null, null });
                            }

                            // Returns before any checkout text, method or purchase is applied.
                            return;
                        }
                    }
                }
            }
        }

        shopCheckoutText[0].text = productName;

        shopCheckoutImage[0].sprite = productIcon;

        // Method 0 buys at once through StoreManager with the product key and hides both confirm
        // sections without fading in the checkout group.
        if (shopCheckoutMethod == 0)
        {
            shopCheckoutObjects[0].SetActive(false);
            shopCheckoutObjects[1].SetActive(false);

            // Uses market
            StoreManager.main.BuyProductID(shopCheckoutAccessKey);
        }
        else if (shopCheckoutMethod == 1)
        {
            // The sale price is shown when above 0, otherwise the main price: main 500 with sale
            // 400 shows 400, while main 500 with sale 0 shows 500.
            if (discountPrice[shopCheckoutMethod] > 0)
            {
                shopCheckoutText[1].text = discountPrice[shopCheckoutMethod].ToString();
            }
            else
            {
                shopCheckoutText[1].text = mainPrice[shopCheckoutMethod].ToString();
            }

            shopCheckoutObjects[0].SetActive(true);
            shopCheckoutObjects[1].SetActive(false);

            // Fades the confirm panel in; shopCheckoutConfirm or shopCheckoutClose fades it out.
            shopCheckoutGroupControl.toggle(true);
        }
        else if (shopCheckoutMethod == 2)
        {
            if (discountPrice[shopCheckoutMethod] > 0)
            {
                // The third price slot goes to the second checkout text, with the same
                // sale-over-main rule.
                shopCheckoutText[2].text = discountPrice[shopCheckoutMethod].ToString();
            }
            else
            {
                shopCheckoutText[2].text = mainPrice[shopCheckoutMethod].ToString();
            }

            shopCheckoutObjects[0].SetActive(false);
            shopCheckoutObjects[1].SetActive(true);

            shopCheckoutGroupControl.toggle(true);
        }
    }

    /// <summary>
    /// Called when checkout window needs to be hidden.
    /// </summary>
    public void shopCheckoutClose()
    {
        // Only starts the fade-out; the stored checkout parameters stay until the next open.
        shopCheckoutGroupControl.toggle(false);
    }

    /// <summary>
    /// Called when the confirm button is pressed.
    /// </summary>
    public void shopCheckoutConfirm()
    {
        // Sends the store name, the product type as an int, the key and the current method, then
        // closes the panel once this call returns.
        NetworkManager.main.reqShopBuyItem(shopCheckoutStoreName, (int)shopCheckoutProductType, shopCheckoutAccessKey, shopCheckoutMethod);
        shopCheckoutClose();
    }

    /// <summary>
    /// Sets information on the checkout menu for which payment method to use.
    /// </summary>
    /// <param name="method">Method to use</param>
    public void shopCheckoutSetMethod(int method)
    {
        // Methods 0, 1 and 2 each highlight one of shopContentImages 1 to 3; any other value
        // leaves the images as they are but is still stored below.
        if (method == 0)
        {
            shopContentImages[1].gameObject.SetActive(true);
            shopContentImages[2].gameObject.SetActive(false);
            shopContentImages[3].gameObject.SetActive(false);
        }
        else if (method == 1)
        {
            shopContentImages[1].gameObject.SetActive(false);
            shopContentImages[2].gameObject.SetActive(true);
            shopContentImages[3].gameObject.SetActive(false);
        }
        else if (method == 2)
        {
            shopContentImages[1].gameObject.SetActive(false);
            shopContentImages[2].gameObject.SetActive(false);
            shopContentImages[3].gameObject.SetActive(true);
        }

        // Stored last, so shopContentInitialize and shopCheckoutOpen read this value as the
        // previous choice.
        shopCheckoutMethod = method;
    }

    #endregion
    
    #endregion

    #endregion
    
    #region UI PRODUCT LIST

    /// <summary>
    /// UI element collector prefab mainly used for creating pre-assigned UI element holders.
    /// </summary>
    public UIElementCollector uiProductListTemplate;

    #endregion

    #region UI SHOP

    /// <summary>
    /// Static reference for this class.
    /// </summary>
    public static UIShop main;

    /// <summary>
    /// Represents the Genral Shop UI.
    /// </summary>
    public RectTransform nodeShop, nodeCheckout;

    /// <summary>
    /// All share content of the items.
    /// </summary>
    public CanvasGroup shopShareContentGroup;

    /// <summary>
    /// Genral shop content types, index is type of shop.
    /// </summary>
    public CanvasGroup[] shopTabContentGroup;

    /// <summary>
    /// Genral shop scrolling methods, scrolling must be handled seperately.
    /// </summary>
    public UIScrollArea[] shopScrollArea;

    /// <summary>
    /// Product information.
    /// </summary>
    public Text[] shopContentTexts;

    /// <summary>
    /// Product image holders, 0 for product icon, 1 to 3 for the selected checkout method.
    /// </summary>
    public Image[] shopContentImages;

    /// <summary>
    /// Product icon sprites, 2 and 3 for bundle icons.
    /// </summary>
    public Sprite[] shopContentSprites;

    /// <summary>
    /// Product information objects.
    /// </summary>
    public GameObject[] shopContentObject;

    /// <summary>
    /// Bundle information.
    /// </summary>
    public Text[] shopBundleText;

    /// <summary>
    /// Bundle image holders, 0 for bundle item icon (target to select).
    /// </summary>
    public Image[] shopBundleImage;

    /// <summary>
    /// Bundle information objects.
    /// </summary>
    public GameObject[] shopBundleObject;

    /// <summary>
    /// Checkout UI method, 0 for platform specific, 1 for currency, 2 for coins.
    /// </summary>
    public int shopCheckoutMethod = 0;
    public static class ModeCheckout { public const int UsingSapphires = 1; }

    /// <summary>
    /// Group to handle checkout fading.
    /// </summary>
    public CanvasGroup shopCheckoutGroup;

    /// <summary>
    /// Images of the checkout, 0 for product icon.
    /// </summary>
    public Image[] shopCheckoutImage;

    /// <summary>
    /// Text to represent checkout actions price, 0 for item name, 1 for currency price, 2 for coin price.
    /// </summary>
    public Text[] shopCheckoutText;

    /// <summary>
    /// GameObjects of checkout action, 0 for currency, 1 for coin.
    /// </summary>
    public GameObject[] shopCheckoutObjects;

    #endregion
}
