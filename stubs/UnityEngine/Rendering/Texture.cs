// Stand-in for the Unity engine: textures, render textures and sprites (inert holders of their settings).
namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class Texture : Object
	{
		public int anisoLevel { get; set; } = 1;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public float mipMapBias { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		internal Texture2D() { }
		/// <summary>
		/// Width and height are ignored here; in Unity they size the texture.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public class RenderTexture : Texture
	{
		bool created;
		public bool generateMips { get; set; } = true;
		public int antiAliasing { get; set; } = 1;
		public bool isCubemap { get; set; }
		public RenderTexture(int width, int height, int depth) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
		/// <summary>
		/// Always succeeds here, only setting a flag; Unity's Create can fail.
		/// </summary>
		public bool Create() { this.created = true; return true; }
		public bool IsCreated() { return this.created; }
		public void Release() { this.created = false; }
	}

	public sealed class Sprite : Object
	{
		internal Sprite() { }
		public Rect rect { get; private set; }
		// In pixels from the rect's corner, as in the engine.
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
		}
	}
}
