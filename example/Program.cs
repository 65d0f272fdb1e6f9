// Plays the engine's part for the game's scripts: builds the scene in code (placeholder values for
// the inspector fields, blank art with names), feeds the keys read from standard input and prints
// what a player would see; sounds are printed by the stand-in as they play.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    static readonly string[] sounds = { "Sonar", "Shot", "TorpedoLoad", "Hit", "WhaleHit", "ShipHit", "Exblosion", "TuluhuKills", "Cthulu", "CthuluClose" };

    public static void Main(string[] args)
    {
        // An optional first argument seeds UnityEngine.Random, so runs with the same seed and the
        // same input draw the same random numbers; a first argument that is not an integer makes
        // int.Parse throw before anything is built.
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        // LoadScene removes every existing object and runs BuildScene with Awake held back, then
        // wakes the active objects in the order they were made.
        SceneManager.Register(0, BuildScene);
        SceneManager.LoadScene(0);
        // This first report comes before any frame, so no script has been sent Start yet.
        Print();
        // Reading stops at end of input; each line is either one of four button names, matched
        // exactly, or a frame count followed by the keys to hold.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // RemoveEmptyEntries lets runs of spaces separate words; an empty line gives no words
            // and falls through to the not-understood branch.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            UIController ui = UIController.Instance;
            // The four button names must make up the whole line, with no extra spaces, to call the
            // UIController method of the same name.
            if (line == "StartGame") ui.StartGame();
            else if (line == "Credits") ui.Credits();
            else if (line == "loadMainMenu") ui.loadMainMenu();
            else if (line == "Restart") ui.Restart();
            else if (words.Length > 0 && int.TryParse(words[0], out int frames) && words.Skip(1).All(Enum.GetNames<KeyCode>().Contains))
            {
                // Every word after the count was checked above to be a KeyCode name, so Parse
                // cannot fail here; "Shift" is rejected because the key is named LeftShift.
                KeyCode[] keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
                // For example "30 W Space" holds W and Space for 30 frames, half a second at 1/60
                // s each; Frame copies the previous keys into Input.before, so GetKeyDown is true
                // only in the first of the 30 frames. A count of 0 or less runs no frame but still
                // prints.
                for (int i = 0; i < frames; i++) Engine.Frame(keys);
            }
            else
            {
                // continue skips the report, so a line that is not understood prints only this
                // message.
                Console.WriteLine($"not understood: '{line}' (N [W A S D LeftShift Space], StartGame, Credits, loadMainMenu or Restart)");
                continue;
            }
            Print();
        }
    }

    static void Print()
    {
        UIController ui = UIController.Instance;
        NukiPlayer player = ui.player.GetComponent<NukiPlayer>();
        // A panel is listed only if its whole parent chain is active, so an end screen shows only
        // while END is also active.
        var shown = new[] { ui.mainMenu, ui.credits, ui.hud, ui.END }.Concat(ui.endscreen).Where(g => g.activeInHierarchy);
        Console.WriteLine($"time {Time.time:0.00}s, shown: {string.Join(", ", shown.Select(g => g.name))}");
        // HUD images whose colour is exactly cyan are listed as lit keys by their object names;
        // Equals compares all four colour floats, alpha included.
        var lit = ui.hud.GetComponentsInChildren<Image>().Where(i => i.color.Equals(Color.cyan));
        Console.WriteLine($"  hull {player.health}, speed {player.speed}%, reload {player.torpedoCooldown:0.00}, monster in {ui.enemySpawner.GetComponent<EnemySpawner>().cthulhutimer:0.0}s;"
            + $" gauges: hull {Angle(ui.hullArrow)}, speed {Angle(ui.speedArrow)}, monster {Angle(ui.cthuluArrow)}; keys lit: {string.Join(" ", lit.Select(i => i.name))}");
        Console.WriteLine($"  sub at {At(ui.player)}, heading {Angle(ui.player)}");
        // Sprites with an x scale of zero or an alpha of zero are left out, so the radar wave,
        // built at scale zero, is not listed until its scale changes.
        foreach (SpriteRenderer r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.enabled && r.color.a > 0 && r.transform.localScale.x != 0))
            Console.WriteLine($"  {r.name} [{r.sprite?.name}] at {At(r.gameObject)}, scale {r.transform.localScale.x:0.##}, alpha {r.color.a:0.00}");
        // Borders is the only MeshRenderer this scene builds; it is listed while its material
        // alpha is above zero.
        foreach (MeshRenderer r in UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Where(r => r.enabled && r.material.color.a > 0))
            Console.WriteLine($"  {r.name} [mesh] at {At(r.gameObject)}, alpha {r.material.color.a:0.00}");
    }

    /// <summary>
    /// World position, with any parent's offset and turn applied, to one decimal.
    /// </summary>
    static string At(GameObject g) => $"({g.transform.position.x:0.0}, {g.transform.position.y:0.0})";
    /// <summary>
    /// The z angle comes from eulerAngles, which this engine gives from -180 to 180.
    /// </summary>
    static string Angle(GameObject g) => $"{g.transform.rotation.eulerAngles.z:0.#}";

    // Scene 0: what the scripts look up or are handed, with placeholder values for their fields.
    public static void BuildScene()
    {
        // BuildScene runs while Engine.loading is set, so adding components sends no Awake; the
        // scripts are woken only after everything below exists.
        GameObject audio = Make("Audio"), clips = Make("Sounds", audio);
        foreach (string sound in sounds) Make(sound, clips).AddComponent<AudioSource>().clip = new AudioClip { name = sound, length = 1 };
        audio.AddComponent<AudioManager>();

        GameObject canvas = Make("Canvas"), hud = Make("HUD", canvas);
        // The HUD images are named after keys, and Print uses those names; Shift and Space here
        // are image names, not input words.
        foreach (string key in new[] { "W", "A", "S", "D", "Shift", "Space" }) Make(key, hud).AddComponent<Image>();
        UIController ui = canvas.AddComponent<UIController>();
        ui.hud = hud;
        ui.hullArrow = Make("HullArrow", hud);
        ui.speedArrow = Make("SpeedArrow", hud);
        ui.cthuluArrow = Make("MonsterArrow", hud);
        ui.torpedoCooldown = Make("TorpedoReload", hud);
        ui.mainMenu = Make("MainMenu", canvas);
        ui.credits = Make("Credits", canvas);
        ui.END = Make("END", canvas);
        // ui.endscreen keeps this order, index 0 to 2, and each end screen sits under END.
        ui.endscreen = new[] { "EndScreen0Death", "EndScreen1Monster", "EndScreen2ShipSunk" }.Select(name => Make(name, ui.END)).ToArray();
        // Only the main menu and the parts outside the canvas stay on; the HUD, credits, END and
        // the three end screens start hidden.
        foreach (GameObject g in ui.endscreen.Append(hud).Append(ui.credits).Append(ui.END)) g.SetActive(false);

        // The sub starts in the south of the play area, its nose to the north.
        GameObject player = ui.player = Make("Player", null, 0, -40, "Player");
        // The sub's own sprite is disabled, so Print never lists it; the sub's place is printed on
        // its own line instead.
        Art(player, "sub").enabled = false;
        player.AddComponent<Rigidbody2D>();
        CircleCollider2D sonar = player.AddComponent<CircleCollider2D>();
        sonar.isTrigger = true;
        // A circle collider's reach is its radius times the larger scale, so with scale 1 this
        // trigger touches nothing unless its radius is raised.
        sonar.radius = 0.0001f;
        // In this engine a PolygonCollider2D is a circle of radius 0.5, which gives the sub a
        // solid, non-trigger collider.
        player.AddComponent<PolygonCollider2D>();
        NukiPlayer nukiPlayer = player.AddComponent<NukiPlayer>();
        NukiPlayerController controller = player.AddComponent<NukiPlayerController>();
        controller.player = nukiPlayer;
        controller.speed = 5;
        controller.torque = 2;
        controller.maxSpeedForward = 3;
        controller.maxSpeedBackward = 1.5f;
        controller.fireRate = 1;
        controller.sonarRadius = 20;
        controller.sonarRadiusIncrement = 0.5f;
        controller.sonarRate = 1;
        controller.radarWaveSpeed = 0.15f;
        controller.unidentifyDistance = 8;
        controller.unidentifiedSprite = new Sprite { name = "unidentified" };
        // Make takes world coordinates, so the spawn point sits 1.5 units north of the sub, and
        // SetParent keeps it there, after which it moves with the sub.
        controller.spawnPoint = Make("SpawnPoint", player, 0, -38.5f).transform;
        // RadarWave is made at the sub's position and parented to it, so it stays centred on the
        // sub.
        controller.radarWave = Art(Make("RadarWave", player, 0, -40), "ring");
        controller.radarWave.transform.localScale = Vector3.zero;
        // RespawnPoint has no parent, so it stays at the starting place while the sub moves.
        controller.respawnPoint = Make("RespawnPoint", null, 0, -40).transform;

        GameObject game = ui.game = Make("Game");
        GameObject borders = Make("Borders", game);
        controller.borders = borders.AddComponent<MeshRenderer>();
        borders.AddComponent<LevelController>().timeOnSonar = 3;
        // Four walls, circles of radius 1000, close a square from -50 to 50 around the rocks.
        foreach ((float x, float y) in new[] { (1050f, 0f), (-1050f, 0f), (0f, 1050f), (0f, -1050f) })
            Make("Edge", borders, x, y, "Edges").AddComponent<PolygonCollider2D>().transform.localScale = Vector3.one * 2000;

        GameObject spawnerObject = ui.enemySpawner = Make("EnemySpawner", game);
        EnemySpawner spawner = spawnerObject.AddComponent<EnemySpawner>();
        spawner.whaleCount = 2;
        spawner.rockCount = 15;
        spawner.cthulhutimer = 30;
        // Movepoints and followerEnemySpawns are private fields, filled through Inspector; each
        // holder Transform has one child per point, at the world positions given.
        Inspector(spawner, "Movepoints", Points("MovePoints", spawnerObject, (-20, -15), (20, -15), (20, 20), (-20, 20)));
        Inspector(spawner, "followerEnemySpawns", Points("MonsterSpawns", spawnerObject, (-15, -35), (15, -35), (0, -20)));

        // The mine is a scene object under Game, 10 units north of the sub's start, not a prefab.
        GameObject mine = Make("Mine", game, 0, -30, "Object");
        Thing(mine, "mine", 20, true).AddComponent<NukiMine>();

        // Prefabs are kept under an inactive holder.
        GameObject prefabs = Make("Prefabs");
        // Everything under this inactive holder is inactive in the hierarchy, so it gets no
        // messages or physics and FindObjectsOfType skips it. A copy made by Instantiate with no
        // parent keeps only its own active flag, so it can come out active.
        prefabs.SetActive(false);
        GameObject torpedo = controller.torpedo = Make("Torpedo", prefabs, 0, 0, "Torpedo");
        Art(torpedo, "torpedo");
        torpedo.AddComponent<Rigidbody2D>();
        torpedo.AddComponent<CircleCollider2D>().isTrigger = true;
        NukiTorpedo nukiTorpedo = torpedo.AddComponent<NukiTorpedo>();
        nukiTorpedo.speed = 8;
        nukiTorpedo.timeToLive = 3;

        GameObject whale = Make("Whale", prefabs, 0, 0, "Whale");
        Enemy(Thing(whale, "whale", 0, false), EnemyController.EnemyType.whale);
        GameObject ship = Make("Ship", prefabs, 0, 0, "Enemy");
        ship.AddComponent<AudioSource>();
        EnemyController shipController = Enemy(Thing(ship, "ship", 0, true), EnemyController.EnemyType.ship);
        shipController.crewSounds = new[] { new AudioClip { name = "CrewShout", length = 1 }, new AudioClip { name = "CrewSong", length = 2 } };
        shipController.audioLoopDelay = 5;

        GameObject rock = Make("Rock", prefabs, 0, 0, "Object");
        rock.transform.localScale = new Vector3(2, 2, 1);
        // Thing adds no collider to the rock, and RockRandomizer's private rocks field gets three
        // sprites that carry only names.
        Inspector(Thing(rock, "rock", 20, true, collider: false).AddComponent<RockRandomizer>(), "rocks", new[] { "rock1", "rock2", "rock3" }.Select(name => new Sprite { name = name }).ToArray());

        GameObject monster = Make("Monster", prefabs, 0, 0, "Tuluhu");
        monster.transform.localScale = new Vector3(2, 2, 1);
        Thing(monster, "monster", 0, false).AddComponent<ChulhuController>().moveSpeed = 0.05f;
        // Whale, ship and rock also clear their own flag, so their copies start inactive, while
        // torpedo and monster copies start active; Game, with its borders, spawner and mine, stays
        // hidden.
        foreach (GameObject g in new[] { game, whale, ship, rock }) g.SetActive(false);
        Inspector(spawner, "whale", whale);
        Inspector(spawner, "enemy", ship);
        Inspector(spawner, "rock", rock);
        Inspector(spawner, "followerEnemy", monster);
    }

    // A new object at a world position, under parent if one is given.
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, string tag = "Untagged")
    {
        // With a parent given, SetParent keeps the world position, so x and y are always world
        // coordinates.
        var g = new GameObject(name) { tag = tag };
        g.transform.position = new Vector3(x, y);
        if (parent != null) g.transform.SetParent(parent.transform);
        return g;
    }

    static SpriteRenderer Art(GameObject g, string sprite)
    {
        SpriteRenderer renderer = g.AddComponent<SpriteRenderer>();
        // Each sprite is a new blank Sprite that carries only the name Print shows.
        renderer.sprite = new Sprite { name = sprite };
        return renderer;
    }

    // A thing found by sonar: art, a body, a collider (unless it adds its own) and its NukiObject.
    static GameObject Thing(GameObject g, string sprite, int damageOnHit, bool isDestroyable, bool collider = true)
    {
        Art(g, sprite);
        g.AddComponent<Rigidbody2D>();
        if (collider) g.AddComponent<CircleCollider2D>();
        NukiObject thing = g.AddComponent<NukiObject>();
        // Every thing built here stays on sonar for 3.
        thing.timeOnSonar = 3;
        thing.damageOnHit = damageOnHit;
        thing.isDestroyable = isDestroyable;
        return g;
    }

    static EnemyController Enemy(GameObject g, EnemyController.EnemyType type)
    {
        EnemyController enemy = g.AddComponent<EnemyController>();
        enemy.type = type;
        // Ship and whale get the same speeds and ranges; only the type differs.
        enemy.speed = 0.05f;
        enemy.escapeSpeed = 0.1f;
        enemy.escapeLeght = 10;
        enemy.aggroRange = 15;
        return enemy;
    }

    static Transform Points(string name, GameObject parent, params (float x, float y)[] points)
    {
        GameObject holder = Make(name, parent);
        // Each point object is named after its holder with "Point" added.
        foreach ((float x, float y) in points) Make(name + "Point", holder, x, y);
        return holder.transform;
    }

    // What the inspector does for a field that the script keeps private.
    static void Inspector(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
}
