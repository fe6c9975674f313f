// Stand-in for the game's server: the state it keeps in memory for the run. The classes mirror the
// client's own data classes (DataStateAccount, DataStateUnit, DataStateCharacter, ...) field for
// field, so that they serialize to the JSON the client's JsonUtility reads (public fields, enums as
// integers). The server's own game data is not available, so the Rules class holds a small table
// of costs, chances and amounts in its place; where the client has a guest mirror of a rule
// (NetworkManager's rec*Guest, DataBaseSkill's static tables) the table follows it.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace ServerStandIn
{
	public class UnitState
	{
		public long uniqueID;
		public int chaPlayingSlot;
		public string NickName = "Unnamed";
		public int chaSlotTotal = 1;
		public List<CharacterState> dataCharacters = new List<CharacterState>();
		public List<EquipmentState> dataItemEquipment = new List<EquipmentState>();
	}

	public class AccountState : UnitState
	{
		public int accountType;
		public int verifiedType;
		public int token;
		public string accName = "n/a";
		public int beru = 100;
		public int inventorySlot = 60;
		public List<UsableState> dataItemUsable = new List<UsableState>();
		public List<MailState> dataMails = new List<MailState>();
		public List<FriendState> dataFriend = new List<FriendState>();
		public GuildState dataGuild = new GuildState();
	}

	public class CharacterState
	{
		public int State;
		public string Name = "Unnamed";
		public int classType = 100;
		public int lv = 1;
		public int exp;
		public int stv;
		public long stt;
		public int storyProgress;
		public int hairStyle;
		public int hairColor;
		public int questUnlock;
		public int boostIndex;
		public int boostState;
		public int[] equipmentSet = new int[] { -1, -1, -1, -1, -1, -1 };
		public int[] equipmentSetBase = new int[] { -1, -1, -1, -1, -1, -1 };
		public List<SkillState> dataSkill = new List<SkillState>();
		public int[] skillActiveSet = new int[] { -1, -1 };
		public int[] skillPassiveSet = new int[] { -1, -1, -1 };
		public int itemSet = -1;
		public int questTime = -1;
		public List<QuestState> dataQuests = new List<QuestState>();
		public int mercSkillActiveSet = -1;
		public int mercSkillPassiveSet = -1;
		public BattleRecord dataBattle = new BattleRecord();
		// The client's DataManager.BattleSave, kept as the client sent it.
		public JsonNode saveBattle = new JsonObject();
		public long markID = -1;
		public int markIndex = -1;
		public long[] guildRank = new long[] { -1, 0, 0 };
	}

	public class SkillState
	{
		public int id;
		public int lv = 1;
	}

	public class EquipmentState
	{
		public int id;
		public int uid;
		public int uc;
		public int[] up = new int[4];
	}

	public class UsableState
	{
		public int id;
		public int quan;
	}

	public class MailState
	{
		public int id;
		public string title = "n/a";
		public string content = "n/a";
		public string from = "n/a";
		public bool read;
		public int invitation;
		public long fromID;
		public long time;
		public List<UsableState> itemUsable = new List<UsableState>();
		public List<EquipmentState> itemEquipment = new List<EquipmentState>();
	}

	public class FriendState
	{
		public long ID = -1;
		public string nickName = "n/a";
	}

	public class GuildState
	{
		public int ID = -1;
		public long guildLeader = -1;
		public string guildName = "n/a";
		public List<GuildMemberState> guildMember = new List<GuildMemberState>();
	}

	public class GuildMemberState
	{
		public long ID = -1;
		public string nickName = string.Empty;
	}

	public class QuestState
	{
		// 0 objective (DataStateQuest.Objectives), 1 target count, 2 progress, 3 beru reward, 4 done.
		public int[] param = new int[5];
	}

	public class BattleRecord
	{
		// Play, Score, Time, Wave (DataStateBattle).
		public int[] data = new int[4];
	}

	public class RankSoloEntry
	{
		public int no;
		public string nname = string.Empty;
		public string cname = string.Empty;
		// Account id, slot, level, class, score, time (ms), wave.
		public long[] data = new long[7];
	}

	public class RankGuildEntry
	{
		public int no;
		public string name = string.Empty;
		// Guild id, score, members.
		public int[] data = new int[4];
	}

	// DataManager.DataSet<T>.
	public class DataSet<T>
	{
		public List<T> data = new List<T>();
	}

	// A shop product (PremiumShop.item): val = category (0 currency or expansion, 1 equipment,
	// 2 usable), item id, quantity, real-money price in hundredths, token price, beru price;
	// sale = the same three prices on sale (0 = none); label 0 None, 1 New, 2 Hot.
	public class ShopItem
	{
		public string key;
		public int label;
		public int[] val;
		public int[] sale;
	}

	// PremiumShop.bundle: list holds item keys; price and sale as for items.
	public class ShopBundle
	{
		public string key;
		public int label;
		public string[] desc;
		public string[] list;
		public int[] price;
		public int[] sale;
	}

	// PremiumShop.product (Type 0 Bundle, 1 Item), in store groups { products }.
	public class ShopProduct
	{
		public int Type;
		public string key;
	}

	public class ShopStore
	{
		public List<ShopProduct> products = new List<ShopProduct>();
	}

	// ConfigStore.ProductKey (type: 0 Consumable); bbmenc is an opaque id this server maps back.
	public class StoreProductKey
	{
		public string bbm;
		public string bbmenc;
		public string android;
		public string iOS;
		public int type;
	}

	public class StoreConfig
	{
		public List<StoreProductKey> products = new List<StoreProductKey>();
	}

	/// <summary>
	/// The stand-in's own game rules, in place of the server's data files.
	/// </summary>
	public static class Rules
	{
		// The client's own tables (DataBaseSkill).
		public static readonly int[] SkillCost = { 0, 300, 700, 1500, 3100, 6000, 10800, 22000, 35000, 50000 };
		public static readonly int[] SkillCostMercenary = { 0, 350, 750, 1500, 3000, 5400, 8600, 13000, 16000, 20000 };
		public static readonly int[] SkillChance = { 100, 100, 100, 100, 100, 100, 100, 50, 25, 12 };

		// Starting gear by class index (DataBaseCharacter.defaultWeapon / defaultEquipment).
		public static readonly int[] DefaultWeapon = { 300000, 301000, 302000 };
		public static readonly int[] DefaultArmor = { 350000, 351000, 352000 };

		// The guest rules' settings (Resources/Config/ConfigUpgrade.json), by item group (weapon,
		// armor, headgear, accessory): cap, chance and cost by upgrade count, and the stat ranges
		// rolled at each attempt (min and max of two stats, four values per count).
		public const int MaxUpgrade = 10;
		public static readonly int[] UpgradeChance = { 100, 90, 80, 70, 60, 50, 40, 30, 20, 10 };
		public static readonly int[][] UpgradeCost = {
			new[] { 100, 200, 400, 700, 1100, 1600, 2200, 2900, 3700, 4600, 5600 },
			new[] { 100, 200, 400, 700, 1100, 1600, 2200, 2900, 3700, 4600, 5600 },
			new[] { 80, 160, 320, 560, 880, 1280, 1760, 2320, 2960, 3680, 4480 },
			new[] { 120, 240, 480, 840, 1320, 1920, 2640, 3480, 4440, 5520, 6720 }
		};
		public static readonly int[][] UpgradeStats = {
			new[] { 3, 5, 0, 1, 6, 10, 0, 1, 9, 15, 1, 2, 12, 20, 1, 2, 15, 25, 2, 3, 18, 30, 2, 3, 21, 35, 3, 4, 24, 40, 3, 4, 27, 45, 4, 5, 30, 50, 4, 5, 33, 55, 5, 6 },
			new[] { 20, 30, 2, 4, 40, 60, 4, 8, 60, 90, 6, 12, 80, 120, 8, 16, 100, 150, 10, 20, 120, 180, 12, 24, 140, 210, 14, 28, 160, 240, 16, 32, 180, 270, 18, 36, 200, 300, 20, 40, 220, 330, 22, 44 },
			new[] { 15, 25, 1, 3, 30, 50, 2, 6, 45, 75, 3, 9, 60, 100, 4, 12, 75, 125, 5, 15, 90, 150, 6, 18, 105, 175, 7, 21, 120, 200, 8, 24, 135, 225, 9, 27, 150, 250, 10, 30, 165, 275, 11, 33 },
			new[] { 2, 3, 0, 1, 4, 6, 0, 1, 6, 9, 1, 2, 8, 12, 1, 2, 10, 15, 2, 3, 12, 18, 2, 3, 14, 21, 3, 4, 16, 24, 3, 4, 18, 27, 4, 5, 20, 30, 4, 5, 22, 33, 5, 6 }
		};

		// In place of ConfigBattle, DataBasePlayer and the quest settings.
		public const int StageStaminaCost = 5;
		public const int StaminaRegenSeconds = 300;
		public const int ContinueCost = 10;
		public const int QuestUnlockCost = 10;
		public const int MaxLevel = 100;
		public const int GuildCostBeru = 1000;
		public const int GuildCostToken = 30;
		public const int NewAccountSlots = 3;
		public const int NewAccountToken = 50;
		public const int NewAccountBeru = 1000;
		public const int LobbyUnits = 15;
		// A usable item's stack size (DataBaseItemUsable.stack of every usable item in Resources).
		public const int UsableStack = 99;

		public static int StaminaMax(int lv)
		{
			return 30 + lv * 2;
		}

		public static int ExpToNext(int lv)
		{
			return lv * 100;
		}

		// Stamina potions are usable ids 30 to 35.
		public static int StaminaRecovery(int usableId)
		{
			return usableId >= 30 && usableId <= 35 ? (usableId - 29) * 10 : 0;
		}

		// Equipment group from the id (the item data is not available here): 300000s weapons
		// (third digit = class), 350000s armor, 400000s headgear, higher accessories.
		public static int EquipmentGroup(int id)
		{
			if (id < 350000)
			{
				return 0;
			}
			if (id < 400000)
			{
				return 1;
			}
			return id < 450000 ? 2 : 3;
		}

		// Rerolls the upgrade stats from the row of count uc as the guest rule does: weapons and
		// accessories up[1] (Attack) and up[3] (CriticalRate), armor and headgear up[0] (HP) and
		// up[2] (Defence).
		public static void RollUpgradeStats(EquipmentState e, int uc, Random random)
		{
			int group = EquipmentGroup(e.id);
			int[] t = UpgradeStats[group];
			int i = uc * 4;
			int first = group == 0 || group == 3 ? 1 : 0;
			e.up[first] = random.Next(t[i], t[i + 1] + 1);
			e.up[first + 2] = random.Next(t[i + 2], t[i + 3] + 1);
		}

		public static CharacterState EmptyCharacter()
		{
			return new CharacterState { Name = string.Empty, classType = 0 };
		}

		/// <summary>
		/// A new character of class 100, 200 or 300 as the guest templates make it (ConfigCharacter):
		/// full stamina, the class's starting gear bases, and its active, passive and mercenary
		/// skills at level 1 (DataBaseCharacter's skill lists).
		/// </summary>
		public static CharacterState NewCharacter(int charClass, string name, long now)
		{
			int c = charClass / 100 - 1;
			CharacterState cha = new CharacterState();
			cha.State = 1;
			cha.Name = name;
			cha.classType = charClass;
			cha.stv = StaminaMax(1);
			cha.stt = now;
			cha.equipmentSetBase[0] = DefaultWeapon[c];
			cha.equipmentSetBase[1] = DefaultArmor[c];
			int b = (c + 1) * 100000000;
			int[] active = c == 0 ? new[] { 400000, 420000, 430000, 440000, 450000, 460000 } : new[] { 400000, 410000, 420000, 430000, 440000, 450000 };
			foreach (int id in active)
			{
				cha.dataSkill.Add(new SkillState { id = b + id });
			}
			for (int id = 100000; id <= 160000; id += 10000)
			{
				cha.dataSkill.Add(new SkillState { id = b + id });
			}
			for (int id = 900100000; id <= 900150000; id += 10000)
			{
				cha.dataSkill.Add(new SkillState { id = id });
			}
			return cha;
		}

		// The catalogue. Key pattern bbm.i.<store>.<itemId>.<quantity> as the client names it.
		public static readonly ShopItem[] Items = {
			new ShopItem { key = "bbm.i.currency.900001.100", label = 0, val = new[] { 0, 900001, 100, 99, 0, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.currency.900002.550", label = 2, val = new[] { 0, 900002, 550, 499, 0, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.currency.900101.1000", label = 0, val = new[] { 0, 900101, 1000, 0, 10, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.currency.900102.5000", label = 1, val = new[] { 0, 900102, 5000, 0, 45, 0 }, sale = new[] { 0, 40, 0 } },
			new ShopItem { key = "bbm.i.avatar.300009.1", label = 1, val = new[] { 1, 300009, 1, 0, 500, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.avatar.350009.1", label = 0, val = new[] { 1, 350009, 1, 0, 400, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.item.30.5", label = 0, val = new[] { 2, 30, 5, 0, 0, 500 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.item.31.5", label = 0, val = new[] { 2, 31, 5, 0, 8, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.booster.100.1", label = 0, val = new[] { 2, 100, 1, 0, 5, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.booster.101.1", label = 0, val = new[] { 2, 101, 1, 0, 0, 300 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.expand.900200.5", label = 0, val = new[] { 0, 900200, 5, 0, 20, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.expand.900201.10", label = 0, val = new[] { 0, 900201, 10, 0, 35, 0 }, sale = new[] { 0, 0, 0 } },
			new ShopItem { key = "bbm.i.expand.900300.1", label = 0, val = new[] { 0, 900300, 1, 0, 50, 0 }, sale = new[] { 0, 0, 0 } }
		};

		public static readonly ShopBundle[] Bundles = {
			new ShopBundle {
				key = "bbm.b.item.starter", label = 1,
				desc = new[] { "Starter Pack", "Stamina potions and a beru package." },
				list = new[] { "bbm.i.item.30.5", "bbm.i.currency.900101.1000" },
				price = new[] { 0, 15, 0 }, sale = new[] { 0, 0, 0 }
			}
		};

		// store0 currency, store1 avatar, store2 item, store3 booster.
		public static readonly string[][] Stores = {
			new[] { "bbm.i.currency.900001.100", "bbm.i.currency.900002.550", "bbm.i.currency.900101.1000", "bbm.i.currency.900102.5000" },
			new[] { "bbm.i.avatar.300009.1", "bbm.i.avatar.350009.1" },
			new[] { "bbm.i.item.30.5", "bbm.i.item.31.5", "bbm.b.item.starter" },
			new[] { "bbm.i.booster.100.1", "bbm.i.booster.101.1" }
		};
	}
}
