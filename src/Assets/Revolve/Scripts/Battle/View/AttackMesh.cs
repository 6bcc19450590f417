/*
 * Builds a strip mesh of count segments running along local y from +0.5 down to -0.5. Its vertex
 * alpha fades in over the first fade_count rows and fades out over the last ones. Every frame it
 * bends the strip into an arc along z and scrolls the texture along its length. Start makes a
 * per-instance copy of the serialized material, so the tiling and offset changes in Update stay
 * off the shared asset. Update relies on the mesh and material copy that Start creates, and
 * OnDestroy resets and destroys that copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Assets.Revolve.Scripts.Battle.View
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class AttackMesh : MonoBehaviour
    {
        [SerializeField]
        private int count = 10;                   // 分割数
        [SerializeField]
        private int fade_count = 3;

        [SerializeField]
        private Material _mat;
        private Mesh _mesh;
        private float materialOffset;
        private Material sceneInstMaterial;
        void Start()
        {
            sceneInstMaterial = new Material(_mat);
            _mesh = new Mesh();

            // There are count+1 rows of two vertices each, in right (x 0.5) then left (x -0.5)
            // order, so row r uses indexes 2r and 2r+1.
            var verticles = new Vector3[count * 2 + 2];
            var index = 0;
            for (var i = 0; i <= count; i++)
            {
                var work = (float)i / count;
                // Sin over 90°..270° takes h from 0.5 to -0.5 with cosine spacing, so rows crowd
                // toward the ends. With count 10, i=5 gives sin(180°)=0, so h=0.
                var h = Mathf.Sin(((180 * work + 90) * Mathf.Deg2Rad)) / 2f;
                verticles[index++] = new Vector3(0.5f, h, 0);
                verticles[index++] = new Vector3(-0.5f, h, 0);
            }

            var triangles = new List<int>();
            for (var i = 0; i < count; i++)
            {
                // Segment i joins row i (indexes 2i, 2i+1) to row i+1 (2i+2, 2i+3) with two
                // triangles. With count 10 that makes 60 indexes.
                var work = 2 * i;
                triangles.Add(0 + work);
                triangles.Add(2 + work);
                triangles.Add(3 + work);

                triangles.Add(0 + work);
                triangles.Add(3 + work);
                triangles.Add(1 + work);
            }

            _mesh.vertices = verticles;
            _mesh.triangles = triangles.ToArray();

            var uvs = new Vector2[count * 2 + 2];
            index = 0;
            for (var j = 0; j <= count; j++)
            {
                var work = (float)j / count;
                var h = Mathf.Sin(((180 * work + 90) * Mathf.Deg2Rad)) / 2f;
                // u is 0 on the right edge and 1 on the left, and v reuses h, so v runs from 0.5
                // to -0.5. The Vector3 converts implicitly to Vector2 and loses its zero z.
                uvs[index++] = new Vector3(0f, h, 0);
                uvs[index++] = new Vector3(1f, h, 0);
            }
            _mesh.uv = uvs;
            //色付け

            if (fade_count >= count / 2) { fade_count = count / 2; }
            // fade_count has already been capped at count/2 so the two ramps cannot overlap. With
            // the defaults (10, 3), rows 0–3 get alpha 0, 1/3, 2/3, 1. Rows 8, 9 and 10 get
            // 1+(7-k)/3, which is 2/3, 1/3 and 0. Rows in between are opaque white.
            var colors = new Color[count * 2 + 2];
            index = 0;
            for (var k = 0; k <= count; k++)
            {
                if (k <= fade_count)
                {
                    var workalpha = (float)k / fade_count;
                    var col = new Color(1, 1, 1, workalpha);
                    colors[index++] = col;
                    colors[index++] = col;
                }
                else if(k > count - fade_count)
                {
                    var workalpha = 1 + ((float)(count - fade_count - k) / fade_count);
                    var col = new Color(1, 1, 1, workalpha);
                    colors[index++] = col;
                    colors[index++] = col;
                }
                else
                {
                    colors[index++] = Color.white;
                    colors[index++] = Color.white;
                }
            }
            _mesh.colors = colors;

            var meshFilter = GetComponent<MeshFilter>();
            meshFilter.sharedMesh = _mesh;
            //各々のメッシュに同じマテリアルを適用
            var meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.material = sceneInstMaterial;
        }

        void Update()
        {
            var verticles = _mesh.vertices;
            // workH is 360° divided by the number of segments, for example 36° when count is 10.
            // Within this method, the local count is an angle, not the serialized field.
            var workH = 360f / ((verticles.Length - 2) / 2f);
            var count = 0f;
            for (var i = 0; i < verticles.Length; i++)
            {
                // The angle advances only after each odd (left) vertex, so both vertices of a row
                // share z = cos(angle) - 1. This gives 0 at both end rows and -2 at the middle
                // row, a single bend along z.
                verticles[i].z = Mathf.Cos(count * Mathf.Deg2Rad) - 1f;

                if (i % 2 == 1) { count += workH; }
            }
            _mesh.vertices = verticles;
            _mesh.RecalculateBounds();
            // The offset wraps back into [0, 1), so the texture scrolls one full repeat per
            // second.
            materialOffset += Time.deltaTime;
            if (materialOffset >= 1f) { materialOffset -= 1f; }
            
            var scale = sceneInstMaterial.mainTextureScale;
            scale.x = 1f;
            // The vertical tiling follows the transform's y scale, which AttackCursor sets to the
            // cursor length. This keeps the texture density the same however far the strip is
            // stretched.
            scale.y = transform.localScale.y;
            sceneInstMaterial.mainTextureScale = scale;

            var offset = sceneInstMaterial.mainTextureOffset;
            offset.x = 0f;
            offset.y = materialOffset;
            sceneInstMaterial.mainTextureOffset = offset;
        } 
        void OnDestroy()
        {
            if (sceneInstMaterial != null)
            {
                // The copy's tiling and offset are reset before it is destroyed and the reference
                // is cleared, so a second call does nothing.
                sceneInstMaterial.mainTextureScale = new Vector2(1f, 1f);
                sceneInstMaterial.mainTextureOffset = new Vector2(0f, 0f);
                Destroy(sceneInstMaterial);
                sceneInstMaterial = null;
            }
        }
    }
}
