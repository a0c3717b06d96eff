/*
 * Holds a weapon's stats and makes attacks for the entity in thisEnt, which must be set before any
 * attack, range or readiness call. Each attack plays its muzzle effect and sound first, then
 * checks straight-line range and deals damage unless the target is immune. It then messages the
 * attacker to keep the target if it survived or drop it if not. Any in-range attack, even on an
 * immune target, starts the cooldown by setting readyTurn in the owner's turn units.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Game
{
    [System.Serializable]
    public class Weapon
    {

        public string weaponName;
        public WeaponType type;
        public int damage;
        public float range = 1;
        public Transform attackMuzzleVFX;
        public Transform attackTargetVFX;

        public Sprite inventoryIcon;
        public Sprite darkInventoryIcon;
        public float cooldown = .5f;
        /// <summary>
        /// Owner turn at which the weapon is ready again; IsReady and GetReadyFrac compare it with
        /// thisEnt.curTurn.
        /// </summary>
        private float readyTurn;

        public string attackSound = "Attack";

        [HideInInspector]
        public Entity thisEnt;

        public bool AttackTile(int x, int y, float damageMult = 1)
        {
            if (attackMuzzleVFX != null)
            {
                // The effect faces from the attacker towards the tile's position, even when the
                // attack then misses or finds nothing there.
                GameObject.Instantiate(attackMuzzleVFX, thisEnt.transform.position, Quaternion.LookRotation((World.TilePos(x, y) - thisEnt.transform.position).normalized));
            }


            if (attackSound != string.Empty)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(attackSound, thisEnt.transform);
            }


            Tile tile = World.GetTile(x, y);
            // Only the tile's blocking entity can be hit; on an empty tile the method returns
            // false after the effects and sound have already played.
            Entity ent = tile.GetBlockingEnt();
            if (ent)
            {
                //Check Range
                if (IsInRange(ent.transform.position))
                {
                    if (!ent.damageImmune)
                    {
                        // Example: damage 7 with damageMult 1.5 gives 10.5, which the cast
                        // truncates to 10.
                        ent.Damage((int)(damage * damageMult), thisEnt);
                        if (attackTargetVFX != null && World.Nearby(thisEnt))
                        {
                            GameObject.Instantiate(attackTargetVFX, ent.transform.position, Quaternion.identity);
                        }
                        if (ent.curHealth > 0)
                        {
                            thisEnt.gameObject.SendMessage("SelectTarget", ent, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            thisEnt.gameObject.SendMessage("ClearTarget", SendMessageOptions.DontRequireReceiver);
                        }
                    } 
                    readyTurn = thisEnt.curTurn + cooldown;
                    return true;
                }
            }
            return false;
        }

        public bool RangeAttackTarget(Entity targetEnt)
        {
            if (attackMuzzleVFX != null)
            {
                GameObject.Instantiate(attackMuzzleVFX, thisEnt.transform.position, Quaternion.LookRotation((targetEnt.transform.position - thisEnt.transform.position).normalized));
            }

            if (attackSound != string.Empty)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(attackSound, thisEnt.transform);
            }

            if (IsInRange(targetEnt))
            {
                if (!targetEnt.damageImmune)
                {
                    // Unlike AttackTile, no damage multiplier applies, and range is checked
                    // against this entity directly rather than an entity on a tile.
                    targetEnt.Damage(damage, thisEnt);
                    if (attackTargetVFX != null && World.Nearby(thisEnt))
                    {
                        GameObject.Instantiate(attackTargetVFX, targetEnt.transform.position, Quaternion.identity);
                    }
                    if (targetEnt.curHealth > 0)
                    {
                        thisEnt.gameObject.SendMessage("SelectTarget", targetEnt, SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        thisEnt.gameObject.SendMessage("ClearTarget", SendMessageOptions.DontRequireReceiver);
                    }
                }
                readyTurn = thisEnt.curTurn + cooldown;
                return true;
            }

            return false;
        }

        public bool IsInRange(Entity target)
        {
            return IsInRange(target.transform.position);
        }

        public bool IsInRange(Vector3 targetPos)
        {
            if (type == WeaponType.None)
            {
                return false;
            }
            // Comparing squared lengths avoids a square root; for example, an offset of (1,1,0)
            // has squared length 2, within range 1.5 (squared 2.25).
            return (targetPos - thisEnt.transform.position).sqrMagnitude <= range * range;
        }

        public bool IsReady()
        {
            if (type == WeaponType.None)
            {
                return false;
            }

            if (thisEnt.curTurn >= readyTurn)
            {
                return true;
            }

            return false;
        }

        public float GetReadyFrac()
        {
            // Example: cooldown 0.5, readyTurn 3.0 and curTurn 2.75 give 1 - 0.25/0.5 = 0.5; once
            // curTurn passes readyTurn the value clamps to 1.
            return Mathf.Clamp((1 - ((readyTurn - thisEnt.curTurn) / cooldown)),0,1);
        }

        public void CopyWeapon(Weapon newWpn)
        {
            weaponName = newWpn.weaponName;
            type = newWpn.type;
            damage = newWpn.damage;
            range = newWpn.range;
            attackTargetVFX = newWpn.attackTargetVFX;
            attackMuzzleVFX = newWpn.attackMuzzleVFX;
            inventoryIcon = newWpn.inventoryIcon;
            darkInventoryIcon = newWpn.darkInventoryIcon;
            cooldown = newWpn.cooldown;
            attackSound = newWpn.attackSound;
            // Resets readiness to the owner's current turn so the new weapon can attack at once;
            // thisEnt must already be set.
            readyTurn = thisEnt.curTurn;
        }

    }
}
