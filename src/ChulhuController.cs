using UnityEngine;

public class ChulhuController : MonoBehaviour {
    Transform target;

    public float moveSpeed;
	// Use this for initialization
	void Awake () {
        target = GameObject.Find("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
        // moveSpeed is a distance per frame, not per second, so the chase speed rises with frame
        // rate.
        transform.position = Vector3.MoveTowards(transform.position, target.position, moveSpeed);
	}
}
