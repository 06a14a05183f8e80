// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: only the types and members
// that the scripts in src/ call, plus Engine, the player loop that a host drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// The player loop: the scene's roots, frames, coroutines, deferred Destroy and the output that
    /// Debug.Log and Application write to. Not a Unity type; the host calls it.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static int frameCount;

        public static TextWriter Log = Console.Out;
        public static string ResourceFolder;
        public static bool QuitRequested;

        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Destroys the old scene and starts an empty one.</summary>
        public static void Reset(TextWriter log, string resourceFolder = null)
        {
            foreach (GameObject root in roots) root.MarkDestroyed();
            roots.Clear();
            coroutines.Clear();
            destroyed.Clear();
            frameCount = 0;
            Time.time = 0;
            Input.keysDown.Clear();
            Input.touches = new Touch[0];
            QuitRequested = false;
            Log = log;
            ResourceFolder = resourceFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources");
        }

        /// <summary>
        /// One frame: Start for new behaviours, Update, coroutines, animations, LateUpdate, then the
        /// frame's Destroy calls. Behaviours that become active during the frame wait for the next.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> live = Components<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            foreach (MonoBehaviour b in live)
                if (b.isActiveAndEnabled) b.Call("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (frameCount >= c.resumeFrame && Time.time >= c.resumeTime) c.Advance();
            }
            foreach (Animation a in Components<Animation>().ToList())
                if (a.gameObject.activeInHierarchy) a.Sample(deltaTime);
            foreach (MonoBehaviour b in live)
                if (b.isActiveAndEnabled) b.Call("LateUpdate");
            foreach (GameObject go in destroyed.ToList())
            {
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                go.MarkDestroyed();
            }
            destroyed.Clear();
        }

        /// <summary>Components of the scene's active objects, parents before children.</summary>
        internal static IEnumerable<T> Components<T>()
        {
            var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (!t.gameObject.activeSelf) continue;
                foreach (T c in t.gameObject.components.OfType<T>()) yield return c;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }
    }

    public class Object
    {
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        internal virtual bool isDestroyed { get; set; }

        static bool Alive(Object o) => o is not null && !o.isDestroyed;

        /// <summary>A destroyed object compares equal to null and is false in a condition.</summary>
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => Alive(o);

        /// <summary>
        /// Equals compares references only, so for a destroyed object it disagrees with ==. In
        /// Unity, Equals(null) on a destroyed object is true.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>A live copy in the scene with its whole tree; Awake runs when the copy is active.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here; any other type throws at this cast, while
            // Unity clones a component together with its object. The copy also keeps the original
            // name, where Unity appends "(Clone)".
            GameObject copy = ((GameObject)(Object)original).Copy(null, map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
            Engine.roots.Add(copy);
            copy.Awaken();
            return (T)(Object)copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Components and all other objects are ignored here, while Unity's Destroy also
            // removes a single component.
            if (obj is GameObject go) Engine.destroyed.Add(go);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), false)
        {
            Engine.roots.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            this.asset = asset;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
        }

        /// <summary>A path from a root of the scene, such as "UIWorld/UICanvas".</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/', 2);
            // A name without a slash is looked for among the roots only, and inactive objects
            // below an active root are still returned. Unity searches the whole scene and returns
            // active objects only.
            GameObject root = Engine.roots.FirstOrDefault(r => r.name == parts[0] && r.activeSelf);
            if (root == null || parts.Length == 1) return root;
            Transform t = root.transform.Find(parts[1]);
            return t != null ? t.gameObject : null;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            Component c = Attach(type);
            if (activeInHierarchy && !asset) c.Awaken();
            return c;
        }

        /// <summary>A new component on this object, without Awake.</summary>
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>Objects first activated here, with their active children, get Awake.</summary>
        public void SetActive(bool value)
        {
            // OnEnable and OnDisable are never called in this stub, unlike in Unity.
            activeSelf = value;
            if (activeInHierarchy) Awaken();
        }

        internal void Awaken()
        {
            if (asset || !activeSelf) return;
            foreach (Component c in components.ToList()) c.Awaken();
            foreach (Transform child in transform.children.ToList()) child.gameObject.Awaken();
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, transform is RectTransform, false) { activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyFrom(transform);
            copy.transform.parent = parent;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component cc = copy.Attach(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) f.SetValue(cc, f.GetValue(c));
                map[c] = cc;
            }
            foreach (Transform child in transform.children) copy.transform.children.Add(child.gameObject.Copy(copy.transform, map).transform);
            return copy;
        }

        internal void MarkDestroyed()
        {
            isDestroyed = true;
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool isDestroyed => gameObject.isDestroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Awaken()
        {
            if (awoken) return;
            awoken = true;
            (this as MonoBehaviour)?.Call("Awake");
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs to the first yield now; null waits a frame, WaitForSeconds its time.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // This returns nothing, while Unity's StartCoroutine returns a Coroutine; there is no
            // StopCoroutine here either.
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Advance();
        }

        /// <summary>Calls a script's own method by name, as Unity does for Awake, Update or a message.</summary>
        internal void Call(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(this, args.Take(m.GetParameters().Length).ToArray());
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal float resumeTime;

        internal void Advance()
        {
            if (!routine.MoveNext())
            {
                Engine.coroutines.Remove(this);
                return;
            }
            resumeFrame = Engine.frameCount + 1;
            resumeTime = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent != null ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent != null ? parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parent != null ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent != null ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        /// <summary>
        /// Only this transform's own localScale scales the point, so scale set on a grandparent or
        /// higher never reaches a child's offset. Unity applies the whole chain of scales.
        /// </summary>
        Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(localScale, p);

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        /// <summary>Local values are kept whatever worldPositionStays says.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            // When worldPositionStays is true, Unity changes the local values so the object stays
            // put in the world; here the object moves with its new parent.
            if (parent != null) parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.roots.Add(gameObject);
        }

        /// <summary>A child by a relative path such as "Top/BtnBack"; inactive children count.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }
    }

    /// <summary>anchoredPosition is the local position's x and y; rect is sizeDelta.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// Only width and height exist here, both taken from sizeDelta. Unity's rect also has a
        /// position, and its size differs from sizeDelta when the anchors are apart.
        /// </summary>
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            sizeDelta = ((RectTransform)other).sizeDelta;
        }
    }

    public struct Rect
    {
        public float width;
        public float height;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only Escape exists here.
    /// </summary>
    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>keysDown and touches are set by the host for one frame.</summary>
    public static class Input
    {
        public static readonly List<KeyCode> keysDown = new List<KeyCode>();

        public static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>Prints the URL and opens nothing.</summary>
        public static void OpenURL(string url) => Engine.Log.WriteLine("OpenURL " + url);

        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws when min is greater than max, while Unity's Mathf.Clamp returns a
        /// value without throwing.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public sealed class TextAsset : Object
    {
        private readonly string text;

        internal TextAsset(string text) => this.text = text;

        public override string ToString() => text;
    }

    /// <summary>A blank placeholder; its size comes from the PNG's header.</summary>
    public sealed class Sprite : Object
    {
        internal Vector2 size;
    }

    public sealed class Material : Object
    {
        public readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string property, Vector2 offset) => textureOffsets[property] = offset;

        public Vector2 GetTextureOffset(string property) => textureOffsets.GetValueOrDefault(property);
    }

    /// <summary>
    /// Loads from the Resources folder: TextAsset from path.json, Sprite from path.png, GameObject
    /// from a view file path.json (an inert tree that Instantiate copies); null when missing.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Engine.ResourceFolder, path + (typeof(T) == typeof(Sprite) ? ".png" : ".json"));
            if (!File.Exists(file)) return null;
            if (typeof(T) == typeof(TextAsset)) return new TextAsset(File.ReadAllText(file)) as T;
            if (typeof(T) == typeof(Sprite))
            {
                byte[] png = File.ReadAllBytes(file);
                int Int(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
                return new Sprite { name = path, size = new Vector2(Int(16), Int(20)) } as T;
            }
            JsonNode view = JsonNode.Parse(File.ReadAllText(file));
            return Build(view, view["ui"]?.GetValue<bool>() == true) as T;
        }

        /// <summary>
        /// A view node: name, pos, size, components (class name to public field values: a Transform
        /// by a path below the object, a Sprite by its path, anything else as JSON), children.
        /// </summary>
        static GameObject Build(JsonNode node, bool ui)
        {
            var go = new GameObject((string)node["name"], ui, true);
            float[] pos = node["pos"]?.Deserialize<float[]>();
            if (pos != null) go.transform.localPosition = new Vector3(pos[0], pos[1], pos.Length > 2 ? pos[2] : 0);
            float[] size = node["size"]?.Deserialize<float[]>();
            if (size != null) ((RectTransform)go.transform).sizeDelta = new Vector2(size[0], size[1]);
            foreach (JsonNode child in node["children"]?.AsArray() ?? new JsonArray())
            {
                GameObject c = Build(child, ui);
                c.transform.parent = go.transform;
                go.transform.children.Add(c.transform);
            }
            foreach (KeyValuePair<string, JsonNode> entry in node["components"]?.AsObject() ?? new JsonObject())
            {
                Type type = typeof(Engine).Assembly.GetTypes().First(t => t.Name == entry.Key);
                Component c = go.Attach(type);
                foreach (KeyValuePair<string, JsonNode> field in entry.Value.AsObject())
                {
                    FieldInfo f = type.GetField(field.Key);
                    f.SetValue(c, f.FieldType == typeof(Transform) ? go.transform.Find((string)field.Value)
                        : f.FieldType == typeof(Sprite) ? Load<Sprite>((string)field.Value)
                        : field.Value.Deserialize(f.FieldType, new JsonSerializerOptions { IncludeFields = true }));
                }
            }
            return go;
        }
    }

    public enum WrapMode { Default, Once }

    public sealed class AnimationClip
    {
        public string name;
        public float length;
        public List<ClipEvent> events = new List<ClipEvent>();
    }

    /// <summary>A clip's event: at time, calls functionName with intParameter where it takes one.</summary>
    public sealed class ClipEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public sealed class AnimationState
    {
        public AnimationClip clip;
        public float time;
        public float speed = 1;
        public bool enabled;
        public WrapMode wrapMode;

        public string name => clip.name;

        public float length => clip.length;
    }

    /// <summary>The legacy Animation: one state per clip, in clip order.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        public List<AnimationClip> clips = new List<AnimationClip>();

        private List<AnimationState> states;

        List<AnimationState> States => states ??= clips.Select(c => new AnimationState { clip = c }).ToList();

        public AnimationState this[string name] => States.FirstOrDefault(s => s.name == name);

        public WrapMode wrapMode
        {
            set { foreach (AnimationState s in States) s.wrapMode = value; }
        }

        public IEnumerator GetEnumerator() => States.GetEnumerator();

        public int GetClipCount() => clips.Count;

        /// <summary>Plays on from the state's current time; the others stop.</summary>
        public void Play(string name)
        {
            foreach (AnimationState s in States) s.enabled = s.name == name;
        }

        public void Stop()
        {
            foreach (AnimationState s in States)
            {
                s.enabled = false;
                s.time = 0;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States) s.time = 0;
        }

        /// <summary>
        /// Advances the playing states and fires the events passed, in time order, on the object's
        /// scripts; a handler that stops the state ends that frame's events.
        /// </summary>
        internal void Sample(float deltaTime)
        {
            foreach (AnimationState s in States.Where(s => s.enabled).ToList())
            {
                float from = s.time;
                // Only the state's time and its events advance here; unlike Unity's Animation, no
                // curve of the clip changes any property.
                s.time += deltaTime * s.speed;
                foreach (ClipEvent e in s.clip.events.OrderBy(e => e.time))
                {
                    if (!s.enabled) break;
                    if (e.time <= from || e.time > s.time) continue;
                    foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
                        b.Call(e.functionName, e.intParameter);
                }
                if (s.enabled && s.wrapMode == WrapMode.Once && s.time >= s.length)
                {
                    s.enabled = false;
                    s.time = 0;
                }
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public static float Distance(Vector2 a, Vector2 b) => N.Vector2.Distance(new N.Vector2(a.x, a.y), new N.Vector2(b.x, b.y));
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 up => new Vector3(0, 1, 0);

        internal N.Vector3 N => new N.Vector3(x, y, z);

        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public static Vector3 Scale(Vector3 a, Vector3 b) => From(a.N * b.N);

        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.N + b.N);

        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.N - b.N);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    /// <summary>Unity's conventions: a * b turns by b first; Euler turns about z, then x, then y.</summary>
    public struct Quaternion
    {
        internal N.Quaternion q;

        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };

        const float Rad = MathF.PI / 180;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Rad, x * Rad, z * Rad) };

        internal static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion { q = N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.N), angle * Rad) };

        internal static Quaternion Inverse(Quaternion r) => new Quaternion { q = N.Quaternion.Inverse(r.q) };

        /// <summary>Turns z to forward, with y toward up.</summary>
        internal static Quaternion LookRotation(Vector3 forward)
        {
            N.Vector3 f = N.Vector3.Normalize(forward.N);
            N.Vector3 r = N.Vector3.Normalize(N.Vector3.Cross(N.Vector3.UnitY, f));
            N.Vector3 u = N.Vector3.Cross(f, r);
            var m = new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1);
            return new Quaternion { q = N.Quaternion.CreateFromRotationMatrix(m) };
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };

        public static Vector3 operator *(Quaternion r, Vector3 v) => Vector3.From(N.Vector3.Transform(v.N, r.q));
    }
}
