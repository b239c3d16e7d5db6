// Stand-in for UnityEngine's rendering types: renderers, materials, meshes, textures, sprites and scene
// render settings hold their values; nothing is drawn. Texture2D keeps pixels and encodes a real PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced; // a copy of the object shares the materials until it uses its own
		/// <summary>
		/// Unity sets isVisible when some camera renders the renderer. Here it only checks enabled
		/// and the active object, so an object off screen still counts as visible.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		// Like Unity: the first use of material(s) gives this renderer its own copies.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					var m = new Material[sharedMaterials.Length];
					for (int i = 0; i < m.Length; i++) m[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) : null;
					sharedMaterials = m; instanced = true;
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value ?? new Material[0]; instanced = true; }
		}
		public Material material
		{
			get { var m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterials = new[] { value }; instanced = true; }
		}
		// World box of a unit mesh scaled by the transform.
		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				// Unity builds this box from the mesh bounds and the rotation too. Here both are
				// ignored, so a rotated object keeps an axis-aligned box the size of its scale.
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly List<string> ids = new List<string>();
		public static int PropertyToID(string name)
		{
			int i = ids.IndexOf(name);
			if (i < 0) { ids.Add(name); i = ids.Count - 1; }
			return i;
		}
		internal static string NameOf(int id) => id >= 0 && id < ids.Count ? ids[id] : "";
	}

	// Named properties; a new material has the usual _Color and _MainTex.
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } };
		/// <summary>
		/// The shader is ignored here, while in Unity it decides which properties a material has.
		/// </summary>
		public Material(Shader shader) { }
		public Material(Material source)
		{
			name = source.name;
			props = new Dictionary<string, object>(source.props);
		}
		/// <summary>
		/// Unity asks the shader. Here any name set before, by SetFloat too, counts as a property.
		/// </summary>
		public bool HasProperty(string n) => props.ContainsKey(n);
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetColor(string n, Color c) { props[n] = c; }
		public void SetColor(int id, Color c) { SetColor(Shader.NameOf(id), c); }
		Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : default(Color);
		public void SetFloat(string n, float f) { props[n] = f; }
		public void SetTextureOffset(string n, Vector2 o) { props[n + "_ST.offset"] = o; }
		Vector2 GetTextureOffset(string n) => props.TryGetValue(n + "_ST.offset", out var v) ? (Vector2)v : Vector2.zero;
		public void SetTextureScale(string n, Vector2 s) { props[n + "_ST.scale"] = s; }
	}

	public class Mesh : Object { }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		/// <summary>
		/// The depth argument is ignored here, while in Unity it sets the bits of the depth buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format;
		Color32[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// mipChain is ignored, and pixels stay 8-bit RGBA whatever format says.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width; this.height = height; this.format = format;
		}
		Color32[] Pixels => pixels ?? (pixels = new Color32[width * height]);
		void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
		// Nothing is rendered, so the read area comes out opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}
		public void Apply() { }

		// RGBA 8-bit PNG: signature, IHDR, one zlib IDAT (filter 0 rows, bottom row last), IEND.
		public byte[] EncodeToPNG()
		{
			var px = Pixels;
			var raw = new byte[(width * 4 + 1) * height];
			int o = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				raw[o++] = 0;
				for (int x = 0; x < width; x++) { var c = px[y * width + x]; raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a; }
			}
			var z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x9C);
			using (var d = new DeflateStream(z, CompressionLevel.Optimal, true)) d.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach (var v in raw) { a = (a + v) % 65521; b = (b + a) % 65521; }
			WriteBE(z, (b << 16) | a);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			WriteBE(ihdr, (uint)width); WriteBE(ihdr, (uint)height);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Array.Copy(data, 0, td, 4, data.Length);
			WriteBE(s, (uint)data.Length); s.Write(td, 0, td.Length); WriteBE(s, Crc32.Of(td));
		}
	}

	internal static class Crc32
	{
		static uint[] table;
		public static uint Of(byte[] data)
		{
			if (table == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
				table = t;
			}
			uint r = 0xFFFFFFFFu;
			foreach (var v in data) r = table[(r ^ v) & 0xFF] ^ (r >> 8);
			return r ^ 0xFFFFFFFFu;
		}
	}

	public class Sprite : Object { }

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogStartDistance, fogEndDistance = 300f, fogDensity = 0.01f;
		public static Material skybox;
		public static Rendering.AmbientMode ambientMode;
		public static float ambientIntensity = 1f;
		public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor;
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { }
	}

	public static class GL
	{
		public static bool invertCulling;
	}

	// Editor gizmos: drawing does nothing.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}
}
