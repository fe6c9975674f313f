/*
 * Drags and flings a content RectTransform inside a view from touch input, clamping it to the
 * view's bounds, and shows listed elements only while they overlap the view. A coroutine refreshes
 * the view's world corners about every 0.2 real seconds. Update passes those bounds to the touch
 * tracker and moves the content by the drag delta or by a decaying release velocity. It then
 * reruns the visibility pass and refreshes the optional vertical scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIScrollArea : MonoBehaviour
{
	public RectTransform viewRect;
	public RectTransform contentRect;
	public Scrollbar scrollbar;
	public bool horizontalScroll = true;
	public bool verticalScroll = true;
	/// <summary>
	/// Tracks touches within viewRectWorld; its phase decides between drag, release into a fling,
	/// or neither.
	/// </summary>
	private InputTouchTracker scrollInputTracker = new InputTouchTracker(0);
	/// <summary>
	/// True while a fling coasts after release; a new touch start or drag cancels it.
	/// </summary>
	private bool scrollInput_Blending = false;
	private Vector2 scrollInput_Velocity = Vector2.zero;
	private Vector2 scrollInput_Damping = Vector2.zero;
	private Vector2 rectPosition = Vector2.zero;
	private Vector3[] viewRectWorldCorner = new Vector3[4];
	private Rect viewRectWorld = new Rect(0f, 0f, 1f, 1f);
	private Vector3[] elementWorldCorners = new Vector3[4];
	public RectTransform[] elementRects = new RectTransform[0];
	private float updateTimeFlag = 0f;

	private void OnEnable()
	{
		// Stops any loop left over from an earlier enable, so only one refresh loop runs.
		StopAllCoroutines();
		StartCoroutine(updateWorldCorner());
	}

	private void OnDisable()
	{
		scrollInput_Blending = false;
	}

	private IEnumerator updateWorldCorner()
	{
		while (true)
		{
			viewRect.GetWorldCorners(viewRectWorldCorner);
			viewRectWorld.x = viewRectWorldCorner[0].x;
			viewRectWorld.y = viewRectWorldCorner[0].y;
			viewRectWorld.width = viewRectWorldCorner[2].x - viewRectWorldCorner[0].x;
			viewRectWorld.height = viewRectWorldCorner[1].y - viewRectWorldCorner[0].y;
			checkElementRect();

			// Uses real time, so refreshes continue even when the time scale is zero.
			updateTimeFlag = Time.realtimeSinceStartup + 0.2f;
			while (Time.realtimeSinceStartup < updateTimeFlag)
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	private void Update()
	{
		// Nothing moves while UIX.groupNotice is enabled, including the fling and the scrollbar
		// refresh.
		if (!UIX.groupNotice.enabled)
		{
			scrollInputTracker.Update(viewRectWorld);
			if (scrollInputTracker.phase == InputTouchTracker.Phase.Start)
			{
				scrollInput_Blending = false;
			}
			else if (scrollInputTracker.phase == InputTouchTracker.Phase.Move)
			{
				if (horizontalScroll)
				{
					// Scales screen pixels to a 1280-wide reference, so at 2560 pixels wide a
					// 10-pixel drag moves the content 5 units.
					rectPosition.x = contentRect.anchoredPosition.x + (scrollInputTracker.deltaPosition.x * (1280f / Screen.width));
					// Keeps x in [-(content width − view width), 0]: with content 1000 and view
					// 400 that is [-600, 0], and narrower content pins x at 0.
					rectPosition.x = Mathf.Clamp(rectPosition.x, -Mathf.Clamp(contentRect.sizeDelta.x - viewRect.sizeDelta.x, 0f, float.PositiveInfinity), 0f);
				}
				else
				{
					rectPosition.x = 0f;
				}
				if (verticalScroll)
				{
					rectPosition.y = contentRect.anchoredPosition.y + (scrollInputTracker.deltaPosition.y * (720f / Screen.height));
					rectPosition.y = Mathf.Clamp(rectPosition.y, 0f, Mathf.Clamp(contentRect.sizeDelta.y - viewRect.sizeDelta.y, 0f, float.PositiveInfinity));
				}
				else
				{
					rectPosition.y = 0f;

				}
				contentRect.anchoredPosition = rectPosition;
				scrollInput_Blending = false;
				checkElementRect();
			}
			else if (scrollInputTracker.phase == InputTouchTracker.Phase.End)
			{
				if (horizontalScroll)
				{
					scrollInput_Velocity.x = scrollInputTracker.posVelocity.x;
					scrollInput_Damping.x = scrollInput_Velocity.x;
				}
				else
				{
					scrollInput_Velocity.x = 0f;
					scrollInput_Damping.x = 0f;
				}
				if (verticalScroll)
				{
					scrollInput_Velocity.y = scrollInputTracker.posVelocity.y;
					scrollInput_Damping.y = scrollInput_Velocity.y;
				}
				else
				{
					scrollInput_Velocity.y = 0f;
					scrollInput_Damping.y = 0f;
				}
				scrollInput_Blending = true;
				checkElementRect();
			}
			if (scrollInput_Blending)
			{
				if (horizontalScroll)
				{
					rectPosition.x = contentRect.anchoredPosition.x + (scrollInput_Velocity.x * Time.unscaledDeltaTime);
					rectPosition.x = Mathf.Clamp(rectPosition.x, -Mathf.Clamp(contentRect.sizeDelta.x - viewRect.sizeDelta.x, 0f, float.PositiveInfinity), 0f);
					// The decay factor is (d−1)/d. At 60 fps d≈13.3, so velocity keeps about 92.5%
					// each frame; at 800 fps or faster d is 1 and the fling stops at once.
					float d = Mathf.Max(1f, 800f * Time.unscaledDeltaTime);
					scrollInput_Velocity.x = scrollInput_Velocity.x * (d - 1f) / d;
				}
				if (verticalScroll)
				{
					rectPosition.y = contentRect.anchoredPosition.y + (scrollInput_Velocity.y * Time.unscaledDeltaTime);
					rectPosition.y = Mathf.Clamp(rectPosition.y, 0f, Mathf.Clamp(contentRect.sizeDelta.y - viewRect.sizeDelta.y, 0f, float.PositiveInfinity));
					float d = Mathf.Max(1f, 800f * Time.unscaledDeltaTime);
					scrollInput_Velocity.y = scrollInput_Velocity.y * (d - 1f) / d;
				}
				contentRect.anchoredPosition = rectPosition;
				if (Mathf.Abs(scrollInput_Velocity.x) < 0.01f && Mathf.Abs(scrollInput_Velocity.y) < 0.01f)
				{
					scrollInput_Blending = false;
				}
				checkElementRect();
			}
			updateScrollbar();
		}
	}

	public void updateScrollbar()
	{
		if (scrollbar != null)
		{
			// Only the vertical axis drives the scrollbar, and it is hidden when the content fits
			// the view.
			if (contentRect.sizeDelta.y <= viewRect.sizeDelta.y)
			{
				if (scrollbar.gameObject.activeSelf)
				{
					scrollbar.gameObject.SetActive(false);
				}
			}
			else
			{
				scrollbar.size = Mathf.Clamp01(viewRect.sizeDelta.y / contentRect.sizeDelta.y);
				// With view 400, content 1000 and y 300, size is 0.4 and value 0.5.
				scrollbar.value = Mathf.Clamp01(contentRect.anchoredPosition.y / (contentRect.sizeDelta.y - viewRect.sizeDelta.y));
				if (!scrollbar.gameObject.activeSelf)
				{
					scrollbar.gameObject.SetActive(true);
				}
			}
		}
	}

	private void checkElementRect()
	{
		int m;
		for (m = 0; m < elementRects.Length; m++)
		{
			elementRects[m].GetWorldCorners(elementWorldCorners);
			if (elementRects[m].gameObject.activeSelf)
			{
				// Corners run bottom-left, top-left, top-right, bottom-right. An active element is
				// hidden only when it lies wholly beyond one side of the view.
				if (elementWorldCorners[0].x > viewRectWorldCorner[3].x || elementWorldCorners[3].x < viewRectWorldCorner[0].x || elementWorldCorners[0].y > viewRectWorldCorner[1].y || elementWorldCorners[1].y < viewRectWorldCorner[0].y)
				{
					elementRects[m].gameObject.SetActive(false);
				}
			}
			else if (elementWorldCorners[0].x <= viewRectWorldCorner[3].x && elementWorldCorners[3].x >= viewRectWorldCorner[0].x && elementWorldCorners[0].y <= viewRectWorldCorner[1].y && elementWorldCorners[1].y >= viewRectWorldCorner[0].y)
			{
				// An inactive element is shown again once it overlaps the view, and edges that
				// merely touch count as overlapping.
				elementRects[m].gameObject.SetActive(true);
			}
		}
	}
}
