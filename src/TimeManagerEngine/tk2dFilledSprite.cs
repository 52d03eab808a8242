/*
 * A tk2d sprite component that shows only part of its sprite, cut down to the fraction fillValue
 * along fillDirection. It owns a dynamic mesh that Build and UpdateGeometryImpl rebuild from the
 * current sprite definition, while UpdateVerticesImpl and UpdateColorsImpl refresh parts of it.
 * For four-vertex sprites, SetPositions pulls one edge of the quad toward the opposite edge and
 * FixUVs does the same to the UVs, so the image is cropped rather than squashed. getIndices picks
 * which vertices move, based on fillDirection and isFillInverted. Sprites with any other vertex
 * count are drawn whole.
 */
namespace TimeManagerEngine
{
    using System.Linq;
    using UnityEngine;

    [AddComponentMenu("2D Toolkit/Sprite/tk2dFilledSprite")]
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    [ExecuteInEditMode]
    /// <summary>
    /// Renders a 2D sprite
    /// </summary>
    public class tk2dFilledSprite : tk2dBaseSprite
    {
        /// <summary>
        /// Created in Awake, or by Build when missing, and destroyed in OnDestroy; DontSave keeps
        /// it out of the saved scene.
        /// </summary>
        private Mesh mesh;
        /// <summary>
        /// These cached arrays are sized from the sprite definition, and SetPositions and SetColors
        /// fill them in place before they are assigned to the mesh.
        /// </summary>
        private Vector3[] meshVertices;
        private Vector3[] meshNormals;
        private Vector4[] meshTangents;
        private Color32[] meshColors;

        /// <summary>
        /// Horizontal pairs vertex 0 with 1 and vertex 2 with 3, while Vertical pairs 0 with 2 and
        /// 1 with 3. The second vertex of each pair is the one that moves.
        /// </summary>
        public FillDirection fillDirection;
        /// <summary>
        /// Swaps the two vertices of each pair, so the other edge moves and the fill shrinks from
        /// the opposite side.
        /// </summary>
        public bool isFillInverted;

        /// <summary>
        /// Read only while vertices and UVs are rebuilt, so a change shows after the next rebuild.
        /// A value of 1 leaves the quad whole and 0 collapses it onto the fixed edge. Values
        /// outside 0 to 1 are not clamped: they push the moving edge past the fixed one or beyond
        /// the sprite.
        /// </summary>
        public float fillValue = 1.0f;

        /// <summary>
        /// Awake handler
        /// </summary>
        void Awake()
        {
            base.Awake();

            mesh = new Mesh();
            mesh.MarkDynamic();
            mesh.hideFlags = HideFlags.DontSave;
            GetComponent<MeshFilter>().mesh = mesh;

            // This will not be set when instantiating in code
            if (Collection)
            {
                // reset spriteId if outside bounds
                if (_spriteId < 0 || _spriteId >= Collection.Count)
                {
                    _spriteId = 0;
                }
                Build();
            }
        }

        /// <summary>
        /// OnDestroy handler
        /// </summary>
        protected void OnDestroy()
        {
            // The mesh is marked DontSave, which Unity does not unload with the scene, so it and
            // the collider mesh are destroyed with the component.
            if (mesh)
            {
                Destroy(mesh);
            }            
            if (meshColliderMesh)
            {
                Destroy(meshColliderMesh);
            }
        }

        /// <summary>
        /// Rebuild the geometry
        /// </summary>
        public override void Build()
        {
            // Always allocates new arrays sized to the definition. Normals and tangents stay
            // zero-length when the definition has none, so none reach the mesh.
            var sprite = collectionInst.spriteDefinitions[spriteId];

            // Create mesh, the first time around
            meshVertices = new Vector3[sprite.positions.Length];
            meshColors = new Color32[sprite.positions.Length];
            meshNormals = new Vector3[0];
            meshTangents = new Vector4[0];
            
            if (sprite.normals != null && sprite.normals.Length > 0)
            {
                meshNormals = new Vector3[sprite.normals.Length];
            }
            if (sprite.tangents != null && sprite.tangents.Length > 0)
            {
                meshTangents = new Vector4[sprite.tangents.Length];
            }

            SetPositions(meshVertices, meshNormals, meshTangents);
            SetColors(meshColors);

            // Build can run before Awake has made the mesh; in that case it creates one the same
            // way.
            if (mesh == null)
            {
                mesh = new Mesh();
                mesh.MarkDynamic();
                mesh.hideFlags = HideFlags.DontSave;
                GetComponent<MeshFilter>().mesh = mesh;
            }
            
            // Clearing first keeps the old triangle indices from referring to vertices that no
            // longer exist when the vertex count changes.
            mesh.Clear();

            mesh.vertices = meshVertices;
            mesh.normals = meshNormals;
            mesh.tangents = meshTangents;
            mesh.colors32 = meshColors;
            // UVs are set from the definition and then cropped by FixUVs. FixUVs checks
            // mesh.vertexCount, so the vertices must already be assigned.
            mesh.uv = sprite.uvs;
            FixUVs();
            // Triangles come after the vertices because Unity rejects indices beyond the current
            // vertex count.
            mesh.triangles = sprite.indices;
            
            mesh.bounds = AdjustedMeshBounds( GetBounds(),  renderLayer );

            UpdateMaterial();
            CreateCollider();
        }

        public static tk2dFilledSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId)
        {
            return AddComponent<tk2dFilledSprite>(go, spriteCollection, spriteId);
        }

        public static tk2dFilledSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, string spriteName)
        {
            return AddComponent<tk2dFilledSprite>(go, spriteCollection, spriteName);
        }

        // Create a sprite from a texture
        // Container needs to be created with enough information for a single tile quad
        // Dimensions are specified in world units
        public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
        {
            return CreateFromTexture<tk2dFilledSprite>(texture, size, region, anchor);
        }

        protected override void UpdateGeometry() { UpdateGeometryImpl(); }
        protected override void UpdateColors() { UpdateColorsImpl(); }
        protected override void UpdateVertices() { UpdateVerticesImpl(); }
        /// <summary>
        /// Skips when Build has not run yet, since there is then no mesh or colour array to refill.
        /// </summary>
        protected void UpdateColorsImpl()
        {
            if (mesh == null)
            {
                return;
            }

            if (meshColors == null || meshColors.Length == 0)
            {
                return;
            }

            SetColors(meshColors);
            mesh.colors32 = meshColors;
        }

        /// <summary>
        /// Refreshes positions, normals, tangents and UVs without touching colours or triangles.
        /// meshVertices keeps its length here, so a change in vertex count needs UpdateGeometryImpl
        /// or Build.
        /// </summary>
        protected void UpdateVerticesImpl()
        {
            var sprite = collectionInst.spriteDefinitions[spriteId];

            if (mesh == null)
            {
                return;
            }

            if (meshVertices == null || meshVertices.Length == 0)
            {
                return;
            }

            if (sprite.normals.Length != meshNormals.Length)
            {
                if (sprite.normals != null && sprite.normals.Length > 0)
                    meshNormals = new Vector3[sprite.normals.Length];
                else
                    meshNormals = new Vector3[0];
            }
            if (sprite.tangents.Length != meshTangents.Length)
            {
                if (sprite.tangents != null && sprite.tangents.Length > 0)
                    meshTangents = new Vector4[sprite.tangents.Length];
                else
                    meshTangents = new Vector4[0];
            }

            SetPositions(meshVertices, meshNormals, meshTangents);

            mesh.vertices = meshVertices;
            mesh.normals = meshNormals;
            mesh.tangents = meshTangents;
            // Resetting the UVs lets FixUVs crop them again for the current fillValue.
            mesh.uv = sprite.uvs;
            FixUVs();

            mesh.bounds = AdjustedMeshBounds( GetBounds(),  renderLayer );
        }

        /// <summary>
        /// Reuses the cached arrays while their lengths still match the definition and allocates
        /// new ones only when a count changes. For example, moving from a 4-vertex to a 6-vertex
        /// sprite reallocates positions and colours.
        /// </summary>
        protected void UpdateGeometryImpl()
        {
            if (mesh == null)
                return;

            var sprite = collectionInst.spriteDefinitions[spriteId];
            
            if (meshVertices == null || meshVertices.Length != sprite.positions.Length)
            {
                meshVertices = new Vector3[sprite.positions.Length];
                meshColors = new Color32[sprite.positions.Length];
            }
            
            if ((meshNormals == null) || (sprite.normals != null && meshNormals.Length != sprite.normals.Length))
            {
                 meshNormals = new Vector3[sprite.normals.Length];
            }
            else if (sprite.normals == null)
            {
                meshNormals = new Vector3[0];
            }

            if ((meshTangents == null) || (sprite.tangents != null && meshTangents.Length != sprite.tangents.Length))
            {
                 meshTangents = new Vector4[sprite.tangents.Length];
            }
            else if (sprite.tangents == null)
            {
                meshTangents = new Vector4[0];
            }

            SetPositions(meshVertices, meshNormals, meshTangents);
            SetColors(meshColors);

            // Cleared before reassigning for the same reason as in Build; triangles are set last,
            // after the new vertices.
            mesh.Clear();

            mesh.vertices = meshVertices;
            mesh.normals = meshNormals;
            mesh.tangents = meshTangents;
            mesh.colors32 = meshColors;
            mesh.uv = sprite.uvs;
            FixUVs();
            mesh.bounds = tk2dBaseSprite.AdjustedMeshBounds( GetBounds(),  renderLayer );

            mesh.triangles = sprite.indices;
        }

        /// <summary>
        /// Assigns the definition's material only when the renderer does not already share it, so
        /// an unchanged sprite sets nothing.
        /// </summary>
        protected override void UpdateMaterial()
        {
            Renderer rend = GetComponent<Renderer>();
            if (rend.sharedMaterial != collectionInst.spriteDefinitions[spriteId].materialInst)
                rend.material = collectionInst.spriteDefinitions[spriteId].materialInst;
        }

        protected override int GetCurrentVertexCount()
        {
            // Because we create a new array and cache the result in UpdateVertices,
            // meshVertices is updated immediately, unlike other tk2dBaseSprite derivatives
            if (meshVertices == null)
                return 0;
            return meshVertices.Length;
        }

        public override void ForceBuild()
        {
            base.ForceBuild();
            // Points the MeshFilter back at this component's mesh after the base rebuild.
            GetComponent<MeshFilter>().mesh = mesh;
        }

        /// <summary>
        /// Resizes the sprite by moving its lower corner by dMin and its upper corner by dMax, in
        /// local units, and expresses the result as a new scale and position. Example: an untrimmed
        /// width of 100 at scale 1, with dMax.x = 50 and dMin.x = 0, gives a new width of 150, a
        /// factor of 1.5 and a scale.x of 1.5.
        /// </summary>
        public override void ReshapeBounds(Vector3 dMin, Vector3 dMax)
        {
            float texelSizeX = 0.1f;
            float texelSizeY = 0.1f;
            
            var sprite = CurrentSprite;
            var scale = new Vector3(Mathf.Abs(_scale.x), Mathf.Abs(_scale.y), Mathf.Abs(_scale.z));
            var boundsCenter = Vector3.Scale(sprite.untrimmedBoundsData[0], _scale) - 0.5f * Vector3.Scale(sprite.untrimmedBoundsData[1], scale);
            var oldBoundsSize = Vector3.Scale(sprite.untrimmedBoundsData[1], scale);
            var newBoundsSize = oldBoundsSize + dMax - dMin;
            newBoundsSize.x /= sprite.untrimmedBoundsData[1].x;
            newBoundsSize.y /= sprite.untrimmedBoundsData[1].y;
            // A shrink that would leave the width under a tenth of a texel is refused on that
            // axis: dMin is dropped and the factor comes out as 1, so the size stays as it was.
            if (sprite.untrimmedBoundsData[1].x * newBoundsSize.x < sprite.texelSize.x * texelSizeX && newBoundsSize.x < scale.x)
            {
                dMin.x = 0;
                newBoundsSize.x = scale.x;
            }
            if (sprite.untrimmedBoundsData[1].y * newBoundsSize.y < sprite.texelSize.y * texelSizeY && newBoundsSize.y < scale.y)
            {
                dMin.y = 0;
                newBoundsSize.y = scale.y;
            }
            
            // A scale of about zero gives a factor of 0 instead of dividing by it.
            var scaleFactor = new Vector2(Mathf.Approximately(scale.x, 0.0f) ? 0 : newBoundsSize.x / scale.x, Mathf.Approximately(scale.y, 0.0f) ? 0 : newBoundsSize.y / scale.y);

            var newBoundsCenter = new Vector3(boundsCenter.x * scaleFactor.x, boundsCenter.y * scaleFactor.y);
            // boundsCenter is the centre minus half the size, that is, the lower corner. This
            // offset makes the rescaled lower corner land exactly dMin from the old one, and
            // TransformPoint then turns the local offset into a world position.
            var newTransformPosition = dMin + boundsCenter - newBoundsCenter;
            newTransformPosition.z = 0.0f;

            transform.position = transform.TransformPoint(newTransformPosition);
            this.scale = new Vector3(_scale.x * scaleFactor.x, _scale.y * scaleFactor.y, _scale.z);
        }
        
        #region TK2D_TOOLS
        /// <summary>
        /// Crops the UVs the same way SetPositions crops the vertices, so the texture is cut rather
        /// than squeezed. For example, Horizontal with fillValue 0.5 moves uv[1] halfway to uv[0]
        /// and uv[3] halfway to uv[2]. Applies to quads only.
        /// </summary>
        protected void FixUVs()
        {
            if (mesh.vertexCount != 4) return;

            // Starting from the definition's UVs each time keeps repeated calls from compounding
            // the crop.
            mesh.uv = collectionInst.spriteDefinitions[spriteId].uvs;

            // mesh.uv returns a copy, so edits go into a separate array that is assigned back at
            // the end.
            Vector2[] uvs = new Vector2[mesh.uv.Length];

            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i] = mesh.uv[i];
            }

            int[] indices = getIndices();

            uvs[indices[1]] -= (mesh.uv[indices[1]] - mesh.uv[indices[0]]) * (1.0f - fillValue);
            uvs[indices[3]] -= (mesh.uv[indices[3]] - mesh.uv[indices[2]]) * (1.0f - fillValue);

            mesh.uv = uvs;
        }

        private void swap(ref int a, ref int b)
        {
            int t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Returns {fixed, moving, fixed, moving} for the two edge pairs; for example, Horizontal
        /// inverted yields 1, 0, 3, 2.
        /// </summary>
        private int[] getIndices()
        {
            int[] array = new int[4];
            if (fillDirection == FillDirection.Horizontal)
            {
                array[0] = 0; array[1] = 1;
                array[2] = 2; array[3] = 3;
            }
            else if (fillDirection == FillDirection.Vertical)
            {
                array[0] = 0; array[1] = 2;
                array[2] = 1; array[3] = 3;
            }

            if (isFillInverted)
            {
                swap(ref array[0], ref array[1]);
                swap(ref array[2], ref array[3]);
            }
            return array;
        }

        /// <summary>
        /// Copies the definition's positions scaled by _scale, then for quads moves each pair's
        /// second vertex toward the first. With fillValue 0.25 and a pair at x = 0 and x = 100, the
        /// moving vertex ends at 100 - 100 * 0.75 = 25.
        /// </summary>
        protected override void SetPositions(Vector3[] positions, Vector3[] normals, Vector4[] tangents)
        {
            var sprite = collectionInst.spriteDefinitions[spriteId];

            int numVertices = GetNumVertices();
            for (int i = 0; i < numVertices; ++i)
            {
                positions[i].x = sprite.positions[i].x * _scale.x;
                positions[i].y = sprite.positions[i].y * _scale.y;
                positions[i].z = sprite.positions[i].z * _scale.z;
            }

            if (numVertices == 4)
            {
                int[] indices = getIndices();
                positions[indices[1]] -= (positions[indices[1]] - positions[indices[0]]) * (1.0f - fillValue);
                positions[indices[3]] -= (positions[indices[3]] - positions[indices[2]]) * (1.0f - fillValue);
            }

            // normals?
            int normalCount = sprite.normals.Length;
            // Normals and tangents are copied only when the target array already has the
            // definition's length; otherwise they are left as they are.
            if (normals.Length == normalCount)
            {
                for (int i = 0; i < normalCount; ++i)
                    normals[i] = sprite.normals[i];
            }

            int tangentCount = sprite.tangents.Length;
            // tangents?
            if (tangents.Length == tangentCount)
            {
                for (int i = 0; i < tangentCount; ++i)
                    tangents[i] = sprite.tangents[i];
            }
        }

        /// <summary>
        /// Editor helper that adds a sphere, named by its index, at every mesh vertex, which shows
        /// which corner each index in getIndices refers to. Each run adds more spheres.
        /// </summary>
        [ContextMenu("TEMP")]
        public void temp() {
            for(int i = 0 ; i < mesh.vertices.Length; ++i)
            {
                Vector3 vec = mesh.vertices[i];
                GameObject pr = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                pr.transform.parent = transform;
                pr.transform.localPosition = vec;
                pr.transform.localScale = Vector3.one * 20.0f;
                pr.name = i.ToString();
            }
        }

        public enum FillDirection : int
        {
            Horizontal = 0,
            Vertical = 1
        }
        #endregion
    }
}
