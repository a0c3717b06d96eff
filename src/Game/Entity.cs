/*
 * Gives a piece on the tile map its health, footprint, facing and tile position, and keeps that
 * position registered with World. Movement and turning only set target tile and yaw values; Update
 * then interpolates the transform toward them using TurnManager's shared lerp until TurnManager
 * reports the lerp complete. Move requests go through AttemptMoveTowards, then AttemptMoveTo, then
 * LerpToLocation, which re-registers the piece at its new tile. Damage can lead to Die, which
 * either hands off to a PlayerController or sends DropLoot and destroys the object.
 */
using UnityEngine;
using ProD;
using DarkTonic.MasterAudio;

namespace Game {
	public class Entity : MonoBehaviour {
		
		// public
		public int maxHealth;
		/// <summary>
		/// Footprint offsets from the tile, in tiles; Rotate rewrites them and PosExtents and
		/// TileExtents read them.
		/// </summary>
		public Vector3 min;
		public Vector3 max;
		public bool blocking;
		public bool blockLOS;
		public bool damageImmune;
		public string archetypeName;
		public int archetypeNum;		// used for rendering offset in texture atlases
		public int faction;
		public Transform deathSpawn;

		// public but don't show in editor
		[HideInInspector] public int rotated;

		/// <summary>
		/// Tile the piece is registered at; during a lerp this is already the destination.
		/// </summary>
		[HideInInspector] public int tileX;
		[HideInInspector] public int tileY;

		public float curTurn;

		private bool flipRight;

		public FaceDirection curFacing;
		public bool lerping;
		public bool lerpFacing;

		public bool playerTeam;

		// protected, but shared
		protected Vector3 fromPos;
		protected float fromYaw;
		protected float toYaw;

		[HideInInspector] public int curHealth;

		/// <summary>
		/// Guards against adding the piece to World twice; AddToWorld sets it and RemoveFromWorld
		/// clears it.
		/// </summary>
		protected bool inWorld;
		
		// Use this for initialization
		protected virtual void Start () {
			curHealth = maxHealth;
			// If World is not initialized yet, Update keeps retrying this every frame.
			if (!inWorld && World.initialized) {
				AddToWorld();
			}
			if (playerTeam) {
				// A fresh world-team piece starts at worldTurn, so IsEntReady stays false until
				// worldTurn moves past it.
				curTurn = TurnManager.playerTurn;
			} else {
				curTurn = TurnManager.worldTurn;
			}
			SetFacing(curFacing);
		}
		
		// Update is called once per frame
		protected virtual void Update () {
			if (!inWorld && World.initialized) {
				AddToWorld();
			}
			if (lerping) {
				if (TurnManager.lerpComplete) {
					if (playerTeam) {
						Debug.Log("DONE Lerping from " + fromYaw + " to " + toYaw + "  lerp=" + TurnManager.GetLerp());
					}
					lerping = false;
					transform.position = World.TilePos(tileX, tileY);
					transform.rotation = Quaternion.Euler(0,0,toYaw);
					// Syncing fromYaw here stops a later move-only LerpToLocation from replaying
					// the old turn.
					fromYaw = toYaw;
				} else {
					if (playerTeam) {
						Debug.Log("Lerping from " + fromYaw + " to " + toYaw + "  lerp=" + TurnManager.GetLerp());
					}
					transform.position = Vector3.Lerp(fromPos, World.TilePos(tileX, tileY), TurnManager.GetLerp());
					transform.rotation = Quaternion.Lerp(Quaternion.Euler(0,0,fromYaw), Quaternion.Euler(0,0,toYaw),TurnManager.GetLerp());
				}
			}
		}

		public bool IsEntReady() {
			if (playerTeam) {
				if (TurnManager.IsPlayerEntReady()) {
					return true;
				}
				return false;
			}
			if (TurnManager.IsWorldReady()) {
				// A world-team piece whose curTurn has reached worldTurn has already acted this
				// turn.
				if (curTurn < TurnManager.worldTurn) {
					return true;
				}
			}
			return false;
		}

		// Extents, bounds...

		public void PosExtents(out int minX, out int minY, out int maxX, out int maxY) {
			Vector3 loc = this.transform.position - World.instance.transform.position;
			// The offsets make a footprint edge that sits exactly halfway across a tile count only
			// on the min side. For example, at x 3 with min.x -0.5 and max.x 0.5, the sums are
			// 3.0001 and 3.9999, so both truncate to tile 3.
			minX = Mathf.Clamp((int)(loc.x + min.x + 0.5001f), 0, World.sizeX-1);
			minY = Mathf.Clamp((int)(loc.y + min.y + 0.5001f), 0, World.sizeY-1);
			maxX = Mathf.Clamp((int)(loc.x + max.x + 0.4999f), 0, World.sizeX-1);
			maxY = Mathf.Clamp((int)(loc.y + max.y + 0.4999f), 0, World.sizeY-1);
		}
		
		public void TileExtents(out int minX, out int minY, out int maxX, out int maxY) {
			// Uses the registered tile rather than the transform, so mid-lerp it reports the
			// destination; the cast truncates toward zero before clamping.
			minX = Mathf.Clamp((int)(tileX + min.x), 0, World.sizeX-1);
			minY = Mathf.Clamp((int)(tileY + min.y), 0, World.sizeY-1);
			maxX = Mathf.Clamp((int)(tileX + max.x), 0, World.sizeX-1);
			maxY = Mathf.Clamp((int)(tileY + max.y), 0, World.sizeY-1);
		}
		
		public void Rotate(int newRotation) {
			// A negative newRotation keeps its sign under %, so -1 steps rotated down to -1.
			int normRotation = newRotation % 4;
			if (normRotation  > rotated) {
				while (rotated < normRotation) {
					rotated++;
					transform.Rotate(0,0,90);
					
					// Each +90 step maps the extents as x to y and y to -x. With min (0,0) and max
					// (2,1), this gives min (0,-2) and max (1,0).
					float tmpX = max.x;
					max.x =  max.y;
					max.y = -min.x;
					min.x =  min.y;
					min.y = -tmpX;
				}
			}
			else if (normRotation < rotated) { 
				while (rotated > normRotation) {
					rotated--;
					transform.Rotate(0,0,-90);

					// This is the inverse of the +90 mapping above, so one step each way restores
					// the original extents.
					float tmpX = max.x;
					max.x = -min.y;
					min.y =  min.x;
					min.x = -max.y;
					max.y =  tmpX;
				}
			}
		}

		// World management - add, remove, attempt...
		public void AddToWorld(Address adr) {
			tileX = adr.x;
			tileY = adr.y;
			World.instance.WorldAddEntity(this);
			inWorld = true;
		}

		public void AddToWorld() {
			AddToWorld(World.TileXY(transform.position));
		}
		
		public void RemoveFromWorld() {
			if (inWorld) {
				inWorld = false;
				World.instance.WorldRemoveEntity(this);
			}
		}
		
		public bool AttemptMoveTo(int x, int y) {
			// The outer ring of tiles is never enterable.
			if (x < 1 || x >= World.sizeX-1 || y < 1 || y >= World.sizeY-1) {
				return false;
			}

			Tile aTile = World.GetTile(x,y);
			if (aTile.IsBlocked()) {
				// Touches run even when the move is refused, so bumping into an occupied tile
				// still reaches its contents.
				aTile.DoTouches(this);
				return false;
			}
			aTile.DoTouches(this);
			LerpToLocation(x, y);
			return true;
		}
		
		/// <summary>
		/// Returns 3 for a step along the dominant axis, 2 for a step along the other axis toward
		/// the target's side, 1 for the opposite side, and 0 if all fail. For example, from (5,5)
		/// toward (6,9) it tries (5,6), then (6,5), then (4,5). Ties, and a target on its own tile,
		/// take the x branch.
		/// </summary>
		public int AttemptMoveTowards(int x, int y) {
			int dirX = x-tileX;
			int dirY = y-tileY;
			int newX = tileX;
			int newY = tileY;
			int sideStep = 1;
			
			if (Mathf.Abs(dirY) > Mathf.Abs(dirX)) {
				
				// Move best straight direction
				if (dirY > 0) {
					newY = tileY + 1;
					if (AttemptMoveTo(newX, newY)) {
						return 3;
					}
				} else {
					newY = tileY - 1;
					if (AttemptMoveTo(newX, newY)) {
						return 3;
					}
				}
				
				// Move best diagonal direction
				if (dirX < 0) {
					sideStep = -1;
				}
				
				newX = tileX + sideStep;
				newY = tileY;
				
				if (AttemptMoveTo(newX, newY)) {
					return 2;
				}
				
				newX = tileX - sideStep;
				
				if (AttemptMoveTo(newX, newY)) {
					return 1;
				}				
				
			} else {
				
				// Move best straight direction
				if (dirX > 0) {
					newX = tileX + 1;
					if (AttemptMoveTo(newX, newY)) {
						return 3;
					}
				} else {
					newX = tileX - 1;
					if (AttemptMoveTo(newX, newY)) {
						return 3;
					}
				}
				
				// Move best diagonal direction
				if (dirY < 0) {
					sideStep = -1;
				}
				
				newX = tileX;
				newY = tileY + sideStep;
				
				if (AttemptMoveTo(newX, newY)) {
					return 2;
				}
				
				newY = tileY - sideStep;
				
				if (AttemptMoveTo(newX, newY)) {
					return 1;
				}
			}
			return 0;
		}

		// Moving around (or not)
		public void SetLocation(int x, int y) {
			// Removing before changing tileX and tileY makes World unregister the old tile.
			RemoveFromWorld();
			tileX = x;
			tileY = y;
			Vector2 loc2D = (Vector2)World.instance.transform.position;
			loc2D.x += x;
			loc2D.y += y;
			transform.position = loc2D;
			// Setting fromPos and clearing lerping stops Update from sliding the piece back.
			fromPos = loc2D;
			lerping = false;
			AddToWorld();
		}
		
		public void LerpToLocation(int x, int y) {
			RemoveFromWorld();
			// fromPos must be captured before the tile changes, because Update lerps from here to
			// TilePos of the new tile.
			fromPos = transform.position;
			tileX = x;
			tileY = y;
			lerping = true;
			AddToWorld(new Address(x,y));
		}

		// Facing and rotating handling
		public static float GetFacingYaw(FaceDirection facing) {
			switch (facing) {
			case FaceDirection.N:
				return 0;
			case FaceDirection.NE:
				return 315;
			case FaceDirection.E:
				return 270;
			case FaceDirection.SE:
				return 225;
			case FaceDirection.S:
				return 180;
			case FaceDirection.SW:
				return 135;
			case FaceDirection.W:
				return 90;
			case FaceDirection.NW:
				return 45;
			default:
				return 0;
			}
		}

		public void SetFacing(FaceDirection newFacing) {
			float newYaw = GetFacingYaw(newFacing);
			transform.rotation = Quaternion.Euler(0,0,newYaw);
			curFacing = newFacing;
			fromYaw = newYaw;
			toYaw = newYaw;
			lerping = false;
		}

		public void LerpToFacing(FaceDirection newFacing) {
			float newYaw = GetFacingYaw(newFacing);
			curFacing = newFacing;
			// eulerAngles.z is the actual current rotation, so a turn that starts mid-lerp
			// continues from where the piece is now.
			fromYaw = transform.rotation.eulerAngles.z;
			toYaw = newYaw;
			lerping = true;
		}

		// Damage, death, etc.
		public virtual void Damage(int dmg, Entity damageSource) {
			bool wasAlive = curHealth > 0;
			curHealth -= dmg;

			// The floating number appears only when World.Nearby allows it; health drops either
			// way.
			if (World.Nearby(this)) {
				Transform instantTextPref = Instantiate(World.instance.textPrefab, transform.position, Quaternion.identity);
				instantTextPref.GetComponent<FloatingText>().SetText(dmg.ToString(), Color.red);
			}

			NPCController npcCtrl = GetComponent<NPCController>();
			if (npcCtrl != null) {
				// damageSource is null when the call comes through Damage(int).
				npcCtrl.SetTarget(damageSource);
			}
			// DontRequireReceiver lets pieces without a health display take damage without an
			// error.
			SendMessage("UpdateHealth", curHealth, SendMessageOptions.DontRequireReceiver);
			// Only the hit that takes the health to zero kills; Destroy waits for the frame's end.
			if (curHealth <= 0 && wasAlive) {

				Die(damageSource);
			}
		}

		public virtual void Damage(int dmg) {
			Damage(dmg, null);
		}

		public void Die(Entity damageSource) {

			// deathspawn like explosions etc.
			if (deathSpawn != null && World.Nearby(this)) {
				Instantiate(deathSpawn, transform.position, Quaternion.identity);
			}

			// Clearing blocking first lets the tile stop counting this piece as blocking.
			blocking = false;
			
			PlayerController controller = GetComponent<PlayerController>();
			if (controller) {
				// A player piece is hidden rather than destroyed; PlayerController.Die takes over
				// from here.
				controller.GetComponentInChildren<Renderer>().material.color = Color.clear;
				controller.Die();
			}
			else {
				// DropLoot reaches any LootDrop on this object. Destroy takes effect at frame end,
				// so the component lookups below still work.
				SendMessage("DropLoot", SendMessageOptions.DontRequireReceiver);
				Destroy(this.gameObject);
			}
			
			if (GetComponent<NPCController>() != null) {
				GetComponent<NPCController>().OnDie();
			}


			if (GetComponent<NPCController>()) {
				MasterAudio.PlaySound3DAtTransformAndForget("DeathGrowl", this.transform);
			}
			
		}
		
		public Entity FindEnemyInTile(int x, int y) {
			Tile curTile = World.GetTile(x,y);
			foreach (Entity ent in curTile.contents) {
				// Faction 0 or below is never an enemy; the first match in contents order wins.
				if (ent.faction > 0 && ent.faction != faction) {
					return ent;
				}
			}
			return null;
		}
		
		void OnDestroy() {
			if (World.instance != null) {
				// This runs even when inWorld is already false.
				World.instance.WorldRemoveEntity(this);
			}
		}
		
		// Distances
		public float Distance(int x, int y) {
			// Manhattan tile distance: from (2,3) to (5,1) it is 3 + 2 = 5.
			return Mathf.Abs(this.tileX-x) + Mathf.Abs(this.tileY-y);
		}
		
		public float Distance(Entity target) {
			return Distance(target.tileX, target.tileY);
		}
	}
}
