/*
 * Launches a randomly chosen firework effect each time a countdown runs out, with a sound unless
 * preview mode is on. The countdown restarts at the base interval plus any extra interval. Stop
 * ends launching for good, since nothing shown clears m_Stopped.
 */
using UnityEngine;

/// <summary>
/// 花火の飾り。一定間隔で花火を打ち上げる
/// </summary>
public class Fireworks : MonoBehaviour {

	/// <summary>打ち上げる花火</summary>
	[SerializeField]
	private ParticleSystem[] m_Fireworks;

	/// <summary>花火の軌跡</summary>
	[SerializeField]
	private GameObject[] m_Trails;

	/// <summary>打ち上げ間隔</summary>
	[SerializeField]
	private float m_ShootingInterval = 3f;

	/// <summary>打ち上げ音</summary>
	[SerializeField]
	private SoundManager.SE m_ShootingSE = SoundManager.SE.FireWorks1;

	private float m_ExtraShootingInterval;
	/// <summary>
	/// Starts at 0, so the first launch happens on the first Update.
	/// </summary>
	private float m_Timer;
	private bool m_Stopped;
	private bool m_ReviewMode;

	void Update()
	{
		if (m_Stopped || m_Fireworks.Length == 0) {
			return;
		}

		m_Timer -= Time.deltaTime;
		if (m_Timer > 0f) {
			return;
		}
		// Example: a 3 s base plus a 2 s extra gives a launch every 5 s.
		m_Timer = m_ShootingInterval + m_ExtraShootingInterval;

		m_Fireworks[Random.Range(0, m_Fireworks.Length)].Play();
		if (!m_ReviewMode) {
			EL_Singleton<SoundManager>.GetInstance().Play(m_ShootingSE);
		}
	}

	/// <summary>
	/// 打ち上げをやめる
	/// </summary>
	public void Stop()
	{
		// Stops future launches and also halts any effect already playing.
		m_Stopped = true;
		foreach (var firework in m_Fireworks) {
			firework.Stop();
		}
	}

	public void DisableTrail()
	{
		foreach (var trail in m_Trails) {
			trail.SetActive(false);
		}
	}

	/// <summary>
	/// 打ち上げ間隔を延ばす
	/// </summary>
	public void SetExtraShootingInterval(float interval)
	{
		m_ExtraShootingInterval = interval;
	}

	/// <summary>
	/// プレビュー表示用（音を鳴らさない）
	/// </summary>
	public void SetReviewMode()
	{
		m_ReviewMode = true;
	}
}
