/*
 * Seats a character by a hearth decoration. It walks via a middle point to the action point and
 * sits facing a direction derived from those two points for a random time. It then walks back via
 * the middle point to the entry. routineParam is kept in a field so that OnFinished can pass its
 * useFlag to the hearth's Finish.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// 暖炉の制御
/// </summary>
public class CharacterState_Decoparts_Hearth : CharacterState_DecopartsBase
{
	private Hearth.RoutineParam routineParam;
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
	public CharacterState_Decoparts_Hearth(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_Hearth)
	{
	}


	/// <summary>
	/// 当該制御での処理終了時の処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null )
		{
			((Hearth)decoparts).Finish( routineParam.useFlag );
		}
	}

	//-----------------------------------------
	//
	// Protected/Privateメソッド群
	//
	//-----------------------------------------

	/// <summary>
	/// 暖炉の前に座る制御
	/// </summary>
	/// <param name="param_">パラメータ</param>
	/// <param name="resumed">レジューム再生中か</param>
	/// <returns>コルーチン</returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Hearth.RoutineParam)param_;

		//キャラに行動を行わせる
		//開始位置（相対位置）
		Vector3 basePosition = decoparts.transform.localPosition;
		Hearth		hearth		= decoparts.GetComponent<Hearth>();

		//入口位置（絶対位置）
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		//中間位置（絶対位置)
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		//目的位置（絶対位置)
		Vector3 toPosition = basePosition + routineParam.actionPoint;

		bool	front		= false;
		// A seat with a larger y than the middle point counts as further back and uses the Sit2
		// pose.
		if( middlePosition.y < toPosition.y )
		{
			//奥にいく場合は最前面なので奥座りモーションがいる
			front		= true;
		}

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		//手前に移動して座る
		KeepGotoNoNormalize(toPosition);
		yield return null;
		//座る方向を決める
		Character.DIRECTION		sitDirection	= 0 ;
		// The direction is built by OR-ing a horizontal flag with a vertical one. For example,
		// middle (0,0) and seat (1,1) give LEFT | BACK, while seat (-1,-1) gives RIGHT | FRONT.
		sitDirection		|= middlePosition.x < toPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
		sitDirection		|= middlePosition.y < toPosition.y ? Character.DIRECTION.BACK : Character.DIRECTION.FRONT;
		character.Direction	 = sitDirection;
		// The two branches differ only in the looped sit animation.
		if( front )
		{
			//背面を向く奥座り
			animeManager.PlayLoop(CharaAnime.Sit2); //座って本読む
			SetPosition( toPosition );

			// The sit time is a float drawn from minSitTime..maxSitTime, with both ends included.
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;

			// Turn toward the entry point before walking back.
			SetLookDirectionLR( fromPosition, false );
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Sit);//座って本読む
			SetPosition( toPosition );

			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;

			SetLookDirectionLR( fromPosition, false );
		}

		// The return retraces the approach: middle point first, then the entry point.
		GotoWalkLinerNoNormalize( middlePosition, null, 1.0f );
		yield return null;

		GotoWalkLinerNoNormalize( fromPosition, null, 1.0f );
		yield return null;
	}
}
