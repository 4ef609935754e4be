/*
 * Coordinates two characters that sit on a left and a right pedestal. IsUsable reserves the first
 * free pedestal whose entry point is close to the character and marks it in the bitmask m_Used. It
 * then passes a RoutineParam with absolute route points to the character state through
 * CreateParam. The state registers itself with Assign and finds the other pedestal's occupant with
 * GetPartner. It shares one BGM through the RequestPlayBGM/RequestStopBGM counter and frees its
 * pedestal with Finish.
 */
using UnityEngine;

/// <summary>
/// 狛犬（二匹そろって左右の台座に座る）
/// </summary>
public class Shrine2 : DecopartsManager
{
	public class RoutineParam
	{
		public int			characterIndex;	// 0:左の台座 1:右の台座
		public int			useMask;
		public Vector3		entryPoint;		// 以下すべて絶対位置
		public Vector3[]	toSitPoints;
		public Vector3		sitPoint;
		public Vector3[]	toExitPoints;
		public Vector3		exitPoint;
		public float		sitTimeSec;
		public float		maxWaitTimeSec;
		public float		waitActionInterval;
	}

	[System.Serializable]
	public class Route
	{
		public Vector3		entryPoint;
		public Vector3[]	toSitPoints;
		public Vector3		sitPoint;
		public Vector3[]	toExitPoints;
		public Vector3		exitPoint;
	}

	/// <summary>
	/// Route i is pedestal i: it is used as characterIndex, as bit 1 &lt;&lt; i in m_Used and as
	/// the slot in the two-element m_Charas, which GetPartner reads as 1 - i.
	/// </summary>
	[SerializeField] Route[]	m_Routes;		// 台座ごと（2つ）
	[SerializeField] float		m_SitTimeSec = 10f;
	[SerializeField] float		m_MaxWaitTimeSec = 20f;
	[SerializeField] float		m_WaitActionInterval = 3f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Shrine2;

	CharacterState_Decoparts_Shrine2[] m_Charas = new CharacterState_Decoparts_Shrine2[2];
	/// <summary>
	/// Bit 0 set means the left pedestal is taken and bit 1 means the right one, so the value 3
	/// means both are taken.
	/// </summary>
	int m_Used;
	int m_BGMCount;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(System.Array.ConvertAll(m_Routes, route => route.entryPoint));
	}
	public override bool IsBusy() { return m_Used != 0; }
	public override bool IsAllBusy() { return m_Used == 3; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (m_Used & (1 << entryPointIndex)) != 0; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsAnimationEnable() { return !IsBusy(); }

	public void Assign(CharacterState_Decoparts_Shrine2 chara, RoutineParam param)
	{
		m_Charas[param.characterIndex] = chara;
	}

	public void Release(CharacterState_Decoparts_Shrine2 chara, RoutineParam param)
	{
		// Clears the slot only if it still holds this character, so a stale release cannot remove
		// a different occupant.
		if (m_Charas[param.characterIndex] == chara)
			m_Charas[param.characterIndex] = null;
	}

	public CharacterState_Decoparts_Shrine2 GetPartner(RoutineParam param)
	{
		return m_Charas[1 - param.characterIndex];
	}

	/// <summary>
	/// 二匹とも鳴らし始めたら一度だけ再生
	/// </summary>
	public void RequestPlayBGM()
	{
		// Counts requests. The first one (0 to 1) starts the BGM and later ones only raise the
		// count, so two calls leave the count at 2 with a single PlayBGM.
		if (m_BGMCount++ == 0)
			PlayBGM();
	}

	public void RequestStopBGM()
	{
		// The BGM stops only when the last request is withdrawn. The count is clamped at 0,
		// because a negative count would make the next RequestPlayBGM skip PlayBGM.
		if (--m_BGMCount <= 0) {
			m_BGMCount = 0;
			StopBGM();
		}
	}

	public void Finish(int useMask, int characterIndex)
	{
		// Unlike Release, this clears the slot whoever holds it, along with the given use bits.
		m_Used &= ~useMask;
		m_Charas[characterIndex] = null;
	}

	protected override Param IsUsable(Character chara)
	{
		// Both positions are local, so the distance test compares the character with each turned
		// entry point relative to this object.
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_Routes.Length; i++) {
			int useMask = 1 << i;
			if ((m_Used & useMask) != 0) continue;
			Route route = m_Routes[i];
			if ((RevisionTurn(route.entryPoint) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			// The pedestal is reserved before the parameters are built, so the first free, close
			// route wins and later calls skip it until Finish.
			m_Used |= useMask;
			RoutineParam param = new RoutineParam();
			param.characterIndex		= i;
			param.useMask				= useMask;
			param.entryPoint			= TransformPoint(route.entryPoint);
			param.toSitPoints			= System.Array.ConvertAll(route.toSitPoints, TransformPoint);
			param.sitPoint				= TransformPoint(route.sitPoint);
			param.toExitPoints			= System.Array.ConvertAll(route.toExitPoints, TransformPoint);
			param.exitPoint				= TransformPoint(route.exitPoint);
			param.sitTimeSec			= m_SitTimeSec;
			param.maxWaitTimeSec		= m_MaxWaitTimeSec;
			param.waitActionInterval	= m_WaitActionInterval;
			return CreateParam(changeState, param);
		}
		return null;
	}
}
