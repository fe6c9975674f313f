using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Tests.Players;

namespace Tests
{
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
			string other = NewName("Guest_");
			string otherHero = NewName("Hero_");
			Verified().Run(Steps(Register(other), Create(0, null, otherHero)));

			string output = Verified().Run(Steps(Register(NewName("Host_")), Create(0, null, NewName("Hero_")),
				EnterLobby(3, 0), "UILobby.openTutorial", "UILobby.characterInputMove 1", "wait 0.5", "UILobby.characterInputStop", "UILobby.characterInputMove -1", "wait 0.5",
				"UILobby.characterInputStop", TapUnit(other), "texts", "UILobby.guestUnitInspectInvite 1", "wait 1", "texts"));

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
			Device device = WithGuestSave(Verified(), "{\"chaSlotTotal\":1,\"beru\":1000,\"token\":50,\"dataItemUsable\":[" + stacks + "],"
				+ "\"dataCharacters\":[{\"State\":1,\"Name\":\"" + NewName("Hero_") + "\",\"classType\":100,\"lv\":1,\"stv\":32,\"stt\":"
				+ DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"equipmentSet\":[1,2,-1,-1,-1,-1],\"equipmentSetBase\":[300000,350000,-1,-1,-1,-1]}],"
				+ "\"dataItemEquipment\":[{\"id\":300000,\"uid\":1},{\"id\":350000,\"uid\":2}]}");
			string[] buyPotions = { "UILobby.modeSelect 14", "wait 1", "UILobby.tabSelect 2", "wait 1", "tap \"Stamina Potion x5\"", "wait 0.5",
				"UIShop.shopCheckoutSetMethod 2", "UIShop.shopBuy", "wait 0.5", "UIShop.shopCheckoutConfirm", "wait 1", "UINotice.buttonEvent 0",
				"UILobby.modeSelect 20", "wait 1", "texts", "tap \"MailListPool/uiText[0]: Purchase\"", "wait 1", "texts", "UICustomize.mailGetAttachment", "wait 1", "texts" };
			string output = device.Run(Steps(Register(NewName("Mail_"), true), EnterLobby(3, 0), buyPotions, buyPotions,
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
			string nick = NewName("Friend_");
			Device device = Verified();
			device.Run(Steps(Register(nick), Create(0, null, NewName("Hero_"))));
			string asker = NewName("Asker_");
			string askerHero = NewName("Hero_");
			Verified().Run(Steps(Register(asker), Create(0, null, askerHero), EnterLobby(3, 0),
				TapUnit(nick), "UILobby.guestUnitInspectInvite 1", "wait 1"));

			string output = device.Run(Steps(SignIn, EnterLobby(3, 0), "UILobby.modeSelect 20", "wait 1", "UILobby.tabSelect 1", "wait 1",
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
			string member = NewName("Member_");
			Device memberDevice = Verified();
			memberDevice.Run(Steps(Register(member), Create(0, null, NewName("Hero_"))));
			string leader = NewName("Leader_");
			string guild = NewName("Guild ");
			Device leaderDevice = WithGuestSave(Verified(), "{\"chaSlotTotal\":1,\"beru\":1000,\"token\":30,\"dataCharacters\":[{\"State\":1,\"Name\":\""
				+ NewName("Hero_") + "\",\"classType\":100,\"lv\":10,\"stv\":50,\"stt\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds()
				+ ",\"equipmentSet\":[1,2,-1,-1,-1,-1],\"equipmentSetBase\":[300000,350000,-1,-1,-1,-1]}],"
				+ "\"dataItemEquipment\":[{\"id\":300000,\"uid\":1},{\"id\":350000,\"uid\":2}]}");
			string founded = leaderDevice.Run(Steps(Register(leader, true), EnterLobby(3, 0), "UILobby.modeSelect 13", "wait 1", "UILobby.tabSelect 1", "wait 1",
				"UICustomize.groupGuildCreateSetName", "type " + new string('G', 33), "wait 0.1", "UICustomize.groupGuildCreate", "wait 0.5", "UINotice.buttonEvent 1", "wait 1",
				"texts", "UINotice.buttonEvent 0", "UICustomize.groupGuildCreateSetName", "type " + guild, "wait 0.1", "UICustomize.groupGuildCreate", "wait 0.5",
				"UINotice.buttonEvent 1", "wait 1", "texts", "UILobby.modeSelect 0", "wait 1", TapUnit(member), "UILobby.guestUnitInspectInvite 0", "wait 1", "texts"));
			string joined = memberDevice.Run(Steps(SignIn, EnterLobby(3, 0), "UILobby.modeSelect 20", "wait 1", "UILobby.tabSelect 1", "wait 1",
				"tap \"MailListPool/uiText[0]: Guild Invitation\"", "wait 1", "UICustomize.mailAccept", "wait 1", "UILobby.modeSelect 13", "wait 1", "UILobby.tabSelect 1", "wait 1", "texts"));
			string left = leaderDevice.Run(Steps(SignIn, EnterLobby(3, 0), "UILobby.modeSelect 13", "wait 1", "UILobby.tabSelect 1", "wait 1",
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
	/// The rules the friend and guild jobs rest on, through the game's own code in-process: a friend
	/// request's reply with the list, and the guild replies that keep the leader and the members
	/// that the group panel's checks read.
	/// </summary>
	[Collection("In-process engine")]
	public class SocialRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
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

		// A friend request's reply may carry the friend list (a JSON string of the list): it
		// becomes the account's friends.
		[Fact]
		public void FriendRequestReplyWithTheListReplacesTheFriends()
		{
			InProcessGame.Start();
			DataManager.dataAccount.dataFriend.Add(new DataStateFriend { ID = 3, nickName = "Gone_Friend" });
			NetworkManager.main.recFriendRequest("{\"success\":1,\"msg\":\"sent\",\"data\":\"[{\\\"ID\\\":8,\\\"nickName\\\":\\\"Oak_Friend\\\"}]\"}");
			Assert.Equal(new[] { "8 Oak_Friend" }, DataManager.dataAccount.dataFriend.Select(f => f.ID + " " + f.nickName));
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
