using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The steps the social jobs share: verified accounts (a Facebook token each) registering,
	/// making a character and signing in again on their device, against the shared server stand-in.
	/// </summary>
	internal static class Social
	{
		// A name the server has not seen in this run (its rule: 6 to 32 of a-z, A-Z, 0-9, _).
		public static string NewName(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		public static Device Verified()
		{
			return new Device { Environment = { { "FB_ACCESS_TOKEN", NewName("token_") } } };
		}

		// A device whose guest save (the player's earlier play as a guest) the register step moves
		// to the new account.
		public static Device VerifiedWithGuestSave(string guestSave)
		{
			Device device = Verified();
			Directory.CreateDirectory(device.SavesFolder);
			File.WriteAllText(Path.Combine(device.SavesFolder, "GuestData.json"), guestSave);
			return device;
		}

		// Facebook sign-in with a new token: the nickname is typed and checked, then the transfer
		// (Yes to the prompt when the device holds a guest save) makes the account.
		public static string[] Register(string nickName, bool transferGuestSave)
		{
			return new string[] { "wait 7", "UIInitialize.loginMethod 1", "wait 2", "UIInitialize.nickNameSet", "type " + nickName, "wait 0.1",
				"UIInitialize.nickNameSetOK", "wait 1", transferGuestSave ? "UINotice.buttonEvent 2" : "wait 0", "wait 3", "UIInitialize.loginStartGame", "wait 2" };
		}

		public static readonly string[] CreateInSlot0 = { "UICharacterManager.selectCharacter 0", "UICharacterManager.selectCreateCharacter", "wait 1",
			"UICharacterManager.createSetName" };

		// The character in slot 0, named on the touch keyboard.
		public static string[] Create(string name)
		{
			return Steps(CreateInSlot0, "type " + name, "wait 0.2", "UICharacterManager.createCharacter", "wait 2");
		}

		public static readonly string[] EnterLobby = { "UICharacterManager.selectCharacter 0", "UICharacterManager.selectEnterLobby", "wait 3" };

		// Taps the other player's unit label in the lobby (the units spawn one by one over 6 s).
		public static string[] TapUnit(string nickName)
		{
			return new string[] { "wait 3", "tap " + nickName, "wait 1" };
		}

		// The same device signs in again with its cookie.
		public static readonly string[] SignIn = { "wait 7", "UIInitialize.loginMethod 1", "wait 4", "UIInitialize.loginStartGame", "wait 2" };

		public static string[] Steps(params object[] parts)
		{
			return parts.SelectMany(p => p is string ? new string[] { (string)p } : (string[])p).ToArray();
		}
	}

	/// <summary>
	/// Jobs 9 and 22 as players run them: the lobby hub with another player's unit, and the mail.
	/// </summary>
	public class SocialJobTests
	{
		// Job 9: a player opens the tutorial, walks in the lobby, taps another player's unit, sees it
		// in the inspect panel and sends a friend request.
		[Fact]
		public void LobbyGuestIsInspectedAndGetsAFriendRequest()
		{
			string other = Social.NewName("Guest_");
			string otherHero = Social.NewName("Hero_");
			Social.Verified().Run(Social.Steps(Social.Register(other, false), Social.Create(otherHero)));

			string output = Social.Verified().Run(Social.Steps(Social.Register(Social.NewName("Host_"), false), Social.Create(Social.NewName("Hero_")),
				Social.EnterLobby, "UILobby.openTutorial", "UILobby.characterInputMove 1", "wait 0.5", "UILobby.characterInputStop", "UILobby.characterInputMove -1", "wait 0.5",
				"UILobby.characterInputStop", Social.TapUnit(other), "texts", "UILobby.guestUnitInspectInvite 1", "wait 1", "texts"));

			Assert.Contains("Application.OpenURL: https://www.youtube.com/watch?v=", output);
			Assert.Contains("</size></color>\\n" + otherHero, output);
			Assert.Contains("guestUnitInspectTexts[0]: " + other, output);
			Assert.Contains("guestUnitInspectTexts[1]: " + otherHero, output);
			Assert.Contains("Request [Friend Request] Success", output);
			Assert.Contains("textContent: Your friend request has been sent successfully.", output);
			Assert.DoesNotContain("Exception", output);
		}

		// Job 22: a player whose inventory is full of potion stacks (moved from the guest save)
		// buys potions twice: the first mail tops up the last stack, the second needs a new one.
		[Fact]
		public void MailIsReadClaimedIntoTheInventoryOrRefusedWhenFullAndDeleted()
		{
			// 60 of 60 slots: the starting gear and 58 potion stacks, the last one 5 short of 99.
			string stacks = string.Join(",", Enumerable.Repeat("{\"id\":30,\"quan\":99}", 57)) + ",{\"id\":30,\"quan\":94}";
			Device device = Social.VerifiedWithGuestSave("{\"chaSlotTotal\":1,\"beru\":1000,\"token\":50,\"dataItemUsable\":[" + stacks + "],"
				+ "\"dataCharacters\":[{\"State\":1,\"Name\":\"" + Social.NewName("Hero_") + "\",\"classType\":100,\"lv\":1,\"stv\":32,\"stt\":"
				+ DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"equipmentSet\":[1,2,-1,-1,-1,-1],\"equipmentSetBase\":[300000,350000,-1,-1,-1,-1]}],"
				+ "\"dataItemEquipment\":[{\"id\":300000,\"uid\":1},{\"id\":350000,\"uid\":2}]}");
			string[] buyPotions = { "UILobby.modeSelect 14", "wait 1", "UILobby.tabSelect 2", "wait 1", "tap \"Stamina Potion x5\"", "wait 0.5",
				"UIShop.shopCheckoutSetMethod 2", "UIShop.shopBuy", "wait 0.5", "UIShop.shopCheckoutConfirm", "wait 1", "UINotice.buttonEvent 0",
				"UILobby.modeSelect 20", "wait 1", "texts", "tap \"MailListPool/uiText[0]: Purchase\"", "wait 1", "texts", "UICustomize.mailGetAttachment", "wait 1", "texts" };
			string output = device.Run(Social.Steps(Social.Register(Social.NewName("Mail_"), true), Social.EnterLobby, buyPotions, buyPotions,
				"UICustomize.mailDelete", "wait 0.5", "UINotice.buttonEvent 1", "wait 1", "texts"));

			string[] claims = output.Split("Request [Mail Get Attach] Success");
			Assert.Equal(3, claims.Length);
			// Each mail arrives unread (inbox count, unread count) and is read once selected.
			Assert.Contains("mailContentText[9]: 1\n01_UI/mailShareContentGroup/mailContentText[10]: 1", claims[0].Replace("\r", string.Empty));
			Assert.Contains("mailContentText[10]: 0", claims[0]);
			Assert.Equal(2, Regex.Matches(output, @"Request \[Mail Set Read\] Success").Count);
			// The first claim fills the last stack; the inventory the server sends back holds 58
			// full stacks and the mail is gone.
			string inventory = claims[1].Split('\n').First(l => l.Contains("\"dataItemUsable\""));
			Assert.Equal(58, Regex.Matches(inventory, "\\{\"id\":30,\"quan\":99\\}").Count);
			Assert.Contains("mailContentText[9]: 0", claims[1].Split("Request [Shop Buy Item]")[0]);
			// The second does not fit: the notice, and the mail stays until it is deleted.
			Assert.Contains("mailContentText[13]: Your inventory slot is not enough.\\nRequired 1 empty slot", claims[2]);
			string[] deleted = claims[2].Split("Request [Mail Delete] Success");
			Assert.Contains("mailContentText[9]: 1", deleted[0]);
			Assert.Contains("mailContentText[9]: 0", deleted[1]);
		}
	}

	/// <summary>
	/// Jobs 23 and 24 as players run them: friends and a guild between two devices.
	/// </summary>
	public class GroupJobTests
	{
		// Job 23: a request from the lobby arrives as an invitation mail; the accepted friend is
		// listed, the profile comes from the friend's unit data, and the friend is removed.
		[Fact]
		public void FriendRequestIsAcceptedByMailViewedAndRemoved()
		{
			string nick = Social.NewName("Friend_");
			Device device = Social.Verified();
			device.Run(Social.Steps(Social.Register(nick, false), Social.Create(Social.NewName("Hero_"))));
			string asker = Social.NewName("Asker_");
			string askerHero = Social.NewName("Hero_");
			Social.Verified().Run(Social.Steps(Social.Register(asker, false), Social.Create(askerHero), Social.EnterLobby,
				Social.TapUnit(nick), "UILobby.guestUnitInspectInvite 1", "wait 1"));

			string output = device.Run(Social.Steps(Social.SignIn, Social.EnterLobby, "UILobby.modeSelect 20", "wait 1", "UILobby.tabSelect 1", "wait 1",
				"tap \"MailListPool/uiText[0]: Friend Request\"", "wait 1", "texts", "UICustomize.mailAccept", "wait 1", "UILobby.modeSelect 13", "wait 1",
				"tap \"AccountListPool/uiText[0]: " + asker + "\"", "wait 1", "texts", "UICustomize.groupFriendRemove", "wait 0.5", "UINotice.buttonEvent 1", "wait 1", "texts"));

			Assert.Contains("mailContentText[4]: " + asker + " wants to be your friend.", output);
			Assert.Contains("Request [Friend Accept] Success", output);
			string[] removed = output.Split("Request [Friend Remove] Success");
			Assert.Contains("groupListTotalText[0]: 1/40", removed[0]);
			Assert.Contains("Request [Unit Data] Success", removed[0]);
			Assert.Contains("groupProfileTexts[0]: " + asker, removed[0]);
			Assert.Contains("groupProfileTexts[2]: " + askerHero, removed[0]);
			Assert.Contains("groupListTotalText[0]: 0/40", removed[1]);
			Assert.DoesNotContain("AccountListPool/uiText[0]: " + asker, removed[1]);
		}

		// Job 24: a level 10 player (from the guest save) with 1000 beru and 30 tokens founds a
		// guild after an invalid name, invites a player from the lobby, who accepts by mail; the
		// leader kicks the member and, alone, disbands the guild.
		[Fact]
		public void GuildIsFoundedJoinedByInvitationKickedAndDisbanded()
		{
			string member = Social.NewName("Member_");
			Device memberDevice = Social.Verified();
			memberDevice.Run(Social.Steps(Social.Register(member, false), Social.Create(Social.NewName("Hero_"))));
			string leader = Social.NewName("Leader_");
			string guild = Social.NewName("Guild ");
			Device leaderDevice = Social.VerifiedWithGuestSave("{\"chaSlotTotal\":1,\"beru\":1000,\"token\":30,\"dataCharacters\":[{\"State\":1,\"Name\":\""
				+ Social.NewName("Hero_") + "\",\"classType\":100,\"lv\":10,\"stv\":50,\"stt\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds()
				+ ",\"equipmentSet\":[1,2,-1,-1,-1,-1],\"equipmentSetBase\":[300000,350000,-1,-1,-1,-1]}],"
				+ "\"dataItemEquipment\":[{\"id\":300000,\"uid\":1},{\"id\":350000,\"uid\":2}]}");
			string founded = leaderDevice.Run(Social.Steps(Social.Register(leader, true), Social.EnterLobby, "UILobby.modeSelect 13", "wait 1", "UILobby.tabSelect 1", "wait 1",
				"UICustomize.groupGuildCreateSetName", "type " + new string('G', 33), "wait 0.1", "UICustomize.groupGuildCreate", "wait 0.5", "UINotice.buttonEvent 1", "wait 1",
				"texts", "UINotice.buttonEvent 0", "UICustomize.groupGuildCreateSetName", "type " + guild, "wait 0.1", "UICustomize.groupGuildCreate", "wait 0.5",
				"UINotice.buttonEvent 1", "wait 1", "texts", "UILobby.modeSelect 0", "wait 1", Social.TapUnit(member), "UILobby.guestUnitInspectInvite 0", "wait 1", "texts"));
			string joined = memberDevice.Run(Social.Steps(Social.SignIn, Social.EnterLobby, "UILobby.modeSelect 20", "wait 1", "UILobby.tabSelect 1", "wait 1",
				"tap \"MailListPool/uiText[0]: Guild Invitation\"", "wait 1", "UICustomize.mailAccept", "wait 1", "UILobby.modeSelect 13", "wait 1", "UILobby.tabSelect 1", "wait 1", "texts"));
			string left = leaderDevice.Run(Social.Steps(Social.SignIn, Social.EnterLobby, "UILobby.modeSelect 13", "wait 1", "UILobby.tabSelect 1", "wait 1",
				"tap \"AccountListPool/uiText[0]: " + member + "\"", "wait 1", "texts", "UICustomize.groupGuildMemberKick", "wait 0.5", "UINotice.buttonEvent 1", "wait 1", "texts",
				"UICustomize.groupGuildProfileDisband", "wait 0.5", "UINotice.buttonEvent 1", "wait 1", "texts"));

			Assert.Contains("textContent: Your guild name is invalid please try again.", founded);
			Assert.Contains("Request [Guild Create] Success", founded);
			string[] created = founded.Split("Request [Guild Data] Success");
			Assert.Contains("groupGuildProfileText[0]: " + guild, created[1]);
			Assert.Contains("AccountListPool/uiText[0]: " + leader + "\\nGuild Master", created[1]);
			Assert.Contains("textPlayerBeru: 0", created[1]);
			Assert.Contains("textPlayerToken: 0", created[1]);
			Assert.Contains("textContent: Your guild invitation has been sent successfully.", founded);
			Assert.Contains("Request [Guild Accept] Success", joined);
			Assert.Contains("groupListTotalText[1]: 2/30", joined);
			Assert.Contains("groupGuildProfileText[0]: " + guild, joined);
			string[] kicked = left.Split("Request [Guild Kick] Success");
			Assert.Contains("groupListTotalText[1]: 2/30", kicked[0]);
			Assert.Contains("groupProfileTexts[0]: " + member, kicked[0]);
			Assert.Contains("groupListTotalText[1]: 1/30", kicked[1]);
			string[] disbanded = kicked[1].Split("Request [Guild Leave] Success");
			Assert.Contains("groupListTotalText[1]: 0/30", disbanded[1]);
			Assert.Contains("groupGuildCreateText[0]: Your Guild Name", disbanded[1]);
		}
	}

	/// <summary>
	/// The rules the social jobs rest on, through the game's own code in-process: a guest's mail
	/// attachments merge into the inventory only when they fit, and the guild replies keep the
	/// leader and the members that the group panel's checks read.
	/// </summary>
	[Collection("In-process engine")]
	public class SocialRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
		}

		static DataStateMail Mail(int id, List<DataStateItemUsable> usable, List<DataStateItemEquipment> equipment)
		{
			return new DataStateMail { id = id, itemUsable = usable, itemEquipment = equipment };
		}

		[Fact]
		public void GuestClaimsMailAttachmentsOnlyWhenTheyFit()
		{
			string saves = InProcessGame.Start();
			NetworkManager.main.Guest_Initialize();
			DataStateAccount account = DataManager.dataAccount;
			// Four slots, one free: a stack of 97 potions (of 99 a stack) and two pieces of gear.
			account.inventorySlot = 4;
			account.dataItemUsable = new List<DataStateItemUsable> { new DataStateItemUsable { id = 30, quan = 97 } };
			account.dataItemEquipment = new List<DataStateItemEquipment> { new DataStateItemEquipment { id = 300000, uid = 1 }, new DataStateItemEquipment { id = 350000, uid = 2 } };
			// Two potions top up the stack and the gear takes the free slot (its uid 1 is taken).
			account.dataMails.Add(Mail(1, new List<DataStateItemUsable> { new DataStateItemUsable { id = 30, quan = 2 } },
				new List<DataStateItemEquipment> { new DataStateItemEquipment { id = 350009, uid = 1 } }));
			// Then one more potion needs a new stack, and no slot is left.
			account.dataMails.Add(Mail(2, new List<DataStateItemUsable> { new DataStateItemUsable { id = 30, quan = 1 } }, new List<DataStateItemEquipment>()));

			NetworkManager.main.reqMailGetAttach(1);

			Assert.Equal(new[] { 99 }, account.dataItemUsable.Select(u => u.quan).ToArray());
			Assert.Equal(new[] { 300000, 350000, 350009 }, account.dataItemEquipment.Select(e => e.id).ToArray());
			Assert.Equal(3, account.dataItemEquipment.Select(e => e.uid).Distinct().Count());
			Assert.Equal(new[] { 2 }, account.dataMails.Select(m => m.id).ToArray());

			NetworkManager.main.reqMailGetAttach(2);

			Assert.Equal(new[] { 99 }, account.dataItemUsable.Select(u => u.quan).ToArray());
			Assert.Equal(3, account.dataItemEquipment.Count);
			Assert.Equal(new[] { 2 }, account.dataMails.Select(m => m.id).ToArray());
			// The guest save holds the merge and the mail left waiting.
			DataStateAccount saved = JsonUtility.FromJson<DataStateAccount>(File.ReadAllText(Path.Combine(saves, "GuestData.json")));
			Assert.Equal(99, saved.dataItemUsable[0].quan);
			Assert.Equal(2, saved.dataMails.Single().id);
		}

		[Fact]
		public void GuildRepliesMoveTheLeadershipAndTheMembersTheActiveCountReads()
		{
			InProcessGame.Start();
			DataStateAccount account = DataManager.dataAccount;
			account.accountType = DataStateAccount.AccountTypes.Verified;
			account.uniqueID = 7;
			DataManager.rankGuildData.timeStart = 1000;
			DataManager.rankGuildData.timeEnd = 2000;
			// Active characters at level 10 or more that reached wave 3 count (the account's own and
			// member 8's from the cached guild units; member 9 is not cached), with their score for
			// this guild in this event.
			account.dataCharacters = new List<DataStateCharacter> { Character(12, 3, 3, 500, 1500), Character(9, 5, 3, 900, 1500), Character(15, 2, 3, 900, 1500),
				Character(11, 3, 3, 300, 2500) };
			DataStateUnit cached = new DataStateUnit { uniqueID = 8 };
			cached.dataCharacters.Add(Character(10, 4, 3, 200, 1200));
			cached.dataCharacters.Add(Character(20, 9, 4, 700, 1200));
			DataManager.unitData_Guild.Add(cached);
			account.dataGuild = new DataStateGuild { ID = 3, guildLeader = 7, guildName = "Testers" };
			foreach (long id in new long[] { 7, 8, 9 })
			{
				account.dataGuild.guildMember.Add(new DataStateGuildMember { ID = id });
			}
			Assert.True(account.isGuildLeader());

			int active = 0, level = 0, score = 0;
			account.dataGuild.getActiveCharacterData(ref active, ref level, ref score);
			// Levels 12, 11, 10 and 20; scores 500 and 200 (the others are of another event or guild).
			Assert.Equal(new[] { 4, 13, 700 }, new[] { active, level, score });

			NetworkManager.main.recGuildKick("{\"targetId\":9}");
			Assert.Equal(new long[] { 7, 8 }, account.dataGuild.guildMember.Select(m => m.ID).ToArray());
			NetworkManager.main.recGuildPromote("{\"leader\":8}");
			Assert.False(account.isGuildLeader());
			Assert.Equal(8, account.dataGuild.guildLeader);
			NetworkManager.main.recGuildLeave("{\"success\":1}");
			Assert.Equal(-1, account.dataGuild.ID);
			Assert.Empty(account.dataGuild.guildMember);
			Assert.False(account.isGuildLeader());
		}

		// A character of the guild event: level, wave reached, guild id, score, and its time.
		static DataStateCharacter Character(int lv, int wave, int guildId, int guildScore, long time)
		{
			DataStateCharacter cha = new DataStateCharacter { State = DataStateCharacter.States.Active, lv = lv };
			cha.dataBattle.data = new int[] { 1, guildScore, 60000, wave };
			cha.guildRank = new long[] { guildId, guildScore, time };
			return cha;
		}
	}
}
