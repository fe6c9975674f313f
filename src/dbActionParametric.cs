using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The action table of one character class, stored as the asset
/// LocalData/Actions/dbAction&lt;class&gt; (e.g. dbAction0100). Each element becomes a
/// DataBaseCharacter.ActionData keyed by its paramKey, so keys must be unique.
/// </summary>
public class dbActionParametric : ScriptableObject
{
	/// <summary>
	/// OverdriveCombo actions give invincibility frames and may consume the overdrive gauge;
	/// XceedCombo actions give invincibility frames.
	/// </summary>
	public enum ComboTypes
	{
		None,
		OverdriveCombo,
		XceedCombo
	}

	/// <summary>
	/// How a combo entry chains: automatically, or as the Xceed follow-up.
	/// </summary>
	public enum ComboStyleTypes
	{
		Auto,
		Xceed
	}

	public List<dbActionElement> actions = new List<dbActionElement>();
}
