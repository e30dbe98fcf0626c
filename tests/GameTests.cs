/*
 * Plays the game's scripts inside the stub engine and checks what they leave behind: characters,
 * pads, effects, sounds and panel text. Each test rebuilds the scene with Level.Start, Host.Reset
 * or SpawnTwo. It then advances the scene with Level.Play, which takes two input axis values and a
 * frame count, or with Frames, which plays frames with no input. Objects are looked up again with
 * FindObjectsOfType after each step, and sounds are checked by capturing what the scripts print to
 * the console. A held reference tests false once its object is destroyed, so Assert.False on it
 * means the object is gone.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's level, or a few of its parts, through the scripts.
public class GameTests {
    static T[] All<T>() => Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    static GameObject[] Named(string name) => All<GameObject>().Where(g => g.name == name).ToArray();
    /// <summary>
    /// Gives one flag per pad, in the order FindObjectsOfType returns them. The tests index pads
    /// and characters by that order, so they rely on it staying the same between calls.
    /// </summary>
    static bool[] Armed() => All<PlayerPad>().Select(p => p.GetComponent<Pressable>().GetArmed()).ToArray();

    /// <summary>
    /// Plays n frames with both input axes at zero.
    /// </summary>
    static void Frames(int n) => Level.Play(0, 0, n);

    // What the scripts print while the action runs.
    static string Printed(Action action)
    {
        var writer = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(writer);
        try {
            action();
        } finally {
            Console.SetOut(console);
        }
        return writer.ToString();
    }

    static Player[] SpawnTwo()
    {
        Level.Start();
        // Holding +x for 24 frames steps the first character onto an armed pad, and with all three
        // pads armed two more characters appear, so the caller gets three.
        Level.Play(1, 0, 24);
        return All<Player>();
    }

    [Fact]
    public void SteppingOntoAnArmedPadSpawnsOnTheOtherArmedPadsAndDisarmsAll()
    {
        Level.Start();
        Frames(1);
        // Disarming the third pad leaves only one other armed pad, so the step brings one new
        // character, two in all, and the spawn effect appears at that pad, (2, 0, 4).
        All<PlayerPad>()[2].GetComponent<Pressable>().SetArmed(false);
        Level.Play(1, 0, 24);
        Assert.Equal(2, All<Player>().Length);
        Assert.Equal(new Vector3(2, 0, 4), Named("SpawnFx").Single().transform.position);
        Assert.Equal(new[] { false, false, false }, Armed());
    }

    [Fact]
    public void FallingKillsTheCharacterAndTellsItsListenersButATransportTellsNone()
    {
        Player[] players = SpawnTwo();
        Player fallen = players[2];
        // Placed below the level, the character dies within a single frame.
        fallen.transform.position = new Vector3(2, -5, -4);
        Frames(1);
        Assert.True(fallen.IsDead());
        Assert.Equal("Dead", fallen.mainModelRenderer.material.name);
        Assert.False(fallen.GetComponent<CharacterController>().enabled);
        Assert.Equal(0, fallen.GetComponent<Animator>().speed);
        Assert.Single(Named("DeathFx"));
        // Three pads and two left: the first two are armed again.
        Assert.Equal(new[] { true, true, false }, Armed());
        Frames(60);
        Util.GetScoreKeeper().EndGame();
        Assert.Contains("Deaths: 1\r\n", Util.GetScoreKeeper().endText.text);
        Assert.Contains(fallen, All<Player>());
        // The body is still there 60 frames after the death and gone after 62 more, so its removal
        // falls between those counts.
        Frames(62);
        Assert.DoesNotContain(fallen, All<Player>());
        // OnTransported is called directly on a living character. It plays the transport sound and
        // removes that character, yet the pads keep the state the death left, so a transport
        // re-arms nothing.
        Assert.Contains("[sound] transport", Printed(players[0].OnTransported));
        Assert.Equal(new[] { players[1] }, All<Player>());
        Assert.Equal(new[] { true, true, false }, Armed());
    }

    [Fact]
    public void ADeathThatLeavesOnlyFrozenOnesRestartsTheSceneAfterItsDelayWhileTheTimeRunsOn()
    {
        Player[] players = SpawnTwo();
        ScoreKeeper keeper = Util.GetScoreKeeper();
        // Killing two and freezing one leaves only a frozen character, and all three pads are
        // armed again.
        players[0].OnLaserHit(LaserBehavior.LaserType.KILL);
        players[1].OnLaserHit(LaserBehavior.LaserType.FREEZE);
        players[2].OnLaserHit(LaserBehavior.LaserType.KILL);
        Assert.Equal(new[] { true, true, true }, Armed());
        AreaController area = All<AreaController>().Single();
        // The area is torn down between 118 and 122 frames after the deaths, and the reload puts a
        // single character at the origin.
        Frames(118);
        Assert.True(area);
        Frames(4);
        Assert.False(area);
        Assert.Equal(new Vector3(0, 0, 0), All<Player>().Single().transform.position);
        Frames(2);
        // The score keeper survives the reload as the same single instance. Its time text trails
        // Time.time by exactly two frames at 60 a second, so the restart did not reset the clock.
        Assert.Same(keeper, Util.GetScoreKeeper());
        Assert.Single(All<ScoreKeeper>());
        Assert.Equal((Time.time - 2 / 60f).ToString("F2"), keeper.timeText.text);
    }

    [Fact]
    public void AllThatAreLeftFrozenRestartsAndAFreezeCountsOnce()
    {
        Player[] players = SpawnTwo();
        AreaController area = All<AreaController>().Single();
        players[0].OnLaserHit(LaserBehavior.LaserType.KILL);
        players[1].OnLaserHit(LaserBehavior.LaserType.FREEZE);
        // A second freeze on the same character changes nothing, so 200 frames later the one
        // character still standing holds the restart off.
        players[1].OnLaserHit(LaserBehavior.LaserType.FREEZE);
        Frames(200);
        Assert.True(area);
        // Once the last standing character is frozen, the restart follows between 178 and 182
        // frames later.
        players[2].OnLaserHit(LaserBehavior.LaserType.FREEZE);
        Assert.Equal("Frozen", players[2].mainModelRenderer.material.name);
        Frames(178);
        Assert.True(area);
        Frames(4);
        Assert.False(area);
    }

    [Fact]
    public void PlaySoundPlaysTheSourcesOfASoundInTurn()
    {
        Host.Reset();
        var audio = new GameObject("Audio").AddComponent<AudioController>();
        audio.poolSizePerSound = 2;
        audio.clipInfoList = new[] {
            new AudioController.AudioClipInfo { sound = AudioController.Sound.DIE, clip = new AudioClip { name = "die" }, volume = 0.5f, pitchWobbleAmount = 0.2f, reverbMix = 0.3f, poolSizeOverride = 3 },
            new AudioController.AudioClipInfo { sound = AudioController.Sound.DOOR, clip = new AudioClip { name = "door" }, volume = 0.7f },
        };
        // The sources are built on the first frame, so a sound played before it only prints a
        // warning.
        Assert.Contains("before initialized", Printed(() => audio.PlaySound(AudioController.Sound.DIE)));
        Frames(1);
        // Door gets poolSizePerSound sources and die gets its override of three, with door's
        // sources first.
        Assert.Equal(new[] { "door", "door", "die", "die", "die" }, audio.GetComponents<AudioSource>().Select(s => s.clip.name));
        AudioSource[] sources = audio.GetComponents<AudioSource>().Skip(2).ToArray();
        // Two plays use the first two die sources and set their volume to 0.5, while the third
        // source keeps its default of 1. The third play then takes that third source.
        audio.PlaySound(AudioController.Sound.DIE);
        audio.PlaySound(AudioController.Sound.DIE);
        Assert.Equal(new[] { 0.5f, 0.5f, 1 }, sources.Select(s => s.volume));
        string printed = Printed(() => audio.PlaySound(AudioController.Sound.DIE));
        Assert.StartsWith("[sound] die volume 0.50", printed);
        // A wobble of 0.2 keeps each pitch within 1 ± 0.2. Door has no wobble, so its pitch prints
        // as 1.00.
        Assert.All(sources, s => Assert.InRange(s.pitch, 0.8f, 1.2f));
        Assert.Contains(sources, s => s.pitch != 1);
        Assert.All(sources, s => Assert.Equal(0.3f, s.reverbZoneMix));
        Assert.Contains("door volume 0.70 pitch 1.00", Printed(() => audio.PlaySound(AudioController.Sound.DOOR)));
        // FOOTSTEP has no entry in clipInfoList, so playing it only prints a message.
        Assert.Contains("No clip information for FOOTSTEP", Printed(() => audio.PlaySound(AudioController.Sound.FOOTSTEP)));
    }

    [Fact]
    public void ABulletPassesCharactersAndDiesAtTheWallWhileItsTriggerKills()
    {
        Level.Start();
        // The target stands in the turret's line of fire, which starts at (12.5, 1, 7) and runs
        // along -z.
        Player target = Level.Character(new Vector3(12.5f, 0, 4)).GetComponent<Player>();
        Frames(1);
        GameObject bullet = Named("Bullet").Single();
        string printed = Printed(() => Frames(36));
        Assert.True(target.IsDead());
        // After 36 frames the target is dead but the bullet is still flying near it, so it passed
        // through the character rather than stopping there.
        Assert.InRange(bullet.transform.position.z, 2.4f, 4.4f);
        printed += Printed(() => Frames(24));
        Assert.False(bullet);
        // The impact effect lands where the bullet met the wall, between z 2.25 and 2.4.
        Assert.InRange(Named("ImpactFx").Single().transform.position.z, 2.25f, 2.4f);
        Assert.Contains("[sound] impact", printed);

        // A faster bullet whose step ends inside the wall still dies there.
        Level.Start();
        // Setting the prefab's speed affects the bullets fired after the change. At 12 units a
        // second and 60 frames a second a step covers 0.2, enough to end inside the wall, and the
        // impact is still reported there.
        All<TurretBehavior>().Single().bulletPrefab.GetComponent<BulletBehavior>().speed = 12;
        Frames(30);
        Assert.InRange(Named("ImpactFx").Single().transform.position.z, 1.75f, 2.25f);
    }

    [Fact]
    public void TheTurretFiresFromItsFiringPointAndPausesForItsInterval()
    {
        Level.Start();
        All<TurretBehavior>().Single().firingInterval = 1;
        // Split yields one more piece than there are matches, so subtracting one counts the shot
        // sounds printed in those frames.
        int Shots(int frames) => Printed(() => Frames(frames)).Split("[sound] shot").Length - 1;
        Assert.Equal(1, Shots(1));
        GameObject bullet = Named("Bullet").Single();
        Assert.Equal(new Vector3(12.5f, 1, 7), bullet.transform.position);
        Assert.True(Vector3.Dot(bullet.transform.forward, new Vector3(0, 0, -1)) > 0.99f);
        // With an interval of 1 the turret fires in the first frame and once more within the next
        // 59. It stays silent for the following 60 frames and fires twice in the 60 after that.
        Assert.Equal(1, Shots(59));
        Assert.Equal(0, Shots(60));
        Assert.Equal(2, Shots(60));
    }

    [Fact]
    public void TheCameraFollowsTheCentreAndBacksOffAsTheCharactersSpread()
    {
        Player[] players = SpawnTwo();
        CameraFollower follower = All<CameraFollower>().Single();
        Vector3 Target()
        {
            var bounds = new Bounds(players[0].transform.position, Vector3.zero);
            foreach (Player p in players) bounds.Encapsulate(p.transform.position);
            Vector3 center = players.Aggregate(Vector3.zero, (c, p) => c + p.transform.position) / 3;
            // The expected spot is the characters' average position, backed along the camera's
            // forward by distance plus their bounding-box diagonal over spreadZoom. For example, a
            // 3 by 4 spread with spreadZoom 2 adds 2.5.
            return center - follower.transform.forward * (follower.distance + bounds.size.magnitude / follower.spreadZoom);
        }
        Frames(180);
        // After 180 frames the camera is within 0.05 of the target, while Sync after a jump puts
        // it there at once.
        Assert.InRange((follower.transform.position - Target()).magnitude, 0, 0.05f);
        players[0].transform.position = new Vector3(30, 0, 0);
        follower.Sync();
        Assert.InRange((follower.transform.position - Target()).magnitude, 0, 0.001f);
    }

    [Fact]
    public void TheDoorOpensOnceBothSwitchesAreHeldThenDissolvesAndGoes()
    {
        Level.Start();
        Level.Play(1, 0, 24);
        Door door = All<Door>().Single();
        // 45 more frames of +x hold both switches, which opens the door with its sound, swaps in
        // the dissolve materials and disarms both switches.
        Assert.Contains("[sound] door", Printed(() => Level.Play(1, 0, 45)));
        Assert.Equal(new[] { "DoorDissolve", "RoofDissolve" }, door.GetComponent<MeshRenderer>().materials.Select(m => m.name));
        Assert.All(All<DoorSwitch>(), s => Assert.False(s.pressable.GetArmed()));
        Frames(60);
        float dissolve = door.roofDissolveMat.GetFloat("_DissolveY");
        Frames(1);
        // A frame later the dissolve value has dropped, and within 70 more frames the door object
        // is deactivated.
        Assert.True(door.dissolveMat.GetFloat("_DissolveY") < dissolve);
        Frames(70);
        Assert.False(door.gameObject.activeSelf);
    }

    [Fact]
    public void ASwitchReleasedBeforeTheOtherIsPressedNoLongerCountsAndOneWithNoDoorIsDisarmed()
    {
        Level.Start();
        GameObject lone = Level.Box("Switch", new Vector3(0, 0, -10), Vector3.zero);
        var pressable = lone.AddComponent<Pressable>();
        pressable.meshRenderer = lone.GetComponent<MeshRenderer>();
        lone.AddComponent<DoorSwitch>().pressable = pressable;
        // A switch that finds no door reports it on the first frame and disarms itself.
        Assert.Contains("No door for switch", Printed(() => Frames(1)));
        Assert.False(pressable.GetArmed());
        Player player = All<Player>().Single();
        Pressable[] switches = All<DoorSwitch>().Select(s => s.pressable).Take(2).ToArray();
        MeshRenderer door = All<Door>().Single().GetComponent<MeshRenderer>();
        switches[0].OnPress(player);
        switches[0].OnRelease(player);
        // A second release of a switch that is already released prints nothing.
        Assert.Empty(Printed(() => switches[0].OnRelease(player)));
        switches[1].OnPress(player);
        // The first switch was released before the second was pressed, so the door stays shut
        // until both are held at once.
        Assert.Equal("Door", door.material.name);
        switches[0].OnPress(player);
        Assert.Equal("DoorDissolve", door.material.name);
        // Releasing a switch after the door has opened prints nothing either.
        Assert.Empty(Printed(() => switches[0].OnRelease(player)));
    }

    [Fact]
    public void AFreezeLaserFreezesAndAKillLaserKillsWhatItHitsAndTheLineEndsThere()
    {
        Level.Start();
        Player frozen = Level.Character(new Vector3(4, 0, -4)).GetComponent<Player>();
        Player killed = Level.Character(new Vector3(11.5f, 0, 0)).GetComponent<Player>();
        Frames(2);
        // Two frames are enough for the freeze laser to freeze one character and the kill laser to
        // kill the other.
        Assert.True(frozen.IsFrozen() && !frozen.IsDead());
        Assert.True(killed.IsDead());
        Vector3[] line = Named("FREEZE laser").Single().GetComponent<LineRenderer>().GetPositions();
        // The freeze line starts at the emitter, (4, 1, -7), and its later points stop around z
        // -4.5, the near face of a character box of radius 0.5 standing at z -4.
        Assert.Equal(new Vector3(4, 1, -7), line[0]);
        Assert.InRange(line[1].z, -4.54f, -4.52f);
        Assert.InRange(line[2].z, -4.41f, -4.39f);
        // The dead body lets the kill laser through to its full length.
        Frames(1);
        Assert.InRange(Named("KILL laser").Single().GetComponent<LineRenderer>().GetPositions()[2].z, -3.51f, -3.49f);
    }

    [Fact]
    public void ALifetimeDestroysItsObjectWhenItEnds()
    {
        Host.Reset();
        var effect = new GameObject("Effect");
        effect.AddComponent<Lifetime>().lifetime = 0.5f;
        // A lifetime of 0.5 s outlasts 30 frames but has ended by the 32nd.
        Frames(30);
        Assert.True(effect);
        Frames(2);
        Assert.False(effect);
    }

    [Fact]
    public void InputMovesAndTurnsTheCharacterFasterWhenRunningWithFootstepsAndPushesTheCrate()
    {
        Level.Start();
        Frames(1);
        Player player = All<Player>().Single();
        // Twelve frames of -x cover one unit and turn the character to face -x. Twelve running
        // frames of +x cover 1.5, half as far again.
        Level.Play(-1, 0, 12);
        Assert.InRange(player.transform.position.x, -1.01f, -0.99f);
        Assert.InRange(player.transform.forward.x, -1.01f, -0.99f);
        Level.Play(1, 0, 12, run: true);
        Assert.InRange(player.transform.position.x, 0.49f, 0.51f);
        Assert.InRange(player.transform.forward.x, 0.99f, 1.01f);
        string printed = Printed(() => Level.Play(-1, 0, 72));
        // Seventy-two frames of -x only reach -1.1, while the crate, the scene's single Rigidbody,
        // gains leftward velocity.
        Assert.InRange(player.transform.position.x, -1.11f, -1.09f);
        Assert.True(All<Rigidbody>().Single().velocity.x < 0);
        Assert.Contains("[sound] footstep", printed);
    }

    [Fact]
    public void AJumpLeavesTheGroundAndGravityBringsItBackButAFrozenCharacterStaysPut()
    {
        Level.Start();
        Frames(1);
        Player player = All<Player>().Single();
        Level.Play(0, 0, 10, jump: true);
        // Ten frames of jump lift the character above 0.3, and forty more let gravity set it back
        // exactly on the floor.
        Assert.True(player.transform.position.y > 0.3f);
        Level.Play(0, 0, 40);
        Assert.Equal(0, player.transform.position.y);
        player.OnLaserHit(LaserBehavior.LaserType.FREEZE);
        // A frozen character ignores both movement and jump input and stays at the origin.
        Level.Play(-1, 0, 10, jump: true);
        Assert.Equal(Vector3.zero, player.transform.position);
    }

    [Fact]
    public void TheEndPanelReportsTheGameAndOffersTheBonusFromThreeMultiRescues()
    {
        Level.Start();
        Frames(1);
        ScoreKeeper keeper = Util.GetScoreKeeper();
        keeper.AddMultiRescue();
        keeper.AddMultiRescue();
        // One frame plus 59 more give the 0.98 seconds reported. Two multi-rescues fall short of
        // the three the bonus needs, so the bonus button stays hidden.
        Frames(59);
        Assert.EndsWith(": 2", keeper.multiText.text);
        keeper.EndGame();
        Assert.Equal("Congratulations!\r\n\r\nYou finished the game in 0.98 seconds.\r\n\r\nDeaths: 0\r\nMulti-rescues: 2\r\n\r\n" +
            "Get 3 multi-rescues to unlock the bonus stage.\r\n", keeper.endText.text);
        Assert.True(keeper.endPanel.activeSelf && !keeper.timeText.gameObject.activeSelf && !keeper.bonusButton.gameObject.activeSelf);
        keeper.AddMultiRescue();
        keeper.EndGame();
        Assert.Contains("Multi-rescues: 3\r\n\r\nYou unlocked the bonus stage!", keeper.endText.text);
        Assert.True(keeper.bonusButton.gameObject.activeInHierarchy);
        // EndBonus rewrites the panel for the bonus round and hides the button again. PressBonus
        // closes the panel, and the Bonus scene is loaded by the next frame.
        keeper.EndBonus();
        Assert.Equal("Congratulations!\r\n\r\nYou completed the bonus round!!\r\n", keeper.endText.text);
        Assert.False(keeper.bonusButton.gameObject.activeSelf);
        keeper.PressBonus();
        Assert.False(keeper.endPanel.activeSelf);
        Frames(1);
        Assert.Equal("Bonus", Level.scenes[Application.loadedLevel]);
    }

    [Fact]
    public void ATextureScrollsByItsSpeedEachSecond()
    {
        Level.Start();
        Frames(60);
        // After 60 frames, one second, the wall's texture offset has moved by 0.5 in y.
        Assert.InRange(Named("Wall").Single().GetComponent<MeshRenderer>().material.mainTextureOffset.y, 0.49f, 0.51f);
    }
}
