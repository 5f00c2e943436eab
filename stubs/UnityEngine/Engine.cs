// Stand-in for the Unity engine's player loop and scene loading (with UnityEngine.SceneManagement.SceneManager).
// The host registers a builder per scene and runs one frame of dt seconds at a time on the engine's own clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static bool building;
        internal static List<GameObject> built = new List<GameObject>();
        internal static float time;

        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private static string pendingScene;

        /// <summary>Seconds on the engine's clock since it started.</summary>
        public static float Time
        {
            get { return time; }
        }

        /// <summary>The scene loaded last.</summary>
        public static string SceneName { get; private set; }

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        /// <summary>Creates an object held out of the scene: it gets no messages, and its copies enter the scene.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        /// <summary>Loads a scene at once: destroys what the last one left, builds the new one, then Awake and OnEnable.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            Unload(objects.Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList());
            built = new List<GameObject>();
            building = true;
            try
            {
                // A name that was never registered throws KeyNotFoundException here, while Unity's
                // SceneManager.LoadScene only logs an error for a scene it cannot load.
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            SceneName = name;
            foreach (GameObject go in built)
            {
                if (go.InScene && go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToList())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Awaken(mb);
                        }
                    }
                }
            }
        }

        /// <summary>Destroys every object, kept ones too, and forgets pending work: a fresh start for the host.</summary>
        public static void Reset()
        {
            Unload(objects.Where(o => o.transform.parent == null).ToList());
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            pendingScene = null;
        }

        /// <summary>Runs one frame: pending Starts, Update, coroutines and invokes, then destroys and a pending scene load.</summary>
        public static void RunFrame(float dt)
        {
            time += dt;
            List<MonoBehaviour> behaviours = Behaviours<MonoBehaviour>().ToList();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.started && IsRunning(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started && IsRunning(mb))
                {
                    Send(mb, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.finished && !(c.routine.Current is CustomYieldInstruction wait && wait.keepWaiting))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.finished);
            foreach (PendingInvoke i in invokes.Where(i => i.due <= time).ToList())
            {
                invokes.Remove(i);
                if (i.owner)
                {
                    Call(i.owner, Find(i.owner.GetType(), i.method));
                }
            }
            foreach (Object o in pendingDestroys.ToList())
            {
                DestroyNow(o);
            }
            pendingDestroys.Clear();
            if (pendingScene != null)
            {
                LoadScene(pendingScene);
            }
        }

        // OnDisable for every object first, while the others still stand, then destroys them
        private static void Unload(List<GameObject> roots)
        {
            foreach (GameObject go in roots.Where(o => o.InScene && o.activeInHierarchy))
            {
                Deactivate(go);
            }
            foreach (GameObject go in roots)
            {
                DestroyNow(go);
            }
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(o => o.InScene);
        }

        /// <summary>The enabled behaviours of type T on active objects in the scene.</summary>
        public static IEnumerable<T> Behaviours<T>() where T : class
        {
            return SceneObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return mb && mb.onEnableCalled && mb.gameObject.InScene && mb.gameObject.activeInHierarchy;
        }

        // Awake once, then OnEnable when enabled
        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled)
            {
                return;
            }
            mb.onEnableCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                Awaken(c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                Disable(mb);
                mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        /// <summary>
        /// No OnDestroy message is sent here, while Unity calls OnDestroy on each destroyed
        /// behaviour that had been awoken.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            if (go.InScene && go.activeInHierarchy)
            {
                Deactivate(go);
            }
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList())
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // Instantiate: copies the hierarchy, then its serialized fields with references into it remapped
        internal static GameObject Copy(GameObject original, Transform parent, Vector3? position)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source)
                {
                    CopyFields(source, (Component)pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
            }
            if (copy.InScene && copy.activeInHierarchy && !building)
            {
                Activate(copy);
            }
            return copy;
        }

        private static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActiveRaw(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component component = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(component);
                map[c] = component;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = Clone(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Public fields marked NonSerialized are copied here too, while Unity's Instantiate leaves
        /// them at the values the new object starts with.
        /// </summary>
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        /// <summary>
        /// Arrays of non-Object elements and other reference values come back as the same instance,
        /// so copy and original share them here, while Unity's Instantiate gives the copy its own
        /// serialized copies.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }

        // Coroutines: one step to the next yield
        internal static void Step(Coroutine c)
        {
            try
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext())
                {
                    c.finished = true;
                }
            }
            catch (Exception e)
            {
                c.finished = true;
                Debug.LogError(e);
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (messages.TryGetValue(key, out MethodInfo method))
            {
                return method;
            }
            for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            messages[key] = method;
            return method;
        }

        private static void Send(MonoBehaviour mb, string message)
        {
            Call(mb, Find(mb.GetType(), message));
        }

        /// <summary>
        /// A Start or other message that returns IEnumerator is only called here and its enumerator
        /// dropped, while Unity runs such a Start as a coroutine.
        /// </summary>
        private static void Call(MonoBehaviour mb, MethodInfo method)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}
