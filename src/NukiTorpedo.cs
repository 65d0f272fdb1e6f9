using UnityEngine;

public class NukiTorpedo : MonoBehaviour {
	public float speed;
    public float timeToLive;                    // Time before we destroy the torpedo.

	Rigidbody2D rb;							// Cache.
    float endTime;                              // Time when we should end.
	bool destroy = false;						// Flag for estroying the torpedo upon collision with other entites.
    
	void Start () {
		rb = GetComponent<Rigidbody2D>();
		// Launched once along its facing; after that only physics moves it.
		rb.velocity = transform.up.normalized * speed;	// Fire off.
        endTime = Time.time + timeToLive;			// End time.
	}
	
	void Update () {
        // Delete torpedo if we have surpassed end time or a collision then yeet.
        if (Time.time > endTime)
        {
            Destroy(gameObject);
        }
        // Destruction is delayed to Update, so a torpedo can set off several triggers in the same
        // physics step.
        if (destroy)
        {
            Destroy(gameObject);
        }
	}

    void OnTriggerEnter2D(Collider2D collider) {

        // Destroy object if that is the case for the object.
        if(collider.tag == "Object" && collider.GetComponent<NukiObject>().isDestroyable)
        {
            Destroy(collider.gameObject);
            destroy = true;
            AudioManager.Instance.playSfx("Hit");

        }
        else if (collider.tag == "Object")
        {
            destroy = true;
            AudioManager.Instance.playSfx("Hit");
        }

        if (collider.tag == "Whale")
        {
            AudioManager.Instance.playSfx("WhaleHit");
            destroy = true;
        }

        if (collider.tag == "Enemy")
        {
            AudioManager.Instance.playSfx("Hit");
            // Sinking the ship wins the game, via ending 2.
            Destroy(collider.gameObject);
            destroy = true;
            UIController.Instance.ENDGame(2);
        }
    }
}
