/*
 * Plays a looping monster sound that follows this object. Whenever the timer is due, it schedules
 * the next heartbeat sooner the closer the player stands. Beyond maxRange no beat plays, and the
 * next check waits maxDelay.
 */
using UnityEngine;

public class Heartbeat : MonoBehaviour {

    public string heartbeatID;
    public string honkID;

    public float maxRange;
    public float minRange;
    public float minDelay;
    public float maxDelay;
    private float nextBeatTime = 0;

    private GameObject player;

	// Use this for initialization
	void Start () {
        player = GameObject.Find("Player");
        if (player == null)
        {
            Debug.LogError("Player not found!");
        }

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform("MonsterLoop", transform);
	}
	
	// Update is called once per frame
	void Update () {
        if(Time.time >= nextBeatTime)
        {
            //Beat!
            float dist = Vector3.Distance(player.transform.position, transform.position);
            if(dist > maxRange)
            {
                nextBeatTime = Time.time + maxDelay;
            }
            else
            {
                // perc is 0 at minRange or closer and 1 at maxRange. Example: minRange 2, maxRange
                // 10 and dist 6 give 0.5, so with delays of 0.5 and 2 the next beat comes 1.25
                // seconds later.
                float perc = Mathf.Clamp((dist - minRange) / (maxRange - minRange), 0, 1);
                nextBeatTime = Time.time + (minDelay + (perc * (maxDelay - minDelay)));

                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(heartbeatID, transform);
            }
        }
	}

    public void SeePlayer()
    {

    }

    public void LostPlayer()
    {

    }
}
