/*
 * Battle data asset loaded through DataBase from DataBase/Battle/dbBattle followed by a
 * three-digit id, holding a scene name and wave groups of spawn settings. GetSpawnMonsterData
 * turns a group's monster spawn weights into cumulative thresholds, so one random roll between 0
 * and 1 can pick a monster.
 */
using UnityEngine;
using System.Collections.Generic;

[DataBase.Setting("DataBase/Battle/", "dbBattle{0:000}", false, 1)]
public class DataBaseBattle : DataBase
{
    public string sceneName = string.Empty;

    public List<WaveGroup> groups = new List<WaveGroup>();
    [System.Serializable]
    public class WaveGroup
    {
        public int[] spawnMonsterRandomLevel = new int[] { 1, 1 };
        public int[] spawnBossRandomLevel = new int[] { 1, 1 };

        public int[] spawnPattern = new int[] { 1, 1, 1, 1, 1, 1 };
        public float spawnUnitInterval = 1;
        public int spawnWaveTotal = 1;
        public float spawnWaveInterval = 1;

        public List<SpawnData> spawnMonsters = new List<SpawnData>();
        public bool spawnBossEnabled = true;
        public SpawnData spawnBoss = new SpawnData();

        public float timeRewardUnit = 1;
        public float timeRewardBoss = 1;

        public SpawnData[] GetSpawnMonsterData()
        {
            List<SpawnData> m = spawnMonsters;
            SpawnData[] newData = new SpawnData[m.Count];
            // Copies each entry so the asset's own rates stay unchanged, and sums the raw rates to
            // use as the divisor.
            float maxRate = 0f;
            for (int i = 0; i < newData.Length; i++)
            {
                newData[i] = new SpawnData();
                newData[i].monsterID = m[i].monsterID;
                newData[i].spawnRate = m[i].spawnRate;
                maxRate += newData[i].spawnRate;
            }
            // 將機率修改成為 0~1 之間互相比大小的單位
            float totalSum = 0f;
            for (int n = 0; n < newData.Length; n++)
            {
                totalSum += newData[n].spawnRate / maxRate;
                // Each threshold is the running share: rates 50, 30 and 20 give 0.5, 0.8 and 1.0.
                // Rates that sum to zero divide by zero and give NaN, and an empty list gives an
                // empty array.
                newData[n].spawnRate = totalSum;
            }
            return newData;
        }
    }

    [System.Serializable]
    public class SpawnData
    {
        public int monsterID = -1;
        public float spawnRate = 100f;
    }
}
