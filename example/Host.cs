// The host: plays BepInEx and the game, as a user's game would, and prints what happens. Its words: README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using GameNetcodeStuff;
using LethalLib.Modules;
using Stubs;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// One frame's length in seconds: each World.Step advances game time by it, 50 frames to the
    /// second.
    /// </summary>
    const float FrameTime = 0.02f;
    /// <summary>
    /// The last status text printed for each enemy or player, so Show prints only changes.
    /// </summary>
    static readonly Dictionary<object, string> shown = new();
    /// <summary>
    /// How many entries of each source's played list are printed already, so Hear prints only new
    /// ones.
    /// </summary>
    static readonly Dictionary<AudioSource, int> heard = new();

    public static void Main(string[] args)
    {
        // seconds=N sets the total run time, 10 if absent; the first such argument wins.
        var seconds = args.FirstOrDefault(arg => arg.StartsWith("seconds=")) is { } s ? Number(s[8..]) : 10f;
        // The new game must come first: its World.Reset clears all objects and registered enemies,
        // which would drop plug-ins loaded earlier.
        NewGame(!args.Contains("nodog"), !args.Contains("nothumper"));
        LoadPlugins();
        var him = Spawn();
        // player=name:x,z:health; e.g. player=p1:3,4:100 adds p1 at (3, 0, 4) with 100 health.
        foreach (var player in args.Where(arg => arg.StartsWith("player=")).Select(arg => arg[7..].Split(':')))
            AddPlayer(player[0], Point(player[1]), int.Parse(player[2]));
        // at=time:event is split at the first colon only, so the event keeps its own colons.
        // Events are sorted by time; e.g. at=2:hit:3 runs to 2 s, then hits him for 3.
        foreach (var @event in args.Where(arg => arg.StartsWith("at=")).Select(arg => arg[3..].Split(':', 2)).OrderBy(e => Number(e[0])))
        {
            // Run wants a duration, so the current time is subtracted; equal times give 0 and no
            // frame between those events.
            Run(Number(@event[0]) - Time.time);
            Apply(him, @event[1]);
        }

        // The rest of the total; an event later than seconds makes this negative, so no frame
        // runs.
        Run(seconds - Time.time);
    }

    // A new world with the game's own content that the mod reads, and AI nodes around the spawn point.
    public static void NewGame(bool dog = true, bool thumper = true)
    {
        World.Reset();
        shown.Clear();
        heard.Clear();
        // Four outside nodes 25 units out on each axis: "0,25" becomes (0, 0, 25). Inside nodes
        // stay empty.
        RoundManager.Instance.outsideAINodes = new[] { "0,25", "25,0", "0,-25", "-25,0" }
            .Select(xz => new GameObject("AINode") { transform = { position = Point(xz) } }).ToArray();
        // These prefabs stay inactive and are never registered with Enemies, so Spawn skips them
        // and Run shows none; only their parts and clips are there to be found.
        if (dog)
        {
            var mouthDog = EnemyPrefab("MouthDog").AddComponent<MouthDogAI>();
            (mouthDog.breathingSFX, mouthDog.screamSFX) = (Clip("DogBreathing"), Clip("DogScream"));
            mouthDog.enemyBehaviourStates = new[]
            {
                new EnemyBehaviourState(), new EnemyBehaviourState { VoiceClip = Clip("DogGrowl") },
                new EnemyBehaviourState(), new EnemyBehaviourState { SFXClip = Clip("DogLunge") },
            };
            mouthDog.gameObject.AddComponent<PlayAudioAnimationEvent>().randomClips = new[] { Clip("DogStep1"), Clip("DogStep2") };
        }

        if (thumper)
        {
            var crawler = EnemyPrefab("Crawler").AddComponent<CrawlerAI>();
            (crawler.bitePlayerSFX, crawler.eatPlayerSFX, crawler.dieSFX) = (Clip("ThumperBite"), Clip("ThumperEat"), Clip("ThumperDie"));
            crawler.hitCrawlerSFX = new[] { Clip("ThumperHit1"), Clip("ThumperHit2") };
        }
    }

    // As BepInEx does: each plug-in class of the mod's assembly, on the manager's object.
    public static void LoadPlugins()
    {
        // The manager is active, so AddComponent awakens each plug-in at once, and its Awake runs
        // before LoadPlugins returns.
        var manager = new GameObject("BepInEx_Manager");
        foreach (var type in Assembly.Load("CaptainClark").GetTypes())
            if (type.GetCustomAttribute<BepInPlugin>() != null)
                manager.AddComponent(type);
    }

    // As the game does: each enemy that LethalLib registered, at the spawn point.
    public static EnemyAI Spawn()
    {
        EnemyAI spawned = null;
        foreach (var enemy in Enemies.spawnableEnemies)
        {
            // y 1 is one unit above the stub's ground at y 0, so his agent starts off the nav
            // mesh.
            enemy.enemyPrefab.transform.position = new Vector3(0f, 1f, 0f);
            enemy.enemyPrefab.SetActive(true);
            spawned = enemy.enemyPrefab.GetComponent<EnemyAI>();
            Print($"spawned {enemy.enemyName}");
        }

        // The last registered enemy's AI, or null when none was registered.
        return spawned;
    }

    public static PlayerControllerB AddPlayer(string name, Vector3 position, int health)
    {
        // The players' layer lets overlap checks with StartOfRound.playersMask find this body's
        // box.
        var body = new GameObject(name) { layer = StartOfRound.PlayersLayer, transform = { position = position } };
        body.AddComponent<BoxCollider>();
        var player = body.AddComponent<PlayerControllerB>();
        (player.playerUsername, player.health) = (name, health);
        // Ids follow the order of adding: 0, 1, 2.
        player.playerClientId = (ulong)StartOfRound.Instance.allPlayerScripts.Count;
        player.gameplayCamera = body.AddComponent<Camera>();
        StartOfRound.Instance.allPlayerScripts.Add(player);
        return player;
    }

    public static void Apply(EnemyAI him, string @event)
    {
        Print(@event);
        // hit:force[:weapon] hits with hitID 1 for weapon, else -1; stun:seconds sets the timer
        // that Update counts down; any unknown word throws.
        var word = @event.Split(':');
        switch (word[0])
        {
            case "hit": him.HitEnemy(int.Parse(word[1]), null, true, word.Length > 2 && word[2] == "weapon" ? 1 : -1); break;
            case "stun": him.stunNormalizedTimer = Number(word[1]); break;
            case "move":
                var player = StartOfRound.Instance.allPlayerScripts.Single(p => p.playerUsername == word[1]);
                // The point is in his own frame: at the origin facing yaw 90, move:p1:0,2 puts p1
                // at (2, 0, 0), two units ahead.
                player.transform.position = him.transform.TransformPoint(Point(word[2]));
                break;
            case "anim": him.creatureAnimator.Play(word[1]); break;
            default: throw new ArgumentException($"Unknown event: {@event}");
        }
    }

    // Runs the frames, printing each change to what the host shows.
    public static void Run(float seconds)
    {
        // Half a frame of slack absorbs float drift in the summed time, so 1 s runs exactly 50
        // frames and anything under 0.01 s runs none.
        for (var end = Time.time + seconds; Time.time < end - FrameTime / 2;)
        {
            World.Step(FrameTime);
            foreach (var him in Resources.FindObjectsOfTypeAll<EnemyAI>().Where(enemy => enemy.gameObject.activeInHierarchy))
            {
                // The state name comes from a non-public enum named State nested in the AI's
                // class; an index the enum lacks prints empty.
                var states = him.GetType().GetNestedType("State", BindingFlags.NonPublic);
                // Read only if the class has a crawling field; otherwise it is null and prints
                // empty.
                var crawling = him.GetType().GetField("crawling", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(him);
                Show(him, $"{Enum.GetName(states, him.currentBehaviourStateIndex)}, target {him.targetPlayer?.playerUsername ?? "none"}, " +
                    $"{him.enemyHP} HP, outside {him.isOutside}, on the nav mesh {him.agent.isOnNavMesh}, crawling {crawling}, dead {him.isEnemyDead}");
                Hear($"{him.gameObject.name} voice", him.creatureVoice);
                Hear($"{him.gameObject.name} sfx", him.creatureSFX);
            }

            foreach (var player in StartOfRound.Instance.allPlayerScripts)
            {
                var body = player.deadBody;
                Show(player, (player.isPlayerDead ? $"dead ({player.causeOfDeath})" : $"{player.health} health") +
                    (player.inSpecialInteractAnimation ? ", grabbed" : "") +
                    (body == null ? "" : body.attachedTo != null ? ", body carried" : ", body lying"));
            }
        }
    }

    static void Show(Component who, string value)
    {
        // The first text for a component always prints.
        if (shown.TryGetValue(who, out var old) && old == value) return;
        shown[who] = value;
        Print($"{who.gameObject.name}: {value}");
    }

    static void Hear(string what, AudioSource source)
    {
        // A source not yet seen starts at 0, so all of its clips print.
        heard.TryGetValue(source, out var count);
        foreach (var clip in source.played.Skip(count)) Print($"{what} plays {clip?.name}");
        heard[source] = source.played.Count;
    }

    static void Print(string text) => Console.WriteLine($"{Time.time,6:0.00}s {text}");
    /// <summary>
    /// Invariant culture, so "2.5" parses alike in every locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static Vector3 Point(string xz)
    {
        var parts = xz.Split(',');
        // Points lie on the ground, at y 0.
        return new Vector3(Number(parts[0]), 0f, Number(parts[1]));
    }

    static GameObject EnemyPrefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        var enemy = ScriptableObject.CreateInstance<EnemyType>();
        (enemy.enemyName, enemy.enemyPrefab) = (name, prefab);
        return prefab;
    }

    static AudioClip Clip(string name) => new() { name = name };
}
