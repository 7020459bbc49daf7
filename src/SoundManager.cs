using UnityEngine;

/// <summary>
/// Survives scene loads, so a mute chosen on the menu holds in the level; a copy in a reloaded
/// menu removes itself.
/// </summary>
public class SoundManager : MonoBehaviour
{
    static SoundManager instance;

    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private AudioSource trackSource;

    public static SoundManager Instance => instance;
    public bool SfxOn { get; set; } = true;

    public bool TrackOn
    {
        get => !trackSource.mute;
        set => trackSource.mute = !value;
    }

    private void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlaySingle(AudioClip clip)
    {
        if (SfxOn && clip != null)
        {
            sfxSource.clip = clip;
            sfxSource.Play();
        }
    }

    public void PlayTrack(AudioClip clip)
    {
        trackSource.clip = clip;
        trackSource.Play();
    }

    public void PauseTrack()
    {
        trackSource.Stop();
    }
}
