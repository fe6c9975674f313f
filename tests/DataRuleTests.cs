using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules the game's state rests on, through the game's own code in-process: mail attachments
	/// and the guest save, battle rewards at the level cap, upgraded gear in the battle stats, the
	/// battle's groups, the minions cleared without the boss, and the settings files.
	/// </summary>
	[Collection("In-process engine")]
	public class DataRuleTests : IDisposable
	{
		public void Dispose()
		{
			InProcessGame.Stop();
		}

		[Fact]
		public void MailAttachmentIsTakenOnlyWhenItFitsAndTheGuestSaveKeepsIt()
		{
			string saves = InProcessGame.Start();
			NetworkManager.main.Guest_Initialize();
			DataStateAccount account = DataManager.dataAccount;
			account.inventorySlot = 4;
			account.dataItemUsable.Add(new DataStateItemUsable { id = 30, quan = 95 });
			account.dataItemEquipment.Add(new DataStateItemEquipment { id = 300000, uid = 0 });
			// Ten potions fill the stack of 99 and open one more; the armor needs its own slot.
			account.dataMails.Add(new DataStateMail
			{
				id = 1,
				itemUsable = new List<DataStateItemUsable> { new DataStateItemUsable { id = 30, quan = 10 } },
				itemEquipment = new List<DataStateItemEquipment> { new DataStateItemEquipment { id = 350000, uid = 0 } }
			});
			account.dataMails.Add(new DataStateMail
			{
				id = 2,
				itemUsable = new List<DataStateItemUsable> { new DataStateItemUsable { id = 31, quan = 1 } }
			});

			NetworkManager.main.reqMailGetAttach(1);

			Assert.Equal(new[] { "30x99", "30x6" }, account.dataItemUsable.Select(i => i.id + "x" + i.quan));
			Assert.Equal(new[] { 300000, 350000 }, account.dataItemEquipment.Select(e => e.id));
			Assert.Equal(2, account.dataItemEquipment.Select(e => e.uid).Distinct().Count());
			Assert.Equal(new[] { 2 }, account.dataMails.Select(m => m.id));

			// Four slots are now full: the next attachment stays in the mail.
			NetworkManager.main.reqMailGetAttach(2);

			Assert.Equal(new[] { "30x99", "30x6" }, account.dataItemUsable.Select(i => i.id + "x" + i.quan));
			Assert.Equal(new[] { 2 }, account.dataMails.Select(m => m.id));

			// The next start on this device loads the guest as the mail left it.
			string device = DataManager.main.getDeviceID();
			InProcessGame.Start(saves);
			NetworkManager.main.Guest_Initialize();
			DataStateAccount loaded = DataManager.dataAccount;
			Assert.Equal(DataStateAccount.AccountTypes.Guest, loaded.accountType);
			Assert.Equal(new[] { "30x99", "30x6" }, loaded.dataItemUsable.Select(i => i.id + "x" + i.quan));
			Assert.Equal(account.dataItemEquipment.Select(e => e.id + "/" + e.uid), loaded.dataItemEquipment.Select(e => e.id + "/" + e.uid));
			Assert.Equal(31, Assert.Single(loaded.dataMails).itemUsable[0].id);
			// The device keeps its id, which a transfer of this save sends.
			Assert.Equal(device, DataManager.main.getDeviceID());
		}

		[Fact]
		public void GuestBattleRewardLevelsUpToTheCapAndNoFurther()
		{
			InProcessGame.Start();
			Config.systemConfig.server = Server.Url;
			DataStateCharacter knight = InProcessGame.GuestWithCharacter(100, "Knight_01");
			DataBasePlayer player = DataBase.AccessData<DataBasePlayer>(0);
			knight.lv = 99;
			knight.exp = 0;
			knight.stv = 0;
			int beru = DataManager.dataAccount.beru;

			// The server answers a guest with the result and the level cap (maxLv 100); the client
			// applies them. 30 + 30000 exp is three levels' worth at 99.
			NetworkManager.main.reqBattleReward(0, JsonUtility.ToJson(new DataManager.BattleSave { wave = 3, group = 3, score = 3000000, time = 60000, reward = 500 }), 0, 0);
			Assert.True(EngineHost.RunUntil(() => knight.dataBattle.getParameter().Play == 1, 10f));

			Assert.Equal(100, knight.lv);
			Assert.Equal(player.exp[100], knight.exp);
			Assert.Equal(player.GetStaminaMax(100), knight.stv);
			Assert.Equal(beru + 500, DataManager.dataAccount.beru);
			DataStateBattle.Parameter record = knight.dataBattle.getParameter();
			Assert.Equal(new[] { 3000000, 3, 60000 }, new[] { record.Score, record.Wave, record.Time });

			// At the cap more exp changes nothing; a lower score keeps the record.
			NetworkManager.main.reqBattleReward(0, JsonUtility.ToJson(new DataManager.BattleSave { wave = 1, group = 1, score = 100, time = 1000, reward = 10 }), 0, 0);
			Assert.True(EngineHost.RunUntil(() => knight.dataBattle.getParameter().Play == 2, 10f));

			Assert.Equal(100, knight.lv);
			Assert.Equal(player.exp[100], knight.exp);
			record = knight.dataBattle.getParameter();
			Assert.Equal(new[] { 3000000, 3, 60000 }, new[] { record.Score, record.Wave, record.Time });
			DataStateCharacter saved = JsonUtility.FromJson<DataStateAccount>(DataManager.GetGuestDataJSON()).dataCharacters[0];
			Assert.Equal(new[] { 100, player.exp[100], 2 }, new[] { saved.lv, saved.exp, saved.dataBattle.getParameter().Play });
		}

		[Fact]
		public void GuestUpgradeChargesTheConfiguredCostAndRaisesTheBattleStats()
		{
			InProcessGame.Start();
			DataStateCharacter knight = InProcessGame.GuestWithCharacter(100, "Knight_01");
			DataStateAccount account = DataManager.dataAccount;
			DataStateItemEquipment sword = account.getItemEquipment(knight.equipmentSet[0]);
			DataStateItemEquipment armor = account.getItemEquipment(knight.equipmentSet[1]);
			// The upgrade screen is open (the lobby's customize panel shows the result).
			Host.Scenes.Scene(Host.Scenes.Root("Canvas", true, typeof(UICustomize)));

			// Swordsman level 1 (dbCharacter0100) with the starter sword (attack +20) and armor
			// (HP +100, defence +10).
			DataManager.characterBattleParameterInitialize();
			DataManager.CharacterBattleParameter start = DataManager.characterBattleParameter;
			Assert.Equal(new[] { 1300, 80, 40 }, new[] { start.HPMax, start.Attack, start.Defence });
			Assert.Equal(5f, start.CriticalRate);

			JsonElement config = JsonDocument.Parse(File.ReadAllText(Path.Combine(Device.Repository, "Resources", "Config", "ConfigUpgrade.json"))).RootElement;
			Func<string, int, int> table = (name, i) => config.GetProperty(name)[i].GetInt32();
			Assert.Equal(100, table("chance", 0));
			account.beru = 10000;

			NetworkManager.main.reqEquipmentUpgrade(0, sword.uid);
			NetworkManager.main.reqEquipmentUpgrade(0, armor.uid);

			Assert.Equal(new[] { 1, 1 }, new[] { sword.uc, armor.uc });
			// A weapon rolls attack and critical rate, an armor HP and defence, in row 0's ranges.
			Assert.InRange(sword.up[1], table("prmvWeapon", 0), table("prmvWeapon", 1));
			Assert.InRange(sword.up[3], table("prmvWeapon", 2), table("prmvWeapon", 3));
			Assert.InRange(armor.up[0], table("prmvArmor", 0), table("prmvArmor", 1));
			Assert.InRange(armor.up[2], table("prmvArmor", 2), table("prmvArmor", 3));
			Assert.Equal(new[] { 0, 0 }, new[] { sword.up[0], sword.up[2] });
			Assert.Equal(new[] { 0, 0 }, new[] { armor.up[1], armor.up[3] });

			DataManager.characterBattleParameterInitialize();
			DataManager.CharacterBattleParameter upgraded = DataManager.characterBattleParameter;
			Assert.Equal(start.HPMax + armor.up[0], upgraded.HPMax);
			Assert.Equal(start.HP + armor.up[0], upgraded.HP);
			Assert.Equal(start.Attack + sword.up[1], upgraded.Attack);
			Assert.Equal(start.Defence + armor.up[2], upgraded.Defence);
			Assert.Equal(start.CriticalRate + sword.up[3], upgraded.CriticalRate);

			// The next attempt costs row 1's price; one beru short, nothing happens.
			account.beru = table("costWeapon", 1) - 1;
			int[] rolled = (int[])sword.up.Clone();
			NetworkManager.main.reqEquipmentUpgrade(0, sword.uid);
			Assert.Equal(table("costWeapon", 1) - 1, account.beru);
			Assert.Equal(1, sword.uc);
			Assert.Equal(rolled, sword.up);
		}

		[Fact]
		public void BattlePhasesAdvanceThroughTheGroupsOfTheBattleRecord()
		{
			InProcessGame.Start();
			InProcessGame.GuestWithCharacter(100, "Knight_01");
			// The stage enter and battle initialize steps.
			DataManager.battleData = DataBase.AccessData<DataBaseBattle>(4);
			DataManager.battleParameterInitialize();
			List<DataBaseBattle.WaveGroup> groups = DataManager.battleData.groups;
			Assert.Contains(groups, g => g.spawnBossEnabled);
			Assert.Contains(groups, g => !g.spawnBossEnabled);
			DataManager.BattleProgress progress = DataManager.battleProgress;
			Assert.Equal(DataManager.BattleProgress.timeStockCap, progress.timeStock);

			int score = 0;
			for (int g = 0; g <= groups.Count; g++)
			{
				// The last group repeats.
				int index = Math.Min(g, groups.Count - 1);
				DataBaseBattle.WaveGroup group = groups[index];
				Assert.Equal(index, progress.groupDataCurrentIndex);
				Assert.Equal(!group.spawnBossEnabled, progress.bossAlreadySpawn[index]);
				bool bossAlive = false;
				for (int wave = 0; wave < group.spawnWaveTotal; wave++)
				{
					progress.DeleteTimeStock(10f);
					// ClientManager's play phase: the wave's minions by the spawn pattern...
					Assert.Equal(group.spawnPattern[wave % group.spawnPattern.Length], progress.getSpawnPatternAmount());
					for (int i = 0; i < progress.getSpawnPatternAmount(); i++)
					{
						int monster = DataManager.battleSpawnMonsterID();
						Assert.Contains(group.spawnMonsters, m => m.monsterID == monster);
						progress.spawnMonsterTotal++;
						progress.spawnMonsterTotalInCurrentPattern++;
					}
					// ...all fallen: the boss comes after the first wave of its group, then the wave closes...
					if (progress.spawnTotalWaveInGroup == 0 && group.spawnBossEnabled && !progress.bossAlreadySpawn[index])
					{
						progress.bossAlreadySpawn[index] = bossAlive = true;
					}
					progress.moveNextPattern();
					progress.spawnMonsterTotalInCurrentPattern = 0;
					progress.clearWaveTotal++;
					progress.spawnTotalWaveInGroup++;
					// ...and with nothing left alive the next group may start.
					if (!bossAlive && progress.bossAlreadySpawn[index])
					{
						progress.setNextGroup();
					}
					bool lastWave = wave == group.spawnWaveTotal - 1;
					Assert.Equal(lastWave && !group.spawnBossEnabled, progress.clearGroupTotal == g + 1);
				}
				if (group.spawnBossEnabled)
				{
					// Its waves are over and the boss still stands: nothing more spawns, the group holds.
					Assert.Equal(-1, DataManager.battleSpawnMonsterID());
					Assert.Equal(g, progress.clearGroupTotal);
					progress.DeleteTimeStock(5f);
					// ProcessManager's boss kill.
					progress.bossDefeated();
				}
				score += ProcessManager.getWaveScore(g + 1, Mathf.FloorToInt(progress.timeStock * 1000f));
				Assert.Equal(g + 1, progress.clearGroupTotal);
				Assert.Equal(score, progress.getTotalScore());
				Assert.False(progress.spawnMonsterEnabled);
				Assert.False(progress.timeCountdownEnabled);
				// The wave report closes: a full clock for the next group.
				progress.resetTimeForNextGroup();
				progress.startBattlePhase();
				Assert.True(progress.spawnMonsterEnabled);
			}
			Assert.Equal(groups.Count - 1, progress.groupDataCurrentIndex);

			// Save and quit, then resume from the lobby: the battle goes on where it stopped.
			DataManager.BattleSave save = DataManager.battleGetSaveData();
			Assert.Equal(new[] { groups.Count + 1, groups.Count - 1, score, ProcessManager.getWaveReward(score) }, new[] { save.wave, save.group, save.score, save.reward });
			NetworkManager.main.reqBattleSaveData(0, JsonUtility.ToJson(save));
			DataManager.battleLoadSaveFlag = true;
			DataManager.battleParameterInitialize();
			DataManager.BattleProgress resumed = DataManager.battleProgress;
			Assert.Equal(new[] { groups.Count - 1, groups.Count + 1, score }, new[] { resumed.groupDataCurrentIndex, resumed.clearGroupTotal, resumed.getTotalScore() });
			Assert.Equal(save.time, Mathf.FloorToInt(resumed.getTotalUsageTime()));
			Assert.Equal(DataManager.BattleProgress.timeStockCap, resumed.timeStock);
			Assert.False(DataManager.battleLoadSaveFlag);
		}

		// Once spawning stops (the battle's end), ClientManager clears the minions every frame: a
		// boss still standing keeps its HP.
		[Fact]
		public void ClearingTheMinionsLeavesTheBossStanding()
		{
			InProcessGame.Start();
			DataManager.monsterState[1] = new DataStateMonster { Hp = 900, isBoss = true };
			DataManager.monsterState[2] = new DataStateMonster { Hp = 0 };
			ClientManager.monsters[1] = ClientManager.monsters[2] = null;
			ProcessManager.monsterMinionEliminateAll();
			Assert.Equal(900, DataManager.monsterState[1].Hp);
			Assert.Equal(0, DataManager.monsterState[2].Hp);
		}

		[Fact]
		public void SettingsSurviveARestart()
		{
			string saves = InProcessGame.Start();
			// The option screen's sound settings, saved as it saves them.
			Config.userConfig.bgmEnabled = false;
			Config.userConfig.sfxVolume = 0.25f;
			DataManager.configSave();
			// The encrypted settings file: written with its defaults when missing, then changed.
			GameManager.UserConfig user = GameManager.UserConfig.createData();
			user.soundBGMVolume = 0.75f;
			user.soundSFXEnabled = false;
			user.saveData();

			InProcessGame.Start(saves);

			Assert.False(Config.userConfig.bgmEnabled);
			Assert.Equal(0.25f, Config.userConfig.sfxVolume);
			// The start loads them before the interface sounds are made.
			Assert.Equal(0.25f, UISound.audioSources[0].volume);
			GameManager.UserConfig reloaded = GameManager.UserConfig.createData();
			Assert.Equal(0.75f, reloaded.soundBGMVolume);
			Assert.False(reloaded.soundSFXEnabled);
			Assert.DoesNotContain("soundBGMVolume", File.ReadAllText(Path.Combine(saves, "Config.bbm")));
		}
	}
}
