/*
 * Populates the level in Awake under a fresh child holder: whales and one ship wired to the shared
 * waypoint parent, plus randomly scattered rocks. Update counts cthulhutimer down and plays a
 * warning once below 21. Once the timer is below 0 it plays a cue and spawns a single follower at
 * a random spawn child.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour {

    //whales
    public float whaleCount;
    [SerializeField]
    GameObject whale;

    //ships
    [SerializeField]
    GameObject enemy;

    //other enemies (chulhu)
    [SerializeField]
    GameObject followerEnemy;
    [SerializeField]
    Transform followerEnemySpawns;

    [SerializeField]
    Transform Movepoints;

    //rocks
    public float rockCount;
    [SerializeField]
    GameObject rock;

    //chulhu timer
    public float cthulhutimer;
    bool spawned;
    bool closing;

    //organization
    public Transform spawnedHolder;

    void Awake()
    {
        GameObject game = new GameObject();
        game.transform.SetParent(gameObject.transform);
        // Replaces any value set in the inspector with the new holder.
        spawnedHolder = game.transform;

        //spawns whales
        for (int i = 0; i < whaleCount; i++) {
            // The count is a float, so 2.5 still spawns three whales (i = 0, 1, 2).
            game = Instantiate(whale);
            game.GetComponent<EnemyController>().movepointsHolder = Movepoints;
            game.SetActive(true);
            game.transform.SetParent(spawnedHolder);
        }

        //spawns ships
        game = Instantiate(enemy);
        game.GetComponent<EnemyController>().movepointsHolder = Movepoints;
        game.SetActive(true);
        game.transform.SetParent(spawnedHolder);

        //spawns rocks
        for (int i = 0; i < rockCount; i++)
        {
            game = Instantiate(rock);
            game.SetActive(true);
            // Integer Random.Range excludes the upper bound, so coordinates are whole numbers from
            // -50 to 49.
            game.transform.position = new Vector3(Random.Range(-50,50),Random.Range(-50,50), 0);
            game.transform.SetParent(spawnedHolder);
        }
    }

	// Update is called once per frame
	void Update () {
        //chulhu timer
        cthulhutimer -= Time.deltaTime;
        // closing and spawned each latch, so their sound or spawn fires once rather than every
        // frame.
        if (cthulhutimer < 21  && !closing)
        {
            closing = true;
            AudioManager.Instance.playSfx("CthuluClose");
        }

        if (cthulhutimer < 0 && !spawned)
        {
            AudioManager.Instance.playSfx("Cthulu");
            spawned = true;
            GameObject game = Instantiate(followerEnemy);
            game.transform.position = followerEnemySpawns.GetChild(UnityEngine.Random.Range(0, followerEnemySpawns.childCount)).position;
            game.SetActive(true);
        }
	}
}
