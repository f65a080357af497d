using System.Collections.Generic;
using UnityEngine;

/// <summary> The game's audio on CoreServices: one source for music, one for effects; the clips are blank placeholders. </summary>
public class SoundController : MonoBehaviour
{
    private AudioSource m_music;
    private AudioSource m_sound;
    private readonly Dictionary<string, AudioClip> m_clips = new Dictionary<string, AudioClip>();

    void Awake()
    {
        m_music = gameObject.AddComponent<AudioSource>();
        m_music.loop = true;
        m_sound = gameObject.AddComponent<AudioSource>();
    }

    void Start()
    {
        PersistenceController.Instance.AddOnRestoredCallback(delegate
        {
            SetMusicVolume((float)ProgressGameBase.s_gameState.m_musicVolume);
            SetSoundVolume((float)ProgressGameBase.s_gameState.m_soundVolume);
        });
    }

    private AudioClip Clip(string name)
    {
        AudioClip clip;
        if (!m_clips.TryGetValue(name, out clip))
        {
            clip = new AudioClip { name = name };
            m_clips.Add(name, clip);
        }
        return clip;
    }

    /// <summary> Starts the sound, cutting off the one playing. </summary>
    public void PlaySound(string name)
    {
        m_sound.clip = Clip(name);
        m_sound.Play();
    }

    /// <summary> Plays the sound over any that are playing. </summary>
    public void PlaySoundStackable(string name)
    {
        m_sound.PlayOneShot(Clip(name));
    }

    public void Mute()
    {
        m_music.mute = m_sound.mute = true;
    }

    public void UnMute()
    {
        m_music.mute = m_sound.mute = false;
    }

    public void SetMusicVolume(float volume)
    {
        m_music.volume = volume;
    }

    public void SetSoundVolume(float volume)
    {
        m_sound.volume = volume;
    }
}
