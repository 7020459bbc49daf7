/*
 * Mutes the linked audio source on enable whenever a sound manager exists and has sound effects
 * switched off.
 */
using UnityEngine;

public class AmbientSound : MonoBehaviour
{
    [SerializeField] private AudioSource source;

    private void Reset()
    {
        source = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        if (SoundManager.Instance)
        {
            source.mute = !SoundManager.Instance.SfxOn;
        }
    }
}
