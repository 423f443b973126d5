// Stand-in of the Unity engine (not Unity): the frame loop, and the host-only calls (not Unity's)
// with which example/ and tests/ do the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// What scripts threw; the engine logs it and goes on, as Unity does.
        /// </summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> pending = new List<Component>();
        internal static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        internal static bool loading;
        internal static string nextScene;
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static int frame;

        public static string Scene { get; private set; }

        public static void AddScene(string name, Action build) => scenes[name] = build;

        public static bool HasScene(string name) => scenes.ContainsKey(name);

        /// <summary>
        /// Makes an object kept out of the scene, named after the last part of path, where
        /// Resources serves it.
        /// </summary>
        public static GameObject Prefab(string path)
        {
            var prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { prefab = true };
            roots.Remove(prefab);
            Resources.items[path] = prefab;
            return prefab;
        }

        /// <summary>
        /// Drops every object that DontDestroyOnLoad does not keep, builds the scene, then wakes
        /// its objects in creation order.
        /// </summary>
        public static void Load(string name)
        {
            Action build = scenes[name];
            foreach (GameObject g in roots.Where(g => !g.keep).ToList())
                Kill(g);
            Scene = name;
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            List<Component> built = pending.ToList();
            pending.Clear();
            foreach (Component c in built.Where(c => Live(c.gameObject)))
                Wake(c);
        }

        /// <summary>
        /// Runs one frame of dt real seconds: Start, Update, coroutines, then the destroys and the
        /// scene load that are due.
        /// </summary>
        public static void Step(float dt)
        {
            frame++;
            // A large dt is applied whole, unlike Unity, where Time.maximumDeltaTime caps a
            // frame's deltaTime.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> scripts = Objects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started && Running(s)))
            {
                script.started = true;
                if (Call(script, "Start") is IEnumerator routine)
                    Run(script, routine);
            }
            foreach (MonoBehaviour script in scripts.Where(s => s.started && Running(s)))
                Call(script, "Update");
            foreach (Routine routine in routines.ToList())
            {
                if (routine.owner.Dead || !routine.owner.gameObject.activeInHierarchy)
                    routines.Remove(routine);
                else if (frame > routine.frame && Time.time >= routine.until && !Advance(routine))
                    routines.Remove(routine);
            }
            Input.fire = false;
            Input.touches = new Touch[0];
            foreach (var due in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(due);
                Kill(due.target);
            }
            if (nextScene != null)
            {
                string name = nextScene;
                nextScene = null;
                Guard(() => Load(name));
            }
        }

        /// <summary>
        /// A mouse click at position during the next frame.
        /// </summary>
        public static void Click(Vector3 position)
        {
            Application.isMobilePlatform = false;
            Input.mousePosition = position;
            Input.fire = true;
        }

        /// <summary>
        /// These touches, on a phone, during the next frame.
        /// </summary>
        public static void Touches(params Touch[] touches)
        {
            Application.isMobilePlatform = true;
            Input.touches = touches;
        }

        /// <summary>
        /// Presses the object: its Button's onClick while interactable, and its pointer handlers.
        /// </summary>
        public static void Press(GameObject target)
        {
            Button button = target.GetComponent<Button>();
            // A Button that is disabled or on an inactive object still fires here, whereas Unity's
            // Button ignores clicks unless it is active, enabled and interactable.
            if (button != null && button.interactable)
                Guard(() => button.onClick?.Invoke());
            foreach (IPointerDownHandler handler in target.components.OfType<IPointerDownHandler>().ToList())
                Guard(() => handler.OnPointerDown(new PointerEventData()));
        }

        /// <summary>
        /// Every object of the scene, active or not, parents before their children.
        /// </summary>
        public static List<GameObject> Objects() => roots.ToList().SelectMany(g => g.Tree()).ToList();

        /// <summary>
        /// Forgets every object, routine and input, and reads the saved prefs again, as a restart
        /// of the game would.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject g in roots.ToList())
                Kill(g);
            pending.Clear();
            destroyQueue.Clear();
            routines.Clear();
            Errors.Clear();
            nextScene = Scene = null;
            Time.time = frame = 0;
            Time.timeScale = 1;
            Input.fire = false;
            Application.isMobilePlatform = false;
            Random.source = new System.Random(1);
            PlayerPrefs.Forget();
        }

        internal static bool Live(GameObject g) =>
            !loading && !g.Dead && !g.transform.root.gameObject.prefab && g.activeInHierarchy;

        private static bool Running(MonoBehaviour script) =>
            !script.Dead && script.awoken && script.enabled && script.gameObject.activeInHierarchy;

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour script) || script.Dead || !script.gameObject.activeInHierarchy)
                return;
            if (!script.awoken)
            {
                script.awoken = true;
                Call(script, "Awake");
            }
            if (script.enabled)
                Call(script, "OnEnable");
        }

        internal static void WakeTree(GameObject g)
        {
            foreach (Component c in g.Tree().SelectMany(o => o.components).ToList())
                Wake(c);
        }

        /// <summary>
        /// Runs OnDisable on the running scripts of the tree.
        /// </summary>
        internal static void Sleep(GameObject g)
        {
            foreach (MonoBehaviour script in g.Tree().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(Running).ToList())
                Call(script, "OnDisable");
        }

        internal static object Call(MonoBehaviour script, string methodName)
        {
            MethodInfo method = script.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object result = null;
            if (method != null)
                Guard(() => result = method.Invoke(script, null));
            return result;
        }

        internal static void Run(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            if (Advance(routine))
                routines.Add(routine);
        }

        internal static GameObject Copy(GameObject original, Transform parent, Vector3? position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, copies);
            copy.transform.SetParent(parent);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            foreach (Component c in copies.Values.OfType<Component>())
                PointInside(c, copies);
            if (Live(copy))
                WakeTree(copy);
            return copy;
        }

        private static GameObject Clone(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                // The memberwise copy shares any list or array held in a field with the original,
                // whereas Unity's Instantiate gives the copy its own serialized lists and arrays.
                var component = (Component)c.ShallowCopy();
                component.gameObject = copy;
                if (component is MonoBehaviour script)
                    script.awoken = script.started = false;
                copy.components.Add(component);
                copies[c] = component;
            }
            foreach (Transform child in original.transform.children)
                Clone(child.gameObject, copies).transform.SetParent(copy.transform);
            return copy;
        }

        /// <summary>
        /// Fields of a copy that point inside the copied tree point at the copies.
        /// </summary>
        private static void PointInside(Component c, Dictionary<Object, Object> copies)
        {
            for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(c) is Object o && copies.TryGetValue(o, out Object copy))
                        field.SetValue(c, copy);
                }
            }
        }

        private static void Kill(Object target)
        {
            // Only a GameObject is destroyed here: Destroy on a component leaves it in place,
            // where Unity removes the component. Destroyed scripts get OnDisable but never
            // OnDestroy, which Unity calls.
            if (target is GameObject g && !g.Dead)
            {
                Sleep(g);
                foreach (GameObject o in g.Tree())
                    o.destroyed = true;
                if (g.transform.parent == null)
                    roots.Remove(g);
                else
                    g.transform.parent.children.Remove(g.transform);
            }
        }

        private static bool Advance(Routine routine)
        {
            bool more = false;
            Guard(() => more = routine.steps.MoveNext());
            routine.frame = frame;
            routine.until = Time.time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            return more;
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception error = e is TargetInvocationException t ? t.InnerException : e;
                Errors.Add(error);
                Console.Error.WriteLine(error);
            }
        }

        private sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public float until;
        }
    }
}
