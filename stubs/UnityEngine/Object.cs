// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with the lifecycle run by EngineHost (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum Space { World, Self }

    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public HideFlags hideFlags;

        public string name
        {
            get { Component c = this as Component; return c != null && (object)c.go != null ? c.go.name : _name; }
            set { Component c = this as Component; if (c != null && (object)c.go != null) c.go.name = value; else _name = value; }
        }

        // A destroyed object compares equal to null and is false, as in Unity.
        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { Object other = o as Object; return (object)o == null ? IsNull(this) : (object)other != null && this == other; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); return o; }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position, rotation); }
        public static void Destroy(Object obj) { EngineHost.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { EngineHost.Destroy(obj, true); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineHost.Objects())
                if (go.activeInHierarchy)
                {
                    Component c = go.GetComponent(type);
                    if (c) return c;
                }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineHost.Objects())
                if (go.activeInHierarchy) found.AddRange(go.GetComponents<T>());
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool inScene = true;
        Transform _transform;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.go = this;
            components.Add(_transform);
            EngineHost.Register(this);
            foreach (Type t in types)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return inScene && !destroyed && activeSelfFlag && ((object)_transform.parentT == null || _transform.parentT.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this, !was);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            EngineHost.Added(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        internal void Collect(Type type, List<Component> into, bool self)
        {
            if (!self && !activeSelfFlag) return;
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) into.Add(c);
            foreach (Transform t in _transform.children) t.go.Collect(type, into, false);
        }
        public Component GetComponentInChildren(Type type)
        {
            List<Component> list = new List<Component>();
            Collect(type, list, true);
            return list.Count > 0 ? list[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public T[] GetComponentsInChildren<T>()
        {
            List<Component> list = new List<Component>();
            Collect(typeof(T), list, true);
            return list.ConvertAll(c => (T)(object)c).ToArray();
        }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; (object)t != null; t = t.parentT)
            {
                Component c = t.go.GetComponent(type);
                if (c) return c;
            }
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) { EngineHost.SendMessage(this, methodName, value); }

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in EngineHost.Objects())
            {
                if (go.name != path[0] || !go.activeInHierarchy) continue;
                if (path.Length == 1) return go;
                Transform t = go.transform.Find(name.Substring(path[0].Length + 1));
                if (t && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return (object)go == null ? null : go.transform; } }
        // A copy made by Instantiate gets its own engine state here.
        internal virtual void Cloned() { }
        /// <summary>
        /// The tag can only be read through a component in this stub. Unity's Component.tag can
        /// also be set and passes the change on to the GameObject.
        /// </summary>
        public string tag { get { return go.tag; } }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }
        public void SendMessage(string methodName) { go.SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if ((object)mb != null && mb.awoken && go.activeInHierarchy)
                {
                    if (value) EngineHost.Call(mb, "OnEnable");
                    else EngineHost.Call(mb, "OnDisable");
                }
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal override void Cloned() { awoken = started = false; coroutines = new List<Coroutine>(); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.stack.Push(routine);
            coroutines.Add(c);
            EngineHost.Step(this, c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 lossyScale { get { return (object)parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

        public Vector3 position
        {
            get { return (object)parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = (object)parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return (object)parentT == null ? lr : parentT.rotation * lr; }
            set { lr = (object)parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        // Keeps the world position and rotation, as the parent setter does in Unity.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            if ((object)parentT != null) parentT.children.Remove(this);
            parentT = p;
            if ((object)p != null) p.children.Add(this);
            // Only position and rotation are put back after the reparent, and localScale stays as
            // it was. Unity, when worldPositionStays is true, also adjusts the local scale so that
            // the world scale is kept.
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (was != go.activeInHierarchy) EngineHost.ActiveChanged(go, !was);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.name == part && !c.destroyed) { next = c; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void Rotate(float x, float y, float z) { lr = lr * Quaternion.Euler(x, y, z); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
