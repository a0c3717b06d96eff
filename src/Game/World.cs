/*
 * The board: a grid of Tiles that MapGeneration fills when the scene loads, where only roads are open. Tile (x, y)
 * sits at the World's position + (x, y). Pieces register on every tile of their footprint. Floor quads are laid only
 * in the area around (centerX, centerY), which follows the player, and Nearby tells whether a piece lies in it.
 */
using System;
using UnityEngine;
using ProD;
using Random = UnityEngine.Random;

namespace Game
{
    [Serializable]
    public class CellType
    {
        public Material[] mats;
    }

    public class World : MonoBehaviour
    {
        // (size - 2) is a multiple of MapGeneration's sector size
        public const int sizeX = 62;
        public const int sizeY = 62;
        // Tiles laid each way from the center
        private const int areaSize = 8;

        /// <summary>
        /// Set by the first World to wake and never replaced afterwards. The static helpers read
        /// its transform and centre, so they need a World that has already awoken.
        /// </summary>
        public static World instance = null;
        /// <summary>
        /// Stays false from the start of Awake until generation and the blocking flags are done, so
        /// other code can tell whether the map is finished.
        /// </summary>
        public static bool initialized = false;
        /// <summary>
        /// Indexed [x, y] with 0 ≤ x &lt; sizeX and 0 ≤ y &lt; sizeY; each Awake replaces it with
        /// fresh Tiles.
        /// </summary>
        private static Tile[,] tiles;

        public Transform textPrefab;
        public GameObject quadPrefab;
        public CellType[] cellTypes;
        public TileTypes destroyedCellType;
        public int enemyPopulation;

        [HideInInspector]
        public int centerX;
        [HideInInspector]
        public int centerY;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            initialized = false;
            tiles = new Tile[sizeX, sizeY];
            for (int x = 0; x < sizeX; x++)
            {
                for (int y = 0; y < sizeY; y++)
                {
                    tiles[x, y] = new Tile();
                }
            }
            MapGeneration.Generate();
            foreach (Tile tile in tiles)
            {
                // Road, RoadEW, RoadNS and RoadX are the last types
                tile.blocking = tile.cellType < (int)TileTypes.Road;
            }
            initialized = true;
        }

        // Positions and lookups
        public static Vector3 TilePos(int x, int y)
        {
            return instance.transform.position + new Vector3(x, y, 0);
        }

        public static Vector3 TilePos(Vector3 pos)
        {
            // Snaps a world point to its tile's centre. With the World at the origin, (3.4, 2.6,
            // 5) gives tile (3, 3) and returns (3, 3, 0), because z comes from the World and not
            // from pos.
            return TilePos(TileXY(pos));
        }

        public static Vector3 TilePos(Address adr)
        {
            return TilePos(adr.x, adr.y);
        }

        public static Address TileXY(Vector3 pos)
        {
            Vector3 loc = pos - instance.transform.position;
            // Adding 0.5 before flooring rounds to the nearest tile, with halves going up: a local
            // x of 2.5 gives 3, -0.5 gives 0 and -0.6 gives -1, so points off the grid give
            // addresses outside it.
            return new Address(Mathf.FloorToInt(loc.x + 0.5f), Mathf.FloorToInt(loc.y + 0.5f));
        }

        public static Tile GetTile(int x, int y)
        {
            // Clamping makes any address valid. (-3, 70) reads tiles[0, 61], so a point well off
            // the board returns an edge tile instead of throwing.
            return tiles[Mathf.Clamp(x, 0, sizeX - 1), Mathf.Clamp(y, 0, sizeY - 1)];
        }

        public static Tile GetTile(Vector3 pos)
        {
            return GetTile(TileXY(pos));
        }

        public static Tile GetTile(Address adr)
        {
            return GetTile(adr.x, adr.y);
        }

        public static bool Nearby(Entity ent)
        {
            // The area is a square, not a circle: both offsets must be within 8, which is the same
            // 17-by-17 block where PopulateTileArea keeps floor quads.
            return Mathf.Abs(ent.tileX - instance.centerX) <= areaSize && Mathf.Abs(ent.tileY - instance.centerY) <= areaSize;
        }

        // Pieces
        public void WorldAddEntity(Entity ent)
        {
            // Add and remove each read the piece's current extents. A piece must therefore be
            // removed before its extents change, or the removal walks other tiles than the ones it
            // was added to.
            ForFootprint(ent, tile => tile.AddEntity(ent));
        }

        public void WorldRemoveEntity(Entity ent)
        {
            ForFootprint(ent, tile => tile.RemoveEntity(ent));
        }

        void ForFootprint(Entity ent, Action<Tile> action)
        {
            int minX, minY, maxX, maxY;
            ent.TileExtents(out minX, out minY, out maxX, out maxY);
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    // This index is not clamped, unlike GetTile: every tile of the extents must
                    // lie inside the grid or it throws.
                    action(tiles[x, y]);
                }
            }
        }

        public Address FindEmptyCell(int margin)
        {
            while (true)
            {
                // Random.Range on ints excludes the upper bound, so a margin of 1 picks 1..60 each
                // way. If no tile in that range is unoccupied, the loop never ends.
                int x = Random.Range(margin, sizeX - margin);
                int y = Random.Range(margin, sizeY - margin);
                if (!tiles[x, y].IsOccupied())
                {
                    return new Address(x, y);
                }
            }
        }

        // Searches outward ring by ring (tile distance, as Entity.Distance counts it)
        public Address FindNearestEmptyCell(Address from)
        {
            // Ring dist holds the tiles with |dx| + |dy| = dist, tested from dx = -dist upward, y+
            // before y-; from (5, 5), ring 1 is (4, 5), (5, 6), (5, 4), (6, 5). sizeX + sizeY
            // rings cover the grid from any tile on it, and with none empty, from is returned even
            // if occupied.
            for (int dist = 0; dist < sizeX + sizeY; dist++)
            {
                for (int dx = -dist; dx <= dist; dx++)
                {
                    int dy = dist - Mathf.Abs(dx);
                    if (IsEmptyCell(from.x + dx, from.y + dy))
                    {
                        return new Address(from.x + dx, from.y + dy);
                    }
                    if (IsEmptyCell(from.x + dx, from.y - dy))
                    {
                        return new Address(from.x + dx, from.y - dy);
                    }
                }
            }
            return from;
        }

        bool IsEmptyCell(int x, int y)
        {
            // Bounds are checked before indexing, so ring tiles past the board are skipped instead
            // of throwing. The outermost ring of tiles never counts as empty.
            return x >= 1 && y >= 1 && x < sizeX - 1 && y < sizeY - 1 && !tiles[x, y].IsOccupied();
        }

        // Tries one random tile
        public bool RandomSpawn(Entity prefab)
        {
            int x = Random.Range(1, sizeX - 1);
            int y = Random.Range(1, sizeY - 1);
            if (tiles[x, y].IsOccupied())
            {
                return false;
            }
            Entity ent = Instantiate(prefab, TilePos(x, y), Quaternion.identity);
            ent.SetLocation(x, y);
            enemyPopulation++;
            return true;
        }

        public Entity LookForEnemy(Entity looker, int radius)
        {
            Entity nearest = null;
            // Starting above radius means only tiles whose Distance is below radius + 1 can win.
            // Tiles no closer than the best so far are skipped before the enemy and sight checks,
            // so on a tie the first found (lower x, then lower y) stays.
            float nearestDist = radius + 1;
            for (int x = Mathf.Max(looker.tileX - radius, 0); x <= Mathf.Min(looker.tileX + radius, sizeX - 1); x++)
            {
                for (int y = Mathf.Max(looker.tileY - radius, 0); y <= Mathf.Min(looker.tileY + radius, sizeY - 1); y++)
                {
                    float dist = looker.Distance(x, y);
                    if (dist >= nearestDist)
                    {
                        continue;
                    }
                    Entity ent = looker.FindEnemyInTile(x, y);
                    if (ent != null && InSight(looker.tileX, looker.tileY, x, y))
                    {
                        nearest = ent;
                        nearestDist = dist;
                    }
                }
            }
            return nearest;
        }

        // True when no tile strictly between the two blocks line of sight
        static bool InSight(int x0, int y0, int x1, int y1)
        {
            int dx = Mathf.Abs(x1 - x0);
            int dy = -Mathf.Abs(y1 - y0);
            int stepX = x0 < x1 ? 1 : -1;
            int stepY = y0 < y1 ? 1 : -1;
            int err = dx + dy;
            while (x0 != x1 || y0 != y1)
            {
                int err2 = 2 * err;
                if (err2 >= dy)
                {
                    err += dy;
                    x0 += stepX;
                }
                if (err2 <= dx)
                {
                    err += dx;
                    y0 += stepY;
                }
                if ((x0 != x1 || y0 != y1) && tiles[x0, y0].IsBlockedLOS())
                {
                    return false;
                }
            }
            return true;
        }

        // Floor quads
        public void PopulateTileArea(int x, int y)
        {
            // Rescans all 62 × 62 tiles on every call. Tiles outside the square around (x, y) give
            // up their quad, and tiles inside get one only when they have none, so quads already
            // in the square are kept.
            centerX = x;
            centerY = y;
            for (int tileX = 0; tileX < sizeX; tileX++)
            {
                for (int tileY = 0; tileY < sizeY; tileY++)
                {
                    Tile tile = tiles[tileX, tileY];
                    if (Mathf.Abs(tileX - x) > areaSize || Mathf.Abs(tileY - y) > areaSize)
                    {
                        tile.FreeQuad(ref tile.floor);
                    }
                    else if (tile.floor == null)
                    {
                        tile.floor = tile.AllocateQuad(TilePos(tileX, tileY));
                    }
                }
            }
        }

        public void ChangeTileArea(int x, int y)
        {
            PopulateTileArea(x, y);
        }
    }
}
