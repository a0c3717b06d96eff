/*
 * The host's loop: turns one command into a frame of input (as the keyboard and mouse would), runs frames until
 * the player may act again, and shows the state as plain text: the map around the player, the pieces on it and the
 * HUD as the UI objects hold it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Game;

public static class Play
{
    /// <summary>
    /// Printed for an unknown verb or bad arguments; "quit" is handled by Main and never reaches
    /// Run.
    /// </summary>
    const string Usage = "commands: w, s, a, d, space, x, click X Y, hover X Y, scroll N, key, mount 0-3, discard, "
        + "wait S, quit";
    /// <summary>
    /// Tiles shown on each side of the player, so the map is 17 by 17 tiles.
    /// </summary>
    const int ViewRadius = 8;
    /// <summary>
    /// Caps the frames run after a command while waiting for the turn to come back: at a deltaTime
    /// of 0.02 that is 150 frames.
    /// </summary>
    const float MaxSettleSeconds = 3;

    /// <summary>
    /// Numbers are parsed and printed with the invariant culture, so "1.5" reads and shows the same
    /// whatever the machine's locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// Turns the command into input for one frame (or several, with wait), runs those frames, then
    /// keeps running frames until the player may act. Nothing runs if the command is invalid or if
    /// mount or discard finds no dialog.
    /// </summary>
    public static void Run(string command)
    {
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A line of only spaces counts as space (wait a turn); an empty line gives no verb and so
        // prints the usage.
        string verb = words.Length > 0 ? words[0].ToLowerInvariant() : (command.Length > 0 ? "space" : "");
        float x = 0, y = 0;
        // A point needs exactly two numbers after the verb; float.TryParse leaves x or y at 0 when
        // it fails.
        bool point = words.Length == 3 && Number(words[1], out x) && Number(words[2], out y);
        // Exactly one number after the verb; with two words the point test stops at its length
        // check, so only this parse sets x.
        bool number = words.Length == 2 && Number(words[1], out x);
        // A verb with bad arguments is switched on as "" and falls to the usage. Other verbs
        // ignore extra words, so "w 3" moves once. mount accepts only the whole numbers 0 to 3, so
        // "mount 1.5" is rejected.
        bool valid = verb == "click" || verb == "hover" ? point
            : verb == "scroll" ? number
            : verb == "wait" ? number && x >= 0
            : verb == "mount" ? number && x >= 0 && x <= 3 && x == (int)x
            : true;
        // Every other command is one frame of input.
        int frames = 1;
        switch (valid ? verb : "")
        {
            case "w": Input.SetAxis("Vertical", 1); break;
            case "s": Input.SetAxis("Vertical", -1); break;
            case "a": Input.SetAxis("Horizontal", -1); break;
            case "d": Input.SetAxis("Horizontal", 1); break;
            case "space": Input.SetButton("Wait"); break;
            case "x": Input.SetButton("Handbrake"); break;
            case "key": Input.PressAnyKey(); break;
            case "scroll": Input.SetAxis("Mouse ScrollWheel", x); break;
            // wait S runs S seconds of frames: 1.5 seconds at 0.02 is 75 frames. wait 0 runs none
            // and goes straight to settling.
            case "wait": frames = Mathf.RoundToInt(x / Time.deltaTime); break;
            case "click":
            case "hover":
                // Hover only moves the pointer; click also holds button 0 for the frame.
                Input.mousePosition = new Vector3(x, y, 0);
                if (verb == "click")
                {
                    Input.SetMouseButton(0);
                }
                break;
            case "mount":
            case "discard":
                // The dialog's buttons, as Unity's Button would call them
                PlayerVehicleController driver = Driver();
                // Without a driver (the on-foot build has no PlayerVehicleController) or an open
                // dialog, no frame passes.
                if (driver == null || !UIManager.instance.dialogPickup.gameObject.activeSelf)
                {
                    Console.WriteLine("no pickup dialog open");
                    return;
                }
                if (verb == "mount")
                {
                    // x was checked to be a whole number from 0 to 3, so the cast loses nothing.
                    driver.CallbackPickupWeapon((int)x);
                }
                else
                {
                    driver.CallbackDiscardWeapon();
                }
                break;
            default:
                Console.WriteLine(Usage);
                return;
        }
        for (int i = 0; i < frames; i++)
        {
            Host.Frame();
        }
        // Then until the player may act again: at least 2 frames, at most 3 seconds
        int settle = Mathf.RoundToInt(MaxSettleSeconds / Time.deltaTime);
        for (int i = 0; i < settle; i++)
        {
            // Past the first two frames, any scene other than Tile ends the wait at once. In Tile
            // the wait ends when IsPlayerReady holds, that is, when TurnManager is back in
            // PlayerInput with playerTurnEnded false.
            if (i >= 2 && (Host.SceneName != "Tile" || TurnManager.IsPlayerReady()))
            {
                break;
            }
            Host.Frame();
        }
    }

    /// <summary>
    /// Builds the text shown after every command: a scene and time line, then the turns. Only once
    /// the player, world and UI exist does it add the map with its legend and the HUD.
    /// </summary>
    public static string View()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + Host.SceneName + "  time: " + Time.time.ToString("0.00", Inv));
        if (Host.SceneName != "Tile")
        {
            return sb.ToString();
        }
        ChallengeManager challenge = ChallengeManager.instance;
        // Turns go through Num, so fractions of a turn show, such as 2.5. Level and kills read 0
        // without a ChallengeManager.
        sb.AppendLine("turns: player " + Num(TurnManager.playerTurn) + "  world " + Num(TurnManager.worldTurn)
            + "  level " + (challenge != null ? challenge.curLevel : 0)
            + "  kills " + (challenge != null ? challenge.curKills : 0));
        Entity player = Player();
        // Before the world is initialized, or while the player or UI is missing, there is nothing
        // to draw.
        if (player == null || World.instance == null || !World.initialized || UIManager.instance == null)
        {
            sb.AppendLine("(not started)");
            return sb.ToString();
        }
        Map(sb, player);
        Hud(sb, player);
        return sb.ToString();
    }

    /// <summary>
    /// Draws the tiles around the player, then the column labels, then one legend line per piece
    /// met on those tiles, in the order TileChar found them.
    /// </summary>
    static void Map(StringBuilder sb, Entity player)
    {
        int left = player.tileX - ViewRadius;
        int right = player.tileX + ViewRadius;
        List<Entity> seen = new List<Entity>();
        // Rows run from the highest y down, so north is at the top.
        for (int y = player.tileY + ViewRadius; y >= player.tileY - ViewRadius; y--)
        {
            // Row labels take five characters (four padded plus a space), the same width as the
            // blank prefix of the label rows below.
            sb.Append(y.ToString().PadLeft(4)).Append(' ');
            for (int x = left; x <= right; x++)
            {
                sb.Append(TileChar(x, y, seen));
            }
            sb.AppendLine();
        }
        // x labels, one digit a row
        for (int place = 100; place >= 1; place /= 10)
        {
            // A digit row is dropped when no column reaches it: with right at 45, the hundreds row
            // is skipped.
            if (place > 1 && right < place)
            {
                continue;
            }
            sb.Append("     ");
            for (int x = left; x <= right; x++)
            {
                // Negative columns and leading zeros stay blank: column 7 is blank in the tens row
                // and shows 7 in the units row.
                sb.Append(x < 0 || (place > 1 && x < place) ? ' ' : (char)('0' + x / place % 10));
            }
            sb.AppendLine();
        }
        foreach (Entity ent in seen)
        {
            // Pieces without an archetype name go by their object name, less Unity's "(Clone)"
            // suffix.
            string name = ent.archetypeName != "" ? ent.archetypeName : ent.name.Replace("(Clone)", "");
            sb.AppendLine("  " + PieceChar(ent, out int rank) + " " + name + " (" + ent.tileX + "," + ent.tileY
                + ") health " + ent.curHealth + "/" + ent.maxHealth);
        }
    }

    /// <summary>
    /// Gives the character for one tile: the floor's, unless a piece on it outranks it. It also
    /// adds each piece it meets to seen, for the legend.
    /// </summary>
    static char TileChar(int x, int y, List<Entity> seen)
    {
        // Coordinates outside the world print blank.
        if (x < 0 || y < 0 || x >= World.sizeX || y >= World.sizeY)
        {
            return ' ';
        }
        Tile tile = World.GetTile(x, y);
        char c = FloorChar(tile.floor);
        // Starting at 0 lets any piece (rank 1 or more) cover the floor. The strict comparison
        // keeps the first of equal rank in contents order, so a rocket (rank 3) over a pickup
        // (rank 2) shows '*'.
        int best = 0;
        foreach (Entity ent in tile.contents)
        {
            // Destroyed Unity objects compare equal to null and are skipped too.
            if (ent == null)
            {
                continue;
            }
            // A piece met again is listed only once.
            if (!seen.Contains(ent))
            {
                seen.Add(ent);
            }
            char piece = PieceChar(ent, out int rank);
            if (rank > best)
            {
                best = rank;
                c = piece;
            }
        }
        return c;
    }

    /// <summary>
    /// Maps the floor's material name, as Scenes names the cell types, to a character. A missing
    /// floor is blank and any other name gives '?'.
    /// </summary>
    static char FloorChar(GameObject floor)
    {
        if (floor == null)
        {
            return ' ';
        }
        switch (floor.GetComponent<MeshRenderer>().material.name)
        {
            case "Black": return 'X';
            case "Solid": return '#';
            case "Rubble": return '%';
            case "Road": return '.';
            case "RoadEW": return '-';
            case "RoadNS": return '|';
            case "RoadX": return '+';
            default: return '?';
        }
    }

    // The piece's letter; rank picks which of several on one tile shows
    static char PieceChar(Entity ent, out int rank)
    {
        // Rank is 5 for the player, 4 for NPCs, 3 for projectiles, 2 for pickups and chests, and 1
        // for anything else. Each group sets rank before its checks, so every return carries it.
        rank = 4;
        if (ent.GetComponent<PlayerController>() != null)
        {
            rank = 5;
            return '@';
        }
        if (ent.GetComponent<NPCController>() != null)
        {
            // An NPC shows its archetype's first letter in capitals, so Zombie shows as Z; without
            // an archetype it shows E.
            return ent.archetypeName != "" ? char.ToUpperInvariant(ent.archetypeName[0]) : 'E';
        }
        rank = 2;
        WeaponPickup weapon = ent.GetComponent<WeaponPickup>();
        if (weapon != null)
        {
            // A launcher pickup shows r and any other weapon pickup w.
            return weapon.pickupWeapon.type == WeaponType.Launcher ? 'r' : 'w';
        }
        if (ent.GetComponent<HealthPickup>() != null)
        {
            return 'h';
        }
        if (ent.GetComponent<ArmorPickup>() != null)
        {
            return 'a';
        }
        if (ent.GetComponent<ArmorMaxPickup>() != null)
        {
            return 'm';
        }
        if (ent.GetComponent<Chest>() != null)
        {
            return 'C';
        }
        rank = 3;
        if (ent.GetComponent<Projectile>() != null)
        {
            return '*';
        }
        rank = 1;
        // Turn-limited pieces such as the rocket trail show '~', anything unrecognised '?'.
        return ent.GetComponent<TurnLifetime>() != null ? '~' : '?';
    }

    /// <summary>
    /// Reads the HUD back from the UI objects' current values rather than from game state, so it
    /// shows what the screen would.
    /// </summary>
    static void Hud(StringBuilder sb, Entity player)
    {
        UIManager ui = UIManager.instance;
        // Null for the on-foot player, which leaves out facing and drive and makes every weapon
        // slot read "-".
        VehicleEntity car = player as VehicleEntity;
        sb.AppendLine("health " + ui.healthText.text + " (bar " + Num(ui.healthBar.value) + "/"
            + Num(ui.healthBar.maxValue) + ")");
        int shown = 0;
        string action = "-";
        // Counts the enabled speed panels and takes the last one whose colour is exactly white as
        // the action. Scenes makes the panels grey, so "-" means none is white.
        for (int i = 0; i < ui.mphPanel.Length; i++)
        {
            if (ui.mphPanel[i].enabled)
            {
                shown++;
            }
            if (ui.mphPanel[i].color == Color.white)
            {
                action = i.ToString();
            }
        }
        sb.AppendLine("speed " + ui.speedText.text + ", " + ui.speedActionText.text + ", panels shown " + shown
            + ", action " + action);
        // Gives one signed value from the two bars: a positive fill of 0.4 with a negative fill of
        // 0 gives +0.40. The format's third section prints zero as +0.00.
        float grip = ui.gripPositiveBar.fillAmount - ui.gripNegativeBar.fillAmount;
        sb.Append("grip " + grip.ToString("+0.00;-0.00;+0.00", Inv));
        if (car != null)
        {
            sb.Append("  facing " + car.curFacing + "  drive " + car.moveFacing);
        }
        sb.AppendLine();
        sb.AppendLine("armor " + ui.armorText[0].text + "/" + ui.armorText[1].text + "/" + ui.armorText[2].text + "/"
            + ui.armorText[3].text);
        sb.Append("weapons");
        // Sides run in VehicleSide order, and "FRBL" gives Front, Right, Back and Left their
        // letters.
        for (int i = 0; i < 4; i++)
        {
            // A slot counts as mounted only on a car whose icon is active and whose weapon type is
            // not None.
            bool mounted = car != null && ui.weaponIcon[i].gameObject.activeSelf
                && car.mountedWeapons[i].type != WeaponType.None;
            float charge = ui.weaponRecharge[i].GetComponent<Image>().fillAmount;
            // A highlight at full alpha marks the side that bears on the target
            bool bears = ui.weaponHighlight[i].GetComponent<Image>().color.a >= 1;
            // This prints, for example, "  F*: Machine Gun 1.00" when the front gun bears on the
            // target and its recharge image is full.
            sb.Append("  " + "FRBL"[i] + (bears ? "*" : "") + ": "
                + (mounted ? car.mountedWeapons[i].weaponName : "-") + " " + charge.ToString("0.00", Inv));
        }
        sb.AppendLine();
        Markers(sb);
        sb.AppendLine("hint \"" + ui.hintText.text + "\"");
        // The target line appears only while the target name is shown.
        if (ui.targetNameText.gameObject.activeSelf)
        {
            // The health bar is hidden while no weapon bears on the target
            Slider bar = ui.targetHealthBar;
            sb.AppendLine("target " + ui.targetNameText.text + (bar.gameObject.activeSelf
                ? " health " + Num(bar.value) + "/" + Num(bar.maxValue) : " (out of reach)"));
        }
        PlayerVehicleController driver = player.GetComponent<PlayerVehicleController>();
        if (driver != null)
        {
            Transform arc = driver.targetArc;
            // The arc's z rotation in degrees while it is shown.
            sb.AppendLine("arc " + (arc.gameObject.activeSelf ? Num(arc.eulerAngles.z) : "hidden"));
        }
        if (ui.dialogPickup.gameObject.activeSelf)
        {
            sb.AppendLine("dialog: " + ui.dialogPickup.weaponNameText.text + " (mount 0-3 / discard)");
        }
        // Any alpha above 0 counts, so a fading flash still reads as blood.
        if (ui.bloodCurtain.GetComponent<Image>().color.a > 0)
        {
            sb.AppendLine("blood");
        }
        // GameObject.Find returns only active objects, so a hidden cursor, like a hidden FPS text
        // below, is left out.
        GameObject cursor = GameObject.Find("TileCursor");
        if (cursor != null)
        {
            sb.AppendLine("cursor " + Where(cursor));
        }
        Camera camera = Camera.main;
        GameObject fps = GameObject.Find("FPS");
        Vector3 eye = camera.transform.position;
        sb.AppendLine("camera (" + Num(eye.x) + "," + Num(eye.y) + ") size " + Num(camera.orthographicSize)
            + (fps != null ? "  " + fps.GetComponent<Text>().text : ""));
        Effects(sb);
    }

    // The speed markers PlaceMarkers shows, red while the grip is lost
    static void Markers(StringBuilder sb)
    {
        string markers = "";
        // Walks Host.Objects for clones of the SpeedMarker prefab; the prefab itself sits under an
        // inactive root and fails activeInHierarchy.
        foreach (GameObject obj in Host.Objects)
        {
            if (obj.name == "SpeedMarker(Clone)" && obj.activeInHierarchy)
            {
                markers += " " + Where(obj) + (obj.GetComponent<SpriteRenderer>().color == Color.red ? " red" : "");
            }
        }
        // No markers line is printed when none is shown.
        if (markers != "")
        {
            sb.AppendLine("markers" + markers);
        }
    }

    // The floating numbers and the effects that live for a time
    static void Effects(StringBuilder sb)
    {
        string effects = "";
        foreach (GameObject obj in Host.Objects)
        {
            // Inactive objects, the prefabs among them, are skipped.
            if (!obj.activeInHierarchy)
            {
                continue;
            }
            // FloatingText is checked first, so a floating number prints its text rather than its
            // name.
            if (obj.GetComponent<FloatingText>() != null)
            {
                effects += "  \"" + obj.GetComponentInChildren<Text>().text + "\" " + Where(obj);
            }
            else if (obj.GetComponent<Lifetime>() != null)
            {
                effects += "  " + obj.name.Replace("(Clone)", "") + " " + Where(obj);
            }
        }
        if (effects != "")
        {
            sb.AppendLine("effects" + effects);
        }
    }

    /// <summary>
    /// Gives the tile under an object's position, as World.TileXY maps it.
    /// </summary>
    static string Where(GameObject obj)
    {
        ProD.Address tile = World.TileXY(obj.transform.position);
        return "(" + tile.x + "," + tile.y + ")";
    }

    static Entity Player()
    {
        // Found by the name the scene gives the player object; null before Tile is built.
        GameObject obj = GameObject.Find("Player");
        return obj != null ? obj.GetComponent<Entity>() : null;
    }

    /// <summary>
    /// Only the car build has a PlayerVehicleController, so on foot this is null.
    /// </summary>
    static PlayerVehicleController Driver()
    {
        Entity player = Player();
        return player != null ? player.GetComponent<PlayerVehicleController>() : null;
    }

    static bool Number(string word, out float value)
    {
        // Accepts a sign, decimals and exponents, such as "-2" or "1e1".
        return float.TryParse(word, NumberStyles.Float, Inv, out value);
    }

    static string Num(float value)
    {
        // Prints up to two decimals without trailing zeros: 3 prints as 3, 2.5 as 2.5, and 1.234
        // as 1.23.
        return value.ToString("0.##", Inv);
    }
}

public static class Program
{
    /// <summary>
    /// Reads the flags, builds the scenes, then runs one command per input line, printing the view
    /// before the first command and after each one.
    /// </summary>
    public static void Main(string[] args)
    {
        bool onFoot = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--on-foot")
            {
                onFoot = true;
            }
            else if (args[i] == "--seed" && i + 1 < args.Length)
            {
                // The seed is set before any scene is built. int.Parse throws on a value that is
                // not an integer, and a --seed with nothing after it is ignored.
                UnityEngine.Random.InitState(int.Parse(args[++i], CultureInfo.InvariantCulture));
            }
        }
        // Must come before any load, so the builders and the on-foot choice are in place.
        Scenes.Register(onFoot);
        Host.LoadScene("Stub");
        Console.Write(Play.View());
        string line;
        // Ends at the end of input or at "quit" in any case with surrounding spaces; each command
        // is echoed before its view.
        while ((line = Console.ReadLine()) != null && line.Trim().ToLowerInvariant() != "quit")
        {
            Console.WriteLine("> " + line);
            Play.Run(line);
            Console.Write(Play.View());
        }
    }
}
