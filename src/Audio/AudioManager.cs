/*
 * Plays sound effects by name through a single AudioSource, created on first use, and caches one
 * clip per name. Delayed play goes through TimerUtility on game time. A static flag mutes every
 * new request.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects by name through one AudioSource, unless they are muted.
/// </summary>
public static class AudioManager
{
    private static bool audible = true;
    private static AudioSource source;
    private static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    private static AudioSource Source
    {
        get
        {
            // The source is created on first use on an object kept across scene loads, so every
            // call shares it.
            if (source == null)
            {
                var go = new GameObject("AudioManager");
                Object.DontDestroyOnLoad(go);
                source = go.AddComponent<AudioSource>();
            }
            return source;
        }
    }

    public static void TriggerSfx(string sfxName)
    {
        if (!audible)
        {
            return;
        }
        AudioClip clip;
        if (!clips.TryGetValue(sfxName, out clip))
        {
            // A name not yet cached gets a new clip of one sample, one channel, 44100 Hz, not
            // streamed. It is stored so later calls with that name reuse it.
            clip = AudioClip.Create(sfxName, 1, 1, 44100, false);
            clips[sfxName] = clip;
        }
        Source.PlayOneShot(clip);
    }

    public static void TriggerSfxDelayed(string sfxName, float seconds)
    {
        // The mute flag is read when the timer fires, not when it is registered.
        TimerUtility.Instance.RegisterTimer(seconds, CountdownScope.Game, param => TriggerSfx(sfxName));
    }

    public static void TriggerSfxMute(bool audible)
    {
        AudioManager.audible = audible;
    }
}
