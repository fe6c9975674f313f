/*
 * Builds and steps through one NPC conversation. iniDialog reads a dialog group and picks one of
 * its page lists. It turns each entry into a subDialogs page with text, speaker name, four
 * portrait slots and a voice clip, then parses optional choice and event parameters. nextDialog
 * moves current forward one page at a time and refreshes ActiveDialog, PrevDialog and the endFlag,
 * choiceFlag and eventFlag values. Numbers in the loaded tables are read as boxed doubles and cast
 * to int.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dialog {
	public enum ChoiceType {
		none = 0,
		QuestAvailable = 1, QuestProgress = 2, QuestReward = 3,
		ShopBuying = 4, ShopSelling = 5,
		AddReleaser = 6, AddElement = 7, AddUpgrade = 8,
		ItemExtract = 9, ItemForge = 10,
		Storage = 11, Auction = 12,
		Craft = 20, Mailbox = 21, Stamping = 22, Exchange = 23, Repair = 24, Voucher = 25, PVP = 26,
	}
	public string title;
	public int tilteId;
	public int current;
	public subDialogs[] subDialog;
	public subDialogs ActiveDialog = new subDialogs();
	public subDialogs PrevDialog = new subDialogs();
	private static Dictionary<string, int> wk;
	public string[] Choice ;
	public ChoiceType[] ChoiceIcon ;
	public int[] ChoiceId ;
	public int NpcId;
	public int GroupId;
	public bool endFlag;
	public bool choiceFlag;
	public bool eventFlag;
	public bool[] eventDialog;
	
	public bool isPlayerAutoDialogue;
	public bool isMovable;

	/// <summary>
	/// Matches a bracketed pair of numbers with optional spaces, such as "[ 12 : 3 ]", capturing 12
	/// and 3.
	/// </summary>
	public static System.Text.RegularExpressions.Regex regexObj = new System.Text.RegularExpressions.Regex(@"\[ *([0-9]+) *: *([0-9]+) *\]");
	public Dialog(int nNpcId, int newDialogSetId,  string newDialogSetParameter,  string newEventParameter,  string customParameter,  int ext, bool isPlayerAutoDialogue,bool isMovable) {
		iniDialog(nNpcId, newDialogSetId, newDialogSetParameter, newEventParameter, customParameter, ext, isPlayerAutoDialogue, isMovable);
	}
	
	public class SpriteManage {
		public enum SpritePos	{
			L = 0,
			R = 3
		}
		public int Npc_ID;
		public int Sprite_ID;
		public int Emotion;
		public dbSpriteData Data;
		public int Ext;
		/// <summary>
		/// Emotion is read first: a negative value leaves the slot empty with no sprite data
		/// loaded.
		/// </summary>
		public SpriteManage (Hashtable data) {
			this.Emotion = (int)(double)data["emo"];
			if (Emotion >= 0) {
				// Drops the first three characters of the "npc" value and parses the rest; a
				// negative id means the player, whose type is used instead.
				this.Npc_ID = System.Convert.ToInt32(data["npc"].ToString().Substring(3));
				this.Npc_ID = (this.Npc_ID >= 0) ? this.Npc_ID : (int)Player.type;
				this.Sprite_ID = (int)(double)Client.getNPCData(Npc_ID)["sprite"];

				// Sprite ids below 10000 load from the character set and others from the NPC set,
				// both named with five digits, so 42 gives dbSpriteCha00042.
				if (this.Sprite_ID < 10000) {				
					string bundle = "dbSpriteCha" + string.Format("{0:00000}", this.Sprite_ID);
					this.Data = AssetBundleLoader.LoadBundle<dbSpriteData>("bb_ui_spr.unity3d", bundle, "Assets/Bundles/GUI/Sprites/Cha_Data/" + bundle + ".asset") as dbSpriteData;
				} else {
					string bundle = "dbSpriteNPC" + string.Format("{0:00000}", this.Sprite_ID);
					this.Data = AssetBundleLoader.LoadBundle<dbSpriteData>("bb_ui_spr.unity3d", bundle, "Assets/Bundles/GUI/Sprites/NPC_Data/" + bundle + ".asset") as dbSpriteData;
				}
				if (data == null)	{
					this.Npc_ID = -1;
					this.Emotion = -1;
				}
			} else {
				this.Npc_ID = -1;
				this.Emotion = -1;
				this.Data = null;
			}
			// Ext is assigned in a callback handed to ExMethode.ContainKeyDo with the key "ext";
			// if that callback does not run, Ext keeps 0.
			ExMethode.ContainKeyDo(data, "ext", (Hashtable d, string s) => {
				Ext = (int)(double)d[s];
			});
		}
		public SpriteManage() {
			this.Npc_ID = -1;
			this.Emotion = -1;
			this.Data = null;
		}
	}

	public class subDialogs {
		/// <summary>
		/// Static, so every page shares it; each getScript call overwrites it with that page's
		/// custom text.
		/// </summary>
		private static string[] customText;
		public int activeSprite;
		public string Name;
		public string Script;
		/// <summary>
		/// Indexed by each sprite entry's "pos", so positions must be 0 to 3.
		/// </summary>
		public SpriteManage[] Sprite = new SpriteManage[4];
		public List<int> SpriteUse = new List<int>();
		public AudioClip Sound;
		public bool isSoundEnd;
		private string[] tempSoundData;
		private string tempSData;
		public subDialogs(Hashtable data, string nCustomText, int subDialogId) {

			// Custom text is split on commas, with an empty string passed as null. A "DebugMode"
			// key makes the text field be used directly instead of as a script id.
			Script = getScript(data["text"].ToString(), (nCustomText == string.Empty) ? null : nCustomText.Split(','), data.ContainsKey("DebugMode"));
			
			if (data.ContainsKey("sprite") && data["sprite"] is Hashtable) {
				// The active speaker is the slot named by the "s0" entry's pos, so a sprite table
				// must contain "s0".
				activeSprite = (int)(double)((((data["sprite"] as Hashtable)["s0"]) as Hashtable)["pos"]);
				foreach (DictionaryEntry d in (data["sprite"] as Hashtable)) {
					SpriteUse.Add((int)(double)((d.Value as Hashtable)["pos"]));
					Sprite[(int)(double)((d.Value as Hashtable)["pos"])] = new SpriteManage((data["sprite"] as Hashtable)[d.Key] as Hashtable);
				}
				// Any of the four positions that no entry used gets an empty SpriteManage, so no
				// slot stays null.
				for (int i = 0; i < 4; i++) {
					if (!SpriteUse.Contains(i)) {
						Sprite[i] = new SpriteManage();
					}
				}
			} else {
				for (int i = 0; i < 4; i++) {
					activeSprite = -1;
					Sprite[i] = new SpriteManage();
				}
			}
			// With no active sprite the page shows no name. Otherwise an Ext of 1 on the active
			// sprite selects the NPC's "uk" text over "name".
			if(activeSprite == -1){
				Name = string.Empty;
			}else{
				Name = getName(data["name"].ToString(),Sprite[activeSprite].Ext == 1);
			}
			// A leading "*" sets isSoundEnd and is stripped, so "*a,b" gives candidates a and b
			// with isSoundEnd true.
			if (data["sound"].ToString().StartsWith("*")) {
				isSoundEnd = true;
				tempSoundData = data["sound"].ToString().Split(',');
				tempSoundData[0] = tempSoundData[0].Substring(1);
			}	else	{
				isSoundEnd = false;
				tempSoundData = data["sound"].ToString().Split(',');
			}
			tempSData = tempSoundData[UnityEngine.Random.Range(0, tempSoundData.Length)];
			Sound = Client.getDialogVoice(getNameID(data["name"].ToString()), tempSData);
		}
		public subDialogs() {
			Name = string.Empty;
			Script = string.Empty;
			activeSprite = -1;
			for (int i = 0; i < 4; i++) {
				Sprite[i] = new SpriteManage();
			}
		}
		/// <summary>
		/// Used for choice labels; ReplaceContent returns its input as is, so Script equals
		/// rexData.
		/// </summary>
		public subDialogs(string rexData) {
			Name = string.Empty;
			Script = ReplaceContent(rexData, true);
			activeSprite = -1;
			for (int i = 0; i < 4; i++) {
				Sprite[i] = new SpriteManage();
			}
		}
		string getName(string nameData, bool useUkName) {
			int npc = System.Convert.ToInt32(nameData.Substring(3));
			return (npc>=0)
				? ((useUkName) ? Client.getNPCLocalizeData(npc)["uk"].ToString() : Client.getNPCLocalizeData(npc)["name"].ToString())
				: Player.Name;
		}
		int getNameID(string nameData) {
			return System.Convert.ToInt32 (nameData.Substring(3));
		}
		/// <summary>
		/// Outside debug mode the first character is dropped and the rest is parsed as the script
		/// id passed to the localization lookup.
		/// </summary>
		string getScript(string textData, string[] nCustomText, bool DebugMode) {
			customText = nCustomText;
			return ((DebugMode)
				? ReplaceContent(textData, true)
				: ReplaceContent((Client.getDialogScriptLocalizeData(System.Convert.ToInt32(textData.Substring(1)))), true)				
			);
		}
		string getChoices(string c) {
			return Client.getDialogTitleLocalizeData(System.Convert.ToInt32(c));
		}
		public static string ReplaceContent(string Content, bool assignTag)
		{
			return Content;
		}
		/// <summary>
		/// Indexes Sprite with activeSprite, so it needs a page whose activeSprite is 0 to 3, not
		/// -1.
		/// </summary>
		public int getTalkerID() {
			return Sprite[activeSprite].Npc_ID;
		}
	}
	private bool haveChoice {
		get {
			return ((Choice != null && Choice.Length > 0)) ? true : false;	
		}
	}
	/// <summary>
	/// Maps a one-letter code to a menu icon type; any other string gives none.
	/// </summary>
	public ChoiceType getChoiceType(string s) {
		switch (s) {
		case "Q" : return ChoiceType.QuestAvailable;
		case "P" : return ChoiceType.QuestProgress;
		case "W" : return ChoiceType.QuestReward;
		case "B" : return ChoiceType.ShopBuying;
		case "S" : return ChoiceType.ShopSelling;
		case "R" : return ChoiceType.AddReleaser;
		case "E" : return ChoiceType.AddElement;
		case "A" : return ChoiceType.AddUpgrade;
		case "X" : return ChoiceType.ItemExtract;
		case "G" : return ChoiceType.ItemForge;
		case "T" : return ChoiceType.Storage;
		case "C" : return ChoiceType.Auction;
		case "F" : return ChoiceType.Craft;
		case "M" : return ChoiceType.Mailbox;
		case "I" : return ChoiceType.Stamping;
		case "H" : return ChoiceType.Exchange;
		case "V" : return ChoiceType.PVP;
		case "Z" : return ChoiceType.Repair;
		case "O" : return ChoiceType.Voucher;
		default : return ChoiceType.none;
		}
	}
	subDialogs TempChoiceRex;
	/// <summary>
	/// An ext of -10 selects the "fail" page list and any other negative the "sub" list. Zero or
	/// more selects "sub" plus the number, so ext 2 reads "sub2".
	/// </summary>
	public void iniDialog(int nNpcId, int newDialogSetId, string newDialogSetParameter, string newEventParameter, string customParameter, int ext, bool newPlayerAutoDialogue, bool newMovable) {

		Hashtable dialog = Client.getDialogGroupData(newDialogSetId);
		GroupId = newDialogSetId;
		string[] file;
		if (ext == -10) {
			file = (dialog["fail"] as System.Collections.ArrayList).ToArray(typeof(string)) as string[];
		}	else if (ext < 0) {
			file = (dialog["sub"] as System.Collections.ArrayList).ToArray(typeof(string)) as string[];
		} else {
			file = (dialog["sub" + (ext)] as System.Collections.ArrayList).ToArray(typeof(string)) as string[];	
		}
		subDialog = new subDialogs[file.Length];
		// Custom text is split on "#" into one part per page and applied only when the part count
		// equals the page count; otherwise every page gets none.
		string[] customTextBox = customParameter.Split('#');
		if (customParameter != string.Empty && 
			customTextBox.Length == subDialog.Length) {
			// Each page entry's first character is dropped and the rest is parsed as the dialog
			// id.
			for (int i = 0; i < subDialog.Length; i++) {
				subDialog[i] = new subDialogs(Client.getDialogData(System.Convert.ToInt32(file[i].Substring(1))), customTextBox[i], System.Convert.ToInt32(file[i].Substring(1)));
			}
		} else {
			for (int i = 0; i < subDialog.Length; i++) {
				subDialog[i] = new subDialogs(Client.getDialogData(System.Convert.ToInt32(file[i].Substring(1))), string.Empty, System.Convert.ToInt32(file[i].Substring(1)));
			}
		}

		current = 0;
		ActiveDialog = subDialog[current];
		// A conversation with fewer than two pages is at its end from the start.
		endFlag = (subDialog.Length < 2) ? true : false;
		PrevDialog = null;
		NpcId = nNpcId;

		//プレイヤー自分で会話しているのかを判定する変数
		isPlayerAutoDialogue = newPlayerAutoDialogue;

		isMovable = newMovable;
		if (newDialogSetParameter != string.Empty) {
			Choice = newDialogSetParameter.Split(',');
			ChoiceId = new int[Choice.Length];
			ChoiceIcon = new ChoiceType[Choice.Length];
			for (int i = 0; i < Choice.Length; i++) {
				// Each comma-separated choice is either an id or "id#code", so "15#B" gives id 15
				// with the ShopBuying icon; the label becomes the localized title for the id.
				if (Choice[i].Contains("#")) {
					ChoiceId[i] = System.Convert.ToInt32(Choice[i].Split('#')[0]);
					ChoiceIcon[i] = getChoiceType(Choice[i].Split('#')[1]);
					Choice[i] = Client.getDialogTitleLocalizeData(ChoiceId[i]);
				}	else {
					ChoiceId[i] = System.Convert.ToInt32(Choice[i]);
					ChoiceIcon[i] = ChoiceType.none;
					Choice[i] = Client.getDialogTitleLocalizeData(ChoiceId[i]);
				}
				TempChoiceRex = new subDialogs(Choice[i]);
				Choice[i] = TempChoiceRex.Script;
			}
		} else {
			Choice = null;
			eventDialog = null;
		}
		choiceFlag = (subDialog.Length ==1)?haveChoice:false;
		if (newEventParameter != string.Empty) {
			List<int> temp = new List<int>();
			string[] e = newEventParameter.Split(',');
			for (int i = 0; i < e.Length; i++) {
				temp.Add(System.Convert.ToInt32(e[i]));
			}
			// A page is flagged if its index is listed, so "0,2" over four pages gives true,
			// false, true, false; indices past the last page have no effect.
			eventDialog = new bool[subDialog.Length];
			for (int i = 0; i < eventDialog.Length; i++) {
				eventDialog[i] = (temp.Contains(i)) ? true : false;
			}
		} else {
			eventDialog = new bool[subDialog.Length];
			for (int i = 0; i < eventDialog.Length; i++) {
				eventDialog[i] = false;
			}
		}
		eventFlag = eventDialog[0];
	}
	/// <summary>
	/// With three pages, the first call moves 0 to 1 with endFlag false and the second moves 1 to 2
	/// with endFlag true; later calls stay on page 2. Every branch sets choiceFlag from haveChoice.
	/// </summary>
	public void nextDialog() {
		if (current < subDialog.Length - 2) {
			//next発生中
			current++;
			ActiveDialog = subDialog[current];
			PrevDialog = subDialog[current - 1];
			endFlag = false;
			choiceFlag = haveChoice;
			eventFlag = eventDialog[current];

		} else if (current == subDialog.Length - 2) {
			//チョイスorin/outonlyかもしれないところ
			current++;
			ActiveDialog = subDialog[current];
			PrevDialog = subDialog[current - 1];
			endFlag = true;
			choiceFlag = haveChoice;
			eventFlag = eventDialog[current];
		} else {
			//end発生中
			current++;
			// current is clamped to the last page. With a single page this leaves current at 0,
			// and then there is no previous page.
			current = Mathf.Min(subDialog.Length - 1, current);
			ActiveDialog = subDialog[current];
			PrevDialog = (current > 0) ? subDialog[current - 1] : null;
			endFlag = true;
			choiceFlag = haveChoice;
			eventFlag = eventDialog[current];
		}
	}
}
