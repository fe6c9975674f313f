/*
 * Fixed GUILayout option arrays, created once in static fields, shared by IMGUI drawing code for
 * icons, list rows, shop, store, craft and upgrade entries, filter forms and log panels. Each
 * entry combines pixel sizes with expansion switches.
 */
using UnityEngine;


public class GUILayoutX {
	/// <summary>
	/// readonly only stops the field from being reassigned; replacing an element would change the
	/// layout for every caller.
	/// </summary>
	public static readonly GUILayoutOption[] layoutExpandWidth = { GUILayout.ExpandWidth(true) };
	public static readonly GUILayoutOption[] layoutUnExpandWidth = { GUILayout.ExpandWidth(false) };

	/// <summary>
	/// A fixed 46 by 46 box that grows in neither direction.
	/// </summary>
	public static readonly GUILayoutOption[] layoutFormIcon = { GUILayout.Width(46), GUILayout.ExpandWidth(false), GUILayout.Height(46), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] layoutFormLabel200 = { GUILayout.Width(180), GUILayout.ExpandWidth(false) };
	public static readonly GUILayoutOption[] layoutListH22 = { GUILayout.Height(22), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] layoutListW36 = { GUILayout.Width(46), GUILayout.ExpandWidth(false) };

	/// <summary>
	/// These arrays fix both width and height and turn off expansion, so the control gets exactly
	/// that pixel box; itemSlot at 58 is 12 pixels larger per side than the 46 itemIcon.
	/// </summary>
	public static readonly GUILayoutOption[] itemSlot = { GUILayout.Width(58), GUILayout.Height(58), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] itemIcon = { GUILayout.Width(46), GUILayout.Height(46), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] shopList = { GUILayout.Width(260), GUILayout.Height(58), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] storeList = { GUILayout.Width(350), GUILayout.Height(58), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] craftCategory = { GUILayout.Width(260), GUILayout.Height(26), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] craftList = { GUILayout.Width(240), GUILayout.Height(58), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] upgradeList = { GUILayout.Width(260), GUILayout.Height(58), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] itemRow = { GUILayout.Width(640), GUILayout.Height(52), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };

	/// <summary>
	/// Label width 80 plus form width 185 adds up to 265, the width of filterLabelOpt and
	/// filterFormOpt.
	/// </summary>
	public static readonly GUILayoutOption[] filterLabel_L = { GUILayout.Width(80), GUILayout.Height(26), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] filterForm_R = { GUILayout.Width(185), GUILayout.Height(26), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] filterFormSub = { GUILayout.Width(273), GUILayout.Height(24), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] filterLabelOpt = { GUILayout.Width(265), GUILayout.Height(22), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
	public static readonly GUILayoutOption[] filterFormOpt = { GUILayout.Width(265), GUILayout.Height(26), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };

	/// <summary>
	/// A fixed 275 by 90 box for a log group.
	/// </summary>
	public static readonly GUILayoutOption[] logGroup = { GUILayout.Width(275), GUILayout.Height(90), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false) };
}
