// Stand-in for the Unity engine's value types, static services and attributes: only the members
// the game calls. Time steps 0.02 s a frame; input comes from Host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);
        /// <summary>
        /// A zero vector divides zero by zero here and gives NaN components, while Unity returns a
        /// zero vector when one is too small to normalize.
        /// </summary>
        public Vector2 normalized => new Vector2(x / magnitude, y / magnitude);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Linear between keys, flat outside them.
    /// </summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            var next = Array.FindIndex(keys, k => k.time >= time);
            if (next <= 0)
            {
                return keys[next < 0 ? keys.Length - 1 : 0].value;
            }
            var (a, b) = (keys[next - 1], keys[next]);
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + (max - min) * (float)random.NextDouble();
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Read-only and fixed here, while Unity lets a script set fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float unscaledDeltaTime => fixedDeltaTime;
        public static float deltaTime => unscaledDeltaTime * timeScale;
    }

    public enum KeyCode
    {
        None,
        Alpha1,
        Alpha2,
        Alpha3,
        Tab,
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key);
        public static float GetAxis(string axisName) => Host.axes.GetValueOrDefault(axisName);
    }

    public static class Physics
    {
        /// <summary>
        /// Every active collider whose position lies within radius of the ray.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius) =>
            Object.FindObjectsOfType<Collider>().Where(c =>
            {
                var offset = c.transform.position - ray.origin;
                return (offset - ray.direction * Math.Max(0, Vector3.Dot(offset, ray.direction))).magnitude <= radius;
            }).Select(c => new RaycastHit { transform = c.transform }).ToArray();
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Output($"log: {message}");
    }

    public static class Application
    {
        /// <summary>
        /// Only sets Host.QuitRequested, while Unity closes the running player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing in this stub, while Unity draws a wire sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, while Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }
}
