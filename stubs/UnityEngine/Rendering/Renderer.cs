// Stand-in for the Unity engine: renderers (inert; they hold their settings and materials).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;
		// A copy of the renderer makes its own material instance again.
		[System.NonSerialized] bool instanced;
		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public Material sharedMaterial
		{
			get { return this.shared; }
			set { this.shared = value; this.instanced = false; }
		}
		// As the engine: the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!this.instanced)
				{
					this.shared = this.shared != null ? new Material(this.shared) { name = this.shared.name + " (Instance)" } : new Material(new Shader());
					this.instanced = true;
				}
				return this.shared;
			}
			set { this.shared = value; this.instanced = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public bool updateWhenOffscreen { get; set; }
		public SkinQuality quality { get; set; }
		public Bounds localBounds { get; set; }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public bool useWorldSpace { get; set; } = true;
		public void SetVertexCount(int count) { System.Array.Resize(ref this.positions, count); }
		public void SetPosition(int index, Vector3 position) { this.positions[index] = position; }
		public void SetWidth(float start, float end) { }
	}

	public class TrailRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
