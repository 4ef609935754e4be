/*
 * Runs a character through an EasterEggInTheBag decoration. It jumps from the entry point to the
 * first action point, then either sleeps there or sits at the second action point for a random
 * time, and finally jumps to the exit point. DecopartsRoutine turns the param's action offsets
 * into positions and loops, calling _Sleep while actionType is SLEEP. _Sleep sets END as its last
 * step, which lets the loop break. OnFinished and OnDecopartsMoving both call Finish with the
 * param's entryIndex and restore the shadow.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 袋入り卵　キャラ管理ステートクラス
/// </summary>
public class CharacterState_Decoparts_EasterEggInTheBag : CharacterState_DecopartsBase {

    //------------------------------------------------------------------------
    //	メンバ変数
    //------------------------------------------------------------------------
	private EasterEggInTheBag.RoutineParam routineParam;

	/// <summary>
	/// Shared by DecopartsRoutine and _Sleep: SLEEP starts the behaviour, and END, set at the end
	/// of _Sleep, ends the routine's loop.
	/// </summary>
	private EasterEggInTheBag.ActionType actionType;
	// 装飾物の初期位置保存
	private Vector3 defaultPosition = Vector3.zero;

    //------------------------------------------------------------------------
    //	メソッド
    //------------------------------------------------------------------------
	// ステートコンストラクタ
	public CharacterState_Decoparts_EasterEggInTheBag( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_EasterEggInTheBag ) {
	}

	//------------------------------------------------------------------------
	//	終了時の後処理
	//------------------------------------------------------------------------
	public override void OnFinished() {
		base.OnFinished();
		if( decoparts != null ) {
			((EasterEggInTheBag)decoparts).Finish( routineParam.entryIndex );
		}
		RestoreShadow();
	}

	//------------------------------------------------------------------------
	//	移動先装飾物Rootコルーチン
	//------------------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving() {
		// Puts the character at the bag's entry point and resets the bag's scale and rotation
		// before the base moving routine runs.
		SetPosition( decoparts.transform.localPosition + routineParam.entryPoint );
		if( decoparts != null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			((EasterEggInTheBag)decoparts).Finish( routineParam.entryIndex );
		}
		RestoreShadow();
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}

    //------------------------------------------------------------------------
    // 任意装飾物ステートルーチン
    //------------------------------------------------------------------------
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (EasterEggInTheBag.RoutineParam)param_;

		EasterEggInTheBag sakuraPond = ((EasterEggInTheBag)decoparts);

		// 装飾物の座標を保持
		defaultPosition = GetPosition();

		Vector3 entryPosition	= decoparts.transform.localPosition + routineParam.entryPoint;

		// 移動場所の座標を保持（Rootの座標に足して、座標保持）
		List< Vector3 > actionPosition = routineParam.actionPoint;
		int actionNum = actionPosition.Count;
		for( int i = 0; i < actionNum; i++ ) {
			// Entries are overwritten in place, so afterwards the param's actionPoint list holds
			// positions relative to the bag's parent, not offsets.
			actionPosition[ i ] = decoparts.transform.localPosition + actionPosition[ i ];
		}
		
		Vector3 exitPosition	= decoparts.transform.localPosition + routineParam.exitPoint;

		// パラメータ初期化
		// 入場IDで特殊行動を無くす分岐
        switch( routineParam.entryIndex ) {
            case 0:
            case 1:
                actionType = EasterEggInTheBag.ActionType.SLEEP;

                break;
		}
		while( true ) {

			if( actionType == EasterEggInTheBag.ActionType.SLEEP ) {
				// Float Random.Range includes both bounds, so sleepTime lies anywhere from
				// sleepMinTime to sleepMaxTime.
				RunAsyncAndBlockedResume( _Sleep( entryPosition, actionPosition, exitPosition, UnityEngine.Random.Range( routineParam.sleepMinTime, routineParam.sleepMaxTime ) ) );
			}
			else if( actionType == EasterEggInTheBag.ActionType.END ) {
				break;
			}
			yield return null;
		}
	}

	// 眠る行動	
	protected IEnumerator _Sleep( Vector3 entryPosition, List< Vector3 > actionPosition, Vector3 exitPosition, float sleepTime ) {

		// actionPosition needs at least one entry, and two when the sit branch is taken, because
		// that branch reads actionPosition[1].
		SetLookDirection( actionPosition[ 0 ] );
		Vector3 jumpStartPosition = entryPosition;
		Vector3 jumpEndPosition = actionPosition[ 0 ];
		PlayJumpMotionAsync( jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
		bool sleep = false;
		// A roll strictly above 0.5 chooses sleeping, so sleeping and sitting are about equally
		// likely.
		if( UnityEngine.Random.Range( 0f, 1f ) > 0.5f )
			sleep = true;
		// 寝る
		if( sleep ) {
			//----------重なる最初のモーション
			animeManager.PlayLoop( CharaAnime.Wait );
			SetDirection( true );
			character.SetFront();
			yield return null;
			SetDirection( true );
			character.SetFront();
			PlayAnimeAsync( CharaAnime.SleepBegin );
			yield return null;

			//----------寝るモーション
			animeManager.PlayLoop( CharaAnime.Sleeping );
			var time_sleep = sleepTime;
			var t_sleep = 0f;
			// Counts frame time up to sleepTime, then waits one more frame; the sit branch uses
			// the same pattern.
			while( time_sleep > t_sleep ) {
				t_sleep += Time.deltaTime;
				yield return null;
			}
			yield return null;

			//----------起きるモーション
			PlayAnimeAsync( CharaAnime.SleepEnd );
			yield return null;
		}
		// 座る
		else {
			//----------椅子に座る
			animeManager.PlayLoop( CharaAnime.Wait );
			SetLookDirection( entryPosition );
			yield return null;
			PlayAnimeAsync( CharaAnime.HalfSitting );
			yield return null;
			animeManager.PlayLoop( CharaAnime.Sit );
			// The seat is the second action point; the character is moved back to the first one
			// once sitting ends.
			SetPosition( actionPosition[ 1 ] );
			var time_sleep = sleepTime;
			var t_sleep = 0f;
			while( time_sleep > t_sleep ) {
				t_sleep += Time.deltaTime;
				yield return null;
			}
			yield return null;

			//----------重なる最後のモーション
			PlayAnimeAsync( CharaAnime.HalfSitting );
			yield return null;
		}
		
		//----------別のやつまで待つ
		SetPosition( actionPosition[ 0 ] );
		SetLookDirection( exitPosition );
		animeManager.PlayLoop( CharaAnime.Wait );
		float time_wait = 0.5f;
		float t_wait = 0f;
		while( time_wait > t_wait ) {
			t_wait += Time.deltaTime;
			yield return null;
		}

		// 重なる時の座標
		SetPosition( actionPosition[ 0 ] );
		SetLookDirection( exitPosition );
		yield return null;

		//----------退場ジャンプ
		SetLookDirection( exitPosition );
		jumpStartPosition = actionPosition[ 0 ];
		jumpEndPosition = exitPosition;
		PlayJumpMotionAsync( jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
		// Setting END here is what lets DecopartsRoutine's loop stop.
		actionType = EasterEggInTheBag.ActionType.END;
	}

    //----EOF---------------------------------------------------------------
}
