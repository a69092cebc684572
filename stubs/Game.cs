// Stand-in for Lethal Company: enemies, dead bodies, the round's managers, the Eyeless Dog's and the Thumper's parts.
using System;
using System.Collections.Generic;
using System.Linq;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public enum CauseOfDeath
{
    Unknown,
    Mauling,
}

public class EnemyType : ScriptableObject
{
    public string enemyName;
    public GameObject enemyPrefab;
}

public class EnemyBehaviourState
{
    public AudioClip VoiceClip;
    public AudioClip SFXClip;
}

public class AISearchRoutine
{
    public bool inProgress;
    internal readonly List<GameObject> unsearchedNodes = new();
    internal GameObject currentTargetNode;
}

public class EnemyAI : NetworkBehaviour
{
    public NavMeshAgent agent;
    public AudioSource creatureVoice;
    public AudioSource creatureSFX;
    public Animator creatureAnimator;
    public AudioClip dieSFX;
    public EnemyBehaviourState[] enemyBehaviourStates = Array.Empty<EnemyBehaviourState>();
    public GameObject[] allAINodes;
    public int agentMask;
    public float AIIntervalTime = 0.2f;
    public int enemyHP;
    public bool isEnemyDead;
    public bool isOutside;
    public int currentBehaviourStateIndex;
    public float stunNormalizedTimer;
    public PlayerControllerB targetPlayer;
    public bool movingTowardsTargetPlayer;
    public PlayerControllerB inSpecialAnimationWithPlayer;
    AISearchRoutine currentSearch;
    float sinceAIInterval;

    /// <summary>
    /// Empty here, whereas the game's Start looks up the agent and the AI nodes; here allAINodes
    /// stays null until SetEnemyOutside sets it.
    /// </summary>
    public virtual void Start()
    {
    }

    // Counts the stun down, follows the target player, runs the AI interval.
    public virtual void Update()
    {
        if (isEnemyDead) return;
        stunNormalizedTimer = Math.Max(0f, stunNormalizedTimer - Time.deltaTime);
        if (movingTowardsTargetPlayer && targetPlayer != null) agent.SetDestination(targetPlayer.transform.position);

        sinceAIInterval += Time.deltaTime;
        if (!IsOwner || sinceAIInterval < AIIntervalTime) return;
        sinceAIInterval = 0f;
        DoAIInterval();
    }

    // Walks a search in progress from AI node to AI node.
    public virtual void DoAIInterval()
    {
        if (currentSearch is not { inProgress: true } search) return;
        if (Vector3.Distance(transform.position, search.currentTargetNode.transform.position) < 1f)
            NextSearchNode(search, transform.position);
        agent.SetDestination(search.currentTargetNode.transform.position);
    }

    public void StartSearch(Vector3 startOfSearch, AISearchRoutine newSearch)
    {
        movingTowardsTargetPlayer = false;
        currentSearch = newSearch;
        newSearch.inProgress = true;
        newSearch.unsearchedNodes.Clear();
        newSearch.currentTargetNode = null;
        NextSearchNode(newSearch, startOfSearch);
    }

    // The nearest unsearched node next; once all are searched, the search starts over.
    void NextSearchNode(AISearchRoutine search, Vector3 from)
    {
        if (search.unsearchedNodes.Count == 0) search.unsearchedNodes.AddRange(allAINodes.Where(node => node != search.currentTargetNode));
        search.currentTargetNode = search.unsearchedNodes.OrderBy(node => Vector3.Distance(from, node.transform.position))
            .FirstOrDefault() ?? search.currentTargetNode;
        search.unsearchedNodes.Remove(search.currentTargetNode);
    }

    public void StopSearch(AISearchRoutine search) => search.inProgress = false;

    public void SetEnemyOutside(bool outside)
    {
        isOutside = outside;
        allAINodes = outside ? RoundManager.Instance.outsideAINodes : RoundManager.Instance.insideAINodes;
    }

    /// <summary>
    /// Only the local index changes here; the game's version also passes the switch to the other
    /// clients.
    /// </summary>
    public void SwitchToBehaviourState(int stateIndex) => SwitchToBehaviourStateOnLocalClient(stateIndex);

    /// <summary>
    /// The game's local switch also plays the new state's clips from enemyBehaviourStates; nothing
    /// is played here.
    /// </summary>
    public void SwitchToBehaviourStateOnLocalClient(int stateIndex) => currentBehaviourStateIndex = stateIndex;

    public void SetMovingTowardsTargetPlayer(PlayerControllerB playerScript)
    {
        movingTowardsTargetPlayer = true;
        targetPlayer = playerScript;
    }

    // The closest targetable player (in the view cone ahead, for line of sight); the current one gets the buffer.
    public bool TargetClosestPlayer(float bufferDistance = 1.5f, bool requireLineOfSight = false, float viewWidth = 90f)
    {
        var previous = targetPlayer;
        var closest = float.MaxValue;
        targetPlayer = null;
        foreach (var player in StartOfRound.Instance.allPlayerScripts)
        {
            var way = player.transform.position - transform.position;
            if (!PlayerIsTargetable(player) || requireLineOfSight && Vector3.Angle(transform.forward, way) > viewWidth / 2f) continue;
            var distance = way.magnitude - (player == previous ? bufferDistance : 0f);
            if (distance < closest) (closest, targetPlayer) = (distance, player);
        }

        return targetPlayer != null;
    }

    /// <summary>
    /// Only death counts here; the game's check also looks at whether the player is controlled and
    /// is inside or outside as the enemy is.
    /// </summary>
    public bool PlayerIsTargetable(PlayerControllerB playerScript) => !playerScript.isPlayerDead;

    public PlayerControllerB MeetsStandardPlayerCollisionConditions(Collider other)
    {
        var player = other.GetComponent<PlayerControllerB>();
        return player != null && !player.isPlayerDead && !isEnemyDead ? player : null;
    }

    public void CancelSpecialAnimationWithPlayer()
    {
        if (inSpecialAnimationWithPlayer == null) return;
        inSpecialAnimationWithPlayer.inSpecialInteractAnimation = false;
        inSpecialAnimationWithPlayer.inAnimationWithEnemy = null;
        inSpecialAnimationWithPlayer = null;
    }

    public virtual void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
    {
    }

    public virtual void OnCollideWithPlayer(Collider other)
    {
    }

    public void KillEnemyOnOwnerClient()
    {
        if (IsOwner) KillEnemy();
    }

    public virtual void KillEnemy(bool destroy = false)
    {
        isEnemyDead = true;
        agent.enabled = false;
        if (dieSFX != null) creatureVoice.PlayOneShot(dieSFX);
    }
}

// A touch on the enemy's collider reaches its AI.
public class EnemyAICollisionDetect : MonoBehaviour
{
    public EnemyAI mainScript;

    void OnTriggerStay(Collider other) => mainScript.OnCollideWithPlayer(other);
}

public class MouthDogAI : EnemyAI
{
    public AudioClip breathingSFX;
    public AudioClip screamSFX;
}

public class CrawlerAI : EnemyAI
{
    public AudioClip bitePlayerSFX;
    public AudioClip eatPlayerSFX;
    public AudioClip[] hitCrawlerSFX;
}

public class PlayAudioAnimationEvent : MonoBehaviour
{
    public AudioClip[] randomClips;
}

public class DeadBodyInfo : MonoBehaviour
{
    public Transform[] bodyParts;
    public Transform attachedTo;
    public Transform attachedLimb;
    public bool matchPositionExactly;

    void LateUpdate()
    {
        if (attachedTo != null && matchPositionExactly) attachedLimb.position = attachedTo.position;
    }
}

public class RoundManager
{
    public static RoundManager Instance;
    public GameObject[] outsideAINodes = Array.Empty<GameObject>();
    public GameObject[] insideAINodes = Array.Empty<GameObject>();
    public bool GotNavMeshPositionResult;

    // A position within the radius of the ground (the nav mesh) lands on it.
    public Vector3 GetNavMeshPosition(Vector3 pos, NavMeshHit navHit, float sampleRadius, int areaMask)
    {
        GotNavMeshPositionResult = Math.Abs(pos.y) <= sampleRadius;
        return GotNavMeshPositionResult ? new Vector3(pos.x, 0f, pos.z) : pos;
    }
}

public class StartOfRound
{
    public const int PlayersLayer = 3;
    public static StartOfRound Instance;
    public readonly List<PlayerControllerB> allPlayerScripts = new();
    public int playersMask = 1 << PlayersLayer;

    public bool allPlayersDead => allPlayerScripts.All(player => player.isPlayerDead);
}
