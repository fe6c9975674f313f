/*
 * Guide asset with a label and text paragraphs, each of which places its content in a rectangle
 * with a text anchor.
 */
using UnityEngine;
using System.Collections.Generic;

public class dbPlayerGuide : ScriptableObject {
	public bool loadImgByLocalize = false;
	public string label = string.Empty;
	public List<dbTextParagraph> textParagraphs = new List<dbTextParagraph>();
}

[System.Serializable]
public class dbTextParagraph{
	public Rect textRect = new Rect(0, 0, 1, 1);
	public TextAnchor textAnchor = TextAnchor.MiddleLeft;
	[HideInInspector]
	public GUIContent content = GUIContent.none;
}
