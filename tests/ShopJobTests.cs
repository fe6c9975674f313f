using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Jobs 20, 21, 25 and 26 as a player runs them: the start program against the server
	/// stand-in, signed in with a new verified account.
	/// </summary>
	public class ShopJobTests
	{
		// A name the server has not seen in this run (its rule: 6 to 32 of a-z, A-Z, 0-9, _).
		static string NewName(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		// A device signed in with a new Facebook user: nickname, register, then select screen.
		static Device Verified()
		{
			Device device = new Device();
			device.Environment["FB_ACCESS_TOKEN"] = NewName("token");
			return device;
		}

		static string[] Register()
		{
			return new string[] { "wait 7", "UIInitialize.loginMethod 1", "wait 3", "UIInitialize.nickNameSet", "type " + NewName("Buyer"), "wait 0.2",
				"UIInitialize.nickNameSetOK", "wait 3", "UIInitialize.loginStartGame", "wait 2" };
		}

		// From the select screen: a character in slot 0, then the lobby.
		static string[] CreateAndEnterLobby()
		{
			return new string[] { "UICharacterManager.selectCharacter 0", "UICharacterManager.selectCreateCharacter", "wait 1",
				"UICharacterManager.createSetName", "type " + NewName("Hero"), "wait 0.2", "UICharacterManager.createCharacter", "wait 3",
				"UICharacterManager.selectEnterLobby", "wait 12" };
		}

		static string[] Then(params string[][] parts)
		{
			return parts.SelectMany(p => p).ToArray();
		}

		// Job 20: a character slot bought with tokens on the select screen, a potion pack bought
		// with beru in the lobby shop (to the mailbox), then an inventory expansion the tokens left
		// can't pay for.
		[Fact]
		public void BuyWithInGameCurrencyUpdatesBalancesAndRefusesWhenShort()
		{
			string output = Verified().Run(Then(Register(),
				new string[] { "UICharacterManager.selectExpandSlot", "wait 1", "texts", "UIShop.shopCheckoutConfirm", "wait 3", "texts" },
				CreateAndEnterLobby(),
				new string[] { "UILobby.modeSelect 14", "wait 2", "UILobby.tabSelect 2", "wait 1", "tap Stamina Potion x5", "wait 0.5",
					"UIShop.shopBuy", "wait 1", "texts", "UIShop.shopCheckoutConfirm", "wait 2", "texts",
					"UILobby.modeSelect 11", "wait 2", "UICustomize.invenExpandSlot 5", "wait 1", "UIShop.shopCheckoutConfirm", "wait 2", "texts" }));

			Assert.Contains("shopCheckoutText[0]: Character Slot Expansion x1", output);
			Assert.Contains("selectList_ContentRect/List3/uiText[3]: 4", output);
			Assert.Contains("shopCheckoutText[2]: 500", output);
			Assert.Contains("textContent: Item purchase complete, the item has been sent into your mailbox.", output);
			Assert.Contains("textPlayerBeru: 500", output);
			Assert.Contains("textPlayerToken: 0", output);
			Assert.Contains("textContent: You don't have enough currency to purchse this item.", output);
		}

		// Job 21: the billing stand-in answers unpaid, so the store never opens: a token package
		// started from the shop is not bought, nothing is sent and nothing granted.
		[Fact]
		public void BuyWithRealMoneyIsDeclinedByTheStore()
		{
			string output = Verified().Run(Then(Register(), CreateAndEnterLobby(),
				new string[] { "UILobby.modeSelect 14", "wait 2", "tap Token Package (100)", "wait 0.5", "UIShop.shopBuy", "wait 2", "texts" }));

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
			string output = Verified().Run(Then(Register(), CreateAndEnterLobby(),
				new string[] { "UILobby.modeSelect 30", "wait 2", "texts", "UICustomize.questUnlock 1", "wait 1", "texts",
					"UICustomize.questUnlockConfirm true", "wait 2", "texts" }));

			Assert.Matches(@"profileTabContentGroup\[0\]/questUI\[2\]/uiText\[2\]: \d+/0", output);
			Assert.Contains("questUnlockGroup/questTexts[1]: 10", output);
			Assert.Contains("Request [Quest Unlock] Success", output);
			Assert.Contains("textPlayerToken: 40", output);
		}

		// Job 26: the leaderboard with its season countdown, the guild board and its reward table.
		[Fact]
		public void RankingsShowTheBoardsCountdownAndRewards()
		{
			string output = Verified().Run(Then(Register(), CreateAndEnterLobby(),
				new string[] { "UILobby.modeSelect 40", "wait 2", "texts", "UICustomize.rankModeToggle 1", "UICustomize.rankModeJump 4", "wait 1",
					"UICustomize.rankRewardOpen", "wait 1", "texts" }));

			Assert.Contains("Request [Ranking Data] Success", output);
			Assert.Contains("rankScrollArea/contentRect/RankPool/uiText[3]: GOLD", output);
			Assert.Matches(@"leaderLeagueText\[6\]: \d\d:\d\d:\d\d", output);
			Assert.Contains("leaderLeagueText[4]: 40", output);
			Assert.Contains("rankRewardTexts[12]: GUILD RANKING REWARD", output);
			Assert.Contains("rankRewardTexts[3]: 50000", output);
		}
	}
}
