using System;
using System.Linq;
using Facebook.Unity;
using ServerStandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.Players;

namespace Tests
{
	/// <summary>
	/// Jobs 20, 21, 25 and 26 as a player runs them: the start program against the server
	/// stand-in, signed in with a new verified account.
	/// </summary>
	public class ShopJobTests
	{
		// From the lobby into a battle, with the other player's character as the mercenary.
		static readonly string[] battle = { "UILobby.modeSelect 1", "wait 1", "UILobby.mercenarySelect 0", "wait 1",
			"UILobby.missionMercenarySelect 0", "UILobby.mercenarySelectConfirm", "wait 6" };

		// A battle takes another player's character along as the mercenary: one made once for the run.
		static readonly Lazy<string> otherPlayer = new Lazy<string>(delegate()
		{
			return Verified().Run(Steps(Register(NewName("Other")), Create(0, null, NewName("Hero"))));
		});

		// Job 20: a potion pack bought with beru in the lobby shop (to the mailbox), an inventory
		// expansion bought with tokens, a second one the tokens left can't pay for, then a booster
		// from the battle's pause shop, which is refused once owned.
		[Fact]
		public void BuyWithInGameCurrencyUpdatesBalancesAndRefusesWhenShort()
		{
			Assert.Contains("Request [Create New Character] Success", otherPlayer.Value);
			string output = Verified().Run(Steps(ToLobby(NewName("Buyer"), NewName("Hero"), 4),
				"UILobby.modeSelect 14", "wait 2", "UILobby.tabSelect 2", "wait 1", "tap Stamina Potion x5", "wait 0.5",
				"UIShop.shopBuy", "wait 1", "texts", "UIShop.shopCheckoutConfirm", "wait 2", "texts",
				"UILobby.modeSelect 11", "wait 2", "UICustomize.invenExpandSlot 10", "wait 1", "UIShop.shopCheckoutConfirm", "wait 2", "texts",
				"UICustomize.invenExpandSlot 10", "wait 1", "UIShop.shopCheckoutConfirm", "wait 2", "texts",
				battle,
				"UIPlay.pauseTrigger true", "UIPlay.pauseShopOpen", "wait 1", "UIPlay.shopTab 1", "wait 1", "tap EXP Booster x1", "wait 0.5",
				"UIShop.shopBuy", "wait 1", "UIShop.shopCheckoutConfirm", "wait 2", "texts", "UIShop.shopBuy", "wait 1", "texts"));

			Assert.Contains("shopCheckoutText[2]: 500", output);
			Assert.Contains("textContent: Item purchase complete, the item has been sent into your mailbox.", output);
			Assert.Contains("textPlayerBeru: 500", output);
			Assert.Matches(@"textContent: Item purchase complete\r?\n", output);
			Assert.Contains("textPlayerToken: 15", output);
			Assert.Contains("textContent: You don't have enough currency to purchse this item.", output);
			Assert.Contains("shopMenuText[1]: 10", output);
			Assert.Contains("textContent: Item purchase complete.", output);
			Assert.Contains("textContent: You already have this Booster.", output);
		}

		// Job 21: the billing stand-in answers unpaid, so the store never opens: a token package
		// started from the shop is not bought, nothing is sent and nothing granted.
		[Fact]
		public void BuyWithRealMoneyIsDeclinedByTheStore()
		{
			string output = Verified().Run(Steps(ToLobby(NewName("Buyer"), NewName("Hero"), 4),
				"UILobby.modeSelect 14", "wait 2", "tap Token Package (100)", "wait 0.5", "UIShop.shopBuy", "wait 2", "texts"));

			Assert.Contains("Billing failed to initialize!", output);
			Assert.Contains("shopContentTexts[3]: 0.99", output);
			Assert.Contains("BuyProductID FAIL. Not initialized.", output);
			Assert.DoesNotContain("Request [Shop Buy Item]", output);
			Assert.Contains("textPlayerToken: 50", output);
		}

		// Job 25: the day's quests on the profile tab; unlocking a follow-up spends tokens.
		[Fact]
		public void DailyQuestsShowAndUnlockingSpendsTokens()
		{
			string output = Verified().Run(Steps(ToLobby(NewName("Buyer"), NewName("Hero"), 4),
				"UILobby.modeSelect 30", "wait 2", "texts", "UICustomize.questUnlock 1", "wait 1", "texts",
				"UICustomize.questUnlockConfirm true", "wait 2", "texts"));

			Assert.Matches(@"profileTabContentGroup\[0\]/questUI\[2\]/uiText\[2\]: \d+/0", output);
			Assert.Contains("questUnlockGroup/questTexts[1]: 10", output);
			Assert.Contains("Request [Quest Unlock] Success", output);
			Assert.Contains("textPlayerToken: 40", output);
		}

		// Job 26: on a server of its own (so that no other run outranks it), a player's battle puts
		// it on the solo board, under the season countdown; then the guild board's reward table.
		[Fact]
		public void RankingsShowTheBoardsCountdownAndRewards()
		{
			using (GameServer server = new GameServer(Server.FreePort()))
			{
				server.Start();
				Device other = Verified();
				other.ServerUrl = server.Url.TrimEnd('/');
				Assert.Contains("Request [Create New Character] Success", other.Run(Steps(Register(NewName("Other")), Create(0, null, NewName("Hero")))));
				string nickname = NewName("Ranked");
				Device device = Verified();
				device.ServerUrl = other.ServerUrl;
				string output = device.Run(Steps(ToLobby(nickname, NewName("Hero"), 4), battle,
					"UIPlay.waveReportOpenProcess true", "wait 4", "UIPlay.waveReportAction 0", "wait 0.5", "UIPlay.rewardAction 0",
					"wait 3", "UIPlay.rewardEnd", "wait 6", "UILobby.modeSelect 40", "wait 2", "texts", "UICustomize.rankModeToggle 1",
					"UICustomize.rankModeJump 4", "wait 1", "UICustomize.rankRewardOpen", "wait 1", "texts"));

				Assert.Contains("Request [Battle Reward] Success", output);
				Assert.Contains("rankScrollArea/contentRect/RankPool/uiText[0]: " + nickname, output);
				Assert.Matches(@"leaderLeagueText\[6\]: \d\d:\d\d:\d\d", output);
				Assert.Contains("leaderLeagueText[4]: 40", output);
				Assert.Contains("rankRewardTexts[12]: GUILD RANKING REWARD", output);
				Assert.Contains("rankRewardTexts[3]: 50000", output);
			}
		}
	}

	/// <summary>
	/// The rules jobs 20, 21 and 25 rest on, through the game's own code in-process: a store
	/// purchase reaches the server only when the store itself completes it, the Shop Buy reply as
	/// the handler applies it, and a quest unlock and a battle's progress as the quests read them.
	/// </summary>
	[Collection("In-process engine")]
	public class ShopJobRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
		}

		// A verified account made at the server stand-in through the login screen: a new Facebook
		// user picks a nickname and registers without a guest save.
		static void RegisterAtTheServer()
		{
			InProcessGame.StartAtLogin(Server.Url);
			UIInitialize.main.loginMethod(1);
			Assert.True(EngineHost.RunUntil(() => UIInitialize.main.nickNameGroup.gameObject.activeInHierarchy, 15f));
			UIInitialize.main.nickNameText.text = NewName("Payer");
			UIInitialize.main.nickNameSetOK();
			Assert.True(EngineHost.RunUntil(() => DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Verified && PremiumShop.initialized, 15f));
		}

		[Fact]
		public void OnlyAPurchaseTheStoreCompletesIsGranted()
		{
			FB.AccessTokenSetting = "payer" + Guid.NewGuid().ToString("N");
			RegisterAtTheServer();
			const string package = "bbm.i.currency.900001.100";
			int tokens = DataManager.dataAccount.token;

			// The billing stand-in never opens the store: the shop's purchase goes nowhere.
			Assert.Empty(StoreManager.storeMetaData);
			StoreManager.main.BuyProductID(package);
			EngineHost.Run(2f);
			Assert.Equal(tokens, DataManager.dataAccount.token);

			// Opened by the test, the store lists the package at its price, and still declines a
			// purchase the game starts.
			TestStore.Initialize(0.99m, "USD");
			ProductMetadata metadata = StoreManager.storeMetaData[package];
			Assert.Equal(0.99m, metadata.localizedPrice);
			StoreManager.main.BuyProductID(package);
			EngineHost.Run(2f);
			Assert.Equal(tokens, DataManager.dataAccount.token);

			// Paid through the store (its product id is the listed title): StoreManager validates
			// the receipt and the server grants the package.
			Assert.Equal(PurchaseProcessingResult.Complete, TestStore.CompletePurchase(metadata.localizedTitle));
			Assert.True(EngineHost.RunUntil(() => DataManager.dataAccount.token == tokens + 100, 10f));
		}

		[Fact]
		public void ShopBuyReplyAppliesWhatItCarriesAndEventZeroChangesNothing()
		{
			string character = "{\"State\":1,\"Name\":\"Rowan_Blade\",\"classType\":100}";
			string empty = "{\"State\":0,\"Name\":\"\"}";
			using (Loopback server = new Loopback(delegate(ReceivedRequest r)
			{
				switch (r.Field("productKey"))
				{
					case "bbm.i.expand.900300.1":
						return new Answer { Body = "{\"event\":1,\"token\":0,\"beru\":500,\"character\":\"{\\\"data\\\":[" + character.Replace("\"", "\\\"") + "," + empty.Replace("\"", "\\\"") + "]}\"}" };
					case "bbm.i.item.30.5":
						return new Answer { Body = "{\"event\":1,\"token\":50,\"beru\":500,\"mail\":\"{\\\"id\\\":7,\\\"title\\\":\\\"Purchase\\\",\\\"itemUsable\\\":[{\\\"id\\\":30,\\\"quan\\\":5}]}\"}" };
					case "bbm.i.expand.900200.5":
						return new Answer { Body = "{\"event\":1,\"token\":30,\"beru\":500,\"invenSlot\":65}" };
				}
				return null;
			}))
			{
				InProcessGame.Start();
				Config.systemConfig.server = server.Url;
				DataStateAccount account = DataManager.dataAccount;
				account.accountType = DataStateAccount.AccountTypes.Verified;
				account.token = 50;
				account.beru = 1000;

				NetworkManager.main.reqShopBuyItem("item", 1, "bbm.i.item.30.5", 2);
				Assert.True(EngineHost.RunUntil(() => account.dataMails.Count == 1, 10f));
				Assert.Equal(500, account.beru);
				Assert.Equal(new[] { "30x5" }, account.dataMails[0].itemUsable.Select(i => i.id + "x" + i.quan));

				NetworkManager.main.reqShopBuyItem("expand", 1, "bbm.i.expand.900200.5", 1);
				Assert.True(EngineHost.RunUntil(() => account.inventorySlot == 65, 10f));
				Assert.Equal(30, account.token);

				// The slot count follows the character list the reply carries.
				NetworkManager.main.reqShopBuyItem("expand", 1, "bbm.i.expand.900300.1", 1);
				Assert.True(EngineHost.RunUntil(() => account.token == 0, 10f));
				Assert.Equal(2, account.chaSlotTotal);
				Assert.Equal(new[] { "Rowan_Blade", string.Empty }, account.dataCharacters.Select(c => c.Name));

				// Too little currency, answered where no lobby or battle screen is open (the select
				// screen): nothing of the account changes and no notice is opened.
				NetworkManager.main.recShopBuyItem("{\"event\":0}");
				Assert.Equal(new[] { 0, 500, 65, 2, 1 }, new[] { account.token, account.beru, account.inventorySlot, account.chaSlotTotal, account.dataMails.Count });

				// Each request names the store, the product type, the key and the pay method.
				ReceivedRequest first = server.Requests.First();
				Assert.Equal(new[] { "device", "mode", "store", "productType", "productKey", "payMethod" }, first.Fields.Select(f => f.Key).ToArray());
				Assert.Equal(new[] { "buyItem", "item", "1", "bbm.i.item.30.5", "2" }, first.Fields.Skip(1).Select(f => f.Value).ToArray());
			}
		}

		[Fact]
		public void UnlockedFollowUpCountsAsActiveAndBattleProgressCompletesQuests()
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			// Quest 0 is done; the follow-up of each quest i is quest i + 3.
			string quests = "{\"time\":" + now + ",\"unlock\":0,\"data\":[{\"param\":[1,1,1,100,1]},{\"param\":[3,5,2,500,0]},{\"param\":[4,5,0,500,0]},"
				+ "{\"param\":[2,2,0,600,0]},{\"param\":[5,9,0,900,0]},{\"param\":[6,1,0,300,0]}]}";
			string done = "{\"data\":[{\"param\":[1,1,1,100,1]},{\"param\":[3,5,5,500,1]},{\"param\":[4,5,0,500,0]},"
				+ "{\"param\":[2,2,0,600,0]},{\"param\":[5,9,0,900,0]},{\"param\":[6,1,0,300,0]}]}";
			using (Loopback server = new Loopback(delegate(ReceivedRequest r)
			{
				switch (r.Field("mode"))
				{
					case "getData":
						return new Answer { Body = quests };
					case "unlockQuest":
						return new Answer { Body = "{\"unlock\":" + (1 << int.Parse(r.Field("questId"))) + ",\"token\":40}" };
					case "battleQuest":
						// The skills used complete quest 1; the list and the notices come as JSON strings.
						return new Answer { Body = "{\"state\":1,\"beru\":1500,\"quest\":\"" + done.Replace("\"", "\\\"") + "\",\"complete\":\"{\\\"data\\\":[{\\\"id\\\":1}]}\"}" };
				}
				return null;
			}))
			{
				InProcessGame.Start();
				Config.systemConfig.server = server.Url;
				DataStateAccount account = DataManager.dataAccount;
				account.accountType = DataStateAccount.AccountTypes.Verified;
				account.token = 50;
				account.dataCharacters = new System.Collections.Generic.List<DataStateCharacter> { new DataStateCharacter { State = DataStateCharacter.States.Active, Name = "Rowan_Blade" } };
				account.chaPlayingSlot = 0;
				DataStateCharacter cha = account.getCurrentCharacter();
				Assert.True(cha.ChkRefreshQuest());

				NetworkManager.main.reqQuestData(0);
				Assert.True(EngineHost.RunUntil(() => cha.dataQuests.Count == 6, 10f));
				Assert.False(cha.ChkRefreshQuest());
				Assert.Equal(2, cha.getActiveQuest());

				NetworkManager.main.reqUnlockQuest(0, 0);
				Assert.True(EngineHost.RunUntil(() => account.token == 40, 10f));
				Assert.Equal(1, cha.questUnlock);
				Assert.Equal(3, cha.getActiveQuest());
				Assert.Equal(new[] { "0", "0" }, new[] { server.Requests.Last().Field("chaSlot"), server.Requests.Last().Field("questId") });

				// After a battle: the progress reply replaces the list, pays its beru and queues the
				// lobby banner for the quest it completed.
				NetworkManager.main.reqQuestBattleUpdate(0, 3, 0, 0, 0);
				Assert.True(EngineHost.RunUntil(() => account.beru == 1500, 10f));
				Assert.Equal(new[] { 5, 1 }, new[] { cha.dataQuests[1].param[2], cha.dataQuests[1].param[4] });
				Assert.Equal(new[] { 1 }, DataManager.questCompleteNotices.Select(n => n.id));
				Assert.Equal(2, cha.getActiveQuest());
			}
		}
	}
}
