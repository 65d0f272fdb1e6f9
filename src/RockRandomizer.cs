/*
 * Gives each rock a random sprite at start, then adds a PolygonCollider2D if the object has none.
 */
using UnityEngine;

public class RockRandomizer : MonoBehaviour {
    [SerializeField]
    private Sprite[] rocks = new Sprite[15];

    // Use this for initialization
    void Start ()
    {
        GetComponent<SpriteRenderer>().sprite = rocks[Random.Range(0, rocks.Length)];
        if (!gameObject.GetComponent<PolygonCollider2D>())
        {
            gameObject.AddComponent<PolygonCollider2D>();
        }
    }

}
