using UnityEngine;
using ProD;
using DarkTonic.MasterAudio;
using Game;

// Class for all vehicles in the game
public class VehicleEntity : Entity
{
    public const float maxSpeed = 5.0f; // Move 1-5 spaces per turn, default 3
    public const float gripPerSpeed = 0.2f; // Lose 0.2 grip for every point of speed over 1
    public const float selfRamDamagePerSpeed = 3;
    public const float selfCrashDamagePerSpeed = 10;

    public int[] maxArmor = new int[(int)VehicleSide.NUM_SIDES]; // Amount of armor on the sides
    [HideInInspector]
    public int[] curArmor = new int[(int)VehicleSide.NUM_SIDES]; // Amount of armor on the sides
    public Weapon[] mountedWeapons = new Weapon[(int)VehicleSide.NUM_SIDES]; // Weapons mounted on the sides

    private Vector2 velocity; // Current move speed
    public float grip; // -1 to 1 - -1 Full drift right, 1 full drift left
    public float speed; // Current speed, float to enable drift and momentum
    private bool skidTurn; // Can't turn if already skidding

    public Weapon ramWeapon;

    public Transform armorHitVFX;

    // Use this for initialization
    public FaceDirection moveFacing; // Direction we are actually driving, new var so we can have grip
    protected override void Start()
    {
        base.Start();
        if (ramWeapon.type == WeaponType.None)
        {
            Debug.LogError("No ram weapontype on vehicle!");
        }
        foreach (var weapon in mountedWeapons)
        {
            weapon.thisEnt = this;
        }
        ramWeapon.thisEnt = this;
        moveFacing = curFacing;
        grip = 1.0f;
        speed = 0;
        System.Array.Copy(maxArmor, curArmor, (int)VehicleSide.NUM_SIDES); // Copy max armor to cur armor
    }

    // Update is called once per frame
    protected override void Update()
    {
        if (!inWorld && World.initialized)
        {
            AddToWorld();
        }
        // Call player input if it is our ent, otherwise tell server we are ready
        if (inWorld && IsEntReady())
        {
            UpdateVehicle();
        }

        if (lerping)
        {
            if (TurnManager.lerpComplete)
            {
                lerping = false;
                transform.position = World.TilePos(tileX, tileY);
                transform.rotation = Quaternion.Euler(0, 0, toYaw);
                fromPos = transform.position;
                fromYaw = toYaw;
            }
            else
            {
                transform.position = Vector3.Lerp(fromPos, World.TilePos(tileX, tileY), TurnManager.GetLerp());
                transform.rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, fromYaw), Quaternion.Euler(0, 0, toYaw), TurnManager.GetLerp());
            }
        }
    }

    void UpdateVehicle()
    {   // Real update function
        Address nextPos;
        float moveTurns = 1;
        // First move, then turn-check first
        if (speed > 0)
        {   // Moving down directly faced square
            nextPos = GetSquareInFront(moveFacing);

            moveTurns = 1.0f / speed;

            if (!AttemptMoveTo(nextPos.x, nextPos.y))
            {
                // We ran into something, ram it
                ramWeapon.AttackTile(nextPos.x, nextPos.y, (speed + 1)); // Handle operating on walls in the tilestack, or ent
                
                if (!AttemptMoveTo(nextPos.x, nextPos.y))
                {
                    // Crash damage on ram and skidding!
                    Damage((int)(speed * selfCrashDamagePerSpeed), World.TilePos(nextPos));
                    ChangeSpeed(0);
                    MasterAudio.PlaySound3DAtTransformAndForget("CarCrash", transform);
                }
                else
                {   // We did it, damage it
                    if (playerTeam)
                    {
                        World.instance.ChangeTileArea(nextPos.x, nextPos.y);
                    }
                    Damage((int)(speed * selfRamDamagePerSpeed), World.TilePos(nextPos));
                }
            }
            else
            {   // No collision, successful move
                // Update UI for all ents, don't change World tile info if enemy on our side
                if (playerTeam)
                {
                    World.instance.ChangeTileArea(nextPos.x, nextPos.y);
                    MasterAudio.PlaySound3DAtTransformAndForget("CarCoast", transform, 1.0f, 1.0f + (speed - 1) * 0.15f);
                }
            }
        }
        else if (speed < 0)
        {   // Moving up facing backwards
            nextPos = GetSquareBehind(moveFacing);

            moveTurns = 1.0f / Mathf.Abs(speed);
            if (!AttemptMoveTo(nextPos.x, nextPos.y))
            {
                // We ran into something, ram it
                ramWeapon.AttackTile(nextPos.x, nextPos.y, -speed + 1); // Handle operating on walls in the tilestack, or ent
                if (!AttemptMoveTo(nextPos.x, nextPos.y))
                {
                    // Crash damage on ram and skidding!
                    Damage((int)(-speed * selfCrashDamagePerSpeed), World.TilePos(nextPos));
                    ChangeSpeed(0);
                    MasterAudio.PlaySound3DAtTransformAndForget("CarCrash", transform);
                }
                else
                {   // We did it, damage it
                    if (playerTeam)
                    {
                        World.instance.ChangeTileArea(nextPos.x, nextPos.y);
                    }
                    Damage((int)(-speed * selfRamDamagePerSpeed), World.TilePos(nextPos));
                }
            }
            else
            {   // No collision, successful move
                // Update UI for all ents, don't change World tile info if enemy on our side
                if (playerTeam)
                {
                    World.instance.ChangeTileArea(nextPos.x, nextPos.y);
                    MasterAudio.PlaySound3DAtTransformAndForget("CarCoast", transform, 1.0f, 1.0f + (-speed - 1) * 0.15f);
                }
            }
        }
        curTurn += moveTurns;
        if (!playerTeam)
        {   // If its an AI, we should request to move at the end of our move
            TurnManager.WorldEntAdvanceTurnTo(curTurn);
        }
        else
        {   // If the player, we should advance the turn
            // Recover grip in direction of drive
            if (!skidTurn)
            { // Did not turn, we regain all our grip
                if (speed == 0)
                {   // Completely regain your grip when stopped
                    grip = 1.0f;
                }
                else
                {   // Moving, some grip so we can turn a little
                    grip = Mathf.Clamp(grip + moveTurns, -1.0f, 1.0f);
                }
                UIManager.instance.ChangeGrip(grip, false);
            }
            else
            {   // Skid turn, reset
                skidTurn = false;
            }

            if(grip > 0)
            {   // Can drive normally if we haven't gone into a slide, else we keep drifting!
                moveFacing = curFacing;
            }
            else
            {
                MasterAudio.PlaySound3DAtTransformAndForget("TireSqueal", transform);
            }
            TurnManager.PlayerAdvanceTurn(moveTurns, (int)Mathf.Clamp(Mathf.Abs(speed), 1, maxSpeed));
        }
    }

    public void Turn(VehicleTurn turning)
    {   // Grip is how much friction there currently is
        int curDir = (int)curFacing;
        switch (turning)
        {
            case VehicleTurn.Right:
                curDir = (int)curFacing + 1;
                if (curDir >= (int)FaceDirection.NUM_DIRS)
                {
                    curDir = (int)FaceDirection.N;
                }
                LerpToFacing((FaceDirection)curDir);
                if (!IsSkidding())
                { // We just made a turn, lose a little grip
                    moveFacing = curFacing;
                }
                LoseGrip(Mathf.Clamp((Mathf.Abs(speed) - 1) * gripPerSpeed, 0, 2));
                break;
            case VehicleTurn.Left:
                curDir = (int)curFacing - 1;
                if (curDir < 0)
                {
                    curDir = (int)FaceDirection.NW;
                }
                LerpToFacing((FaceDirection)curDir);
                if (!IsSkidding())
                { // We just made a turn, lose a little grip
                    moveFacing = curFacing;
                }
                LoseGrip(Mathf.Clamp((Mathf.Abs(speed) - 1) * gripPerSpeed, 0, 2));
                break;
        }
    }

    public void LoseGrip(float gripLoss)
    {
        // Lose Grip in the direction we are moving
        if (gripLoss > 0)
        {
            grip = Mathf.Clamp(grip - gripLoss, -1.0f, 1.0f);
            UIManager.instance.ChangeGrip(grip, true);
            skidTurn = true;
        }
    }

    public void ChangeSpeed(float newSpeed)
    {
        newSpeed = Mathf.Clamp(newSpeed, -maxSpeed, maxSpeed);
        if (newSpeed > speed)
        {   // Accelerating, no skidding
            if (speed == 0)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("CarStartup", transform);
            }
            else if (newSpeed == 0)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("CarShutoff", transform);
            }
            else
            {
                MasterAudio.PlaySound3DAtTransformAndForget("CarAccel", transform, 1.0f, 1.0f + (newSpeed - 1) * 0.15f);
            }

            if (IsSkidding() && newSpeed > 0)
            {   // If we cannot accelerate due to skidding, don't change our speed
            }
            else
            {
                speed = newSpeed;
                UIManager.instance.ChangeSpeed(speed);
            }
        }
        else if (newSpeed < speed)
        {   // Braking
            if (newSpeed == 0)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("CarShutoff", transform);
            }
            else
            {
                MasterAudio.PlaySound3DAtTransformAndForget("CarAccel", transform, 1.0f, 1.0f + (-newSpeed - 1) * 0.15f);
            }

            if (IsSkidding() && newSpeed < 0)
            {   // If we cannot accelerate due to skidding, don't change our speed
            }
            else
            {
                speed = newSpeed;
                UIManager.instance.ChangeSpeed(speed);
            }
        }
    }

    public void Handbrake()
    {   // Skid to a stop, equal to negative of our current grip
        LoseGrip(grip);
        if (speed > 0)
        {
            ChangeSpeed(speed - 1);
        }
        else if (speed < 0)
        {
            ChangeSpeed(speed + 1);
        }
    }

    /// <summary>
    /// Returns the square behind us given any facing
    /// </summary>
    public Address GetSquareBehind(FaceDirection facing)
    {
        return GetSquareBehind(tileX, tileY, facing);
    }

    public Address GetSquareBehind(int locX, int locY, FaceDirection facing)
    {
        return GetSquareInFront(locX, locY, (FaceDirection)(((int)facing + 4) % (int)FaceDirection.NUM_DIRS));
    }

    /// <summary>
    /// Returns the square in front of us given any facing
    /// </summary>
    public Address GetSquareInFront(FaceDirection facing)
    {
        return GetSquareInFront(tileX, tileY, facing);
    }

    public Address GetSquareInFront(int locX, int locY, FaceDirection facing)
    {
        switch (facing)
        {
            case FaceDirection.N:
                return new Address(locX, locY + 1);
            case FaceDirection.NE:
                return new Address(locX + 1, locY + 1);
            case FaceDirection.E:
                return new Address(locX + 1, locY);
            case FaceDirection.SE:
                return new Address(locX + 1, locY - 1);
            case FaceDirection.S:
                return new Address(locX, locY - 1);
            case FaceDirection.SW:
                return new Address(locX - 1, locY - 1);
            case FaceDirection.W:
                return new Address(locX - 1, locY);
            case FaceDirection.NW:
                return new Address(locX - 1, locY + 1);
        }
        return new Address(locX, locY);
    }

    // Returns what side of us the target is on
    public VehicleSide GetSide(Entity targetEnt)
    {
        return GetSide(targetEnt.transform.position);
    }

    public VehicleSide GetSide(Vector3 targetPos)
    {
        // Calculate heading vector to facing direction
        Vector3 facing = (targetPos - transform.position).normalized;
        // Test angle change to the direction facing 'up' is based on angle
        float ang = Vector3.Angle(transform.up, facing);
        // 90 = Just front or back
        if (ang <= 46)
        {
            return VehicleSide.Front;
        }
        else if (ang >= 134)
        {
            return VehicleSide.Back;
        }
        else
        {   // Else in one of the corners, get the dot product to figure out what side we are on (right or left)
            bool right = (Vector3.Dot(transform.right, facing) > 0);

            if (right)
            {
                return VehicleSide.Right;
            }
            return VehicleSide.Left;
        }
    }

    public int GetWeaponSide(Entity targetEnt)
    {
        return GetWeaponSide(targetEnt.transform.position);
    }

    public int GetWeaponSide(Vector3 targetPos)
    {
        // Calculate heading vector to facing direction
        Vector3 facing = (targetPos - transform.position).normalized;
        // Test angle change to the direction facing 'up' is based on angle
        float ang = Vector3.Angle(transform.up, facing);
        // 90 = Just front or back
        if (ang <= 46)
        {
            if (mountedWeapons[(int)VehicleSide.Front].IsReady())
            {
                return (int)VehicleSide.Front;
            }
            // In the dead zone for front and a side, we default to the side if not ready
            else if (ang < 44)
            {
                return -1;
            }
        }
        if (ang >= 134)
        {
            if (mountedWeapons[(int)VehicleSide.Back].IsReady())
            {
                return (int)VehicleSide.Back;
            }
            else if (ang > 136)
            {
                return -1;
            }
        }

        bool right = (Vector3.Dot(transform.right, facing) > 0);
        // else Only occurs between the left and right set of angles
        // In the dead zone for back and a side, we default to the side if not ready
        if (right)
        {   // Right is positive dot product
            if (mountedWeapons[(int)VehicleSide.Right].IsReady())
            {
                return (int)VehicleSide.Right;
            }
            return -1;
        }
        // Left is else on dot product
        if (mountedWeapons[(int)VehicleSide.Left].IsReady())
        {
            return (int)VehicleSide.Left;
        }
        return -1;
    }

    // Occurs when moving in a direction where that direction can't see the target ent
    public bool IsWeaponReady(VehicleSide side)
    {
        var curWep = mountedWeapons[(int)side];
        if (curWep.type != WeaponType.None && curWep.IsReady())
        {
            return true;
        }
        return false;
    }

    public bool CanIFireAtTarget(Entity targetEnt)
    {
        int side = GetWeaponSide(targetEnt);
        if (side < 0)
        {
            return false;
        }

        Weapon curWep = mountedWeapons[side];
        if (curWep.type == WeaponType.None)
        {
            return false;
        }

        if (!curWep.IsReady())
        {
            return false;
        }

        if (!curWep.IsInRange(targetEnt))
        {   // If I can't actually hit it, don't move there
            return false;
        }

        return true;
    }

    public bool FireAtTarget(Entity targetEnt)
    {
        int side = GetWeaponSide(targetEnt);
        if (side < 0)
        {
            return false;
        }
        Weapon curWep = mountedWeapons[side];
        if (curWep.type == WeaponType.None)
        {
            return false;
        }

        if (!curWep.IsReady())
        {
            return false;
        }

        if (!curWep.IsInRange(targetEnt))
        {   // If I can't actually hit it, don't move there
            return false;
        }
        
        UIManager.instance.FlashWeapon(side);
        curWep.RangeAttackTarget(targetEnt);
        return true;
    }
    
    public int AddArmor(int side, int amt)
    {
        if (curArmor[side] < maxArmor[side])
        {
            curArmor[side] += amt;
            if (curArmor[side] > maxArmor[side])
            {
                int overflow = curArmor[side] - maxArmor[side];
                curArmor[side] = maxArmor[side];
                return overflow;
            }
        }
        return 0;
    }

    // Returns what damage is left over after armor damage for the particular side
    public int DamageArmor(int side, int dmg)
    {
        if (curArmor[side] > 0)
        {
            int armorDamage = Mathf.Min(dmg, curArmor[side]);
            curArmor[side] -= armorDamage;
            dmg -= armorDamage;
        }

        return dmg;
    }

    public void AddArmorMax(int side, int amt)
    {  // Sometimes on the fly we want to increase our armor!
        maxArmor[side] += amt;
        curArmor[side] += amt;
    }

    // Damage from a known world position, armor on the facing side absorbs it first
    public void Damage(int dmg, Vector3 damageFrom)
    {
        int side = (int)GetSide(damageFrom);
        dmg = DamageArmor(side, dmg);
        UIManager.instance.UpdateArmor(side, curArmor[side], (float)curArmor[side] / (float)maxArmor[side]);
        // Spawn Bullet Rip armor particle at center of side
        var impactPos = GetSquareInFront((FaceDirection)(((int)curFacing + side * 2) % (int)FaceDirection.NUM_DIRS));
        var worldImpactPos = World.TilePos(impactPos);
        Instantiate(armorHitVFX, Vector3.Lerp(transform.position, worldImpactPos, 0.4f),
            Quaternion.LookRotation((worldImpactPos - transform.position).normalized));

        if (dmg <= 0)
        {
            MasterAudio.PlaySound3DAtTransformAndForget("ArmorHit", transform);
            return;
        }
        MasterAudio.PlaySound3DAtTransformAndForget("CarDamage", transform);
        base.Damage(dmg);
    }

    public override void Damage(int dmg, Entity damageSource)
    {
        // Typically not used by cars, but neccisary for some environmental damage
        if (damageSource != null)
        {
            int side = (int)GetSide(damageSource);
            dmg = DamageArmor(side, dmg);
            UIManager.instance.UpdateArmor(side, curArmor[side], (float)curArmor[side] / (float)maxArmor[side]);
            var impactPos = GetSquareInFront((FaceDirection)(((int)curFacing + side * 2) % (int)FaceDirection.NUM_DIRS));
            var worldImpactPos = World.TilePos(impactPos);
            Instantiate(armorHitVFX, Vector3.Lerp(transform.position, worldImpactPos, 0.4f),
                Quaternion.LookRotation((worldImpactPos - transform.position).normalized));
            if (dmg <= 0)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("ArmorHit", transform);
                return;
            }
            MasterAudio.PlaySound3DAtTransformAndForget("CarDamage", transform);
        }
        base.Damage(dmg, damageSource);
    }

    public bool IsSkidding()
    {
        if (grip <= 0)
        {
            return true;
        }
        return false;
    }
}
