// Stand-in for Unity (UnityEngine): only what the project's code and its host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace UnityEngine;

public class Object
{
    internal static readonly List<Object> all = new();
    /// <summary>
    /// Each object keeps its own name here; in Unity, a component's name is its game object's name.
    /// </summary>
    public string name;

    public Object() => all.Add(this);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new();
}

public static class Resources
{
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.all.OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    bool active = true;
    public int layer;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
    }

    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Activation sends Awake once to each active behaviour below that has not had it; Unity would
    /// also send OnEnable, and OnDisable on deactivation.
    /// </summary>
    public void SetActive(bool value)
    {
        active = value;
        if (activeInHierarchy)
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>()) World.Awaken(behaviour);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        if (activeInHierarchy && component is MonoBehaviour behaviour) World.Awaken(behaviour);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        (includeInactive || activeInHierarchy ? components.OfType<T>() : Enumerable.Empty<T>())
        .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
        .ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

    public bool TryGetComponent<T>(out T component)
    {
        component = GetComponent<T>();
        return component != null;
    }
}

// All rotations here turn about the vertical axis.
public class Transform : Component
{
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation;
    public Vector3 localScale = new(1f, 1f, 1f);

    public Transform parent { get; private set; }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.TransformPoint(localPosition);
        set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;

    // Only called with worldPositionStays false: the local values stay.
    public void SetParent(Transform newParent, bool worldPositionStays)
    {
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
    }

    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

    public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        var local = Quaternion.Inverse(rotation) * (point - position);
        var scale = lossyScale;
        return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
    }
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain field here: changing it sends no OnEnable or OnDisable, as Unity does.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine) => World.Start(new Coroutine(routine));
    public void StopCoroutine(Coroutine routine) => World.Stop(routine);
}

public class Coroutine
{
    readonly IEnumerator routine;
    float resumeTime;

    internal Coroutine(IEnumerator routine) => this.routine = routine;

    // Runs the routine up to its next yield; false once it has ended.
    internal bool Advance()
    {
        // Any other yielded value, a Coroutine included, resumes next frame here; Unity waits for
        // a yielded Coroutine to finish.
        if (Time.time < resumeTime || routine.Current is WaitUntil wait && !wait.predicate()) return true;
        if (!routine.MoveNext()) return false;
        resumeTime = routine.Current is WaitForSeconds delay ? Time.time + delay.seconds : 0f;
        return true;
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitUntil
{
    internal readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
}

public static class Random
{
    static readonly System.Random random = new();
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Mathf
{
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Floor(float f) => (float)Math.Floor(f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 forward => new(0f, 0f, 1f);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);

    public static float Angle(Vector3 from, Vector3 to)
    {
        var lengths = from.magnitude * to.magnitude;
        var cos = lengths == 0f ? 1f : (from.x * to.x + from.y * to.y + from.z * to.z) / lengths;
        return (float)(Math.Acos(Math.Clamp(cos, -1f, 1f)) * 180 / Math.PI);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
}

// A turn about the vertical axis, in degrees.
public struct Quaternion
{
    readonly float yaw;

    Quaternion(float yaw) => this.yaw = yaw;

    public static Quaternion identity => default;
    public Vector3 eulerAngles => new(0f, (yaw % 360f + 360f) % 360f, 0f);

    public static Quaternion Euler(float x, float y, float z) => new(y);
    public static Quaternion Euler(Vector3 euler) => new(euler.y);
    public static Quaternion Inverse(Quaternion rotation) => new(-rotation.yaw);
    public static Quaternion LookRotation(Vector3 forward) => new((float)(Math.Atan2(forward.x, forward.z) * 180 / Math.PI));

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) =>
        new(a.yaw + (((b.yaw - a.yaw) % 360f + 540f) % 360f - 180f) * Math.Clamp(t, 0f, 1f));

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.yaw + b.yaw);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        var radians = rotation.yaw * Math.PI / 180;
        var (cos, sin) = ((float)Math.Cos(radians), (float)Math.Sin(radians));
        return new Vector3(point.x * cos + point.z * sin, point.y, point.z * cos - point.x * sin);
    }
}
