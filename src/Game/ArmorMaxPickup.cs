/*
 * Pickup that raises the maximum armor of a player vehicle. When an entity with a
 * PlayerVehicleController touches it, it plays a powerup sound and adds armorAddAmt to the maximum
 * armor on every vehicle side. It then spawns blue floating text showing the gain and kills its
 * own Entity, crediting the toucher.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Game
{
    public class ArmorMaxPickup : MonoBehaviour
    {
        public int armorAddAmt;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Touches from entities without a PlayerVehicleController are ignored, so an on-foot
        /// PlayerController cannot collect this pickup.
        /// </summary>
        void EntityTouch(Entity touchEnt)
        {
            PlayerVehicleController ctrl = touchEnt.GetComponent<PlayerVehicleController>();
            if (ctrl != null)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("Powerup", ctrl.transform);
                ctrl.AddAllArmorMax(armorAddAmt);
                Entity ent = GetComponent<Entity>();
                Transform textBox = Instantiate(World.instance.textPrefab, transform.position, Quaternion.identity);
                textBox.GetComponent<FloatingText>().SetText("Armor +" + armorAddAmt, Color.blue);
                if (ent)
                {
                    ent.Die(touchEnt);
                }
            }
        }
    }
}
