/*
 * Drives an enemy one world turn at a time. When the turn manager is ready and the world turn has
 * passed this NPC's own counter, it looks for a foe, then chases and attacks it while aggro lasts,
 * or else steps at random. Each turn it acts, it advances its counter by turnDelay and reports the
 * new value to the turn manager. In Start the weapon is given this entity as its owner, which its
 * attacks need.
 */
using UnityEngine;

public class NPCController : MonoBehaviour {

    private Game.Entity thisEnt;
    private float curTurn = 0;
    public int viewRadius = 10;
    public float turnDelay = 1;
    private Game.Entity targetEnt;
    /// <summary>
    /// Turns of pursuit granted each time a target is set; only successful chase steps spend them,
    /// attacks do not.
    /// </summary>
    private static int aggroDuration = 15;
    private int aggroTurns = 0;
    public Game.Weapon weapon;
	// Use this for initialization
	void Start () {
        thisEnt = GetComponent<Game.Entity>();
        if(thisEnt == null)
        {
            Debug.LogError("NPC has no entity attached.");
        }
        if(weapon.type == Game.WeaponType.None)
        {
            Debug.LogError("NPC has no weapon attached.");
        }
        curTurn = Game.TurnManager.worldTurn;
        weapon.thisEnt = thisEnt;
	}

    // Update is called once per frame
    void Update()
    {
        // Comparing against curTurn keeps the NPC from acting again until the world turn has moved
        // past its last reported turn.
        if (Game.TurnManager.IsWorldReady() && curTurn < Game.TurnManager.worldTurn)
        {

            //See if the player is around
            if (targetEnt == null)
            {
                Game.Entity nearEnt = Game.World.instance.LookForEnemy(thisEnt, viewRadius);
                if (nearEnt)
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Growl", transform);
                    SetTarget(nearEnt);
                }
            }
            if (targetEnt != null && aggroTurns > 0)
            {
                //Chase the player
                if (weapon.range >= thisEnt.Distance(targetEnt))
                {
                    //Attack the player!
                    weapon.AttackTile(targetEnt.tileX, targetEnt.tileY);
                }
                else if (MoveHunt(targetEnt.tileX, targetEnt.tileY))
                {

                    aggroTurns--;
                }
                else
                {
                    //We can't reach em; better stop pursuing
                    targetEnt = null;
                    aggroTurns = 0;
                }
            }

            // This also runs when the chase step just used up the last aggro turn, so a chase step
            // and a random step can both happen in one turn.
            if (targetEnt == null || aggroTurns <= 0)
            {
                MoveRandom();
                targetEnt = null;
            }
            curTurn += turnDelay;
            Game.TurnManager.WorldEntAdvanceTurnTo(curTurn);

        }
    }

    bool MoveRandom()
    {
        int x = 0;
        int y = 0;

        // Starts in a random direction and tries all four in turn; for example, start 2 tries +Y,
        // -Y, +X, then -X. It returns false only when every neighbour refuses the move.
        int i = UnityEngine.Random.Range(0, 4);

        for (int c = 4; c > 0; c--)
        {
            if (i == 0)
            {
                x = thisEnt.tileX + 1;
                y = thisEnt.tileY;
            }
            else if (i == 1)
            {
                x = thisEnt.tileX - 1;
                y = thisEnt.tileY;
            }
            else if (i == 2)
            {
                x = thisEnt.tileX;
                y = thisEnt.tileY + 1;
            }
            else if (i == 3)
            {
                x = thisEnt.tileX;
                y = thisEnt.tileY - 1;
            }

            if (thisEnt.AttemptMoveTo(x, y))
            {
                return true;
            }

            i = (i + 1) % 4;
        }
        return false;
    }

    bool MoveHunt(int targetX, int targetY)
    {
        if (thisEnt.AttemptMoveTowards(targetX, targetY) > 0)
        {
            return true;
        }

        return false;
    }

    public void SetTarget(Game.Entity target)
    {
        targetEnt = target;
        aggroTurns = aggroDuration;
    }

    public void OnDie()
    {
        Game.World.instance.enemyPopulation--;
        ChallengeManager.instance.AddKill();
    }

}
