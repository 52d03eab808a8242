// Stand-in for the Unity engine: the transform hierarchy (position and scale, no rotation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform m_parent;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Rotation is not modelled, so a parent's rotation never affects the world position
            // here as it does in Unity.
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
        }

        // Keeps the world position, as Unity does.
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 world = position;
                bool was = gameObject.activeInHierarchy;
                Detach();
                if (value != null)
                {
                    value.Adopt(this);
                }
                position = world;
                if (was != gameObject.activeInHierarchy)
                {
                    if (was) gameObject.DeactivateTree(); else gameObject.ActivateTree();
                }
            }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 d = point - position;
            return new Vector3(d.x / scale.x, d.y / scale.y, d.z / scale.z);
        }

        internal void Adopt(Transform child)
        {
            child.m_parent = this;
            children.Add(child);
        }

        internal void Detach()
        {
            if (m_parent != null)
            {
                m_parent.children.Remove(this);
                m_parent = null;
            }
        }
    }
}
