/*
 * Builds the two scenes the scripts load, "Stub" and "Tile", in code: what Unity's scene files would hold. Each
 * builder makes the objects, adds their components and fills the inspector fields; prefabs sit under an inactive
 * root so they never run and only their clones play. Art is blank placeholders: named Materials and empty Sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

public static class Scenes
{
    /// <summary>
    /// Set by Register and read by BuildTile when Tile is built, to choose the walker over the car.
    /// </summary>
    static bool onFoot;

    /// <summary>
    /// Hands Host a builder for each of the two scene names the scripts load, after storing the
    /// on-foot choice those builders read.
    /// </summary>
    public static void Register(bool onFoot)
    {
        Scenes.onFoot = onFoot;
        Host.RegisterScene("Stub", BuildStub);
        Host.RegisterScene("Tile", BuildTile);
    }

    static void BuildStub()
    {
        // Stub holds only the LevelStub.
        Make<Stub.LevelStub>("LevelStub");
    }

    // Objects are made in script order: TurnManager's Update runs before every piece's
    static void BuildTile()
    {
        Make<TurnManager>("TurnManager");

        World world = Make<World>("World");
        // Destroyed cells become Rubble.
        world.destroyedCellType = TileTypes.Rubble;
        // Indexed by TileTypes: None fills index 0, then Black at 1 up to RoadX at 7, so this
        // order must match the enum. Solid and Road get two materials each, and the names are what
        // Play.FloorChar reads.
        world.cellTypes = new CellType[]
        {
            Cell("None"), Cell("Black"), Cell("Solid", 2), Cell("Rubble"), Cell("Road", 2), Cell("RoadEW"),
            Cell("RoadNS"), Cell("RoadX")
        };

        ChallengeManager challenge = Make<ChallengeManager>("ChallengeManager");

        BuildUI();

        Entity player = onFoot ? BuildWalker() : BuildCar();

        // At z -15 the camera sits in front of the map plane at z 0, looking along +z.
        Camera camera = Make<Camera>("Main Camera");
        camera.orthographicSize = 4;
        camera.transform.position = new Vector3(0, 0, -15);
        Make("TargetListener", camera.transform);
        CameraController follow = camera.gameObject.AddComponent<CameraController>();
        follow.target = player.transform;
        follow.lerpTime = 0.1f;
        follow.minSize = 2;
        follow.maxSize = 5;
        follow.zoomMult = 2;

        // The prefabs, and the inspector fields that point at them
        Prefabs p = BuildPrefabs();
        world.textPrefab = p.text;
        world.quadPrefab = p.floor;
        // One spawn list per level. Level indexes 0 and 1 spawn only zombies, and later ones add
        // brutes. For indexes 0, 1 and 2, maxKills runs 2, 4, 6 and maxEnemies 3, 4, 5.
        challenge.spawnLists = new SpawnLevel[ChallengeManager.maxLevel];
        for (int i = 0; i < ChallengeManager.maxLevel; i++)
        {
            challenge.spawnLists[i] = new SpawnLevel
            {
                enemyList = i < 2 ? new Entity[] { p.zombie } : new Entity[] { p.zombie, p.brute },
                weaponList = new Entity[] { p.shotgun, p.launcher },
                maxKills = 2 * (i + 1),
                maxEnemies = 3 + i
            };
        }
        // Both builds leave an explosion on death, and the PlayerController's weapon gets blood as
        // its hit effect.
        player.deathSpawn = p.explosion;
        player.GetComponent<PlayerController>().weapon.attackTargetVFX = p.blood;
        // Null on foot, so the armor, ram, mount and speed-marker fields are set only for the car.
        VehicleEntity car = player as VehicleEntity;
        if (car != null)
        {
            car.armorHitVFX = p.spark;
            car.ramWeapon.attackTargetVFX = p.spark;
            // Slot 0's machine gun was made without effects, so they are added here.
            car.mountedWeapons[0].attackMuzzleVFX = p.muzzle;
            car.mountedWeapons[0].attackTargetVFX = p.blood;
            // Its clones are the SpeedMarker(Clone) objects that Play.Markers lists.
            car.GetComponent<PlayerVehicleController>().speedMarkerPrefab = p.speedMarker;
        }
    }

    /// <summary>
    /// Makes the UIManager and every element its fields point at, mostly under a plain Canvas
    /// object.
    /// </summary>
    static void BuildUI()
    {
        UIManager ui = Make<UIManager>("UIManager");
        Transform canvas = Make("Canvas").transform;

        ui.healthBar = Make<Slider>("HealthBar", canvas);
        ui.healthText = Make<Text>("HealthText", canvas);
        ui.healthHighlight = MakeFlash("HealthHighlight", canvas);
        ui.gripPositiveBar = Make<Image>("GripPositive", canvas);
        ui.gripNegativeBar = Make<Image>("GripNegative", canvas);
        ui.gripHighlight = MakeFlash("GripHighlight", canvas);
        ui.speedText = Make<Text>("SpeedText", canvas);
        ui.speedActionText = Make<Text>("SpeedActionText", canvas);
        ui.speedHighlight = MakeFlash("SpeedHighlight", canvas);
        // Five speed panels, grey at first.
        for (int i = 0; i < 5; i++)
        {
            ui.mphPanel[i] = Make<Image>("MPH" + i, canvas);
            ui.mphPanel[i].color = Color.grey;
        }
        // Each side gets one armor bar, text and highlight, and one weapon icon, recharge and
        // highlight, indexed in VehicleSide order.
        for (int i = 0; i < 4; i++)
        {
            ui.armorBar[i] = Make<Image>("ArmorBar" + i, canvas);
            ui.armorText[i] = Make<Text>("ArmorText" + i, canvas);
            ui.armorHighlight[i] = MakeFlash("ArmorHighlight" + i, canvas);
            ui.weaponIcon[i] = Make<Image>("WeaponIcon" + i, canvas);
            // The recharge Image is a child of the icon; Play reads its fill through the UICharge
            // on the same object.
            Image charge = Make<Image>("WeaponRecharge", ui.weaponIcon[i].transform);
            ui.weaponRecharge[i] = charge.gameObject.AddComponent<UICharge>();
            ui.weaponHighlight[i] = MakeFlash("WeaponHighlight" + i, canvas);
        }
        ui.bloodCurtain = MakeFlash("BloodCurtain", canvas);
        ui.hintText = Make<Text>("HintText", canvas);
        // The hint flashes through a UITextFlash on the text itself rather than through an Image
        // flash.
        ui.hintHighlight = ui.hintText.gameObject.AddComponent<UITextFlash>();
        // Cursor and Select are sprites outside the canvas.
        ui.cursorObj = Make<SpriteRenderer>("Cursor").transform;
        ui.selectObj = Make<SpriteRenderer>("Select").transform;
        ui.dialogPickup = Make<DialogPickup>("DialogPickup", canvas);
        ui.dialogPickup.gameObject.AddComponent<Image>();
        ui.dialogPickup.weaponNameText = Make<Text>("WeaponName", ui.dialogPickup.transform);
        // The dialog starts hidden until DialogPickup.ShowPanel opens it.
        ui.dialogPickup.gameObject.SetActive(false);
        ui.targetHealthBar = Make<Slider>("TargetHealthBar", canvas);
        ui.targetNameText = Make<Text>("TargetName", canvas);

        // Play finds this object by its name, FPS.
        Make<Text>("FPS", canvas).gameObject.AddComponent<FPS>();
        // Play also finds TileCursor by name, and UICursor gets it as its cursor.
        Transform tileCursor = Make<SpriteRenderer>("TileCursor").transform;
        Make<UICursor>("UICursor").cursor = tileCursor;
    }

    /// <summary>
    /// Builds the car: 100 health, blocking, faction 1, with four armored sides and four weapon
    /// slots.
    /// </summary>
    static Entity BuildCar()
    {
        GameObject obj = MakePlayerObject();
        VehicleEntity car = obj.AddComponent<VehicleEntity>();
        SetEntity(car, 100, true, 1, "Player");
        car.playerTeam = true;
        // Armor per side in VehicleSide order: 20 at the front and 10 on each of the other three.
        car.maxArmor = new int[] { 20, 10, 10, 10 };
        // Only slot 0 starts with a gun; the None slots print "-" in Play's HUD.
        car.mountedWeapons = new Weapon[]
        {
            MakeWeapon("Machine Gun", WeaponType.Gun, 8, 4.5f, 1),
            MakeWeapon("", WeaponType.None, 0, 0, 1),
            MakeWeapon("", WeaponType.None, 0, 0, 1),
            MakeWeapon("", WeaponType.None, 0, 0, 1)
        };
        // MakeWeapon returns a new Weapon on each call, so the car's ram and the driver's weapon
        // are separate objects with equal values.
        car.ramWeapon = MakeWeapon("Ram", WeaponType.Ram, 5, 1.5f, 0.5f);

        PlayerVehicleController driver = obj.AddComponent<PlayerVehicleController>();
        driver.weapon = MakeWeapon("Ram", WeaponType.Ram, 5, 1.5f, 0.5f);
        // The target arc is a top-level object, not a child of the car.
        driver.targetArc = Make<SpriteRenderer>("TargetArc").transform;
        return car;
    }

    /// <summary>
    /// Builds the on-foot player: a plain Entity with a PlayerController and fists, with no armor
    /// or mounts.
    /// </summary>
    static Entity BuildWalker()
    {
        GameObject obj = MakePlayerObject();
        Entity ent = obj.AddComponent<Entity>();
        SetEntity(ent, 100, true, 1, "Player");
        ent.playerTeam = true;
        obj.AddComponent<PlayerController>().weapon = MakeWeapon("Fists", WeaponType.Melee, 10, 1.5f, 0.5f);
        return ent;
    }

    static GameObject MakePlayerObject()
    {
        // Play finds the player by this name; the sprite child matches the one every piece gets.
        GameObject obj = Make("Player");
        Make<SpriteRenderer>("Sprite", obj.transform);
        return obj;
    }

    /// <summary>
    /// Carries the prefabs from BuildPrefabs to the fields that BuildTile and MakeEnemy fill.
    /// </summary>
    class Prefabs
    {
        public Transform explosion, spark, blood, muzzle, text;
        public GameObject floor;
        public SpriteRenderer speedMarker;
        public Entity zombie, brute, shotgun, launcher;
    }

    static Prefabs BuildPrefabs()
    {
        Transform root = Make("Prefabs").transform;
        // Made inactive before any child is added, so none of the prefabs below runs.
        root.gameObject.SetActive(false);
        Prefabs p = new Prefabs();

        // Effects live for the given seconds: explosion 1, spark and blood 0.5, muzzle 0.2. Only
        // the explosion and the spark get particles.
        p.explosion = MakeEffect("Explosion", root, 1, true);
        p.explosion.gameObject.AddComponent<Light>();
        LightFlicker flicker = p.explosion.gameObject.AddComponent<LightFlicker>();
        flicker.mid = 1;
        flicker.magA = 0.3f;
        flicker.magB = 0.2f;
        flicker.freqA = 20;
        flicker.freqB = 13;
        p.spark = MakeEffect("Spark", root, 0.5f, true);
        p.blood = MakeEffect("Blood", root, 0.5f, false);
        p.muzzle = MakeEffect("Muzzle", root, 0.2f, false);

        // Play.Effects reads the floating number through this Text child.
        FloatingText text = Make<FloatingText>("FloatingText", root);
        Make<Text>("Text", text.transform);
        p.text = text.transform;
        // Play.FloorChar reads the material name from this floor quad's MeshRenderer.
        p.floor = Make<MeshRenderer>("Floor", root).gameObject;
        p.speedMarker = Make<SpriteRenderer>("SpeedMarker", root);

        // Pickups
        Entity health = MakePiece("Health", root, false, 0, 1);
        health.gameObject.AddComponent<HealthPickup>().healAmt = 25;
        Entity armor = MakePiece("Armor", root, false, 0, 1);
        armor.gameObject.AddComponent<ArmorPickup>().armorAmt = 10;
        Entity armorMax = MakePiece("ArmorMax", root, false, 0, 1);
        armorMax.gameObject.AddComponent<ArmorMaxPickup>().armorAddAmt = 5;
        Entity chest = MakePiece("Chest", root, false, 0, 1);
        chest.gameObject.AddComponent<Chest>();
        // A chest drops 1 or 2 of the three pickups, with weaponDropChance 0.25 and a spark.
        SetLoot(chest, new Entity[] { health, armor, armorMax }, 1, 2, 0.25f, p.spark);

        // The rocket's trail has a turnLife of 3 and shows as '~' on Play's map.
        Entity trail = MakePiece("Trail", root, false, 0, 1);
        trail.gameObject.AddComponent<TurnLifetime>().turnLife = 3;
        trail.gameObject.AddComponent<SpriteRenderer>();
        Entity rocket = MakePiece("Rocket", root, false, 0, 1);
        // Rockets show as '*' on Play's map, ranked above pickups.
        Projectile flight = rocket.gameObject.AddComponent<Projectile>();
        flight.moveY = 1;
        flight.damage = 15;
        flight.turnTimer = 5;
        flight.trailPrefab = trail;
        flight.impactVFX = p.explosion;
        flight.scaleBase = 1;
        flight.scaleDelta = 0.1f;
        flight.scaleRate = 10;

        // The shotgun is a Gun with damage 20, range 2.5 and cooldown 2, with muzzle and blood
        // effects.
        p.shotgun = MakePiece("Shotgun Pickup", root, false, 0, 1);
        p.shotgun.gameObject.AddComponent<WeaponPickup>().pickupWeapon =
            MakeWeapon("Shotgun", WeaponType.Gun, 20, 2.5f, 2, p.muzzle, p.blood);
        // The launcher is a Launcher with damage 10, range 6 and cooldown 3. The rocket prefab
        // fills its muzzle-effect slot and the explosion its hit slot.
        p.launcher = MakePiece("Rocket Launcher Pickup", root, false, 0, 1);
        p.launcher.gameObject.AddComponent<WeaponPickup>().pickupWeapon =
            MakeWeapon("Rocket Launcher", WeaponType.Launcher, 10, 6, 3, rocket.transform, p.explosion);

        // Enemies drop the pickups
        Entity[] drops = new Entity[] { health, armor, armorMax, chest };
        // Enemies can also drop chests. The zombie has 20 health and claws doing 4; the brute has
        // 40 and 8.
        p.zombie = MakeEnemy("Zombie", root, 20, 4, p, drops);
        p.brute = MakeEnemy("Brute", root, 40, 8, p, drops);
        return p;
    }

    /// <summary>
    /// Builds an enemy: a blocking faction-2 piece with claws, loot, a heartbeat and a two-frame
    /// animation.
    /// </summary>
    static Entity MakeEnemy(string name, Transform root, int health, int damage, Prefabs p, Entity[] drops)
    {
        Entity ent = MakePiece(name, root, true, 2, health);
        // The name becomes the archetype, which Play uses for the map letter and the legend.
        ent.archetypeName = name;
        ent.deathSpawn = p.explosion;
        GameObject obj = ent.gameObject;
        NPCController npc = obj.AddComponent<NPCController>();
        // The claws are melee with range 1 and cooldown 1, with blood on a hit and no muzzle
        // effect.
        npc.weapon = MakeWeapon("Claws", WeaponType.Melee, damage, 1, 1, null, p.blood);
        npc.turnDelay = 1;
        npc.viewRadius = 8;
        // Enemies drop 0 or 1 item, with weaponDropChance 0.2.
        SetLoot(ent, drops, 0, 1, 0.2f, p.spark);
        Heartbeat beat = obj.AddComponent<Heartbeat>();
        beat.heartbeatID = "Heartbeat";
        beat.minRange = 2;
        beat.maxRange = 10;
        beat.minDelay = 0.5f;
        beat.maxDelay = 2;
        obj.AddComponent<MeshRenderer>();
        SpriteController anim = obj.AddComponent<SpriteController>();
        // Two materials named after the enemy plus 0 and 1, and two empty sprites.
        anim.frames = new Material[] { new Material { name = name + "0" }, new Material { name = name + "1" } };
        anim.sprites = new Sprite[] { new Sprite(), new Sprite() };
        return ent;
    }

    // Helpers

    static GameObject Make(string name, Transform parent = null)
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
        {
            // Without a parent the object stays at the top level.
            obj.transform.parent = parent;
        }
        return obj;
    }

    /// <summary>
    /// Makes one new object per call, carrying the single added component.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    static CellType Cell(string name, int count = 1)
    {
        // All count materials share the name, so any of them maps to the same character in Play.
        CellType cell = new CellType { mats = new Material[count] };
        for (int i = 0; i < count; i++)
        {
            cell.mats[i] = new Material { name = name };
        }
        return cell;
    }

    // Every flash is an Image, clear until flashed
    static UIFlash MakeFlash(string name, Transform parent)
    {
        Image image = Make<Image>(name, parent);
        // Alpha 0, which Play's blood check reads as not showing.
        image.color = new Color(1, 1, 1, 0);
        return image.gameObject.AddComponent<UIFlash>();
    }

    /// <summary>
    /// Makes an effect object with a Lifetime; particle effects also get a ParticleSystem, a
    /// MeshRenderer and a ParticleSort.
    /// </summary>
    static Transform MakeEffect(string name, Transform root, float life, bool particles)
    {
        GameObject obj = Make(name, root);
        obj.AddComponent<Lifetime>().lifeTime = life;
        if (particles)
        {
            obj.AddComponent<ParticleSystem>();
            obj.AddComponent<MeshRenderer>();
            obj.AddComponent<ParticleSort>();
        }
        return obj.transform;
    }

    // A piece on the map, with its sprite child (Entity.Die reads the child's Renderer)
    static Entity MakePiece(string name, Transform root, bool blocking, int faction, int health)
    {
        GameObject obj = Make(name, root);
        Make<SpriteRenderer>("Sprite", obj.transform);
        Entity ent = obj.AddComponent<Entity>();
        // Pieces get no archetype name, so Play names them by object name.
        SetEntity(ent, health, blocking, faction, "");
        return ent;
    }

    static void SetEntity(Entity ent, int health, bool blocking, int faction, string archetype)
    {
        ent.maxHealth = health;
        ent.blocking = blocking;
        // No piece built here blocks line of sight.
        ent.blockLOS = false;
        ent.faction = faction;
        ent.archetypeName = archetype;
    }

    static void SetLoot(Entity ent, Entity[] drops, int min, int max, float weaponChance, Transform vfx)
    {
        LootDrop loot = ent.gameObject.AddComponent<LootDrop>();
        loot.dropList = drops;
        loot.minDrops = min;
        loot.maxDrops = max;
        loot.weaponDropChance = weaponChance;
        loot.spawnVFX = vfx;
    }

    static Weapon MakeWeapon(string name, WeaponType type, int damage, float range, float cooldown,
        Transform muzzle = null, Transform hit = null)
    {
        // The icons are empty sprites named after the weapon.
        return new Weapon
        {
            weaponName = name, type = type, damage = damage, range = range, cooldown = cooldown,
            attackMuzzleVFX = muzzle, attackTargetVFX = hit,
            inventoryIcon = new Sprite { name = name }, darkInventoryIcon = new Sprite { name = name }
        };
    }
}
