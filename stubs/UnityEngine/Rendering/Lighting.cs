// Stand-in for the Unity engine: lights, lens flares, scene render settings and gizmos (inert).
namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public float shadowStrength { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}

	public sealed class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
	}

	public sealed class RenderSettings : Object
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}

	public sealed class Gizmos
	{
		/// <summary>
		/// Draws nothing here, unlike Unity's editor gizmo.
		/// </summary>
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
