// Plain stand-in for the Unity engine: objects, components, behaviours and their messages,
// coroutines, scenes, and the frame loop that a host drives through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: scenes, prefabs, input and the frame loop.</summary>
    public static class Engine
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static string requestedScene;
        static bool building;
        internal static int frame;

        internal static double time => frame * (double)Time.deltaTime;

        /// <summary>The name of the scene that is loaded.</summary>
        public static string scene { get; private set; }

        /// <summary>Raised with the clip's name whenever a sound starts.</summary>
        public static event Action<string> soundStarted;

        /// <summary>The active objects of the loaded scene, prefabs left out.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(g => g.activeInHierarchy).ToList();

        /// <summary>Registers what builds a scene: it creates the objects and sets their fields.</summary>
        public static void AddScene(string name, Action build) => builders[name] = build;

        /// <summary>Starts afresh at time 0 with the given scene, unloading any scene still loaded.</summary>
        public static void Start(string firstScene)
        {
            frame = 0;
            Random.InitState(0);
            InputState.Reset();
            Load(firstScene);
        }

        /// <summary>Queues a control's press for the next frame; false if there is no such control.</summary>
        public static bool Press(string path) => InputState.Queue(path);

        /// <summary>Takes an object and its children out of the scene as a template for Instantiate.</summary>
        public static void Prefab(GameObject root)
        {
            foreach (GameObject part in root.Tree())
            {
                part.prefab = true;
                objects.Remove(part);
            }
        }

        /// <summary>Runs one frame of Time.deltaTime.</summary>
        public static void Step()
        {
            frame++;
            StartScripts();
            InputState.BeginFrame();
            // Runs FixedUpdate exactly once per frame, whereas Unity runs it zero or more times
            // per frame on its own fixed step.
            Broadcast("FixedUpdate");
            Physics2D.Simulate();
            StartScripts();
            Broadcast("Update");
            foreach (MonoBehaviour script in Scripts())
            {
                foreach (Coroutine coroutine in script.coroutines.ToList())
                {
                    if (!coroutine.done && coroutine.Ready)
                        coroutine.Step();
                }
                script.coroutines.RemoveAll(c => c.done);
            }
            Broadcast("LateUpdate");
            InputState.EndFrame();
            while (destroyQueue.Count > 0)
            {
                Object doomed = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (doomed.destroyed)
                    continue;
                if (doomed is GameObject gameObject)
                    Remove(gameObject);
                else if (doomed is Component component)
                    Remove(component);
            }
            if (requestedScene != null)
                Load(requestedScene);
        }

        internal static void RequestScene(string name) => requestedScene = name;

        internal static void Destroy(Object obj) => destroyQueue.Add(obj);

        internal static void PlaySound(AudioClip clip) => soundStarted?.Invoke(clip.name);

        internal static bool IsLive(GameObject gameObject) => !building && !gameObject.prefab && !gameObject.destroyed;

        static List<MonoBehaviour> Scripts() => Objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void StartScripts()
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.enabled && script.awoken && !script.started && script.gameObject.activeInHierarchy)
                {
                    script.started = true;
                    script.Send("Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.enabled && script.started && !script.destroyed && script.gameObject.activeInHierarchy)
                    script.Send(message);
            }
        }

        /// <summary>Sends a message to every script of an object, disabled ones included, as triggers do.</summary>
        internal static void Tell(GameObject gameObject, string message, object argument)
        {
            foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (script.awoken && gameObject.activeInHierarchy)
                    script.Send(message, argument);
            }
        }

        static void Load(string name)
        {
            requestedScene = null;
            foreach (GameObject root in objects.Where(g => g.transform.parent is null).ToList())
                Remove(root);
            destroyQueue.Clear();
            scene = name;
            building = true;
            try
            {
                builders[name]();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject gameObject in objects.ToList())
                Wake(gameObject);
        }

        internal static void Wake(GameObject gameObject)
        {
            foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour>().ToList())
                Wake(script);
        }

        internal static void Wake(MonoBehaviour script)
        {
            GameObject gameObject = script.gameObject;
            if (!IsLive(gameObject) || !gameObject.activeInHierarchy || script.destroyed)
                return;
            if (!script.awoken)
            {
                script.awoken = true;
                script.Send("Awake");
            }
            if (script.enabled && gameObject.activeInHierarchy)
                script.Send("OnEnable");
        }

        internal static void Sleep(GameObject gameObject)
        {
            foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (script.awoken && script.enabled)
                    script.Send("OnDisable");
                script.StopAllCoroutines();
            }
        }

        static void Remove(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.children.ToList())
                Remove(child.gameObject);
            if (gameObject.activeInHierarchy)
                Sleep(gameObject);
            foreach (Component component in gameObject.components.ToList())
            {
                if (component is MonoBehaviour script && script.awoken)
                    script.Send("OnDestroy");
                component.destroyed = true;
            }
            gameObject.destroyed = true;
            gameObject.transform.SetParent(null);
            objects.Remove(gameObject);
        }

        static void Remove(Component component)
        {
            if (component is MonoBehaviour script)
            {
                if (script.awoken && script.enabled && script.gameObject.activeInHierarchy)
                    script.Send("OnDisable");
                if (script.awoken)
                    script.Send("OnDestroy");
                script.StopAllCoroutines();
            }
            component.destroyed = true;
            component.gameObject.components.Remove(component);
        }

        /// <summary>Copies an object, its components and children; references into the original are pointed at the copy.</summary>
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = CloneTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
            {
                for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Copies every instance field not marked NonSerialized, private ones
                        // included. Unity's Instantiate copies only serialized fields, so there a
                        // private field without SerializeField keeps its default in the clone.
                        if (!field.IsDefined(typeof(NonSerializedAttribute), false))
                            field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                    }
                }
            }
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            copy.transform.SetParent(parent);
            map[source] = copy;
            foreach (Component component in source.components)
                map[component] = component is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
                return map.TryGetValue(obj, out Object inside) ? inside : obj;
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        static bool Alive(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>A destroyed object counts as null.</summary>
        public static implicit operator bool(Object obj) => Alive(obj);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !Alive(a) && !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Engine.Clone(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (GameObject part in copy.Tree().ToList())
                Engine.Wake(part);
            return (T)map[original];
        }

        /// <summary>Destroys the object or component at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static T FindFirstObjectByType<T>() where T : Object => Engine.Objects.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        /// <summary>
        /// A plain field that accepts any string, whereas Unity's tag setter throws for a tag not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Matches the whole name only; Unity's GameObject.Find also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that is not defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(g => g.tag == tag).ToArray();

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            if (component is MonoBehaviour script)
                Engine.Wake(script);
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            List<GameObject> tree = Tree().ToList();
            List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
            activeSelf = value;
            if (!Engine.IsLive(this))
                return;
            for (int i = 0; i < tree.Count; i++)
            {
                if (before[i] && !tree[i].activeInHierarchy)
                    Engine.Sleep(tree[i]);
                else if (!before[i] && tree[i].activeInHierarchy)
                    Engine.Wake(tree[i]);
            }
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            return component;
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        /// <summary>A disabled behaviour gets no updates; its coroutines go on.</summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (this is MonoBehaviour script && script.awoken && Engine.IsLive(owner) && owner.activeInHierarchy)
                    script.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;

        internal void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in coroutines)
                coroutine.done = true;
            coroutines.Clear();
        }

        /// <summary>Calls the message by name, private methods included, if the script has it.</summary>
        internal void Send(string message, params object[] arguments)
        {
            (Type, string) key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }

    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int resumeFrame;
        double resumeTime;

        internal Coroutine(IEnumerator routine) => stack.Push(routine);

        internal bool Ready => Engine.frame >= resumeFrame && Engine.time >= resumeTime - 1e-6;

        /// <summary>Runs to the next yield; a yielded IEnumerator runs to its end before this one goes on.</summary>
        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    stack.Push(inner);
                    continue;
                }
                resumeFrame = Engine.frame + 1;
                resumeTime = top.Current is WaitForSeconds wait ? Engine.time + wait.seconds : 0;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        float localAngle;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent => parentTransform;

        /// <summary>Keeps the local position, rotation and scale, as Unity's SetParent(parent, false).</summary>
        public void SetParent(Transform newParent)
        {
            // Unity's one-argument SetParent keeps the world position instead.
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        float Angle => localAngle + (parentTransform?.Angle ?? 0);

        public Vector3 position
        {
            get => parentTransform?.TransformPoint(localPosition) ?? localPosition;
            set => localPosition = parentTransform?.InverseTransformPoint(value) ?? value;
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, Angle);
            // Only the angle about z is kept, unlike Unity, which keeps a full 3D rotation.
            set => localAngle = value.angle - (parentTransform?.Angle ?? 0);
        }

        public Vector3 right
        {
            get => Turn(Vector3.right, Angle);
            set => rotation = Quaternion.Euler(0, 0, MathF.Atan2(value.y, value.x) * 180 / MathF.PI);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scale = localScale;
            Vector3 local = Turn(new Vector3(point.x * scale.x, point.y * scale.y, point.z * scale.z), localAngle) + localPosition;
            return parentTransform?.TransformPoint(local) ?? local;
        }

        Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Turn((parentTransform?.InverseTransformPoint(point) ?? point) - localPosition, -localAngle);
            Vector3 scale = localScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            float radians = degrees * MathF.PI / 180, cos = MathF.Cos(radians), sin = MathF.Sin(radians);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Here anchoredPosition is just the local position; in Unity it is measured from the
            // anchors.
            get => localPosition;
            set => localPosition = value;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting. Unity's player also ends the application, whereas here the process
        /// goes on until the host stops reading.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SerializeField : Attribute { }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Does nothing here, unlike Unity, which adds the required component when the script is
        /// added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Switches scenes at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
