// Stand-in for the Unity engine's built-in components and assets (UnityEngine): camera, box
// colliders and physics, renderers and materials, animator, particles and audio. Nothing is drawn
// or heard: audio writes one line per start, so a run can be read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        // Seconds a clip plays when it does not loop; 0 plays until stopped.
        public float length;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = 2000;

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        Material sharedmaterial;
        [NonSerialized]
        bool ownmaterial;

        /// <summary>
        /// The first read hands out a copy of its own, so changing it leaves other renderers alone.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownmaterial && sharedmaterial != null)
                {
                    sharedmaterial = new Material(sharedmaterial);
                    ownmaterial = true;
                }
                return sharedmaterial;
            }
            set
            {
                if (!ReferenceEquals(value, sharedmaterial))
                {
                    sharedmaterial = value;
                    ownmaterial = false;
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        // Looks straight down: screen point (x, y) shows ground point x, z = y.
        public Ray ScreenPointToRay(Vector3 p)
        {
            // The camera's position, rotation and projection are ignored in this stub, unlike
            // Unity, where the ray starts at the camera and depends on them.
            return new Ray(new Vector3(p.x, 100, p.y), Vector3.down);
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    /// <summary>
    /// A box of the given size around its transform's position, along the world axes.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// This box ignores the transform's scale and rotation and has no center offset, unlike
        /// Unity's BoxCollider, whose center and size are in local space.
        /// </summary>
        internal Vector3 min { get { return transform.position - size / 2; } }
        internal Vector3 max { get { return transform.position + size / 2; } }
    }

    public static class Physics
    {
        internal static HashSet<KeyValuePair<BoxCollider, BoxCollider>> pairs = new HashSet<KeyValuePair<BoxCollider, BoxCollider>>();

        /// <summary>
        /// The nearest collider of an active object whose layer is in the mask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            // Only box colliders can be hit in this stub. A box that contains the ray's origin is
            // hit at distance 0, unlike Unity, where a raycast does not detect a collider its
            // origin is inside.
            hit = new RaycastHit();
            hit.distance = float.MaxValue;
            foreach (BoxCollider box in Colliders())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                float d;
                if (Intersect(ray, box, out d) && d <= maxDistance && d < hit.distance)
                {
                    hit.distance = d;
                    hit.point = ray.origin + ray.direction * d;
                    hit.collider = box;
                }
            }
            return hit.collider != null;
        }

        static List<BoxCollider> Colliders()
        {
            List<BoxCollider> found = new List<BoxCollider>();
            foreach (Behaviour b in Engine.behaviours)
            {
                if (b is BoxCollider)
                {
                    found.Add((BoxCollider)b);
                }
            }
            return found;
        }

        // Slab test against the box.
        static bool Intersect(Ray ray, BoxCollider box, out float distance)
        {
            float near = 0, far = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            Vector3 bmin = box.min, bmax = box.max;
            float[] lo = { bmin.x, bmin.y, bmin.z };
            float[] hi = { bmax.x, bmax.y, bmax.z };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                {
                    return false;
                }
            }
            distance = near;
            return true;
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        /// <summary>
        /// Sends OnTriggerEnter, OnTriggerStay and OnTriggerExit to both objects wherever a trigger
        /// overlaps another collider. Objects that are gone get no exit.
        /// </summary>
        internal static void Step()
        {
            // Trigger messages go out here without any Rigidbody, unlike Unity, which sends them
            // only when one of the two objects has a Rigidbody.
            List<BoxCollider> all = Colliders();
            HashSet<KeyValuePair<BoxCollider, BoxCollider>> now = new HashSet<KeyValuePair<BoxCollider, BoxCollider>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if ((all[i].isTrigger || all[j].isTrigger) && Overlap(all[i], all[j]))
                    {
                        now.Add(new KeyValuePair<BoxCollider, BoxCollider>(all[i], all[j]));
                    }
                }
            }
            foreach (KeyValuePair<BoxCollider, BoxCollider> p in pairs)
            {
                if (!now.Contains(p) && p.Key.live && p.Value.live)
                {
                    Tell(p, "OnTriggerExit");
                }
            }
            foreach (KeyValuePair<BoxCollider, BoxCollider> p in now)
            {
                if (p.Key.live && p.Value.live)
                {
                    Tell(p, pairs.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
                }
            }
            pairs = now;
        }

        static void Tell(KeyValuePair<BoxCollider, BoxCollider> p, string message)
        {
            foreach (Behaviour b in Listeners(p.Key))
            {
                Engine.Send(b, message, p.Value);
            }
            foreach (Behaviour b in Listeners(p.Value))
            {
                Engine.Send(b, message, p.Key);
            }
        }

        static List<Behaviour> Listeners(Collider c)
        {
            List<Behaviour> found = new List<Behaviour>();
            foreach (Component comp in c.gameObject.components)
            {
                if (comp is MonoBehaviour && ((Behaviour)comp).live)
                {
                    found.Add((Behaviour)comp);
                }
            }
            return found;
        }
    }

    /// <summary>
    /// Keeps the parameters and triggers it is set; it animates nothing.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        MinMaxGradient startcolor = Color.white;
        [NonSerialized]
        bool playing;

        /// <summary>
        /// Once played, a system here reports playing forever, having no stop or duration; in Unity
        /// a system that does not loop stops after its duration.
        /// </summary>
        public bool isPlaying { get { return playing; } }

        public MainModule main { get { return new MainModule(this); } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            playing = true;
            if (withChildren)
            {
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                {
                    ps.playing = true;
                }
            }
        }

        /// <summary>
        /// A handle on the system's settings: a copy in a local still writes through.
        /// </summary>
        public struct MainModule
        {
            ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor { get { return system.startcolor; } set { system.startcolor = value; } }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color c) { MinMaxGradient g; g.color = c; return g; }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        [NonSerialized]
        bool playing;
        [NonSerialized]
        bool paused;
        [NonSerialized]
        float started;

        // A clip that does not loop ends after its length.
        public bool isPlaying
        {
            get { return playing && (loop || clip == null || clip.length <= 0 || Time.time - started < clip.length); }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            started = Time.time;
            Engine.Say("play " + (clip != null ? clip.name : "nothing") + " volume " + volume.ToString("0.##") + (loop ? " loop" : ""));
        }

        public void Pause()
        {
            if (playing)
            {
                playing = false;
                paused = true;
                Engine.Say("pause " + clip.name);
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                playing = true;
                paused = false;
                Engine.Say("unpause " + clip.name);
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            // Only writes a line in this stub; Unity creates a temporary object with an
            // AudioSource at the position and removes it when the clip ends.
            Engine.Say("sound " + clip.name + " volume " + volume.ToString("0.##"));
        }
    }
}
