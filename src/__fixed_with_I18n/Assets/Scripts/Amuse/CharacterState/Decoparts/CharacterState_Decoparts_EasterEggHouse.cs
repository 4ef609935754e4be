/*
 * Drives a character through one visit to an Easter egg house decoration. It waits by the door and
 * locks the house's animation, then opens the door and jumps in along one of three randomly chosen
 * paths. Inside, it sits for a random number of stay animations, waits until the house allows
 * leaving, and jumps back out to the entry point. DecopartsRoutine stores the routine parameters
 * and the character's starting position in fields, and OnFinished and OnDecopartsMoving read them
 * later to close out the house and restore placement.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// EasterHouse キャラ管理ステートクラス
/// </summary>
public class CharacterState_Decoparts_EasterEggHouse : CharacterState_DecopartsBase {

    //------------------------------------------------------------------------
    //	メンバ変数
    //------------------------------------------------------------------------
	private EasterEggHouse.RoutineParam routineParam;

	// 装飾物の初期位置保存
	private Vector3 defaultPosition = Vector3.zero;

    //------------------------------------------------------------------------
    //	メソッド
    //------------------------------------------------------------------------
	// ステートコンストラクタ
	public CharacterState_Decoparts_EasterEggHouse( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_EasterEggHouse )
	{
	}

	//------------------------------------------------------------------------
	//	終了時の後処理
	//------------------------------------------------------------------------
	public override void OnFinished()
	{
		// Passes the flag from the parameters stored by DecopartsRoutine to the house, then
		// re-enables the shadow that the routine hides while the character is inside.
		base.OnFinished();
		if( decoparts != null )
		{
			((EasterEggHouse)decoparts).Finish( routineParam.useFlag );
			animeManager.SetActiveShadow( true );
		}
	}

	//------------------------------------------------------------------------
	//	移動先装飾物Rootコルーチン
	//------------------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
        // Returns the character to the position saved when DecopartsRoutine started; before any
        // routine has run, defaultPosition is still Vector3.zero.
        SetPosition( defaultPosition );
		if( decoparts != null )
		{
			// Resets the decoration's scale, rotation and door so the next visit starts from a
			// neutral pose.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			((EasterEggHouse)decoparts).ResetDoor();
		}

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		animeManager.SetActiveShadow( true );

        yield return null;
    }

    //------------------------------------------------------------------------
    // 任意装飾物ステートルーチン
    //------------------------------------------------------------------------
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
		routineParam = (EasterEggHouse.RoutineParam)param_;

		EasterEggHouse decoHouse = ((EasterEggHouse)decoparts);

		// Saved so OnDecopartsMoving can put the character back here.
		defaultPosition = GetPosition();

		// Routine points are offsets from the decoration's local position: a house at (2,0,5) with
		// entryPoint (0,0,-1) gives (2,0,4).
		Vector3 entryPosition	= decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition	= decoparts.transform.localPosition + routineParam.stayPoint;

		// Drawing settings
		UpdateCharacterDivision( true );

		// ドア横で待機
		// アニメーション待ち
		animeManager.Play( CharaAnime.Wait );
		yield return new WaitForSeconds( 0.5f );
		// 開く～キャラクター入場まで操作無効
		decoHouse.RequestLockAnimation( true );
		// Waits for any running house animation to end so the door does not open mid-animation.
		while( decoHouse.IsAnimating() ) {
			yield return null;
		}
		// 扉を開ける
		decoHouse.OpenDoor();

		animeManager.SetActiveShadow( false );
		// 扉から入場後、部屋内で演出
		Vector3[] stairs = decoHouse.getStairsPos();
		// 落とし穴
		if( UnityEngine.Random.Range( 0, 100 ) < 50 && stairs.Length > 1 ) {
			for( int i = 0; i < stairs.Length; i++ ) {
				// Hops onto each stair point in order, with a fixed speed and height.
				PlayJumpMotionAsync( stairs[i], 14.4f, 0.3f );
				yield return null;
			}
			PlayJumpMotionAsync( decoHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight );
			yield return null;
			GotoRunningLinerNoNormalize( stayPosition );
			yield return null;
		}
		// リスのしっぽ
		else if( UnityEngine.Random.Range( 0, 100 ) < 80 && stairs.Length > 1 ) {
			// Skips the intermediate stairs and jumps straight to the last one.
			PlayJumpMotionAsync( stairs[stairs.Length - 1], 10.8f, 0.4f );
			yield return null;
			PlayJumpMotionAsync( decoHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight );
			yield return null;
			GotoRunningLinerNoNormalize( stayPosition );
			yield return null;
		}
		// ふつう
		else {
			// This path never runs to stayPosition, so the check after the door closes snaps the
			// character there.
			PlayJumpMotionAsync( decoHouse.getLandingPosition(), 10.8f, 0.1f );
			yield return null;
			PlayJumpMotionAsync( decoHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight );
			yield return null;
		}
		decoHouse.CloseDoor();
		// キャラクター退場後、開～閉の操作ロック解除
		// 入り口逆から入ると、ドアアニメーションロック解除できない時がある
		decoHouse.RequestLockAnimation( false );

		// 退場開始までさまよう
		if( character.transform.localPosition != stayPosition ) {
			SetPosition( stayPosition );
		}

		playing = true;

		animeManager.Play( CharaAnime.Sit );

		// 表示順
		Vector3 sitDownPosition = character.transform.localPosition;
		// The 0.1 z nudge while sitting changes draw order, and the matching back nudge on
		// standing cancels it.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition( sitDownPosition );
		UpdateCharacterDivision( false );

		RunAsyncAndBlockedResume( _FirstStayAnimation( routineParam.stayAnimTime ) );
		yield return null;

		// The integer Range excludes its maximum, so min 2 and max 5 give 2 to 4 loops. The loop
		// also stops early on an abort request.
		int stayCount = UnityEngine.Random.Range( routineParam.minStayCount, routineParam.maxStayCount );
		while( stayCount > 0 && !RequestingAbort() ) {
			RunAsyncAndBlockedResume( _StayAnimation( routineParam.stayAnimTime ) );
			yield return null;
			stayCount--;
		}
		// 扉を開ける
		decoHouse.RequestLockAnimation( true );
		// Besides waiting for the animation, also waits for the house to permit leaving before the
		// door opens.
		while( decoHouse.IsAnimating() || !decoHouse.CanExitRoom() ) {
			yield return null;
		}

		// 表示順
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition( sitUpPosition );

		playing = false;
		decoHouse.OpenDoor();
		GotoWalkLinerNoNormalize( decoHouse.getJumpPosition() );
		yield return null;
		// baseのGotoWalkLinerNoNormalizeにて、1.85m移動終了判定。
		// 独自に移動と退場時ジャンプモーションを行っているので、細かく調整。
		// キャラクター座標がリスライン最手前、退場時座標0.01m後方にいる状態にする。
		SetPosition( decoHouse.getJumpPosition() + new Vector3( 0f, 0f, NORMALIZE_POSITION_REVISION ) );

		// Faces the entry point before the simplified exit jump.
		SetLookDirection( entryPosition );
		animeManager.SetActiveShadow( false );
		// 退場時モーション簡略化
		PlayJumpMotionAsync( entryPosition, DEFAULT_JUMP_SPEED, 0.01f );
		yield return null;
		animeManager.SetActiveShadow( true );
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation( false );

		// 退場モーションそれぞれで登校リスライン再生するので記載なし
		switch( UnityEngine.Random.Range( 0, 4 ) ) {
			// Range(0,4) returns 0 to 3, and 3 matches no case, so about one exit in four has no
			// extra animation.
			case 0:
				PlayAnimeAsync( CharaAnime.Glad );
				yield return null;
				break;
			case 1:
				PlayAnimeAsync( CharaAnime.FarmCare );
				yield return null;
				break;
			case 2:
				PlayAnimeAsync( CharaAnime.Tumble );
				yield return null;
				PlayAnimeAsync( CharaAnime.Surprise );
				yield return null;
				break;
		}
	}

	/// <summary>
	/// Starts the house's tap animation, waits animTime seconds of accumulated frame time, then one
	/// more fixed second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation( float animTime ) {
		EasterEggHouse decoHouse = ((EasterEggHouse)decoparts);

		float now     = 0;
		float limit   = animTime;

		decoHouse.PlayTapAnimation();
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds( 1f );
	}

	/// <summary>
	/// Same timing as the first stay, but with the house's regular animation and a random 0.1 to
	/// 0.5 second pause after it.
	/// </summary>
	protected IEnumerator _StayAnimation( float animTime ) {
		EasterEggHouse decoHouse = ((EasterEggHouse)decoparts);
		float now = 0;
		float limit = animTime;

		decoHouse.PlayAnimation();
		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds( UnityEngine.Random.Range( 0.1f, 0.5f ) );
	}

	/// <summary>
	/// Entering sets back-facing, with left when TurnFlag is set and otherwise right. Sitting sets
	/// front-facing with the opposite side.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom ) {
		if( IsEnteringRoom ) {
			character.SetBack();
			if( objManager.TurnFlag) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {
			character.SetFront();
			if( objManager.TurnFlag ) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}
    //----EOF---------------------------------------------------------------
}
