/*
 * Plays every assigned particle system at once when EffectStart is called.
 */
using UnityEngine;

/// <summary>
/// スノードームをタップした時の雪のエフェクト
/// </summary>
public class SnowDomeEffect : MonoBehaviour
{
	[SerializeField] ParticleSystem[] particles;

	public void EffectStart()
	{
		foreach (var particle in particles)
			particle.Play();
	}
}
