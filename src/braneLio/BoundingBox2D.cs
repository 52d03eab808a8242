/*
 * Builds a bounds box at this object's position, sized by the x and y local scale of the
 * background transform, and draws it as a cyan wire cube when selected.
 */
using UnityEngine;

namespace braneLio
{
    public class BoundingBox2D : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        private Bounds m_BoundingBox;
        [SerializeField]
        private Vector2 m_Size;

        [SerializeField]
        private tk2dCamera mainCamera;
        [SerializeField]
        private Transform backgroundTransform;

        public Bounds BoundingBox
        {
            get { return m_BoundingBox; }
        }

        private void Awake()
        {
            Vector3 tSize = backgroundTransform.localScale;
            m_Size.Set(tSize.x, tSize.y);
            // The Vector2 size converts to a Vector3 with z 0, so the box has no depth.
            m_BoundingBox = new Bounds(gameObject.transform.position, m_Size);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            // This uses the serialized m_Size, which Awake overwrites at runtime.
            Gizmos.DrawWireCube(gameObject.transform.position, m_Size);
        }
    }
}
