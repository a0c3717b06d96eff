/*
 * Drives the on-foot player. On the first Update it places its Entity on an empty cell. After
 * that, each frame it reads wait or directional input, but only when TurnManager reports the
 * player ready and the UI accepts moves. A direction either moves one tile or attacks that tile,
 * and any action advances the turn. Health changes go through UpdateHealth so the UI stays in step
 * with the Entity. Die and Win both lock input for five seconds, after which any key reloads the
 * "Stub" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;

namespace Game
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Number of player actions a target selected through SelectTarget stays shown before
        /// Update clears it.
        /// </summary>
        protected const int targetTurnDuration = 6;

        /// <summary>
        /// Assigned by the first controller whose Start runs; later instances leave it pointing at
        /// the first.
        /// </summary>
        public static PlayerController instance = null;

        [HideInInspector]
        public Entity thisEnt;
        float moveTimer;
        /// <summary>
        /// Counts down once per action. Reaching zero or below clears the current target.
        /// </summary>
        protected int targetTurn;
        /// <summary>
        /// False until the first Update has placed the player in the world.
        /// </summary>
        protected bool initialized;
        /// <summary>
        /// Set by both Die and Win. Once set, Update reads only restart input.
        /// </summary>
        protected bool dead;
        /// <summary>
        /// Time after which Update shows the restart hint and starts accepting a key press.
        /// </summary>
        protected float deadTimer;
        protected bool deadInput;

        public Weapon weapon;

        /// <summary>
        /// Weapon offered by a pickup, held until the vehicle subclass mounts or discards it.
        /// </summary>
        protected Weapon acquiredWeapon;

        // Use this for initialization
        protected virtual void Start()
        {
            if (instance == null) instance = this;
            thisEnt = GetComponent<Entity>();
            thisEnt.playerTeam = true;
            // The player always starts at full health, whatever curHealth held before.
            thisEnt.curHealth = thisEnt.maxHealth;
            ClearTarget();
            UIManager.instance.ChangeMaxHealth(thisEnt.maxHealth);
            UIManager.instance.ChangeHealth(thisEnt.curHealth);
            // The weapon needs its owning Entity before AttackTile can be used.
            weapon.thisEnt = thisEnt;
            initialized = false;
            UIManager.instance.StartTutorial();
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            if (!initialized)
            {
                // Spawn placement happens on the first frame: take an empty cell from World, move
                // there, then have World fill in the surrounding tiles.
                ProD.Address randomCell = World.instance.FindEmptyCell(20);
                thisEnt.SetLocation(randomCell.x, randomCell.y);
                World.instance.PopulateTileArea(thisEnt.tileX, thisEnt.tileY);
                initialized = true;
            }

            // While dead or after winning, nothing else runs. Keys are ignored until deadTimer
            // passes, then a hint appears and the next key press reloads the scene.
            if (dead)
            {
                if (deadInput)
                {
                    if (Input.anyKeyDown)
                    {
                        SceneManager.LoadScene("Stub");
                    }
                }
                else if (Time.time > deadTimer)
                {
                    deadInput = true;
                    UIManager.instance.ShowHint("Press any key to restart");
                }
                return;
            }

            if (!dead && TurnManager.IsPlayerReady() && UIManager.instance.acceptMoveInput)
            {
                moveAction action = moveAction.None;
                if (Input.GetButton("Wait"))
                {
                    action = moveAction.Wait;
                }
                else
                {
                    // Only one axis is used per frame, and horizontal wins over vertical. For
                    // example, holding right and up at (4,7) targets (5,7) as East.
                    float hAxis = Input.GetAxis("Horizontal");
                    float vAxis = Input.GetAxis("Vertical");
                    int newX = thisEnt.tileX;
                    int newY = thisEnt.tileY;

                    if (hAxis > 0)
                    {
                        newX++;
                        action = moveAction.East;
                    }
                    else if (hAxis < 0)
                    {
                        newX--;
                        action = moveAction.West;
                    }
                    else if (vAxis > 0)
                    {
                        newY++;
                        action = moveAction.North;
                    }
                    else if (vAxis < 0)
                    {
                        newY--;
                        action = moveAction.South;
                    }

                    if (action != moveAction.None)
                    {
                        // A successful move also shifts World's tile area and plays a step sound.
                        // A blocked move turns into an attack on that same tile, so bumping into
                        // something is how the player attacks.
                        if (thisEnt.AttemptMoveTo(newX, newY))
                        {
                            World.instance.ChangeTileArea(newX, newY);
                            MasterAudio.PlaySound3DAtTransformAndForget("Step", transform);
                        }
                        else
                        {
                            // Was blocked. Attack anything there.
                            weapon.AttackTile(newX, newY, 1);
                        }
                    }
                }

                // Waiting, moving and bump-attacks all count as an action, so a blocked move still
                // uses up the turn.
                if (action != moveAction.None)
                {
                    // Valid action. Advance the turn.
                    TurnManager.PlayerAdvanceTurn();
                    // For example, SelectTarget sets 6, and the sixth action after it brings this
                    // to 0 and clears the target.
                    targetTurn--;
                    if (targetTurn <= 0)
                    {
                        ClearTarget();
                    }
                }

            }
        }

        /// <summary>
        /// Moves the player to (x, y) and repopulates World around that tile. It looks up the
        /// Entity component again instead of using thisEnt.
        /// </summary>
        public void ResetLocation(int x, int y)
        {
            Entity ent = gameObject.GetComponent<Entity>();
            ent.SetLocation(x, y);
            World.instance.PopulateTileArea(x, y);
        }

        /// <summary>
        /// Clamps to the range 0 to maxHealth. For example, 8 of 10 plus 5 gives 10, yet the
        /// floating text still reads +5.
        /// </summary>
        public void AddHealth(int addAmt)
        {
            UpdateHealth(Mathf.Clamp(thisEnt.curHealth + addAmt, 0, thisEnt.maxHealth));

            Transform textBox = Instantiate(World.instance.textPrefab, transform.position, Quaternion.identity);
            textBox.GetComponent<FloatingText>().SetText("+" + addAmt, Color.green);
        }

        /// <summary>
        /// Only the lower bound is enforced here, so callers must clamp the upper bound themselves,
        /// as AddHealth does.
        /// </summary>
        public void UpdateHealth(int newHealth)
        {
            thisEnt.curHealth = newHealth;
            if (thisEnt.curHealth < 0)
            {
                thisEnt.curHealth = 0;
            }
            UIManager.instance.ChangeHealth(thisEnt.curHealth);
        }

        /// <summary>
        /// The cap is raised first so the AddHealth clamp allows the extra points. For example,
        /// 7/10 plus 3 becomes 10/13.
        /// </summary>
        public void AddHealthMax(int addAmt)
        {
            UpdateHealthMax(thisEnt.maxHealth + addAmt);
            AddHealth(addAmt);
        }

        public void UpdateHealthMax(int max)
        {
            thisEnt.maxHealth = max;
            UIManager.instance.ChangeMaxHealth(max);
        }

        /// <summary>
        /// Restarts the target countdown and shows the target in the UI.
        /// </summary>
        public virtual void SelectTarget(Entity target)
        {
            targetTurn = targetTurnDuration;

            UIManager.instance.UpdateTarget(target);
        }

        /// <summary>
        /// Hides the target in the UI only. It leaves targetTurn unchanged.
        /// </summary>
        public virtual void ClearTarget()
        {
            UIManager.instance.UpdateTarget(null);
        }

        /// <summary>
        /// Starts the five-second lockout that Update reads, and shows the death hint and sound.
        /// </summary>
        public void Die()
        {
            dead = true;
            deadTimer = Time.time + 5.0f;
            UIManager.instance.ShowHint("Wasted!");
            MasterAudio.PlaySound3DAtTransformAndForget("PlayerDeath", transform);
        }

        /// <summary>
        /// Shares the dead flag with Die, so winning also stops input and leads to the restart
        /// prompt.
        /// </summary>
        public void Win()
        {
            dead = true;
            deadTimer = Time.time + 5.0f;
            UIManager.instance.ShowHint("Mission Complete!");
        }
    }
}
