/*
 * Checks the mesh that tk2dFilledSprite builds for a fill value, a fill direction and inversion,
 * and the bounds that BoundingBox2D takes from a background's scale. FilledMesh sets up a sprite
 * on an inactive object and then activates it, which builds the mesh. AssertQuad then compares the
 * four vertices and UVs in the order bottom-left, bottom-right, top-left, top-right. Expected
 * numbers follow from a unit quad spanning -.5 to .5, with UVs from 0 to 1.
 */
using System.Reflection;
using braneLio;
using TimeManagerEngine;
using UnityEngine;
using Xunit;

public class SpriteTests
{
    public SpriteTests()
    {
        Frames.Reset();
    }

    // Built as the host builds a scene object: inactive, fields set, then activated (Awake builds the mesh).
    private static Mesh FilledMesh(float fill, tk2dFilledSprite.FillDirection direction, bool inverted)
    {
        GameObject go = new GameObject("fill");
        go.SetActive(false);
        tk2dFilledSprite sprite = go.AddComponent<tk2dFilledSprite>();
        // The collection holds "bar" and "bar_2", and the sprite ends up on "bar_2"; the test
        // below finds it at spriteId 1.
        sprite.Collection = tk2dSpriteCollectionData.Create("bar", "bar_2");
        sprite.fillValue = fill;
        sprite.fillDirection = direction;
        sprite.isFillInverted = inverted;
        go.SetActive(true);
        // The returned mesh is the same object the sprite later rebuilds: the scale test asserts
        // on it after changing scale and sprite.
        return go.GetComponent<MeshFilter>().mesh;
    }

    private static void AssertQuad(Mesh mesh, float[] xs, float[] ys, float[] us, float[] vs)
    {
        Assert.Equal(4, mesh.vertexCount);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(new Vector3(xs[i], ys[i], 0f), mesh.vertices[i]);
            // uv holds Vector2 values, so each is widened to a Vector3 with z 0 before comparing.
            Assert.Equal(new Vector3(us[i], vs[i], 0f), (Vector3)mesh.uv[i]);
        }
    }

    [Fact]
    public void FilledSprite_FullFill_DrawsWholeQuad()
    {
        Mesh mesh = FilledMesh(1f, tk2dFilledSprite.FillDirection.Horizontal, false);
        AssertQuad(mesh, new[] { -.5f, .5f, -.5f, .5f }, new[] { -.5f, -.5f, .5f, .5f }, new[] { 0f, 1f, 0f, 1f }, new[] { 0f, 0f, 1f, 1f });
        // The two triangles 0-3-1 and 2-3-0 cover the quad and share the diagonal from vertex 0 to
        // vertex 3.
        Assert.Equal(new[] { 0, 3, 1, 2, 3, 0 }, mesh.triangles);
    }

    [Fact]
    public void FilledSprite_HalfHorizontal_HalvesPositionsAndUVs()
    {
        Mesh mesh = FilledMesh(.5f, tk2dFilledSprite.FillDirection.Horizontal, false);
        // A fill of .5 pulls the right edge from x .5 to 0 and from u 1 to .5; y and v stay whole.
        AssertQuad(mesh, new[] { -.5f, 0f, -.5f, 0f }, new[] { -.5f, -.5f, .5f, .5f }, new[] { 0f, .5f, 0f, .5f }, new[] { 0f, 0f, 1f, 1f });
    }

    [Fact]
    public void FilledSprite_HalfHorizontalInverted_KeepsTheOtherHalf()
    {
        Mesh mesh = FilledMesh(.5f, tk2dFilledSprite.FillDirection.Horizontal, true);
        // Inverted, the left edge moves to x 0 and u .5 instead, so the right half is drawn.
        AssertQuad(mesh, new[] { 0f, .5f, 0f, .5f }, new[] { -.5f, -.5f, .5f, .5f }, new[] { .5f, 1f, .5f, 1f }, new[] { 0f, 0f, 1f, 1f });
    }

    [Fact]
    public void FilledSprite_HalfVertical_HalvesHeight()
    {
        Mesh mesh = FilledMesh(.5f, tk2dFilledSprite.FillDirection.Vertical, false);
        // Vertical fill cuts the top instead: y tops at 0 and v at .5, while x and u stay full.
        AssertQuad(mesh, new[] { -.5f, .5f, -.5f, .5f }, new[] { -.5f, -.5f, 0f, 0f }, new[] { 0f, 1f, 0f, 1f }, new[] { 0f, 0f, .5f, .5f });
    }

    [Fact]
    public void FilledSprite_ScaleAndSetSprite_RebuildWithTheFill()
    {
        Mesh mesh = FilledMesh(.25f, tk2dFilledSprite.FillDirection.Horizontal, false);
        tk2dFilledSprite sprite = Object.FindObjectOfType<tk2dFilledSprite>();
        // With scale 4 by 2 the full quad spans x -2..2 and y -1..1. A fill of .25 puts the right
        // edge at -2 + .25 × 4 = -1, with u .25.
        sprite.scale = new Vector3(4f, 2f, 1f);
        sprite.SetSprite("bar_2");

        Assert.Equal("bar_2", sprite.CurrentSprite.name);
        AssertQuad(mesh, new[] { -2f, -1f, -2f, -1f }, new[] { -1f, -1f, 1f, 1f }, new[] { 0f, .25f, 0f, .25f }, new[] { 0f, 0f, 1f, 1f });
        // The bounds are those of the whole scaled quad, 4 by 2, not of the filled part, which is
        // only 1 wide.
        Assert.Equal(new Vector3(4f, 2f, 0f), mesh.bounds.size);
        // An unknown name returns false and leaves the sprite on id 1.
        Assert.False(sprite.SetSprite("missing"));
        Assert.Equal(1, sprite.spriteId);
    }

    [Fact]
    public void FilledSprite_ItsAddAndCreateHelpers_MakeFilledSprites()
    {
        GameObject go = new GameObject("bar");
        // The static AddComponent returns the very component it attached to the given object.
        object added = tk2dFilledSprite.AddComponent(go, tk2dSpriteCollectionData.Create("bar"), "bar");
        Assert.Same(go.GetComponent<tk2dFilledSprite>(), added);

        GameObject created = tk2dFilledSprite.CreateFromTexture(new Texture2D(64, 16) { name = "bar" }, new tk2dSpriteCollectionSize(), new Rect(0, 0, 64, 16), new Vector2(0, 0));
        Assert.NotNull(created.GetComponent<tk2dFilledSprite>());
    }

    [Fact]
    public void BoundingBox2D_BoundsComeFromBackgroundScale()
    {
        GameObject background = new GameObject("background");
        background.transform.localScale = new Vector3(1024f, 768f, 1f);
        GameObject go = new GameObject("bounds");
        go.SetActive(false);
        go.transform.position = new Vector3(10f, 20f, 0f);
        BoundingBox2D box = go.AddComponent<BoundingBox2D>();
        // The private background field is set through reflection before the object is activated,
        // just as the sprite's fields are in FilledMesh.
        typeof(BoundingBox2D).GetField("backgroundTransform", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(box, background.transform);
        go.SetActive(true);

        // The centre is the object's position and the size is the background's scale with z 0.
        Assert.Equal(new Vector3(10f, 20f, 0f), box.BoundingBox.center);
        Assert.Equal(new Vector3(1024f, 768f, 0f), box.BoundingBox.size);
    }
}
