/*
 * Spawns random loot when the object dies: Entity.Die sends the DropLoot message to it before
 * destroying the object. Each drop is a random dropList entity placed with SetLocation on the
 * nearest empty cell to the dying piece's tile. An optional effect plays on that cell. An extra
 * weapon from ChallengeManager can also drop, depending on chance.
 */
using UnityEngine;
using ProD;

namespace Game {
	public class LootDrop : MonoBehaviour {
		
		public Entity[] dropList;
		public int minDrops;
		public int maxDrops = 1;

		public float weaponDropChance;

		public Transform spawnVFX; 
		
		// Use this for initialization
		void Start () {	
		}
		
		// Update is called once per frame
		void Update () {
		}
		
		void DropLoot() {
			if (World.instance == null) {
				return;
			}
			// The integer upper bound is exclusive, so the +1 makes maxDrops reachable. For
			// example, with min 1 and max 2 the result is 1 or 2.
			int drops = Random.Range(minDrops, maxDrops+1);
			Entity newEnt;
			Address newAddress;
			Address curLoc = World.TileXY(transform.position);
			
			for (int i=0; i<drops; i++) {
				if (World.instance) {
					// Each SetLocation registers the new entity on its cell, so the next search
					// picks a different cell.
					newAddress = World.instance.FindNearestEmptyCell(curLoc);
					newEnt = Instantiate(dropList[Random.Range(0,dropList.Length)], this.transform.position, Quaternion.identity);
					newEnt.SetLocation(newAddress.x, newAddress.y);
					if (spawnVFX != null) {
						Instantiate(spawnVFX, World.TilePos(newAddress), Quaternion.identity);
					}
				}
			}
			
			// weapon drop, set up like the block above

			if (Random.Range(0.0f,1.0f) <= weaponDropChance && World.instance) {
				newAddress = World.instance.FindNearestEmptyCell(curLoc);
				newEnt = Instantiate(ChallengeManager.instance.GetWeaponPrefab(), this.transform.position, Quaternion.identity);
				newEnt.SetLocation(newAddress.x, newAddress.y);
				if (spawnVFX != null) {
					Instantiate(spawnVFX, World.TilePos(newAddress), Quaternion.identity);
				}
			}
		}
	}
}
