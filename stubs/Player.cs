// Stand-in for the game's player (GameNetcodeStuff): health, damage and death, which leaves a body.
using System;
using Unity.Netcode;
using UnityEngine;

namespace GameNetcodeStuff;

public class PlayerControllerB : NetworkBehaviour
{
    public string playerUsername;
    public ulong playerClientId;
    public int health = 100;
    public bool isPlayerDead;
    public CauseOfDeath causeOfDeath;
    public Camera gameplayCamera;
    public bool inSpecialInteractAnimation;
    public EnemyAI inAnimationWithEnemy;
    public DeadBodyInfo deadBody;

    /// <summary>
    /// Ignores hasDamageSFX and callRPC, which in the game play a hurt sound and send the damage to
    /// other clients.
    /// </summary>
    public void DamagePlayer(int damageNumber, bool hasDamageSFX = true, bool callRPC = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown)
    {
        if (isPlayerDead) return;
        health = Math.Max(0, health - damageNumber);
        if (health == 0) KillPlayer(default, true, causeOfDeath);
    }

    public void KillPlayer(Vector3 bodyVelocity, bool spawnBody = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown)
    {
        if (isPlayerDead) return;
        isPlayerDead = true;
        health = 0;
        this.causeOfDeath = causeOfDeath;
        if (!spawnBody) return;
        deadBody = new GameObject(playerUsername + "'s body").AddComponent<DeadBodyInfo>();
        deadBody.transform.position = transform.position;
        deadBody.bodyParts = new[] { deadBody.transform };
    }
}
