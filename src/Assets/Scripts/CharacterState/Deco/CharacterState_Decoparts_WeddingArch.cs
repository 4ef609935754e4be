/*
 * Runs a character through a wedding arch. It is placed at the entry point and walks to the
 * threshold, where the arch's bell starts and a left or right heart is requested. It plays Glad
 * and then walks out to the exit point. The arch and its parameters stay in fields so that
 * OnFinished and OnDecopartsMoving can finish the arch or stop its bell after the routine has
 * ended.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WeddingArch : CharacterState_DecopartsBase
{
	private WeddingArch m_Decoparts;
	private WeddingArch.RoutineParam m_Param;
	private Vector3 m_EntryPoint;
	private Vector3 m_ThrethouldPoint;
	private Vector3 m_ExitPoint;

	public CharacterState_Decoparts_WeddingArch( Character chara, CharacterAnimeManager anime )
		: base(chara, anime, CharacterState.Decoparts_WeddingArch)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		
		// m_Decoparts and m_Param are assigned together at the start of DecopartsRoutine, so a
		// non-null arch means the parameters for Finish were already stored.
		if( m_Decoparts != null )
		{
			m_Decoparts.Finish( m_Param.index, m_Param.useMask );
			m_Decoparts.ForceStopBellAction();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if( m_Decoparts != null )
		{
			// Resets the arch's scale and rotation to identity and silences the bell before the
			// base class moves the part away.
			m_Decoparts.transform.localScale	 = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			m_Decoparts.ForceStopBellAction();
		}
		
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Decoparts					= (WeddingArch)decoparts;
		m_Param						= (WeddingArch.RoutineParam)param_;
		m_EntryPoint				= m_Param.entryPoint;
		m_ThrethouldPoint			= m_Param.thresholdPoint;
		m_ExitPoint					= m_Param.exitPoint;

		// 指定された位置に移動
		SetPosition( m_EntryPoint );
		// The character jumps to the entry point instead of walking to it, then walks in a
		// straight line to the threshold.
		GotoWalkLinerNoNormalize( m_ThrethouldPoint );
		yield return null;

		// ベル作動開始
		m_Decoparts.StartBellAction();
		if( m_Param.isLeft ) m_Decoparts.RequestLeftHeartAnimation();
		else				 m_Decoparts.RequestRightHeartAnimation();

		// 猫は指定された位置でハートが出終わるまで待つ
		PlayAnimeAsync( CharaAnime.Glad, 3 );
		yield return null;

		// 退場
		GotoWalkLinerNoNormalize( m_ExitPoint );
		yield return null;

		// Snaps to the exit point after the walk so the final position is exact.
		SetPosition( m_ExitPoint );
	}
}
