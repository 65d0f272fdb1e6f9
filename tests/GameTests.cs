// One test a job, played through the example's scene as a player would, then the rules the jobs
// rest on. The engine's state is static, so the tests run one at a time.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly System.IO.StringWriter output = new System.IO.StringWriter();
    static UIController UI => UIController.Instance;
    static GameObject Player => UI.player;
    static NukiPlayer Nuki => Player.GetComponent<NukiPlayer>();
    static NukiPlayerController Controller => Player.GetComponent<NukiPlayerController>();

    /// <summary>
    /// Every test gets a new instance, so the scene, the seed and the captured console output are
    /// set up again before each one.
    /// </summary>
    public GameTests()
    {
        Engine.Frame(); // lets go of the keys of the test before
        // Sounds are checked by reading back the console text, so output is redirected before the
        // scene loads and before any sound can play.
        System.Console.SetOut(output);
        // With a fixed seed, anything the scene draws from UnityEngine.Random comes out the same
        // on every run, so lookups such as the first rock see the same layout.
        Random.InitState(7);
        SceneManager.Register(0, Example.BuildScene);
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Passes the same keys to every frame in the run; calling it with no keys runs frames with
    /// nothing held.
    /// </summary>
    static void Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count; i++) Engine.Frame(keys);
    }

    /// <summary>
    /// Runs one frame after StartGame, so each test starts from state the engine has already
    /// processed once.
    /// </summary>
    static void Play()
    {
        UI.StartGame();
        Frames(1);
    }

    /// <summary>
    /// Trims each line and compares it whole against "sound: " plus the name, so a name that only
    /// starts the same way does not count; the crew count in the roaming test uses a prefix match
    /// instead.
    /// </summary>
    int Played(string sound) => output.ToString().Split('\n').Count(line => line.Trim() == "sound: " + sound);
    static T[] All<T>() => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Skips disabled controllers, so after a test disables one enemy, the next call for that type
    /// finds a different one; First throws if no enabled enemy of the type exists.
    /// </summary>
    static GameObject Enemy(EnemyController.EnemyType type) => All<EnemyController>().First(e => e.enabled && e.type == type).gameObject;
    static GameObject FirstRock() => All<RockRandomizer>().First(r => r.enabled).gameObject;
    /// <summary>
    /// Unity reports Euler angles in the range 0 to 360, so a nose turned 90 degrees clockwise
    /// reads 270.
    /// </summary>
    static float Angle(GameObject g) => g.transform.rotation.eulerAngles.z;

    [Fact]
    public void Menus_StartShowCreditsGoBackAndRestart()
    {
        UI.StartGame();
        Assert.False(UI.mainMenu.activeSelf);
        Assert.False(UI.credits.activeSelf);
        Assert.True(UI.hud.activeSelf);
        Assert.True(Player.GetComponent<SpriteRenderer>().enabled);
        // Starting the game fills the spawner's holder with two whales, one ship and fifteen
        // rocks.
        GameObject spawned = UI.enemySpawner.GetComponent<EnemySpawner>().spawnedHolder.gameObject;
        EnemyController[] enemies = spawned.GetComponentsInChildren<EnemyController>();
        Assert.Equal(2, enemies.Count(e => e.type == EnemyController.EnemyType.whale));
        Assert.Equal(1, enemies.Count(e => e.type == EnemyController.EnemyType.ship));
        Assert.Equal(15, spawned.GetComponentsInChildren<RockRandomizer>().Length);

        UI.Credits();
        Assert.True(UI.credits.activeSelf);
        Assert.False(UI.mainMenu.activeSelf);
        UI.loadMainMenu();
        Assert.True(UI.mainMenu.activeSelf);
        Assert.False(UI.credits.activeSelf);
        Assert.False(UI.hud.activeSelf);

        // Restart must bring back the main menu with the game hidden and refill health from 40 to
        // 100.
        Frames(1);
        Nuki.health = 40;
        UI.Restart();
        Frames(1);
        Assert.True(UI.mainMenu.activeSelf);
        Assert.False(UI.game.activeSelf);
        Assert.Equal(100, Nuki.health);
    }

    [Fact]
    public void Driving_ThrustsAlongTheNoseAndTurnsTheVelocity()
    {
        Play();
        Rigidbody2D body = Player.GetComponent<Rigidbody2D>();
        // After 90 frames of W with the nose still up, the test expects a velocity of 3 along +y
        // and a speed near 100.
        Frames(90, KeyCode.W);
        Assert.Equal(3, body.velocity.y, 0.2);
        Assert.Equal(0, body.velocity.x, 0.01);
        Assert.InRange(Nuki.speed, 95, 106);

        // Turning 90 degrees in 45 frames means 2 degrees per frame, and the velocity must turn
        // with the nose, going from +y to -x at the same size.
        Frames(45, KeyCode.A);
        Assert.Equal(90, Angle(Player), 0.1);
        Assert.Equal(-3, body.velocity.x, 0.2);
        Assert.Equal(0, body.velocity.y, 0.01);

        // With the nose pointing -x, a speed near -50 works out to half of 3 backwards, giving a
        // velocity of +1.5 along x.
        Frames(150, KeyCode.S);
        Assert.Equal(1.5, body.velocity.x, 0.1);
        Assert.InRange(Nuki.speed, -55, -45);

        // The nose is back at 0, so the reversed velocity of 1.5 now points along -y.
        Frames(45, KeyCode.D);
        Assert.Equal(0, Angle(Player), 0.1);
        Assert.Equal(-1.5, body.velocity.y, 0.1);
    }

    [Fact]
    public void Torpedo_FiresAlongTheNoseReloadsAndExpires()
    {
        Play();
        // Turning clockwise 90 degrees points the nose along +x, so the torpedo must leave the
        // spawn point and keep its y.
        Frames(45, KeyCode.D);
        Frames(1, KeyCode.LeftShift);
        NukiTorpedo torpedo = All<NukiTorpedo>().Single();
        Assert.Equal(1, Played("Shot"));
        Assert.Equal(0, Vector3.Distance(Controller.spawnPoint.position, torpedo.transform.position), 3);
        // The key is released for a frame and pressed again while reloading, and this must give
        // neither a second torpedo nor a second sound.
        Frames(1);
        Frames(1, KeyCode.LeftShift);
        Assert.Single(All<NukiTorpedo>());
        Assert.Equal(1, Played("Shot"));

        // Thirty frames after the shot, the cooldown reads 0.5 and the reload sound has not
        // played; by 90 frames it has played exactly once.
        Frames(28);
        Assert.Equal(0.5, Nuki.torpedoCooldown, 0.05);
        Assert.Equal(0, Played("TorpedoLoad"));
        Frames(60);
        Assert.Equal(1, Played("TorpedoLoad"));
        Assert.True(torpedo.transform.position.x > 10);
        Assert.Equal(-40, torpedo.transform.position.y, 0.01);

        // The torpedo hits nothing and must be gone within 190 frames of firing.
        Frames(100);
        Assert.Empty(All<NukiTorpedo>());
    }

    [Fact]
    public void Torpedo_DestroysStopsOnOrSinksWhatItHits()
    {
        Play();
        GameObject mine = GameObject.Find("Mine"), rock = FirstRock();
        GameObject whale = Enemy(EnemyController.EnemyType.whale), ship = Enemy(EnemyController.EnemyType.ship);
        // The rock is made indestructible, and both enemies are stopped so that they stay where
        // they are placed.
        rock.GetComponent<NukiObject>().isDestroyable = false;
        whale.GetComponent<EnemyController>().enabled = false;
        ship.GetComponent<EnemyController>().enabled = false;
        // Puts the target in line with the unturned nose, fires, and requires that the torpedo is
        // used up within 70 frames; a target that survives is moved aside so it cannot block the
        // next shot.
        void FireAt(GameObject target)
        {
            target.transform.position = new Vector3(0, -34);
            Frames(1, KeyCode.LeftShift);
            Frames(70);
            Assert.Empty(All<NukiTorpedo>());
            // A destroyed target tests false here and is skipped, because its transform can no
            // longer be used.
            if (target) target.transform.position = new Vector3(40, 40);
        }

        FireAt(mine);
        // The cast uses UnityEngine.Object's bool operator, which turns false once the object is
        // destroyed.
        Assert.False((bool)mine);
        Assert.Equal(1, Played("Hit"));
        FireAt(rock);
        Assert.True((bool)rock);
        Assert.Equal(2, Played("Hit"));
        FireAt(whale);
        Assert.True((bool)whale);
        Assert.Equal(1, Played("WhaleHit"));
        FireAt(ship);
        Assert.False((bool)ship);
        // Sinking the ship must show end screen 2.
        Assert.True(UI.endscreen[2].activeInHierarchy);
    }

    [Fact]
    public void Sonar_RevealsFadingSnapshotsOfWhatTheRingTouches()
    {
        Play();
        GameObject rock = FirstRock(), mine = GameObject.Find("Mine");
        // Places the rock 4 units from the sub so the ring reaches it early.
        rock.transform.position = new Vector3(4, -40);
        CircleCollider2D ring = Player.GetComponent<CircleCollider2D>();
        // Records the objects that already exist, so the snapshots made by the ping can be told
        // apart from the originals.
        NukiObject[] hidden = All<NukiObject>();
        Frames(1, KeyCode.Space);
        float radius = ring.radius;
        Frames(10);
        // A second press while the ring is still growing must not ping again, so the sonar sound
        // is heard only once.
        Frames(1, KeyCode.Space);
        Assert.Equal(1, Played("Sonar"));
        Assert.True(ring.radius > radius);

        Frames(14);
        // A nearby hit is copied with its real sprite, while the distant mine is copied as an
        // "unidentified" sprite at scale 5. Both copies sit where their originals are.
        NukiObject[] snapshots = All<NukiObject>().Except(hidden).ToArray();
        NukiObject near = snapshots.Single(s => Vector3.Distance(s.transform.position, rock.transform.position) < 0.01f);
        NukiObject far = snapshots.Single(s => s.name == "Mine");
        Assert.Equal(rock.GetComponent<SpriteRenderer>().sprite, near.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("unidentified", far.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(5, far.transform.localScale.x);
        Assert.Equal(0, Vector3.Distance(mine.transform.position, far.transform.position), 3);
        foreach (NukiObject s in snapshots)
        {
            Assert.False(s.GetComponent<Collider2D>().enabled);
            Assert.Equal(0, s.GetComponent<Rigidbody2D>().velocity.magnitude);
            Assert.InRange(s.GetComponent<SpriteRenderer>().color.a, 0.8f, 1);
        }
        // The original rock stays invisible; only its copy shows.
        Assert.Equal(0, rock.GetComponent<SpriteRenderer>().color.a);
        // The ping also makes a second, visible copy of the level borders, and none of its
        // colliders are enabled.
        LevelController borders = All<LevelController>().Single(l => l.gameObject != Controller.borders.gameObject);
        Assert.All(borders.gameObject.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.True(borders.GetComponent<MeshRenderer>().material.color.a > 0);

        float alpha = near.GetComponent<SpriteRenderer>().color.a;
        Vector3 spot = near.transform.position;
        Frames(90, KeyCode.D); // the snapshots stay put while the sub turns
        // Alpha drops by 0.5 over 90 frames, which is 1/180 per frame; the copies and the border
        // copy stay fixed in the world while the sub turns.
        Assert.Equal(alpha - 0.5, near.GetComponent<SpriteRenderer>().color.a, 0.01);
        Assert.Equal(0, Vector3.Distance(spot, near.transform.position), 3);
        Assert.Equal(0, Vector3.Distance(Controller.borders.transform.position, borders.transform.position), 3);
        // All copies, including the border copy, must be removed within 270 frames.
        Frames(180);
        Assert.Empty(All<NukiObject>().Except(hidden));
        Assert.Single(All<LevelController>());
    }

    [Fact]
    public void Fleeing_OnlyAShipInsideAggroRangeRunsStraightAway()
    {
        Play();
        GameObject ship = Enemy(EnemyController.EnemyType.ship);
        float Step()
        {
            Vector3 before = ship.transform.position;
            Frames(1);
            return Vector3.Distance(before, ship.transform.position);
        }
        // This places the ship 18 units above the sub's start. Exactly one controller must then be
        // disabled, and the ship keeps its normal step of 0.05 per frame.
        ship.transform.position = new Vector3(0, -22);
        Frames(1, KeyCode.Space);
        Frames(40);
        Assert.Single(All<EnemyController>(), e => !e.enabled);
        Assert.Equal(0.05, Step(), 0.001);

        // At 6 units away, the ping makes the ship move 1 unit in 10 frames, double its normal
        // step, directly away from the sub. Ninety frames later it is back to 0.05.
        ship.transform.position = new Vector3(6, -40);
        Frames(20);
        Frames(1, KeyCode.Space);
        Frames(15);
        Vector3 from = ship.transform.position;
        Frames(10);
        Vector3 away = ship.transform.position - from;
        Assert.Equal(1, away.magnitude, 0.01);
        Assert.Equal(0, Vector3.Distance(away.normalized, (from - Player.transform.position).normalized), 2);
        Frames(90);
        Assert.Equal(0.05, Step(), 0.001);
    }

    [Fact]
    public void Hull_HitsCostHealthAndBounceUntilTheSubIsLost()
    {
        Play();
        GameObject mine = GameObject.Find("Mine");
        // The mine is 3 units above the sub, so driving up hits it. This costs 20 health,
        // deactivates the mine rather than destroying it, and bounces the sub downward.
        mine.transform.position = new Vector3(0, -37);
        Frames(70, KeyCode.W);
        Assert.Equal(80, Nuki.health);
        Assert.Equal(1, Played("ShipHit"));
        Assert.False(mine.activeSelf);
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.y < 0);

        Nuki.health = 20;
        // The sub is still moving down, so it hits the rock 2.5 units below it. The 20 health lost
        // brings health to 0, which resets the sub to the respawn point and shows end screen 0.
        FirstRock().transform.position = Player.transform.position + new Vector3(0, -2.5f);
        Frames(60);
        Assert.Equal(0, Nuki.health);
        Assert.Equal(0, Vector3.Distance(Controller.respawnPoint.position, Player.transform.position), 3);
        Assert.True(UI.endscreen[0].activeInHierarchy);
        Assert.Equal(1, Played("Exblosion"));
    }

    [Fact]
    public void Roaming_EnemiesTurnTowardMovePointsAndTheCrewSings()
    {
        // The start time is read before Play, so the first crew song is measured from the start of
        // the game.
        float start = Time.time;
        Play();
        Vector3[] points = UI.enemySpawner.transform.FindChild("MovePoints").Cast<Transform>().Select(p => p.position).ToArray();
        EnemyController[] enemies = All<EnemyController>();
        var visited = new HashSet<Vector3>();
        var sung = new List<float>();
        for (int frame = 0; frame < 1500; frame++)
        {
            Vector3[] before = enemies.Select(e => e.transform.position).ToArray();
            Frames(1);
            for (int i = 0; i < enemies.Length; i++)
            {
                Vector3 step = enemies[i].transform.position - before[i];
                // No enemy moves more than 0.05 per frame. When one moves a full step, its z angle
                // must equal the heading minus 90 to within 1 degree. IEEERemainder folds the
                // difference into the range -180 to 180, so 359 and -1 count as equal.
                Assert.True(step.magnitude < 0.0501f);
                if (step.magnitude > 0.049f)
                    Assert.Equal(0, System.Math.IEEERemainder(Angle(enemies[i].gameObject) - Mathf.Atan2(step.y, step.x) * Mathf.Rad2Deg - 90, 360), 1);
            }
            visited.UnionWith(points.Where(p => enemies.Any(e => Vector3.Distance(p, e.transform.position) < 0.2f)));
            // The prefix match counts every crew line, and each new one records the time at which
            // it first appears.
            if (output.ToString().Split('\n').Count(line => line.StartsWith("sound: Crew")) > sung.Count) sung.Add(Time.time);
        }
        Assert.True(visited.Count >= 3);
        // The first song comes about 5 seconds after the start, and the later ones come 6 to 7.1
        // seconds apart.
        Assert.InRange(sung[0] - start, 4.99, 5.05);
        for (int i = 1; i < sung.Count; i++) Assert.InRange(sung[i] - sung[i - 1], 6, 7.1);
        Assert.True(sung.Count >= 3);
    }

    [Fact]
    public void Monster_WarnsThenComesForTheSubAndEndsTheGame()
    {
        Play();
        Assert.All(All<RockRandomizer>(), r =>
        {
            // Every rock must get one of three sprites and a polygon collider.
            Assert.Contains(r.GetComponent<SpriteRenderer>().sprite.name, new[] { "rock1", "rock2", "rock3" });
            Assert.NotNull(r.GetComponent<PolygonCollider2D>());
        });
        EnemySpawner spawner = UI.enemySpawner.GetComponent<EnemySpawner>();
        while (spawner.cthulhutimer > 21.01f) Frames(1);
        // The warning sound plays once the timer passes about 21 seconds: not before, and within
        // the next two frames.
        Assert.Equal(0, Played("CthuluClose"));
        Frames(2);
        Assert.Equal(1, Played("CthuluClose"));
        while (spawner.cthulhutimer > 0.01f) Frames(1);
        // The monster appears only on the frame after the timer runs out, at one of the
        // MonsterSpawns points, fully opaque.
        Assert.Empty(All<ChulhuController>());
        Frames(1);
        Assert.Equal(1, Played("Cthulu"));
        GameObject monster = All<ChulhuController>().Single().gameObject;
        Assert.Contains(spawner.transform.FindChild("MonsterSpawns").Cast<Transform>(), p => p.position.Equals(monster.transform.position));
        Assert.Equal(1, monster.GetComponent<SpriteRenderer>().color.a);

        float distance = Vector3.Distance(monster.transform.position, Player.transform.position);
        Frames(1);
        // The monster closes 0.05 per frame straight toward the sub.
        Assert.Equal(distance - 0.05, Vector3.Distance(monster.transform.position, Player.transform.position), 3);
        Frames(400);
        // Within 400 frames it reaches the sub and shows end screen 1, without a second monster or
        // a second spawn sound.
        Assert.True(UI.endscreen[1].activeInHierarchy);
        Assert.Equal(1, Played("TuluhuKills"));
        Assert.Single(All<ChulhuController>());
        Assert.Equal(1, Played("Cthulu"));
    }

    [Fact]
    public void Hud_KeysLightWhileHeldAndGaugesFollowTheirValues()
    {
        Play();
        Transform hud = UI.hud.transform;
        foreach ((KeyCode key, string image) in new[] { (KeyCode.W, "W"), (KeyCode.A, "A"), (KeyCode.S, "S"), (KeyCode.D, "D"), (KeyCode.LeftShift, "Shift"), (KeyCode.Space, "Space") })
        {
            // The image lights cyan only on a frame when its key is held, and turns white again on
            // the next frame.
            Frames(1, key);
            Assert.Equal(Color.cyan, hud.FindChild(image).GetComponent<Image>().color);
            Frames(1);
            Assert.Equal(Color.white, hud.FindChild(image).GetComponent<Image>().color);
        }

        Nuki.health = 40;
        Frames(70);
        // At 40 health the hull gauge reads 15, which is 75 − 1.5 × 40, the same mapping the
        // monster gauge below is checked against.
        Assert.Equal(15, Angle(UI.hullArrow), 0.01);
        Assert.Equal(75 - (Nuki.speed + 50), Angle(UI.speedArrow), 0.01);
        Assert.Equal(75 - 1.5 * UI.enemySpawner.GetComponent<EnemySpawner>().cthulhutimer, Angle(UI.cthuluArrow), 0.1);
        Assert.Equal(Nuki.torpedoCooldown, UI.torpedoCooldown.transform.localScale.x);
    }

    [Fact]
    public void Fade_RestartsOnTheRevealMarkerAndStopsAtZero()
    {
        Play();
        SpriteRenderer rock = FirstRock().GetComponent<SpriteRenderer>();
        MeshRenderer borders = Controller.borders;
        // Setting alpha to 2 makes the next frame restart the fade at 1. Fading 1/180 per frame
        // then gives 0.5 after 90 more frames.
        rock.color = new Color(1, 1, 1, 2);
        Frames(91);
        Assert.Equal(0.5, rock.color.a, 0.02);
        rock.color = new Color(1, 1, 1, 2);
        // The borders' material follows the same restart at 1.
        borders.material.color = new Color(1, 1, 1, 2);
        Frames(1);
        Assert.Equal(1, rock.color.a, 0.01);
        Assert.Equal(1, borders.material.color.a, 0.01);
        Frames(200);
        float stopped = rock.color.a;
        // The fade ends just at or below zero and then holds still.
        Assert.InRange(stopped, -0.01f, 0);
        Frames(60);
        Assert.Equal(stopped, rock.color.a);
    }

    [Fact]
    public void Roaming_ASingleMovePointKeepsItsTarget()
    {
        Play();
        GameObject whale = Enemy(EnemyController.EnemyType.whale);
        var holder = new GameObject("OnePoint");
        var point = new GameObject("Point");
        point.transform.position = new Vector3(5, 5);
        point.transform.SetParent(holder.transform);
        // Because the whale is deactivated first, the clone is created inactive, so its move-point
        // holder is replaced before its scripts start.
        whale.SetActive(false);
        GameObject lone = Object.Instantiate(whale);
        lone.GetComponent<EnemyController>().movepointsHolder = holder.transform;
        lone.SetActive(true);
        Frames(10);
        // The clone must sit exactly on the lone point after ten frames, and the console must hold
        // the expected text.
        Assert.Equal(0, Vector3.Distance(point.transform.position, lone.transform.position));
        Assert.Contains("vituiks män", output.ToString());
    }
}
