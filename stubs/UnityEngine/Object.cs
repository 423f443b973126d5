// Stand-in of the Unity engine (not Unity): objects, components and scripts, run in-process by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool Dead => destroyed;

        /// <summary>
        /// A destroyed object equals null, as in Unity.
        /// </summary>
        public static bool operator ==(Object a, Object b) =>
            a is null || a.Dead ? b is null || b.Dead : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        /// <summary>
        /// A component passed as original becomes null through the as cast, and Host.Copy then
        /// fails, whereas Unity clones the component's object and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)(Object)Host.Copy(original as GameObject, parent, position, rotation);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)(Object)Host.Copy(original as GameObject, parent, null, Quaternion.identity);

        /// <summary>
        /// worldPositionStays is ignored and the local position is kept, whereas Unity keeps the
        /// world position when it is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Instantiate(original, parent);

        public static void Destroy(Object obj, float t = 0) => Host.destroyQueue.Add((obj, Time.time + t));

        /// <summary>
        /// A component throws InvalidCastException here, whereas Unity accepts one and keeps its
        /// object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) =>
            ((GameObject)target).transform.root.gameObject.keep = true;
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, prefab;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.roots.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (Host.loading)
                Host.pending.Add(component);
            else if (Host.Live(this))
                Host.Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Searches inactive objects too, whereas Unity's GetComponentInChildren without
        /// includeInactive skips them.
        /// </summary>
        public T GetComponentInChildren<T>() => Tree().SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>
        /// Calls the named method, public or private, on every script of this object.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // A method that no script has is silently skipped, whereas Unity's SendMessage logs an
            // error by default.
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
                Host.Call(script, methodName);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            if (wasActive && !value)
                Host.Sleep(this);
            activeSelf = value;
            if (!wasActive && Host.Live(this))
                Host.WakeTree(this);
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            Host.Objects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Tree()));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        internal override bool Dead => gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Runs the routine up to its first yield at once, then one step a frame or after the
        /// WaitForSeconds it yields, while this object lives and is active.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Host.Run(this, routine);

        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Host.Call(this, methodName);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Adds only the parent's position and ignores rotation and scale, both of which Unity
            // applies to the world position.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform root => parent == null ? this : parent.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Keeps the local position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parent == null)
                Host.roots.Remove(gameObject);
            else
                parent.children.Remove(this);
            // Unity's SetParent(parent) keeps the world position instead.
            parent = newParent;
            if (parent == null)
                Host.roots.Add(gameObject);
            else
                parent.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return found;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
