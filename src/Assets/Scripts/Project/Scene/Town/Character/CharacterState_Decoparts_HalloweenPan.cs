/*
 * Runs a character's prank at a Halloween pan decoration. From the entry point it jumps to a
 * landing point while the pan's box is shown, then moves to the action point, drops the rod and
 * plays the pan animation. It then returns to the landing point and jumps back to the entry point
 * with the rod restored. routineParam is stored in a field so that OnFinished can pass its useFlag
 * to the component's Finish, after resetting the box to hidden and the rod to shown.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// ハロウィンなべ（いたずら用）の制御
/// </summary>
public class CharacterState_Decoparts_HalloweenPan : CharacterState_DecopartsBase
{
	private HalloweenPan.RoutineParam	routineParam;
	//-----------------------------------------
	//
	// Publicメソッド群
	//
	//-----------------------------------------
	/// <summary>
	/// コンストラクター
	/// </summary>
	/// <param name="chara">キャラクタ</param>
	/// <param name="anime">アニメマネージャ</param>
	public CharacterState_Decoparts_HalloweenPan(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_HalloweenPan)
	{
	}


	/// <summary>
	/// 当該制御での処理終了時の処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		// RestoreShadow runs whether or not decoparts is set. Only the component reset below
		// depends on it.
		RestoreShadow();

		if( decoparts != null )
		{
			((HalloweenPan)decoparts).SetActiveBox(false);
			((HalloweenPan)decoparts).SetActiveRod(true);
			((HalloweenPan)decoparts).Finish( routineParam.useFlag );
		}
	}

	//-----------------------------------------
	//
	// Protected/Privateメソッド群
	//
	//-----------------------------------------

	/// <summary>
	/// ハロウィンなべ（いたずら用）制御
	/// </summary>
	/// <param name="param_">パラメータ</param>
	/// <param name="resumed">レジューム再生中か</param>
	/// <returns>コルーチン</returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (HalloweenPan.RoutineParam)param_;

		// The local variable is named after its type, so the calls below go to this instance.
		HalloweenPan HalloweenPan = decoparts.GetComponent<HalloweenPan>();

		//キャラに行動を行わせる
		//開始位置（相対位置）
		Vector3 basePosition = decoparts.transform.localPosition;
		//入口位置（絶対位置）
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		//着地位置（絶対位置）
		Vector3 LandingPosition = basePosition + routineParam.LandingPoint;
		//アクション位置（絶対位置)
		Vector3 actionPosition = basePosition + routineParam.actionPoint;

		//入口地点へ移動
		KeepGotoNoNormalize(entryPosition);

		yield return null;

		//あらかじめ帽子を出しておく
		playing = true;

		//飛んでくる方向を向く
		character.Direction = (entryPosition.x > actionPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;

		//飛んでくる
		PlayJumpMotionAsync( LandingPosition, 10.8f, 1.5f);
		HalloweenPan.SetActiveBox( true );

		yield return null;

		//場所到着演出

		//帽子を投げる
		HalloweenPan.SetActiveRod( false );

		//指定場所へ
		SetPosition( actionPosition );

		//アクション場所を向く
		character.Direction = (entryPosition.x > actionPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;

		//アクションアニメ再生
		animeManager.Play(CharaAnime.HalloweenPan);
		// The action time is a float drawn from minActionTime..maxActionTime, with both ends
		// included.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime) );

		yield return null;

		//かぶって戻る
		//着地点まで移動
		SetPosition( LandingPosition );

		//いたずらした方向を向く
		SetLookDirectionLR( entryPosition, false );

		//トスる
		HalloweenPan.SetActiveRod( true );

		//飛んで戻る
		PlayJumpMotionAsync( entryPosition, 10.8f, 1.5f);

		yield return null;

		//終了
		playing = false;
		// The box is hidden here and again in OnFinished, so it ends hidden on either path.
		HalloweenPan.SetActiveBox( false );
	}
}
