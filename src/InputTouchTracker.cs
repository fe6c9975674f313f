using UnityEngine;

/// <summary>
/// Follows one touch (by its index in the device's touch list) from the frame it lands to the frame
/// it lifts. Update is called once per frame; phase then tells what happened this frame, and the
/// movement fields hold this frame's drag. With no touch it stays at Phase.None.
/// </summary>
public class InputTouchTracker
{
	public enum Phase
	{
		None,
		Start,
		Move,
		End
	}

	public Phase phase = Phase.None;
	// Screen pixels moved this frame.
	public Vector2 deltaPosition = Vector2.zero;
	// Screen pixels per second of the last move; kept on End as the release speed.
	public Vector2 posVelocity = Vector2.zero;
	// This frame's move as a fraction of the screen's width and height.
	public Vector2 screenVelocity = Vector2.zero;

	private int touchIndex;
	private bool tracking = false;
	private Vector2 lastPosition = Vector2.zero;

	public InputTouchTracker(int touchIndex)
	{
		this.touchIndex = touchIndex;
	}

	/// <summary>
	/// Tracks a touch that lands anywhere on the screen.
	/// </summary>
	public void Update()
	{
		this.track(false, new Rect(0f, 0f, 0f, 0f));
	}

	/// <summary>
	/// Tracks a touch that lands inside screenArea (screen pixels); once tracked it is followed
	/// outside the area too.
	/// </summary>
	public void Update(Rect screenArea)
	{
		this.track(true, screenArea);
	}

	private void track(bool useArea, Rect screenArea)
	{
		this.deltaPosition = Vector2.zero;
		this.screenVelocity = Vector2.zero;

		bool touchDown = false;
		Touch touch = new Touch();
		if (Input.touchCount > this.touchIndex)
		{
			touch = Input.GetTouch(this.touchIndex);
			touchDown = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
		}

		if (!this.tracking)
		{
			if (touchDown && touch.phase == TouchPhase.Began && (!useArea || screenArea.Contains(touch.position)))
			{
				this.tracking = true;
				this.phase = Phase.Start;
				this.lastPosition = touch.position;
				this.posVelocity = Vector2.zero;
			}
			else
			{
				this.phase = Phase.None;
			}
		}
		else if (touchDown)
		{
			this.phase = Phase.Move;
			this.deltaPosition = new Vector2(touch.position.x - this.lastPosition.x, touch.position.y - this.lastPosition.y);
			this.lastPosition = touch.position;
			if (Time.unscaledDeltaTime > 0f)
			{
				this.posVelocity = this.deltaPosition * (1f / Time.unscaledDeltaTime);
			}
			this.screenVelocity = new Vector2(this.deltaPosition.x / Screen.width, this.deltaPosition.y / Screen.height);
		}
		else
		{
			this.tracking = false;
			this.phase = Phase.End;
		}
	}
}
