// Shared set-up for the tests: the example's scenes, a fixed seed, and a few ways to arrange the board.
using System;
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestGame
{
    // Loads the Tile scene (car, or on foot) and runs until the player may act
    public static Entity Start(bool onFoot = false, int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Scenes.Register(onFoot);
        Host.LoadScene("Tile");
        Play.Run("wait 0");
        return Player;
    }

    public static Entity Player
    {
        get { return GameObject.Find("Player").GetComponent<Entity>(); }
    }

    public static VehicleEntity Car
    {
        get { return (VehicleEntity)Player; }
    }

    // No more enemies spawn on any level
    public static void NoSpawns()
    {
        foreach (SpawnLevel level in ChallengeManager.instance.spawnLists)
        {
            level.maxEnemies = 0;
        }
    }

    // Makes every tile of the rectangle an open road
    public static void Road(int minX, int minY, int maxX, int maxY)
    {
        for (int x = minX; x <= maxX; x++)
        {
            for (int y = minY; y <= maxY; y++)
            {
                Tile tile = World.GetTile(x, y);
                tile.cellType = (int)TileTypes.Road;
                tile.blocking = false;
            }
        }
    }

    public static void Wall(int x, int y)
    {
        Tile tile = World.GetTile(x, y);
        tile.cellType = (int)TileTypes.Solid;
        tile.blocking = true;
    }

    // A clone of the named prefab placed on tile (x, y), as World.RandomSpawn places one
    public static Entity Spawn(string prefab, int x, int y)
    {
        GameObject original = Host.Objects.First(o => o.name == prefab && o.transform.parent != null
            && o.transform.parent.name == "Prefabs");
        Entity ent = UnityEngine.Object.Instantiate(original.GetComponent<Entity>(), World.TilePos(x, y), Quaternion.identity);
        ent.SetLocation(x, y);
        return ent;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
        }
    }

    // What the game writes to standard error (log and sound lines) while the action runs
    public static string Log(Action action)
    {
        TextWriter old = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(old);
        }
        return log.ToString();
    }
}
