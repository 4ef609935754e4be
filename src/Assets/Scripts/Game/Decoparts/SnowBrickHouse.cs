/*
 * A snow-brick house that cats use like a DecoHouse. IsUsable admits a cat close enough to the
 * entry point while the house is not all busy, and for each visit it picks whether the cat goes in
 * or slides down the roof. The route getters pass the serialized local points through
 * TransformPoint before handing them out. SemaphoreForSlide lets one cat at a time hold the roof,
 * and a cat that got true must release it by passing false.
 */
using UnityEngine;

/// <summary>
/// 雪のレンガの家（DecoHouse と同じく出入りする・屋根に登って滑り降りる）
/// </summary>
public class SnowBrickHouse : DecoHouse
{
	public enum AnimeState
	{
		Enter,		// 家に入る
		Sliding,	// 屋根を滑る
	}

	public new class RoutineParam : DecoHouse.RoutineParam
	{
		public AnimeState state;
	}

	[SerializeField] Vector3[]	m_BehindRoute;		// 家の裏へ回る経路
	[SerializeField] Vector3	m_RoofPoint;		// 屋根に飛び乗る位置
	[SerializeField] Vector3	m_WaitPoint;		// 滑る順番を待つ位置
	[SerializeField] Vector3[]	m_SlideRoute;		// 滑る経路
	[SerializeField] float[]	m_SlideTime;		// 経路の区間ごとの時間
	[SerializeField] Vector3	m_ExitPoint;		// 飛び降りる位置
	/// <summary>
	/// Chance, from 0 to 1, of picking Sliding. With 0.3, a Random.value below 0.3 slides, which is
	/// about three visits in ten.
	/// </summary>
	[SerializeField] float		m_SlidingPercent = 0.3f;
	[SerializeField] ParticleSystem m_LightEffect;

	/// <summary>
	/// Whether a cat holds the roof right now. Only SemaphoreForSlide sets or clears it.
	/// </summary>
	bool m_Sliding;

	SnowBrickHouse()
	{
		changeState = CharacterState.Decoparts_SnowBrickHouse;
	}

	public Vector3[] GetRouteForBehindTheHouse() { return System.Array.ConvertAll(m_BehindRoute, TransformPoint); }
	public Vector3 GetRoofPoint() { return TransformPoint(m_RoofPoint); }
	public Vector3 GetWaitPoint() { return TransformPoint(m_WaitPoint); }
	public Vector3[] GetSLideRoute() { return System.Array.ConvertAll(m_SlideRoute, TransformPoint); }
	public float[] GetSlideTime() { return m_SlideTime; }
	public Vector3 GetExitPoint() { return TransformPoint(m_ExitPoint); }

	public new void RequestLockAnimation(bool enable)
	{
		base.RequestLockAnimation(enable);
	}

	/// <summary>
	/// 屋根を滑るのは一匹ずつ（true:取得できたら true false:解放）
	/// </summary>
	public bool SemaphoreForSlide(bool enable)
	{
		// Releasing always succeeds and returns false, whether or not the roof was held.
		if (!enable)
			return m_Sliding = false;
		if (m_Sliding)
			return false;
		return m_Sliding = true;
	}

	public void SetLight(bool on, bool effect)
	{
		m_LightUpWindow.SetActive(on);
		m_LightDownWindow.SetActive(!on);
		if (effect)
			m_LightEffect.Play();
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
			return null;

		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		// The check compares squared lengths. ENTRY_DISTANCE_LIMIT_SQR is the squared distance,
		// measured relative to the house, within which a cat may enter.
		if ((entryPoint - (chara.transform.localPosition - transform.localPosition)).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			return null;

		m_EnteringCount++;
		RoutineParam param = new RoutineParam();
		// Only the choice between sliding and entering is random. Every other field copies the
		// house's serialized settings, and the points go through RevisionTurn.
		param.state = Random.value < m_SlidingPercent ? AnimeState.Sliding : AnimeState.Enter;
		param.entryPoint = entryPoint;
		param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
		param.stayPoint = RevisionTurn(m_StayPoint);
		param.thresholdPointReachTime = m_ThresholdPointReachTime;
		param.stayPointReachTime = m_StayPointReachTime;
		param.stayAnimTime = m_StayAnimTime;
		param.minStayCount = m_MinStayCount;
		param.maxStayCount = m_MaxStayCount;
		return CreateParam(changeState, param);
	}
}
