/*
 * Pickup that offers pickupWeapon to a touching vehicle player. PickupWeapon opens the pickup
 * dialog, a chest sound plays, and the pickup kills its own Entity immediately. The pickup is
 * therefore gone whether the player later mounts or discards the weapon.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Game
{
    public class WeaponPickup : MonoBehaviour
    {
        public Weapon pickupWeapon;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        void EntityTouch(Entity touchEnt)
        {
            PlayerVehicleController ctrl = touchEnt.GetComponent<PlayerVehicleController>();
            if (ctrl != null)
            {
                ctrl.PickupWeapon(pickupWeapon);
                MasterAudio.PlaySound3DAtTransformAndForget("Chest", ctrl.transform);
                Entity ent = GetComponent<Entity>();
                if (ent)
                {
                    ent.Die(touchEnt);
                }
            }
        }
    }
}
