/*
 * Builds a textured mesh in the shape of an SVG outline and uses it as the share-screen backdrop.
 * Awake copies the shape's geometry, gives it UVs across the shape's bounds, then hides the
 * object. Each activation paints all vertices with newColor and animates the material's _FillValue
 * from 0 to 2. Deactivation stops that animation and resets it to 0.
 */
using UnityEngine;
using SVGImporter;
using DG.Tweening;


public class TextureBackground : MonoBehaviour
{
	public Material CustomMaterial;
	public SVGShape shape;
	public Color newColor;
	
	private Mesh mesh;
	private Vector3[] vertices;
	private int[] triangles;
	private Vector2[] uvs;
	private Color[] colors;
	
	private void Awake()
	{
		GetComponent<MeshFilter>().mesh = mesh = new Mesh();

		// Copy the vertices/triangles form the SVG shape
		vertices = new Vector3[shape.vertexCount];
		uvs = new Vector2[shape.vertexCount];
		Vector2 d = shape.bounds.center;
		for (int i = 0; i < shape.vertexCount; i++) 
		{
			vertices[i] = shape.vertices[i];

			// Each UV is the vertex shifted by the bounds centre, then divided by the bounds width
			// and height, giving one texture span per shape size before tiling.
			uvs[i] = new Vector2(vertices[i].x, vertices[i].y) + d;
			uvs[i].x /= shape.bounds.width;
			uvs[i].y /= shape.bounds.height;
		}
		
		triangles = shape.triangles;
		
		// Send the data to the mesh
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.RecalculateBounds();

		GetComponent<MeshRenderer>().material = CustomMaterial;

		// The object starts hidden; ShareController activates it when a background layer exists.
		gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		// Colors are refilled on each enable, so a newColor set just before SetActive(true) takes
		// effect.
		colors = new Color[vertices.Length];
		for (int i = 0; i < vertices.Length; i++) 
		{
			colors[i] = newColor;
		}
		mesh.colors = colors;

		CustomMaterial.DOFloat(2, "_FillValue", 0.75f).SetEase(Ease.OutCirc);
	}

	private void OnDisable()
	{
		DOTween.Kill(CustomMaterial);
		// Resetting to 0 lets the next enable replay the fill from empty.
		CustomMaterial.SetFloat("_FillValue", 0f);
	}

	public void SetTexture(BackTexture tex)
	{
		// This changes the shared material, so every renderer using it shows the new texture.
		// tileCoef sets the same repeat count on both axes.
		GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", tex.tex); 
		GetComponent<MeshRenderer>().sharedMaterial.SetTextureScale("_MainTex", Vector2.one * tex.tileCoef);
	}
}
