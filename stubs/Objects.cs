// Stand-in for Unity: objects, components, coroutines and scenes, as the scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        public override string ToString() => name;

        // Null and destroyed objects are both false, and equal to null.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object o) => Host.doomed.Add(o);

        public static void DontDestroyOnLoad(Object o)
        {
            Transform root = Host.GameObjectOf(o).transform;
            while (root.parent) root = root.parent;
            foreach (Transform t in root.GetComponentsInChildren<Transform>()) t.gameObject.kept = true;
        }

        public static Object[] FindObjectsOfType(Type type) =>
            Host.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.Prepend<Object>(g)).Where(type.IsInstanceOfType).ToArray();

        // Copies the object with its children and components. Public fields are copied, and those
        // that point into the original point into the copy; private fields start fresh.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = Host.GameObjectOf(original);
            GameObject copy = root.Clone(map);
            foreach (var pair in map.Where(p => p.Key is Component)) {
                foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                }
            }
            Vector3 shift = position - root.transform.position;
            foreach (Transform t in copy.transform.GetComponentsInChildren<Transform>()) t.position += shift;
            // Only the root is turned here. Its children are moved by the shift but keep their own
            // rotations and are not swung about the root, unlike Unity, where a child's placement
            // follows its parent's rotation.
            copy.transform.rotation = rotation;
            return (T)map[original];
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object copy)) return copy;
            if (value is Array a) {
                Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
                return b;
            }
            return value;
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        // A new object joins the loaded scene.
        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => activeSelf = value; }
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// No Awake or OnEnable is sent here, where Unity sends them at once; scripts get only
        /// Start, Update and OnTriggerEnter, all from Host.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag that no object carries gives an empty array and a null single result, even for a
        /// tag that is not defined, where Unity throws for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, where Unity's Instantiate appends "(Clone)".
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in components.Skip(1)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in transform.children) child.gameObject.Clone(map).transform.parent = copy.transform;
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Inactive children are included here, where Unity leaves them out unless asked to include
        /// them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => GetComponents<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    // Positions are world positions: a parent only groups its children.
    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        Transform up;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent {
            get => up;
            set {
                up?.children.Remove(this);
                up = value;
                value?.children.Add(this);
            }
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        internal bool running => enabled && gameObject.activeInHierarchy && !destroyed;

        // Runs the routine up to its first yield; the frames resume it.
        public void StartCoroutine(IEnumerator routine) => new Coroutine { owner = this, routine = routine }.Step();
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        float wakeTime;
        int wakeFrame;

        internal bool due => Time.frameCount >= wakeFrame && Time.time >= wakeTime;

        internal void Step()
        {
            bool more = false;
            Host.Guard(() => more = routine.MoveNext());
            if (!more) return;
            wakeFrame = Time.frameCount + 1;
            wakeTime = Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0);
            Host.coroutines.Add(this);
        }
    }

    public abstract class PropertyAttribute : Attribute {
    }

    public class Camera : Behaviour {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);
    }

    public static class Application {
        public static int loadedLevel => Host.sceneIndex;
        public static void LoadLevel(int index) => Host.pendingScene = index;
        public static void Quit() => Host.quitting = true;
    }

    // The host's side: scenes registered by name with their builders, and the frames.
    public static class Host {
        public static bool quitting;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<string> sceneNames = new List<string>();
        static readonly List<Action> builders = new List<Action>();
        internal static int sceneIndex, pendingScene = -1;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<Object> doomed = new HashSet<Object>();
        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        public static void AddScene(string name, Action build)
        {
            sceneNames.Add(name);
            builders.Add(build);
        }

        // Takes an object and its children out of the scene: it is never started, updated or found.
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in go.transform.GetComponentsInChildren<Transform>()) scene.Remove(t.gameObject);
            return go;
        }

        public static void Reset()
        {
            scene.Clear();
            sceneNames.Clear();
            builders.Clear();
            coroutines.Clear();
            doomed.Clear();
            overlaps.Clear();
            sceneIndex = 0;
            pendingScene = -1;
            quitting = false;
            Time.time = 0;
            Time.frameCount = 0;
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Reset();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            var behaviours = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
            foreach (var b in behaviours.Where(b => !b.started)) {
                if (b.running) {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in behaviours.Where(b => b.started)) {
                if (b.running) Send(b, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray()) {
                if (c.due && coroutines.Remove(c)) c.Step();
            }
            ReportTriggers();
            foreach (Object o in doomed.ToArray()) Remove(o);
            doomed.Clear();
            if (pendingScene >= 0) {
                sceneIndex = pendingScene;
                pendingScene = -1;
                foreach (GameObject g in scene.Where(g => !g.kept).ToArray()) Remove(g);
                builders[sceneIndex]();
            }
        }

        internal static IEnumerable<Collider> Colliders() =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled);

        static void ReportTriggers()
        {
            var now = new HashSet<(Collider, Collider)>();
            var colliders = Colliders().ToArray();
            foreach (Collider t in colliders.Where(c => c.isTrigger)) {
                foreach (Collider o in colliders) {
                    if (o.gameObject == t.gameObject || now.Contains((o, t)) || !t.bounds.Overlaps(o.bounds)) continue;
                    now.Add((t, o));
                    if (overlaps.Contains((t, o)) || overlaps.Contains((o, t))) continue;
                    // A pair is reported whether or not either side has a Rigidbody, which Unity
                    // requires for trigger messages, and neither OnTriggerStay nor OnTriggerExit
                    // is ever sent.
                    Send(t.gameObject, "OnTriggerEnter", o);
                    Send(o.gameObject, "OnTriggerEnter", t);
                }
            }
            overlaps = now;
        }

        static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is Component c) {
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            go.transform.parent = null;
            foreach (Transform t in go.transform.GetComponentsInChildren<Transform>()) {
                scene.Remove(t.gameObject);
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(k => k.destroyed = true);
            }
            coroutines.RemoveAll(k => k.owner.destroyed);
        }

        internal static GameObject GameObjectOf(Object o) => o as GameObject ?? ((Component)o).gameObject;

        // Messages are found by name, private ones included.
        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (var b in go.GetComponents<MonoBehaviour>()) Send(b, message, arg);
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null && m.GetParameters().Length == args.Length) Guard(() => m.Invoke(b, args));
        }

        // A script's exception is printed, and the frame goes on.
        internal static void Guard(Action action)
        {
            try {
                action();
            } catch (Exception e) {
                e = e.InnerException ?? e;
                Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
            }
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>
        /// An unknown name gives index -1, so nothing loads and nothing is printed, where Unity
        /// logs an error.
        /// </summary>
        public static void LoadScene(string name) => Application.LoadLevel(Host.sceneNames.IndexOf(name));
    }
}
