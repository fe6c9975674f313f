// Stand-in for the Unity engine: Material (a property bag keyed by Shader.PropertyToID) and Shader.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<int, object> props;
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Material(Shader shader) { this.shader = shader; this.props = new Dictionary<int, object>(); }
		public Material(Material source)
		{
			this.name = source.name;
			this.shader = source.shader;
			this.renderQueue = source.renderQueue;
			this.props = new Dictionary<int, object>(source.props);
		}
		T Get<T>(int id) { object v; return this.props.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
		/// <summary>
		/// True only once a value was set under that name, whereas in Unity it tells whether the
		/// shader declares the property.
		/// </summary>
		public bool HasProperty(string name) { return this.props.ContainsKey(Shader.PropertyToID(name)); }
		public void SetFloat(string name, float value) { this.props[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int id, float value) { this.props[id] = value; }
		public float GetFloat(int id) { return this.Get<float>(id); }
		public void SetColor(string name, Color value) { this.props[Shader.PropertyToID(name)] = value; }
		public void SetColor(int id, Color value) { this.props[id] = value; }
		public Color GetColor(string name) { return this.Get<Color>(Shader.PropertyToID(name)); }
		public void SetVector(string name, Vector4 value) { this.props[Shader.PropertyToID(name)] = value; }
		public void SetVector(int id, Vector4 value) { this.props[id] = value; }
		public void SetTexture(string name, Texture value) { this.props[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int id, Texture value) { this.props[id] = value; }
		public Texture GetTexture(string name) { return this.Get<Texture>(Shader.PropertyToID(name)); }
		public Texture GetTexture(int id) { return this.Get<Texture>(id); }
		// Scale and offset live in the texture's "_ST" vector (scale xy, offset zw), as in the engine.
		Vector4 GetST(string name)
		{
			object v;
			return this.props.TryGetValue(Shader.PropertyToID(name + "_ST"), out v) ? (Vector4)v : new Vector4(1f, 1f, 0f, 0f);
		}
		public void SetTextureOffset(string name, Vector2 value)
		{
			Vector4 st = this.GetST(name);
			this.SetVector(name + "_ST", new Vector4(st.x, st.y, value.x, value.y));
		}
		public void SetTextureScale(string name, Vector2 value)
		{
			Vector4 st = this.GetST(name);
			this.SetVector(name + "_ST", new Vector4(value.x, value.y, st.z, st.w));
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
		public int maximumLOD { get; set; } = -1;
		internal Shader() { }
		// Stable distinct ids, handed out in order of first request.
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) { ids[name] = id = ids.Count + 1; }
			return id;
		}
		/// <summary>
		/// Globals are stored but nothing here reads them back, while in Unity shaders read them
		/// when drawing.
		/// </summary>
		public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalTexture(string name, Texture value) { globals[PropertyToID(name)] = value; }
	}
}
