// Not Unity's: the stand-ins' own driver, which steps the frames and clears the world for the example and the tests.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LethalLib.Modules;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;

namespace Stubs;

public static class World
{
    static readonly List<Coroutine> running = new();

    public static void Reset()
    {
        Object.all.Clear();
        running.Clear();
        Time.time = 0f;
        Enemies.spawnableEnemies.Clear();
        StartOfRound.Instance = new StartOfRound();
        RoundManager.Instance = new RoundManager();
    }

    // One frame: triggers, Start, Update, the agents, the coroutines, LateUpdate.
    public static void Step(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        // Any two overlapping boxes send OnTriggerStay here; Unity needs one of the pair to be a
        // trigger collider, and these boxes have no such flag.
        foreach (var box in Live<BoxCollider>())
        {
            var halfSize = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
            foreach (var other in Physics.OverlapBox(box.transform.TransformPoint(box.center), halfSize, box.transform.rotation, ~0))
                if (other != box)
                    foreach (var behaviour in box.gameObject.components.OfType<MonoBehaviour>()) Send(behaviour, "OnTriggerStay", other);
        }

        var behaviours = Live<MonoBehaviour>();
        foreach (var behaviour in behaviours.Where(behaviour => !behaviour.started))
        {
            behaviour.started = true;
            Send(behaviour, "Start");
        }

        foreach (var behaviour in behaviours) Send(behaviour, "Update");
        foreach (var agent in Live<NavMeshAgent>()) agent.Move();
        foreach (var routine in running.ToList())
            if (running.Contains(routine) && !routine.Advance()) running.Remove(routine);
        foreach (var behaviour in behaviours) Send(behaviour, "LateUpdate");
    }

    internal static List<T> Live<T>() where T : Component =>
        Object.all.OfType<T>().Where(component => component.gameObject.activeInHierarchy && component is not Behaviour { enabled: false }).ToList();

    internal static Coroutine Start(Coroutine routine)
    {
        if (routine.Advance()) running.Add(routine);
        return routine;
    }

    internal static void Stop(Coroutine routine) => running.Remove(routine);

    internal static void Awaken(MonoBehaviour behaviour)
    {
        if (behaviour.awoken) return;
        behaviour.awoken = true;
        Send(behaviour, "Awake");
    }

    // A message reaches the behaviour's own method of that name, public or private, as in Unity.
    static void Send(MonoBehaviour behaviour, string message, params object[] args)
    {
        for (var type = behaviour.GetType(); type != null; type = type.BaseType)
            if (type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } method)
            {
                method.Invoke(behaviour, args);
                return;
            }
    }
}
