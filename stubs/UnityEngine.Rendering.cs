// Stand-in for Unity's renderer-side components: Camera (orthographic world/screen mapping), sprites and
// renderers (state only: nothing is drawn; `show` in the host prints them), Animator (parameters, and the
// animation events its clips would send, played after the clip's time), audio (prints what it plays),
// particles, text assets and 2D colliders (the shapes the EventSystem's raycast hits).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>A blank placeholder: art isn't part of this build.</summary>
        public static Sprite Create(string name) { return new Sprite { name = name }; }
    }

    public class Font : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text) { content = text; }

        public string text { get { return content; } }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        public static Camera main
        {
            get { return Engine.SceneComponents().OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera"); }
        }

        /// <summary>
        /// Ignores the camera's rotation and viewport rect, where Unity maps through its full view
        /// and projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2f + Screen.width / 2f,
                (p.y - c.y) / orthographicSize * Screen.height / 2f + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3(c.x + (s.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect,
                c.y + (s.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + s.z);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [SerializeField] private Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }

        /// <summary>Stand-in only: the project's sorting layers, back to front.</summary>
        public static readonly List<string> SortingLayers = new List<string> { "Default" };
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer
    {
        /// <summary>
        /// Does nothing, as no trail points are kept; Unity's Clear removes all points of the
        /// trail.
        /// </summary>
        public void Clear() { }
    }

    public sealed class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public sealed class AnimationClip : Object
    {
        public float length;
    }

    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>What a clip does when a parameter starts it: after its time, the events it sends and the state behaviours it enters and leaves.</summary>
    [Serializable]
    public sealed class AnimatorClip
    {
        public string parameter;
        public float length;
        public string[] events = new string[0];
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
    }

    public sealed class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>Stand-in only: set by the host from the clips of this animator's controller.</summary>
        public List<AnimatorClip> clips = new List<AnimatorClip>();

        /// <summary>
        /// Ids differ from Unity's; each name is remembered so the int overloads can map an id
        /// back, and an id never hashed here becomes its digits as a name.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = name.Aggregate(17, (h, ch) => unchecked(h * 31 + ch)) & 0x7fffffff;
            names[hash] = name;
            return hash;
        }

        private static string NameOf(int id) { return names.TryGetValue(id, out var n) ? n : id.ToString(); }

        /// <summary>
        /// Starts the matching clips at once and keeps no trigger, unlike Unity, which holds a
        /// trigger until a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { Play(name); }

        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (value) Play(name);
        }

        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }

        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }

        public bool GetBool(int id) { return GetBool(NameOf(id)); }

        private void Play(string parameter)
        {
            if (!isActiveAndEnabled) return;
            foreach (var clip in clips.Where(c => c.parameter == parameter))
            {
                foreach (var b in clip.behaviours) Engine.Call(() => b.OnStateEnter(this, default(AnimatorStateInfo), 0));
                Engine.Schedule(clip.length, () =>
                {
                    if (destroyed || !gameObject.activeInHierarchy) return;
                    foreach (var e in clip.events) gameObject.SendMessage(e);
                    foreach (var b in clip.behaviours) b.OnStateExit(this, default(AnimatorStateInfo), 0);
                });
            }
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>Plays nothing: prints each clip it starts, and counts a clip as playing for the clip's length.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        private float endsAt = -1f;

        public bool isPlaying { get { return Time.time < endsAt; } }

        public void Play()
        {
            endsAt = Time.time + (clip != null ? clip.length : 0f);
            Engine.Print("[sound] play " + (clip != null ? clip.name : name));
        }

        public void PlayOneShot(AudioClip oneShot) { Engine.Print("[sound] play " + oneShot.name); }

        public void Stop() { endsAt = -1f; }
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Stays true until Stop, while Unity's turns false by itself once a non-looping system has
        /// finished; nothing is emitted.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool Contains(Vector2 localPoint) { return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Contains(Vector2 p) { return Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Contains(Vector2 p) { return p.magnitude <= radius; }
    }

    public sealed class Canvas : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}
