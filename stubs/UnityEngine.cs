// Plain stand-in for the Unity engine (UnityEngine, .Events, .SceneManagement): not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine
{
    public class SerializeField : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var c = Engine.Clone(original, null);
            var t = c is Component k ? k.transform : ((GameObject)(Object)c).transform;
            t.position = position; t.rotation = rotation;
            return c;
        }
        public static void Destroy(Object o) { if (o) Engine.dead.Add(o); }
        public static void DontDestroyOnLoad(Object o) => Engine.kept.Add(o);
    }

    public class ScriptableObject : Object { }
    public class AudioClip : Object { }
    public class Texture2D : Object { }

    public class GameObject : Object
    {
        internal List<Component> comps = new();
        bool active = true;
        public int layer;
        public Transform transform;
        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this; comps.Add(transform); Engine.objects.Add(this);
            foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only flips the flag; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            // Awake runs here even under an inactive parent; Unity waits until the object is first
            // active in the hierarchy.
            c.gameObject = this; comps.Add(c); Engine.FillEmpty(c); Engine.Call(c, "Awake");
            return c;
        }
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        /// <summary>
        /// A component without the method is skipped silently, where Unity's default options log an
        /// error when nothing receives the message.
        /// </summary>
        public void SendMessage(string method, object arg) { foreach (var c in comps.ToList()) Engine.Call(c, method, arg); }
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }
    public class Behaviour : Component { public bool enabled = true; }
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.cos.RemoveAll(c => c.e == routine);
    }

    public class Transform : Component, IEnumerable
    {
        Transform p;
        internal List<Transform> kids = new();
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent => p;
        public Vector3 position { get => p == null ? localPosition : p.TransformPoint(localPosition); set => localPosition = p == null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation { get => p == null ? localRotation : p.rotation * localRotation; set => localRotation = p == null ? value : p.rotation.Inverse() * value; }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        /// <summary>
        /// Scale is ignored here; Unity's TransformPoint applies it too.
        /// </summary>
        public Vector3 TransformPoint(Vector3 v) => position + rotation * v;
        public Vector3 InverseTransformPoint(Vector3 v) => rotation.Inverse() * (v - position);
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var (pos, rot) = (position, rotation);
            p?.kids.Remove(this); p = parent; p?.kids.Add(this);
            if (worldPositionStays) (position, rotation) = (pos, rot);
        }
        public void SetAsFirstSibling() { p.kids.Remove(this); p.kids.Insert(0, this); }
        public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
    }
    public class RectTransform : Transform
    {
        /// <summary>
        /// The same as localPosition's x and y here; Unity measures it from the anchors' reference
        /// point instead.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public static class Engine
    {
        internal class Co { public MonoBehaviour o; public IEnumerator e; public float until; }
        internal static List<GameObject> objects = new();
        internal static List<Object> dead = new(), kept = new();
        internal static List<Co> cos = new();
        internal static bool loading;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static IEnumerable<T> Live<T>(bool inactiveToo = false) => objects.Where(g => inactiveToo || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToList();

        public static void Frame(float seconds = 1 / 60f)
        {
            Time.deltaTime = seconds * Time.timeScale; Time.time += Time.deltaTime;
            var snap = cos.ToList();
            var live = Live<MonoBehaviour>();
            // Only Start and Update run in this loop; Unity also calls FixedUpdate, LateUpdate,
            // OnEnable and the physics callbacks.
            foreach (var m in live) if (!m.started && m.enabled && m.gameObject.activeInHierarchy) { m.started = true; Call(m, "Start"); }
            foreach (var m in live) if (m.started && m.enabled && m.gameObject.activeInHierarchy) Call(m, "Update");
            foreach (var c in snap) if (!c.o) cos.Remove(c); else if (cos.Contains(c) && Time.time >= c.until) Step(c);
            DG.Tweening.DOTween.Step(Time.deltaTime);
            var load = loading; loading = false;
            if (load) foreach (var g in objects.Where(g => g.transform.parent == null && !kept.Contains(g)).ToList()) Object.Destroy(g);
            while (dead.Count > 0) { var o = dead[0]; dead.RemoveAt(0); Kill(o); }
            if (load) SceneManager.sceneLoaded?.Invoke(SceneManager.GetActiveScene());
        }

        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; g.comps.ForEach(c => c.destroyed = true); }
            objects.Clear(); dead.Clear(); kept.Clear(); cos.Clear(); DG.Tweening.DOTween.tweens.Clear();
            Time.timeScale = 1; Time.time = 0; loading = false;
            SceneManager.sceneLoaded = null; Application.quitting = null;
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            if (o is GameObject g)
            {
                g.transform.parent?.kids.Remove(g.transform);
                foreach (Transform t in g.transform) Kill(t.gameObject);
                foreach (var c in g.comps.ToList()) Kill(c);
                objects.Remove(g);
            }
            else if (o is Component c) { c.gameObject.comps.Remove(c); Call(c, "OnDestroy"); }
        }

        internal static void StartCoroutine(MonoBehaviour o, IEnumerator e) { var c = new Co { o = o, e = e }; cos.Add(c); Step(c); }
        static void Step(Co c)
        {
            // Only WaitForSeconds sets a delay; any other yielded value resumes the next frame,
            // whereas Unity gives instructions such as WaitUntil their own timing.
            if (!c.e.MoveNext()) cos.Remove(c);
            else if (c.e.Current is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        internal static void Call(object o, string name, params object[] args)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, Declared);
                if (m != null) { m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null); return; }
            }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
        }
        static bool Boxed(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0 && t.IsClass && t != typeof(string);

        internal static void FillEmpty(object o)
        {
            foreach (var f in Fields(o.GetType()))
                if (f.GetValue(o) == null && Boxed(f.FieldType))
                    f.SetValue(o, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (v is UnityEvent) return new UnityEvent();
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
                return n;
            }
            if (!Boxed(v.GetType())) return v;
            var copy = Activator.CreateInstance(v.GetType());
            if (v is IList l) foreach (var x in l) ((IList)copy).Add(Copy(x, map));
            else CopyFields(v, copy, map);
            return copy;
        }
        static void CopyFields(object from, object to, Dictionary<object, object> map) { foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map)); }

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<object, object>();
            Tree(original is Component c ? c.gameObject : (GameObject)(Object)original, parent, map);
            foreach (var (a, b) in map.ToList()) if (a is Component && a is not Transform) CopyFields(a, b, map);
            foreach (var b in map.Values.OfType<Component>().ToList()) { FillEmpty(b); Call(b, "Awake"); }
            return (T)map[original];
        }
        static void Tree(GameObject g, Transform parent, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name, g.transform.GetType()) { layer = g.layer };
            n.SetActive(g.activeSelf);
            var t = n.transform;
            (t.localPosition, t.localRotation, t.localScale) = (g.transform.localPosition, g.transform.localRotation, g.transform.localScale);
            t.SetParent(parent, false);
            map[g] = n; map[g.transform] = t;
            foreach (var c in g.comps.Where(c => c is not Transform))
            {
                var k = (Component)Activator.CreateInstance(c.GetType());
                k.gameObject = n; n.comps.Add(k); map[c] = k;
            }
            foreach (Transform child in g.transform) Tree(child.gameObject, t, map);
        }
    }

    public static class Time
    {
        public static float timeScale = 1, deltaTime, time;
    }
    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Application
    {
        /// <summary>
        /// Defaults to the working directory and can be set; Unity's is read-only and points to a
        /// per-user folder.
        /// </summary>
        public static string persistentDataPath = Directory.GetCurrentDirectory();
        public static Action quitting;
        public static void OpenURL(string url) => Console.WriteLine("Opens " + url);
        /// <summary>
        /// Only raises quitting; Unity shuts the player down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Writes public fields and settable properties, ignoring [NonSerialized] and
        /// [SerializeField]. Unity's JsonUtility writes only public and [SerializeField] fields,
        /// skipping [NonSerialized] ones and all properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new() { IncludeFields = true, IgnoreReadOnlyProperties = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float f) => new(a.x * f, a.y * f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        public static Vector3 Min(Vector3 a, Vector3 b) => N.Vector3.Min(a, b);
        public static Vector3 Max(Vector3 a, Vector3 b) => N.Vector3.Max(a, b);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
    }

    public struct Quaternion
    {
        N.Quaternion q;
        Quaternion(N.Quaternion q) => this.q = q;
        public static Quaternion identity => new(N.Quaternion.Identity);
        public static Quaternion Euler(float x, float y, float z) => new(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
        public static Quaternion AngleAxis(float angle, Vector3 axis) => new(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle * Mathf.Deg2Rad));
        internal Quaternion Inverse() => new(N.Quaternion.Inverse(q));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    }

    public static class Random
    {
        static System.Random r = new();
        public static void InitState(int seed) => r = new System.Random(seed);
        public static float value => (float)r.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => r.Next(min, max);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new() { value = v };
    }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public struct RaycastHit { public Vector3 point; }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => Vector3.Max(p, min).Equals(p) && Vector3.Min(p, max).Equals(p);
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
        public Bounds bounds;
        public void RecalculateBounds()
        {
            Vector3 mn = vertices.Aggregate(Vector3.Min), mx = vertices.Aggregate(Vector3.Max);
            bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
        }
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }
    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        internal virtual Bounds local => default;
        /// <summary>
        /// Moves the local box's centre to world space but keeps its size, ignoring the rotation
        /// and scale that Unity's world bounds include.
        /// </summary>
        public Bounds bounds => new(transform.TransformPoint(local.center), local.size);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds local => new(center, size);
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds local => sharedMesh ? sharedMesh.bounds : default;
    }
    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        /// <summary>
        /// Changes velocity at once by one 0.02 s step, e.g. force 50 on mass 1 adds 1. Unity
        /// applies forces in the next physics step, and nothing here moves a body.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force * (0.02f / mass);
    }
    public class Collision { public Vector3 relativeVelocity; }

    public static class Physics
    {
        static IEnumerable<Bounds> Boxes(int mask, QueryTriggerInteraction q) =>
            Engine.Live<Collider>().Where(c => (mask >> c.gameObject.layer & 1) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)).Select(c => c.bounds);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q) =>
            Boxes(layerMask, q).Any(b => (Vector3.Max(b.min, Vector3.Min(position, b.max)) - position).magnitude <= radius);

        /// <summary>
        /// A slab test on each collider's box, measured in lengths of direction, which Unity
        /// normalizes but this does not. E.g. from (0, 5, 0) along (0, -1, 0) with limit 10, the
        /// ground box (y -10 to 0) gives t 5 and a hit at (0, 0, 0).
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            float best = float.MaxValue;
            foreach (var b in Boxes(layerMask, q))
            {
                float t0 = 0, t1 = maxDistance;
                for (int a = 0; a < 3; a++)
                {
                    float inv = 1 / direction[a], ta = (b.min[a] - origin[a]) * inv, tb = (b.max[a] - origin[a]) * inv;
                    t0 = MathF.Max(t0, MathF.Min(ta, tb)); t1 = MathF.Min(t1, MathF.Max(ta, tb));
                }
                if (t0 <= t1 && t0 < best) best = t0;
            }
            hit = new RaycastHit { point = origin + direction * best };
            return best < float.MaxValue;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Live<Camera>().FirstOrDefault();
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p);
            // A fixed 60° vertical field of view on a 1920×1080 screen: f ≈ 935.3, so a point 10
            // ahead and 1 up lands at y ≈ 633.5. Unity uses the camera's settings and the real
            // screen.
            float f = 540 / MathF.Tan(30 * Mathf.Deg2Rad);
            return new Vector3(960 + l.x / l.z * f, 540 + l.y / l.z * f, l.z);
        }
    }
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam.WorldToScreenPoint(worldPoint);
    }
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets the flag: no sound plays, and isPlaying stays true until Stop, while Unity
        /// clears it when a clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; public int buildIndex; }

    public static class SceneManager
    {
        public static string[] scenesInBuild = { };
        public static Action<Scene> sceneLoaded;
        static Scene active;
        public static Scene GetActiveScene() => active;
        /// <summary>
        /// Makes the scene active at once, where Unity switches it when the load completes. An
        /// unknown name gives index -1 and throws here, where Unity logs an error.
        /// </summary>
        public static void LoadScene(int buildIndex) { active = new Scene { name = scenesInBuild[buildIndex], buildIndex = buildIndex }; Engine.loading = true; }
        public static void LoadScene(string name) => LoadScene(Array.IndexOf(scenesInBuild, name));
    }
}
