/*
 * Plays each game sound through an AudioSource that is made on first use and kept. PlaySound,
 * PauseSound and UnPauseSound all go through GetSource, which makes a child object named after the
 * sound, gives it the clip at that sound's index in Clips and caches it in Sources. Later calls
 * for the same sound reuse and reconfigure that one source, so playing a sound again restarts it
 * rather than layering a second copy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds, each through its own AudioSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public enum SoundList
    {
        MenuMusic,
        Radio_OnScene1,
        Radio_OnScene2,
        Radio_PromptJob1,
        Radio_PromptJob2,
        Radio_PromptJob3,
        Radio_PromptJob4,
        Radio_AcceptJob1,
        Radio_AcceptJob2,
        SirenStinger,
        SirenWail,
        SirenYelp
    }

    // Indexed by SoundList.
    public List<AudioClip> Clips = new List<AudioClip>();

    private Dictionary<SoundList, AudioSource> Sources = new Dictionary<SoundList, AudioSource>();

    private void Awake()
    {
        // Only the first SoundManager to wake becomes Instance; a later one leaves it unchanged.
        Instance = Instance == null ? this : Instance;
    }

    public void PlaySound(SoundList Sound, float Volume, float Pitch, bool Loop)
    {
        AudioSource Source = GetSource(Sound);
        Source.volume = Volume;
        Source.pitch = Pitch;
        Source.loop = Loop;
        Source.Play();
    }

    /// <summary>
    /// This overload sets only the position, so volume, pitch and loop stay as the last call for
    /// this sound left them.
    /// </summary>
    public void PlaySound(SoundList Sound, Vector3 Position)
    {
        AudioSource Source = GetSource(Sound);
        Source.transform.position = Position;
        Source.Play();
    }

    public void PauseSound(SoundList Sound)
    {
        GetSource(Sound).Pause();
    }

    public void UnPauseSound(SoundList Sound)
    {
        GetSource(Sound).UnPause();
    }

    private AudioSource GetSource(SoundList Sound)
    {
        AudioSource Source;

        // Each sound has a child object of its own, so a sound placed in the world moves no other.
        if (!Sources.TryGetValue(Sound, out Source))
        {
            GameObject SourceObject = new GameObject(Sound.ToString());
            SourceObject.transform.SetParent(transform, false);
            Source = SourceObject.AddComponent<AudioSource>();
            // The cast follows the enum's declared order, so MenuMusic reads Clips[0] and
            // SirenYelp reads Clips[11]; Clips needs an entry at every index that is played.
            Source.clip = Clips[(int)Sound];
            Sources[Sound] = Source;
        }

        return Source;
    }
}
