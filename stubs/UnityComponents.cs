// Stand-in for Unity's components (UnityEngine): audio, animator, camera, colliders and physics.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace UnityEngine;

public class AudioClip : Object
{
}

public class AudioSource : Behaviour
{
    public readonly List<AudioClip> played = new();
    public AudioClip clip;
    public bool loop;

    public bool isPlaying { get; private set; }

    /// <summary>
    /// isPlaying stays true here until Stop; in Unity it turns false when a clip that does not loop
    /// ends.
    /// </summary>
    public void Play()
    {
        isPlaying = true;
        played.Add(clip);
    }

    public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => played.Add(clip);

    public void Stop() => isPlaying = false;
}

public class Animator : Behaviour
{
    readonly Dictionary<int, bool> bools = new();
    int state;
    float stateStartTime;

    // A placeholder animator has no controller, so no parameters.
    public AnimatorControllerParameter[] parameters = Array.Empty<AnimatorControllerParameter>();

    /// <summary>
    /// string.GetHashCode can differ from one run to the next in .NET, unlike Unity's hash of a
    /// name, which is fixed.
    /// </summary>
    public static int StringToHash(string name) => name.GetHashCode();

    public void SetBool(int id, bool value) => bools[id] = value;
    public bool GetBool(string name) => bools.TryGetValue(StringToHash(name), out var value) && value;
    public void SetTrigger(string name) => bools[StringToHash(name)] = true;
    public void ResetTrigger(string name) => bools[StringToHash(name)] = false;

    public void Play(string stateName)
    {
        state = StringToHash(stateName);
        stateStartTime = Time.time;
    }

    // Each state's clip lasts a second, so its normalized time is the seconds since it began.
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
        new() { shortNameHash = state, normalizedTime = Time.time - stateStartTime };
}

public struct AnimatorStateInfo
{
    public int shortNameHash;
    public float normalizedTime;
}

public class AnimatorControllerParameter
{
    public string name;
    public int nameHash => Animator.StringToHash(name);
}

public class Camera : Behaviour
{
}

public class Collider : Component
{
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = new(1f, 1f, 1f);
}

public static class Physics
{
    // Each live box collider in the box, taken as square to it.
    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
        World.Live<BoxCollider>().Where(box =>
        {
            var offset = Quaternion.Inverse(orientation) * (box.transform.TransformPoint(box.center) - center);
            var reach = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f + halfExtents;
            return (layerMask & 1 << box.gameObject.layer) != 0
                && Math.Abs(offset.x) <= reach.x && Math.Abs(offset.y) <= reach.y && Math.Abs(offset.z) <= reach.z;
        }).ToArray<Collider>();
}
