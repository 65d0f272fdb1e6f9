using System.Collections;
using UnityEngine;

public class NukiPlayerController : MonoBehaviour {
	public float speed;                 // Scaling factor for F=ma thruster force calculation.
	public float torque;                // Magnitude of manual turning force.
	public float maxSpeedForward;       // Maximum speed going forward.
	public float maxSpeedBackward;      // Maximum speed going backward.
    public NukiPlayer player;

    public Transform respawnPoint;

	public GameObject torpedo;          // GameObject prefab of the torpedo.
	public Transform spawnPoint;        // Position and orientation of the spawned torpedo.
	public float fireRate;              // The fire rate of the torpedos.

    public float sonarRadius;		    // How far we can see.
    public float sonarRadiusIncrement;  // Sonar ring expansion speed.
	
	public float sonarRate;             // Time between sonar pings.
    public float sonarWaveDelay;
    public float sonarScale;
    public SpriteRenderer radarWave;
    public float radarWaveSpeed;
    public MeshRenderer borders;

    public Sprite unidentifiedSprite;   // Texture for unknown.
	public float unidentifyDistance;    // How close do objects need to be to identify.
	
	private Rigidbody2D rb;				// Player's body.
	private float nextFire;             // The next time we are allowed to shoot a torpedo.
	private float nextSonar;            // The next time we are allowed to fire the sonar.
    bool sonarIsDone;
    bool torpedoIsDone;

    void Start () {
		rb = GetComponent<Rigidbody2D>();
		nextFire = 0;
        nextSonar = 0;
        sonarIsDone = true;
        torpedoIsDone = true;
	}

    void Update () {

        // Get our velocity in the submarine's frame of reference. This way, we can handle backward and forward movement.
        float velocity = transform.InverseTransformDirection(rb.velocity).y;

		// Call our helper functions in order.
		handleSpeedInput(velocity);
		// Heading is handled after thrust, so this frame's velocity is re-aimed along the new nose
		// direction.
		handleHeadingInput(velocity);
		handleShootingInput();

        // Feed the player object with a value between -1 and 1.
        // Negatives value will be backward movement and positiv values will be forward movement.
        player.setSpeed(velocity / maxSpeedForward);

        // Torpedo reload time
        if (nextFire > Time.time)
        {
            // Fills from 0 just after firing to near 1 when ready. With fireRate 2 and 0.5 seconds
            // left, it shows 0.75.
            player.torpedoCooldown = 1-(nextFire - Time.time) / fireRate;
        }
        else if(!torpedoIsDone)
        {
            // The reload sound plays once per shot, on the first frame after the cooldown ends.
            torpedoIsDone = true;
            AudioManager.Instance.playSfx("TorpedoLoad");
        }

    }

    void LateUpdate () {
		// The sonar runs in LateUpdate, after the movement in Update.
		handleSonar();
	}
	
	void handleSpeedInput(float velocity) {
        // Thrust stops once the limit is reached, but one push can still overshoot it; force and
        // torque are applied per frame, not scaled by time.
        if (Input.GetKey(KeyCode.W) && velocity < maxSpeedForward)
        {
            rb.AddForce(transform.up * speed);
        }

        if (Input.GetKey(KeyCode.S) && velocity > -maxSpeedBackward)
        {
            rb.AddForce(-transform.up * speed);
        }
    }
	
	void handleHeadingInput(float velocity) {
        if (Input.GetKey(KeyCode.A))
        {
            transform.RotateAround(transform.position, Vector3.forward, torque);
            // Turning left re-aims the velocity here and again below; only the second time
            // matters.
            rb.velocity = rb.velocity.magnitude*transform.up.normalized;
        }

        if (Input.GetKey(KeyCode.D))
        {
            transform.RotateAround(transform.position, Vector3.forward, -torque);
        }
        // When the submarine turns, it sorta sucks the velocity behind so we have to re-translate it.
        rb.velocity = rb.velocity.magnitude * transform.up.normalized;

        // If the velocity is a negative value, turn the velocity around.
        if (velocity < 0)
        {
            // velocity was measured before the turn; a backward sub keeps moving backward once its
            // velocity is re-aimed.
            rb.velocity = rb.velocity * -1;
        }
    }
	
	void handleShootingInput() {
        // Throw torpedo.
        if (Input.GetKeyDown(KeyCode.LeftShift) && nextFire < Time.time)
        {
            AudioManager.Instance.playSfx("Shot");
            torpedoIsDone = false;
            // The cooldown starts when fired, and GetKeyDown means holding the key does not
            // refire.
            nextFire = Time.time + fireRate;
            Instantiate(torpedo, spawnPoint.position, spawnPoint.rotation);
        }
    }
	
	void handleSonar() {
        // Holding Space repings as soon as sonarRate has passed.
        if (Input.GetKey(KeyCode.Space) && nextSonar < Time.time) {
            AudioManager.Instance.playSfx("Sonar");
            radarWave.transform.localScale *= 0  ;
			nextSonar = Time.time + sonarRate;
            // The sonar is the player's own trigger collider, grown each frame from almost zero; a
            // radius of zero is avoided.
            GetComponent<CircleCollider2D>().radius = 0.0001f;
            sonarIsDone = false;
            // Every time sonar is fired: Expand the Sonar ring overtime.
        }

        // The ring grows by sonarRadiusIncrement per frame until sonarRadius, then collapses back.
        if ( GetComponent<CircleCollider2D>().radius < sonarRadius && !sonarIsDone) {
            GetComponent<CircleCollider2D>().radius += sonarRadiusIncrement;
            // The sprite grows only while twice its scale magnitude is within the radius, so the
            // picture can stop short of the collider.
            if(radarWave.transform.localScale.magnitude*2 <= sonarRadius)
            {
                radarWave.transform.localScale += Vector3.one * radarWaveSpeed;
            }
            
		} 
		else {
            sonarIsDone = true;
            GetComponent<CircleCollider2D>().radius = 0.0001f;
            radarWave.transform.localScale = Vector3.zero;
        }
    }

	/// <summary>
	/// Anything the growing sonar ring touches is copied as a frozen, visible snapshot; the real
	/// object stays hidden and keeps moving.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider) {

		// Just ignore player and torpedos bullshit.
		if (collider.tag == "Player" || collider.tag == "Torpedo") {
			return;
		}

        // Create a new object from the previous instance as we dont want our collider object to move.
        GameObject clone;
        if (collider.tag == "Edges")
        {
            // The borders mesh is cloned instead of the touched edge, with its colliders off so
            // the copy never blocks the sub.
            clone = Instantiate(borders.gameObject, borders.transform.parent);
            Collider2D[] colliders = clone.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D item in colliders)
            {
                item.enabled = false;
            }

        }
        else
        {
            clone = Instantiate(collider.gameObject, collider.transform.parent);
            // The snapshot sits beside the object at its world spot and stays there as the sub
            // moves.
            clone.transform.position = collider.transform.position;
        }

        // Update the object's alpha so it will work with our fade-effect.
        if (collider.tag == "Edges")
        {
            Color color = clone.GetComponent<MeshRenderer>().material.color;
            // An alpha of 2 is the reveal marker that LevelController and NukiObject turn into a
            // fresh fade.
            color.a = 2;
            clone.GetComponent<MeshRenderer>().material.color = color;
        }
        else
        {
            // Increase its opactiy.
            Color color = clone.GetComponent<SpriteRenderer>().color;
            // An alpha of 2 starts the NukiObject fade on the copy.
            color.a = 2;
            clone.GetComponent<SpriteRenderer>().color = color;
            // Calculate how far away we are from our target.
            float distance = Vector3.Distance(transform.position, clone.transform.position);

            // Assign unidentified icon sprite if we are far away from our target.
            if (distance > unidentifyDistance)
            {
                clone.GetComponent<SpriteRenderer>().sprite = unidentifiedSprite;
                // A far object shows as the unknown icon at a fixed scale of 5.
                clone.transform.localScale = new Vector3(5, 5, 1);
            }

            // Disable its collider, our script now treats it as an unreal object which otherwise would collide with our submarine.
            clone.GetComponent<Collider2D>().enabled = false;
            // Ensure that its isTrigger flag == false, we don't have these hidden objects to float inside one another.
            clone.GetComponent<Collider2D>().isTrigger = false;
            // Disable the rock randomizer if that is the case for the object.
            if (clone.GetComponent<RockRandomizer>())
            {
                clone.GetComponent<RockRandomizer>().enabled = false;
            }
            // Ensure that the object can't move.
            clone.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            clone.GetComponent<Rigidbody2D>().angularVelocity = 0;
            // Stop whales & enemies from updating and treating them as player entites.
            if (clone.GetComponent<EnemyController>())
            {
                // The copied controller is turned off so the snapshot does not roam, flee or play
                // crew sounds.
                clone.GetComponent<EnemyController>().enabled = false;
            }

        }
        // if enemy nearby on sonar, calculate escape point
        if(collider.tag == "Enemy"){
            // The real ship is told to flee, not the copy.
            collider.GetComponent<EnemyController>().CalculateEscapePoint();
        }
        

		// Delete the object after 4 seconds.
		StartCoroutine(DeleteClone(clone, 4f));

	}

	
	IEnumerator DeleteClone(GameObject clone, float delay) {
		yield return new WaitForSeconds(delay);
		Destroy(clone.gameObject);
	}

    void OnCollisionEnter2D(Collision2D collision)
    {
        // This compares the object name, not the tag.
        if (collision.gameObject.name != "Player")
        {
            handleHit(collision.gameObject);

            // Bounces back along the reversed velocity and stops any spin.
            rb.velocity = -rb.velocity;
            rb.angularVelocity = 0;
        }
    }


    void handleHit(GameObject obj)
    {
        if(obj.tag == "Object")
        {
            // Every object tagged Object must have a NukiObject, or this throws.
            player.health -= obj.GetComponent<NukiObject>().damageOnHit;
            AudioManager.Instance.playSfx("ShipHit");
        }

        if(obj.tag == "Tuluhu")
        {
            UIController.Instance.ENDGame(1);
            AudioManager.Instance.playSfx("TuluhuKills");
        }

        // At zero health the sub is moved to the respawn point, while NukiPlayer.Update ends the
        // game from the same health value.
        if (player.health <= 0)
        {
            transform.position = respawnPoint.transform.position;
            transform.rotation = respawnPoint.transform.rotation;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }
    }
}
