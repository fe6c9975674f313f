using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BestHTTP;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules the server jobs rest on, through NetworkManager in-process: a request's outcome
	/// reaches one of its two actions, a failed loadout request frees the lobby, the login reply's
	/// account as the screens read it, and the shop reply as the shop tabs read it.
	/// </summary>
	[Collection("In-process engine")]
	public class NetworkRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
		}

		[Fact]
		public void RequestHandsEachOutcomeToItsActionAndATimeoutToTheError()
		{
			using (Loopback server = new Loopback(delegate(ReceivedRequest r)
			{
				switch (r.Path)
				{
					case "/Echo":
						return new Answer { Body = "{\"mode\":\"" + r.Field("mode") + "\"}" };
					case "/Broken":
						return new Answer { Status = 500, Body = "{}" };
					case "/Slow":
						return new Answer { Body = "{}", DelayMilliseconds = 3000 };
				}
				return null;
			}))
			{
				InProcessGame.Start();
				List<string> outcomes = new List<string>();
				Action<string, string> send = delegate(string title, string path)
				{
					NetworkManager.Request(title, path, 1, delegate(string text) { outcomes.Add(title + " reply " + text); },
						delegate { outcomes.Add(title + " error"); }, true, "mode", "probe", "name", "Rowan");
				};

				Config.systemConfig.server = server.Url;
				send("ok", "/Echo");
				Assert.True(EngineHost.RunUntil(() => outcomes.Count == 1, 10f));
				Assert.Equal("ok reply {\"mode\":\"probe\"}", outcomes[0]);
				// The device id goes first, then the caller's pairs in order.
				ReceivedRequest sent = server.Requests.First();
				Assert.Equal(new[] { "device", "mode", "name" }, sent.Fields.Select(f => f.Key).ToArray());
				Assert.Equal(new[] { DataManager.main.getDeviceID(), "probe", "Rowan" }, sent.Fields.Select(f => f.Value).ToArray());

				send("status 500", "/Broken");
				Assert.True(EngineHost.RunUntil(() => outcomes.Count == 2, 10f));
				Assert.Equal("status 500 error", outcomes[1]);

				Config.systemConfig.server = Loopback.Refusing();
				send("refused", "/Echo");
				Assert.True(EngineHost.RunUntil(() => outcomes.Count == 3, 10f));
				Assert.Equal("refused error", outcomes[2]);

				// A request that outlives its time limit has no reply: it fails too.
				TimeSpan limit = HTTPManager.RequestTimeout;
				HTTPManager.RequestTimeout = TimeSpan.FromSeconds(1);
				try
				{
					Config.systemConfig.server = server.Url;
					send("slow", "/Slow");
					EngineHost.Run(2.5f);
				}
				finally
				{
					HTTPManager.RequestTimeout = limit;
				}
				Assert.Equal(new[] { "slow error" }, outcomes.Skip(3));
			}
		}

		// The lobby's loadout requests of a verified account: a failed one or one that times out
		// closes the lobby's connecting block at once.
		[Fact]
		public void FailedOrTimedOutLoadoutRequestFreesTheLobby()
		{
			using (Loopback server = new Loopback(r => new Answer { Body = "{}", DelayMilliseconds = r.Field("mode") == "setItem" ? 3000 : 0 }))
			{
				InProcessGame.Start();
				Config.systemConfig.server = server.Url;
				InProcessGame.GuestWithCharacter(100, "Rowan_Blade");
				EngineHost.LoadScene("scn003_Lobby");
				Assert.True(EngineHost.RunUntil(() => UILobby.main != null, 5f));
				EngineHost.Run(1f);
				DataManager.dataAccount.accountType = DataStateAccount.AccountTypes.Verified;
				GameObject block = UILobby.main.hudConnectingBlock;

				Config.systemConfig.server = Loopback.Refusing();
				NetworkManager.main.reqSetEquipment(0, 0, 1, 300001);
				Assert.True(block.activeSelf);
				Assert.True(EngineHost.RunUntil(() => !block.activeSelf, 3f));

				TimeSpan limit = HTTPManager.RequestTimeout;
				HTTPManager.RequestTimeout = TimeSpan.FromSeconds(1);
				try
				{
					Config.systemConfig.server = server.Url;
					NetworkManager.main.reqSetItem(0, 30);
					Assert.True(block.activeSelf);
					Assert.True(EngineHost.RunUntil(() => !block.activeSelf, 3f));
				}
				finally
				{
					HTTPManager.RequestTimeout = limit;
				}
			}
		}

		[Fact]
		public void VerifiedLoginReplyBecomesTheAccountTheScreensRead()
		{
			// The account as the server keeps it (DataStateAccount JSON), sent as a string in "data".
			string account = "{\"uniqueID\":4242,\"NickName\":\"Rowan\",\"chaSlotTotal\":3,\"chaPlayingSlot\":1,\"accountType\":1,\"verifiedType\":1,"
				+ "\"beru\":1234,\"token\":7,\"inventorySlot\":40,"
				+ "\"dataCharacters\":[{\"State\":0},{\"State\":1,\"Name\":\"Rowan_Blade\",\"classType\":100,\"lv\":12,\"equipmentSet\":[5,-1,-1,-1,-1,-1],"
				+ "\"equipmentSetBase\":[300009,-1,-1,-1,-1,-1],\"dataSkill\":[{\"id\":100400000,\"lv\":3}],\"saveBattle\":{\"wave\":2,\"group\":2,\"score\":300}}],"
				+ "\"dataItemEquipment\":[{\"id\":300009,\"uid\":5,\"uc\":2,\"up\":[0,9,0,1]}],"
				+ "\"dataItemUsable\":[{\"id\":30,\"quan\":99},{\"id\":30,\"quan\":4}],"
				+ "\"dataMails\":[{\"id\":9,\"title\":\"Gift\",\"itemUsable\":[{\"id\":31,\"quan\":2}]}],"
				+ "\"dataGuild\":{\"ID\":3,\"guildLeader\":4242,\"guildName\":\"Oaks\"}}";
			using (Loopback server = new Loopback(r => r.Path == "/Authentication" && r.Field("mode") == "FBLogin"
				? new Answer { Body = JsonSerializer.Serialize(new { status = 1, data = account }) }
				: null))
			{
				FB.AccessTokenSetting = "token-rowan";
				InProcessGame.StartAtLogin(server.Url);
				UIInitialize.main.loginMethod(1);
				Assert.True(EngineHost.RunUntil(() => DataManager.dataAccount.accountType == DataStateAccount.AccountTypes.Verified, 10f));
				ReceivedRequest login = server.Requests.First();
				Assert.Equal("token-rowan", login.Field("token"));
				Assert.Equal(DataManager.main.getDeviceID(), login.Field("device"));
			}

			DataStateAccount rowan = DataManager.dataAccount;
			Assert.Equal(new object[] { 4242L, "Rowan", 1234, 7, 40, 3 }, new object[] { rowan.uniqueID, rowan.NickName, rowan.beru, rowan.token, rowan.inventorySlot, rowan.chaSlotTotal });
			DataStateCharacter blade = rowan.getCurrentCharacter();
			Assert.Equal("Rowan_Blade", blade.Name);
			Assert.Equal(DataBaseCharacter.types.Swordsman, blade.classType);
			Assert.Equal(3, blade.GetSkillLevel(100400000));
			Assert.True(blade.saveBattleAvailable());
			DataStateItemEquipment sword = rowan.getItemEquipment(blade.equipmentSet[0]);
			Assert.Equal(300009, sword.id);
			Assert.Equal(9, sword.getUpgradeValue(DataBaseItemEquipment.Effect.Parameters.Attack));
			Assert.Equal(103, rowan.GetItemUsable_Quantity(30));
			Assert.True(Assert.Single(rowan.dataMails).ChkAttachment());
			Assert.True(rowan.isGuildLeader());
		}

		[Fact]
		public void ShopReplyFillsTheCatalogueAsTheShopTabsReadIt()
		{
			// As the shop server sends it: each section is JSON encoded as a string; the label and
			// sale sections update products the catalogue already holds.
			string reply = JsonSerializer.Serialize(new Dictionary<string, string>
			{
				{ "item", "{\"data\":[{\"key\":\"bbm.i.currency.900001.100\",\"label\":0,\"val\":[0,900001,100,99,0,0],\"sale\":[0,0,0]},"
					+ "{\"key\":\"bbm.i.item.30.5\",\"label\":0,\"val\":[2,30,5,0,0,500],\"sale\":[0,0,0]}]}" },
				{ "bundle", "{\"data\":[{\"key\":\"bbm.b.item.starter\",\"label\":0,\"desc\":[\"Starter \\\"Pack\\\"\",\"Potions \u2013 and beru.\"],"
					+ "\"list\":[\"bbm.i.item.30.5\",\"bbm.i.currency.900001.100\"],\"price\":[0,15,0],\"sale\":[0,0,0]}]}" },
				{ "store0", "{\"products\":[{\"Type\":1,\"key\":\"bbm.i.currency.900001.100\"}]}" },
				{ "store2", "{\"products\":[{\"Type\":1,\"key\":\"bbm.i.item.30.5\"},{\"Type\":0,\"key\":\"bbm.b.item.starter\"}]}" },
				{ "label", "{\"data\":[{\"key\":\"bbm.i.item.30.5\",\"label\":2},{\"key\":\"bbm.b.item.starter\",\"label\":1}]}" },
				{ "sale", "{\"data\":[{\"key\":\"bbm.b.item.starter\",\"sale\":[0,12,0]}]}" }
			});
			using (Loopback server = new Loopback(r => r.Path == "/ShopManager" && r.Field("mode") == "getData" ? new Answer { Body = reply } : null))
			{
				InProcessGame.Start();
				Config.systemConfig.server = server.Url;
				NetworkManager.main.reqShopData();
				Assert.True(EngineHost.RunUntil(() => PremiumShop.initialized, 10f));

				// The currency tab: its product found by key among the items, priced in hundredths.
				PremiumShop.product currency = Assert.Single(PremiumShop.Currency.products);
				Assert.Equal(99, FindItem(currency).val[3]);

				// The item tab: an item and a bundle, each found in the list its type names.
				Assert.Equal(new[] { PremiumShop.product.type.Item, PremiumShop.product.type.Bundle }, PremiumShop.Items.products.Select(p => p.Type).ToArray());
				PremiumShop.item potion = FindItem(PremiumShop.Items.products[0]);
				Assert.Equal(new[] { 2, 30, 5, 0, 0, 500 }, potion.val);
				Assert.Equal(PremiumShop.productLabel.labelType.Hot, potion.label);
				PremiumShop.bundle starter = PremiumShop.allBundle.data.Single(b => b.key == PremiumShop.Items.products[1].key);
				Assert.Equal(new[] { "Starter \"Pack\"", "Potions \u2013 and beru." }, starter.desc);
				Assert.Equal(PremiumShop.productLabel.labelType.New, starter.label);
				Assert.Equal(new[] { 0, 15, 0 }, starter.price);
				Assert.Equal(new[] { 0, 12, 0 }, starter.sale);
				// The bundle's contents, as the bundle view pages through them.
				Assert.All(starter.list, key => Assert.Contains(PremiumShop.allItem.data, i => i.key == key));

				// Sections the reply leaves out stay empty.
				Assert.Empty(PremiumShop.Avatar.products);
				Assert.Empty(PremiumShop.Booster.products);
			}
		}

		// The shop's lookup of an item row: the first catalogue item with the product's key.
		static PremiumShop.item FindItem(PremiumShop.product product)
		{
			Assert.Equal(PremiumShop.product.type.Item, product.Type);
			PremiumShop.item item = PremiumShop.allItem.data.FirstOrDefault(i => i.key == product.key);
			Assert.NotNull(item);
			return item;
		}
	}
}
