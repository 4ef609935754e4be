/*
 * Debug state that jumps the character to the target given as the parameter and then switches to
 * the Walk state.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ジャンプ（デバッグ用）
/// </summary>
public class CharacterState_DebugJump : CharacterStateBase
{
	/// <summary>
	/// 状態の初期化
	/// </summary>
	public CharacterState_DebugJump( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.DebugJump, CharacterStateType.Work )
	{
	}

	/// <summary>
	/// コルーチン
	/// </summary>
	public override IEnumerator Routine( object param, bool resumed )
	{
		// This is an unboxing cast, so a null or non-Vector3 parameter throws.
		Vector3 target = (Vector3)param;
		Jump( target );
		yield return null;
		
		ChangeState( CharacterState.Walk );
		yield return null;
	}
}
