using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Tests.Players;

namespace Tests
{
	/// <summary>
	/// Jobs 14 to 19 as a player runs them: the start program against the server stand-in. The
	/// mercenary is another player's character, so a second device with a verified account and a
	/// character comes first. Physics is inert (no contacts), so no hit lands and nobody falls:
	/// where the game goes on from a death or a cleared group, the test calls the method the game
	/// itself calls then (UIPlay.continueTrigger, UIPlay.waveReportOpenProcess), and a run that has
	/// cleared groups is one saved on the device before.
	/// </summary>
	public class BattleJobTests
	{
		// To the lobby's Battle panel with the character of slot 0.
		static readonly string[] toBattlePanel = Steps(EnterLobby(8, 0), "UILobby.modeSelect 1", "wait 1");
		// The Battle panel's start (0 new, 1 the saved run), the first mercenary, confirm; the HUD
		// shows about 4 s later.
		static string[] StartBattle(int mode)
		{
			return new string[] { "UILobby.mercenarySelect " + mode, "wait 1", "texts", "UILobby.missionMercenarySelect 0", "UILobby.mercenarySelectConfirm", "wait 5" };
		}

		// A verified player with an archer, made once for the run: the mercenary the others hire.
		static readonly Lazy<bool> mercenary = new Lazy<bool>(delegate()
		{
			string output = Verified().Run(Steps(Register(), Create(0, 1, NewName("Merc_"))));
			return output.Contains("Request [Create New Character] Success");
		});

		// A guest device whose swordsman saved a run after clearing three groups (score 600, 60 beru
		// earned, 3 minutes played): what a run with hits landing leaves.
		static Device GuestWithSavedRun()
		{
			Device device = new Device();
			device.Run(Steps(GuestToSelect, Create(0, 0, "Guest_Saver")));
			JsonNode account = GuestSave(device);
			account["dataCharacters"][0]["saveBattle"] = JsonNode.Parse("{\"wave\":3,\"group\":3,\"score\":600,\"time\":180000,\"reward\":60}");
			return WithGuestSave(device, account.ToJsonString());
		}

		// Job 14: the Battle panel offers the ad; once watched the boost is on.
		[Fact]
		public void WatchingTheAdTurnsTheBattleBoostOn()
		{
			string output = new Device().Run(Steps(GuestToSelect, Create(0, 0, "Guest_Booster"), toBattlePanel, "texts", "UILobby.battleDataViewADS", "wait 1", "texts"));

			string[] screens = output.Split("Ads: placement rewardedVideo shown, result Finished");
			Assert.Equal(2, screens.Length);
			Assert.DoesNotContain("Failed to initialize Unity Ads", output);
			Assert.Contains("BattleDataTexts[4]: View ADS to get following boost", screens[0]);
			Assert.Contains("BattleDataTexts[4]: Active Boost! Level 1", screens[1]);
			Assert.Contains("BattleDataTexts[5]: 3 Free Continue Credit", screens[1]);
			Assert.Contains("BattleDataTexts[6]: HP is increased by 15%", screens[1]);
		}

		// Job 15: another player's character is offered, the battle scene loads with the start
		// banner and the HUD, its clock runs, and the stage's stamina is paid.
		[Fact]
		public void HiringAMercenaryStartsTheBattle()
		{
			Assert.True(mercenary.Value);
			Device device = new Device();
			string output = device.Run(Steps(GuestToSelect, Create(0, 0, "Guest_Starter"), toBattlePanel, "texts", StartBattle(0), "texts", "wait 1", "texts"));

			int stamina = int.Parse(Regex.Match(output, @"textPlayerStamina: (\d+)/").Groups[1].Value);
			// Other players' characters, nearest in level first (other tests' players among them).
			Assert.Matches(@"mercenarySelectGroup/missionMercList_ContentRect/List0/uiText\[0\]: \w+", output);
			string battle = output.Split("Analytics: screen \"Screen03 Play Battle\"")[1];
			Assert.Contains("[objUIPlay(Clone)/eventBattleStart]", battle);
			Assert.Contains("[objUIPlay(Clone)/groupController]", battle);
			Assert.Matches(@"battleInfoTexts\[0\]: 01:2[0-9]:\d\d", battle);
			Assert.Contains("Warning: Enter New wave......", battle);
			int cost = (int)JsonNode.Parse(File.ReadAllText(Path.Combine(Device.Repository, "Resources", "Config", "ConfigBattle.json")))["costStamina"];
			Assert.Equal(stamina - cost, (int)GuestSave(device)["dataCharacters"][0]["stv"]);
		}

		// Job 16: the HUD takes its inputs while the clock runs; no hit lands (no contacts), so the
		// damage charge stays at 0 % and no overdrive gauge fills.
		[Fact]
		public void TheHudTakesTheFightInputsWhileTheClockRuns()
		{
			Assert.True(mercenary.Value);
			string output = new Device().Run(Steps(GuestToSelect, Create(0, 0, "Guest_Fighter"), toBattlePanel, StartBattle(0),
				"texts", "UIPlay.inputAttack", "UIPlay.inputOverdrive", "wait 0.5", "texts", "UIPlay.pauseTrigger true", "wait 1", "texts",
				"UIPlay.pauseTrigger false", "wait 1", "texts"));

			string[] times = Regex.Matches(output, @"battleInfoTexts\[0\]: (\d\d:\d\d:\d\d)").Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(4, times.Length);
			Assert.True(string.CompareOrdinal(times[0], times[3]) > 0);
			Assert.Contains("dmgChargeText: 0%", output);
			Assert.Contains("noticeText: Not enough Overdrive gauge!", output);
			Assert.Contains("[objUIPlay(Clone)/pauseGroup]", output);
			Assert.Contains("pauseTexts[0]: 0", output);
		}

		// Job 17: the fallen player continues for tokens (the server takes 10 of the 50); the next
		// fall shows the rest.
		[Fact]
		public void AFallenPlayerContinuesForTokens()
		{
			Assert.True(mercenary.Value);
			string output = Verified().Run(Steps(Register(), Create(0, 2, NewName("Mage_")), toBattlePanel, StartBattle(0),
				"UIPlay.continueTrigger true", "wait 2.5", "texts", "UIPlay.continueAction 0", "wait 2", "UIPlay.continueTrigger true", "wait 2.5", "texts"));

			string[] screens = output.Split("Request [Battle Continue] Success");
			Assert.Equal(2, screens.Length);
			Assert.Contains("[objUIPlay(Clone)/continueGroup]", screens[0]);
			Assert.Contains("continueValue[0]: x50", screens[0]);
			Assert.Contains("continueValue[1]: x0", screens[0]);
			Assert.Contains("continueValue[2]: USE 10 TOKENS", screens[0]);
			Assert.Contains("continueValue[0]: x40", screens[1]);
		}

		// Job 18: the saved run goes on, the battle ends, the reward doubled by the ad goes to the
		// server, and back in the lobby the exp, beru and record show it.
		[Fact]
		public void TheDoubledRewardReachesTheLobby()
		{
			Assert.True(mercenary.Value);
			Device device = GuestWithSavedRun();
			string output = device.Run(Steps(GuestToSelect, toBattlePanel, StartBattle(1), "UIPlay.waveReportOpenProcess true", "wait 4", "texts",
				"UIPlay.waveReportAction 0", "wait 0.5", "texts", "UIPlay.rewardAction 1", "wait 3", "UIPlay.rewardEnd", "wait 8", "texts"));

			Assert.Contains("waveReportTexts[0]: 3", output);
			Assert.Contains("waveReportTexts[2]: 600", output);
			Assert.Contains("rewardText[0]: 60", output);
			Assert.Contains("rewardText[1]: 120", output);
			string lobby = output.Split("Request [Battle Reward] Success")[1];
			// 3 waves x 10 + 600 / 100 exp of the 100 of level 1; 100 + 2 x 60 beru.
			Assert.Contains("textPlayerExp: 36%", lobby);
			Assert.Contains("textPlayerBeru: 220", lobby);
			Assert.Contains("BattleDataTexts[1]: 3", lobby);
			Assert.Contains("BattleDataTexts[3]: 600", lobby);
			Assert.Equal(0, (int)GuestSave(device)["dataCharacters"][0]["saveBattle"]["wave"]);
		}

		// Job 18: the reward closed unclaimed lets the game run again, so the report's continue
		// brings the next group's HUD back.
		[Fact]
		public void ClosingTheRewardLetsTheNextGroupStart()
		{
			Assert.True(mercenary.Value);
			string output = GuestWithSavedRun().Run(Steps(GuestToSelect, toBattlePanel, StartBattle(1), "UIPlay.waveReportOpenProcess true", "wait 4",
				"UIPlay.waveReportAction 0", "wait 0.5", "UIPlay.rewardAction 2", "wait 0.5", "UIPlay.waveReportAction 1", "wait 3", "texts"));

			Assert.Contains("[objUIPlay(Clone)/groupController]", output);
		}

		// Job 19: after the third group the run is saved behind an ad and the lobby offers to go on.
		[Fact]
		public void ASavedRunIsOfferedAgainInTheLobby()
		{
			Assert.True(mercenary.Value);
			Device device = GuestWithSavedRun();
			string output = device.Run(Steps(GuestToSelect, toBattlePanel, StartBattle(1), "UIPlay.waveReportOpenProcess false", "wait 5", "texts",
				"UIPlay.waveReportAction 2", "wait 0.5", "texts", "UINotice.buttonEvent 0", "wait 8", "UILobby.mercenarySelect 1", "wait 1", "texts"));

			Assert.Contains("waveReportTexts[0]: 3", output);
			Assert.Contains("saveGame_ADSComplete", output);
			string lobby = output.Split("textContent: Save complete, now returning to lobby.")[1];
			Assert.Contains("Analytics: screen \"Screen02 Lobby\"", lobby);
			Assert.Contains("[01_UI/mercenarySelectGroup]", lobby);
			JsonNode save = GuestSave(device)["dataCharacters"][0]["saveBattle"];
			Assert.Equal(new[] { 3, 3, 600 }, new[] { (int)save["wave"], (int)save["group"], (int)save["score"] });
			Assert.True((int)save["time"] > 180000);
		}
	}

	/// <summary>
	/// The rules the battle jobs rest on, through the game's own code in-process: the ad boost's
	/// continues, time and HP, and a spawned monster's stats by level.
	/// </summary>
	[Collection("In-process engine")]
	public class BattleRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
		}

		// The guest's boost: the ad sets it, a battle started then has 3 free continues, the boost
		// level's booster and 10 s more a group per level; the return to the lobby resets it and
		// moves on to the next level of 1, 1, 2.
		[Fact]
		public void AdBoostGivesTheNextBattleItsContinuesUntilTheLobbyResetsIt()
		{
			InProcessGame.Start();
			DataStateCharacter knight = InProcessGame.GuestWithCharacter(100, "Knight_01");
			DataManager.battleData = DataBase.AccessData<DataBaseBattle>(4);
			DataManager.battleParameterInitialize();
			DataManager.characterBattleParameterInitialize();
			int plainHP = DataManager.characterBattleParameter.HPMax;
			Assert.Equal(0, DataManager.characterBattleParameter.continueCredit);
			Assert.Equal(DataManager.BattleProgress.timeStockCap, DataManager.battleProgress.timeStock);

			int[] levels = { 1, 1, 2, 1 };
			for (int round = 0; round < levels.Length; round++)
			{
				Assert.Equal(round % 3, knight.boostIndex);
				NetworkManager.main.reqADSBoost(0, 1);
				DataManager.battleParameterInitialize();
				DataManager.characterBattleParameterInitialize();

				Assert.Equal(1, knight.boostState);
				Assert.Equal(3, DataManager.characterBattleParameter.continueCredit);
				Assert.Equal(new[] { levels[round] }, DataManager.characterBattleParameter.boosterList);
				Assert.True(DataManager.characterBattleParameter.HPMax > plainHP);
				Assert.Equal(DataManager.BattleProgress.timeStockCap + 10f * levels[round], DataManager.battleProgress.timeStock);

				NetworkManager.main.reqADSBoost(0, 0);
				Assert.Equal(0, knight.boostState);
			}
			DataStateCharacter saved = JsonUtility.FromJson<DataStateAccount>(DataManager.GetGuestDataJSON()).dataCharacters[0];
			Assert.Equal(new[] { 0, 1 }, new[] { saved.boostState, saved.boostIndex });
		}

		// A monster's stats at its spawn level (ClientManager.createNewMonster): the base, plus for
		// each level above 1 the flat growth and the percent of the base, each part floored.
		[Fact]
		public void MonsterStatsGrowFromTheBaseForEachLevelAboveOne()
		{
			DataBaseMonster monster = ScriptableObject.CreateInstance<DataBaseMonster>();
			monster.statSettingData = new DataBaseMonster.StatSetting
			{
				Hp = 130, Hp_G_Con = 10, Hp_G_Per = 5, Attack = 25, Attack_G_Con = 1.5f, Attack_G_Per = 10, Defence = 10, Defence_G_Con = 0.5f, Defence_G_Per = 25
			};
			Assert.Equal(new[] { 130, 25, 10 }, new[] { monster.getParameterHPMax_ByLevel(1), monster.getParameterAttack_ByLevel(1), monster.getParameterDefense_ByLevel(1) });
			Assert.Equal(new[] { 179, 36, 18 }, new[] { monster.getParameterHPMax_ByLevel(4), monster.getParameterAttack_ByLevel(4), monster.getParameterDefense_ByLevel(4) });
		}
	}
}
