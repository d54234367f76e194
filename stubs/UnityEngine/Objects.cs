// Stand-in for the Unity engine (not the engine itself): objects, components and the hierarchy.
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

        static bool IsNull(Object o) => o is null || o.destroyed;

        /// <summary>
        /// A destroyed object equals null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// This stub makes the object count as null at once and sends no OnDestroy, while Unity
        /// delays destruction until after the current Update loop and sends OnDestroy to behaviours
        /// that had Awake; a Transform is silently ignored here, where Unity logs an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.parent?.children.Remove(go.transform);
                go.DestroyTree();
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        /// <summary>
        /// Copies the object with its children and components: each copy is a new instance, the
        /// serialized fields are copied, and a copied reference into the original's hierarchy points
        /// at the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            // The copy keeps the original's name in this stub, whereas Unity adds "(Clone)" to the
            // name of the top object it instantiates.
            GameObject copy = Clone(source, null, map);
            foreach (var pair in map)
            {
                if (!(pair.Key is Transform) && pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.Activate();
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetLocal(parent, source.transform);
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields marked NonSerialized are copied here, although Unity skips them; a
                    // value that is not an engine object, array or generic list, such as an
                    // instance of a serializable class, is shared by reference here, where Unity
                    // gives the copy its own instance.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        public string name;
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        bool active;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // This stub sends only Awake, and only on first activation; Unity also sends OnEnable
            // or OnDisable when the active state changes.
            active = value;
            Activate();
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = (T)Attach(new T());
            Activate();
            return c;
        }

        /// <summary>
        /// The first active object with this name.
        /// </summary>
        public static GameObject Find(string name)
        {
            // This stub matches only the object's own name, unlike Unity, which treats a name
            // containing '/' as a path through the hierarchy.
            return Host.objects.FirstOrDefault(o => o.name == name && !o.asset && o.activeInHierarchy);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>
        /// Sends Awake to the components of an active hierarchy that have not had it.
        /// </summary>
        internal void Activate()
        {
            if (asset || !activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Host.behaviours.Add(b);
                    Host.Send(b, "Awake");
                }
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Activate();
            }
        }

        internal void DestroyTree()
        {
            destroyed = true;
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.DestroyTree();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void SetLocal(Transform parent, Transform source)
        {
            parentTransform = parent;
            parent?.children.Add(this);
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }

        Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>
        /// Setting the parent keeps the world position, rotation and scale, as the engine does.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
                localScale = value == null ? s : new Vector3(s.x / value.lossyScale.x, s.y / value.lossyScale.y, s.z / value.lossyScale.z);
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition
                : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                Vector3 s = parentTransform.lossyScale;
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Turns about the object's own axis, by degrees.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = relativeTo == Space.World ? position + translation : position + rotation * translation;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine up to its first yield now; the frame loop resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // This stub starts the routine even on an inactive object and returns nothing; Unity
            // logs an error and does not start it on an inactive object, and it returns a
            // Coroutine.
            Host.Resume(new Host.Routine { owner = this, steps = routine });
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
