// Stand-in for the Unity engine: Camera (no rendering; a simple perspective projection for the
// point conversions the game asks for).
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public float depth { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public bool useOcclusionCulling { get; set; } = true;

		// The first enabled camera tagged "MainCamera" on an active object, or null.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.gameObjects)
				{
					if (go.destroyed || !go.activeInHierarchy || !go.CompareTag("MainCamera")) { continue; }
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) { return cam; }
				}
				return null;
			}
		}

		public void Render() { }
		public bool RenderToCubemap(RenderTexture cubemap, int faceMask) { return true; }

		// Half extents of the view at distance 1, from the vertical field of view and the screen aspect.
		Vector2 HalfView()
		{
			float h = Mathf.Tan(this.fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * (this.rect.width * Screen.width) / (this.rect.height * Screen.height), h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = this.transform.InverseTransformDirection(position - this.transform.position);
			Vector2 half = this.HalfView();
			return new Vector3(0.5f + p.x / (2f * half.x * p.z), 0.5f + p.y / (2f * half.y * p.z), p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = (position.x - this.rect.x * Screen.width) / (this.rect.width * Screen.width);
			float vy = (position.y - this.rect.y * Screen.height) / (this.rect.height * Screen.height);
			Vector2 half = this.HalfView();
			Vector3 local = new Vector3((vx - 0.5f) * 2f * half.x * position.z, (vy - 0.5f) * 2f * half.y * position.z, position.z);
			return this.transform.position + this.transform.TransformDirection(local);
		}
	}
}
