// Stand-in for Unity's built-in components, UI, scene management and post-processing: only the
// members the game calls. No renderer, physics engine, animation system or audio device: an
// Animator keeps the values set on it, and an AudioSource prints the clip a player would hear.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 position => transform.position;

        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Parameters are only stored here, unlike Unity, which plays states from them; values
        /// stays null until the first set, and SetTrigger and Play keep just the last name under
        /// "trigger" and "state".
        /// </summary>
        public Dictionary<string, object> values;

        public void SetBool(string name, bool value) => Set(name, value);
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetTrigger(string name) => Set("trigger", name);
        public void Play(string stateName) => Set("state", stateName);

        private void Set(string name, object value) => (values ??= new Dictionary<string, object>())[name] = value;
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake;
        public bool isPlaying;
        private bool muted;
        private float level = 1;

        public bool mute
        {
            get => muted;
            set => Change(() => muted = value);
        }

        public float volume
        {
            get => level;
            set => Change(() => level = value);
        }

        private bool Audible => isPlaying && !muted && level > 0 && clip;

        public void Play()
        {
            isPlaying = true;
            if (Audible)
            {
                Host.Output($"sound: {clip.name}");
            }
        }

        public void Stop() => isPlaying = false;

        private void Change(System.Action change)
        {
            var was = Audible;
            change();
            if (!was && Audible)
            {
                Host.Output($"sound: {clip.name}");
            }
        }

        /// <summary>
        /// playOnAwake starts the sound in Start here, on the first frame, rather than when the
        /// source is enabled as in Unity.
        /// </summary>
        private void Start()
        {
            if (playOnAwake)
            {
                Play();
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color;
        public float fillAmount = 1;
        public Sprite sprite;
        /// <summary>
        /// Defaults to false here; Unity's Image starts with raycastTarget true.
        /// </summary>
        public bool raycastTarget;
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Host.RequestLoad(sceneBuildIndex);
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;

        public void Override(T x) => value = x;
    }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public ParameterOverride<bool> enabled = new ParameterOverride<bool>();
    }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
    }

    public sealed class PostProcessVolume
    {
        public PostProcessEffectSettings[] settings;
    }

    public sealed class PostProcessManager
    {
        public static readonly PostProcessManager instance = new PostProcessManager();

        public PostProcessVolume QuickVolume(int layer, float priority, params PostProcessEffectSettings[] settings) =>
            new PostProcessVolume { settings = settings };
    }
}
