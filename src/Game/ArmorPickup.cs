/*
 * Pickup that adds armorAmt to the current armor on every side of a touching player vehicle. It
 * plays a powerup sound, then kills its own Entity with the toucher as the killer.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Game
{
    public class ArmorPickup : MonoBehaviour
    {

        public int armorAmt;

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
                MasterAudio.PlaySound3DAtTransformAndForget("Powerup", ctrl.transform);
                ctrl.AddAllArmor(armorAmt);
                Entity ent = GetComponent<Entity>();
                // Without an Entity component on this object, the pickup applies its armor but is
                // not removed.
                if (ent)
                {
                    ent.Die(touchEnt);
                }
            }
        }
    }
}
