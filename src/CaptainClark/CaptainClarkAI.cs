/*
 * Runs an enemy that roams, chases and attacks players, then crawls once badly hurt. Only the
 * owner runs the decisions in DoAIInterval, which moves between Roaming, Chasing and Attacking.
 * Attacks start on the owner but are played through ClientRpcs, so every client runs the swipe
 * hits or the Bite coroutine. Update on every client derives animation, voice and footsteps from
 * movement and the current state index. Bite sets inSpecialAnimationWithPlayer, which LateUpdate
 * uses to pin the victim; the body is then carried on bodyHoldPoint until DropBody. HitEnemy
 * lowers enemyHP, and the owner decides on death, crawling or cancelling a bite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;

namespace CaptainClark;

/// <summary>
/// Enemy AI implementation for the Captain.
/// </summary>
internal class CaptainClarkAI : EnemyAI
{   
    /// <summary>
    /// Hashed once; SetAnimatorBool only applies them when the animator actually defines the
    /// parameter.
    /// </summary>
    private static readonly int MovingParameter = Animator.StringToHash("moving");
    private static readonly int ChasingParameter = Animator.StringToHash("chasing");
    private static readonly int CrawlingParameter = Animator.StringToHash("crawling");

    // Shared locomotion states, used to time the footsteps against the walk/run clips.
    private static readonly int WalkState = Animator.StringToHash("Walk");
    private static readonly int RunState = Animator.StringToHash("Run");

    // Normalized clip time at which each locomotion clip's feet reach the floor.
    private static readonly float[] WalkStepPhases = { 0.05f, 0.65f };
    private static readonly float[] RunStepPhases = { 0.15f, 0.62f };

    // Local position of the carried body, relative to the model.
    private static readonly Vector3 BodyHoldPosition = new(0f, 1.3f, 0.41f);
    /// <summary>
    /// Started by the Roaming case when no search is running and AI nodes exist, and stopped when a
    /// player is spotted.
    /// </summary>
    private readonly AISearchRoutine roamSearch = new();

    private const float RoamSpeed = 2.2f;
    private const float ChaseSpeed = 4.6f;
    private const float CrawlSpeed = 3f;
    private const float SightRange = 30f;
    private const float SenseRange = 4f;
    private const float LoseTargetTime = 6f;
    /// <summary>
    /// Each hit subtracts its force, so 15 hits at force 1 kill, and the creature starts crawling
    /// after 12 of them, at 3 HP.
    /// </summary>
    private const int MaxHP = 15;
    private const int CrawlBelowHP = 3;
    private const int ShovelForce = 1;
    /// <summary>
    /// HitEnemy's default hitID, which this code treats as a hit without a weapon.
    /// </summary>
    private const int NoWeaponID = -1;
    private const float ModelHeight = 1.7f;
    private const float AttackReach = 1.33f;
    private const float BiteHoldDistance = 0.67f;
    private const float PlayerHeight = 2.6f;
    /// <summary>
    /// Used in Start with the model scale to place the bite hold point high enough to lift a player
    /// off the floor.
    /// </summary>
    private const float NeckHeight = 0.85f;
    private const float AttackCooldown = 1.5f;
    /// <summary>
    /// Players at or below this health get the bite; healthier players get the two-hit swipe.
    /// </summary>
    private const int BiteHealthThreshold = 60;
    private const int SwipeDamage = 40;
    /// <summary>
    /// Seconds from the start of an attack: swipe hits at 0.7 and 1.13 and ends at 1.6; the bite
    /// kills at 2.7, drops the body at 3.25 and ends at 4.17.
    /// </summary>
    private const float FirstSwipeTime = 0.7f;
    private const float SecondSwipeTime = 1.13f;
    private const float SwipeEndTime = 1.6f;
    private const float BiteTime = 2.7f;
    private const float BodyDropTime = 3.25f;
    private const float BiteEndTime = 4.17f;
    private const int CrawlContactDamage = 20;
    private const float CrawlContactInterval = 1f;
    /// <summary>
    /// Fractions of the standing collider height. For a height of 2 the crawling box is 0.74 high
    /// and 2.2 long, with its center 0.37 up.
    /// </summary>
    private const float CrawlColliderHeight = 0.37f;
    private const float CrawlColliderLength = 1.1f;
    private const float FootstepVolume = 0.6f;

    /// <summary>
    /// Aimed at the target's camera with LookAt; only its yaw is copied into the body rotation.
    /// </summary>
    public Transform turnCompass;
    /// <summary>
    /// Its position, localScale and rotation define the swipe hit box.
    /// </summary>
    public Transform attackArea;
    private Transform biteHoldPoint;
    private Transform bodyHoldPoint;
    /// <summary>
    /// The box on the EnemyAICollisionDetect child, resized while crawling; it stays null if there
    /// is none, and then no resizing happens.
    /// </summary>
    private BoxCollider hitCollider;
    /// <summary>
    /// Name hashes of every animator parameter, filled in Start.
    /// </summary>
    private readonly HashSet<int> animatorParameters = new();
    /// <summary>
    /// The standing box, captured in Start so that SetCrawlingClientRpc(false) can restore it.
    /// </summary>
    private Vector3 standingColliderSize;
    private Vector3 standingColliderCenter;
    /// <summary>
    /// A non-null value marks an attack in progress; each path that ends or stops a coroutine also
    /// clears its field.
    /// </summary>
    private Coroutine swipeCoroutine;
    private Coroutine biteCoroutine;
    private DeadBodyInfo heldBody;
    private bool crawling;
    /// <summary>
    /// Starts at -1, which matches no state, so the first UpdateVoice always picks an ambient clip
    /// without roaring.
    /// </summary>
    private int voiceState = -1;
    private float attackRange;
    private float lastSawTargetTime;
    /// <summary>
    /// Set when an attack starts and again when it ends or is cancelled, so the 1.5 s cooldown
    /// counts from the end of an attack.
    /// </summary>
    private float lastAttackTime;
    /// <summary>
    /// Grows every frame; OnCollideWithPlayer resets it to zero after each contact bite.
    /// </summary>
    private float timeSinceContactDamage;
    private Vector3 previousPosition;
    private float smoothedSpeed;

    // Drives the client-side audio; configured in Start.
    private BorrowedSounds sounds;

    // Tracks the active locomotion state so each newly entered state restarts the footstep cycle.
    private int footstepState;
    private float footstepCycleTime;

    /// <summary>
    /// True only while a bite coroutine is running and a player is held.
    /// </summary>
    private bool IsGrabbingPlayer => biteCoroutine != null && inSpecialAnimationWithPlayer != null;

    /// <summary>
    /// The values are cast to int and stored in currentBehaviourStateIndex.
    /// </summary>
    private enum State
    {
        Roaming,
        Chasing,
        Attacking,
    }

    /// <summary>
    /// Calls to this method are removed unless the DEBUG symbol is defined.
    /// </summary>
    [Conditional("DEBUG")]
    private void LogIfDebugBuild(string text) => Plugin.Logger.LogInfo(text);

    public override void Start()
    {
        base.Start();
        // The owner moves the creature onto the nav mesh within 15 units. The agent is disabled
        // during the move so it picks up the new transform position when it is enabled again.
        if (IsOwner && !agent.isOnNavMesh)
        {
            var position = RoundManager.Instance.GetNavMeshPosition(transform.position, default, 15f, agentMask);
            if (RoundManager.Instance.GotNavMeshPositionResult)
            {
                agent.enabled = false;
                transform.position = position;
                agent.enabled = true;
            }
        }
        // Positions above -80 are treated as outside.
        if (transform.position.y > -80f) SetEnemyOutside(true);

        enemyHP = MaxHP;

        sounds = BorrowedSounds.Get();
        dieSFX = sounds.Death;
        creatureVoice.loop = true;

        foreach (var parameter in creatureAnimator.parameters)
            animatorParameters.Add(parameter.nameHash);

        var modelTransform = creatureAnimator.transform;
        var scale = modelTransform.lossyScale.y;
        // Reach and neck height scale with the model. At scale 1.5, reach is 1.33 × 1.5 ≈ 2.0.
        attackRange = AttackReach * scale;
        // At scale 1: 0.85 × (1.7 − 2.6) is negative, so the result clamps to 0. At scale 2: 0.85
        // × (1.7 − 1.3) = 0.34.
        var neckHeight = Mathf.Max(0f, NeckHeight * (ModelHeight - PlayerHeight / scale));

        // Placed in front of the model and turned 180° so the held player faces the creature.
        biteHoldPoint = CreateChildPoint(modelTransform, "BiteHoldPoint",
            new Vector3(0f, neckHeight, BiteHoldDistance), Quaternion.Euler(0f, 180f, 0f));
        bodyHoldPoint = CreateChildPoint(modelTransform, "BodyHoldPoint", BodyHoldPosition, Quaternion.identity);

        previousPosition = transform.position;

        var collisionDetect = GetComponentInChildren<EnemyAICollisionDetect>();
        if (collisionDetect != null && collisionDetect.TryGetComponent(out BoxCollider boxCollider))
        {
            hitCollider = boxCollider;
            standingColliderSize = boxCollider.size;
            standingColliderCenter = boxCollider.center;
        }

        currentBehaviourStateIndex = (int)State.Roaming;
    }

    /// <summary>
    /// Parents without keeping the world position, then sets the given local pose directly.
    /// </summary>
    private Transform CreateChildPoint(Transform parent, string name, Vector3 localPosition, Quaternion localRotation)
    {
        var point = new GameObject(name).transform;
        point.SetParent(parent, false);
        point.localPosition = localPosition;
        point.localRotation = localRotation;
        return point;
    }

    /// <summary>
    /// Animation, voice and footsteps run on every client; stun handling and turning run only on
    /// the owner.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (isEnemyDead) return;

        timeSinceContactDamage += Time.deltaTime;

        // Derive movement from the per-frame displacement so every client animates
        // the same way, whether or not it owns the agent.
        var distance = (transform.position - previousPosition).magnitude;
        // The floor on deltaTime avoids dividing by zero on a zero-length frame.
        var speed = distance / Mathf.Max(Time.deltaTime, 0.0001f);
        previousPosition = transform.position;
        // Moves about 10·dt of the way toward the new speed each frame (about 17% at 60 fps), so a
        // single jittery frame does not toggle the moving flag around 0.3.
        smoothedSpeed = Mathf.Lerp(smoothedSpeed, speed, 10f * Time.deltaTime);
        SetAnimatorBool(MovingParameter, smoothedSpeed > 0.3f);
        // True in both Chasing and Attacking.
        SetAnimatorBool(ChasingParameter, currentBehaviourStateIndex != (int)State.Roaming);

        UpdateVoice();
        PlayFootsteps();

        if (!IsOwner) return;

        // While stunned, the creature stands still, lets go of any held player and skips the
        // turning below.
        if (stunNormalizedTimer > 0f)
        {
            agent.speed = 0f;
            if (IsGrabbingPlayer) CancelBiteClientRpc();
            return;
        }

        if (targetPlayer != null && currentBehaviourStateIndex == (int)State.Attacking)
        {
            turnCompass.LookAt(targetPlayer.gameplayCamera.transform.position);
            // Rotates only around the vertical axis, easing at 4·dt per frame toward the target's
            // yaw.
            transform.rotation = Quaternion.Lerp(transform.rotation,
                Quaternion.Euler(new Vector3(0f, turnCompass.eulerAngles.y, 0f)), 4f * Time.deltaTime);
        }
    }

    // Roar when first spotting the player, growl while chasing or attacking and breathe while roaming.
    private void UpdateVoice()
    {
        // Acts only when the state changes.
        if (currentBehaviourStateIndex == voiceState) return;

        // Only a direct change from Roaming to Chasing roars; coming back to Chasing from
        // Attacking does not.
        var alerted = voiceState == (int)State.Roaming && currentBehaviourStateIndex == (int)State.Chasing;
        voiceState = currentBehaviourStateIndex;

        var ambient = voiceState == (int)State.Roaming ? sounds.Breathing : sounds.Growl;
        // Chasing and Attacking share the growl, so the clip is not restarted between them.
        if (ambient != null && creatureVoice.clip != ambient)
        {
            creatureVoice.clip = ambient;
            creatureVoice.Play();
        }

        if (alerted) PlayOneShot(creatureVoice, sounds.Roar);
    }

    // Samples the locomotion clip each frame and plays a step whenever the normalized time crosses
    // one of the clip's feet-on-ground phases. A newly entered state only starts counting from its
    // first sampled frame.
    private void PlayFootsteps()
    {
        var current = creatureAnimator.GetCurrentAnimatorStateInfo(0);
        var phases = current.shortNameHash == WalkState ? WalkStepPhases
            : current.shortNameHash == RunState ? RunStepPhases
            : null;

        var time = current.normalizedTime;
        // Compares with the previous frame only while the same state is still playing, so a newly
        // entered state never uses the old state's time. An empty footstep array skips this, since
        // there would be no index to pick.
        if (phases != null && current.shortNameHash == footstepState && sounds.Footsteps.Length != 0)
        {
            foreach (var phase in phases)
            {
                // Detects a crossing. With phase 0.65, going from time 0.6 to 0.7 gives
                // floor(−0.05) = −1 and then floor(0.05) = 0, so a step plays. Looping time keeps
                // rising: 0.98 → 1.05 crosses phase 0.05 the same way.
                if (Mathf.Floor(time - phase) > Mathf.Floor(footstepCycleTime - phase))
                    PlayOneShot(creatureSFX, sounds.Footsteps[UnityEngine.Random.Range(0, sounds.Footsteps.Length)],
                        FootstepVolume);
            }
        }

        footstepState = current.shortNameHash;
        footstepCycleTime = time;
    }

    private static void PlayOneShot(AudioSource source, AudioClip clip, float volume = 1f)
    {
        // A missing clip is skipped without sound.
        if (clip != null) source.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Runs on every client after all Update calls, so the pin wins over the held player's own
    /// movement that frame.
    /// </summary>
    private void LateUpdate()
    {
        // Pin the held player to the bite hold point.
        if (inSpecialAnimationWithPlayer != null)
        {
            inSpecialAnimationWithPlayer.transform.position = biteHoldPoint.position;
            inSpecialAnimationWithPlayer.transform.rotation = biteHoldPoint.rotation;
        }
    }

    // Behaviour decisions run on the authoritative client only.
    public override void DoAIInterval()
    {
        base.DoAIInterval();
        if (isEnemyDead || StartOfRound.Instance.allPlayersDead) return;

        switch (currentBehaviourStateIndex)
        {
            case (int)State.Roaming:
                agent.speed = RoamSpeed;

                // Roaming only starts a new search when none is running and the level has AI
                // nodes.
                if (!roamSearch.inProgress && allAINodes != null && allAINodes.Length != 0)
                    StartSearch(transform.position, roamSearch);

                if (FoundClosestPlayerInRange(SightRange, SenseRange))
                {
                    StopSearch(roamSearch);
                    // Resetting the timestamp gives the chase the full 6 s before a lost target
                    // counts as gone.
                    lastSawTargetTime = Time.time;
                    SwitchToBehaviourState((int)State.Chasing);
                }
                break;

            case (int)State.Chasing:
                agent.speed = crawling ? CrawlSpeed : ChaseSpeed;

                // Losing the target clears the pursuit and returns to roaming.
                if (!KeepOrFindTarget())
                {
                    targetPlayer = null;
                    movingTowardsTargetPlayer = false;
                    SwitchToBehaviourState((int)State.Roaming);
                    break;
                }

                SetMovingTowardsTargetPlayer(targetPlayer);
                // Never attacks while crawling; contact damage takes over in that case.
                if (!crawling
                    && Vector3.Distance(transform.position, targetPlayer.transform.position) < attackRange
                    && Time.time - lastAttackTime > AttackCooldown)
                {
                    StartAttack();
                }
                break;

            case (int)State.Attacking:
                // The attack coroutines end this state; here the creature only stands still.
                agent.speed = 0f;
                break;
        }
    }

    // Looks for a visible player first, falling back to any player within the shorter sense range.
    private bool FoundClosestPlayerInRange(float range, float senseRange)
    {
        // Checks line of sight first. Without it, any closest player counts, but only within
        // senseRange: a hidden player 10 units away is ignored, while one 3 units away is caught.
        TargetClosestPlayer(requireLineOfSight: true);
        if (targetPlayer == null)
        {
            TargetClosestPlayer();
            range = senseRange;
        }

        return targetPlayer != null && Vector3.Distance(transform.position, targetPlayer.transform.position) < range;
    }

    // Keeps the previous target for a while after losing sight of it.
    private bool KeepOrFindTarget()
    {
        // Saved because the retargeting call may change targetPlayer. Restoring the previous
        // target keeps the chase going: if sight was lost at t = 10, this still returns true at 15
        // but false after 16.
        var previous = targetPlayer;
        if (TargetClosestPlayer(bufferDistance: 3f, requireLineOfSight: true))
        {
            lastSawTargetTime = Time.time;
            return true;
        }

        if (previous == null || !PlayerIsTargetable(previous))
            return false;

        targetPlayer = previous;
        return Time.time - lastSawTargetTime < LoseTargetTime;
    }

    // Picks the attack animation by the victim's health and starts its coroutine.
    private void StartAttack()
    {
        lastAttackTime = Time.time;

        // The bite goes through a ClientRpc so every client runs the grab. The swipe coroutine
        // runs only here on the owner and sends its own RPCs.
        if (targetPlayer.health <= BiteHealthThreshold)
        {
            BeginBiteClientRpc((int)targetPlayer.playerClientId);
            return;
        }

        swipeCoroutine = StartCoroutine(SwipeAttack());
    }

    private IEnumerator SwipeAttack()
    {
        // Timeline: trigger at 0 s, hits at 0.7 and 1.13 s (waits of 0.7 and 0.43 s), end at 1.6 s
        // after a further 0.47 s.
        SwitchToBehaviourState((int)State.Attacking);

        // Clients animate, play the swing sound and resolve the hits. A stun skips the pending hit.
        BeginSwipeClientRpc();
        yield return new WaitForSeconds(FirstSwipeTime);

        if (stunNormalizedTimer <= 0f) SwipeHitClientRpc();

        yield return new WaitForSeconds(SecondSwipeTime - FirstSwipeTime);

        if (stunNormalizedTimer <= 0f) SwipeHitClientRpc();

        yield return new WaitForSeconds(SwipeEndTime - SecondSwipeTime);

        // Clears the flag and restarts the cooldown from the end of the swing before resuming the
        // chase.
        swipeCoroutine = null;
        lastAttackTime = Time.time;
        SwitchToBehaviourState((int)State.Chasing);
    }

    // Runs on every client so the held player and the carried body stay in sync.
    private IEnumerator Bite(PlayerControllerB victim)
    {
        // Switches state locally because this runs on each client, not only on the owner.
        SwitchToBehaviourStateOnLocalClient((int)State.Attacking);
        inSpecialAnimationWithPlayer = victim;
        victim.inSpecialInteractAnimation = true;
        victim.inAnimationWithEnemy = this;
        // A crawling creature still grabs and kills, but skips the standing bite animation.
        if (!crawling)
        {
            creatureAnimator.ResetTrigger("cancelAttack");
            SetAnimatorTrigger("bite");
        }
        PlayOneShot(creatureSFX, sounds.Bite);

        yield return new WaitForSeconds(BiteTime);
        victim.KillPlayer(
           default,
           causeOfDeath: CauseOfDeath.Mauling);
        PlayOneShot(creatureSFX, sounds.Chew);
        CancelSpecialAnimationWithPlayer();

        // The dead body is spawned shortly after the kill, so wait for it until the drop time.
        var killTime = Time.time;
        // Waits at most 0.55 s (3.25 − 2.7) for the body to appear.
        yield return new WaitUntil(() => victim.deadBody != null || Time.time - killTime > BodyDropTime - BiteTime);

        if (victim.deadBody != null)
        {
            heldBody = victim.deadBody;
            heldBody.attachedTo = bodyHoldPoint;
            heldBody.attachedLimb = heldBody.bodyParts[0];
            heldBody.matchPositionExactly = true;
        }

        // Uses whatever part of the 0.55 s is left. If the body appeared after 0.2 s, this waits
        // 0.35 s.
        yield return new WaitForSeconds(Mathf.Max(0f, BodyDropTime - BiteTime - (Time.time - killTime)));
        DropBody();

        // Leaves 0.92 s for the end of the animation.
        yield return new WaitForSeconds(BiteEndTime - BodyDropTime);

        biteCoroutine = null;
        lastAttackTime = Time.time;
        // Only the owner changes the networked state; after a kill the creature goes back to
        // roaming rather than chasing.
        if (IsOwner) SwitchToBehaviourState((int)State.Roaming);
    }

    /// <summary>
    /// Safe to call repeatedly; it does nothing when no body is held.
    /// </summary>
    private void DropBody()
    {
        if (heldBody == null) return;

        heldBody.attachedTo = null;
        heldBody.attachedLimb = null;
        heldBody.matchPositionExactly = false;
        heldBody = null;
    }

    public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
    {
        base.HitEnemy(force, playerWhoHit, playHitSFX, hitID);
        if (isEnemyDead) return;

        enemyHP -= force;

        // Zero-force and fatal hits make no hurt sound.
        if (force > 0 && enemyHP > 0 && sounds.Hurt.Length != 0)
            PlayOneShot(creatureVoice, sounds.Hurt[UnityEngine.Random.Range(0, sounds.Hurt.Length)]);

        // Death, crawling and bite cancelling are decided by the owner only.
        if (!IsOwner) return;

        if (enemyHP <= 0)
        {
            KillEnemyOnOwnerClient();
            return;
        }

        // A strong hit is one above shovel force, or shovel force dealt with a weapon.
        var strongHit = force > ShovelForce || (force == ShovelForce && hitID != NoWeaponID);

        // Starts crawling once health drops low.
        if (!crawling && enemyHP <= CrawlBelowHP)
        {
            DropToFloor();
            return;
        }

        if (IsGrabbingPlayer && strongHit) CancelBiteClientRpc();
    }

    // Cancels any attack in progress and starts crawling.
    private void DropToFloor()
    {
        if (IsGrabbingPlayer) CancelBiteClientRpc();

        // Stopping the coroutine by hand skips its pending hits and its own cleanup, so that
        // cleanup is repeated here.
        if (swipeCoroutine != null)
        {
            StopCoroutine(swipeCoroutine);
            swipeCoroutine = null;
            lastAttackTime = Time.time;
            SwitchToBehaviourState((int)State.Chasing);
        }

        SetCrawlingClientRpc(true);
    }

    public override void OnCollideWithPlayer(Collider other)
    {
        // Only while crawling, and only players in front of the creature take contact damage.
        if (!crawling || timeSinceContactDamage < CrawlContactInterval) return;

        var player = MeetsStandardPlayerCollisionConditions(other);
        // A negative local z means the player is behind the creature.
        if (player == null || transform.InverseTransformPoint(player.transform.position).z < 0f)
            return;

        timeSinceContactDamage = 0f;
        PlayOneShot(creatureSFX, sounds.Bite);
        player.DamagePlayer(CrawlContactDamage, true, true, CauseOfDeath.Mauling);
    }

    /// <summary>
    /// Stops the voice and both attack coroutines and frees any carried body before the base death
    /// handling.
    /// </summary>
    public override void KillEnemy(bool destroy = false)
    {
        creatureVoice.Stop();
        if (swipeCoroutine != null)
        {
            StopCoroutine(swipeCoroutine);
            swipeCoroutine = null;
        }
        if (biteCoroutine != null)
        {
            StopCoroutine(biteCoroutine);
            biteCoroutine = null;
        }
        DropBody();
        base.KillEnemy(destroy);
    }

    // Guarded against state machines that don't define a parameter.
    private void SetAnimatorTrigger(string animationName)
    {
        // Hashes the name on each call so that missing triggers are skipped.
        if (animatorParameters.Contains(Animator.StringToHash(animationName)))
            creatureAnimator.SetTrigger(animationName);
    }
    
    private void SetAnimatorBool(int parameter, bool value)
    {
        if (animatorParameters.Contains(parameter)) creatureAnimator.SetBool(parameter, value);
    }

    // Starts the swipe animation and sound on every client.
    [ClientRpc]
    public void BeginSwipeClientRpc()
    {
        SetAnimatorTrigger("swingAttack");
        PlayOneShot(creatureSFX, sounds.Lunge);
    }

    // Frames where a swipe can connect with a player inside the attack area.
    [ClientRpc]
    public void SwipeHitClientRpc()
    {
        // Uses the attack area's localScale as the half extents of the box. Only the first player
        // that passes the collision check takes the 40 damage.
        var hits = Physics.OverlapBox(attackArea.position, attackArea.localScale, attackArea.rotation,
            StartOfRound.Instance.playersMask);
        if (hits.Length != 0)
        {
            foreach (var hit in hits)
            {
                var player = MeetsStandardPlayerCollisionConditions(hit);
                if (player != null)
                {
                    player.DamagePlayer(SwipeDamage, true, true, CauseOfDeath.Mauling);
                    break;
                }
            }
        }
    }

    [ClientRpc]
    public void BeginBiteClientRpc(int playerId)
    {
        // Starting a bite restarts any bite already running on this client.
        if (biteCoroutine != null) StopCoroutine(biteCoroutine);
        biteCoroutine = StartCoroutine(Bite(StartOfRound.Instance.allPlayerScripts[playerId]));
    }

    [ClientRpc]
    public void CancelBiteClientRpc()
    {
        // Does nothing without a running bite. Otherwise it releases the player, drops the body,
        // resets the cooldown and sends the owner back to chasing.
        if (biteCoroutine == null) return;

        StopCoroutine(biteCoroutine);
        biteCoroutine = null;
        CancelSpecialAnimationWithPlayer();
        DropBody();
        if (!crawling) SetAnimatorTrigger("cancelAttack");
        lastAttackTime = Time.time;
        if (IsOwner && !isEnemyDead) SwitchToBehaviourState((int)State.Chasing);
    }

    [ClientRpc]
    public void SetCrawlingClientRpc(bool value)
    {
        crawling = value;
        SetAnimatorBool(CrawlingParameter, value);
        if (hitCollider != null)
        {
            var height = standingColliderSize.y;

            // Keeps the width. Height and length become fractions of the standing height, and the
            // box sits on the floor. Switching back restores the saved size and center.
            hitCollider.size = value
                ? new Vector3(standingColliderSize.x, height * CrawlColliderHeight, height * CrawlColliderLength)
                : standingColliderSize;
            hitCollider.center = value
                ? new Vector3(0f, height * CrawlColliderHeight * 0.5f, 0f)
                : standingColliderCenter;
        }
    }
}
