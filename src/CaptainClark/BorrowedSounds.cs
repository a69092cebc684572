/*
 * Copies sound clips from two enemy prefabs already loaded in the game. Get scans every loaded
 * EnemyType, keeps the first prefab with a MouthDogAI and the first with a CrawlerAI, and copies
 * their clips into a new instance. The result is cached only when both prefabs were found;
 * otherwise the partial result is returned and the next call scans again.
 */
using System;
using UnityEngine;

namespace CaptainClark;

class BorrowedSounds
{
    /// <summary>
    /// Indexes into the dog's enemyBehaviourStates: the growl state supplies a voice clip, the
    /// lunge state a sound effect clip.
    /// </summary>
    const int DogGrowlState = 1;
    const int DogLungeState = 3;

    public AudioClip Breathing;
    public AudioClip Growl;
    public AudioClip Roar;
    public AudioClip Lunge;
    public AudioClip Bite;
    public AudioClip Chew;
    public AudioClip Death;
    /// <summary>
    /// Starts empty so callers get a zero-length array, not null, when no source is found.
    /// </summary>
    public AudioClip[] Hurt = Array.Empty<AudioClip>();
    public AudioClip[] Footsteps = Array.Empty<AudioClip>();

    static BorrowedSounds? found;

    public static BorrowedSounds Get()
    {
        if (found is not null)
        {
            return found;
        }

        MouthDogAI? dogPrefab = null;
        CrawlerAI? crawlerPrefab = null;
        foreach (var enemy in Resources.FindObjectsOfTypeAll<EnemyType>())
        {
            if (enemy.enemyPrefab == null)
            {
                continue;
            }

            if (dogPrefab == null)
            {
                dogPrefab = enemy.enemyPrefab.GetComponent<MouthDogAI>();
            }

            if (crawlerPrefab == null)
            {
                crawlerPrefab = enemy.enemyPrefab.GetComponent<CrawlerAI>();
            }
        }

        var borrowed = new BorrowedSounds();
        if (dogPrefab != null)
        {
            borrowed.Breathing = dogPrefab.breathingSFX;
            borrowed.Roar = dogPrefab.screamSFX;
            // Checking against the larger index, 3, also guarantees index 1 exists; with fewer
            // than four states both clips stay null.
            if (dogPrefab.enemyBehaviourStates.Length > DogLungeState)
            {
                borrowed.Growl = dogPrefab.enemyBehaviourStates[DogGrowlState].VoiceClip;
                borrowed.Lunge = dogPrefab.enemyBehaviourStates[DogLungeState].SFXClip;
            }

            // Passing true includes inactive children; the first event with any random clips
            // supplies the footsteps.
            foreach (var audio in dogPrefab.GetComponentsInChildren<PlayAudioAnimationEvent>(true))
            {
                if (audio.randomClips is { Length: > 0 })
                {
                    borrowed.Footsteps = audio.randomClips;
                    break;
                }
            }
        }

        if (crawlerPrefab != null)
        {
            borrowed.Bite = crawlerPrefab.bitePlayerSFX;
            borrowed.Chew = crawlerPrefab.eatPlayerSFX;
            borrowed.Death = crawlerPrefab.dieSFX;
            // Skipping null keeps the empty default array.
            if (crawlerPrefab.hitCrawlerSFX != null)
            {
                borrowed.Hurt = crawlerPrefab.hitCrawlerSFX;
            }
        }

        // Returning without caching lets a later call retry the scan.
        if (dogPrefab == null || crawlerPrefab == null)
        {
            Plugin.Logger.LogWarning("Could not find the Eyeless Dog or the Thumper to borrow sounds from. Captain Clark will be missing some of his.");
            return borrowed;
        }

        found = borrowed;
        return borrowed;
    }
}
