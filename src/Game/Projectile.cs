/*
 * Turn-driven projectile. Every frame it pulses its scale. Whenever the world turn advances, it
 * spends those turns from a fuse of turnTimer and, while fuse remains, moves moveX and moveY tiles
 * one step at a time. Each step explodes the tile entered, repopulates the world, damages what is
 * there unless blastThrough is set, and leaves a trail. Leaving the inner area, reaching a null
 * tile, striking a player or running out of turns calls Impact, which spawns the effect, plays a
 * sound and destroys the projectile.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Game
{
    public class Projectile : MonoBehaviour
    {

        public int moveX;
        public int moveY;
        public Entity trailPrefab;
        public Transform impactVFX;
        public float scaleBase;
        public float scaleDelta;
        public float scaleRate;
        public int turnTimer = 5;
        float curTurn;
        float turnsLeft;
        public bool blastThrough;
        public int damage;
        Entity thisEnt;

        // Use this for initialization
        void Start()
        {
            if (trailPrefab == null)
            {
                Debug.LogError("Missing trail!");
            }

            turnsLeft = turnTimer;
            curTurn = TurnManager.worldTurn;
            thisEnt = GetComponent<Entity>();
        }

        // Update is called once per frame
        void Update()
        {

            // Scale swings between scaleBase - scaleDelta and scaleBase + scaleDelta.
            float scale = scaleBase + scaleDelta * Mathf.Sin(Time.time * scaleRate);
            transform.localScale = new Vector3(scale, scale, scale);

            if(TurnManager.IsWorldReady() && TurnManager.worldTurn > curTurn)
            {
                // Subtracts every world turn that passed since the last check, so several turns
                // passing at once still burn the right amount of fuse.
                turnsLeft -= (TurnManager.worldTurn - curTurn);
                curTurn = TurnManager.worldTurn;

                if(turnsLeft <= 0)
                {
                    Impact();
                    return;
                }

                int leftoverMoveX = moveX;
                int leftoverMoveY = moveY;

                // Steps diagonally while both components remain, then straight. For example, moveX
                // 3 and moveY 1 take steps (1,1), (1,0), (1,0).
                while(Mathf.Abs(leftoverMoveX) > 0 || Mathf.Abs(leftoverMoveY) > 0)
                {
                    thisEnt.RemoveFromWorld();

                    int moveStepX = Mathf.Clamp(leftoverMoveX, -1, 1);
                    int moveStepY = Mathf.Clamp(leftoverMoveY, -1, 1);

                    leftoverMoveX -= moveStepX;
                    leftoverMoveY -= moveStepY;

                    int tX = thisEnt.tileX + moveStepX;
                    int tY = thisEnt.tileY + moveStepY;

                    if (AttemptMoveTo(tX, tY) == false)
                    {
                        Impact();
                        return;
                    }
                }
            }
        }

        bool AttemptMoveTo(int x, int y)
        {
            // Tiles on the outer ring, index 0 or size-1, count as out of bounds and stop the
            // projectile.
            if(x < 1 || x >= World.sizeX-1 || y < 1 || y >= World.sizeY-1)
            {
                return false;
            }
            Tile curTile = World.GetTile(x, y);
            if (curTile == null)
                return false;

            curTile.Explode();
            // Repopulates around World's center, not around the projectile's tile.
            World.instance.PopulateTileArea(World.instance.centerX, World.instance.centerY);

            // Without blastThrough, every entity in the tile is damaged. The step stops as soon as
            // a damaged entity has a PlayerController, so later entities in that tile are skipped.
            foreach (Entity collider in curTile.contents)
            {
                if (!blastThrough)
                {
                    collider.Damage(damage, thisEnt);
                    if (collider.GetComponent<PlayerController>() != null)
                    {
                        return false;
                    }
                }
            }

            // The trail is spawned at the old position before the entity moves to the new tile.
            Instantiate(trailPrefab, transform.position, Quaternion.identity);
            thisEnt.LerpToLocation(x, y);
            return true;
        }

        void Impact()
        {
            Transform impactEffect = Instantiate(impactVFX, transform.position, Quaternion.identity);
            MasterAudio.PlaySound3DAtTransformAndForget("Explosion", impactEffect.transform);
            Destroy(gameObject);
        }
    }
}
