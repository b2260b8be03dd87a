/*
 * Plays every sound of the game through AudioSources it adds to its own GameObject in Awake. There
 * is one looping source for music, one shared source for one-shot sounds, and one extra source for
 * each looping sound, kept in a list. Awake must run before any play or stop call, since the
 * sources only exist from then on. PlaySound and PlayMusic check the player's settings at each
 * call and do nothing for a null clip. StopSound and StopMusic stop without checking them.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Core;

/// <summary>
/// Plays the game's music and sounds, following the player's sound and music settings.
/// The clips are set on the SoundManager prefab.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke up last; DontDestroyOnLoad keeps that object alive
    /// across scene loads.
    /// </summary>
    public static SoundManager i;

    // Music and stingers
    public AudioClip ambient_loop;
    public AudioClip music_battle;
    public AudioClip music_manage;
    public AudioClip stinger_defeat;
    public AudioClip stinger_retreat;
    public AudioClip stinger_victory;

    // Jingles and buttons
    public AudioClip sfx_jingle_logo_company;
    public AudioClip sfx_jingle_logo_game;
    public AudioClip sfx_button_general;
    public AudioClip sfx_button_negative;

    // Map and buildings
    public AudioClip sfx_block_add;
    public AudioClip sfx_block_remove;
    public AudioClip sfx_building_destruction_generic;
    public AudioClip sfx_building_destruction_stronghold;
    public AudioClip sfx_building_drop;
    public AudioClip sfx_building_move;
    public AudioClip sfx_building_upgrade;
    public AudioClip sfx_construction_complete;
    public AudioClip sfx_research_complete;
    public AudioClip sfx_expedition_complete;
    public AudioClip sfx_hatch;
    public AudioClip sfx_horn;
    public AudioClip sfx_pit_complete;

    // Troops
    public AudioClip sfx_troop_complete;
    public AudioClip sfx_troop_enemy_die;
    public AudioClip sfx_troop_player_die;
    public AudioClip sfx_troop_spawn;

    // Defenses
    public AudioClip sfx_ballista_fire;
    public AudioClip sfx_catapult_fire;
    public AudioClip sfx_catapult_hit;

    // Resources
    public AudioClip sfx_collect_food;
    public AudioClip sfx_collect_gem;
    public AudioClip sfx_collect_gold;
    public AudioClip sfx_collect_mana;
    public AudioClip sfx_increase_food;
    public AudioClip sfx_increase_gem;
    public AudioClip sfx_increase_gold;
    public AudioClip sfx_increase_mana;
    public AudioClip sfx_mine_food;
    public AudioClip sfx_mine_gem;
    public AudioClip sfx_mine_gem_02;
    public AudioClip sfx_mine_gold;
    public AudioClip sfx_mine_mana;

    // Building selection
    public AudioClip sfx_select_academy;
    public AudioClip sfx_select_barbarian;
    public AudioClip sfx_select_bastion;
    public AudioClip sfx_select_food_storage;
    public AudioClip sfx_select_gold_storage;
    public AudioClip sfx_select_hatchery;
    public AudioClip sfx_select_house;
    public AudioClip sfx_select_mana_storage;
    public AudioClip sfx_select_stronghold;
    public AudioClip sfx_select_tower;
    public AudioClip sfx_select_workshop;

    // Units
    public AudioClip sfx_archer_hit;
    public AudioClip sfx_archer_shout;
    public AudioClip sfx_beast_hit;
    public AudioClip sfx_beast_shout;
    public AudioClip sfx_dragon_hit;
    public AudioClip sfx_dragon_shout;
    public AudioClip sfx_swordsman_hit;
    public AudioClip sfx_swordsman_shout;
    public AudioClip sfx_thief_hit;
    public AudioClip sfx_thief_shout;
    public AudioClip sfx_wraith_hit;
    public AudioClip sfx_wraith_fire;

    /// <summary>
    /// Holds one music at a time; PlayMusic swaps its clip, and loop is set once in Awake.
    /// </summary>
    private AudioSource musicSource;
    /// <summary>
    /// Used only with PlayOneShot, so one-shot sounds overlap on it instead of cutting each other
    /// off.
    /// </summary>
    private AudioSource soundSource;
    /// <summary>
    /// At most one source per clip: PlaySound reuses the entry whose clip matches, and StopSound
    /// destroys and removes it.
    /// </summary>
    private List<AudioSource> loopSources;

    private void Awake()
    {
        i = this;
        DontDestroyOnLoad(gameObject);

        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        soundSource = gameObject.AddComponent<AudioSource>();
        loopSources = new List<AudioSource>();
    }

    /// <summary>
    /// Plays a sound once, or keeps it looping, when the sound setting is on.
    /// </summary>
    public void PlaySound(AudioClip clip, bool loop = false)
    {
        // Turning the sound setting off only blocks new sounds; loops already playing keep going
        // until StopSound.
        if (clip == null || !PlayerConfig.Instance.Sound)
        {
            return;
        }

        if (!loop)
        {
            soundSource.PlayOneShot(clip);
            return;
        }

        // A second request for a looping clip reuses its source and restarts it only if it was
        // stopped, so loops never stack.
        foreach (AudioSource source in loopSources)
        {
            if (source.clip == clip)
            {
                if (!source.isPlaying)
                {
                    source.Play();
                }
                return;
            }
        }

        // The new source stays on the GameObject until StopSound destroys it.
        AudioSource loopSource = gameObject.AddComponent<AudioSource>();
        loopSource.clip = clip;
        loopSource.loop = true;
        loopSource.Play();
        loopSources.Add(loopSource);
    }

    /// <summary>
    /// Plays two sounds of one action (a unit's hit and shout): one of them picked at random, or both.
    /// </summary>
    public void PlaySounds(AudioClip first, AudioClip second, bool pickOne)
    {
        // With pickOne false both sounds play at once on the one-shot source. Otherwise the
        // integer Random.Range(0, 2) excludes 2 and gives 0 or 1, so each sound has a one-in-two
        // chance.
        if (!pickOne)
        {
            PlaySound(first);
            PlaySound(second);
        }
        else if (Random.Range(0, 2) == 0)
        {
            PlaySound(first);
        }
        else
        {
            PlaySound(second);
        }
    }

    /// <summary>
    /// Stops a looping sound.
    /// </summary>
    public void StopSound(AudioClip clip)
    {
        // Walks backwards so RemoveAt never shifts an unvisited entry; a clip that was never
        // looped matches nothing, and the call does nothing.
        for (int index = loopSources.Count - 1; index >= 0; index--)
        {
            if (loopSources[index].clip == clip)
            {
                loopSources[index].Stop();
                // Destroying the component removes it from the GameObject, and dropping it from
                // the list lets PlaySound create a fresh one next time.
                Destroy(loopSources[index]);
                loopSources.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Plays a music in a loop in place of the current one, when the music setting is on.
    /// </summary>
    public void PlayMusic(AudioClip clip)
    {
        if (clip == null || !PlayerConfig.Instance.Music)
        {
            return;
        }

        // The same clip already playing is left alone, so a repeated PlayMusic does not restart
        // it; if it was stopped, the steps below start it over from the beginning.
        if (musicSource.clip == clip && musicSource.isPlaying)
        {
            return;
        }

        musicSource.Stop();
        musicSource.clip = clip;
        musicSource.Play();
    }

    /// <summary>
    /// Stops the music.
    /// </summary>
    public void StopMusic()
    {
        // The clip stays assigned; a later PlayMusic with it plays again, since isPlaying is then
        // false.
        musicSource.Stop();
    }
}
