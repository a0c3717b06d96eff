using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// A little cell. It keeps track of what's in it.
	/// </summary>
    public class Tile
    {
		/// <summary>
		/// Index number of this cell type in World.cellTypes.
		/// </summary>
		public int cellType;		
		
		/// <summary>
		/// If true, then the cell blocks movement and line of sight.
		/// </summary>
		public bool blocking;
		
		/// <summary>
		/// True once this cell has been destroyed.
		/// </summary>
		private bool exploded;
		
		/// <summary>
		/// Quad for the ground.
		/// </summary>
		public GameObject floor;

		private int matNum = -1;
		
		/// <summary>
		/// List of stuff in this cell.
		/// </summary>
		public List<Entity> contents = new List<Entity>();
		
		private static Quaternion rotFloor = Quaternion.identity;
		private static Vector3 posFloor = Vector3.zero;

		/// <summary>
		/// Instantiates the floor quad prefab for this cell and assigns its material.
		/// </summary>
		public GameObject AllocateQuad(Vector3 tilePos)
		{
			if (matNum < 0)
			{
				matNum = UnityEngine.Random.Range(0, World.instance.cellTypes[cellType].mats.Length);
			}
			GameObject instance = Object.Instantiate(World.instance.quadPrefab, tilePos + posFloor, rotFloor);
			if (exploded)
			{
				instance.GetComponent<MeshRenderer>().material = World.instance.cellTypes[(int)World.instance.destroyedCellType].mats[0];
			}
			else
			{
				instance.GetComponent<MeshRenderer>().material = World.instance.cellTypes[cellType].mats[matNum];
			}
			instance.transform.parent = World.instance.transform;
			return instance;
		}
		
		public void FreeQuad (ref GameObject obj)
		{
			if (obj != null)
			{
				Object.Destroy (obj);
				obj = null;
			}
		}
		
		/// <summary>
		/// Add an entity to the cell.
		/// </summary>
		public void AddEntity(Entity ent)
		{
			if (contents.Contains(ent))
			{
				Debug.LogError("Tile already contains " + ent.name);
				return;
			}
			contents.Add (ent);
		}
		
		/// <summary>
		/// Remove an entity from the cell.
		/// </summary>
		public void RemoveEntity(Entity ent)
		{
			contents.Remove(ent);
		}
		
		/// <summary>
		/// Called by a player so it can iterate through all the ents in a tile.
		/// </summary>
		public Entity GetEntity(Entity lastEnt)
		{
			//if no last entity, get the first one
			if (contents.Contains(lastEnt))
			{
				int ind = contents.IndexOf(lastEnt) + 1;
				if (ind < contents.Count)
				return contents[ind];
			}
			if (contents.Count > 0)
				return contents[0];
			return null;
		}
		
		/// <summary>
		/// Returns true if the cell or any entities in the cell are blocking.
		/// </summary>
		public bool IsBlocked()
		{
			if (blocking)
				return true;
			foreach (Entity ent in contents)
			{
				if (ent.blocking)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns true if the cell or any entities in the cell block LOS.
		/// </summary>
		public bool IsBlockedLOS()
		{
			if (blocking)
				return true;
			foreach (Entity ent in contents)
			{
				if (ent.blockLOS)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns true if the cell is blocked or has contents.
		/// </summary>
		public bool IsOccupied()
		{
			if (blocking)
				return true;
			if (contents.Count > 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Sends a touch message to each thing in the cell.
		/// </summary>
		/// <param name="toucher"></param>
		public void DoTouches (Entity toucher)
		{
			foreach (Entity ent in contents)
			{
				ent.SendMessage ("EntityTouch", toucher, UnityEngine.SendMessageOptions.DontRequireReceiver);
			}
		}
		
		/// <summary>
		/// Returns the first blocking entity in the cell, if any.
		/// </summary>
		public Entity GetBlockingEnt ()
		{
			foreach (Entity ent in contents)
			{
				if (ent.blocking)
				{
					return ent;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Called when destroyed.
		/// </summary>
		public void Explode ()
		{
			this.FreeQuad (ref floor); //remove old cell type
			exploded = true;
			blocking = false;
		}
    }
}
