/*
 * Holds the player's health, speed and cooldown readings for the HUD, and ends the game with the
 * explosion cue and ending 0 once health reaches zero.
 */
using UnityEngine;

public class NukiPlayer : MonoBehaviour {
    public int health;
    public int speed;

    public float sonarCooldown;
    public float torpedoCooldown;
    public bool isDead;



    // Use this for initialization
    void Start () {
        health = 100;
        speed = 0;
        isDead = false;
        sonarCooldown = 1;
        torpedoCooldown = 1;
    }

    // Update is called once per frame
    void Update () {

        if (health <= 0)
        {
            isDead = true;
        }
        if (isDead)
        {
            GameOver();
        }
    }

    public void setSpeed(float velocity) {
        // Scales the -1..1 ratio to whole percent: 0.456 becomes 46.
        speed = System.Convert.ToInt32(velocity * 100);
    }

    void GameOver()
    {
        AudioManager.Instance.playSfx("Exblosion");
        UIController.Instance.ENDGame(0);
    }
}
