/*
 * Describes one timed status effect on a character: its kind, level, timing, localized text and
 * the assets used to show it. The constructor builds the effect prefab path and icon name from the
 * state's integer value written as three digits. It picks a display style through
 * getAbnormalStateEfxStyle, which sorts states by numeric range. Localized text, and the icon with
 * its material, load only when the matching flags are set; otherwise name, description, icon and
 * material stay null.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class AbnormalState {
	/// <summary>
	/// Values are grouped in bands: 1 to 9, 20 to 29, 30 to 39, 40 up to below 100, 101 to 106, 203
	/// to 205 and 303 to 306. getAbnormalStateEfxStyle branches on these bands, so a new value must
	/// fall in the right one.
	/// </summary>
	public enum states {
		None = 0,
		Flashed, Cursed, Burnt, Tangled, Earthlocked, Venomed, Windcutted, Shocked, Frozen, 
		
		//Negative Status
		Frostbitten = 20,
		Injured, Confused, Silenced, Blinded, Slept,
		Frenzy, Petrified, Pierced, Aged, 
		
		Bleeding = 30, Immobile, Stunned, Strained, MoveSlow, Fractured,
		Weaken, DefDown, AtkDown, NoDown,
		
		Float = 40, Heavy, AtkUp, DefUp, RageMode, FocusedDefense,
		Puppeted,
		UnHurt = 99,
		
		AssaultCommand = 101,
		DefensiveCommand = 102,
		Perseverance = 103,
		FinalFortune = 104,
		Bloodlust = 105,
		BladeFlow = 106,
		Aiming = 203,
		ScoutSpecialSkill = 204,
		FocusBurst = 205,
		ElementOverflow = 303,
		FlowSpark = 304,
		MagicalAffinity = 305,
		WitchSpecialSkill = 306
	}
	public enum effectStyles {
		None = 0,
		Emoticon,
		Overhead,
		Aura,
		Onground,
		Onscreen
	}
	public AbnormalState.states state;
	public string name;
	public string description;
	public int level;
	public float startTimeStamp;
	public float endTimeStamp;
	public string effect;
	public effectStyles effectStyle;
	public Texture2D icon;
	public Material material;
	private static Material sourceMaterial;

	public AbnormalState(AbnormalState.states newState, int newLevel, float newEndTimeStamp, bool loadLocalizeData, bool loadIcon) {
		if (loadLocalizeData) {
			// The returned table is indexed by "name" and "description" without checks, so both
			// keys must be present.
			Hashtable abnormalLocalizeData = Client.getAbnormalLocalizeData((int)newState);
			name = abnormalLocalizeData["name"].ToString();
			description = abnormalLocalizeData["description"].ToString();
		}
		state = newState;
		level = newLevel;
		// startTimeStamp is Time.time at construction; endTimeStamp is stored exactly as passed
		// in.
		startTimeStamp = Time.time;
		endTimeStamp = newEndTimeStamp;
		// The state value is padded to three digits, so Burnt (3) gives objEfxAbn_003 and
		// Bloodlust (105) gives objEfxAbn_105.
		effect = "Efx/AbnormalState/Prefabs/objEfxAbn_"+string.Format("{0:000}",(int)newState);
		effectStyle = getAbnormalStateEfxStyle(state);

		if (loadIcon) {
			string bundleElementTab_name = "texIcon_Abn"+string.Format("{0:000}",(int)state);
			icon = AssetBundleLoader.LoadBundle<Texture2D>("bb_ui_ico.unity3d", bundleElementTab_name, "Assets/Bundles/GUI/Icons/Abnormal/" + bundleElementTab_name + ".tga") as Texture2D;
			
			// sourceMaterial is static and loaded once for all instances; each state then gets its
			// own copy, so changes to one state's material do not touch the others.
			if (sourceMaterial == null) {
				sourceMaterial = Resources.Load("GUI/Materials/HUDAbnormal/matHUDAbnormal_SlotTime") as Material;
			}
			material = new Material(sourceMaterial);
		}
	}

	/// <summary>
	/// Checks the value's range first and then the exact state. Every value below 20 gets Onground,
	/// and any value with no matching branch, such as Puppeted (46) or a number outside the enum,
	/// falls through to None.
	/// </summary>
	public static effectStyles getAbnormalStateEfxStyle(AbnormalState.states state) {
		if ((int)state < 20) {
			return effectStyles.Onground;
		} else if ((int)state < 100) {
			if ((int)state < 30) {
				if (state == states.Frostbitten) {
					return effectStyles.Onground;
				} else if (state == states.Injured) {
					return effectStyles.Emoticon;
				} else if (state == states.Confused) {
					return effectStyles.Overhead;
				} else if (state == states.Silenced) {
					return effectStyles.Emoticon;
				} else if (state == states.Blinded) {
					return effectStyles.Onscreen;
				} else if (state == states.Slept) {
					return effectStyles.Emoticon;
				} else if (state == states.Frenzy) {
					return effectStyles.Aura;
				} else if (state == states.Petrified) {
					return effectStyles.Aura;
				} else if (state == states.Pierced) {
					return effectStyles.Aura;
				} else if (state == states.Aged) {
					return effectStyles.Aura;
				}
			} else if ((int)state < 40) {
				if (state == states.Bleeding) {
					return effectStyles.Aura;
				} else if (state == states.Immobile) {
					return effectStyles.Onground;
				} else if (state == states.Stunned) {
					return effectStyles.Overhead;
				} else if (state == states.Strained) {
					return effectStyles.Onground;
				} else if (state == states.MoveSlow) {
					return effectStyles.Onground;
				} else if (state == states.Fractured) {
					return effectStyles.Emoticon;
				} else if (state == states.Weaken) {
					return effectStyles.Emoticon;
				} else if (state == states.DefDown) {
					return effectStyles.Emoticon;
				} else if (state == states.AtkDown) {
					return effectStyles.Emoticon;
				} else if (state == states.NoDown) {
					return effectStyles.Emoticon;
				}
			} else {
				if (state == states.Float) {
					return effectStyles.Emoticon;
				} else if (state == states.Heavy) {
					return effectStyles.Emoticon;
				} else if (state == states.AtkUp) {
					return effectStyles.Emoticon;
				} else if (state == states.DefUp) {
					return effectStyles.Emoticon;
				} else if (state == states.RageMode) {
					return effectStyles.Emoticon;
				} else if (state == states.FocusedDefense) {
					// UnHurt (99) is below 100 but not below 40, so it is matched in this branch.
					return effectStyles.Emoticon;
				} else if (state == states.UnHurt) {
					return effectStyles.Emoticon;
				}
			}
		} else if ((int)state < 200) {
			if (state == states.AssaultCommand) {
				return effectStyles.Aura;
			} else if (state == states.DefensiveCommand) {
				return effectStyles.Aura;
			} else if (state == states.Perseverance) {
				return effectStyles.None;
			} else if (state == states.FinalFortune) {
				return effectStyles.None;
			} else if (state == states.Bloodlust) {
				return effectStyles.None;
			} else if (state == states.BladeFlow) {
				return effectStyles.None;
			}
		} else if ((int)state < 300) {
			if (state == states.Aiming) {
				return effectStyles.None;
			} else if (state == states.ScoutSpecialSkill) {
				return effectStyles.None;
			} else if (state == states.FocusBurst) {
				return effectStyles.Aura;
			}
		} else if ((int)state < 400) {
			if (state == states.ElementOverflow) {
				return effectStyles.None;
			} else if (state == states.FlowSpark) {
				return effectStyles.None;
			} else if (state == states.MagicalAffinity) {
				return effectStyles.None;
			} else if (state == states.WitchSpecialSkill) {
				return effectStyles.None;
			}
		}
		return effectStyles.None;
			
	}
}
