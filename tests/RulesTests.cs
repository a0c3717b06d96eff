/*
 * Checks single game rules by calling game methods directly (GetSide, ChangeSpeed, AttackTile,
 * AttemptMoveTowards, FindNearestEmptyCell, LookForEnemy and others) on a freshly started game.
 * Play.Run is used only where a rule plays out over a turn. RulesSetup gives every test the same
 * start: a car on an open 9x9 square with spawning off, pieces that have had a frame, and a way to
 * count top-level objects. Test classes group the rules for vehicles, weapons, entities, the map,
 * the world, turns, and loot and levels. Expected values are traced in the comments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Game;
using ProD;
using UnityEngine;
using Xunit;

static class RulesSetup
{
    // The car facing north amid an open 9x9 square, no spawns
    public static VehicleEntity Car()
    {
        TestGame.Start();
        TestGame.NoSpawns();
        VehicleEntity car = TestGame.Car;
        // From -4 to +4 around the car, which gives 9 tiles on each axis.
        TestGame.Road(car.tileX - 4, car.tileY - 4, car.tileX + 4, car.tileY + 4);
        return car;
    }

    // A clone that has run its Start
    public static Entity Piece(string prefab, int x, int y)
    {
        Entity ent = TestGame.Spawn(prefab, x, y);
        TestGame.Frames(1);
        return ent;
    }

    public static Entity[] Roots<T>() where T : Component
    {
        // The parent filter counts each spawned object once, leaving out child objects that carry
        // the same component. Objects without an Entity yield null.
        return Host.Objects.Where(o => o.transform.parent == null && o.GetComponent<T>() != null)
            .Select(o => o.GetComponent<Entity>()).ToArray();
    }
}

public class VehicleRulesTests
{
    [Theory]
    [InlineData(FaceDirection.N, 2, 2, VehicleSide.Front)]
    [InlineData(FaceDirection.N, 2, -2, VehicleSide.Back)]
    [InlineData(FaceDirection.E, 0, -3, VehicleSide.Right)]
    [InlineData(FaceDirection.E, 0, 3, VehicleSide.Left)]
    public void SideDependsOnTheCarsFacing(FaceDirection facing, int dx, int dy, VehicleSide side)
    {
        VehicleEntity car = RulesSetup.Car();
        car.SetFacing(facing);
        // Sides are relative to facing. Facing N, (2, 2) is front; facing E, (0, -3) is right and
        // (0, 3) is left.
        Assert.Equal(side, car.GetSide(World.TilePos(car.tileX + dx, car.tileY + dy)));
    }

    // ready: bit i set when side i has a weapon
    [Theory]
    [InlineData(1, 2, 2, 0)]
    [InlineData(2, 2, 2, 1)]
    [InlineData(2, 1, 3, -1)]
    [InlineData(4, 1, -3, 2)]
    [InlineData(2, 2, -2, 1)]
    [InlineData(2, 1, -3, -1)]
    [InlineData(1, 3, 1, -1)]
    [InlineData(8, -3, 1, 3)]
    [InlineData(1, -3, 1, -1)]
    public void WeaponSideFallsToTheSideOnlyInTheDeadZone(int ready, int dx, int dy, int side)
    {
        VehicleEntity car = RulesSetup.Car();
        for (int i = 0; i < 4; i++)
        {
            // Bit i of ready arms side i, e.g. ready 5 arms sides 0 and 2. >> binds tighter than
            // &.
            car.mountedWeapons[i].type = (ready >> i & 1) == 1 ? WeaponType.Gun : WeaponType.None;
        }
        // A target on a diagonal (|dx| == |dy|) is in the dead zone where two sides can fire. (2,
        // 2) falls to front or right, whichever is armed; (3, 1) is front only, so with only the
        // front armed the result is -1.
        Assert.Equal(side, car.GetWeaponSide(World.TilePos(car.tileX + dx, car.tileY + dy)));
    }

    [Fact]
    public void FireAtTargetUsesTheSideThatBears()
    {
        VehicleEntity car = RulesSetup.Car();
        Entity brute = RulesSetup.Piece("Brute", car.tileX + 2, car.tileY + 2);
        // The brute at (2, 2) is in the dead zone. The first shot comes from the front. After
        // copying the gun onto side 1, the second shot comes from there. 40 - 8 - 8 = 24.
        Assert.True(car.FireAtTarget(brute));
        car.mountedWeapons[1].CopyWeapon(car.mountedWeapons[0]);
        Assert.True(car.CanIFireAtTarget(brute));
        Assert.True(car.FireAtTarget(brute));
        Assert.Equal(24, brute.curHealth);
    }

    [Fact]
    public void SideArmorTakesDamageFirstAndRefillsToItsMax()
    {
        VehicleEntity car = RulesSetup.Car();
        // A hit from (3, 0) lands on the right side. Its 10 armor absorbs 10 of 15, and health
        // goes 100 to 95.
        car.Damage(15, World.TilePos(car.tileX + 3, car.tileY));
        Assert.Equal(new[] { 20, 0, 10, 10 }, car.curArmor);
        Assert.Equal(95, car.curHealth);
        // 6 from the front comes off the front armor only, 20 to 14.
        car.Damage(6, World.TilePos(car.tileX, car.tileY + 3));
        Assert.Equal(14, car.curArmor[0]);
        Assert.Equal(95, car.curHealth);
        // 14 + 10 overshoots the max of 20 by 4. That 4 is returned, and the armor stops at 20.
        Assert.Equal(4, car.AddArmor(0, 10));
        Assert.Equal(20, car.curArmor[0]);
    }

    [Theory]
    [InlineData(4f, 1f, 9f, 5f)]
    [InlineData(-4f, 1f, -9f, -5f)]
    [InlineData(3f, 0f, 4f, 3f)]
    [InlineData(3f, 0f, 2f, 2f)]
    [InlineData(-3f, 0f, -4f, -3f)]
    [InlineData(-3f, 0f, -2f, -2f)]
    public void SpeedIsClampedAndSkiddingBlocksOnlySpeedingUp(float speed, float grip, float wanted, float result)
    {
        VehicleEntity car = RulesSetup.Car();
        car.speed = speed;
        car.grip = grip;
        car.ChangeSpeed(wanted);
        Assert.Equal(result, car.speed);
    }

    [Theory]
    [InlineData(FaceDirection.N, VehicleTurn.Left, 1f, FaceDirection.NW, 1f)]
    [InlineData(FaceDirection.NW, VehicleTurn.Right, -4f, FaceDirection.N, 0.4f)]
    [InlineData(FaceDirection.E, VehicleTurn.Left, -3f, FaceDirection.NE, 0.6f)]
    public void TurningLosesGripOnlyAboveSpeedOne(FaceDirection from, VehicleTurn turn, float speed,
        FaceDirection to, float grip)
    {
        VehicleEntity car = RulesSetup.Car();
        car.SetFacing(from);
        car.speed = speed;
        // Grip after a turn traces as 1 - 0.2 * (|speed| - 1): speed 1 keeps 1, -3 gives 0.6, -4
        // gives 0.4.
        car.Turn(turn);
        Assert.Equal(to, car.curFacing);
        Assert.Equal(grip, car.grip, 3);
    }

    [Fact]
    public void GripComesBackOnActionsWithoutATurn()
    {
        VehicleEntity car = RulesSetup.Car();
        car.speed = 3;
        Play.Run("d");
        Assert.Equal(0.6f, car.grip, 3);
        // An action without a turn at speed 3 adds 1/3 to the grip. At speed 0, a grip of -0.5
        // returns to 1 in one action.
        Play.Run("space");
        Assert.Equal(0.6f + 1f / 3, car.grip, 3);
        car.speed = 0;
        car.grip = -0.5f;
        Play.Run("space");
        Assert.Equal(1f, car.grip);
    }

    [Fact]
    public void SquaresInFrontAndBehindFollowEachFacing()
    {
        VehicleEntity car = RulesSetup.Car();
        // Offsets for facings 0 to 7 going clockwise from N. The square behind is the mirror of
        // the one in front.
        int[] dx = { 0, 1, 1, 1, 0, -1, -1, -1 };
        int[] dy = { 1, 1, 0, -1, -1, -1, 0, 1 };
        for (int f = 0; f < 8; f++)
        {
            Address front = car.GetSquareInFront(5, 5, (FaceDirection)f);
            Address back = car.GetSquareBehind(5, 5, (FaceDirection)f);
            Assert.Equal((5 + dx[f], 5 + dy[f]), (front.x, front.y));
            Assert.Equal((5 - dx[f], 5 - dy[f]), (back.x, back.y));
        }
    }

    [Theory]
    [InlineData(3f, 0)]
    [InlineData(-2f, 2)]
    public void CrashHurtsTheFacingSideBySpeedAndStops(float speed, int side)
    {
        VehicleEntity car = RulesSetup.Car();
        // The wall is on the tile the car moves into: ahead when the speed is positive, behind
        // when it is negative.
        TestGame.Wall(car.tileX, car.tileY + (speed > 0 ? 1 : -1));
        car.speed = speed;
        Play.Run("space");
        // A crash does 10 per unit of speed. At 3, 30 empties the front's 20 and takes 10 health.
        // At -2, 20 empties the back's 10 and takes 10 health.
        Assert.Equal(0, car.curArmor[side]);
        Assert.Equal(90, car.curHealth);
        Assert.Equal(0f, car.speed);
    }

    [Fact]
    public void RamThatKillsDrivesIntoTheTile()
    {
        VehicleEntity car = RulesSetup.Car();
        Entity zombie = RulesSetup.Piece("Zombie", car.tileX, car.tileY + 1);
        car.speed = 3;
        // A ram that kills lets the car continue into the zombie's tile, and the front armor ends
        // at 11.
        Play.Run("space");
        Assert.Equal(0, zombie.curHealth);
        Assert.Equal(zombie.tileY, car.tileY);
        Assert.Equal(11, car.curArmor[0]);
    }
}

public class WeaponRulesTests
{
    [Theory]
    [InlineData(WeaponType.Gun, 3, 4, true)]
    [InlineData(WeaponType.Gun, 4, 4, false)]
    [InlineData(WeaponType.None, 1, 0, false)]
    public void RangeIsAStraightLineAndNoneNeverReaches(WeaponType type, int dx, int dy, bool inRange)
    {
        VehicleEntity car = RulesSetup.Car();
        Weapon weapon = new Weapon { type = type, range = 5, thisEnt = car };
        // Distance is straight-line: (3, 4) is exactly 5, inside range 5; (4, 4) is about 5.66,
        // outside. WeaponType.None misses even an adjacent tile.
        Assert.Equal(inRange, weapon.IsInRange(World.TilePos(car.tileX + dx, car.tileY + dy)));
    }

    [Fact]
    public void CooldownCountsOwnerTurnsAndACopyIsReadyAtOnce()
    {
        VehicleEntity car = RulesSetup.Car();
        Entity zombie = RulesSetup.Piece("Zombie", car.tileX, car.tileY + 1);
        Weapon ram = car.ramWeapon;
        // The cooldown is measured in the owner's turns. A ram at turn 3 does 5 (20 to 15). At
        // 3.25 it is half ready, so the cooldown is 0.5 turns, and at 3.5 it is ready again.
        car.curTurn = 3;
        Assert.True(ram.AttackTile(zombie.tileX, zombie.tileY));
        Assert.Equal(15, zombie.curHealth);
        car.curTurn = 3.25f;
        Assert.False(ram.IsReady());
        Assert.Equal(0.5f, ram.GetReadyFrac(), 3);
        car.curTurn = 3.5f;
        Assert.True(ram.IsReady());
        ram.AttackTile(zombie.tileX, zombie.tileY);
        // Copying another weapon resets the cooldown, so the ram is ready at once even though it
        // just fired.
        ram.CopyWeapon(car.mountedWeapons[0]);
        Assert.True(ram.IsReady());
    }

    [Fact]
    public void OnlyBlockingPiecesInRangeAreHitAndImmunityStillCostsCooldown()
    {
        VehicleEntity car = RulesSetup.Car();
        Weapon gun = car.mountedWeapons[0];
        Entity zombie = RulesSetup.Piece("Zombie", car.tileX, car.tileY + 5);
        TestGame.Spawn("Health", car.tileX + 1, car.tileY);
        // A pickup is not a target, and the zombie five tiles away is out of reach. Neither miss
        // spends the cooldown.
        Assert.False(gun.AttackTile(car.tileX + 1, car.tileY));
        Assert.False(gun.AttackTile(zombie.tileX, zombie.tileY));
        Assert.True(gun.IsReady());
        zombie.SetLocation(car.tileX, car.tileY + 4);
        // The immune zombie at four tiles counts as hit and keeps its 20 health, but the gun still
        // goes on cooldown.
        zombie.damageImmune = true;
        Assert.True(gun.AttackTile(zombie.tileX, zombie.tileY));
        Assert.Equal(20, zombie.curHealth);
        Assert.False(gun.IsReady());
    }
}

public class EntityRulesTests
{
    // c: the three steps in the order they are tried
    [Theory]
    [InlineData(1, 4, 0, 1, 1, 0, -1, 0)]
    [InlineData(-4, -1, -1, 0, 0, -1, 0, 1)]
    [InlineData(2, 2, 1, 0, 0, 1, 0, -1)]
    public void MoveTowardsTriesMainAxisThenNearSideThenFarSide(int tx, int ty, int ax, int ay,
        int bx, int by, int cx, int cy)
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX, y = car.tileY;
        int[] ox = { ax, bx, cx };
        int[] oy = { ay, by, cy };
        // Each pass adds one more wall in the try order and resets the square. The return value is
        // 3 - walls, and the car ends on the first open step, or stays put when all three are
        // blocked. For the tie (2, 2), the x step is tried first.
        for (int walls = 0; walls <= 3; walls++)
        {
            TestGame.Road(x - 1, y - 1, x + 1, y + 1);
            for (int i = 0; i < walls; i++)
            {
                TestGame.Wall(x + ox[i], y + oy[i]);
            }
            car.SetLocation(x, y);
            Assert.Equal(3 - walls, car.AttemptMoveTowards(x + tx, y + ty));
            Assert.Equal(walls < 3 ? (x + ox[walls], y + oy[walls]) : (x, y), (car.tileX, car.tileY));
        }
    }

    [Fact]
    public void MoveIsRefusedAtTheRingAndIntoBlockedTilesItTouches()
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX, y = car.tileY;
        TestGame.Spawn("Health", x + 1, y);
        // The refused move into a walled tile still collects the pickup on it, 50 to 75.
        TestGame.Wall(x + 1, y);
        car.curHealth = 50;
        Assert.False(car.AttemptMoveTo(x + 1, y));
        Assert.Equal(75, car.curHealth);
        Assert.Equal(x, car.tileX);
        // (0, 5) is on the outer ring. Moving there is refused even after Road opens the tile.
        TestGame.Road(0, 5, 1, 5);
        car.SetLocation(1, 5);
        Assert.False(car.AttemptMoveTo(0, 5));
    }

    [Fact]
    public void FootprintRotatesBackAndCoversEveryTile()
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX + 1, y = car.tileY + 2;
        Entity piece = TestGame.Spawn("Health", x, y);
        piece.min = new Vector3(-1, 0, 0);
        piece.max = new Vector3(2, 1, 0);
        // Rotate(1) turns the box a quarter, mapping (x, y) to (y, -x): (-1, 0) becomes (0, 1) and
        // (2, 1) becomes (1, -2), so the box is min (0, -2), max (1, 1). Rotate(0) restores the
        // original box.
        piece.Rotate(1);
        Assert.Equal((0f, -2f, 1f, 1f), (piece.min.x, piece.min.y, piece.max.x, piece.max.y));
        piece.Rotate(0);
        Assert.Equal((-1f, 0f, 2f, 1f), (piece.min.x, piece.min.y, piece.max.x, piece.max.y));
        piece.min = Vector3.zero;
        // A box reaching one tile right puts the piece in the contents of both tiles and spans x
        // to x+1.
        piece.max = Vector3.right;
        piece.SetLocation(x, y);
        Assert.Contains(piece, World.GetTile(x, y).contents);
        Assert.Contains(piece, World.GetTile(x + 1, y).contents);
        piece.PosExtents(out int minX, out int minY, out int maxX, out int maxY);
        Assert.Equal((x, y, x + 1, y), (minX, minY, maxX, maxY));
        // 5 traces as 3 + 2, the axis steps from the anchor tile (x, y).
        Assert.Equal(5f, piece.Distance(x + 3, y - 2));
    }

    [Fact]
    public void EnemyInTileNeedsAnotherPositiveFaction()
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX + 2, y = car.tileY;
        TestGame.Spawn("Health", x, y);
        Entity zombie = TestGame.Spawn("Zombie", x, y);
        // The zombie shares its tile with a pickup. The car finds the zombie, but the zombie finds
        // no enemy there.
        Assert.Same(zombie, car.FindEnemyInTile(x, y));
        Assert.Null(zombie.FindEnemyInTile(x, y));
    }

    [Fact]
    public void NpcDiesAtZeroHealthLeavingThePopulationWithAKill()
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX + 2, y = car.tileY;
        Entity zombie = RulesSetup.Piece("Zombie", x, y);
        World.instance.enemyPopulation = 1;
        // 19 of the zombie's 20 health leaves it alive. The last point drops the population to 0
        // and counts a kill, and the tile is emptied one frame later.
        zombie.Damage(19);
        Assert.Equal(1, World.instance.enemyPopulation);
        zombie.Damage(1);
        Assert.Equal(0, World.instance.enemyPopulation);
        Assert.Equal(1, ChallengeManager.instance.curKills);
        TestGame.Frames(1);
        Assert.Empty(World.GetTile(x, y).contents);
    }
}

public class MapRulesTests
{
    [Fact]
    public void BorderIsBlackEveryTileHasATypeAndRoadsCross()
    {
        TestGame.Start();
        int crossings = 0;
        for (int x = 0; x < World.sizeX; x++)
        {
            for (int y = 0; y < World.sizeY; y++)
            {
                int type = World.GetTile(x, y).cellType;
                if (x == 0 || y == 0 || x == World.sizeX - 1 || y == World.sizeY - 1)
                {
                    Assert.Equal((int)TileTypes.Black, type);
                }
                // Every cell type lies between Black and RoadX, and at least one RoadX crossing
                // exists.
                Assert.InRange(type, (int)TileTypes.Black, (int)TileTypes.RoadX);
                crossings += type == (int)TileTypes.RoadX ? 1 : 0;
            }
        }
        Assert.NotEqual(0, crossings);
    }

    [Fact]
    public void NeighbouringSectorsShareAThreeWideDoor()
    {
        TestGame.Start();
        // Sectors are 10 tiles wide. For each 10-tile stretch along each boundary line, across and
        // along hold the current run where both tiles at edge and edge+1 are open; a blocked pair
        // resets the run. Every boundary needs a run of at least 3.
        for (int start = 1; start < 60; start += 10)
        {
            for (int edge = 10; edge < 60; edge += 10)
            {
                int across = 0, along = 0, bestAcross = 0, bestAlong = 0;
                for (int i = start; i < start + 10; i++)
                {
                    across = Open(edge, i) && Open(edge + 1, i) ? across + 1 : 0;
                    along = Open(i, edge) && Open(i, edge + 1) ? along + 1 : 0;
                    bestAcross = Mathf.Max(bestAcross, across);
                    bestAlong = Mathf.Max(bestAlong, along);
                }
                Assert.True(bestAcross >= 3 && bestAlong >= 3);
            }
        }
    }

    static bool Open(int x, int y)
    {
        return !World.GetTile(x, y).blocking;
    }
}

public class WorldRulesTests
{
    [Fact]
    public void NearestEmptyCellCountsTileStepsAndSkipsOccupiedTiles()
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX, y = car.tileY;
        for (int i = -3; i <= 3; i++)
        {
            for (int j = -3; j <= 3; j++)
            {
                // Walls a 7x7 block, then reopens three tiles: the car's own tile, (x+2, y+2) and
                // (x, y-3).
                TestGame.Wall(x + i, y + j);
            }
        }
        TestGame.Road(x, y, x, y);
        TestGame.Road(x + 2, y + 2, x + 2, y + 2);
        TestGame.Road(x, y - 3, x, y - 3);
        // The car's tile is occupied, so it is skipped. (x, y-3) is 3 steps away and wins over
        // (x+2, y+2) at 2 + 2 = 4.
        Address found = World.instance.FindNearestEmptyCell(new Address(x, y));
        Assert.Equal((x, y - 3), (found.x, found.y));
    }

    [Fact]
    public void LookForEnemyFindsTheNearestInRadiusAndSight()
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX, y = car.tileY;
        TestGame.Road(x - 1, y, x + 1, y + 6);
        Entity zombie = TestGame.Spawn("Zombie", x, y + 4);
        Entity rival = TestGame.Spawn("Brute", x + 1, y + 6);
        // Faction 3 makes the brute an enemy of the zombie. Radius 2 finds nothing, while radius 8
        // finds the brute, which is nearer than the car.
        rival.faction = 3;
        Assert.Null(World.instance.LookForEnemy(zombie, 2));
        Assert.Same(rival, World.instance.LookForEnemy(zombie, 8));
        // A sight-blocking piece hides the brute, so the car is found. Then a wall between the
        // zombie and the car leaves nothing.
        TestGame.Spawn("Health", x + 1, y + 5).blockLOS = true;
        Assert.Same(car, World.instance.LookForEnemy(zombie, 8));
        TestGame.Wall(x, y + 2);
        Assert.Null(World.instance.LookForEnemy(zombie, 8));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RandomSpawnNeedsAFreeTileAndCountsThePopulation(bool open)
    {
        RulesSetup.Car();
        for (int x = 1; x < World.sizeX - 1; x++)
        {
            for (int y = 1; y < World.sizeY - 1; y++)
            {
                // Sets every non-border tile open or blocked, so a spawn either has a free tile or
                // has none.
                World.GetTile(x, y).blocking = !open;
            }
        }
        Assert.Equal(open, World.instance.RandomSpawn(ChallengeManager.instance.GetEnemyPrefab()));
        Assert.Equal(open ? 1 : 0, World.instance.enemyPopulation);
        Assert.Equal(open ? 1 : 0, RulesSetup.Roots<NPCController>().Length);
    }

    [Theory]
    [InlineData(8, -8, true)]
    [InlineData(9, 0, false)]
    [InlineData(0, -9, false)]
    public void NearbyIsTheFloorArea(int dx, int dy, bool near)
    {
        VehicleEntity car = RulesSetup.Car();
        Entity piece = TestGame.Spawn("Health", car.tileX + dx, car.tileY + dy);
        // Nearby covers 8 tiles each way, including diagonals, and matches where floors exist: (8,
        // -8) is in, (9, 0) and (0, -9) are out.
        Assert.Equal(near, World.Nearby(piece));
        Assert.Equal(near, World.GetTile(piece.tileX, piece.tileY).floor != null);
    }
}

public class TurnRulesTests
{
    [Theory]
    [InlineData(0.5f, 1, 2)]
    [InlineData(2f, 2, 1)]
    public void NpcActsEachTimeItsTurnIsDue(float delay, int turns, int steps)
    {
        VehicleEntity car = RulesSetup.Car();
        Entity zombie = TestGame.Spawn("Zombie", car.tileX, car.tileY + 4);
        // A delay of 0.5 gives two steps in one turn. A delay of 2 gives one step in two turns.
        zombie.GetComponent<NPCController>().turnDelay = delay;
        for (int i = 0; i < turns; i++)
        {
            Play.Run("space");
        }
        Assert.Equal(car.tileY + 4 - steps, zombie.tileY);
    }

    [Fact]
    public void AtSpeedTwoEachActionIsHalfATurn()
    {
        VehicleEntity car = RulesSetup.Car();
        car.speed = 2;
        // At speed 2 each action is half a turn. Panel 0 turns white after the first action and
        // panel 1 after the second, and only the second action runs the world turn that logs the
        // population.
        string first = TestGame.Log(() => Play.Run("space"));
        Assert.Equal(Color.white, UIManager.instance.mphPanel[0].color);
        string second = TestGame.Log(() => Play.Run("space"));
        Assert.Equal(Color.white, UIManager.instance.mphPanel[1].color);
        Assert.NotEqual(Color.white, UIManager.instance.mphPanel[0].color);
        Assert.DoesNotContain("Population=", first);
        Assert.Single(Regex.Matches(second, "Population="));
    }

    [Fact]
    public void PlayerTurnStartsOncePerTurn()
    {
        TestGame.Start(true);
        TestGame.NoSpawns();
        // Clears any start left over from setup, so the asserts below see only the turn that
        // Play.Run starts. It reports true once, then false.
        TurnManager.HasPlayerTurnStarted();
        Play.Run("space");
        Assert.True(TurnManager.HasPlayerTurnStarted());
        Assert.False(TurnManager.HasPlayerTurnStarted());
    }
}

public class LootAndLevelTests
{
    [Theory]
    [InlineData(1f, 1)]
    [InlineData(-1f, 0)]
    public void DropsNumberMinToMaxPlusTheWeaponByChance(float chance, int weapons)
    {
        VehicleEntity car = RulesSetup.Car();
        Entity zombie = TestGame.Spawn("Zombie", car.tileX + 2, car.tileY + 2);
        LootDrop loot = zombie.GetComponent<LootDrop>();
        // The single drop entry is a Health piece. Over 10 drops, the counts must include both 1
        // and 2.
        loot.dropList = new[] { TestGame.Spawn("Health", 1, 1) };
        loot.minDrops = 1;
        loot.maxDrops = 2;
        loot.weaponDropChance = chance;
        HashSet<int> counts = new HashSet<int>();
        for (int i = 0; i < 10; i++)
        {
            int health = RulesSetup.Roots<HealthPickup>().Length;
            int guns = RulesSetup.Roots<WeaponPickup>().Length;
            zombie.SendMessage("DropLoot");
            counts.Add(RulesSetup.Roots<HealthPickup>().Length - health);
            // A chance of 1 drops the weapon every time, and -1 never does.
            Assert.Equal(weapons, RulesSetup.Roots<WeaponPickup>().Length - guns);
        }
        Assert.Equal(new[] { 1, 2 }, counts.OrderBy(c => c));
    }

    [Fact]
    public void EachDropTakesANearestFreeTile()
    {
        VehicleEntity car = RulesSetup.Car();
        int x = car.tileX + 2, y = car.tileY + 2;
        Entity zombie = RulesSetup.Piece("Zombie", x, y);
        LootDrop loot = zombie.GetComponent<LootDrop>();
        loot.minDrops = 3;
        loot.maxDrops = 3;
        loot.weaponDropChance = 1;
        // Three drops plus the weapon: the faction-0 roots are these four pieces. Each lies at
        // distance 1 from the zombie's tile, and no two share a tile.
        zombie.Damage(20);
        Entity[] drops = RulesSetup.Roots<Entity>().Where(e => e.faction == 0).ToArray();
        Assert.Equal(4, drops.Length);
        Assert.All(drops, d => Assert.Equal(1f, d.Distance(x, y)));
        Assert.Equal(4, drops.Select(d => (d.tileX, d.tileY)).Distinct().Count());
    }

    [Fact]
    public void KillsRaiseTheLevelExactlyAtMaxKills()
    {
        RulesSetup.Car();
        ChallengeManager challenge = ChallengeManager.instance;
        // At level 0, two kills raise the level, and the hint shows level + 1.
        challenge.AddKill();
        Assert.Equal(0, challenge.curLevel);
        challenge.AddKill();
        Assert.Equal(1, challenge.curLevel);
        Assert.Equal("Reached Challenge Level 2", UIManager.instance.hintText.text);
    }

    [Fact]
    public void EmptySpawnListsLogAnErrorAndTheTurnStillEnds()
    {
        VehicleEntity car = RulesSetup.Car();
        SpawnLevel level = ChallengeManager.instance.spawnLists[0];
        level.enemyList = new Entity[0];
        level.weaponList = new Entity[0];
        level.maxEnemies = 3;
        Entity zombie = RulesSetup.Piece("Zombie", car.tileX + 2, car.tileY);
        // Both spawn lists are empty. The forced weapon drop and the turn's enemy spawn each log
        // an error, and the turn still completes.
        string log = TestGame.Log(() =>
        {
            zombie.GetComponent<LootDrop>().weaponDropChance = 1;
            zombie.Damage(20);
            Play.Run("space");
        });
        Assert.Contains("Weapon Spawner curLevel 0 has no entries", log);
        Assert.Contains("Enemy Spawner curLevel 0 has no entries", log);
        Assert.True(TurnManager.IsPlayerReady());
    }
}
