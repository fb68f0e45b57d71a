// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// the transform tree, behaviours and coroutines. Nothing is drawn; the host drives it through
// Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a private field that Instantiate copies like a public one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public enum Space { World, Self }

    public class Object
    {
        string objectname;
        internal bool destroyed;

        public virtual string name { get { return objectname; } set { objectname = value; } }

        // A destroyed object compares equal to null, as in the engine.
        internal virtual bool alive { get { return !destroyed; } }

        public static bool operator ==(Object a, Object b)
        {
            bool anull = (object)a == null || !a.alive;
            bool bnull = (object)b == null || !b.alive;
            if (anull || bnull)
            {
                return anull && bnull;
            }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, Vector3.zero, Quaternion.identity, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, null, position, rotation, true);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

        /// <summary>
        /// Every live component of that type on an active object in the scene.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (type.IsInstanceOfType(c))
                        {
                            found.Add(c);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool activeself = true;
        internal bool inscene;
        internal List<Component> components = new List<Component>();
        public Transform transform;

        /// <summary>
        /// A new object at the root of the scene, as in the engine.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
            inscene = true;
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeself; } }
        public bool activeInHierarchy
        {
            get { return activeself && ((object)transform.parentt == null || transform.parentt.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeself == value)
            {
                return;
            }
            activeself = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>
        /// This object's and its children's components of that type, depth first, active ones only.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }

        /// <summary>
        /// Unity logs an error when asked about an undefined tag. Here any string is just compared
        /// with the tag.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        /// <summary>
        /// Unity's GameObject.Find treats a name containing '/' as a path through the hierarchy.
        /// This stub only compares whole names, so a path never matches.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// Unity throws when the tag is not defined in its tag list. This stub has no such list,
        /// accepts any string and simply returns an empty array when nothing carries it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal override bool alive { get { return !destroyed && (object)gameObject != null && !gameObject.destroyed; } }

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentt;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentt; } }
        public int childCount { get { return children.Count; } }

        public Vector3 lossyScale
        {
            get { return (object)parentt == null ? localScale : Vector3.Scale(parentt.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return (object)parentt == null ? localPosition : parentt.position + parentt.rotation * Vector3.Scale(parentt.lossyScale, localPosition); }
            set
            {
                if ((object)parentt == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 p = Quaternion.Inverse(parentt.rotation) * (value - parentt.position);
                Vector3 s = parentt.lossyScale;
                localPosition = new Vector3(Divide(p.x, s.x), Divide(p.y, s.y), Divide(p.z, s.z));
            }
        }

        static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

        public Quaternion rotation
        {
            get { return (object)parentt == null ? localRotation : parentt.rotation * localRotation; }
            set { localRotation = (object)parentt == null ? value : Quaternion.Inverse(parentt.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            if ((object)parentt != null)
            {
                parentt.children.Remove(this);
            }
            parentt = p;
            if ((object)p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            Engine.Refresh(gameObject);
        }

        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here, where Unity
        /// raises its own exception saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int i) { return children[i]; }

        // A direct child by name, active or not.
        public Transform Find(string n)
        {
            // Unity's Transform.Find also takes a slash-separated path and descends through
            // children. This stub matches the whole string against direct children only.
            foreach (Transform child in children)
            {
                if (child.name == n)
                {
                    return child;
                }
            }
            return null;
        }

        public void LookAt(Transform target) { LookAt(target, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(target.position - position, worldUp);
        }

        public void Rotate(float x, float y, float z) { Rotate(x, y, z, Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * Quaternion.Euler(x, y, z);
            }
            else
            {
                rotation = Quaternion.Euler(x, y, z) * rotation;
            }
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            Vector3 v = new Vector3(x, y, z);
            position += relativeTo == Space.World ? v : rotation * v;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool enabledself = true;
        // True while the engine counts it as active and enabled in the scene.
        internal bool live;

        public bool enabled
        {
            get { return enabledself; }
            set
            {
                if (enabledself == value)
                {
                    return;
                }
                enabledself = value;
                Engine.Refresh(gameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || !gameObject.inscene)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = this;
            c.routine = routine;
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine c)
        {
            if ((object)c != null && c.owner == this)
            {
                c.done = true;
            }
        }

        /// <summary>
        /// Stops the coroutine that runs this same iterator; a new iterator stops nothing.
        /// </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if (c.owner == this && c.routine == routine)
                {
                    c.done = true;
                }
            }
        }

        /// <summary>
        /// Stops the coroutines started by that method name. This stand-in starts coroutines from
        /// iterators only, so there are none.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waiting;
        internal int frame;
        internal float wake;
        internal bool done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The host's clock is the only one, so real time runs as game time does.
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds) { }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }
}
