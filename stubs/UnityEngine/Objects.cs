// A stand-in for the Unity engine, written for these scripts: no drawing, sounds printed.
// Objects, components, scripts and the transform hierarchy (positions and z turns; a parent's
// scale is not applied to its children).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            Engine.Wake(Copy(original, parent), true);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return Engine.Wake(copy, true);
        }

        // The copy keeps the original's local place under parent (or at the root).
        static GameObject Copy(GameObject original, Transform parent)
        {
            // Unity names a clone after its original with "(Clone)" added; here the copy keeps the
            // original's name unchanged.
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            Transform from = original.transform, to = copy.transform;
            to.parent = parent;
            parent?.children.Add(to);
            to.localPosition = from.localPosition;
            to.localAngle = from.localAngle;
            to.localScale = from.localScale;
            foreach (Component c in original.components)
            {
                Component made = c.Copy();
                made.gameObject = copy;
                copy.components.Add(made);
            }
            foreach (Transform child in from) Copy(child.gameObject, to);
            return copy;
        }

        public static T[] FindObjectsOfType<T>() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // The object and its children go at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Only a GameObject is removed; a component or any other object passed here is
            // ignored, where Unity would destroy it.
            if (obj is GameObject g) Engine.doomed.Add(g);
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public readonly Transform transform;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity also sends OnEnable and OnDisable as an object turns on or off; this stub sends
        /// neither and only wakes scripts that have not yet had Awake.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Wake(this, true);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Wake(this, false);
            return c;
        }

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        // Marks the object, its components and its children as gone.
        internal void Remove()
        {
            destroyed = true;
            all.Remove(this);
            components.ForEach(c => c.destroyed = true);
            foreach (Transform child in transform) child.gameObject.Remove();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Console.WriteLine(message);

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        // A copied script is a new instance with its public and [SerializeField] fields copied.
        internal override Component Copy()
        {
            var copy = (MonoBehaviour)Activator.CreateInstance(GetType());
            copy.enabled = enabled;
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(copy, f.GetValue(this));
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Transform parent { get; internal set; }
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal float localAngle;
        public Vector3 localScale = Vector3.one;

        internal Transform() { }

        float angle => localAngle + (parent == null ? 0 : parent.angle);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Euler(0, 0, -parent.angle) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, angle);
            set => localAngle = value.degrees - (parent == null ? 0 : parent.angle);
        }

        public Vector3 up => rotation * Vector3.up;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Euler(0, 0, -angle) * direction;

        public void SetParent(Transform newParent)
        {
            Vector3 at = position;
            Quaternion turn = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = at;
            rotation = turn;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float degrees)
        {
            Quaternion turn = Quaternion.AngleAxis(degrees, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
