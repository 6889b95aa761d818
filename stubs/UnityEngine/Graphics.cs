// Stand-in for the Unity engine's graphics (UnityEngine): textures, materials, meshes, renderers and
// cameras. A renderer is not rebuilt: Camera.Render draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5, RGBA32 = 4 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
		/// <summary>Row by row from the bottom-left corner, as Unity keeps them.</summary>
		internal Color32[] pixels;
		protected void Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { Resize(width, height); }
		/// <summary>
		/// format and mipChain are ignored in this stub, which always keeps Color32 pixels; Unity
		/// creates the texture in the given format, with mipmaps when mipChain is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }

		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode is; Unity clamps or
		/// repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Math.Max(0, Math.Min(width - 1, x));
			y = Math.Max(0, Math.Min(height - 1, y));
			return pixels[y * width + x];
		}

		/// <summary>Copies from RenderTexture.active; source y counts from the bottom.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx >= 0 && sy >= 0 && sx < from.width && sy < from.height && dx < width && dy < height)
						pixels[dy * width + dx] = from.pixels[sy * from.width + sx];
				}
		}

		/// <summary>
		/// Apply does nothing in this stub, since the pixels live only in the array; Unity uploads
		/// the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		internal bool Load(byte[] data)
		{
			ImageResult image;
			try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			Resize(image.Width, image.Height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			var data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					var p = pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * 4;
					data[i] = p.r; data[i + 1] = p.g; data[i + 2] = p.b; data[i + 3] = p.a;
				}
			using (var stream = new MemoryStream())
			{
				new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}

	public static class ImageConversion
	{
		public static bool LoadImage(Texture2D tex, byte[] data) { return tex.Load(data); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int antiAliasing = 1;
		bool created;
		public RenderTexture(int width, int height, int depth) { Resize(width, height); }
		public bool IsCreated() { return created; }
		public bool Create() { return created = true; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// rect, pivot and pixelsPerUnit are ignored here, while Unity's sprite keeps them.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture };
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		public Vector2 mainTextureOffset;

		public Material(string name) { this.name = name; }
		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			scales = new Dictionary<string, Vector2>(source.scales);
			mainTextureOffset = source.mainTextureOffset;
		}
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { return floats.TryGetValue(property, out var v) ? v : 0f; }
		public void SetTexture(string property, Texture value) { textures[property] = value; }
		public void SetTextureScale(string property, Vector2 scale) { scales[property] = scale; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public void RecalculateBounds() { }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; colors = new Color[0]; uv = new Vector2[0]; }
	}

	public class MeshFilter : Component { public Mesh mesh; }

	public class Renderer : Component
	{
		public Material sharedMaterial;
		public int sortingOrder;
		bool instanced;
		/// <summary>The renderer's own copy of sharedMaterial, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial is object) { sharedMaterial = new Material(sharedMaterial); instanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = false; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
	public class TextMesh : Component { public string text = ""; public Color color = Color.white; }
	public class CanvasGroup : Behaviour { public float alpha = 1f; public bool blocksRaycasts = true; }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// Looks up the object named "Main Camera"; Unity instead returns the first enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main { get { return GameObject.Find("Main Camera")?.GetComponent<Camera>(); } }
		public void Render() { }

		/// <summary>Orthographic: the screen's height spans twice orthographicSize world units.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			float unit = 2f * orthographicSize / Screen.height;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}
}
