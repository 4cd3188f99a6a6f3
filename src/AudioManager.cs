using UnityEngine;

/// <summary>
/// Plays the background music on its own source.
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
    private AudioSource _music;

    private void Awake()
    {
        _music = gameObject.AddComponent<AudioSource>();
    }

    public void PlayBgMusic(AudioClip clip)
    {
        _music.clip = clip;
        _music.loop = true;
        _music.Play();
    }

    public void StopAll(bool fadeOut)
    {
        _music.Stop();
    }
}
