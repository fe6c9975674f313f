using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A list row's touch area. Releasing the pointer on it raises _pointerUpEvent with value (the
/// row's index, set by the list code). The area's own graphic flashes animateColorStart while
/// pressed and fades to animateColorEnd after the release.
/// </summary>
public class UIButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[Serializable]
	public class PointerEvent : UnityEvent<object>
	{
	}

	// Seconds of the fade after a release; unscaled, so it runs while the game is paused.
	private const float animateDuration = 0.25f;

	public PointerEvent _pointerUpEvent = new PointerEvent();
	public object value;
	public Color animateColorStart = new Color(1f, 1f, 1f, 0.5f);
	public Color animateColorEnd = new Color(1f, 1f, 1f, 0f);

	private Graphic animateGraphic;
	private bool animating = false;
	private float animateBlend = 0f;

	private void Awake()
	{
		this.animateGraphic = base.GetComponent<Graphic>();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		this.animating = false;
		this.animateGraphic.color = this.animateColorStart;
	}

	/// <summary>
	/// Listeners run in the order they were added.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		this.animating = true;
		this.animateBlend = 0f;
		this._pointerUpEvent.Invoke(this.value);
	}

	private void Update()
	{
		if (this.animating)
		{
			this.animateBlend = Mathf.Clamp01(this.animateBlend + Time.unscaledDeltaTime / UIButtonEvent.animateDuration);
			this.animateGraphic.color = ColorX.Lerp(this.animateColorStart, this.animateColorEnd, this.animateBlend);
			if (this.animateBlend >= 1f)
			{
				this.animating = false;
			}
		}
	}
}
