/*
 * Moves a character through a school gate: the gate is opened, the character walks to the first
 * action point and on to the exit point, and the gate is finished with the entry index when the
 * state ends. DecopartsRoutine turns the parameter's offsets into positions relative to the gate's
 * local position. It then picks an action from the entry index and loops until _ActionWalk sets
 * the action to END. When the character is moved while using the gate, OnDecopartsMoving places it
 * at the entry point, resets the gate's scale and rotation, finishes the gate and restores the
 * shadow before running the base moving routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// 校舎の門
//
// 門を開けて、歩いて移動
//
public class CharacterState_Decoparts_SchoolGate : CharacterState_DecopartsBase
{
	SchoolGate.RoutineParam routineParam = null;
	SchoolGate.ActionType actionType = SchoolGate.ActionType.WALK;
	Vector3 defaultPosition = Vector3.zero;
	
	///////////////////////////////
	// public

	public CharacterState_Decoparts_SchoolGate(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_SchoolGate)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();
		
		if( decoparts != null )
		{
			(decoparts as SchoolGate).Finish(routineParam.entryIndex);
		}
		
		RestoreShadow();
	}

	///////////////////////////////
	// private
	
	protected override IEnumerator OnDecopartsMoving()
	{
		// ここで位置決めしないと DecopartsRoutine が呼ばれる前に動いてしまう
		SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);

		// アイテム側に強制復帰を呼ぶ
		if( decoparts != null )
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			(decoparts as SchoolGate).Finish();
		}

		// アイテムを使用しながらの移動だと、Asyncが呼ばれない時がある。
		// その為、ここで呼ぶ
		RestoreShadow();

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SchoolGate.RoutineParam)param_;
		
		// 事前調理
		SchoolGate sakuraPond = decoparts as SchoolGate;
		
		defaultPosition = GetPosition();
		
		// 事前調理、配列に入るローカルポジションを作る
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		
		// The offset list is copied before each entry is turned into a position, so the parameter
		// keeps its points as offsets.
		List<Vector3> actionPosition = new List<Vector3>(routineParam.actionPoint);
		{
			int actionNum = actionPosition.Count;
			for( int i = 0; i < actionNum; ++i )
			{
				actionPosition[i] = decoparts.transform.localPosition + actionPosition[i];
			}
		}
		
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		
		// 入り方で状態を分ける
		switch( routineParam.entryIndex )
		{
		// Only entry indices 0 and 1 walk through the gate. Any other index ends the routine at
		// once, so the character goes straight to leaving.
		case 0:
		case 1:
			actionType = SchoolGate.ActionType.WALK;
			break;
		default:
			// 状態なし
			actionType = SchoolGate.ActionType.END;
			break;
		}
		
		while( true )
		{
			switch( actionType )
			{
			case SchoolGate.ActionType.WALK:
				// ACTION_WALK
				RunAsyncAndBlockedResume( _ActionWalk(entryPosition, actionPosition, exitPosition));
				break;
			case SchoolGate.ActionType.END:
				// 何もせず、退出するだけ
				yield break;
			}
			
			yield return null;
		}
	}
	
	// WALK
	// 歩いて移動
	protected IEnumerator _ActionWalk(Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		(decoparts as SchoolGate).GateOpen();
		
		// actionPosition
		if( actionPosition != null )
		{
			SetLookDirection(actionPosition[0]);
			GotoWalkLinerNoNormalize(actionPosition[0]);
			yield return null;
		}
		
		// 退出ポイントへ移動
		SetLookDirection(exitPosition);
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
		
		// 終了
		actionType = SchoolGate.ActionType.END;
		yield break;
	}
}
