/*
 * Holds an array of clips set in the editor and hands out one picked at random, either through a
 * property or by implicit conversion wherever an AudioClip is expected.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AudioClipCollection", menuName = "Data/References/Audio Clip Collection")]
public class AudioClipCollection : ScriptableObject
{
    [SerializeField] private AudioClip[] audioClips;

    public AudioClip RandomClip
    {
        get
        {
            if (audioClips.Length == 0)
            {
                return null;
            }
            // The integer overload of Range excludes its upper bound, so with three clips the
            // index is 0, 1 or 2.
            return audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
        }
    }

    public static implicit operator AudioClip(AudioClipCollection values)
    {
        // A null or destroyed asset converts to a null clip rather than throwing.
        if (values != null)
        {
            return values.RandomClip;
        }
        return null;
    }
}
