/*
 * Builds one mesh from every shape of an SVG layer, with each vertex colored in the given color.
 * UVs are scaled by the longer side of the first shape's bounds, and the material's texture offset
 * is placed at the touch point. The material's _FillValue is then tweened: forward to 2 over 0.45
 * seconds, or, with the reverse material, to 0 over 0.25 seconds. When the tween completes,
 * ReturnToPool clears the mesh data and hands the object back to its pool, or destroys it when it
 * has no pool.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RadialFilling : MonoBehaviour
{
    public Material radialMat;
    public Material radialMatReverse;

    public ObjectPool Pool { get; set; }

    private Mesh mesh;
    
    /// <summary>
    /// These lists are emptied only in ReturnToPool, so each instance must go back to the pool
    /// before CreateRadialFill is called on it again.
    /// </summary>
    private List<Vector3> vertices = new List<Vector3>();
    private List<int> triangles = new List<int>();
    private List<Vector2> uvs = new List<Vector2>();
    private List<Color> colors = new List<Color>();

    private void Awake()
    {
        GetComponent<MeshFilter>().mesh = mesh = new Mesh();
    }

    private void OnDisable()
    {
    }

    public void CreateRadialFill(SVGImporter.SVGLayer layer, Vector2 touchPosition, Color prevColor, bool isReverse=false)
    {
        Stopwatch sw = new Stopwatch();

        sw.Start();

        int count = layer.shapes.Length;

        // Orders the first shape's sides as (shorter, longer). Only the longer side is used below,
        // so bounds of 200 by 100 scale every UV by 1/200.
        Vector2 boundsBoth = layer.shapes[0].bounds.width > layer.shapes[0].bounds.height ? new Vector2(layer.shapes[0].bounds.height, layer.shapes[0].bounds.width) : new Vector2(layer.shapes[0].bounds.width, layer.shapes[0].bounds.height);

        float toValue = 2;
        float duration = 0.45f;

        if (isReverse)
        {
            GetComponent<MeshRenderer>().material = radialMatReverse;
            toValue = 0;
            duration -= 0.2f;
        }
        else
        {
            GetComponent<MeshRenderer>().material = radialMat;
        }

        // Reading .material gives this renderer its own material copy, which ReturnToPool later
        // destroys. The offset is the touch point's distance from the first shape's corner,
        // divided by the longer side.
        GetComponent<MeshRenderer>().material.mainTextureOffset = new Vector2((touchPosition.x - layer.shapes[0].bounds.xMin) / boundsBoth.y, (touchPosition.y - layer.shapes[0].bounds.yMin) / boundsBoth.y);

        for (int shapeIdx = 0; shapeIdx < count; ++shapeIdx)
        {
            Vector2 pos = new Vector2(layer.shapes[shapeIdx].bounds.xMin, layer.shapes[shapeIdx].bounds.yMin);

            // Each shape's triangle indices are local to that shape, so they are shifted by the
            // number of vertices already added.
            int vertexOffset = vertices.Count;

            for (int i = 0; i < layer.shapes[shapeIdx].vertices.Length; ++i)
            {
                vertices.Add(layer.shapes[shapeIdx].vertices[i]);

               // A vertex 100 units right of its shape's xMin, with a longer side of 200, gets u =
               // 0.5.
               uvs.Add(new Vector2((vertices[vertexOffset + i].x - pos.x) / boundsBoth.y, (vertices[vertexOffset + i].y - pos.y) / boundsBoth.y));

                colors.Add(prevColor);
            }

            for (int i = 0; i < layer.shapes[shapeIdx].triangles.Length; ++i)
            {
                triangles.Add(vertexOffset + layer.shapes[shapeIdx].triangles[i]);
            }
        }

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.colors = colors.ToArray();
        mesh.uv = uvs.ToArray();

        mesh.RecalculateBounds();

        sw.Stop();

        // ReturnToPool runs only when the tween completes; a killed tween leaves the object
        // active.
        GetComponent<MeshRenderer>().material.DOFloat(toValue, "_FillValue", duration).SetEase(Ease.InOutSine).OnComplete(ReturnToPool);
    }

    public void ReturnToPool()
    {
        Destroy(GetComponent<MeshRenderer>().material);
        if (Pool)
        {
            vertices.Clear();
            triangles.Clear();
            uvs.Clear();
            colors.Clear();

            mesh.Clear();

            Pool.AddObject(this);
        }
        else
        {
            Destroy(mesh);
            Destroy(gameObject);
        }
    }
}
