using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text that slides in when it changes: setText shows the new text, which then moves from
/// slideDistance to the right back to its place while fading in.
/// </summary>
public class UIAnimateTextSlide : MonoBehaviour
{
	private const float slideDistance = 40f;
	// Fade speed per second of unscaled time, so the slide runs while the game is paused.
	private const float slideSpeed = 4f;

	private Text text;
	private Vector2 restPosition = Vector2.zero;
	// x = slide progress (0 = just set, 1 = in place), y = target.
	private Vector2 slideFade = Vector2.one;

	private void Awake()
	{
		this.text = base.GetComponent<Text>();
		this.restPosition = this.text.rectTransform.anchoredPosition;
	}

	public void setText(string newText)
	{
		base.GetComponent<Text>().text = newText;
		this.slideFade = new Vector2(0f, 1f);
	}

	private void Update()
	{
		if (this.slideFade.x < this.slideFade.y)
		{
			this.slideFade = MathX.Fade01(this.slideFade, UIAnimateTextSlide.slideSpeed, Time.unscaledDeltaTime);
			float offset = UIAnimateTextSlide.slideDistance * (1f - MathX.SmoothStep(0f, 1f, this.slideFade.x));
			this.text.rectTransform.anchoredPosition = new Vector2(this.restPosition.x + offset, this.restPosition.y);
			Color color = this.text.color;
			color.a = this.slideFade.x;
			this.text.color = color;
		}
	}
}
