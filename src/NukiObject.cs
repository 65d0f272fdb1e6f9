/*
 * Hides sonar-visible objects other than those tagged Tuluhu and fades them out after a ping.
 */
using UnityEngine;

public class NukiObject : MonoBehaviour {
    public float timeOnSonar;
    public int damageOnHit;
    public bool isDestroyable;

    private float startTime;
    private SpriteRenderer sprite;
	// Use this for initialization
	void Awake () {
        sprite = GetComponent<SpriteRenderer>();

        startTime = 0;
        if (gameObject.tag != "Tuluhu") { 
            Color color = sprite.color;
            color.a = 0;
            sprite.color = color;
        }
    }
	
	// Update is called once per frame
	void Update () {

        if (gameObject.tag != "Tuluhu")
        {
            Color color = sprite.color;
            // Sonar copies arrive with alpha 2, which restarts the timer. The fade runs only while
            // alpha is above 0, so once it reaches zero the object stays hidden.
            if (color.a > 1)
            {
                startTime = Time.time;
            }
            if (color.a > 0)
            {
                color.a = (startTime + timeOnSonar - Time.time) / timeOnSonar;
                sprite.color = color;
            }
        }
    }
}
