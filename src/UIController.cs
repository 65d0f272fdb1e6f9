/*
 * Drives the menus, HUD and end screens, and exposes the last woken instance statically for
 * gameplay scripts. Update tints the key icons on press and release. It then turns the hull, speed
 * and Cthulhu gauge arrows and scales the torpedo bar from the player and spawner fields.
 * StartGame, ENDGame, loadMainMenu and Credits switch which panels are active, and ENDGame picks
 * the ending panel by index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
    public GameObject hud;
    public GameObject mainMenu;
    public GameObject credits;

    public GameObject player;
    public GameObject game;
    public GameObject enemySpawner;

    public GameObject hullArrow;
    public GameObject speedArrow;
    public GameObject cthuluArrow;
    public GameObject torpedoCooldown;

    public GameObject END;
    /// <summary>
    /// Indexed by ENDGame's argument: 0 on player death, 1 when hit by a Tuluhu object, 2 when a
    /// torpedo hits an Enemy.
    /// </summary>
    public GameObject[] endscreen;

    private Image img_W;
    private Image img_A;
    private Image img_S;
    private Image img_D;
    private Image img_Shift;
    private Image img_Space;

    private static UIController instance;

    bool pressedW;
    bool pressedA;
    bool pressedS;
    bool pressedD;
    bool pressLeftShift;
    bool pressSpace;


    void Awake () {

        // Each icon is looked up by name as a child of the HUD child, so these names must match
        // the hierarchy.
        img_W = transform.FindChild("HUD").FindChild("W").GetComponent<Image>();
        img_A = transform.FindChild("HUD").FindChild("A").GetComponent<Image>();
        img_S = transform.FindChild("HUD").FindChild("S").GetComponent<Image>();
        img_D = transform.FindChild("HUD").FindChild("D").GetComponent<Image>();
        img_Shift = transform.FindChild("HUD").FindChild("Shift").GetComponent<Image>();
        img_Space = transform.FindChild("HUD").FindChild("Space").GetComponent<Image>();

        instance = this;
    }

    void Update()
    {
        // Each key calls its toggle on both press and release, so the icon turns cyan while held
        // and back to white once released.
        if (Input.GetKeyDown(KeyCode.W))
        {
            PressW();
        }
        if (Input.GetKeyUp(KeyCode.W))
        {
            PressW();
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            PressA();
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            PressA();
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            PressD();
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            PressD();
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            PressS();
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            PressS();
        }
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            PressLeftShift();
        }

        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            PressLeftShift();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            PressSpace();
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            PressSpace();
        }
        updateMeters();
    }

    void updateMeters() {
        float health = player.GetComponent<NukiPlayer>().health;
        float speed = player.GetComponent<NukiPlayer>().speed;

        float cthulu = enemySpawner.GetComponent<EnemySpawner>().cthulhutimer;

        // Maps 0 to 100 onto 75 to -75 degrees: health 100 gives -75, and health 0 gives 75.
        hullArrow.transform.rotation = Quaternion.Euler(0, 0, 75 - (150 * health / 100));
        // Speed is offset by 50 over a span of 150, so -50 gives 75, 0 gives 25 and 100 gives -75.
        speedArrow.transform.rotation = Quaternion.Euler(0, 0, 75 - (150 * (speed+50) / 150 ));
        // The timer uses the same 0 to 100 scale, so the arrow sweeps toward 75 as the countdown
        // nears zero.
        cthuluArrow.transform.rotation = Quaternion.Euler(0, 0, 75 - (150 * cthulu / 100));

        Vector3 scale = torpedoCooldown.transform.localScale;
        // Only the x scale follows the cooldown fraction, so the bar grows from 0 to 1 during
        // reload.
        torpedoCooldown.transform.localScale = new Vector3(player.GetComponent<NukiPlayer>().torpedoCooldown, scale.y, scale.z);

    }
    public static UIController Instance
    {
        get
        {
            return instance;
        }
    }

    public void PressLeftShift()
    {
        // Flips the state on each call; the icon colours stay correct only while calls arrive in
        // press and release pairs.
        pressLeftShift = pressLeftShift ? false : true;

        if (pressLeftShift)
        {
            img_Shift.color = Color.cyan;
        }
        else
        {
            img_Shift.color = Color.white;
        }
    }

    public void PressW()
    {
        pressedW = pressedW ? false : true;

        if (pressedW)
        {
            img_W.color = Color.cyan;
        }
        else
        {
            img_W.color = Color.white;
        }
    }
    public void PressA()
    {
        pressedA = pressedA ? false : true;

        if (pressedA)
        {
            img_A.color = Color.cyan;
        }
        else
        {
            img_A.color = Color.white;
        }
    }
    public void PressS()
    {
        pressedS = pressedS ? false : true;

        if (pressedS)
        {
            img_S.color = Color.cyan;
        }
        else
        {
            img_S.color = Color.white;
        }
    }
    public void PressD()
    {
        pressedD = pressedD ? false : true;

        if (pressedD)
        {
            img_D.color = Color.cyan;
        }
        else
        {
            img_D.color = Color.white;
        }
    }


    public void PressSpace()
    {
        pressSpace = pressSpace ? false : true;

        if (pressSpace)
        {
            img_Space.color = Color.cyan;
        }
        else
        {
            img_Space.color = Color.white;
        }
    }
    public void StartGame()
    {
        mainMenu.SetActive(false);
        credits.SetActive(false);
        hud.SetActive(true);
        player.GetComponent<SpriteRenderer>().enabled = true;
        // Every menu screen hides the player sprite, so it is re-enabled here.
        game.SetActive(true);
    }

    public void ENDGame(int ending)
    {
        mainMenu.SetActive(false);
        credits.SetActive(false);
        hud.SetActive(false);
        player.GetComponent<SpriteRenderer>().enabled = false;
        player.SetActive(false);
        END.SetActive(true);
        game.SetActive(false);
        // Throws if ending is outside endscreen's bounds.
        endscreen[ending].SetActive(true);

    }

    public void Restart()
    {
        // Restarts by reloading the scene at build index 0 instead of undoing the panel changes.
        SceneManager.LoadScene(0);
    }

    public void loadMainMenu()
    {
        mainMenu.SetActive(true);
        credits.SetActive(false);
        hud.SetActive(false);
        player.GetComponent<SpriteRenderer>().enabled = false;
    }

    public void Credits()
    {
        credits.SetActive(true);
        mainMenu.SetActive(false);
        player.GetComponent<SpriteRenderer>().enabled = false;
    }
}
