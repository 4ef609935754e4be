// Stands in for the Unity engine: ParticleEmitter, legacy particles; holds its settings (draws nothing).
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
		public float minSize { get; set; }
		public float maxSize { get; set; }
		public Vector3 localVelocity { get; set; }
		public Vector3 rndVelocity { get; set; }

		public void Emit() { }
		public void ClearParticles() { }
	}
}
