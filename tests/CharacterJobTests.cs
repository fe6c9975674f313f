using System;
using System.IO;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;
using static Tests.Players;

namespace Tests
{
	/// <summary>
	/// Jobs 6, 7, 8, 10, 11, 12 and 13 as a player runs them: the start program against the server
	/// stand-in, as a guest or, where the requests differ, with a verified account.
	/// </summary>
	public class CharacterJobTests
	{
		// Job 6: a name the rule refuses gets its notice; the next one makes the character.
		[Fact]
		public void GuestCreatesACharacterAfterAnInvalidName()
		{
			string output = new Device().Run(Steps(GuestToSelect, Create(0, 2, "ab"), "texts", "UINotice.buttonEvent 0",
				"UICharacterManager.createSetName", "type Mage_Maker", "wait 0.2", "UICharacterManager.createCharacter", "wait 2", "texts"));

			string[] screens = output.Split("textContent: Your character name is invalid please try again.");
			Assert.Equal(2, screens.Length);
			Assert.DoesNotContain("List0/uiGameObject[0]/uiText[0]:", screens[0]);
			Assert.Contains("List0/uiGameObject[0]/uiText[0]: Mage_Maker", screens[1]);
			Assert.Contains("List0/uiGameObject[0]/uiText[1]: 1", screens[1]);
			Assert.Contains("[01_UI/groupCharacterSelectPanel]", screens[1]);
		}

		// Job 7 (and the server's create rules): a name in use is refused in another slot; after
		// the 30 s countdown the server empties the slot, so the same name makes a new character.
		[Fact]
		public void VerifiedDeleteCountsDownThenFreesTheSlotAndTheName()
		{
			Device device = Verified();
			string hero = NewName("Hero_");
			string output = device.Run(Steps(Register(), Create(0, 0, hero), Create(1, 1, hero), "texts", "UINotice.buttonEvent 0",
				"UICharacterManager.leaveCreateScreen", "wait 1", "UICharacterManager.selectCharacter 0", "UICharacterManager.deleteCharacter", "wait 3", "texts",
				"wait 30", "texts", Create(0, 1, hero), "texts"));

			Assert.Contains("textContent: Your character name is already exist please try again.", output);
			Assert.Matches("deleteText: Character will be deleted in 2[6-9] seconds", output);
			string[] after = output.Split("Request [Delete Character] Success")[1].Split("Request [Create New Character] Success");
			Assert.Equal(2, after.Length);
			Assert.DoesNotContain("List0/uiGameObject[0]/uiText[0]:", after[0]);
			Assert.DoesNotContain("[01_UI/groupDelete]", after[0]);
			Assert.DoesNotContain("textContent:", after[1]);
			Assert.Contains("List0/uiGameObject[0]/uiText[0]: " + hero, after[1]);
		}

		// Job 8: the guest's character enters the lobby, where another player's character walks
		// as a guest.
		[Fact]
		public void ChosenCharacterEntersTheLobbyWithOtherPlayersAround()
		{
			Device other = Verified();
			other.Run(Steps(Register(), Create(0, 2, NewName("Other_"))));
			string hero = NewName("Lobby_");
			string output = new Device().Run(Steps(GuestToSelect, Create(0, 0, hero), "UICharacterManager.selectCharacter 0", "wait 0.5", EnterLobby(), "texts"));

			Assert.Contains("Lobby  Lobby", output);
			Assert.Contains("[01_UI/hudMenuLobby_Group]", output);
			Assert.Contains("textPlayerName: " + hero, output);
			Assert.Contains("textPlayerStamina: 32/32", output);
			Assert.Matches(@"Unit Label 0/uiText\[0\]: <color=#FFFFAAFF><size=26>\w+</size></color>\\n\w+", output);
		}

		// Job 10: the weapon is taken off and put back (the attack follows), and an active skill
		// is set; the guest's save keeps the loadout.
		[Fact]
		public void GuestStripsAndEquipsGearAndSetsASkill()
		{
			Device device = new Device();
			string output = device.Run(Steps(GuestToSelect, Create(0, 1, "Loadout_01"), EnterLobby(), "UILobby.modeSelect 10", "wait 2",
				"UICustomize.playerSelectSlot 0", "wait 0.5", "UICustomize.playerSetupStrip", "wait 0.5", "UICustomize.playerInvenSlotSelect 0", "wait 0.5", "texts",
				"UICustomize.playerSetupEquip", "wait 0.5", "texts",
				"UILobby.tabSelect 1", "wait 1", "UICustomize.playerSelectSlot 10", "wait 0.5", "UICustomize.playerInvenSlotSelect 0", "UICustomize.playerSetupEquip", "wait 0.5"));

			string[] screens = output.Split("[01_UI/playerInfoGroup]");
			// Without the bow the archer's attack is 70, with it 90 (the compare shows 90).
			Assert.Contains("playerParamText[2]: 70\\n30\\n10", screens[1]);
			Assert.Contains("playerParamText[3]: <color=#a7ff00ff>90</color>", screens[1]);
			Assert.Contains("playerParamText[2]: 90\\n30\\n10", screens[2]);
			JsonNode archer = GuestSave(device)["dataCharacters"][0];
			Assert.Equal(301000, (int)archer["equipmentSetBase"][0]);
			Assert.NotEqual(-1, (int)archer["equipmentSet"][0]);
			Assert.Equal(200400000, (int)archer["skillActiveSet"][0]);
		}

		// Job 11 (and job 10's requests for a verified account): a passive skill is set, then
		// upgraded on the server for 300 beru.
		[Fact]
		public void VerifiedSetsAndUpgradesASkill()
		{
			Device device = Verified();
			string output = device.Run(Steps(Register(), Create(0, 2, NewName("Skill_")), EnterLobby(), "UILobby.modeSelect 10", "wait 2",
				"UILobby.tabSelect 1", "wait 1", "UICustomize.playerSelectSlot 12", "wait 0.5", "UICustomize.playerInvenSlotSelect 0",
				"UICustomize.playerSetupEquip", "wait 1", "UICustomize.playerSkillUp", "wait 0.5", "texts", "UINotice.buttonEvent 1", "wait 1.5", "texts"));

			Assert.Contains("set passive skill complete", output);
			Assert.Contains("textTitle: Upgrade Skill", output);
			string after = output.Split("upgrade skill complete")[1];
			Assert.Contains("Passive 1</color>  Level 2", after);
			Assert.Contains("playerSkillUp_Text[0]: 2/10", after);
			Assert.Contains("textPlayerBeru: 700", after);
		}

		// Job 12: a guest who has stamina potions drinks one of a stack of two, then the last one
		// (the stack goes with it), and throws away the other stack.
		[Fact]
		public void GuestDrinksAStaminaPotionAndDiscardsAStack()
		{
			Device device = WithGuestSave(new Device(),
				"{\"accountType\":0,\"chaSlotTotal\":1,\"beru\":100,\"dataItemUsable\":[{\"id\":31,\"quan\":2},{\"id\":30,\"quan\":3}],"
				+ "\"dataCharacters\":[{\"State\":1,\"Name\":\"Potion_01\",\"classType\":200,\"lv\":1,\"stv\":32,\"stt\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds()
				+ ",\"equipmentSet\":[1,2,-1,-1,-1,-1],\"equipmentSetBase\":[301000,351000,-1,-1,-1,-1]}],"
				+ "\"dataItemEquipment\":[{\"id\":301000,\"uid\":1},{\"id\":351000,\"uid\":2}]}");
			string output = device.Run(Steps(GuestToSelect, "UICharacterManager.selectCharacter 0", "wait 0.5", EnterLobby(), "UILobby.modeSelect 11", "wait 2",
				"UICustomize.invenSlotSelect 0", "UICustomize.invenUseItem", "wait 1", "texts", "UINotice.buttonEvent 0",
				"UICustomize.invenSlotSelect 0", "UICustomize.invenUseItem", "wait 1", "UINotice.buttonEvent 0",
				"UICustomize.invenSlotSelect 0", "UICustomize.invenSlotDelete", "wait 0.5", "UINotice.buttonEvent 1", "wait 1", "texts"));

			string[] screens = output.Split("textContent: Increase stamina to 52");
			Assert.Equal(2, screens.Length);
			// Above the level's maximum (32) the stamina is kept.
			Assert.Contains("textPlayerStamina: 72/32", screens[1]);
			// Four entries (two stacks, two pieces of gear) after the first drink, two at the end.
			Assert.Contains("invenTotalText: 4/60", output);
			Assert.Contains("invenTotalText: 2/60", screens[1]);
			Assert.Contains("\"dataItemUsable\":[]", File.ReadAllText(Path.Combine(device.SavesFolder, "GuestData.json")).Replace(" ", string.Empty));
		}

		// Job 13: a new guest's starter weapon is offered for upgrade and its first attempt (100 %)
		// takes the 100 beru the guest has.
		[Fact]
		public void GuestUpgradesTheStarterWeapon()
		{
			string output = new Device().Run(Steps(GuestToSelect, Create(0, 0, "Smith_0001"), EnterLobby(), "UILobby.modeSelect 12", "wait 2",
				"UICustomize.upgradeInvenSlotSelect 0", "wait 0.5", "UICustomize.upgradeUP_Start", "wait 0.5", "texts", "UINotice.buttonEvent 1", "wait 4", "texts"));

			string[] screens = output.Split("Start Upgrade Item...");
			Assert.Contains("upgradeUP_Text[0]: Swordsman Starter Weapon", screens[0]);
			Assert.Contains("upgradeUP_Text[5]: 100", screens[0]);
			Assert.Contains("textContent: Are you sure you want to upgrade item\\n\"Swordsman Starter Weapon\" ?", screens[0]);
			Assert.Contains("textPlayerBeru: 0", screens[1]);
			Assert.Contains("upgradeUP_Text[6]: 1", screens[1]);
			Assert.Contains("upgradeUP_Text[5]: 200", screens[1]);
		}
	}

	/// <summary>
	/// The rule job 13 rests on, through the game's own code in-process: the upgrade at the cap
	/// and the screen that shows it.
	/// </summary>
	[Collection("In-process engine")]
	public class CharacterRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
		}

		// The lobby's customize screen, as the scene holds it, with the icon bundle the login
		// downloads.
		static UICustomize LobbyScreen()
		{
			DataManager.main.StartCoroutine(DataManager.main.assetBundlePreloading(DataManager.assetGetStreamingBundleList_DefaultObject()));
			Assert.True(EngineHost.RunUntil(() => DataManager.assetBundleLoaded.ContainsKey("asb_icon.unity3d"), 10f));
			GameObject screen = Scenes.Root("Canvas", true, typeof(Canvas), typeof(UICustomize));
			Scenes.Scene(screen);
			EngineHost.Frame();
			return screen.GetComponent<UICustomize>();
		}

		[Fact]
		public void GuestUpgradeStopsAtTheCapAndTheScreenShowsIt()
		{
			InProcessGame.Start();
			DataStateCharacter knight = InProcessGame.GuestWithCharacter(100, "Knight_01");
			DataStateAccount account = DataManager.dataAccount;
			DataStateItemEquipment sword = account.getItemEquipment(knight.equipmentSet[0]);
			UICustomize screen = LobbyScreen();
			ConfigUpgrade config = JsonUtility.FromJson<ConfigUpgrade>(File.ReadAllText(Path.Combine(Device.Repository, "Resources", "Config", "ConfigUpgrade.json")));
			Assert.Equal(10, config.maxUpgrade);

			sword.uc = config.maxUpgrade - 1;
			account.beru = config.costWeapon[config.maxUpgrade - 1] + config.costWeapon[config.maxUpgrade];
			screen.showTab(UILobby.Modes.Upgrade, 0);
			screen.upgradeInvenSlotSelect(0);
			Assert.Equal("Swordsman Starter Weapon", screen.upgradeUP_Text[0].text);
			Assert.Equal(config.costWeapon[9].ToString(), screen.upgradeUP_Text[5].text);
			Assert.Equal(new[] { "9", "10" }, new[] { screen.upgradeUP_Text[6].text, screen.upgradeUP_Text[7].text });

			// Rolls until the last step succeeds (10 % a try), paying each try.
			while (sword.uc < config.maxUpgrade)
			{
				account.beru = config.costWeapon[9] + config.costWeapon[10];
				screen.upgradeUP_Callback(true);
			}
			Assert.Equal(config.costWeapon[10], account.beru);
			screen.recUpgradeUP_UpdateUI();
			// At the cap the next level shown stays at the cap and the price is the last row's.
			Assert.Equal(new[] { "10", "10" }, new[] { screen.upgradeUP_Text[6].text, screen.upgradeUP_Text[7].text });
			Assert.Equal(config.costWeapon[10].ToString(), screen.upgradeUP_Text[5].text);

			// A try at the cap never raises the count; the stats are rolled from the cap's row.
			screen.upgradeUP_Callback(true);
			Assert.Equal(config.maxUpgrade, sword.uc);
			Assert.Equal(0, account.beru);
			Assert.InRange(sword.up[1], config.prmvWeapon[40], config.prmvWeapon[41]);
			Assert.InRange(sword.up[3], config.prmvWeapon[42], config.prmvWeapon[43]);
			Assert.Equal(config.maxUpgrade, JsonUtility.FromJson<DataStateAccount>(DataManager.GetGuestDataJSON()).getItemEquipment(sword.uid).uc);
		}
	}
}
