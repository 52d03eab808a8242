// Stand-in for 2D Toolkit: sprite collections and their definitions. Without the art, a
// collection is made from sprite names, each a blank unit quad.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public tk2dSpriteCollectionData inst
    {
        // This is always the collection itself here, while 2D Toolkit can return a
        // platform-specific collection instead.
        get { return this; }
    }

    public int Count
    {
        get { return spriteDefinitions.Length; }
    }

    public int GetSpriteIdByName(string name)
    {
        return Array.FindIndex(spriteDefinitions, d => d.name == name);
    }

    public static tk2dSpriteCollectionData Create(params string[] spriteNames)
    {
        Material material = new Material();
        return Create(Array.ConvertAll(spriteNames, n => tk2dSpriteDefinition.Quad(n, new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(0f, 0f), new Vector2(1f, 1f), material)));
    }

    internal static tk2dSpriteCollectionData Create(tk2dSpriteDefinition[] sprites)
    {
        tk2dSpriteCollectionData data = CreateInstance<tk2dSpriteCollectionData>();
        data.spriteDefinitions = sprites;
        return data;
    }
}

public class tk2dSpriteDefinition
{
    public string name;
    public Vector3[] positions;
    public Vector3[] normals;
    public Vector4[] tangents;
    public Vector2[] uvs;
    public int[] indices;
    public Material materialInst;
    public Vector3[] untrimmedBoundsData;
    public Vector2 texelSize;

    // Vertices in 2D Toolkit's order: bottom left, bottom right, top left, top right.
    internal static tk2dSpriteDefinition Quad(string name, Vector2 min, Vector2 max, Vector2 uvMin, Vector2 uvMax, Material material)
    {
        return new tk2dSpriteDefinition
        {
            name = name,
            positions = new Vector3[] { new Vector3(min.x, min.y), new Vector3(max.x, min.y), new Vector3(min.x, max.y), new Vector3(max.x, max.y) },
            normals = new Vector3[0],
            tangents = new Vector4[0],
            uvs = new Vector2[] { uvMin, new Vector2(uvMax.x, uvMin.y), new Vector2(uvMin.x, uvMax.y), uvMax },
            indices = new int[] { 0, 3, 1, 2, 3, 0 },
            materialInst = material,
            untrimmedBoundsData = new Vector3[] { (min + max) * 0.5f, max - min },
            texelSize = new Vector2(1f, 1f)
        };
    }
}

public class tk2dSpriteCollectionSize
{
}
