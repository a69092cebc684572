/*
 * Registers one enemy with LethalLib when BepInEx awakens the plug-in. Awake keeps the plug-in's
 * logger in a static field, fills an EnemyType named after the plug-in and gives it a prefab built
 * in code. The prefab is made inactive first, so none of its components is awoken until it is
 * activated. Its AI is wired to the agent, two audio sources, an animator and helper transforms on
 * child objects, and a child box collider passes touches back to the AI.
 */
using BepInEx;
using BepInEx.Logging;
using LethalLib.Modules;
using UnityEngine;
using UnityEngine.AI;

namespace CaptainClark;

[BepInPlugin(GUID, Name, Version)]
public class Plugin : BaseUnityPlugin
{
    public const string GUID = "CaptainClark";
    public const string Name = "Captain Clark";
    public const string Version = "1.0.0";

    /// <summary>
    /// Hides the base's instance logger so the mod's other classes reach it statically; it stays
    /// null until Awake.
    /// </summary>
    internal static new ManualLogSource Logger;

    private void Awake()
    {
        Logger = base.Logger;

        var captain = ScriptableObject.CreateInstance<EnemyType>();
        captain.enemyName = Name;
        captain.enemyPrefab = CreatePrefab();
        Enemies.RegisterEnemy(captain);
        Logger.LogInfo($"Plugin {GUID} is loaded: {Name} is registered.");
    }

    // His prefab, art made in Unity's editor, is missing: this blank placeholder holds the parts his AI
    // needs, inactive until the game spawns it.
    private static GameObject CreatePrefab()
    {
        var prefab = new GameObject("CaptainClark");
        prefab.SetActive(false);
        var agent = prefab.AddComponent<NavMeshAgent>();
        var ai = prefab.AddComponent<CaptainClarkAI>();
        ai.agent = agent;
        ai.creatureVoice = prefab.AddComponent<AudioSource>();
        ai.creatureSFX = prefab.AddComponent<AudioSource>();
        ai.creatureAnimator = CreateChild(prefab, "Model").AddComponent<Animator>();
        ai.turnCompass = CreateChild(prefab, "TurnCompass").transform;
        ai.attackArea = CreateChild(prefab, "AttackArea").transform;

        var collision = CreateChild(prefab, "Collision");
        collision.AddComponent<BoxCollider>();
        collision.AddComponent<EnemyAICollisionDetect>().mainScript = ai;
        return prefab;
    }

    private static GameObject CreateChild(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
