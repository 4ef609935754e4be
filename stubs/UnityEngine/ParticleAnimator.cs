// Stands in for the Unity engine: ParticleAnimator, legacy particle motion; holds its settings.
namespace UnityEngine
{
	public class ParticleAnimator : Component
	{
		public Vector3 force { get; set; }
		public Color[] colorAnimation { get; set; } = new Color[5];
	}
}
