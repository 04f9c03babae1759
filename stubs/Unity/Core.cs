// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform). Plain behaviour only: a hierarchy of objects with
// components, Unity's null semantics for destroyed objects, and the lifecycle run by StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId = 1;
        private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextId);
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>
        /// Unity's own ToString gives the type with its namespace, as "Cube
        /// (UnityEngine.GameObject)". This one gives only the bare type name, as "Cube
        /// (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

        public override int GetHashCode() { return instanceId; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0); }

        public static void Destroy(Object obj, float t) { Engine.ScheduleDestroy(obj, t); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, Tuple.Create(position, rotation));
        }

        public static T FindObjectOfType<T>() where T : Object { return Engine.FindObjectsOfType<T>().FirstOrDefault(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool pendingDestroy;
        private Transform transformValue;

        /// <summary>
        /// The tag is a plain field that accepts any string. Unity checks a tag on assignment
        /// against the project's defined tags and throws for one that is not defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        internal GameObject(string name) : this(name, false, null) { }

        internal GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] components)
        {
            this.name = name;
            isAsset = asset || Engine.BuildingAsset;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            transformValue = rect ? new RectTransform() : new Transform();
            transformValue.gameObject = this;
            this.components.Add(transformValue);
            if (!isAsset) Engine.RegisterRoot(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
                }
            }
        }

        public Transform transform { get { return transformValue; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed) return false;
                for (Transform t = transformValue; t != null; t = t.parentValue)
                {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here. Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (activeSelfValue == value || destroyed) return;
            bool before = activeInHierarchy;
            activeSelfValue = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.HierarchyActivationChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transformValue is RectTransform)) return ReplaceTransform();
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null) AddComponent(required.type);
            }
            Component c = Engine.CreateComponent(type);
            c.gameObject = this;
            Serialization.InitializeSerializedFields(c);
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        private RectTransform ReplaceTransform()
        {
            RectTransform rt = new RectTransform();
            rt.gameObject = this;
            rt.CopyFrom(transformValue);
            components[components.IndexOf(transformValue)] = rt;
            transformValue = rt;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        internal T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(transformValue, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeSelfValue) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children.ToList()) Collect(child, includeInactive, found);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string trimmed = name.TrimStart('/');
                string first = trimmed.Split('/')[0];
                foreach (GameObject root in Engine.Roots())
                {
                    if (root.name != first || !root.activeInHierarchy) continue;
                    Transform t = trimmed == first ? root.transform : root.transform.Find(trimmed.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no active object carries gives null here, whether or not the tag is
            // defined. Unity throws for a tag that is not defined in the project.
            return Engine.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this, value);
            }
        }

        internal bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invoke(this, methodName, time, repeatRate); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        internal virtual void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            parentValue = other.parentValue;
            children.AddRange(other.children);
            foreach (Transform c in children) c.parentValue = this;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(other)] = this;
        }

        internal void AttachTo(Transform p)
        {
            Engine.UnregisterRoot(gameObject);
            parentValue = p;
            p.children.Add(this);
        }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

        public int childCount { get { return children.Count; } }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            else Engine.UnregisterRoot(gameObject);
            parentValue = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset) Engine.RegisterRoot(gameObject);
            if (p != null && p.gameObject.isAsset != gameObject.isAsset) Engine.SetAssetFlag(gameObject, p.gameObject.isAsset);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) Engine.HierarchyActivationChanged(gameObject, isActive);
        }

        private static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                return parentValue == null ? s : Vector3.Scale(parentValue.lossyScale, s);
            }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? m_LocalRotation : Quaternion.Multiply(parentValue.rotation, m_LocalRotation); }
            set { m_LocalRotation = parentValue == null ? value : Quaternion.Multiply(Quaternion.Inverse(parentValue.rotation), value); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentValue == null ? m_LocalPosition : parentValue.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        internal Vector3 TransformPoint(Vector3 p) { return position + Quaternion.Multiply(rotation, Vector3.Scale(lossyScale, p)); }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Multiply(Quaternion.Inverse(rotation), p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        internal Vector3 forward { get { return Quaternion.Multiply(rotation, Vector3.forward); } }

        internal Vector3 right { get { return Quaternion.Multiply(rotation, Vector3.right); } }

        internal Vector3 up { get { return Quaternion.Multiply(rotation, Vector3.up); } }

        public void Rotate(float xAngle, float yAngle, float zAngle) { m_LocalRotation = Quaternion.Multiply(m_LocalRotation, Quaternion.Euler(xAngle, yAngle, zAngle)); }

        public void Rotate(Vector3 axis, float angle) { m_LocalRotation = Quaternion.Multiply(m_LocalRotation, Quaternion.AngleAxis(angle, axis)); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? Quaternion.Multiply(rotation, translation) : translation;
        }

        public Matrix4x4 localToWorldMatrix { get { return new Matrix4x4 { translation = position, rotation = rotation, scale = lossyScale }; } }
    }

    /// <summary>
    /// Unity's Space also has World = 0. Only Self is declared here, so Translate treats every
    /// other value, including a cast 0, as world space.
    /// </summary>
    public enum Space { Self = 1 }

    public class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        /// <summary>
        /// The rect is always centred on the origin, with sizeDelta as its size, as if the pivot
        /// were (0.5, 0.5) and the anchors met. Unity derives it from the pivot, the anchors and
        /// the parent's rect.
        /// </summary>
        public Rect rect { get { return new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y); } }
    }
}
