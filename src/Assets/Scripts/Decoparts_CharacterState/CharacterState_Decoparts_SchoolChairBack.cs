/*
 * Drives a character through one use of a backed chair: it walks to a point in front of the seat,
 * slides into the seat over sitdownTime, rests for actionTime, slides back out over situpTime and
 * then walks to the exit point. All four points are offsets from the routine parameter added to
 * the chair's local position, so moving the chair moves the whole path with it. When the state
 * finishes while a chair is still assigned, the chair is told to finish too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// 背もたれイス
//
// イスの直前まで移動して座り、
// しばらくイスで休んだら立って、退出ポイントまで移動する。
//
public class CharacterState_Decoparts_SchoolChairBack : CharacterState_DecopartsBase
{
	SchoolChairBack.RoutineParam routineParam = null;
	
	///////////////////////////////
	// public

	public CharacterState_Decoparts_SchoolChairBack(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_SchoolChairBack)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();
		
		if( decoparts != null )
		{
			(decoparts as SchoolChairBack).Finish();
		}
	}

	///////////////////////////////
	// private
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SchoolChairBack.RoutineParam)param_;
		
		// 事前調理
		Vector3 basePosition = decoparts.transform.localPosition;
		SchoolChairBack schoolChair = decoparts.GetComponent<SchoolChairBack>();
		
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		
		// イスの直前まで移動
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		
		// 座る
		SetLookDirection(fromPosition);
		animeManager.PlayLoop(CharaAnime.Sitdown2);
		// t is advanced before the lerp, so on the last frame t / sitdownTime can pass 1.
		// Vector3.Lerp clamps it, so the character stops exactly on the seat point instead of
		// overshooting.
		for( float t=0; t<routineParam.sitdownTime; )
		{
			t+=Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, t / routineParam.sitdownTime));
			yield return null;
		}
		
		// イス休み
		animeManager.PlayLoop(CharaAnime.Sit2);
		SetLookDirection(fromPosition);
		WaitForSecondWithRequestingAbort(routineParam.actionTime);
		yield return null;
		
		// 立つ
		SetLookDirection(fromPosition);
		animeManager.PlayLoop(CharaAnime.Sitdown2);
		for( float t=0; t<routineParam.situpTime; )
		{
			t+=Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / routineParam.situpTime));
			yield return null;
		}
		
		// 立場へ移動
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}
}
