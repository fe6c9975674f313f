// Stand-in for the game's server (which is not part of this code): answers the client's HTTP POSTs
// of form fields (device first, mode selecting the action) on http://127.0.0.1:<port>/ with the
// replies NetworkManager's handlers read, computed from the request and from the state it keeps in
// memory for the run. It speaks the wire format only and references nothing of the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace ServerStandIn
{
	public class GameServer : IDisposable
	{
		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
		{
			IncludeFields = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString
		};
		private static readonly Regex NameRule = new Regex("^[a-zA-Z0-9_]{6,32}$");
		private const string DeviceCookie = "bboDevice";

		private readonly HttpListener listener = new HttpListener();
		private readonly Random random = new Random();
		private readonly object gate = new object();
		private Thread thread;

		// Accounts by device id and by Facebook user (the login token names the user); the cookie
		// set at FBLogin names the user for FBReLogin; a device that logged in without an account
		// waits in pending until transfer makes one.
		private readonly List<AccountState> accounts = new List<AccountState>();
		private readonly Dictionary<string, AccountState> byDevice = new Dictionary<string, AccountState>();
		private readonly Dictionary<string, AccountState> byUser = new Dictionary<string, AccountState>();
		private readonly Dictionary<string, string> cookieUser = new Dictionary<string, string>();
		private readonly Dictionary<string, string> pending = new Dictionary<string, string>();
		private readonly Dictionary<int, GuildState> guilds = new Dictionary<int, GuildState>();
		// When each account last made a request (a count of requests), for the lobby's choice.
		private readonly Dictionary<AccountState, long> lastSeen = new Dictionary<AccountState, long>();
		private long requestCount;
		private long nextAccountId = 100001;
		private int nextMailId = 1;
		private int nextGuildId = 1;

		public int Port { get; }
		public int CompareVersion { get; }
		public string Url => "http://127.0.0.1:" + this.Port + "/";

		public GameServer(int port, int compareVersion = 6)
		{
			this.Port = port;
			this.CompareVersion = compareVersion;
			this.listener.Prefixes.Add(this.Url);
		}

		public void Start()
		{
			this.listener.Start();
			this.thread = new Thread(this.Loop) { IsBackground = true, Name = "server stand-in" };
			this.thread.Start();
		}

		public void Stop()
		{
			if (this.listener.IsListening)
			{
				this.listener.Stop();
			}
			this.listener.Close();
		}

		public void Dispose()
		{
			this.Stop();
		}

		private void Loop()
		{
			while (this.listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => this.Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			Reply reply;
			try
			{
				Dictionary<string, string> form = ReadForm(context.Request);
				lock (this.gate)
				{
					reply = this.Handle(context.Request.Url.AbsolutePath, form, context.Request, context.Response);
				}
			}
			catch (Exception e)
			{
				reply = new Reply(500, e.Message, "text/plain");
			}
			byte[] body = Encoding.UTF8.GetBytes(reply.Body);
			context.Response.StatusCode = reply.Status;
			context.Response.ContentType = reply.ContentType + "; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		//------------------------------------------------------------------- wire helpers

		private struct Reply
		{
			public int Status;
			public string Body;
			public string ContentType;

			public Reply(int status, string body, string contentType)
			{
				this.Status = status;
				this.Body = body;
				this.ContentType = contentType;
			}
		}

		private static Reply Json(params object[] pairs)
		{
			Dictionary<string, object> obj = new Dictionary<string, object>();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				obj[(string)pairs[i]] = pairs[i + 1];
			}
			return new Reply(200, JsonSerializer.Serialize(obj, JsonOptions), "application/json");
		}

		private static Reply Text(string text)
		{
			return new Reply(200, text, "text/plain");
		}

		private static Reply Fail(string message, int status = 400)
		{
			return new Reply(status, message, "text/plain");
		}

		// A nested object sent as a JSON-encoded string, as the handlers read it with ToString().
		private static string J<T>(T value)
		{
			return JsonSerializer.Serialize(value, JsonOptions);
		}

		private static DataSet<T> Set<T>(IEnumerable<T> items)
		{
			return new DataSet<T> { data = items.ToList() };
		}

		private static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// Url-encoded or multipart form fields; a repeated name keeps its first value.
		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			string type = request.ContentType ?? string.Empty;
			if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				string boundary = "--" + type.Substring(type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"');
				foreach (string part in body.Split(boundary))
				{
					int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					Match name = Regex.Match(part, "name=\"([^\"]*)\"");
					if (split < 0 || !name.Success)
					{
						continue;
					}
					string value = part.Substring(split + 4);
					if (value.EndsWith("\r\n", StringComparison.Ordinal))
					{
						value = value.Substring(0, value.Length - 2);
					}
					form.TryAdd(name.Groups[1].Value, value);
				}
			}
			else
			{
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					string value = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
					form.TryAdd(key, value);
				}
			}
			return form;
		}

		private static string Str(Dictionary<string, string> form, string key)
		{
			return form.TryGetValue(key, out string value) ? value : string.Empty;
		}

		private static int Int(Dictionary<string, string> form, string key)
		{
			return int.TryParse(Str(form, key), out int value) ? value : 0;
		}

		private static long Long(Dictionary<string, string> form, string key)
		{
			return long.TryParse(Str(form, key), out long value) ? value : 0;
		}

		//------------------------------------------------------------------- routing

		private Reply Handle(string path, Dictionary<string, string> form, HttpListenerRequest request, HttpListenerResponse response)
		{
			string mode = Str(form, "mode");
			string device = Str(form, "device");
			if (this.byDevice.TryGetValue(device, out AccountState acc))
			{
				this.lastSeen[acc] = ++this.requestCount;
			}
			switch (path)
			{
				case "/Check":
					return mode == "version" ? Json("ver", this.CompareVersion) : Fail("unknown mode", 404);
				case "/Authentication":
					return this.Authentication(mode, device, form, request, response);
				case "/Lobby":
					return this.LobbyUnits(acc, Int(form, "level"));
				case "/Rank":
					return Json("solo", J(this.RankSolo()), "guild", J(this.RankGuild()));
			}
			if (path == "/ShopManager" && mode == "getData")
			{
				return this.ShopData();
			}
			if (path == "/QuestManager" && mode == "unlockCost")
			{
				return Json("cost", Rules.QuestUnlockCost);
			}
			if (path == "/Battle" && mode == "reward")
			{
				return this.BattleReward(acc, form);
			}
			if (acc == null)
			{
				return Fail("unknown device", 401);
			}
			switch (path)
			{
				case "/AccountManager":
					return this.AccountManager(acc, mode, form);
				case "/FriendManager":
					return this.FriendManager(acc, mode, form);
				case "/GuildManager":
					return this.GuildManager(acc, mode, form);
				case "/ShopManager":
					return mode == "buyItem" ? this.ShopBuy(acc, form) : Fail("unknown mode", 404);
				case "/MailManager":
					return this.MailManager(acc, mode, form);
				case "/QuestManager":
					return this.QuestManager(acc, mode, form);
				case "/Battle":
					return this.Battle(acc, mode, form);
			}
			return Fail("unknown path", 404);
		}

		//------------------------------------------------------------------- /Authentication

		private Reply Authentication(string mode, string device, Dictionary<string, string> form, HttpListenerRequest request, HttpListenerResponse response)
		{
			switch (mode)
			{
				case "FBLogin":
				{
					string user = Str(form, "token");
					string cookie = Guid.NewGuid().ToString("N");
					this.cookieUser[cookie] = user;
					response.AppendHeader("Set-Cookie", DeviceCookie + "=" + cookie + "; Path=/; Max-Age=31536000; Expires=" + DateTime.UtcNow.AddYears(1).ToString("R"));
					return this.LoginAs(device, user);
				}
				case "FBReLogin":
				{
					Cookie cookie = request.Cookies[DeviceCookie];
					if (cookie == null)
					{
						return this.LoginAs(device, "device:" + device);
					}
					if (!this.cookieUser.TryGetValue(cookie.Value, out string user))
					{
						// A cookie from an earlier run of this stand-in names its user itself.
						user = "cookie:" + cookie.Value;
						this.cookieUser[cookie.Value] = user;
					}
					return this.LoginAs(device, user);
				}
				case "checkName":
				{
					string name = Str(form, "name");
					if (!NameRule.IsMatch(name))
					{
						return Json("state", 0);
					}
					return Json("state", this.NickNameTaken(name) ? 2 : 1);
				}
				case "transfer":
					return this.Transfer(device, Str(form, "name"), Str(form, "data"), request);
			}
			return Fail("unknown mode", 404);
		}

		private Reply LoginAs(string device, string user)
		{
			if (this.byUser.TryGetValue(user, out AccountState acc))
			{
				this.byDevice[device] = acc;
				this.pending.Remove(device);
				return Json("status", 1, "data", J(acc));
			}
			this.pending[device] = user;
			return Json("status", 0);
		}

		private bool NickNameTaken(string name)
		{
			return this.accounts.Any(a => string.Equals(a.NickName, name, StringComparison.OrdinalIgnoreCase));
		}

		private Reply Transfer(string device, string name, string data, HttpListenerRequest request)
		{
			if (!this.pending.TryGetValue(device, out string user))
			{
				Cookie cookie = request.Cookies[DeviceCookie];
				user = cookie != null && this.cookieUser.TryGetValue(cookie.Value, out string named) ? named : "device:" + device;
			}
			if (this.byUser.TryGetValue(user, out AccountState existing))
			{
				this.byDevice[device] = existing;
				return Json("status", 1, "data", J(existing));
			}
			if (!NameRule.IsMatch(name) || this.NickNameTaken(name))
			{
				return Json("status", 0);
			}
			AccountState acc;
			if (data != "no" && data.Length > 0)
			{
				// The guest save (a DataStateAccount) becomes the verified account.
				acc = JsonSerializer.Deserialize<AccountState>(data, JsonOptions);
				acc.dataMails = new List<MailState>();
				acc.dataFriend = new List<FriendState>();
				acc.dataGuild = new GuildState();
				acc.chaPlayingSlot = 0;
				while (acc.dataCharacters.Count < acc.chaSlotTotal)
				{
					acc.dataCharacters.Add(Rules.EmptyCharacter());
				}
			}
			else
			{
				acc = new AccountState();
				acc.chaSlotTotal = Rules.NewAccountSlots;
				acc.token = Rules.NewAccountToken;
				acc.beru = Rules.NewAccountBeru;
				for (int i = 0; i < acc.chaSlotTotal; i++)
				{
					acc.dataCharacters.Add(Rules.EmptyCharacter());
				}
			}
			acc.uniqueID = this.nextAccountId++;
			acc.NickName = name;
			acc.accountType = 1;
			acc.verifiedType = 1;
			acc.accName = user;
			for (int i = 0; i < acc.dataCharacters.Count; i++)
			{
				if (acc.dataCharacters[i].State == 1)
				{
					acc.dataCharacters[i].markID = acc.uniqueID;
					acc.dataCharacters[i].markIndex = i;
				}
			}
			this.accounts.Add(acc);
			this.byUser[user] = acc;
			this.byDevice[device] = acc;
			this.pending.Remove(device);
			return Json("status", 1, "data", J(acc));
		}

		//------------------------------------------------------------------- /Lobby, /Rank

		// Other verified accounts with an active character, nearest in level first, then the ones
		// seen last (the players on line).
		private Reply LobbyUnits(AccountState self, int level)
		{
			List<UnitState> units = this.accounts
				.Where(a => a != self && a.dataCharacters.Any(c => c.State == 1))
				.OrderBy(a => Math.Abs(a.dataCharacters.Max(c => c.lv) - level))
				.ThenByDescending(a => this.lastSeen.TryGetValue(a, out long seenAt) ? seenAt : 0)
				.Take(Rules.LobbyUnits)
				.Select(a => (UnitState)a)
				.ToList();
			return new Reply(200, J(Set(units)), "application/json");
		}

		private static long SeasonStart()
		{
			DateTime today = DateTime.UtcNow.Date;
			int sinceMonday = ((int)today.DayOfWeek + 6) % 7;
			return new DateTimeOffset(today.AddDays(-sinceMonday), TimeSpan.Zero).ToUnixTimeSeconds();
		}

		private object RankSolo()
		{
			List<RankSoloEntry> entries = new List<RankSoloEntry>();
			foreach (AccountState a in this.accounts)
			{
				for (int i = 0; i < a.dataCharacters.Count; i++)
				{
					CharacterState c = a.dataCharacters[i];
					if (c.State == 1 && c.dataBattle.data[0] > 0)
					{
						entries.Add(new RankSoloEntry
						{
							nname = a.NickName,
							cname = c.Name,
							data = new long[] { a.uniqueID, i, c.lv, c.classType, c.dataBattle.data[1], c.dataBattle.data[2], c.dataBattle.data[3] }
						});
					}
				}
			}
			entries = entries.OrderByDescending(e => e.data[6]).ThenBy(e => e.data[5]).ThenByDescending(e => e.data[4]).ToList();
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].no = i;
			}
			return new { data = entries, timeEnd = SeasonStart() + 7 * 86400 };
		}

		private object RankGuild()
		{
			long start = SeasonStart();
			long end = start + 7 * 86400;
			List<RankGuildEntry> entries = new List<RankGuildEntry>();
			foreach (GuildState g in this.guilds.Values)
			{
				long score = 0;
				foreach (GuildMemberState m in g.guildMember)
				{
					AccountState a = this.Account(m.ID);
					foreach (CharacterState c in a.dataCharacters)
					{
						if (c.guildRank[0] == g.ID && c.guildRank[2] >= start && c.guildRank[2] <= end)
						{
							score += c.guildRank[1];
						}
					}
				}
				entries.Add(new RankGuildEntry { name = g.guildName, data = new int[] { g.ID, (int)score, g.guildMember.Count, 0 } });
			}
			entries = entries.OrderByDescending(e => e.data[1]).ToList();
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].no = i;
			}
			return new { data = entries, timeStart = start, timeEnd = end };
		}

		//------------------------------------------------------------------- /AccountManager

		private static CharacterState Slot(AccountState acc, int slot)
		{
			return slot >= 0 && slot < acc.dataCharacters.Count ? acc.dataCharacters[slot] : null;
		}

		// The character a request names becomes the one others see in the lobby.
		private static CharacterState Playing(AccountState acc, int slot)
		{
			CharacterState cha = Slot(acc, slot);
			if (cha != null && cha.State == 1)
			{
				acc.chaPlayingSlot = slot;
				return cha;
			}
			return null;
		}

		// Regenerates one point per StaminaRegenSeconds since stt, up to the level's maximum.
		private static void RefreshStamina(CharacterState cha)
		{
			long now = Now();
			int max = Rules.StaminaMax(cha.lv);
			if (cha.stv >= max)
			{
				cha.stt = now;
				return;
			}
			long gained = (now - cha.stt) / Rules.StaminaRegenSeconds;
			cha.stv = (int)Math.Min(max, cha.stv + gained);
			cha.stt = cha.stv >= max ? now : cha.stt + gained * Rules.StaminaRegenSeconds;
		}

		private static int NewUid(AccountState acc)
		{
			return acc.dataItemEquipment.Count == 0 ? 1 : acc.dataItemEquipment.Max(e => e.uid) + 1;
		}

		private Reply AccountManager(AccountState acc, string mode, Dictionary<string, string> form)
		{
			switch (mode)
			{
				case "createCharacter":
				{
					int slot = Int(form, "slot");
					int charClass = Int(form, "charClass");
					string name = Str(form, "charName").Trim();
					if (!NameRule.IsMatch(name))
					{
						return Json("result", "nameInvalid");
					}
					if (this.accounts.Any(a => a.dataCharacters.Any(c => c.State == 1 && c.Name == name)))
					{
						return Json("result", "nameExist");
					}
					CharacterState old = Slot(acc, slot);
					if (old == null || old.State != 0 || slot >= acc.chaSlotTotal || (charClass != 100 && charClass != 200 && charClass != 300))
					{
						return Fail("can't create");
					}
					CharacterState cha = Rules.NewCharacter(charClass, name, Now());
					cha.markID = acc.uniqueID;
					cha.markIndex = slot;
					EquipmentState weapon = new EquipmentState { id = cha.equipmentSetBase[0], uid = NewUid(acc) };
					acc.dataItemEquipment.Add(weapon);
					EquipmentState armor = new EquipmentState { id = cha.equipmentSetBase[1], uid = NewUid(acc) };
					acc.dataItemEquipment.Add(armor);
					cha.equipmentSet[0] = weapon.uid;
					cha.equipmentSet[1] = armor.uid;
					acc.dataCharacters[slot] = cha;
					return Json("success", 1, "slot", slot, "character", J(cha), "weapon", J(weapon), "armor", J(armor));
				}
				case "deleteCharacter":
				{
					int slot = Int(form, "slot");
					CharacterState cha = Slot(acc, slot);
					if (cha == null || cha.State != 1)
					{
						return Fail("can't delete");
					}
					acc.dataCharacters[slot] = Rules.EmptyCharacter();
					return Json("success", 1, "slot", slot, "data", J(acc.dataCharacters[slot]));
				}
				case "getUnit":
				{
					long id = Long(form, "unitId");
					AccountState unit = this.Account(id);
					if (unit == null)
					{
						return Fail("unknown unit");
					}
					return Json("groupId", Int(form, "groupId"), "unit", J<UnitState>(unit));
				}
				case "updateStamina":
				{
					CharacterState cha = Playing(acc, Int(form, "charSlot"));
					if (cha == null)
					{
						return Fail("no character");
					}
					RefreshStamina(cha);
					int eventId = Int(form, "eventId");
					int param = Int(form, "paramId");
					if (eventId == 1)
					{
						if (param < 0 || param >= acc.dataItemUsable.Count || Rules.StaminaRecovery(acc.dataItemUsable[param].id) == 0)
						{
							return Fail("not a stamina item");
						}
						UsableState item = acc.dataItemUsable[param];
						cha.stv += Rules.StaminaRecovery(item.id);
						item.quan--;
						if (item.quan <= 0)
						{
							acc.dataItemUsable.RemoveAt(param);
						}
						return Json("stv", cha.stv, "stt", cha.stt, "item", J(Set(acc.dataItemUsable)));
					}
					if (eventId == 10)
					{
						cha.stv = Math.Max(0, cha.stv - Rules.StageStaminaCost);
					}
					return Json("stv", cha.stv, "stt", cha.stt);
				}
				case "setEquip":
				{
					CharacterState cha = Slot(acc, Int(form, "slot"));
					int index = Int(form, "index");
					if (cha == null || index < 0 || index > 5)
					{
						return Fail("bad slot");
					}
					cha.equipmentSet[index] = Int(form, "uid");
					cha.equipmentSetBase[index] = Int(form, "base");
					return Json("success", 1);
				}
				case "setItem":
				{
					CharacterState cha = Slot(acc, Int(form, "charSlot"));
					if (cha == null)
					{
						return Fail("bad slot");
					}
					cha.itemSet = Int(form, "itemId");
					return Json("success", 1);
				}
				case "setActSkill":
				case "setPasSkill":
				{
					CharacterState cha = Slot(acc, Int(form, "slot"));
					int[] set = cha == null ? null : mode == "setActSkill" ? cha.skillActiveSet : cha.skillPassiveSet;
					int index = Int(form, "index");
					if (set == null || index < 0 || index >= set.Length)
					{
						return Fail("bad slot");
					}
					set[index] = Int(form, "skill");
					return Json("success", 1);
				}
				case "setActSkillMerc":
				case "setPasSkillMerc":
				{
					CharacterState cha = Slot(acc, Int(form, "slot"));
					if (cha == null)
					{
						return Fail("bad slot");
					}
					if (mode == "setActSkillMerc")
					{
						cha.mercSkillActiveSet = Int(form, "skill");
					}
					else
					{
						cha.mercSkillPassiveSet = Int(form, "skill");
					}
					return Json("success", 1);
				}
				case "upSkill":
					return this.UpgradeSkill(acc, Int(form, "charSlot"), Int(form, "skillId"));
				case "boostADS":
				{
					CharacterState cha = Playing(acc, Int(form, "charSlot"));
					if (cha == null)
					{
						return Fail("no character");
					}
					int action = Int(form, "action");
					if (action == 1)
					{
						cha.boostState = 1;
					}
					else if (action == 0)
					{
						cha.boostState = 0;
						cha.boostIndex = (cha.boostIndex + 1) % 3;
					}
					return Json("action", action, "state", cha.boostState, "index", cha.boostIndex);
				}
				case "delItemUse":
				{
					int id = Int(form, "baseId");
					int quantity = Int(form, "quantity");
					int index = acc.dataItemUsable.FindIndex(u => u.id == id && u.quan == quantity);
					if (index < 0)
					{
						return Fail("no such item");
					}
					acc.dataItemUsable.RemoveAt(index);
					return Text(id + "," + quantity);
				}
				case "delItemUseQuan":
				{
					int id = Int(form, "baseId");
					int left = Int(form, "quantity");
					while (left > 0)
					{
						UsableState item = acc.dataItemUsable.Find(u => u.id == id);
						if (item == null)
						{
							break;
						}
						int taken = Math.Min(left, item.quan);
						item.quan -= taken;
						left -= taken;
						if (item.quan <= 0)
						{
							acc.dataItemUsable.Remove(item);
						}
					}
					return new Reply(200, J(acc), "application/json");
				}
				case "delItemEquip":
				{
					int uid = Int(form, "uniqueId");
					if (acc.dataItemEquipment.RemoveAll(e => e.uid == uid) == 0)
					{
						return Fail("no such item");
					}
					return Text(uid.ToString());
				}
				case "upEquip":
					return this.UpgradeEquipment(acc, Int(form, "chaSlot"), Int(form, "uid"));
			}
			return Fail("unknown mode", 404);
		}

		private Reply UpgradeSkill(AccountState acc, int slot, int skillId)
		{
			CharacterState cha = Playing(acc, slot);
			if (cha == null)
			{
				return Fail("no character");
			}
			SkillState skill = cha.dataSkill.Find(s => s.id == skillId);
			int lv = skill == null || skill.lv <= 1 ? 1 : skill.lv;
			int cost = skillId > 900000000 ? Rules.SkillCostMercenary[Math.Min(lv, 9)] : Rules.SkillCost[Math.Min(lv, 9)];
			if (lv > 9 || acc.beru < cost)
			{
				return Fail("can't upgrade");
			}
			acc.beru -= cost;
			if (this.random.Next(100) < Rules.SkillChance[lv])
			{
				if (skill == null)
				{
					skill = new SkillState { id = skillId };
					cha.dataSkill.Add(skill);
				}
				skill.lv = lv + 1;
				return Json("beru", acc.beru, "id", skillId, "lv", skill.lv);
			}
			return Json("beru", acc.beru, "id", skillId, "lv", -1);
		}

		private Reply UpgradeEquipment(AccountState acc, int slot, int uid)
		{
			EquipmentState equip = acc.dataItemEquipment.Find(e => e.uid == uid);
			if (equip == null || equip.uc >= Rules.MaxUpgrade)
			{
				return Fail("can't upgrade");
			}
			int cost = Rules.UpgradeCost[Rules.EquipmentGroup(equip.id)][equip.uc];
			if (acc.beru < cost)
			{
				return Fail("not enough beru");
			}
			acc.beru -= cost;
			bool success = this.random.Next(100) < Rules.UpgradeChance[equip.uc];
			// As in the guest rule the stats are rerolled from the count before the attempt.
			Rules.RollUpgradeStats(equip, equip.uc, this.random);
			if (success)
			{
				equip.uc++;
			}
			List<object> pairs = new List<object> { "dataItemEquipment", new List<EquipmentState> { equip } };
			CharacterState cha = Playing(acc, slot);
			if (cha != null && cha.dataQuests.Count > 0)
			{
				List<int> done = this.QuestProgress(acc, cha, 2, 1);
				pairs.AddRange(new object[] { "quest", J(Set(cha.dataQuests)), "questInfo", J(Set(done.Select(i => new { id = i }))) });
			}
			pairs.AddRange(new object[] { "beru", acc.beru, "success", success ? "1" : "0" });
			return Json(pairs.ToArray());
		}

		//------------------------------------------------------------------- /FriendManager

		private AccountState Account(long id)
		{
			return this.accounts.FirstOrDefault(a => a.uniqueID == id);
		}

		private MailState SendMail(AccountState to, string title, string content, string from, int invitation, long fromId)
		{
			MailState mail = new MailState { id = this.nextMailId++, title = title, content = content, from = from, invitation = invitation, fromID = fromId, time = Now() };
			to.dataMails.Add(mail);
			return mail;
		}

		private Reply FriendManager(AccountState acc, string mode, Dictionary<string, string> form)
		{
			AccountState target = this.Account(Long(form, "targetId"));
			switch (mode)
			{
				case "getAll":
					return Json("friend", acc.dataFriend.Select(f => J(f)).ToList());
				case "request":
					if (target == null || target == acc)
					{
						return Json("msg", "unknown player");
					}
					if (acc.dataFriend.Any(f => f.ID == target.uniqueID))
					{
						return Json("msg", "already friends");
					}
					if (!target.dataMails.Any(m => m.invitation == 1 && m.fromID == acc.uniqueID))
					{
						this.SendMail(target, "Friend Request", acc.NickName + " wants to be your friend.", acc.NickName, 1, acc.uniqueID);
					}
					return Json("success", 1, "msg", "request sent");
				case "accept":
				{
					int mailId = Int(form, "mailId");
					acc.dataMails.RemoveAll(m => m.id == mailId);
					if (target == null)
					{
						return Fail("unknown player");
					}
					if (!acc.dataFriend.Any(f => f.ID == target.uniqueID))
					{
						acc.dataFriend.Add(new FriendState { ID = target.uniqueID, nickName = target.NickName });
					}
					if (!target.dataFriend.Any(f => f.ID == acc.uniqueID))
					{
						target.dataFriend.Add(new FriendState { ID = acc.uniqueID, nickName = acc.NickName });
					}
					return Json("ID", target.uniqueID, "nickName", target.NickName, "mailId", mailId);
				}
				case "remove":
				{
					long id = Long(form, "targetId");
					acc.dataFriend.RemoveAll(f => f.ID == id);
					if (target != null)
					{
						target.dataFriend.RemoveAll(f => f.ID == acc.uniqueID);
					}
					return Json("success", 1, "targetId", id);
				}
			}
			return Fail("unknown mode", 404);
		}

		//------------------------------------------------------------------- /GuildManager

		private void LeaveGuild(AccountState acc)
		{
			GuildState guild = acc.dataGuild;
			guild.guildMember.RemoveAll(m => m.ID == acc.uniqueID);
			acc.dataGuild = new GuildState();
			if (guild.guildMember.Count == 0)
			{
				this.guilds.Remove(guild.ID);
			}
			else if (guild.guildLeader == acc.uniqueID)
			{
				guild.guildLeader = guild.guildMember[0].ID;
			}
		}

		private Reply GuildManager(AccountState acc, string mode, Dictionary<string, string> form)
		{
			GuildState guild = acc.dataGuild;
			AccountState target = this.Account(Long(form, "targetId"));
			bool leader = guild.ID != -1 && guild.guildLeader == acc.uniqueID;
			switch (mode)
			{
				case "getData":
					return Json("data", J(guild));
				case "create":
				{
					string name = Str(form, "name").Trim();
					if (name.Length <= 5 || name.Length > 32 || this.guilds.Values.Any(g => string.Equals(g.guildName, name, StringComparison.OrdinalIgnoreCase)))
					{
						return Json("result", "nameInvalid");
					}
					if (guild.ID != -1 || acc.beru < Rules.GuildCostBeru || acc.token < Rules.GuildCostToken || !acc.dataCharacters.Any(c => c.State == 1 && c.lv >= 10))
					{
						return Json("result", "notAllowed");
					}
					acc.beru -= Rules.GuildCostBeru;
					acc.token -= Rules.GuildCostToken;
					GuildState created = new GuildState { ID = this.nextGuildId++, guildLeader = acc.uniqueID, guildName = name };
					created.guildMember.Add(new GuildMemberState { ID = acc.uniqueID, nickName = acc.NickName });
					this.guilds[created.ID] = created;
					acc.dataGuild = created;
					return Json("success", 1, "token", acc.token, "beru", acc.beru);
				}
				case "invite":
					if (guild.ID == -1 || target == null || target.dataGuild.ID != -1)
					{
						return Json("msg", "can't invite");
					}
					if (!target.dataMails.Any(m => m.invitation == 2 && m.fromID == guild.ID))
					{
						this.SendMail(target, "Guild Invitation", acc.NickName + " invites you to the guild " + guild.guildName + ".", guild.guildName, 2, guild.ID);
					}
					return Json("success", 1);
				case "accept":
				{
					int mailId = Int(form, "mailId");
					acc.dataMails.RemoveAll(m => m.id == mailId);
					if (guild.ID == -1 && this.guilds.TryGetValue(Int(form, "guilId"), out GuildState joined))
					{
						joined.guildMember.Add(new GuildMemberState { ID = acc.uniqueID, nickName = acc.NickName });
						acc.dataGuild = joined;
					}
					return Json("mailId", mailId);
				}
				case "kick":
					if (!leader || target == null || target == acc || target.dataGuild != guild)
					{
						return Fail("can't kick");
					}
					this.LeaveGuild(target);
					return Json("targetId", target.uniqueID);
				case "leave":
					if (guild.ID == -1)
					{
						return Fail("no guild");
					}
					this.LeaveGuild(acc);
					return Json("success", 1);
				case "promote":
					if (!leader || target == null || target.dataGuild != guild)
					{
						return Fail("can't promote");
					}
					guild.guildLeader = target.uniqueID;
					return Json("leader", guild.guildLeader);
			}
			return Fail("unknown mode", 404);
		}

		//------------------------------------------------------------------- /ShopManager

		private Reply ShopData()
		{
			List<ShopStore> stores = new List<ShopStore>();
			foreach (string[] keys in Rules.Stores)
			{
				ShopStore store = new ShopStore();
				foreach (string key in keys)
				{
					store.products.Add(new ShopProduct { Type = Rules.Bundles.Any(b => b.key == key) ? 0 : 1, key = key });
				}
				stores.Add(store);
			}
			StoreConfig config = new StoreConfig();
			for (int i = 0; i < Rules.Items.Length; i++)
			{
				if (Rules.Items[i].val[3] > 0)
				{
					string id = "product" + (i + 1);
					config.products.Add(new StoreProductKey { bbm = Rules.Items[i].key, bbmenc = "p" + i, android = id, iOS = id, type = 0 });
				}
			}
			var labels = Rules.Items.Select(x => new { x.key, x.label }).Concat(Rules.Bundles.Select(x => new { x.key, x.label })).Where(x => x.label != 0);
			var sales = Rules.Items.Select(x => new { x.key, x.sale }).Concat(Rules.Bundles.Select(x => new { x.key, x.sale })).Where(x => x.sale.Any(v => v > 0));
			return Json(
				"item", J(Set(Rules.Items)),
				"bundle", J(Set(Rules.Bundles)),
				"store0", J(stores[0]),
				"store1", J(stores[1]),
				"store2", J(stores[2]),
				"store3", J(stores[3]),
				"label", J(Set(labels)),
				"sale", J(Set(sales)),
				"config", J(config));
		}

		private Reply ShopBuy(AccountState acc, Dictionary<string, string> form)
		{
			string store = Str(form, "store");
			string key = Str(form, "productKey");
			int payMethod = Int(form, "payMethod");
			if (store == "iap")
			{
				// A platform purchase the client's store has already completed: bbmenc names it.
				int index = key.StartsWith("p", StringComparison.Ordinal) && int.TryParse(key.Substring(1), out int n) ? n : -1;
				if (index < 0 || index >= Rules.Items.Length || Rules.Items[index].val[3] <= 0)
				{
					return Fail("unknown product");
				}
				return this.Grant(acc, store, new[] { Rules.Items[index] });
			}
			int[] price;
			int[] sale;
			ShopItem[] goods;
			ShopBundle bundle = Int(form, "productType") == 0 ? Rules.Bundles.FirstOrDefault(b => b.key == key) : null;
			if (bundle != null)
			{
				price = bundle.price;
				sale = bundle.sale;
				goods = bundle.list.Select(k => Rules.Items.First(i => i.key == k)).ToArray();
			}
			else
			{
				ShopItem item = Rules.Items.FirstOrDefault(i => i.key == key);
				if (item == null)
				{
					return Fail("unknown product");
				}
				price = new[] { item.val[3], item.val[4], item.val[5] };
				sale = item.sale;
				goods = new[] { item };
			}
			if (payMethod != 1 && payMethod != 2)
			{
				return Fail("unknown pay method");
			}
			// Pay method 1 is tokens, 2 is beru; a sale price above 0 replaces the price.
			int cost = sale[payMethod] > 0 ? sale[payMethod] : price[payMethod];
			int balance = payMethod == 1 ? acc.token : acc.beru;
			if (cost <= 0 || balance < cost)
			{
				return Json("event", 0);
			}
			if (payMethod == 1)
			{
				acc.token -= cost;
			}
			else
			{
				acc.beru -= cost;
			}
			return this.Grant(acc, store, goods);
		}

		// Currency and expansions apply at once, boosters come back for the battle in progress,
		// other goods go to the mailbox.
		private Reply Grant(AccountState acc, string store, ShopItem[] goods)
		{
			List<object> pairs = new List<object>();
			MailState mail = null;
			List<UsableState> boosters = new List<UsableState>();
			bool slots = false;
			bool characters = false;
			foreach (ShopItem item in goods)
			{
				int id = item.val[1];
				int quantity = item.val[2];
				if (id >= 900000 && id < 900100)
				{
					acc.token += quantity;
				}
				else if (id >= 900100 && id < 900200)
				{
					acc.beru += quantity;
				}
				else if (id == 900200 || id == 900201)
				{
					acc.inventorySlot += quantity;
					slots = true;
				}
				else if (id == 900300)
				{
					for (int i = 0; i < quantity; i++)
					{
						acc.chaSlotTotal++;
						acc.dataCharacters.Add(Rules.EmptyCharacter());
					}
					characters = true;
				}
				else if (store == "booster")
				{
					boosters.Add(new UsableState { id = id, quan = quantity });
				}
				else
				{
					if (mail == null)
					{
						mail = this.SendMail(acc, "Purchase", "Thank you for your purchase.", "Shop", 0, 0);
					}
					if (item.val[0] == 1)
					{
						for (int i = 0; i < quantity; i++)
						{
							mail.itemEquipment.Add(new EquipmentState { id = id });
						}
					}
					else
					{
						mail.itemUsable.Add(new UsableState { id = id, quan = quantity });
					}
				}
			}
			pairs.AddRange(new object[] { "event", 1, "token", acc.token, "beru", acc.beru });
			if (mail != null)
			{
				pairs.AddRange(new object[] { "mail", J(mail) });
			}
			if (slots)
			{
				pairs.AddRange(new object[] { "invenSlot", acc.inventorySlot });
			}
			if (characters)
			{
				pairs.AddRange(new object[] { "character", J(Set(acc.dataCharacters)) });
			}
			if (boosters.Count > 0)
			{
				pairs.AddRange(new object[] { "booster", J(Set(boosters)) });
			}
			return Json(pairs.ToArray());
		}

		//------------------------------------------------------------------- /MailManager

		private Reply MailManager(AccountState acc, string mode, Dictionary<string, string> form)
		{
			int mailId = Int(form, "mailId");
			MailState mail = acc.dataMails.Find(m => m.id == mailId);
			switch (mode)
			{
				case "getAll":
					return Json("mail", acc.dataMails.Select(m => J(m)).ToList());
				case "setRead":
					if (mail != null)
					{
						mail.read = true;
					}
					return Json("mailId", mailId);
				case "delete":
					acc.dataMails.RemoveAll(m => m.id == mailId);
					return Json("mailId", mailId);
				case "getAttach":
				{
					if (mail == null)
					{
						return Fail("no such mail");
					}
					// As the guest rule merges: usable items fill the stacks of their id up to the
					// stack size and open new stacks for the rest; each equipment takes a slot.
					List<UsableState> stacks = acc.dataItemUsable.Select(u => new UsableState { id = u.id, quan = u.quan }).ToList();
					int required = mail.itemEquipment.Count;
					foreach (UsableState u in mail.itemUsable)
					{
						int remain = u.quan;
						foreach (UsableState stack in stacks.Where(x => x.id == u.id && x.quan < Rules.UsableStack))
						{
							int add = Math.Min(Rules.UsableStack - stack.quan, remain);
							stack.quan += add;
							remain -= add;
						}
						for (; remain > 0; remain -= Rules.UsableStack, required++)
						{
							stacks.Add(new UsableState { id = u.id, quan = Math.Min(Rules.UsableStack, remain) });
						}
					}
					int empty = acc.inventorySlot - (acc.dataItemUsable.Count + acc.dataItemEquipment.Count);
					if (required > empty)
					{
						return Json("event", 2, "slot", required);
					}
					acc.dataItemUsable = stacks;
					foreach (EquipmentState e in mail.itemEquipment)
					{
						acc.dataItemEquipment.Add(new EquipmentState { id = e.id, uid = NewUid(acc), uc = e.uc, up = (int[])e.up.Clone() });
					}
					acc.dataMails.Remove(mail);
					return Json("event", 1, "flagUse", mail.itemUsable.Count > 0, "flagEquip", mail.itemEquipment.Count > 0, "data", J(acc), "mailId", mailId);
				}
			}
			return Fail("unknown mode", 404);
		}

		//------------------------------------------------------------------- /QuestManager

		// Six daily quests per character: three, and a follow-up for each that unlocks with tokens.
		private void RefreshQuests(CharacterState cha)
		{
			long now = Now();
			if (cha.dataQuests.Count == 6 && cha.questTime > 0 && DateTimeOffset.FromUnixTimeSeconds(cha.questTime).ToLocalTime().Date == DateTimeOffset.FromUnixTimeSeconds(now).ToLocalTime().Date)
			{
				return;
			}
			cha.questTime = (int)now;
			cha.questUnlock = 0;
			cha.dataQuests = new List<QuestState>();
			for (int i = 0; i < 6; i++)
			{
				int objective = this.random.Next(1, 7);
				int target = objective == 1 || objective == 2 || objective == 6 ? this.random.Next(1, 4) : this.random.Next(5, 21);
				int reward = (i < 3 ? 100 : 300) * target;
				cha.dataQuests.Add(new QuestState { param = new[] { objective, target, 0, reward, 0 } });
			}
		}

		// Adds progress to the character's open quests of one objective; completed ones pay their
		// beru and are returned by index (a follow-up counts only once unlocked behind a done quest).
		private List<int> QuestProgress(AccountState acc, CharacterState cha, int objective, int amount)
		{
			List<int> done = new List<int>();
			for (int i = 0; i < cha.dataQuests.Count && amount > 0; i++)
			{
				int[] p = cha.dataQuests[i].param;
				bool open = i < 3 || (cha.dataQuests[i - 3].param[4] == 1 && (cha.questUnlock & (1 << (i - 3))) != 0);
				if (open && p[0] == objective && p[4] == 0)
				{
					p[2] = Math.Min(p[1], p[2] + amount);
					if (p[2] >= p[1])
					{
						p[4] = 1;
						acc.beru += p[3];
						done.Add(i);
					}
				}
			}
			return done;
		}

		private Reply QuestManager(AccountState acc, string mode, Dictionary<string, string> form)
		{
			CharacterState cha = Playing(acc, Int(form, "chaSlot"));
			if (cha == null)
			{
				return Fail("no character");
			}
			switch (mode)
			{
				case "getData":
					this.RefreshQuests(cha);
					return Json("time", cha.questTime, "unlock", cha.questUnlock, "data", cha.dataQuests);
				case "unlockQuest":
				{
					int quest = Int(form, "questId");
					if (quest < 0 || quest > 2 || acc.token < Rules.QuestUnlockCost || (cha.questUnlock & (1 << quest)) != 0)
					{
						return Fail("can't unlock");
					}
					acc.token -= Rules.QuestUnlockCost;
					cha.questUnlock |= 1 << quest;
					return Json("unlock", cha.questUnlock, "token", acc.token);
				}
				case "battleQuest":
				{
					if (cha.dataQuests.Count == 0)
					{
						return Json("state", 0);
					}
					List<int> done = this.QuestProgress(acc, cha, 1, 1);
					done.AddRange(this.QuestProgress(acc, cha, 3, Int(form, "skill")));
					done.AddRange(this.QuestProgress(acc, cha, 4, Int(form, "overdrive")));
					done.AddRange(this.QuestProgress(acc, cha, 5, Int(form, "xceed")));
					done.AddRange(this.QuestProgress(acc, cha, 6, Int(form, "booster")));
					return Json("state", 1, "quest", J(Set(cha.dataQuests)), "beru", acc.beru, "complete", J(Set(done.Select(i => new { id = i }))));
				}
			}
			return Fail("unknown mode", 404);
		}

		//------------------------------------------------------------------- /Battle

		private static int Field(JsonNode node, string key)
		{
			JsonNode value = node is JsonObject obj && obj.TryGetPropertyValue(key, out JsonNode v) ? v : null;
			return value is JsonValue jv && jv.TryGetValue(out double d) ? (int)d : 0;
		}

		private Reply Battle(AccountState acc, string mode, Dictionary<string, string> form)
		{
			switch (mode)
			{
				case "save":
				{
					CharacterState cha = Playing(acc, Int(form, "chaSlot"));
					if (cha == null)
					{
						return Fail("no character");
					}
					string data = Str(form, "data");
					cha.saveBattle = JsonNode.Parse(data);
					return new Reply(200, data, "application/json");
				}
				case "continue":
					if (acc.token < Rules.ContinueCost)
					{
						return Fail("not enough token");
					}
					acc.token -= Rules.ContinueCost;
					return Json("token", acc.token);
			}
			return Fail("unknown mode", 404);
		}

		/// <summary>
		/// Reads wave, score, time (ms) and, when present, reward (beru) from the client's battle
		/// save JSON. Exp is 10 per wave plus 1 per 100 score (doubled by the exp booster); beru is
		/// the reward, else score / 10 (doubled after an ad). A verified account gets the new
		/// state back under auth; a guest applies exp and beru itself against maxLv.
		/// </summary>
		private Reply BattleReward(AccountState acc, Dictionary<string, string> form)
		{
			JsonNode save = JsonNode.Parse(Str(form, "data"));
			int wave = Field(save, "wave");
			int score = Field(save, "score");
			int time = Field(save, "time");
			int beru = save is JsonObject o && o.ContainsKey("reward") ? Field(save, "reward") : score / 10;
			int exp = wave * 10 + score / 100;
			int doubled = Int(form, "double") == 1 ? 1 : 0;
			if (doubled == 1)
			{
				beru *= 2;
			}
			if (Int(form, "boostExp") == 1)
			{
				exp *= 2;
			}
			CharacterState cha = acc == null ? null : Playing(acc, Int(form, "chaSlot"));
			if (acc != null && cha == null)
			{
				return Fail("no character");
			}
			bool levelUp = false;
			List<object> pairs = new List<object>();
			if (cha != null)
			{
				RefreshStamina(cha);
				cha.exp += exp;
				while (cha.lv < Rules.MaxLevel && cha.exp >= Rules.ExpToNext(cha.lv))
				{
					cha.exp -= Rules.ExpToNext(cha.lv);
					cha.lv++;
					levelUp = true;
				}
				cha.exp = cha.lv >= Rules.MaxLevel ? Math.Min(cha.exp, Rules.ExpToNext(cha.lv)) : cha.exp;
				if (levelUp)
				{
					cha.stv = Math.Max(cha.stv, Rules.StaminaMax(cha.lv));
					cha.stt = Now();
				}
				acc.beru += beru;
				int[] r = cha.dataBattle.data;
				r[0]++;
				r[1] = Math.Max(r[1], score);
				if (wave > r[3] || (wave == r[3] && time < r[2]))
				{
					r[2] = time;
					r[3] = wave;
				}
				cha.saveBattle = new JsonObject();
				pairs.AddRange(new object[] { "auth", 1, "lv", cha.lv, "exp", cha.exp, "stv", cha.stv, "stt", cha.stt, "beru", acc.beru, "record", J(cha.dataBattle) });
				if (acc.dataGuild.ID != -1)
				{
					long start = SeasonStart();
					long previous = cha.guildRank[0] == acc.dataGuild.ID && cha.guildRank[2] >= start ? cha.guildRank[1] : 0;
					cha.guildRank = new long[] { acc.dataGuild.ID, previous + score, Now() };
					pairs.AddRange(new object[] { "guildScore", J(Set(cha.guildRank)), "rankGuild", J(this.RankGuild()) });
				}
				pairs.AddRange(new object[] { "rankSolo", J(this.RankSolo()) });
			}
			var result = new { exp, beru, score, wave, time, quest = new List<object>(), levelUp };
			pairs.AddRange(new object[] { "result", J(result), "double", doubled, "maxLv", Rules.MaxLevel });
			return Json(pairs.ToArray());
		}
	}
}
