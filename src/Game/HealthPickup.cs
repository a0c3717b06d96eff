/*
 * Pickup that heals any entity carrying a PlayerController, which includes vehicle players because
 * PlayerVehicleController derives from it. AddHealth clamps the result to the maximum and shows
 * the floating text, then the pickup kills its own Entity.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Game
{
    public class HealthPickup : MonoBehaviour
    {
        public int healAmt;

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
            PlayerController ctrl = touchEnt.GetComponent<PlayerController>();
            if (ctrl != null)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("Powerup", ctrl.transform);
                ctrl.AddHealth(healAmt);
                Entity ent = GetComponent<Entity>();
                if (ent)
                {
                    ent.Die(touchEnt);
                }
            }
        }
    }
}
