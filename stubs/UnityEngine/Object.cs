// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform. It keeps Unity's activation order, messages (by reflection, private ones too), coroutines,
// serializer defaults on AddComponent and Instantiate's copy of a tree. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int lastID;
        readonly int instanceID = ++lastID;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => instanceID;

        // Unity's Object compares equal to null once it is destroyed.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            // Unity destroys only the component; this stub destroys the whole object it sits on.
            if (obj is Component c)
                obj = c.gameObject;
            if (obj is GameObject go && !go.destroyed)
            {
                // Unity waits until the end of the frame to destroy and then sends OnDestroy; here
                // destruction is immediate and only OnDisable is sent.
                go.SetActive(false);
                go.transform.SetParent(null);
                foreach (var t in go.transform.GetComponentsInChildren<Transform>())
                {
                    Host.objects.Remove(t.gameObject);
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(k => k.destroyed = true);
                }
            }
        }

        /// <summary>
        /// Unity keeps such an object alive when a scene loads; here the call does nothing, and
        /// Host.Clear destroys the object anyway.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // Copies the tree of the original: serialized fields one by one, references into the tree pointed at the copies.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Copy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var (from, to) in map.Select(p => (p.Key as Component, p.Value as Component)).Where(p => p.Item1 != null))
            {
                if (from is Behaviour b)
                    ((Behaviour)to).enabledField = b.enabledField;
                if (from is Transform t)
                {
                    var tt = (Transform)to;
                    tt.localPosition = t.localPosition;
                    tt.localScale = t.localScale;
                    tt.rect = t.rect;
                    continue;
                }
                foreach (var f in Component.SerializedFields(from.GetType()))
                {
                    var value = f.GetValue(from);
                    // Lists and arrays end up shared between the original and the copy, whereas
                    // Unity's serializer gives the copy its own.
                    f.SetValue(to, value is Object o && map.TryGetValue(o, out var m) ? m : value);
                }
            }
            copy.transform.SetParent(parent);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.activeSelfField = source.activeSelfField;
            go.active = false;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => c is not Transform))
            {
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                k.gameObject = go;
                go.components.Add(k);
                map[c] = k;
            }
            // Joined without messages: the copy wakes only when it is put under its parent.
            foreach (var child in source.transform.children)
            {
                var t = Copy(child.gameObject, map).transform;
                t.parentField = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Unity gives a new GameObject a plain Transform; here every object gets a
            // RectTransform.
            components.Add(new RectTransform { gameObject = this });
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelfField = value;
            Refresh();
        }

        // Sends Awake/OnEnable or OnDisable where the object's state in the hierarchy changed, parents first.
        internal void Refresh()
        {
            bool now = activeInHierarchy && !destroyed;
            if (now != active)
            {
                active = now;
                foreach (var m in components.OfType<MonoBehaviour>().ToArray())
                    m.SetActive(now);
            }
            foreach (var child in transform.children.ToArray())
                child.gameObject.Refresh();
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            components.Add(c);
            // Unity's serializer leaves no event, curve, list or array null; the Editor calls Reset on a new component.
            foreach (var f in Component.SerializedFields(typeof(T)).Where(f => f.GetValue(c) == null))
            {
                var t = f.FieldType;
                if (t.IsArray)
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t == typeof(UnityEvent) || t == typeof(AnimationCurve) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(t));
            }
            (c as MonoBehaviour)?.Send("Reset");
            if (active)
                (c as MonoBehaviour)?.SetActive(true);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        /// <summary>
        /// Unity's version skips inactive objects by default; this one also searches inactive
        /// objects.
        /// </summary>
        public T GetComponentInChildren<T>() => transform.GetComponentsInChildren<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        // What the screen shows of this component; null shows nothing.
        internal virtual string Show() => null;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        yield return f;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value)
                    return;
                enabledField = value;
                if (gameObject.active)
                    (this as MonoBehaviour)?.Send(value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabledField && gameObject.active && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool awoken, started;

        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            // Unity runs an IEnumerator Start as a coroutine; here its enumerator is discarded, so
            // it never runs.
            method?.Invoke(this, null);
        }

        internal void SetActive(bool active)
        {
            if (active && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled)
                Send(active ? "OnEnable" : "OnDisable");
            // Deactivating an object stops its coroutines.
            if (!active)
                coroutines.Clear();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object; this stub starts it
            // anyway.
            var c = new Coroutine(routine);
            if (!c.done)
                coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
            coroutines.Remove(routine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentField;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Rect rect;

        public Transform parent => parentField;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Unity's Find accepts a slash-separated path; here only a direct child's name matches.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.name == n);

        public Vector3 position
        {
            // Unity's world position also applies the parent's scale and rotation; here only the
            // positions are summed.
            get => parentField == null ? localPosition : parentField.position + localPosition;
            set => localPosition = parentField == null ? value : value - parentField.position;
        }

        public void SetParent(Transform p)
        {
            parentField?.children.Remove(this);
            // Unity's SetParent keeps the world position by default; this one keeps localPosition.
            parentField = p;
            p?.children.Add(this);
            gameObject.Refresh();
        }

        internal IEnumerable<T> GetComponentsInChildren<T>() =>
            gameObject.components.OfType<T>().Concat(children.ToArray().SelectMany(c => c.GetComponentsInChildren<T>()));

        internal override string Show() =>
            (localPosition == Vector3.zero ? "" : " pos" + localPosition) + (localScale == Vector3.one ? "" : " scale" + localScale);
    }

    public class RectTransform : Transform { }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    // A running coroutine: nested enumerators run on a stack; each yield waits as Unity's does.
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float remaining;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            stack.Push(routine);
            Step();
        }

        internal void Step()
        {
            switch (wait)
            {
                case WaitForSeconds _ when (remaining -= Time.deltaTime) > 0:
                case WaitUntil w when !w.predicate():
                case AsyncOperation a when !a.isDone:
                case Coroutine c when !c.done:
                    return;
            }
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = top.Current;
                remaining = (wait as WaitForSeconds)?.seconds ?? 0;
                return;
            }
            done = true;
        }
    }

    // The host's side of the engine: the frame loop, the scene's objects and the screen as text.
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // One frame of Time.deltaTime: Start, FixedUpdate, Update, coroutines, LateUpdate; then the frame's input is cleared.
        public static void RunFrame()
        {
            var behaviours = objects.Where(o => o.active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
            foreach (var b in behaviours.Where(b => b.isActiveAndEnabled && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            // Unity calls FixedUpdate on a fixed time step, zero or more times per frame; here it
            // runs once per frame.
            Send(behaviours, "FixedUpdate");
            Send(behaviours, "Update");
            foreach (var b in behaviours.Where(b => b.gameObject.active && !b.destroyed))
                foreach (var c in b.coroutines.ToArray())
                {
                    c.Step();
                    if (c.done)
                        b.coroutines.Remove(c);
                }
            Send(behaviours, "LateUpdate");
            Input.Clear();
        }

        static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (var b in behaviours.Where(b => b.isActiveAndEnabled && b.started))
                b.Send(message);
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.001f; t += Time.deltaTime)
                RunFrame();
        }

        // The object of that name, active or not, as a button wired in the inspector would reach it.
        public static GameObject Find(string name) => objects.Find(o => o.name == name);

        // Destroys every object, as loading a new scene does.
        public static void Clear()
        {
            foreach (var o in objects.Where(o => o.transform.parent == null).ToArray())
                Object.Destroy(o);
        }

        public static string Show()
        {
            var text = new System.Text.StringBuilder();
            void Line(Transform t, int depth)
            {
                if (!t.gameObject.activeSelf)
                    return;
                text.Append(new string(' ', depth * 2)).Append(t.name);
                foreach (var c in t.gameObject.components)
                    text.Append(c.Show());
                text.AppendLine();
                foreach (var child in t.children)
                    Line(child, depth + 1);
            }
            foreach (var o in objects.Where(o => o.transform.parent == null))
                Line(o.transform, 0);
            return text.ToString();
        }
    }
}
