// Stand-in for Unity's scene objects (UnityEngine): Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour. Nothing is drawn; PlayerLoop runs their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>Set when a Destroy takes effect at the end of a frame.</summary>
        internal bool destroyed;

        public virtual string name { get; set; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Compares references only, so a destroyed object is not Equal to null here even though ==
        /// calls it null; Unity's Equals treats it as null as well.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            return Cloner.Clone(original, null, source.transform.position, source.transform.eulerAngles);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, position, rotation.eulerAngles);
        }

        /// <summary>Takes effect at the end of the frame, with the children.</summary>
        public static void Destroy(Object obj) => PlayerLoop.Destroy(obj);

        public static T FindObjectOfType<T>() where T : Object
        {
            return PlayerLoop.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(t => t != null);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            PlayerLoop.Objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Activation wakes the hierarchy; deactivation stops its coroutines and triggers.</summary>
        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) PlayerLoop.ActiveChanged(this, !was);
        }

        internal void SetActiveWithoutNotify(bool value) => activeSelfValue = value;

        internal T Attach<T>(T component) where T : Component
        {
            Cloner.InitializeFields(component);
            component.owner = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.Register(behaviour);
            if (component is Collider2D collider) Physics2D.Colliders.Add(collider);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type, true));

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>Depth first, this object included; inactive objects only when asked for.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Hierarchy().Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.components.Where(c => !c.destroyed).OfType<T>()).ToArray();
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var o in child.gameObject.Hierarchy()) yield return o;
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        /// <summary>
        /// Read-only override: setting name on a component stores it apart and leaves the
        /// GameObject's name unchanged, whereas Unity renames the GameObject.
        /// </summary>
        public override string name => owner.name;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>
    /// Position, rotation about z and scale relative to the parent; children follow their parent.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        /// <summary>
        /// A plain field, so values outside 0 to 360 stay as set, and eulerAngles adds parent and
        /// local angles without wrapping; Unity always returns angles inside that range.
        /// </summary>
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        private Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentValue;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => parentValue == null ? localEulerAngles : parentValue.eulerAngles + localEulerAngles;
            set => localEulerAngles = parentValue == null ? value : value - parentValue.eulerAngles;
        }

        public Vector3 lossyScale
        {
            get
            {
                var s = parentValue == null ? Vector3.one : parentValue.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = Rotate(new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z), localEulerAngles.z) + localPosition;
            return parentValue == null ? p : parentValue.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = Rotate((parentValue == null ? point : parentValue.InverseTransformPoint(point)) - localPosition, -localEulerAngles.z);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        private static Vector3 Rotate(Vector3 v, float degrees)
        {
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad), sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        /// <summary>A disabled collider leaves the triggers it was in.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (!value && this is Collider2D collider) Physics2D.Remove(collider);
            }
        }

        public bool isActiveAndEnabled => !destroyed && m_Enabled && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield at once; PlayerLoop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopAllCoroutines() => PlayerLoop.StopAllCoroutines(this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double resumeAt;
        internal long waitOrder;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { }
}
