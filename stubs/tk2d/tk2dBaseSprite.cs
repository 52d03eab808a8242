// Stand-in for 2D Toolkit: the sprite base class and its plain sprite.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] private tk2dSpriteCollectionData collection;
    protected tk2dSpriteCollectionData collectionInst;
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected Vector3 _scale = Vector3.one;
    [SerializeField] protected int _spriteId;
    [SerializeField] protected int renderLayer;
    public Mesh meshColliderMesh;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; collectionInst = value.inst; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; InitInstance(); UpdateColors(); }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; InitInstance(); UpdateVertices(); }
    }

    // A new id rebuilds the geometry when the vertex count changes, else moves the vertices.
    public int spriteId
    {
        get { return _spriteId; }
        set
        {
            if (value == _spriteId) return;
            InitInstance();
            bool sameCount = GetCurrentVertexCount() == collectionInst.spriteDefinitions[value].positions.Length;
            _spriteId = value;
            if (sameCount) UpdateVertices(); else UpdateGeometry();
            UpdateMaterial();
        }
    }

    public tk2dSpriteDefinition CurrentSprite
    {
        get { InitInstance(); return collectionInst == null ? null : collectionInst.spriteDefinitions[_spriteId]; }
    }

    public void SetSprite(int newSpriteId)
    {
        spriteId = newSpriteId;
    }

    public bool SetSprite(string spriteName)
    {
        return SetSprite(collection, spriteName);
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        int id = newCollection.GetSpriteIdByName(spriteName);
        if (id == -1)
        {
            Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
            return false;
        }
        if (newCollection != collection)
        {
            Collection = newCollection;
            _spriteId = -1;
        }
        spriteId = id;
        return true;
    }

    public static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId) where T : tk2dBaseSprite
    {
        T sprite = go.AddComponent<T>();
        sprite.Collection = spriteCollection;
        sprite._spriteId = spriteId;
        sprite.Build();
        return sprite;
    }

    public static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName) where T : tk2dBaseSprite
    {
        int id = spriteCollection.GetSpriteIdByName(spriteName);
        if (id == -1)
        {
            Debug.LogError("AddComponent - Sprite not found in collection: " + spriteName);
            return null;
        }
        return AddComponent<T>(go, spriteCollection, id);
    }

    // One sprite of the whole region, in texture pixels as world units, the anchor at the origin.
    public static GameObject CreateFromTexture<T>(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor) where T : tk2dBaseSprite
    {
        // The size argument is not used, whereas 2D Toolkit takes the sprite's scale from it.
        Material material = new Material { mainTexture = texture };
        tk2dSpriteDefinition sprite = tk2dSpriteDefinition.Quad(texture.name,
            new Vector2(-anchor.x, -anchor.y), new Vector2(region.width - anchor.x, region.height - anchor.y),
            new Vector2(region.x / texture.width, region.y / texture.height),
            new Vector2((region.x + region.width) / texture.width, (region.y + region.height) / texture.height), material);
        GameObject go = new GameObject();
        AddComponent<T>(go, tk2dSpriteCollectionData.Create(new[] { sprite }), 0);
        return go;
    }

    protected void Awake()
    {
        InitInstance();
    }

    private void InitInstance()
    {
        if (collectionInst == null && collection != null)
        {
            collectionInst = collection.inst;
        }
    }

    public abstract void Build();

    public virtual void ForceBuild()
    {
        if (collection == null) return;
        collectionInst = collection.inst;
        if (_spriteId < 0 || _spriteId >= collectionInst.Count) _spriteId = 0;
        Build();
    }

    protected int GetNumVertices()
    {
        InitInstance();
        return collectionInst.spriteDefinitions[_spriteId].positions.Length;
    }

    protected virtual void SetPositions(Vector3[] positions, Vector3[] normals, Vector4[] tangents)
    {
        tk2dSpriteDefinition sprite = collectionInst.spriteDefinitions[_spriteId];
        for (int i = 0; i < positions.Length; ++i)
        {
            positions[i] = Vector3.Scale(sprite.positions[i], _scale);
        }
        if (normals.Length == sprite.normals.Length) sprite.normals.CopyTo(normals, 0);
        if (tangents.Length == sprite.tangents.Length) sprite.tangents.CopyTo(tangents, 0);
    }

    protected void SetColors(Color32[] dest)
    {
        Color32 c = _color;
        for (int i = 0; i < GetNumVertices(); ++i)
        {
            dest[i] = c;
        }
    }

    public Bounds GetBounds()
    {
        InitInstance();
        Vector3[] b = collectionInst.spriteDefinitions[_spriteId].untrimmedBoundsData;
        Vector3 absScale = new Vector3(Mathf.Abs(_scale.x), Mathf.Abs(_scale.y), Mathf.Abs(_scale.z));
        return new Bounds(Vector3.Scale(b[0], _scale), Vector3.Scale(b[1], absScale));
    }

    // Render layers are drawn in front of each other by a small z step.
    public static Bounds AdjustedMeshBounds(Bounds bounds, int renderLayer)
    {
        bounds.center = new Vector3(bounds.center.x, bounds.center.y, -renderLayer * 0.01f);
        return bounds;
    }

    // The placeholder definitions carry no collider shape, so there is nothing to create.
    protected void CreateCollider()
    {
    }

    /// <summary>
    /// This does nothing here, whereas 2D Toolkit rescales and moves the sprite so that its bounds
    /// grow by these amounts.
    /// </summary>
    public virtual void ReshapeBounds(Vector3 dMin, Vector3 dMax)
    {
    }

    protected abstract void UpdateMaterial();
    protected abstract void UpdateColors();
    protected abstract void UpdateVertices();
    protected abstract void UpdateGeometry();
    protected abstract int GetCurrentVertexCount();
}

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class tk2dSprite : tk2dBaseSprite
{
    private Mesh mesh;
    private Vector3[] meshVertices;
    private Color32[] meshColors;

    public float alpha
    {
        get { return _color.a; }
        set { Color c = _color; c.a = value; color = c; }
    }

    new void Awake()
    {
        base.Awake();
        if (Collection)
        {
            if (_spriteId < 0 || _spriteId >= Collection.Count) _spriteId = 0;
            Build();
        }
    }

    public override void Build()
    {
        tk2dSpriteDefinition sprite = collectionInst.spriteDefinitions[_spriteId];
        if (mesh == null)
        {
            mesh = new Mesh();
            GetComponent<MeshFilter>().mesh = mesh;
        }
        meshVertices = new Vector3[sprite.positions.Length];
        meshColors = new Color32[sprite.positions.Length];
        // Empty normal and tangent arrays are passed, so no normals or tangents reach the mesh
        // even when the definition has them, unlike 2D Toolkit.
        SetPositions(meshVertices, new Vector3[0], new Vector4[0]);
        SetColors(meshColors);
        mesh.Clear();
        mesh.vertices = meshVertices;
        mesh.colors32 = meshColors;
        mesh.uv = sprite.uvs;
        mesh.triangles = sprite.indices;
        mesh.bounds = AdjustedMeshBounds(GetBounds(), renderLayer);
        UpdateMaterial();
    }

    protected override void UpdateGeometry() { Build(); }
    protected override void UpdateVertices() { if (mesh != null) Build(); }

    protected override void UpdateColors()
    {
        if (mesh == null) return;
        SetColors(meshColors);
        mesh.colors32 = meshColors;
    }

    protected override void UpdateMaterial()
    {
        GetComponent<Renderer>().material = collectionInst.spriteDefinitions[_spriteId].materialInst;
    }

    protected override int GetCurrentVertexCount()
    {
        return meshVertices == null ? 0 : meshVertices.Length;
    }
}
