/*
 * A holder for references to a row's UI parts, filled in the Inspector; the list code above pools
 * and reuses these rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIElementCollector : MonoBehaviour
{
	public RectTransform uiRectTransform;
	public Text[] uiText = new Text[0];
	public Image[] uiImage = new Image[0];
	public RawImage[] uiRawImage = new RawImage[0];
	public GameObject[] uiGameObject = new GameObject[0];
	public RectTransform[] uiRects = new RectTransform[0];
	public UIButtonEvent[] uiButtonEvent = new UIButtonEvent[0];

}
