// Stand-in for the Unity engine: the rendering and physics types the game calls (meshes keep
// what they are given; nothing is drawn).
namespace UnityEngine
{
    public enum HideFlags
    {
        DontSave = 52
    }

    public enum PrimitiveType
    {
        Sphere = 0
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector4[] tangents;
        public Color32[] colors32;
        public Vector2[] uv;
        public int[] triangles;
        public Bounds bounds;
        public HideFlags hideFlags;

        public Mesh()
        {
            Clear();
        }

        public int vertexCount
        {
            get { return vertices.Length; }
        }

        public void Clear()
        {
            vertices = normals = new Vector3[0];
            tangents = new Vector4[0];
            colors32 = new Color32[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void MarkDynamic()
        {
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    // As in Unity, a Renderer is a Component with its own enabled.
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public partial class GameObject
    {
        // A named object with a mesh filter and renderer; the shape itself is not modelled.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }
    }
}
