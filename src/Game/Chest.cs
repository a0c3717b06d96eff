/*
 * Opens a chest by killing its own entity, with the toucher as killer, when an entity carrying a
 * PlayerController sends EntityTouch; other touchers are ignored.
 */
using UnityEngine;

namespace Game
{
    public class Chest : MonoBehaviour
    {

        void Start()
        {

        }

        void Update()
        {

        }

        void EntityTouch(Entity toucher)
        {
            if (toucher.GetComponent<PlayerController>() != null)
            {
                Entity thisEnt = GetComponent<Entity>();
                if (thisEnt == null)
                {
                    Debug.LogError("No entity found on chest!");
                }
                thisEnt.Die(toucher);
            }
        }
    }
}
