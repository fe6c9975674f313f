using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's state store: the signed-in account, the units the lobby shows, the guest save, the
/// user settings, the streamed asset bundles (DataManager.Asset.cs) and the state of the battle in
/// progress (DataManager.Battle.cs). The state is static; the one instance lives on the persistent
/// process manager object and runs the bundle downloads.
/// </summary>
public partial class DataManager : MonoBehaviour
{
	public static DataManager main;

	// Files under Application.persistentDataPath.
	private const string deviceIDFileName = "DeviceID.txt";
	private const string guestDataFileName = "GuestData.json";
	private const string userConfigFileName = "UserConfig.json";

	/// <summary>
	/// A stamina point comes back every 5 minutes, counted from the character's stt.
	/// </summary>
	private const long staminaRecoverySeconds = 300L;

	public static DataStateAccount dataAccount = new DataStateAccount();
	/// <summary>
	/// Other players' units from the /Lobby reply; guests and mercenaries are picked from them.
	/// </summary>
	public static List<DataStateUnit> unitData = new List<DataStateUnit>();
	public static List<DataStateUnit> unitData_Friend = new List<DataStateUnit>();
	public static List<DataStateUnit> unitData_Guild = new List<DataStateUnit>();
	public static bool unitDataSent;

	/// <summary>
	/// One slot per lobby guest spawn point; a slot without a guest stays null.
	/// </summary>
	public static DataStateCharacter[] guestList = new DataStateCharacter[0];
	private const int guestListSize = 15;
	/// <summary>
	/// Never holds null. At most 10, the number of mercenary avatar textures the lobby keeps.
	/// </summary>
	public static DataStateCharacter[] mercenaryList = new DataStateCharacter[0];
	private const int mercenaryListSize = 10;
	public static DataStateCharacter mercenary;
	public static bool mercenaryEnabled;

	public static int questUnlockCost;
	public static List<DataManager.QuestCompleteNotice> questCompleteNotices = new List<DataManager.QuestCompleteNotice>();
	public static DataManager.RankSoloData rankSoloData = new DataManager.RankSoloData();
	public static DataManager.RankGuildData rankGuildData = new DataManager.RankGuildData();

	private string deviceID;

	private void Awake()
	{
		DataManager.main = this;
	}

	/// <summary>
	/// Made once for this device and kept in a file, so every later run sends the same id.
	/// </summary>
	public string getDeviceID()
	{
		if (this.deviceID == null)
		{
			string path = DataManager.getPersistentFilePath(DataManager.deviceIDFileName);
			if (File.Exists(path))
			{
				this.deviceID = File.ReadAllText(path).Trim();
			}
			else
			{
				this.deviceID = Guid.NewGuid().ToString("N");
				File.WriteAllText(path, this.deviceID);
			}
		}
		return this.deviceID;
	}

	private static string getPersistentFilePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	#region Account and units
	/// <summary>
	/// The account JSON the server sends at login or transfer replaces the account held here.
	/// </summary>
	public static void recAccountData(string json)
	{
		DataManager.dataAccount = JsonUtility.FromJson<DataStateAccount>(json);
	}

	/// <summary>
	/// Loads the data records of every item the account holds, so the inventory lists can read
	/// them at once. Records already cached are not loaded again.
	/// </summary>
	public static void dataAccountPreloadItemDataBase()
	{
		for (int i = 0; i < DataManager.dataAccount.dataItemUsable.Count; i++)
		{
			DataBase.AccessData<DataBaseItemUsable>(DataManager.dataAccount.dataItemUsable[i].id);
		}
		for (int i = 0; i < DataManager.dataAccount.dataItemEquipment.Count; i++)
		{
			DataBase.AccessData<DataBaseItemEquipment>(DataManager.dataAccount.dataItemEquipment[i].id);
		}
	}

	/// <summary>
	/// Marks every character of the lobby units with its owner (markID) and slot (markIndex), the
	/// keys the lobby uses to find a guest's unit. A /Lobby request that never answered leaves an
	/// empty list.
	/// </summary>
	public static void unitInitializeData()
	{
		if (DataManager.unitData == null)
		{
			DataManager.unitData = new List<DataStateUnit>();
		}
		for (int i = 0; i < DataManager.unitData.Count; i++)
		{
			DataStateUnit unit = DataManager.unitData[i];
			for (int j = 0; j < unit.dataCharacters.Count; j++)
			{
				unit.dataCharacters[j].markID = unit.uniqueID;
				unit.dataCharacters[j].markIndex = j;
			}
		}
	}

	/// <summary>
	/// The character a lobby unit shows: the one it plays, else its first active one; null when it
	/// has none.
	/// </summary>
	private static DataStateCharacter getUnitCharacter(DataStateUnit unit)
	{
		DataStateCharacter character = unit.getCurrentCharacter();
		if (character == null)
		{
			character = unit.dataCharacters.Find(delegate(DataStateCharacter c)
			{
				return c.State == DataStateCharacter.States.Active;
			});
		}
		return character;
	}

	/// <summary>
	/// Other players' units (never this account) fill the lobby guest slots in order, one character
	/// each, since a guest is keyed by its unit.
	/// </summary>
	public static void createGuestList()
	{
		DataManager.guestList = new DataStateCharacter[DataManager.guestListSize];
		DataManager.getOtherUnitCharacters(DataManager.guestListSize).CopyTo(DataManager.guestList, 0);
	}

	/// <summary>
	/// The mercenaries offered before a battle: one character of each other player's unit.
	/// </summary>
	public static void createMercenaryList()
	{
		DataManager.mercenaryList = DataManager.getOtherUnitCharacters(DataManager.mercenaryListSize).ToArray();
	}

	/// <summary>
	/// One character of each unit not this account's, in unitData order, at most <paramref name="max"/>.
	/// </summary>
	private static List<DataStateCharacter> getOtherUnitCharacters(int max)
	{
		List<DataStateCharacter> list = new List<DataStateCharacter>();
		for (int i = 0; i < DataManager.unitData.Count && list.Count < max; i++)
		{
			if (DataManager.unitData[i].uniqueID == DataManager.dataAccount.uniqueID)
			{
				continue;
			}
			DataStateCharacter character = DataManager.getUnitCharacter(DataManager.unitData[i]);
			if (character != null)
			{
				list.Add(character);
			}
		}
		return list;
	}
	#endregion

	#region Guest account
	/// <summary>
	/// Loads the guest account saved on this device, or makes a new one with empty character slots
	/// and saves it, then completes the login as the server replies do for a verified account.
	/// </summary>
	public static void LoadGuestData()
	{
		if (DataManager.CheckGuestDataAvailable())
		{
			DataManager.dataAccount = JsonUtility.FromJson<DataStateAccount>(DataManager.GetGuestDataJSON());
		}
		else
		{
			DataStateAccount account = new DataStateAccount();
			account.accountType = DataStateAccount.AccountTypes.Guest;
			// Each slot gets its own copy of the empty template.
			for (int i = 0; i < account.chaSlotTotal; i++)
			{
				account.dataCharacters.Add(ConfigCharacter.GetData().defaultEmpty);
			}
			DataManager.dataAccount = account;
			DataManager.SaveGuestData();
		}
		// The simulation scene loads a guest without the login screen.
		if (UIInitialize.main != null)
		{
			UIInitialize.main.loginAuthenticationComplete();
		}
	}

	public static void SaveGuestData()
	{
		File.WriteAllText(DataManager.getPersistentFilePath(DataManager.guestDataFileName), JsonUtility.ToJson(DataManager.dataAccount));
	}

	public static bool CheckGuestDataAvailable()
	{
		return File.Exists(DataManager.getPersistentFilePath(DataManager.guestDataFileName));
	}

	/// <summary>
	/// The saved guest account (DataStateAccount JSON), which a transfer hands to the new verified
	/// account; empty when this device has none.
	/// </summary>
	public static string GetGuestDataJSON()
	{
		if (!DataManager.CheckGuestDataAvailable())
		{
			return string.Empty;
		}
		return File.ReadAllText(DataManager.getPersistentFilePath(DataManager.guestDataFileName));
	}
	#endregion

	#region Progress
	/// <summary>
	/// exp counts within the current level, and DataBasePlayer.exp[lv] is what level lv needs.
	/// Levels are gained while the exp covers the need and the level is below maxLv; at the cap
	/// the exp stops at the need. Returns true when at least one level was gained.
	/// </summary>
	public static bool UpdateCharacterLevel(DataStateCharacter cha, int maxLv)
	{
		DataBasePlayer dbPlayer = DataBase.AccessData<DataBasePlayer>(0);
		int lvCap = Mathf.Min(maxLv, dbPlayer.exp.Length - 1);
		bool levelUp = false;
		while (cha.lv < lvCap && cha.exp >= dbPlayer.exp[cha.lv])
		{
			cha.exp -= dbPlayer.exp[cha.lv];
			cha.lv++;
			levelUp = true;
		}
		if (cha.lv >= lvCap && cha.exp > dbPlayer.exp[cha.lv])
		{
			cha.exp = dbPlayer.exp[cha.lv];
		}
		return levelUp;
	}

	/// <summary>
	/// Brings stamina up to now: one point per staminaRecoverySeconds since stt, up to the level's
	/// maximum; stt keeps the part of a period not yet earned. A level-up refills stamina to the
	/// maximum. Stamina above the maximum (from potions) is kept.
	/// </summary>
	public static void UpdateCharacterStamina(DataStateCharacter cha, bool levelUp)
	{
		int staminaMax = DataBase.AccessData<DataBasePlayer>(0).GetStaminaMax(cha.lv);
		long now = TimeX.GetUnixTimestamp();
		if (levelUp)
		{
			cha.stv = Mathf.Max(cha.stv, staminaMax);
			cha.stt = now;
			return;
		}
		if (cha.stv >= staminaMax)
		{
			cha.stt = now;
			return;
		}
		long recovered = (now - cha.stt) / DataManager.staminaRecoverySeconds;
		if (recovered > 0)
		{
			if (cha.stv + recovered >= staminaMax)
			{
				cha.stv = staminaMax;
				cha.stt = now;
			}
			else
			{
				cha.stv += (int)recovered;
				cha.stt += recovered * DataManager.staminaRecoverySeconds;
			}
		}
	}
	#endregion

	#region Inventory
	/// <summary>
	/// True when the items fit: the new inventory slots the merge needs (see StartMergInventory)
	/// are no more than emptySlot. Nothing is changed.
	/// </summary>
	public static bool CheckMergInventory(List<DataStateItemUsable> accUsable, List<DataStateItemEquipment> accEquipment, List<DataStateItemUsable> addUsable, List<DataStateItemEquipment> addEquipment, int emptySlot)
	{
		List<DataStateItemUsable> usable = new List<DataStateItemUsable>();
		for (int i = 0; i < accUsable.Count; i++)
		{
			usable.Add(new DataStateItemUsable
			{
				id = accUsable[i].id,
				quan = accUsable[i].quan
			});
		}
		int slotRequired = DataManager.mergUsable(usable, addUsable) + addEquipment.Count;
		return slotRequired <= emptySlot;
	}

	/// <summary>
	/// Usable items fill the stacks of the same id up to the item's stack size, and the rest opens
	/// new stacks; each equipment takes a slot of its own and gets a new uid if the account already
	/// uses its uid.
	/// </summary>
	public static void StartMergInventory(List<DataStateItemUsable> accUsable, List<DataStateItemEquipment> accEquipment, List<DataStateItemUsable> addUsable, List<DataStateItemEquipment> addEquipment)
	{
		DataManager.mergUsable(accUsable, addUsable);
		List<int> uidList = new List<int>();
		for (int i = 0; i < accEquipment.Count; i++)
		{
			uidList.Add(accEquipment[i].uid);
		}
		for (int i = 0; i < addEquipment.Count; i++)
		{
			DataStateItemEquipment equipment = addEquipment[i];
			if (uidList.Contains(equipment.uid))
			{
				equipment.uid = MathX.GetUniqueId(uidList);
			}
			uidList.Add(equipment.uid);
			accEquipment.Add(equipment);
		}
	}

	/// <summary>
	/// Adds the items into the stacks and returns how many new stacks it opened.
	/// </summary>
	private static int mergUsable(List<DataStateItemUsable> stacks, List<DataStateItemUsable> addUsable)
	{
		int newStack = 0;
		for (int i = 0; i < addUsable.Count; i++)
		{
			int id = addUsable[i].id;
			int stackSize = Mathf.Max(1, DataBase.AccessData<DataBaseItemUsable>(id).stack);
			int remain = addUsable[i].quan;
			for (int j = 0; j < stacks.Count && remain > 0; j++)
			{
				if (stacks[j].id == id && stacks[j].quan < stackSize)
				{
					int add = Mathf.Min(stackSize - stacks[j].quan, remain);
					stacks[j].quan += add;
					remain -= add;
				}
			}
			while (remain > 0)
			{
				int add = Mathf.Min(stackSize, remain);
				stacks.Add(new DataStateItemUsable
				{
					id = id,
					quan = add
				});
				remain -= add;
				newStack++;
			}
		}
		return newStack;
	}
	#endregion

	#region User config
	/// <summary>
	/// Restores the sound settings saved by configSave; the defaults stay when none were saved.
	/// </summary>
	public static void configLoad()
	{
		string path = DataManager.getPersistentFilePath(DataManager.userConfigFileName);
		if (File.Exists(path))
		{
			Config.userConfig = JsonUtility.FromJson<Config.UserConfig>(File.ReadAllText(path));
		}
	}

	public static void configSave()
	{
		File.WriteAllText(DataManager.getPersistentFilePath(DataManager.userConfigFileName), JsonUtility.ToJson(Config.userConfig));
	}
	#endregion

	#region Data sets
	/// <summary>
	/// The {"data":[...]} wrapper the server uses for lists.
	/// </summary>
	[Serializable]
	public class DataSet<T>
	{
		public List<T> data = new List<T>();
	}

	/// <summary>
	/// A quest completed on the server; id indexes the character's dataQuests.
	/// </summary>
	[Serializable]
	public class QuestCompleteNotice
	{
		public int id;
	}

	[Serializable]
	public class RankSoloData
	{
		public List<DataStateRankSolo> data = new List<DataStateRankSolo>();
		/// <summary>
		/// Unix time, in seconds, when the season ends.
		/// </summary>
		public long timeEnd;
	}

	[Serializable]
	public class RankGuildData
	{
		public List<DataStateRankGuild> data = new List<DataStateRankGuild>();
		/// <summary>
		/// Unix time, in seconds, of the guild event window.
		/// </summary>
		public long timeStart;
		public long timeEnd;
	}
	#endregion
}
