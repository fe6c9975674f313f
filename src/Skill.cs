/*
 * Builds a skill record from a server table and a localized table. The constructor unboxes the
 * numeric fields and works out the type, the isXceed flag, the icon, the level ratio and the
 * display texts once; after that the getters only return stored values. The static helpers
 * classify an id by its last two digits and load an icon, falling back to a default icon chosen by
 * type.
 */
using UnityEngine;
using System.Collections;

public class Skill {
	/// <summary>
	/// Passive is 0 and Active is 1; checkType never returns None.
	/// </summary>
	public enum types {None = -1, Passive, Active};
	/// <summary>
	/// Allie is set to 2, so Enemy is 3.
	/// </summary>
	public enum targetTypes {None = -1, Allie = 2, Enemy};

	// Data
	private int version;
	private int id;
	private Texture2D icon;
	private Skill.types type;
	private string name;
	private bool unlocked;
	private int level = 1;
	private int levelMax = 1;
	/// <summary>
	/// The display texts are built once in the constructor so that GUI code can reuse them; until
	/// then they are GUIContent.none.
	/// </summary>
	private GUIContent levelContent = GUIContent.none;
	private float levelRate;
	private int lxpCurrent;
	private int lxpNext;
	private GUIContent lxpNextContent = GUIContent.none;
	private int cooldown;
	private int consumeHP;
	private int consumeGauge;
	private GUIContent consumeGauge_Content = GUIContent.none;
	private int consumeHPPerSec;
	private int consumeGaugePerSec;
	/// <summary>
	/// These arrays start empty rather than null, and stay empty when their server key is absent.
	/// </summary>
	private int[] descParam = new int[0];
	private int[] nextLevelParam = new int[0];
	private int[] maxLevelParam = new int[0];
	private bool isXceed;
	
	/// <summary>
	/// Constructor
	/// </summary>
	public Skill (int newId, Hashtable newServerData, Hashtable newLocalizeData, int newVersion) {
		version = newVersion;
		id = newId;
		type = checkType(newId);
		// True only for ids whose last two digits are 80 to 99, e.g. 10085 gives 85 > 79 and
		// Active, so true, while 10079 gives false.
		isXceed = ((id % 100) > 79 && type == Skill.types.Active);
		icon = findIcon(newId, type);
		name = newLocalizeData["name"].ToString();
		
		// n1
		Hashtable n1 = newServerData["n1"] as Hashtable;
		// Each server number must arrive boxed as a double; it is unboxed and then truncated to
		// int, and a value boxed as any other type throws InvalidCastException.
		level = (int)((double)n1["lv"]);
		levelMax = (int)((double)n1["max"]);
		// Float division keeps the fraction, so level 3 of max 10 gives 0.3 and the text Level:
		// 3/10.
		levelRate = (float)level/(float)levelMax;
		levelContent = new GUIContent("Level: "+level+"/"+levelMax);
		lxpCurrent = (int)((double)n1["lxpc"]);
		lxpNext = (int)((double)n1["lxpn"]);
		// Groups thousands, e.g. 12345 becomes 12,345 in a culture that separates with commas.
		lxpNextContent = new GUIContent (string.Format("{0:#,##0}", lxpNext));
		cooldown = (int)((double)n1["cd"]);
		consumeHP = (int)((double)n1["c1"]);
		consumeGauge = (int)((double)n1["c2"]);
		consumeGauge_Content = new GUIContent ("GP: "+consumeGauge);
		consumeHPPerSec = (int)((double)n1["c3"]);
		consumeGaugePerSec = (int)((double)n1["c4"]);
		if (n1.ContainsKey("unlk")) {
			// Any stored value other than 1 marks the skill as locked.
			unlocked = ((int)((double)n1["unlk"]) == 1);
		} else {
			// If unlk key does not exist, it has to be unlocked before.
			unlocked = true;
		}
		
		// n2 = desc param
		if (newServerData.ContainsKey("n2")) {
			// Elements are unboxed in order, and an empty list gives an empty array.
			ArrayList n2 = newServerData["n2"] as ArrayList;
			descParam = new int[n2.Count];
			for (int i = 0; i < n2.Count; i++) {
				descParam[i] = (int)((double)n2[i]);	
			}
		}
	
		// n3 = next level param
		if (newServerData.ContainsKey("n3")) {
			ArrayList n3 = newServerData["n3"] as ArrayList;
			nextLevelParam = new int[n3.Count];
			for (int i = 0; i < n3.Count; i++) {
				nextLevelParam[i] = (int)((double)n3[i]);	
			}
		}	
		
		// n4 = max level param
		if (newServerData.ContainsKey("n4")) {
			ArrayList n4 = newServerData["n4"] as ArrayList;
			maxLevelParam = new int[n4.Count];
			for (int i = 0; i < n4.Count; i++) {
				maxLevelParam[i] = (int)((double)n4[i]);	
			}
		}
	}
	
	public int getVersion() {
		return version;
	}
	
	public int getId() {
		return id;
	}
	
	public Texture2D getIcon() {
		return icon;
	}
	
	public Skill.types getType() {
		return type;
	}
	
	public string getName() {
		return name;
	}
		
	public bool getUnlocked() {
		return unlocked;
	}
	
	public int getLevel() {
		return level;
	}
	
	public int getLevelMax() {
		return levelMax;
	}

	public GUIContent getLevelContent() {
		return levelContent;
	}
	
	public float getLevelRate() {
		return levelRate;
	}
	
	public int getLXPCurrent() {
		return lxpCurrent;
	}
	
	public int getLXPNext() {
		return lxpNext;
	}
	
	public GUIContent getLXPNext_Content() {
		return lxpNextContent;
	}
	
	public int getCooldown() {
		return cooldown;
	}
	
	public int getConsumeHP() {
		return consumeHP;
	}
	
	public int getConsumeGauge() {
		return consumeGauge;
	}
	
	public GUIContent getConsumeGauge_Content() {
		return consumeGauge_Content;
	}
	
	public int getConsumeHPPerSec() {
		return consumeHPPerSec;
	}
	
	public int getConsumeGaugePerSec() {
		return consumeGaugePerSec;
	}
	
	/// <summary>
	/// Returns the stored array itself, so a caller that changes it changes this skill.
	/// </summary>
	public int[] getDescParam() {
		return descParam;	
	}
	
	public int[] getNextLevelParam() {
		return nextLevelParam;	
	}
	
	public int[] getMaxLevelParam() {
		return maxLevelParam;	
	}
	
	public bool getIsXceed() {
		return isXceed;
	}
	
	// Find icon of skill
	public static Texture2D findIcon (int id, Skill.types nType) {
		// Pads the id to six digits and uses the first four as the folder, so 10085 becomes 010085
		// in folder 0100.
		string convertId = string.Format("{0:000000}", id);
		Texture2D tex = AssetBundleLoader.LoadBundle<Texture2D>("bb_ui_ico.unity3d", "texIcon_Skill"+convertId, "Assets/Bundles/GUI/Icons/Skills/"+convertId.Substring(0, 4)+"/texIcon_Skill"+convertId+".tga") as Texture2D;	
		// When the per-skill load gives null, the default icon named by the type is loaded
		// instead, e.g. texIcon_SkillActive.
		if (tex == null) {
			tex = AssetBundleLoader.LoadBundle<Texture2D>("bb_ui_ico.unity3d", "texIcon_Skill"+nType.ToString(), "Assets/Bundles/GUI/Icons/Skills/Default/texIcon_Skill"+nType.ToString()+".tga") as Texture2D; 	
		}
		return tex;
	}

	// Check Skill Type by ID
	public static Skill.types checkType (int skillId) {
		// Only the last two digits matter: 0 to 39 is Passive and 40 to 99 is Active; a negative
		// id gives a negative remainder, so it is Passive.
		return (((skillId % 100) < 40) ? Skill.types.Passive : Skill.types.Active);
	}
	
	// Check whether the skill is a class special skill
	public static bool IsClassSpecialSkill (int skillId) {
		return (skillId == 10079 || skillId == 20079 || skillId == 30079);
	}
}
