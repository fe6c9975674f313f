// Stand-in for the Unity engine: ParticleSystem (inert; emits nothing, so it is never alive).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool emissionEnabled = true;
		public float startRotation { get; set; }
		public float startDelay { get; set; }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public void Play() { }
		public void Play(bool withChildren) { }
		public void Stop() { }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t, bool withChildren, bool restart) { }
		public bool IsAlive() { return false; }

		// A view onto its system's settings, as in the engine.
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get { return this.system.emissionEnabled; } set { this.system.emissionEnabled = value; } }
		}
	}
}
