using UnityEngine;

/// <summary>
/// 結婚式場：バラを置いた合図のエフェクト（式場の子に置く）
/// </summary>
public class WeddingEffect : MonoBehaviour
{
	[SerializeField] ParticleSystem particle;

	/// <summary>
	/// 式場からの相対位置で再生する
	/// </summary>
	public void EffectStart(Vector3 position)
	{
		transform.localPosition = position;
		particle.Play();
	}
}
