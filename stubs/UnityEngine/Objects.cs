// A stand-in for the Unity engine, which is not rebuilt: objects, components and the transform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>True while the object exists: not null and not destroyed.</summary>
        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>
        /// An active copy of the GameObject with each component's fields copied and pointing at
        /// the copy, Awake called on it. The example keeps its prefabs as inactive GameObjects.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.SetActive(false);
            copy.layer = original.layer;
            copy.components.Clear();
            foreach (Component c in original.components)
            {
                // A shallow copy: arrays and references to the original's other components stay
                // shared, whereas Unity gives the clone its own serialized copies and points such
                // references at the clone's components.
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b)
                {
                    b.awoken = false;
                    b.started = false;
                }
                copy.components.Add(clone);
            }
            copy.transform = (Transform)copy.components[0];
            // Unity would leave the clone of an inactive original inactive.
            copy.SetActive(true);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.parent = parent;
            return copy;
        }

        /// <summary>A GameObject leaves the scene with its components; a component leaves its GameObject.</summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            // Takes effect at once, whereas Unity waits for the end of the frame; objects parented
            // here are not destroyed along with it.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                Engine.objects.Remove(go);
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);
    }

    public enum PrimitiveType
    {
        Sphere
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public int layer;
        public bool activeSelf { get; private set; } = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>Activating wakes every component not yet awoken.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
            {
                foreach (Component c in components.ToArray())
                {
                    Engine.Wake(c);
                }
            }
        }

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        Component AddComponent(System.Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }
            Component c = (Component)System.Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeSelf)
            {
                Engine.Wake(c);
            }
            return c;
        }

        Component GetComponent(System.Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponent<T>() where T : class => GetComponent(typeof(T)) as T;

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshFilter>();
            primitive.AddComponent<MeshRenderer>();
            primitive.AddComponent<SphereCollider>();
            return primitive;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    /// <summary>Position in world space; parent is a plain reference with no hierarchy maths.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Transform parent;
    }

    /// <summary>Awake, Start and Update are found by name, whatever their access.</summary>
    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : System.Attribute
    {
        internal System.Type type;

        public RequireComponent(System.Type type)
        {
            this.type = type;
        }
    }

    public class RangeAttribute : System.Attribute
    {
        /// <summary>
        /// The limits are ignored; in Unity they only shape the Inspector field and never clamp the
        /// value.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
