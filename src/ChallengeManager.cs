using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

// Defines the level of spawns and how many kills to reach the next level
[Serializable]
public class SpawnLevel {
    // List of enemies to spawn at this level
    public Entity[] enemyList;
    // List of weapons to spawn at this level
    public Entity[] weaponList;
    // How many total kills to reach the next level
    public int maxKills;
    // Maximum number of enemies to spawn at this level
    public int maxEnemies;
}

public class ChallengeManager : MonoBehaviour {
    // Singleton
    public static ChallengeManager instance = null;

    public const int maxLevel = 10;
    [HideInInspector]
    public int curLevel;
    [HideInInspector]
    public int curKills;

    // List of each level
    public SpawnLevel[] spawnLists = new SpawnLevel[maxLevel];

    void Awake() {
        if (instance == null) {
            instance = this;
        }
    }

    void Update() {

    }

    // Move to a new level
    public void ChangeLevel(int newLevel) {
        if (newLevel >= maxLevel) {
            PlayerController.instance.Win();
            return;
        }
        curLevel = newLevel;
        UIManager.instance.ShowHint("Reached Challenge Level " + (newLevel + 1));
    }

    // Get a random enemy prefab from the current spawn list
    public Entity GetEnemyPrefab() {
        if (spawnLists[curLevel].enemyList.Length <= 0) {
            Debug.LogError("Enemy Spawner curLevel " + curLevel + " has no entries");
        }
        return spawnLists[curLevel].enemyList[UnityEngine.Random.Range(0, spawnLists[curLevel].enemyList.Length)];
    }

    // Get a random weapon prefab from the current spawn list
    public Entity GetWeaponPrefab() {
        if (spawnLists[curLevel].weaponList.Length <= 0) {
            Debug.LogError("Weapon Spawner curLevel " + curLevel + " has no entries");
        }
        return spawnLists[curLevel].weaponList[UnityEngine.Random.Range(0, spawnLists[curLevel].weaponList.Length)];
    }

    // Returns population cap for the current level
    public int GetPopulationCap() {
        return spawnLists[curLevel].maxEnemies;
    }

    public void AddKill() {
        curKills++;
        if (curKills >= spawnLists[curLevel].maxKills) {
            ChangeLevel(curLevel + 1);
        }
    }

    // Turns to wait after a spawn before trying to spawn again
    private const int respawnCooldownTurns = 1;
    private int curRespawnTurns = 0;

    public void CheckRespawn() {
        if (curRespawnTurns > 0) {
            curRespawnTurns--;
            return;
        }
        Debug.Log("CurLevel=" + curLevel + "  Population=" + World.instance.enemyPopulation + "  Max=" + GetPopulationCap());       
        if (World.instance.enemyPopulation < GetPopulationCap()) {
            if (World.instance.RandomSpawn(GetEnemyPrefab()) == true) {
                curRespawnTurns = respawnCooldownTurns;
            }
        }        
    }
}
