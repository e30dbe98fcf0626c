/*
 * Builds a small three-lane level out of plain objects, runs it frame by frame and drives it from
 * console lines. Level.Start registers both scene names with the same Build, asks for the first
 * scene and runs one frame, so the level is built at the end of that frame and its scripts first
 * start in the next. Program.Main then reads lines of the form H V N [jump] [run], bonus or quit.
 * A movement line holds those axes for N frames through Level.Play, and after each handled line
 * Report prints the scene, timer, characters, pads, door, camera and crate.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;

/// <summary>
/// Does the host's part: builds the level from the scripts, as a scene would hold it, and plays it.
/// Three lanes run along x: the middle one holds the start, a pad, a switch, the door and the kill
/// laser; the north one a pad, the other switch and the turret's line of fire; the south one a pad
/// and the freeze laser. Each lane ends in an edge.
/// </summary>
public static class Level {
    /// <summary>
    /// The position of a name here is the scene index the host keeps, so Report can name the loaded
    /// scene from Application.loadedLevel; both names build the same level.
    /// </summary>
    public static readonly string[] scenes = { "Level", "Bonus" };

    public static void Start()
    {
        // Clears the scene, registered scenes, coroutines, input, frame count and clock, so Start
        // can run again from a fresh host.
        Host.Reset();
        foreach (string name in scenes) Host.AddScene(name, Build);
        // Only marks scene 0 as pending; the frame below finds no scripts to run, then calls Build
        // at its end, so the first Report shows the level before any script has started.
        SceneManager.LoadScene(scenes[0]);
        Host.Frame();
    }

    public static void Build()
    {
        // Host.Prefab takes this character out of the scene, so it is never started, updated or
        // found and serves as the area's spawn template; the character placed further down is the
        // one in the scene from the start.
        GameObject character = Host.Prefab(Character(Vector3.zero));

        var controller = new GameObject("GameController") { tag = "GameController" };
        var area = controller.AddComponent<AreaController>();
        area.playerPrefab = character;
        area.playerSpawnFx = Effect("SpawnFx");
        area.deathRestartTime = 2;
        area.freezeRestartTime = 3;
        var audio = controller.AddComponent<AudioController>();
        audio.poolSizePerSound = 2;
        audio.clipInfoList = Enum.GetValues<AudioController.Sound>().Select(s => new AudioController.AudioClipInfo {
            sound = s, clip = new AudioClip { name = s.ToString().ToLower() }, volume = 0.8f, pitchWobbleAmount = 0.1f, reverbMix = 0.5f,
        }).ToArray();

        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var follower = camera.AddComponent<CameraFollower>();
        follower.tilt = 50;
        follower.distance = 12;
        follower.smoothness = 0.3f;
        // Euler(50, 0, 0) turns forward to about (0, -0.77, 0.64), so 12 units back along it puts
        // the camera near (0, 9.19, -7.71), looking down at the origin where the character starts.
        camera.transform.rotation = Quaternion.Euler(follower.tilt, 0, 0);
        camera.transform.position = camera.transform.forward * -follower.distance;

        var score = new GameObject("ScoreKeeper") { tag = "ScoreKeeper" };
        var keeper = score.AddComponent<ScoreKeeper>();
        keeper.timeText = Child<Text>(score, "TimeText");
        keeper.multiText = Child<Text>(score, "MultiText");
        keeper.endPanel = Child(score, "EndPanel");
        // Children added later join this panel's hierarchy, so while it is inactive the end text
        // and bonus button are inactive too.
        keeper.endPanel.SetActive(false);
        keeper.endText = Child<Text>(keeper.endPanel, "EndText");
        keeper.bonusButton = Child<Button>(keeper.endPanel, "BonusButton");
        keeper.bonusButton.gameObject.SetActive(false);

        // Lanes sit at z 4, 0 and -4, each 2 wide in z, leaving 2-unit gaps between them; the
        // south lane has only the pad hole at x 2, the others a switch hole at x 6 as well.
        Lane(4, 2, 6);
        Lane(0, 2, 6);
        Lane(-4, 2);
        Character(Vector3.zero);
        foreach (float z in new[] { 0, 4, -4 }) {
            // One pad fills the x 2 hole in each lane, built in the order middle, north, south,
            // which is the order Report lists them in.
            GameObject pad = Pressable("Pad", new Vector3(2, 0, z));
            pad.AddComponent<PlayerPad>().meshRenderer = pad.GetComponent<MeshRenderer>();
        }

        // The door spans y 0 to 2 and z -1 to 1 at x 10, so it closes the middle lane between the
        // switch hole at x 6 and the lane's end at 14.
        GameObject doorBox = Box("Door", new Vector3(10, 1, 0), new Vector3(0.5f, 2, 2));
        doorBox.GetComponent<MeshRenderer>().materials = new[] { new Material { name = "Door" }, new Material { name = "Roof" } };
        var door = doorBox.AddComponent<Door>();
        door.dissolveMat = new Material { name = "DoorDissolve" };
        door.roofDissolveMat = new Material { name = "RoofDissolve" };
        foreach (float z in new[] { 0, 4 }) {
            // The switches fill the x 6 holes of the middle and north lanes, and both point at the
            // same door.
            GameObject button = Pressable("Switch", new Vector3(6, 0, z));
            var doorSwitch = button.AddComponent<DoorSwitch>();
            doorSwitch.meshRenderer = button.GetComponent<MeshRenderer>();
            doorSwitch.pressable = button.GetComponent<Pressable>();
            doorSwitch.door = door;
        }

        var turret = new GameObject("Turret");
        turret.transform.position = new Vector3(12.5f, 1, 8);
        // Turned 180 degrees about y, the turret faces -z: from north of the north lane toward the
        // middle lane along x 12.5.
        turret.transform.rotation = Quaternion.Euler(0, 180, 0);
        turret.AddComponent<AudioSource>().clip = new AudioClip { name = "shot" };
        var gun = turret.AddComponent<TurretBehavior>();
        gun.fireSpeed = 0.5f;
        gun.firingPoint = new GameObject("FiringPoint").transform;
        gun.firingPoint.parent = turret.transform;
        // Positions are world positions in this host, so setting this after parenting leaves the
        // firing point at z 7, one unit in front of the turret.
        gun.firingPoint.position = new Vector3(12.5f, 1, 7);
        // The bullet is a prefab taken out of the scene, so only copies made from it are updated
        // or collide.
        gun.bulletPrefab = Host.Prefab(new GameObject("Bullet") { layer = Util.WEAPON_LAYER });
        var bullet = gun.bulletPrefab.AddComponent<BulletBehavior>();
        bullet.speed = 5;
        bullet.deathFx = Effect("ImpactFx");
        gun.bulletPrefab.AddComponent<Lifetime>().lifetime = 5;
        var bulletBox = gun.bulletPrefab.AddComponent<Collider>();
        bulletBox.size = new Vector3(0.2f, 0.2f, 0.2f);
        bulletBox.isTrigger = true;
        // The wall spans z 1.75 to 2.25 at x 12.5, between the north lane (z 3 to 5) and the
        // middle lane (z -1 to 1), across the turret's line.
        GameObject wall = Box("Wall", new Vector3(12.5f, 1, 2), new Vector3(1, 2, 0.5f));
        var scroll = wall.AddComponent<TextureScroll>();
        scroll.meshRenderer = wall.GetComponent<MeshRenderer>();
        scroll.speed = new Vector2(0, 0.5f);

        // With no turn the freeze laser faces +z from z -7, south of the south lane (z -5 to -3),
        // at x 4, past that lane's pad hole.
        Laser(LaserBehavior.LaserType.FREEZE, new Vector3(4, 1, -7), 0);
        // Turned 180 degrees, the kill laser faces -z from just north of the middle lane at x
        // 11.5, past the door.
        Laser(LaserBehavior.LaserType.KILL, new Vector3(11.5f, 1, 1.5f), 180);
        // The crate rests on the middle lane, whose top is at y 0, behind the start; Report reads
        // the first Rigidbody it finds as the crate's.
        Box("Crate", new Vector3(-2, 0.5f, 0), new Vector3(1, 1, 1)).AddComponent<Rigidbody>();
    }

    public static GameObject Character(Vector3 position)
    {
        var go = new GameObject("Character") { tag = Util.PLAYER_TAG, layer = Util.PLAYER_LAYER };
        go.transform.position = position;
        var body = go.AddComponent<CharacterController>();
        body.height = 1.8f;
        body.radius = 0.4f;
        var player = go.AddComponent<Player>();
        player.deathFx = Effect("DeathFx");
        player.frozenMaterial = new Material { name = "Frozen" };
        player.deadMaterial = new Material { name = "Dead" };
        player.mainModelRenderer = go.AddComponent<SkinnedMeshRenderer>();
        player.mainModelRenderer.material = new Material { name = "Character" };
        go.AddComponent<Animator>();
        var move = go.AddComponent<PlayerMoveController>();
        move.characterController = body;
        move.player = player;
        move.alwaysRun = false;
        move.jumpSpeed = 5;
        return go;
    }

    public static GameObject Box(string name, Vector3 center, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.position = center;
        go.AddComponent<Collider>().size = size;
        go.AddComponent<MeshRenderer>().material = new Material { name = name };
        return go;
    }

    // A lane two wide along x, from -3 to the edge at 14, with a hole for a pad or switch at each x.
    static void Lane(float z, params float[] holes)
    {
        float from = -3;
        foreach (float x in holes.Append(14.75f)) {
            // Each piece runs from `from` to 0.75 short of the next hole, and the next piece
            // starts 0.75 past it, leaving a 1.5 gap. For Lane(4, 2, 6) the pieces span x -3 to
            // 1.25, 2.75 to 5.25 and 6.75 to 14; a centre at y -0.5 with height 1 puts every top
            // at y 0.
            Box("Floor", new Vector3((from + x - 0.75f) / 2, -0.5f, z), new Vector3(x - 0.75f - from, 1, 2));
            from = x + 0.75f;
        }
    }

    // A flat plate, so that it is flush with the floor and a character spawned on it stands on it.
    static GameObject Pressable(string name, Vector3 position)
    {
        // The plate is 1.5 wide in x, the width of the gap Lane leaves, and has height 0 at y 0.
        GameObject go = Box(name, position, new Vector3(1.5f, 0, 2));
        var pressable = go.AddComponent<Pressable>();
        pressable.meshRenderer = go.GetComponent<MeshRenderer>();
        pressable.inactiveMaterial = new Material { name = "Inactive" };
        return go;
    }

    static void Laser(LaserBehavior.LaserType type, Vector3 position, float turn)
    {
        // The enum value names the object, for example "FREEZE laser".
        var go = new GameObject(type + " laser");
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0, turn, 0);
        go.AddComponent<LineRenderer>();
        var laser = go.AddComponent<LaserBehavior>();
        laser.type = type;
        laser.maxDist = 5;
    }

    static GameObject Effect(string name)
    {
        // Effects are prefabs out of the scene; each copy removes itself after one second through
        // Lifetime.
        var go = Host.Prefab(new GameObject(name));
        go.AddComponent<Lifetime>().lifetime = 1;
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static T Child<T>(GameObject parent, string name) where T : Component, new() => Child(parent, name).AddComponent<T>();

    // Holds the axes for the frames given, with jump pressed in the first of them and run held, then
    // lets go.
    public static void Play(float h, float v, int frames, bool jump = false, bool run = false)
    {
        CrossPlatformInputManager.SetAxis("Horizontal", h);
        CrossPlatformInputManager.SetAxis("Vertical", v);
        // SetButtonDown marks Jump for the next frame number, so GetButtonDown reports it only in
        // the first frame of the loop below.
        if (jump) CrossPlatformInputManager.SetButtonDown("Jump");
        // Run stays held through every frame and past the end of this call, until a later Play
        // without run releases it.
        if (run) CrossPlatformInputManager.SetButtonDown("Run"); else CrossPlatformInputManager.SetButtonUp("Run");
        // Stops early once quitting is set, for example by a script calling Application.Quit.
        for (int i = 0; i < frames && !Host.quitting; i++) Host.Frame();
        CrossPlatformInputManager.SetAxis("Horizontal", 0);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        CrossPlatformInputManager.SetButtonUp("Jump");
    }
}

public static class Program {
    public static void Main()
    {
        Level.Start();
        Report();
        string line;
        while (!Host.quitting && (line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Looked up again for every line, because a scene load rebuilds the level and the
            // keeper found before it may no longer be in the scene.
            ScoreKeeper keeper = Util.GetScoreKeeper();
            try {
                // An empty line skips Report, as does a usage message.
                if (words.Length == 0) continue;
                if (words[0] == "quit") {
                    keeper.PressQuit();
                    break;
                }
                if (words[0] == "bonus") {
                    keeper.PressBonus();
                    // One frame lets the host act on what PressBonus set, such as a pending scene
                    // load, before Report reads the scene.
                    Host.Frame();
                } else {
                    // Fewer than three words throw IndexOutOfRangeException and a word that is not
                    // a number throws FormatException, and both give the usage line below. For
                    // example, "1 0 30 run" pushes toward +x for 30 frames with run held.
                    float h = float.Parse(words[0], CultureInfo.InvariantCulture), v = float.Parse(words[1], CultureInfo.InvariantCulture);
                    Level.Play(h, v, int.Parse(words[2]), words.Contains("jump"), words.Contains("run"));
                }
            } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
                Console.WriteLine("Type H V N [jump] [run], bonus or quit.");
                continue;
            }
            Report();
        }
    }

    static void Report()
    {
        ScoreKeeper keeper = Util.GetScoreKeeper();
        // The timer text is empty until the score keeper's scripts have written to it.
        Console.WriteLine($"scene {Level.scenes[Application.loadedLevel]}, time {keeper.timeText.text}");
        // Only active characters in the scene are listed, so the spawn template never appears.
        foreach (Player p in Object.FindObjectsOfType(typeof(Player))) {
            Console.WriteLine($"  character at {p.transform.position}{(p.IsDead() ? " dead" : p.IsFrozen() ? " frozen" : "")}");
        }
        var pads = Object.FindObjectsOfType(typeof(PlayerPad)).Cast<PlayerPad>().ToArray();
        Console.WriteLine("  pads armed: " + string.Join(" ", pads.Select(p => p.GetComponent<Pressable>().GetArmed() ? "yes" : "no")));
        // Reads "gone" once no active Door is found, whether it was destroyed or deactivated.
        Console.WriteLine("  door: " + (Object.FindObjectsOfType(typeof(Door)).Length > 0 ? "there" : "gone"));
        Console.WriteLine("  camera at " + Camera.main.transform.position);
        Console.WriteLine("  crate velocity " + ((Rigidbody)Object.FindObjectsOfType(typeof(Rigidbody))[0]).velocity);
        // The end text is printed only while the end panel and its parents are active.
        if (keeper.endPanel.activeInHierarchy) Console.WriteLine(keeper.endText.text);
    }
}
