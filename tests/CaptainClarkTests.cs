/*
 * Plays the Captain Clark enemy through the Host example: each test resets the shared sound cache,
 * starts a game, loads the plugin, spawns him, then advances time or applies events and checks
 * health, behaviour state and the clip names his audio sources played. State 0 is roaming and
 * state 1 is chasing. The assembly attribute runs the tests one at a time because they share
 * static state: the registered enemies, Plugin.Logger, the BorrowedSounds cache and Console
 * output.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CaptainClark;
using LethalLib.Modules;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a new game through the host example.
public class CaptainClarkTests
{
    /// <summary>
    /// Clears the private static cache "found" in BorrowedSounds first, so each game looks the
    /// sounds up again. Otherwise sounds cached with the Thumper in one test would hide its absence
    /// in a later one.
    /// </summary>
    static CaptainClarkAI Start(bool thumper = true)
    {
        typeof(BorrowedSounds).GetField("found", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.NewGame(thumper: thumper);
        Host.LoadPlugins();
        return (CaptainClarkAI)Host.Spawn();
    }

    /// <summary>
    /// Names of the clips in the order the source played them, so a test can check both which
    /// sounds played and in what order.
    /// </summary>
    static string[] Played(AudioSource source) => source.played.Select(clip => clip.name).ToArray();

    [Fact]
    public void LoadingSetsTheLoggerAndRegistersHisInactivePrefab()
    {
        // Cleared first, so the assertion proves that loading sets the logger rather than an
        // earlier test.
        Plugin.Logger = null;
        Host.NewGame();
        Host.LoadPlugins();
        Assert.Equal("Captain Clark", Plugin.Logger.SourceName);
        var prefab = Assert.Single(Enemies.spawnableEnemies).enemyPrefab;
        var ai = prefab.GetComponent<CaptainClarkAI>();
        Assert.False(prefab.activeInHierarchy);
        // Passing true includes inactive children, which matters because the prefab itself is
        // inactive.
        Assert.Same(ai, prefab.GetComponentsInChildren<EnemyAICollisionDetect>(true).Single().mainScript);
        Assert.All(new Component[] { ai.agent, ai.creatureVoice, ai.creatureSFX, ai.creatureAnimator, ai.turnCompass, ai.attackArea }, Assert.NotNull);
    }

    [Fact]
    public void BorrowsTheDogsAndTheThumpersSoundsAndCachesThemOnlyWithBoth()
    {
        Start();
        var sounds = BorrowedSounds.Get();
        Assert.Equal(new[] { "DogBreathing", "DogScream", "DogGrowl", "DogLunge", "ThumperBite", "ThumperEat", "ThumperDie" },
            new[] { sounds.Breathing, sounds.Roar, sounds.Growl, sounds.Lunge, sounds.Bite, sounds.Chew, sounds.Death }.Select(clip => clip.name));
        Assert.Equal((2, 2), (sounds.Hurt.Length, sounds.Footsteps.Length));
        // With both creatures found, a second Get returns the same cached object.
        Assert.Same(sounds, BorrowedSounds.Get());

        var log = new StringWriter();
        // Redirects the console to capture the logger's warning.
        Console.SetOut(log);
        Start(thumper: false);
        var partial = BorrowedSounds.Get();
        Assert.Contains("[Warning:Captain Clark] Could not find the Eyeless Dog or the Thumper", log.ToString());
        Assert.Equal(("DogBreathing", null), (partial.Breathing.name, partial.Bite));
        // Without the Thumper nothing is cached, so each Get builds a new partial set that keeps
        // the dog's clips and leaves the Thumper's null.
        Assert.NotSame(partial, BorrowedSounds.Get());
    }

    [Fact]
    public void SpawnsOnTheNavMeshOutsideWith15HPRoamingAndBreathing()
    {
        var him = Start();
        Host.Run(0.1f);
        Assert.Equal((0f, true, 15, 0, "DogBreathing", true), (him.transform.position.y, him.isOutside, him.enemyHP,
            him.currentBehaviourStateIndex, him.creatureVoice.clip.name, him.creatureVoice.isPlaying));
    }

    [Fact]
    public void StepsAtTheWalkPhasesAndSetsOnlyTheParametersHisAnimatorHas()
    {
        var him = Start();
        Host.AddPlayer("Alice", new Vector3(0f, 0f, 20f), 100);
        // The animator gets only "moving", so "chasing" reading false shows the AI skips
        // parameters the animator lacks. Two seconds of walking should give four DogStep sounds.
        him.creatureAnimator.parameters = new[] { new AnimatorControllerParameter { name = "moving" } };
        Host.Apply(him, "anim:Walk");
        Host.Run(2f);
        Assert.Equal(4, Played(him.creatureSFX).Count(clip => clip.StartsWith("DogStep")));
        Assert.Equal((1, true, false), (him.currentBehaviourStateIndex, him.creatureAnimator.GetBool("moving"), him.creatureAnimator.GetBool("chasing")));
    }

    [Theory]
    [InlineData(20f, true)] // in sight within 30 m
    [InlineData(-10f, false)] // behind him, beyond 4 m
    [InlineData(-3f, true)] // behind him, within 4 m
    public void ChasesAPlayerInSightOrCloseWithARoar(float ahead, bool chased)
    {
        var him = Start();
        Host.AddPlayer("Alice", new Vector3(0f, 0f, ahead), 100);
        Host.Run(0.5f);
        Assert.Equal(chased ? 1 : 0, him.currentBehaviourStateIndex);
        // A chase adds a growl and then a roar after the breathing.
        Assert.Equal(chased ? new[] { "DogBreathing", "DogGrowl", "DogScream" } : new[] { "DogBreathing" }, Played(him.creatureVoice));
    }

    [Fact]
    public void KeepsAPlayerOutOfSightFor6SecondsThenRoamsAndBreathesAgain()
    {
        var him = Start();
        Host.AddPlayer("Alice", new Vector3(0f, 0f, 20f), 100);
        Host.Run(1f);
        // The eight-second stun holds him while Alice moves 10 m behind him, out of sight and
        // beyond 4 m. After 5.5 s he is still chasing, and by 6.3 s he has given up, roams and
        // breathes again.
        Host.Apply(him, "stun:8");
        Host.Apply(him, "move:Alice:0,-10");
        Host.Run(5.5f);
        Assert.Equal(1, him.currentBehaviourStateIndex);
        Host.Run(0.8f);
        Assert.Equal((0, "DogBreathing"), (him.currentBehaviourStateIndex, him.creatureVoice.clip.name));
    }

    [Theory]
    [InlineData("", 20)]
    [InlineData("stun:0.3", 60)] // a stun between the hits skips the second
    public void SwipesAPlayerAbove60HealthTwiceFor40(string stun, int health)
    {
        var him = Start();
        var alice = Host.AddPlayer("Alice", new Vector3(0f, 0f, 1f), 100);
        // Each swipe hit takes 40, so after the first hit 100 becomes 60. The second hit brings
        // her to 20, but a stun before it leaves her at 60. Either way he keeps chasing.
        Host.Run(2.5f);
        Assert.Equal(60, alice.health);
        if (stun != "") Host.Apply(him, stun);
        Host.Run(1f);
        Assert.Equal((health, 1), (alice.health, him.currentBehaviourStateIndex));
    }

    [Fact]
    public void BitesAPlayerAt60OrLessKillsHerCarriesAndDropsHerBodyThenRoams()
    {
        var him = Start();
        // At 50 health, which is at or below 60, he bites instead of swiping. By 2 s she is held
        // but alive, by 4.5 s she is dead with her body attached, by 5 s it is dropped, and by 6 s
        // he roams.
        var alice = Host.AddPlayer("Alice", new Vector3(0f, 0f, 1f), 50);
        Host.Run(2f);
        Assert.Equal((true, false), (alice.inSpecialInteractAnimation, alice.isPlayerDead));
        Host.Run(2.5f);
        Assert.Equal(CauseOfDeath.Mauling, alice.causeOfDeath);
        Assert.NotNull(alice.deadBody.attachedTo);
        Host.Run(0.5f);
        Assert.Null(alice.deadBody.attachedTo);
        Host.Run(1f);
        Assert.Equal(0, him.currentBehaviourStateIndex);
    }

    [Theory]
    [InlineData("stun:1", false)]
    [InlineData("hit:2", false)]
    [InlineData("hit:1:weapon", false)]
    [InlineData("hit:1", true)] // shovel force without a weapon is no strong hit
    public void AStunOrAStrongHitFreesAGrabbedPlayer(string @event, bool held)
    {
        var him = Start();
        var alice = Host.AddPlayer("Alice", new Vector3(0f, 0f, 1f), 50);
        Host.Run(2f);
        Host.Apply(him, @event);
        Host.Run(0.1f);
        // A stun, a two-force hit or a hit by a weapon frees her. A plain one-force hit leaves her
        // held. In every case she stays alive.
        Assert.Equal((held, false), (alice.inSpecialInteractAnimation, alice.isPlayerDead));
    }

    [Fact]
    public void TwelveHitsLeaveHimCrawlingAt3HPAndThreeMoreKillHim()
    {
        var him = Start();
        Host.Run(0.1f);
        var collider = him.GetComponentInChildren<BoxCollider>();
        // From 15 HP, twelve one-point hits leave 3 HP, with one ThumperHit sound per hit. The
        // shorter collider shows he is crawling.
        for (var hit = 0; hit < 12; hit++) Host.Apply(him, "hit:1");
        Assert.Equal((3, 12), (him.enemyHP, Played(him.creatureVoice).Count(clip => clip.StartsWith("ThumperHit"))));
        Assert.True(collider.size.y < 1f);
        for (var hit = 0; hit < 3; hit++) Host.Apply(him, "hit:1");
        // Three more hits reach 0 HP: he dies, his voice stops, and the death clip is the last one
        // played.
        Assert.Equal((true, false, "ThumperDie"), (him.isEnemyDead, him.creatureVoice.isPlaying, Played(him.creatureVoice).Last()));
    }

    [Fact]
    public void WhileCrawlingHeMaulsAPlayerTouchingHimInFrontOnceASecond()
    {
        var him = Start();
        Host.Run(1.1f); // his contact damage waits a second from the start too
        // Twelve damage brings him to 3 HP and crawling. The stun holds him in place while the
        // players stand 0.8 m in front of and behind him.
        Host.Apply(him, "hit:12");
        Host.Apply(him, "stun:2");
        var alice = Host.AddPlayer("Alice", new Vector3(0f, 0f, 0.8f), 100);
        var bob = Host.AddPlayer("Bob", new Vector3(0f, 0f, -0.8f), 100);
        Host.Run(0.9f);
        // Within 0.9 s, only the player in front takes a single 20-point maul.
        Assert.Equal((80, 100), (alice.health, bob.health));
    }
}
