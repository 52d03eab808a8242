// Stand-in for the Unity engine: game objects, their components and the life cycle messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        private bool m_active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            All.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_active; } }

        public bool activeInHierarchy
        {
            get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_active = value;
            if (was != activeInHierarchy)
            {
                if (value) ActivateTree(); else DeactivateTree();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (activeInHierarchy)
            {
                component.Activate();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(result, includeInactive);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        private void Collect<T>(List<T> result, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                result.AddRange(components.OfType<T>());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(result, includeInactive);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        // Awake and OnEnable for the components of every object that has just become active.
        internal void ActivateTree()
        {
            foreach (Component c in components.ToArray())
            {
                if (c && m_active) c.Activate();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.m_active) child.gameObject.ActivateTree();
            }
        }

        internal void DeactivateTree()
        {
            foreach (Component c in components.ToArray())
            {
                c.Deactivate();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.m_active) child.gameObject.DeactivateTree();
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (activeInHierarchy)
            {
                c.Deactivate();
            }
            c.Destroyed();
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyTree()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in components.ToArray())
            {
                RemoveComponent(c);
            }
            destroyed = true;
            All.Remove(this);
            transform.Detach();
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(name) { m_active = m_active };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.localScale = transform.localScale;
            if (parent == null)
            {
                clone.transform.localPosition = transform.position;
            }
            else
            {
                parent.Adopt(clone.transform);
                clone.transform.localPosition = transform.localPosition;
            }
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneTree(clone.transform, map);
            }
            return clone;
        }
    }
}
