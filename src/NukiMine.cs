using UnityEngine;

public class NukiMine : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnCollisionEnter2D(Collision2D collision)
    {
        // The mine disappears on any collision; nothing here deals damage.
        gameObject.SetActive(false);
    }
}
