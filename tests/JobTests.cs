/*
 * Plays the game end to end and checks each job's visible outcome. Every test builds its own
 * state: TestGame.Start places the player, then spawning is switched off, Road and Wall carve
 * tiles, and Spawn drops pieces, so these calls must come before the commands that depend on them.
 * Typed commands run through Play.Run, such as "w", "space", "click x y", "hover x y", "wait n"
 * and "mount n". The tests then read tile positions, TurnManager counters, the Car's speed, grip
 * and armor, and UIManager widgets. Log captures the text printed during an action, so tests can
 * count "Sound ..." lines.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// One test for each job in JOBS.md, played from the example's scenes with typed commands
public class JobTests
{
    /// <summary>
    /// Read at every access rather than cached, so each test sees the manager of the game it just
    /// started.
    /// </summary>
    static UIManager UI
    {
        get { return UIManager.instance; }
    }

    // The player on an open stretch of road (3 each side, 3 behind, 8 ahead), no spawns
    static Entity Open(bool onFoot = false)
    {
        // Start must come first, because the road box is placed relative to the tile the player
        // was given.
        Entity p = Start(onFoot);
        NoSpawns();
        Road(p.tileX - 3, p.tileY - 3, p.tileX + 3, p.tileY + 8);
        return p;
    }

    /// <summary>
    /// Returns a tuple, so one Assert.Equal compares both coordinates, e.g. (x, y + 1).
    /// </summary>
    static (int, int) At(Entity ent)
    {
        return (ent.tileX, ent.tileY);
    }

    /// <summary>
    /// Tests rely on this returning null when no object has the name, e.g. the assert that the
    /// opened chest is gone.
    /// </summary>
    static GameObject Named(string name)
    {
        return GameObject.Find(name);
    }

    // A zombie on (x, y) with 1 health left, shot by the car
    static void Kill(int x, int y)
    {
        Entity zombie = Spawn("Zombie", x, y);
        // Health is lowered only after this command rather than right at spawn, so that the single
        // click below is enough to kill.
        Play.Run("wait 0");
        zombie.curHealth = 1;
        // With 1 health left, one gun hit kills the zombie and counts a kill. Job08 uses this to
        // step the challenge level.
        Play.Run($"click {x} {y}");
    }

    [Fact]
    public void Job01_TitleWaitsForAnyKey()
    {
        Scenes.Register(false);
        // The game starts on the title scene and stays there through a frame until a key arrives.
        // Then the Tile scene loads with a Player object in it.
        Host.LoadScene("Stub");
        Host.Frame();
        Assert.Equal("Stub", Host.SceneName);
        Play.Run("key");
        Assert.Equal("Tile", Host.SceneName);
        Assert.NotNull(Named("Player"));
    }

    [Fact]
    public void Job02_WorldHasBorderRoadsAndFloorsThatFollow()
    {
        Entity p = Start();
        int x = p.tileX, y = p.tileY;
        // Scans every tile. The outer ring must be Black, and a tile blocks exactly when its type
        // is below Road.
        for (int i = 0; i < World.sizeX; i++)
        {
            for (int j = 0; j < World.sizeY; j++)
            {
                Tile tile = World.GetTile(i, j);
                bool edge = i == 0 || j == 0 || i == World.sizeX - 1 || j == World.sizeY - 1;
                Assert.Equal(edge, tile.cellType == (int)TileTypes.Black);
                Assert.Equal(tile.cellType < (int)TileTypes.Road, tile.blocking);
            }
        }
        // The start tile is at least 20 tiles from every edge, so the 8-tile floor window checked
        // below never runs off the map.
        Assert.InRange(x, 20, World.sizeX - 21);
        Assert.InRange(y, 20, World.sizeY - 21);
        Tile start = World.GetTile(x, y);
        Assert.False(start.blocking);
        Assert.Equal(new[] { p }, start.contents);
        Assert.StartsWith("Road", start.floor.GetComponent<MeshRenderer>().material.name);
        // Floors exist only within 8 tiles of the player. (x-8, y-8) has one and (x+9, y) does
        // not.
        Assert.NotNull(World.GetTile(x - 8, y - 8).floor);
        Assert.Null(World.GetTile(x + 9, y).floor);

        NoSpawns();
        // Opens the tile ahead, so the step north cannot be blocked by whatever the map put there.
        Road(x, y + 1, x, y + 1);
        Play.Run("w");
        Assert.Equal(y + 1, p.tileY);
        // After one step north, row y-8 has dropped out of the window and row y+9 has come in, so
        // the floors follow the player.
        Assert.Null(World.GetTile(x, y - 8).floor);
        Assert.NotNull(World.GetTile(x, y + 9).floor);
    }

    [Fact]
    public void Job03_WorldActsAfterThePlayersMove()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY;
        // The zombie starts diagonally ahead. Its one step toward the player is the sign that the
        // world has acted.
        Entity zombie = Spawn("Zombie", x + 1, y + 1);
        // Holding Wait for two frames ends the player's turn (playerTurn 1). The world has not yet
        // caught up (worldTurn 0), so the zombie has not moved and the player is not ready.
        Input.SetButton("Wait");
        Frames(2);
        Assert.Equal(1f, TurnManager.playerTurn);
        Assert.Equal(0f, TurnManager.worldTurn);
        Assert.False(TurnManager.IsPlayerReady());
        Assert.Equal((x + 1, y + 1), At(zombie));

        // Once the world turn runs, worldTurn matches playerTurn, input opens again, and the
        // zombie has stepped from (x+1, y+1) to (x, y+1).
        Play.Run("wait 0");
        Assert.Equal(1f, TurnManager.worldTurn);
        Assert.True(TurnManager.IsPlayerReady());
        Assert.Equal((x, y + 1), At(zombie));
    }

    [Fact]
    public void Job04_DrivingTurningBrakingCrashingRamming()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY;
        // Two presses take the speed from 0 to 2, which is shown as 40 MPH, and leave the car two
        // tiles north.
        Play.Run("w");
        Play.Run("w");
        Assert.Equal(2f, Car.speed);
        Assert.Equal("40 MPH", UI.speedText.text);
        Assert.Equal((x, y + 2), At(p));

        // Turning right at speed 2 faces NE, drops grip to 0.8 and moves the car one diagonal
        // step.
        Play.Run("d");
        Assert.Equal(FaceDirection.NE, Car.curFacing);
        Assert.Equal(0.8, Car.grip, 3);
        Assert.Equal((x + 1, y + 3), At(p));

        // Braking to 1 while grip is below 1 leaves the car skidding. It still moves one more
        // diagonal tile to (x+2, y+4).
        Play.Run("x");
        Assert.Equal(1f, Car.speed);
        Assert.True(Car.IsSkidding());
        Assert.Equal((x + 2, y + 4), At(p));

        // Two presses of s take the speed to -1, and the car backs one diagonal tile to (x+1,
        // y+3).
        Play.Run("s");
        Play.Run("s");
        Assert.Equal(-1f, Car.speed);
        Assert.Equal((x + 1, y + 3), At(p));

        // Facing NE, the tile (x, y+2) lies directly behind the car. Reversing into it crashes:
        // the car stops, back armor is emptied, and it stays put.
        Wall(x, y + 2);
        Play.Run("space");
        Assert.Equal(0f, Car.speed);
        Assert.Equal(0, Car.curArmor[(int)VehicleSide.Back]);
        Assert.Equal((x + 1, y + 3), At(p));

        // The zombie sits on the tile ahead. Accelerating rams it from 20 health to 10 instead of
        // moving the car.
        Entity zombie = Spawn("Zombie", x + 2, y + 4);
        Play.Run("w");
        Assert.Equal(10, zombie.curHealth);
        Assert.Equal((x + 1, y + 3), At(p));
    }

    [Fact]
    public void Job05_HoverShowsTargetAndClickFires()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY;
        Play.Run("w");
        Play.Run("w");
        Entity zombie = Spawn("Zombie", x, y + 6);
        // Hovering a piece shows its name and its health, 20 for a Zombie and 40 for a Brute.
        Play.Run($"hover {x} {y + 6}");
        Assert.True(UI.targetNameText.gameObject.activeSelf);
        Assert.Equal("Zombie", UI.targetNameText.text);
        Assert.True(UI.targetHealthBar.gameObject.activeSelf);
        Assert.Equal(20f, UI.targetHealthBar.value);
        Spawn("Brute", x + 1, y + 6);
        Play.Run($"hover {x + 1} {y + 6}");
        Assert.Equal(40f, UI.targetHealthBar.value);

        // At speed 2 an action is half a turn, shorter than the gun's cooldown
        Play.Run($"click {x} {y + 6}");
        // 20 - 12: the front gun does 8 damage per shot.
        Assert.Equal(12, zombie.curHealth);
        Assert.False(Car.mountedWeapons[0].IsReady());
        Assert.True(UI.weaponRecharge[0].GetComponent<Image>().fillAmount < 1);
        // One more action finishes the cooldown.
        Play.Run("space");
        Assert.True(Car.mountedWeapons[0].IsReady());
    }

    [Fact]
    public void Job06_EnemiesSpawnToCapChaseInSightAndWander()
    {
        Start();
        // With spawning left on, 20 turns fill the enemy population to its cap of 3. Only
        // top-level NPC objects are counted, so children are not counted twice.
        for (int i = 0; i < 20; i++)
        {
            Play.Run("space");
        }
        Assert.Equal(3, World.instance.enemyPopulation);
        Assert.Equal(3, Host.Objects.Count(o => o.GetComponent<NPCController>() != null && o.transform.parent == null));

        Entity p = Open();
        int x = p.tileX, y = p.tileY;
        // The seer stands in open view three tiles north. The wall column at x+2, from y-3 to y+3,
        // hides the blind zombie at (x+3, y).
        Entity seer = Spawn("Zombie", x, y + 3);
        for (int i = -3; i <= 3; i++)
        {
            Wall(x + 2, y + i);
        }
        Entity blind = Spawn("Zombie", x + 3, y);
        string log = Log(() =>
        {
            Play.Run("space");
            Play.Run("space");
            Play.Run("space");
        });
        // The seer closes from y+3 to y+1 and hits the front armor once, 20 to 16.
        Assert.Equal((x, y + 1), At(seer));
        Assert.Equal(16, Car.curArmor[0]);
        // Only the zombie in sight growls
        Assert.Equal(2, log.Split("Sound Growl ").Length);
        // The unseen zombie still moves, wandering instead of chasing.
        Assert.NotEqual((x + 3, y), At(blind));
    }

    [Fact]
    public void Job07_ArmorThenHealthAndDeathLeavesEffectAndLoot()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY;
        Entity zombie = Spawn("Zombie", x, y + 1);
        // At least one drop is forced, so the loot assert below cannot fail by chance.
        zombie.GetComponent<LootDrop>().minDrops = 1;
        Car.curArmor[0] = 1;
        // The zombie's hit does 4, as in Job06. The 1 armor absorbs 1, and the other 3 take health
        // from 100 to 97.
        Play.Run("space");
        Assert.Equal(0, Car.curArmor[0]);
        Assert.Equal(97, p.curHealth);
        Assert.Equal("97", UI.healthText.text);

        // 8 health against the gun's 8 damage kills in one click. The floating text shows the 8,
        // and an explosion and loot are left behind.
        zombie.curHealth = 8;
        Play.Run($"click {x} {y + 1}");
        Assert.True(zombie == null);
        Assert.Contains(Host.Objects, o => o.name == "FloatingText(Clone)" && o.GetComponentInChildren<Text>().text == "8");
        Assert.NotNull(Named("Explosion(Clone)"));
        Assert.Contains(Host.Objects, o => o.name is "Health(Clone)" or "Armor(Clone)" or "ArmorMax(Clone)" or "Chest(Clone)");
    }

    [Fact]
    public void Job08_KillsRaiseLevelAndPastTenWins()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY + 2;
        // Both kills happen on the same tile, two ahead. At level 0 the first kill keeps the level
        // and the second raises it. The hint shows the level plus one.
        Kill(x, y);
        Assert.Equal(0, ChallengeManager.instance.curLevel);
        Kill(x, y);
        Assert.Equal(1, ChallengeManager.instance.curLevel);
        Assert.Equal("Reached Challenge Level 2", UI.hintText.text);

        // One kill short of the next level at level 9. Passing level 10 shows the win message.
        ChallengeManager.instance.curLevel = 9;
        ChallengeManager.instance.curKills = 19;
        Kill(x, y);
        Assert.Equal("Mission Complete!", UI.hintText.text);
    }

    [Fact]
    public void Job09_PickupsChestAndWeaponDialog()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY;
        // The pickups lie in a column north of the car, one per tile, and each action drives onto
        // the next one.
        string[] row = { "Health", "Armor", "ArmorMax", "Chest", "Shotgun Pickup" };
        for (int i = 0; i < row.Length; i++)
        {
            Spawn(row[i], x, y + 1 + i);
        }
        p.curHealth = 50;
        Car.curArmor[1] = 0;
        // Health pickup: 50 + 25 = 75.
        Play.Run("w");
        Assert.Equal(75, p.curHealth);
        Play.Run("space");
        // Armor pickup restores side 1 from 0 to 10.
        Assert.Equal(10, Car.curArmor[1]);
        Play.Run("space");
        // ArmorMax raises both the max and the current front armor to 25.
        Assert.Equal((25, 25), (Car.maxArmor[0], Car.curArmor[0]));
        Play.Run("space");
        // The chest is consumed and leaves at least one pickup behind.
        Assert.Null(Named("Chest(Clone)"));
        Assert.Contains(Host.Objects, o => o.name is "Health(Clone)" or "Armor(Clone)" or "ArmorMax(Clone)");

        // The weapon pickup opens the mount dialog and stops move input until a side is chosen.
        // "mount 1" fits the Shotgun to side 1, closes the dialog and restores input.
        Play.Run("space");
        Assert.True(UI.dialogPickup.gameObject.activeSelf);
        Assert.Equal("Shotgun", UI.dialogPickup.weaponNameText.text);
        Assert.False(UI.acceptMoveInput);
        Play.Run("mount 1");
        Assert.Equal("Shotgun", Car.mountedWeapons[1].weaponName);
        Assert.False(UI.dialogPickup.gameObject.activeSelf);
        Assert.True(UI.acceptMoveInput);
    }

    [Fact]
    public void Job10_WastedThenRestart()
    {
        Entity p = Open();
        // Past the tutorial, whose hints would replace these
        Play.Run("wait 43");
        Spawn("Zombie", p.tileX, p.tileY + 1);
        Car.curArmor[0] = 0;
        p.curHealth = 1;
        // With no front armor and 1 health, the zombie's hit ends the game. The Wasted hint holds
        // for at least 4 seconds and is replaced by the restart prompt by 5.
        Play.Run("space");
        Assert.Equal("Wasted!", UI.hintText.text);
        Play.Run("wait 4");
        Assert.Equal("Wasted!", UI.hintText.text);
        Play.Run("wait 1");
        Assert.Equal("Press any key to restart", UI.hintText.text);
        // Any key after the prompt goes back to the title scene.
        Play.Run("key");
        Assert.Equal("Stub", Host.SceneName);
    }

    [Fact]
    public void Job11_OnFootStepsWaitsAndBumps()
    {
        Entity p = Open(true);
        int x = p.tileX, y = p.tileY;
        // On foot, each key is one tile in its direction, and space waits in place. After five
        // actions playerTurn is 5, so each action is a whole turn.
        Play.Run("w");
        Assert.Equal((x, y + 1), At(p));
        Play.Run("d");
        Assert.Equal((x + 1, y + 1), At(p));
        Play.Run("s");
        Play.Run("a");
        Play.Run("space");
        Assert.Equal((x, y), At(p));
        Assert.Equal(5f, TurnManager.playerTurn);

        Entity zombie = Spawn("Zombie", x - 1, y);
        // Moving into an occupied tile attacks instead. The zombie drops from 20 to 10, the bar
        // shows 10, and its reply takes the player to 96.
        Play.Run("a");
        Assert.Equal((x, y), At(p));
        Assert.Equal(10, zombie.curHealth);
        Assert.Equal(10f, UI.targetHealthBar.value);
        Assert.Equal("96", UI.healthText.text);
    }

    [Fact]
    public void Job12_HintsBloodCurtainAndSpeedPanels()
    {
        Entity p = Open();
        const string second = "Press A/D to turn your vehicle";
        // The second tutorial hint appears between 5.5 and 6.5 seconds. It holds until between
        // 11.5 and 12.5 seconds, when the third replaces it.
        Play.Run("wait 5.5");
        Assert.NotEqual(second, UI.hintText.text);
        Play.Run("wait 1");
        Assert.Equal(second, UI.hintText.text);
        Play.Run("wait 5");
        Assert.Equal(second, UI.hintText.text);
        Play.Run("wait 1");
        Assert.Equal("Press W/S to accelerate or decelerate", UI.hintText.text);

        // At speed 2 the first two speed panels are lit. After the second half-turn action, panel
        // 1 is the white one.
        Play.Run("w");
        Play.Run("w");
        Play.Run("space");
        Assert.Equal(new[] { true, true, false, false, false }, UI.mphPanel.Select(i => i.enabled).ToArray());
        Assert.Equal(Color.white, UI.mphPanel[1].color);
        Assert.NotEqual(Color.white, UI.mphPanel[0].color);

        Image blood = UI.bloodCurtain.GetComponent<Image>();
        Assert.Equal(0f, blood.color.a);
        // A crash at speed 2 with no front armor costs 20 health, 55 to 35, which makes the blood
        // curtain visible.
        Wall(p.tileX, p.tileY + 1);
        Car.curArmor[0] = 0;
        p.curHealth = 55;
        Play.Run("space");
        Assert.Equal(35, p.curHealth);
        Assert.True(blood.color.a > 0);
    }

    [Fact]
    public void Job13_CameraFollowsZoomsAndCursorSitsOnTile()
    {
        Entity p = Open();
        // Opens the tile ahead, so the move north happens whatever the map has there.
        Road(p.tileX, p.tileY + 1, p.tileX, p.tileY + 1);
        Transform cam = Camera.main.transform;
        Play.Run("w");
        // Right after the move the camera trails the car. One second later the gap has shrunk to
        // under a tenth, and x matches.
        float behind = p.transform.position.y - cam.position.y;
        Assert.True(behind > 0);
        Play.Run("wait 1");
        Assert.InRange(p.transform.position.y - cam.position.y, 0, behind / 10);
        Assert.Equal(p.transform.position.x, cam.position.x, 2);

        // A quarter scroll moves the size to 4.5. Large scrolls either way stop at the limits, 5
        // and 2.
        Play.Run("scroll 0.25");
        Assert.Equal(4.5f, Camera.main.orthographicSize);
        Play.Run("scroll 5");
        Assert.Equal(5f, Camera.main.orthographicSize);
        Play.Run("scroll -5");
        Assert.Equal(2f, Camera.main.orthographicSize);

        // Fractional tile coordinates, e.g. tileX+2 written as "32.3" when tileX is 30, put the
        // cursor on the whole tile (tileX+2, tileY-1).
        Play.Run($"hover {p.tileX + 2}.3 {p.tileY - 1}.4");
        Vector3 cursor = Named("TileCursor").transform.position;
        Assert.Equal((p.tileX + 2f, p.tileY - 1f), (cursor.x, cursor.y));
    }

    [Fact]
    public void Job14_RocketFliesBlastsAndExplodes()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY + 1;
        // Driving onto the launcher opens the mount dialog. "mount 0" fits it to the front, and
        // "s" brings the car back to a stop.
        Spawn("Rocket Launcher Pickup", x, y);
        Play.Run("w");
        Play.Run("mount 0");
        Play.Run("s");
        Entity brute = Spawn("Brute", x, y + 1);
        Wall(x, y + 3);
        // The brute is directly ahead, with a wall two tiles beyond it.
        Play.Run($"click {x} {y + 1}");
        // 10 from the launcher's hit, 15 from the rocket passing through
        Assert.Equal(15, brute.curHealth);
        Entity rocket = Named("Rocket(Clone)").GetComponent<Entity>();
        Assert.Equal((x, y + 1), At(rocket));
        GameObject trail = Named("Trail(Clone)");

        // Two actions carry the rocket to the wall tile. The wall turns into an open Rubble tile.
        Play.Run("space");
        Play.Run("space");
        Assert.Equal((x, y + 3), At(rocket));
        Tile blasted = World.GetTile(x, y + 3);
        Assert.False(blasted.blocking);
        Assert.Equal("Rubble", blasted.floor.GetComponent<MeshRenderer>().material.name);
        // The next action destroys the old trail object and spawns a new one.
        Play.Run("space");
        Assert.True(trail == null);
        Assert.NotNull(Named("Trail(Clone)"));

        // One more action removes the rocket and logs its explosion at the tile past the wall,
        // y+4.
        string log = Log(() => Play.Run("space"));
        Assert.True(rocket == null);
        Assert.Contains("Sound Explosion at Explosion(Clone) " + World.TilePos(x, y + 4), log);
    }

    [Fact]
    public void Job15_Effects()
    {
        Entity p = Open();
        int x = p.tileX, y = p.tileY;
        Entity zombie = Spawn("Zombie", x, y + 2);
        GameObject trail = Spawn("Trail", x - 1, y).gameObject;
        Play.Run("wait 0");
        MeshRenderer mesh = zombie.GetComponent<MeshRenderer>();
        HashSet<string> frames = new HashSet<string>();
        // Over 25 frames the zombie's material switches between exactly two frames, Zombie0 and
        // Zombie1.
        for (int i = 0; i < 25; i++)
        {
            Host.Frame();
            frames.Add(mesh.material.name);
        }
        Assert.Equal(new[] { "Zombie0", "Zombie1" }, frames.OrderBy(f => f));
        Assert.Equal("FPS: 20", Named("FPS").GetComponent<Text>().text);

        // The kill spawns the explosion and the floating text. Each frame the light changes and
        // the text rises; after a second the explosion is gone and the text has faded.
        zombie.curHealth = 8;
        Play.Run($"click {x} {y + 2}");
        GameObject boom = Named("Explosion(Clone)");
        Transform text = Named("FloatingText(Clone)").transform;
        Assert.Equal("Particles", boom.GetComponent<MeshRenderer>().sortingLayerName);
        Light light = boom.GetComponent<Light>();
        float glow = light.intensity, rise = text.position.y;
        Host.Frame();
        Assert.NotEqual(glow, light.intensity);
        Assert.True(text.position.y > rise);
        Play.Run("wait 1");
        Assert.True(boom == null);
        Assert.True(text.GetComponentInChildren<Text>().color.a < 1);
        // Two turns later both the spawned trail and the text are destroyed.
        Play.Run("space");
        Play.Run("space");
        Assert.True(trail == null);
        Assert.True(text == null);
    }

    [Fact]
    public void Job16_SoundsAndHeartbeatNearAndFar()
    {
        Entity p = Open();
        // Starting to move logs startup and coast sounds. Stopping logs shutoff.
        string log = Log(() => Play.Run("w"));
        Assert.Contains("Sound CarStartup at Player", log);
        Assert.Contains("Sound CarCoast at Player", log);
        Assert.Contains("Sound CarShutoff at Player", Log(() => Play.Run("s")));

        Entity near = Spawn("Zombie", p.tileX + 2, p.tileY);
        Entity far = Spawn("Zombie", p.tileX, p.tileY - 8);
        log = Log(() => Play.Run("wait 4"));
        // Counts heartbeats logged at one zombie's position. The near zombie (2 tiles) beats more
        // than 2 times as often as the far one (8 tiles), and the far one still beats.
        int Beats(Entity ent) => log.Split("Sound Heartbeat at Zombie(Clone) " + ent.transform.position).Length - 1;
        Assert.True(Beats(near) > Beats(far) + 2);
        Assert.True(Beats(far) > 0);
    }

    [Fact]
    public void Job17_StickBiomeFillsTheGrid()
    {
        // The fixed seed makes the generated grid repeatable.
        UnityEngine.Random.InitState(1);
        Gen_StickBiome.Generate();
        int[,] grid = ProD.Methods.grid;
        Assert.Equal((World.sizeX, World.sizeY), (grid.GetLength(0), grid.GetLength(1)));
        int paths = 0;
        for (int x = 0; x < World.sizeX; x++)
        {
            for (int y = 0; y < World.sizeY; y++)
            {
                // edge is the distance to the nearest border. Cells within 2 of it must be 1, no
                // cell is 0, and at least one cell is 2.
                int edge = Mathf.Min(Mathf.Min(x, y), Mathf.Min(World.sizeX - 1 - x, World.sizeY - 1 - y));
                Assert.True(edge >= 2 || grid[x, y] == 1);
                Assert.NotEqual(0, grid[x, y]);
                paths += grid[x, y] == 2 ? 1 : 0;
            }
        }
        Assert.True(paths > 0);
    }
}
