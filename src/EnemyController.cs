/*
 * Moves a ship or whale between random waypoints, facing its target. Ships also flee straight away
 * from the player after a sonar hit inside aggroRange. Waypoints come from movepointsHolder's
 * children in Awake. CalculateEscapePoint sets escapePoint and the playerRadar flag that Update
 * reads, and ships play random crew clips on a timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour {
    public enum EnemyType {ship, whale}
    public EnemyType type;

    public Transform movepointsHolder;
    List<Transform> movePoints = new List<Transform>();

    Transform currentPoint;
    public float speed;
    public float escapeSpeed;
    public float escapeLeght;
    bool playerRadar;
    public float aggroRange;

    Transform player;
    Vector3 escapePoint;

    // for the crewmen to play sounds from time to time. inspector can be used to put more in there
    public AudioClip[] crewSounds;
    public float audioLoopDelay;
    float lastPlayedSound;

    void Awake () {
        foreach (Transform item in movepointsHolder)
        {
            movePoints.Add(item);
        }
        // Spawn point and first target are drawn independently, so they can match; the target then
        // counts as reached and a new one is drawn next frame.
        transform.position = movePoints[Random.Range(0, movePoints.Count)].position;
        currentPoint = movePoints[Random.Range(0, movePoints.Count)];
        player = GameObject.Find("Player").transform;

        lastPlayedSound = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 difference = currentPoint.position - transform.position;
        // Atan2 gives the heading measured from +x, offset by 90 degrees: a target straight above
        // gives 90 + 90 = 180.
        float RotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg + 90f;
        transform.rotation = Quaternion.AngleAxis(RotationZ, Vector3.forward);

        // While playerRadar is set a whale does not move, because only the ship branch below ever
        // clears the flag.
        if (!playerRadar) {

            if (Vector3.Distance(transform.position, currentPoint.position) < .2f)
            {

                RandomNextPoint();
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, currentPoint.position, speed);
            }
        }
        // you are on sonar
        else if(type == EnemyType.ship) {
            
                transform.position = Vector3.MoveTowards(transform.position, escapePoint, escapeSpeed);
                if(Vector3.Distance(transform.position, escapePoint) < .2f){
                    playerRadar = false;

                }
            
        }


        // only plays crew sounds once the last sound + clip lenght + delay has passed
        if (type == EnemyType.ship && Time.time > lastPlayedSound + audioLoopDelay)
        {
            int random = Random.Range(0, crewSounds.Length);
            GetComponent<AudioSource>().PlayOneShot(crewSounds[random]);
            // Adding the clip length makes the gap clip length plus delay: delay 5 and a 2 s clip
            // at t = 10 give the next clip after t = 17.
            lastPlayedSound = Time.time + crewSounds[random].length;
        }


        
	}

    // method gets called on the player when he tells you are on sonar
    public void CalculateEscapePoint() {
        if (Vector3.Distance(player.position, transform.position) < aggroRange)
        {
            Vector3 difference = Vector3.Normalize(transform.position - player.position);
            // Example: enemy at (3,4), player at (0,0), escapeLeght 10 give direction (0.6,0.8)
            // and escape point (9,12,0).
            escapePoint = new Vector3(transform.position.x + difference.x * escapeLeght, transform.position.y + difference.y * escapeLeght, 0);
            playerRadar = true;
        }
    }

    void RandomNextPoint() {
         Transform chosenPoint = null; // Initialized at declaration for the compiler.
         int tries = 0;
         bool foundPoint = false;
         while(!foundPoint){
             chosenPoint = movePoints[Random.Range(0, movePoints.Count)];
             if (currentPoint != chosenPoint)
             {
                 currentPoint = chosenPoint;
                 foundPoint = true;
             }

             // Gives up after twelve draws, leaving currentPoint unchanged; with a single waypoint
             // no draw can differ, so this always happens then.
             if(tries > 10){
                 print("vituiks män");
                 break;
             }
         tries++;
         }

       
    }


}
