/*
 * Fades the border material. Alpha above 1 marks a fresh sonar copy and restarts the clock, then
 * alpha falls linearly: timeOnSonar 4 gives 0.5 after 2 s.
 */
using UnityEngine;

public class LevelController : MonoBehaviour {
    public float timeOnSonar;
    float startTime;

	void Awake () {
	
	}

    void Start ()
    {
    }
    // Update is called once per frame
    void Update () {

        Color color = GetComponent<MeshRenderer>().material.color;
        if (color.a > 1) {
            startTime = Time.time;
        }
		color.a = (startTime + timeOnSonar - Time.time) / timeOnSonar;
        GetComponent<MeshRenderer>().material.color = color;
	}
}
