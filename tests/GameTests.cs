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
    static bool[] Armed() => All<PlayerPad>().Select(p => p.GetComponent<Pressable>().GetArmed()).ToArray();

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Host.Frame();
    }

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
        Level.Play(1, 0, 24);
        return All<Player>();
    }

    [Fact]
    public void SteppingOntoAnArmedPadSpawnsOnTheOtherArmedPadsAndDisarmsAll()
    {
        Level.Start();
        Frames(1);
        All<PlayerPad>()[2].GetComponent<Pressable>().SetArmed(false);
        Level.Play(1, 0, 24);
        Assert.Equal(2, All<Player>().Length);
        Assert.Equal(new Vector3(2, 0, 4), Named("SpawnFx").Single().transform.position);
        Assert.Equal(new[] { false, false, false }, Armed());
    }

    [Fact]
    public void FallingKillsTheCharacterAndTellsItsListeners()
    {
        Player[] players = SpawnTwo();
        Player fallen = players[2];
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
        Frames(62);
        Assert.DoesNotContain(fallen, All<Player>());
    }

    [Fact]
    public void TheLastDeathRestartsTheSceneAfterItsDelayWhileTheTimeRunsOn()
    {
        Player[] players = SpawnTwo();
        ScoreKeeper keeper = Util.GetScoreKeeper();
        players[0].OnLaserHit(LaserBehavior.LaserType.KILL);
        players[1].OnLaserHit(LaserBehavior.LaserType.KILL);
        Assert.Equal(new[] { true, true, true }, Armed());
        players[2].OnLaserHit(LaserBehavior.LaserType.KILL);
        AreaController area = All<AreaController>().Single();
        Frames(118);
        Assert.True(area);
        Frames(4);
        Assert.False(area);
        Assert.Equal(new Vector3(0, 0, 0), All<Player>().Single().transform.position);
        Frames(2);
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
        players[1].OnLaserHit(LaserBehavior.LaserType.FREEZE);
        Frames(200);
        Assert.True(area);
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
        Assert.Contains("before initialized", Printed(() => audio.PlaySound(AudioController.Sound.DIE)));
        Frames(1);
        Assert.Equal(new[] { "door", "door", "die", "die", "die" }, audio.GetComponents<AudioSource>().Select(s => s.clip.name));
        AudioSource[] sources = audio.GetComponents<AudioSource>().Skip(2).ToArray();
        audio.PlaySound(AudioController.Sound.DIE);
        audio.PlaySound(AudioController.Sound.DIE);
        Assert.Equal(new[] { 0.5f, 0.5f, 1 }, sources.Select(s => s.volume));
        string printed = Printed(() => audio.PlaySound(AudioController.Sound.DIE));
        Assert.StartsWith("[sound] die volume 0.50", printed);
        Assert.All(sources, s => Assert.InRange(s.pitch, 0.8f, 1.2f));
        Assert.All(sources, s => Assert.Equal(0.3f, s.reverbZoneMix));
        Assert.Contains("door volume 0.70 pitch 1.00", Printed(() => audio.PlaySound(AudioController.Sound.DOOR)));
        Assert.Contains("No clip information for FOOTSTEP", Printed(() => audio.PlaySound(AudioController.Sound.FOOTSTEP)));
    }

    [Fact]
    public void ABulletPassesCharactersAndDiesAtTheWallWhileItsTriggerKills()
    {
        Level.Start();
        Player target = Level.Character(new Vector3(12.5f, 0, 4)).GetComponent<Player>();
        Frames(1);
        GameObject bullet = Named("Bullet").Single();
        string printed = Printed(() => Frames(36));
        Assert.True(target.IsDead());
        Assert.InRange(bullet.transform.position.z, 2.4f, 4.4f);
        printed += Printed(() => Frames(24));
        Assert.False(bullet);
        Assert.InRange(Named("ImpactFx").Single().transform.position.z, 2.25f, 2.4f);
        Assert.Contains("[sound] impact", printed);
    }

    [Fact]
    public void TheTurretFiresFromItsFiringPointAndPausesForItsInterval()
    {
        Level.Start();
        All<TurretBehavior>().Single().firingInterval = 1;
        int Shots(int frames) => Printed(() => Frames(frames)).Split("[sound] shot").Length - 1;
        Assert.Equal(1, Shots(1));
        GameObject bullet = Named("Bullet").Single();
        Assert.Equal(new Vector3(12.5f, 1, 7), bullet.transform.position);
        Assert.True(Vector3.Dot(bullet.transform.forward, new Vector3(0, 0, -1)) > 0.99f);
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
            return center - follower.transform.forward * (follower.distance + bounds.size.magnitude / follower.spreadZoom);
        }
        Frames(180);
        Assert.InRange((follower.transform.position - Target()).magnitude, 0, 0.05f);
        players[0].transform.position = new Vector3(30, 0, 0);
        follower.Sync();
        Assert.InRange((follower.transform.position - Target()).magnitude, 0, 0.001f);
    }
}
