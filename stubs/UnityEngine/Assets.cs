// Stand-in for the Unity engine: renderers, materials, meshes, the camera, textures and the
// Resources folder. Textures keep their pixels; nothing is drawn on a screen.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Always returns a new shader with that name; Unity returns null when no such shader
			// exists.
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		public Material() {}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

		public Color GetColor(string propertyName) { return colors[propertyName]; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];

		public Mesh() {}

		public Mesh(Mesh source)
		{
			vertices = (Vector3[])source.vertices.Clone();
			uv = (Vector2[])source.uv.Clone();
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Camera : Component
	{
		static Camera current;

		public float orthographicSize;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The scene's camera: the first one made that still lives.
		public static Camera main
		{
			get
			{
				if (!current)
				{
					// No tag is checked; Unity's Camera.main gives only an enabled camera tagged
					// MainCamera.
					Object[] cameras = FindObjectsOfType(typeof(Camera));
					current = cameras.Length > 0 ? (Camera)cameras[0] : null;
				}
				return current;
			}
		}

		public static Camera mainCamera { get { return main; } }
	}

	public enum TextureFormat { ARGB32 }
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	// Pixels are kept row by row with y counting from the bottom row.
	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; private set; }

		/// <summary>
		/// The mipmap argument is ignored and no mip levels exist; in Unity true builds a mip
		/// chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		int wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Repeat)
				return (v % size + size) % size;
			return Math.Min(Math.Max(v, 0), size - 1);
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[wrap(y, height) * width + wrap(x, width)];
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && x < width && y >= 0 && y < height)
				pixels[y * width + x] = c;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				for (int col = 0; col < blockWidth; col++)
					block[row * blockWidth + col] = GetPixel(x + col, y + row);
			return block;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int row = 0; row < blockHeight; row++)
				for (int col = 0; col < blockWidth; col++)
					SetPixel(x + col, y + row, colors[row * blockWidth + col]);
		}

		/// <summary>
		/// Empty here, since SetPixel already writes the stored pixels; Unity needs Apply to upload
		/// changes to the GPU.
		/// </summary>
		public void Apply() {}

		// Decodes PNG (or any format stb_image reads) and takes the image's size.
		public bool LoadImage(byte[] data)
		{
			ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			width = image.Width;
			height = image.Height;
			pixels = new Color[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					byte[] d = image.Data;
					pixels[y * width + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
				}
			}
			// Always true here; Unity's LoadImage returns false for data it cannot decode.
			return true;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	// Reads the Resources folder beside the running program. A path names a file without its last
	// extension; each path gives the same asset every time.
	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path, Type type)
		{
			string kind = type == typeof(GameObject) ? "model" : typeof(Texture).IsAssignableFrom(type) ? "texture" : "text";
			string key = kind + ":" + path;
			if (loaded.ContainsKey(key))
				return loaded[key];
			string file = find(path);
			if (file == null)
				return null;
			Object asset;
			if (kind == "model")
			{
				asset = loadModel(file);
			}
			else if (kind == "texture")
			{
				Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				texture.LoadImage(File.ReadAllBytes(file));
				asset = texture;
			}
			else
			{
				TextAsset text = new TextAsset();
				text.bytes = File.ReadAllBytes(file);
				asset = text;
			}
			asset.name = Path.GetFileName(path);
			if (!type.IsInstanceOfType(asset))
				return null;
			loaded[key] = asset;
			return asset;
		}

		static string find(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) == name)
					return file;
			}
			return null;
		}

		// A Wavefront .obj: its vertices and texture coordinates, in file order, on a MeshFilter,
		// with a Renderer. Kept out of the scene, as a loaded model is.
		static GameObject loadModel(string file)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			foreach (string line in File.ReadAllLines(file))
			{
				string[] f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (f.Length >= 4 && f[0] == "v")
					vertices.Add(new Vector3(num(f[1]), num(f[2]), num(f[3])));
				else if (f.Length >= 3 && f[0] == "vt")
					uv.Add(new Vector2(num(f[1]), num(f[2])));
			}
			GameObject model = new GameObject();
			model.unregister();
			Mesh mesh = new Mesh();
			mesh.vertices = vertices.ToArray();
			mesh.uv = uv.ToArray();
			model.AddComponent<MeshFilter>().mesh = mesh;
			model.AddComponent<Renderer>();
			foreach (Component c in model.components)
				c.unregister();
			return model;
		}

		static float num(string s)
		{
			return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
