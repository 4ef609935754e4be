/*
 * Moves a character into a wedding gazebo, where it either sits down with a straight slide or
 * dives in along a curved arc. After a random stay it stands up and walks back to the entry point.
 * Every point is an offset from the gazebo's local position. The stored parameters let OnFinished
 * pass useFlag back to the gazebo.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WeddingGazebo : CharacterState_DecopartsBase
{
	WeddingGazebo.RoutineParam routineParam;

	public CharacterState_Decoparts_WeddingGazebo( Character chara, CharacterAnimeManager anime )
		: base(chara, anime, CharacterState.Decoparts_WeddingGazebo)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null )
		{
			((WeddingGazebo)decoparts).Finish( routineParam.useFlag );
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (WeddingGazebo.RoutineParam)param_;
		Vector3 basePosition	=  decoparts.transform.localPosition;
		
		WeddingGazebo bench = decoparts.GetComponent<WeddingGazebo>();

		Vector3 fromPosition	= basePosition + routineParam.entryPoint;
		Vector3 toPosition		= basePosition + routineParam.actionPoint;

		// The character walks only part of the way, e.g. actionStartTiming 0.25 stops it a quarter
		// of the way from entry to action point; the sit slide or dive arc covers the rest.
		Vector3 middlePosition	= Vector3.Lerp( fromPosition, toPosition, routineParam.actionStartTiming );

		// 主題位置へ移動する。ただしこの地点では大人剤の処理が入っておらず元の position をベースにしている
		KeepGotoNoNormalize( middlePosition );
		yield return null;

		if( routineParam.actionType  == WeddingGazebo.ActionType.Sit )
		{
			// 座り
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.BACKWARDS;
			character.Direction = sitDirection;
			animeManager.Play( CharaAnime.Sitdown );

			float t = 0f;
			float time = routineParam.actionTime;
			while( t < time )
			{
				t += Time.deltaTime;
				// Vector3.Lerp clamps its factor, so when t overshoots time on the last frame the
				// character still ends exactly on toPosition.
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t/time ) );
				yield return null;
			}
			animeManager.PlayLoop( CharaAnime.Sit );
		}
		else
		if( routineParam.actionType == WeddingGazebo.ActionType.Dive )
		{
			// ダイブ着地
			SetLookDirection( toPosition );
			// The control point is the midpoint raised by JumpVector times diveJumpHeight, so the
			// path arcs up and comes down on the action point.
			Bezier2 bezier = new Bezier2( middlePosition, ( toPosition + middlePosition ) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition );

			PlayAnimeAsync( CharaAnime.Jump1 );	// 最初のアニメは強制
			yield return null;

			animeManager.Play( CharaAnime.Jump2 );	// ジャンプ中のアニメ

			float t = 0;
			float time = routineParam.actionTime;
			bool switchAnime = false;
			while( t < time )
			{
				t += Time.deltaTime;

				float ratio = Mathf.Clamp01( t / time );

				// アニメの持続が終わったら
				if( !switchAnime && ratio > routineParam.action2StartTiming )
				{
					animeManager.Play( CharaAnime.Dive );
					switchAnime = true;
				}

				SetPosition( bezier.GetPointAtTime( ratio ) );
				yield return null;
			}

			if( bench != null )
			{
				bench.EmmitDustParticle();
			}

			// After a dive, the stand-up slide ends at entry plus diveLandingOffset instead of at
			// the approach point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}

		// 着地したらしっかり目的座標に猫を置く。
		SetPosition( toPosition );

		bench.CountUpSitCount();


		//  一定時間滞在して立ち上がり
		WaitForSecondWithRequestingAbort( Random.Range( routineParam.minSitTime, routineParam.maxSitTime ) );
		yield return null;

		SetLookDirectionLR( fromPosition );
		animeManager.Play( CharaAnime.Situp );

		// 立ち上がり
		{
			float t = 0f;
			float time = routineParam.situpTime;
			while( t < time )
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t/time ) );
				yield return null;
			}
		}
		SetPosition( middlePosition );

		GotoWalkLinerNoNormalize( fromPosition );
		yield return null;



	}
}
