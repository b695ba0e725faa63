// Stand-in for the Unity engine's object model, life cycle and frame loop: Unity can't run here,
// so the host (example/ or tests/) builds the scenes in code and steps frames of simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed, keepOnLoad;
        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, true);

        public static void Destroy(Object o)
        {
            // Destruction happens at once rather than at the end of the frame as in Unity, and
            // OnDisable and OnDestroy are never called. Passing a Transform destroys its whole
            // object, whereas Unity refuses to destroy a Transform component.
            if (o is Transform || o is GameObject) Engine.DestroyTree(o is GameObject g ? g : ((Transform)o).gameObject);
            else if (o is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            else if (o != null) o.destroyed = true;
        }

        public static void DestroyObject(Object o) => Destroy(o);

        public static void DontDestroyOnLoad(Object o) => (o is Component c ? c.gameObject : o).keepOnLoad = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Engine.objects.Add(this);
            foreach (var type in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public Component AddComponent(Type type)
        {
            var component = Attach(type);
            Engine.Wake(this);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Wake(this);
        }

        /// <summary>
        /// Only whole names are matched, unlike Unity, which also accepts slash-separated paths
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children are searched by exact name, unlike Unity's Transform.Find, which
        /// also follows paths such as "a/b".
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetParent(Transform p)
        {
            // Only the world position is kept, unlike Unity's SetParent, which also adjusts local
            // rotation and scale so that they stay the same in the world.
            var world = position;
            SetParentRaw(p);
            position = world;
            Engine.Wake(gameObject);
        }

        internal void SetParentRaw(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            // The parent's rotation is ignored, so a rotated parent does not turn its children's
            // offsets as it would in Unity.
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 offset = value - parentTransform.position, scale = parentTransform.lossyScale;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 eulerAngles
        {
            // Summing Euler angles is only right for turns about a single axis, and the result is
            // not wrapped into 0 to 360; Unity composes rotations instead.
            get => parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
            set => localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.MoveNext()) Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public void Invoke(string method, float time) => InvokeRepeating(method, time, 0);

        public void InvokeRepeating(string method, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, due = Time.time + time, rate = repeatRate });

        public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == method);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;

        internal bool MoveNext()
        {
            if (!routine.MoveNext()) return false;
            frame = Time.frameCount;
            if (routine.Current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
            return true;
        }

        /// <summary>
        /// Any other yielded value, such as a nested IEnumerator or a Coroutine, only waits one
        /// frame, unlike Unity, which waits for it to finish.
        /// </summary>
        internal bool Ready() => Time.frameCount > frame && routine.Current switch
        {
            WaitForSeconds _ => Time.time >= resumeAt - 1e-4f,
            WaitUntil until => until.predicate(),
            _ => true
        };
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        /// <summary>
        /// Each frame is exactly 1/60 s, unlike Unity, where deltaTime varies with the real frame
        /// time.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>The host's side of the engine: building scenes, stepping frames, starting afresh.</summary>
    public static class Engine
    {
        internal class Invocation { internal MonoBehaviour owner; internal string method; internal float due, rate; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        internal static bool inFrame;
        internal static Action pendingLoad;

        /// <summary>Runs a scene builder; Awake waits until it has set every field.</summary>
        internal static void Build(Action builder)
        {
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (var root in objects.Where(o => o.transform.parent == null).ToList()) Wake(root);
        }

        /// <summary>Destroys every object and forgets all timers, tweens and input: a fresh process.</summary>
        public static void Reset()
        {
            foreach (var o in objects.ToList()) DestroyTree(o);
            coroutines.Clear();
            invokes.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            pendingLoad = null;
            Time.time = 0;
            Time.frameCount = 0;
            Input.Reset();
        }

        public static void RunSeconds(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++) Frame();
        }

        public static void Frame()
        {
            inFrame = true;
            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => b.awoken && !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
            // FixedUpdate runs exactly once per frame, unlike Unity, which runs it on its own
            // fixed timestep, zero or more times per frame.
            foreach (var b in behaviours) if (b.started && b.isActiveAndEnabled) Call(b, "FixedUpdate");
            // LateUpdate, OnEnable, OnDisable and OnDestroy are never called by this loop, unlike
            // in Unity.
            foreach (var b in behaviours) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var c in coroutines.ToList())
            {
                bool more = !c.owner.destroyed;
                if (more && c.owner.isActiveAndEnabled && c.Ready()) Guard(() => more = c.MoveNext());
                if (!more) coroutines.Remove(c);
            }
            foreach (var i in invokes.ToList())
            {
                if (i.owner.destroyed) invokes.Remove(i);
                else if (i.owner.isActiveAndEnabled && Time.time >= i.due - 1e-4f)
                {
                    if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                    Call(i.owner, i.method);
                }
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);
            Input.EndFrame();
            Time.time += Time.deltaTime;
            Time.frameCount++;
            inFrame = false;
            var load = pendingLoad;
            pendingLoad = null;
            load?.Invoke();
        }

        /// <summary>As in Unity, an exception in a script is written out and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.WriteLine("Exception: " + (e.InnerException ?? e)); }
        }

        static object Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            object result = null;
            if (method != null) Guard(() => result = method.Invoke(b, null));
            return result;
        }

        /// <summary>Awakes every behaviour of the tree that is active and has not woken yet.</summary>
        internal static void Wake(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                if (b.destroyed) continue;
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (var child in go.transform.children.ToList()) Wake(child.gameObject);
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            go.transform.SetParentRaw(null);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        internal static void LoadScene(Action builder)
        {
            foreach (var root in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyTree(root);
            Build(builder);
        }

        internal static T Clone<T>(T original, Transform parent, bool keepLocal) where T : Object
        {
            var source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Copy(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParentRaw(parent);
            if (!keepLocal) copy.transform.localPosition = source.transform.position;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                // Every instance field is copied, private and unserialized ones included, and
                // plain class instances are shared rather than deep-copied, unlike Unity's
                // Instantiate, which copies serialized data only.
                for (var t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, MapValue(f.GetValue(pair.Key), map));
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
            }
            Wake(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (var c in source.components.Where(c => !(c is Transform))) map[c] = copy.Attach(c.GetType());
            foreach (var child in source.transform.children) Copy(child.gameObject, map).transform.SetParentRaw(copy.transform);
            return copy;
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
            if (value is Array array && array.Rank == 1)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            return value;
        }
    }
}
