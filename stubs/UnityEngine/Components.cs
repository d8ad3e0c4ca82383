// Stand-in for Unity's built-in components (UnityEngine): 2D physics with box triggers, camera,
// renderers, animator and audio. A plain stand-in: nothing is drawn and no sound is made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public bool freezeRotation;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
        }
    }

    public class Collider2D : Behaviour { }

    /// <summary>An axis-aligned box around the transform, scaled by it.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    /// <summary>
    /// Moves bodies by their velocity, then sends OnTriggerEnter2D and OnTriggerExit2D to both
    /// objects when two live box colliders start or stop overlapping.
    /// </summary>
    internal static class Physics2D
    {
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        private static readonly List<(Collider2D, Collider2D)> contacts = new List<(Collider2D, Collider2D)>();

        internal static void Simulate(float step)
        {
            foreach (var body in PlayerLoop.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
            {
                body.transform.position += (Vector3)(body.velocity * step);
            }
            var live = Colliders.Where(c => c.isActiveAndEnabled).ToList();
            foreach (var contact in contacts.Where(p => !Overlap(p.Item1, p.Item2)).ToList())
            {
                contacts.Remove(contact);
                Notify(contact, "OnTriggerExit2D");
            }
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    var pair = (live[i], live[j]);
                    if (live[i].gameObject == live[j].gameObject || contacts.Contains(pair) || !Overlap(live[i], live[j])) continue;
                    contacts.Add(pair);
                    Notify(pair, "OnTriggerEnter2D");
                }
            }
        }

        /// <summary>A collider that is disabled, deactivated or destroyed leaves its triggers.</summary>
        internal static void Remove(Collider2D collider)
        {
            foreach (var contact in contacts.Where(p => p.Item1 == collider || p.Item2 == collider).ToList())
            {
                contacts.Remove(contact);
                Notify(contact, "OnTriggerExit2D");
            }
        }

        /// <summary>The colliders of these objects leave their triggers.</summary>
        internal static void Leave(List<GameObject> objects)
        {
            Colliders.Where(c => objects.Contains(c.gameObject)).ToList().ForEach(Remove);
        }

        internal static void Clear()
        {
            Colliders.Clear();
            contacts.Clear();
        }

        /// <summary>Separating-axis test of two boxes turned by their rotation about z.</summary>
        private static bool Overlap(Collider2D a, Collider2D b)
        {
            var boxes = new[] { Frame(a), Frame(b) };
            Vector2 distance = a.transform.position - b.transform.position;
            foreach (var axis in boxes.SelectMany(box => new[] { box.Right, box.Up }))
            {
                float reach = boxes.Sum(box => box.Half.x * Mathf.Abs(Dot(box.Right, axis)) + box.Half.y * Mathf.Abs(Dot(box.Up, axis)));
                if (Mathf.Abs(Dot(distance, axis)) >= reach) return false;
            }
            return true;
        }

        /// <summary>A box's edge directions in the world and its half size.</summary>
        private static (Vector2 Right, Vector2 Up, Vector2 Half) Frame(Collider2D collider)
        {
            float angle = collider.transform.eulerAngles.z * Mathf.Deg2Rad, cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
            Vector2 size = ((BoxCollider2D)collider).size, scale = collider.transform.lossyScale;
            return (new Vector2(cos, sin), new Vector2(-sin, cos), new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) / 2);
        }

        private static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        private static void Notify((Collider2D, Collider2D) pair, string message)
        {
            var (a, b) = pair;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self.gameObject.activeInHierarchy) continue;
                foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    PlayerLoop.Send(behaviour, message, other);
                }
            }
        }
    }

    /// <summary>Orthographic; ScreenToWorldPoint maps pixels around the camera's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1280;
        public int pixelHeight = 720;

        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            var center = transform.position;
            return new Vector3(center.x + (position.x - pixelWidth / 2f) * unitsPerPixel, center.y + (position.y - pixelHeight / 2f) * unitsPerPixel, center.z + position.z);
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Color color = Color.white;

        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var value) ? value : Color.clear;
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Renderer : Component
    {
        private Material instance;

        /// <summary>This renderer's own material instance.</summary>
        public Material material => instance ?? (instance = new Material());
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Keeps the parameters; triggers stay set until reset, as no state machine consumes them.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters[name] = false;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && (bool)value;
    }

    /// <summary>A named blank placeholder: the game's art and sound are not part of its scripts.</summary>
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    /// <summary>Remembers what plays instead of making sound.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;

        public bool isPlaying { get; private set; }
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();

        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) => OneShots.Add(clip);
    }
}
