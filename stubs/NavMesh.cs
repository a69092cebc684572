// Stand-in for Unity's navigation (UnityEngine.AI): the nav mesh is the ground, at y 0.
using System;

namespace UnityEngine.AI;

public struct NavMeshHit
{
}

// The agent walks straight to its destination, turning to face the way.
public class NavMeshAgent : Behaviour
{
    Vector3? destination;
    public float speed;

    public bool isOnNavMesh => enabled && Math.Abs(transform.position.y) < 0.01f;

    public bool SetDestination(Vector3 target)
    {
        destination = target;
        return true;
    }

    internal void Move()
    {
        if (!isOnNavMesh || destination is not { } target) return;
        var way = target - transform.position;
        way.y = 0f;
        var (distance, step) = (way.magnitude, speed * Time.deltaTime);
        if (distance == 0f || step <= 0f) return;
        transform.position += way * Math.Min(1f, step / distance);
        transform.rotation = Quaternion.LookRotation(way);
    }
}
