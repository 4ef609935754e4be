/*
 * Makes a character perform at a cherry-tree decoration. It runs to the action point and repeats a
 * cycle a random number of times: face the tree center, request the effect, play Tamaire, then
 * wait. Afterwards it recovers the tree if it is withered, waits, cheers and returns to the entry
 * point. The component and parameters are kept in fields. Finish is called at the end of the
 * routine and also from OnFinished and OnDecopartsMoving.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// チェリーの木アクション
/// </summary>
public class CharacterState_Decoparts_HanasakaCherryTree : CharacterState_DecopartsBase
{
	private HanasakaCherryTree						m_Decoparts	  = null;
	private HanasakaCherryTree.RoutineParam	m_Param		  = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_HanasakaCherryTree(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_HanasakaCherryTree)
	{
	}

	/// <summary>
	/// 行動完了時
	/// </summary>
	public override void OnFinished()
	{
		if( m_Decoparts != null )
		{
			m_Decoparts.Finish();
		}
		base.OnFinished();
	}

	/// <summary>
	/// 制御中のオブジェクトがタッチで移動する間の制御
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// Relies on DecopartsRoutine having assigned m_Decoparts.
		m_Decoparts.Finish();
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// ルーチンの主処理
	/// </summary>
	/// <param name="param_">ルーチンパラメータ</param>
	/// <param name="resumed">レジューム中かどうか</param>
	/// <returns>コルーチン</returns>
	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		m_Param = (HanasakaCherryTree.RoutineParam)param_;
		m_Decoparts = (HanasakaCherryTree)decoparts;

		m_Decoparts.m_DeltaTime = 0.0f;

		GotoRunningLinerNoNormalize(m_Param.actionPoint);
		yield return null;

		//アクションの場所に向く
		SetLookDirection(m_Param.actionPoint);

		// The integer Range excludes the maximum, so min 2 and max 4 give 2 or 3 cycles. An abort
		// ends the cycles, but recovery, the wait and the return still run.
		int			actionCount		= UnityEngine.Random.Range( m_Decoparts.minActionCount, m_Decoparts.maxActionCount );
		int			actionPlayCount	= 0;
		while( actionPlayCount < actionCount && RequestingAbort() == false )
		{

			//チェリーの木の中心に向く
			SetLookDirection(m_Decoparts.GetCenter());


			//クラッカーエフェクト再生
			m_Decoparts.RequestEffect();

			PlayAnimeAsync( CharaAnime.Tamaire, false );
			yield return null;

			//待機アニメーションを流してしばらく待つ
			animeManager.PlayLoop( CharaAnime.Wait );
			yield return null;

			// Each cycle waits m_ActionWaitTime seconds, counted frame by frame.
			float	waitTime	= 0.0f;
			while( waitTime < m_Decoparts.m_ActionWaitTime )
			{
				waitTime += Time.deltaTime;
				yield return null;
			}
			actionPlayCount++;
		}
		//キャラクターの行動終了

		//枯れていたら回復が起こる
		if( m_Decoparts.m_IsWither == true )
		{
			//時間をもとに戻す
			m_Decoparts.RecoverTree();
		}


		//待つ
		yield return new WaitForSeconds( m_Decoparts.m_RecoverWaitTime );

		PlayAnimeAsync( CharaAnime.Glad, 3, false );
		yield return null;

		//入口へ戻る
		GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);

		//終了処理（行動時間を現実に戻す）
		m_Decoparts.Finish();
	}
}
