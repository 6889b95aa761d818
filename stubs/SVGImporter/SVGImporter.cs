// Stand-in for the SVG importer package (SVGImporter); the importer itself is not rebuilt. An
// SVGAsset is read from JSON (world units, 1 unit = 100 image pixels, centred on 0) and already
// triangulated; SVGRenderer hands the layers through the modifiers into the MeshFilter's mesh.
// SVGImporter.ClipperLib holds only the types that the ClipperLib files in src/ use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SVGImporter
{
	public class SVGAsset : UnityEngine.Object
	{
		public SVGLayer[] layers;
		public Rect canvasRectangle;
	}

	[Serializable]
	public class SVGLayer
	{
		public string name;
		public SVGShape[] shapes;
	}

	[Serializable]
	public class SVGFill
	{
		public Color color = Color.white;
	}

	[Serializable]
	public class SVGShape
	{
		public Vector2[] vertices;
		public int[] triangles;
		public float depth;
		public SVGFill fill = new SVGFill();

		public int vertexCount { get { return vertices.Length; } }
		public Rect bounds
		{
			get
			{
				float x0 = vertices.Min(v => v.x), y0 = vertices.Min(v => v.y);
				return new Rect(x0, y0, vertices.Max(v => v.x) - x0, vertices.Max(v => v.y) - y0);
			}
		}
	}

	public abstract class SVGModifier : MonoBehaviour
	{
		public bool useSelection;
		public List<int> layerSelection = new List<int>();
		protected internal abstract void PrepareForRendering(SVGLayer[] layers, SVGAsset svgAsset, bool force);
	}

	public class SVGRenderer : MonoBehaviour
	{
		public SVGAsset vectorGraphics;
		/// <summary>The fill of each layer as last rendered.</summary>
		public Color[] regionColors = new Color[0];

		public void UpdateRenderer()
		{
			if (vectorGraphics == null) return;
			var layers = vectorGraphics.layers.Select(l => new SVGLayer
			{
				name = l.name,
				shapes = l.shapes.Select(s => new SVGShape { vertices = s.vertices, triangles = s.triangles, depth = s.depth, fill = new SVGFill { color = s.fill.color } }).ToArray()
			}).ToArray();
			foreach (var modifier in GetComponents<SVGModifier>())
				if (modifier.enabled) modifier.PrepareForRendering(layers, vectorGraphics, true);
			regionColors = layers.Select(l => l.shapes[0].fill.color).ToArray();
			var filter = GetComponent<MeshFilter>();
			if (filter == null) return;
			var vertices = new List<Vector3>(); var triangles = new List<int>(); var colors = new List<Color>();
			foreach (var shape in layers.SelectMany(l => l.shapes))
			{
				triangles.AddRange(shape.triangles.Select(t => t + vertices.Count));
				vertices.AddRange(shape.vertices.Select(v => (Vector3)v));
				colors.AddRange(shape.vertices.Select(v => shape.fill.color));
			}
			if (filter.mesh == null) filter.mesh = new Mesh();
			filter.mesh.vertices = vertices.ToArray();
			filter.mesh.triangles = triangles.ToArray();
			filter.mesh.colors = colors.ToArray();
		}
	}
}

namespace SVGImporter.ClipperLib
{
	public struct IntPoint { public long X, Y; }
	public class TEdge { }
	public class PolyNode
	{
		protected internal List<PolyNode> m_Childs = new List<PolyNode>();
	}
}
