// Stand-in for the Unity engine API, written from this project's calls (not from Unity's sources):
// the object tree of GameObjects, their components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static Object Instantiate(Object original)
        {
            return EngineHost.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// The object goes at the end of the frame that is t seconds on.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            EngineHost.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Equality is by reference only, so a destroyed object does not equal null through
            // Equals, unlike Unity, whose Equals treats it as null just as == does.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the bare name, where Unity adds the type in parentheses after it.
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>
        /// True for objects of the loaded scene; false for prefabs and placeholders (assets).
        /// </summary>
        internal bool inScene;
        readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform as its transform, while Unity gives a
            // plain GameObject a Transform and only UI objects a RectTransform.
            rectTransform = new RectTransform();
            rectTransform.owner = this;
            components.Add(rectTransform);
            EngineHost.AddRoot(this);
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (rectTransform.parentTransform == null || rectTransform.parentTransform.owner.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity also calls OnEnable or OnDisable on the scripts whose
            // state in the hierarchy changes.
            active = value;
        }

        /// <summary>
        /// The first component of type T. The engine's own component types stand for scene content
        /// that is not written here, so a missing one is added; a project script never is.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            Type type = typeof(T);
            if (type.Assembly == typeof(Component).Assembly && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return (T)(object)AddComponent(type);
            }
            return default(T);
        }

        public Component[] GetComponents()
        {
            return components.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.owner = this;
            components.Add(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        /// <summary>
        /// An active object of the loaded scene with this name, at any depth; null if none.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in EngineHost.Roots())
            {
                GameObject found = FindActive(root, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static GameObject FindActive(GameObject go, string name)
        {
            if (!go.active)
            {
                return null;
            }
            // A name containing "/" is compared whole here, while Unity walks it as a path.
            if (go.name == name)
            {
                return go;
            }
            foreach (Transform child in go.rectTransform.children)
            {
                GameObject found = FindActive(child.owner, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        /// <summary>
        /// A copy holding the same field values, for Instantiate.
        /// </summary>
        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored here, while Unity adjusts the local values so that the
        /// world position stays when it is true.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                EngineHost.RemoveRoot(owner);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                EngineHost.SetInScene(owner, newParent.owner.inScene);
            }
            else
            {
                EngineHost.AddRoot(owner);
            }
        }

        /// <summary>
        /// Walks a "/" path of child names, inactive children included. The scenes and prefabs are
        /// not written here, so a child missing on the path is created in its place (active, empty).
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.owner.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    GameObject created = new GameObject(part);
                    created.transform.SetParent(current, false);
                    next = created.transform;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }
}
