/*
 * Plays a character's visit to the school building. The door opens, the character runs through the
 * entry points and the door closes. After short waits it is placed at the action wait point and
 * runs to the action point while the window opens. There it plays the parameter's animation, runs
 * back, and the window closes. The door then opens again so it can run out through the out points
 * to the exit point. Every point is an offset added to the school's local position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// 校舎
//
// ドアが Open/Close
// キャラが走って移動
//   --> 窓が Open/Close -->
//   --> べつのアニメ -->
//   <-- 窓が Open/Close <--
// ドアが Open/Close
// キャラが走って移動
//
public class CharacterState_Decoparts_School : CharacterState_DecopartsBase
{
	School.RoutineParam routineParam = null;
	Vector3 defaultPosition = Vector3.zero;
	
	///////////////////////////////
	// public

	public CharacterState_Decoparts_School(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_School)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();
		
		if( decoparts != null )
		{
			(decoparts as School).Finish(routineParam.pointIndex);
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
			(decoparts as School).Finish();
		}

		// アイテムを使用しながらの移動だと、Asyncが呼ばれない時がある。
		// その為、ここで呼ぶ
		RestoreShadow();

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (School.RoutineParam)param_;
		School school = decoparts as School;
		
		defaultPosition = GetPosition();

		// 事前調理、配列に入るローカルポジションを作る
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		
		// Both point lists keep their order. An empty inPoints skips straight to closing the door.
		List<Vector3> inPositions = new List<Vector3>();
		{
			foreach( var pos in routineParam.inPoints )
			{
				inPositions.Add(decoparts.transform.localPosition + pos);
			}
		}
		
		List<Vector3> outPositions = new List<Vector3>();
		{
			foreach( var pos in routineParam.outPoints )
			{
				outPositions.Add(decoparts.transform.localPosition + pos);
			}
		}

		Vector3 actionWaitPosition = decoparts.transform.localPosition + routineParam.actionWaitPoint;
		Vector3 actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		
		school.OpenDoor();
		
		// 入る
		foreach (Vector3 position in inPositions)
		{
			GotoRunningLinerNoNormalize(position);
			yield return null;
		}
		
		school.CloseDoor();
		yield return null;
		
		// アクション待ちポイントへ移動
		PlayLoop(CharaAnime.Wait);
		{
			// Waits about one second in Wait, counted in frame time, before placing the character
			// at the action wait point.
			for( float t_time=0.0f; t_time<1.0f; )
			{
				t_time+=Time.deltaTime;
				yield return null;
			}
		}
		SetPosition(actionWaitPosition);
		SetLookDirection(actionPosition);
		{
			for( float t_time=0.0f; t_time<0.5f; )
			{
				t_time+=Time.deltaTime;
				yield return null;
			}
		}
		GotoRunningLinerNoNormalize(actionPosition);
		school.OpenWindow();
		yield return null;
		
		// アクション
		SetDirection(false);
		character.SetFront();
		// Turn plays a counted number of times: 3 s of Wait, then 4 to 7 loops of Turn (the
		// integer Random.Range excludes 8), then 3 s more of Wait.
		if( routineParam.anime.Equals(CharaAnime.Turn) )
		{
			float actionTime = 3.0f;
			
			// 固定回数のアニメ
			PlayLoop(CharaAnime.Wait);
			for( float t_wait=0.0f; actionTime>t_wait; )
			{
				t_wait+=Time.deltaTime;
				yield return null;
			}
			int loop = UnityEngine.Random.Range(4, 8);
			PlayAnimeAsync(routineParam.anime, loop);
			yield return null;

			actionTime = 3.0f;
			PlayLoop(CharaAnime.Wait);
			for( float t_wait=0.0f; actionTime>t_wait; )
			{
				t_wait+=Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
		else
		{
			// Any other animation loops for a random time between minActionTime and maxActionTime,
			// followed by one second of Wait.
			float actionTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
			PlayLoop(routineParam.anime);
			for( float t_wait=0.0f; actionTime>t_wait; )
			{
				t_wait+=Time.deltaTime;
				yield return null;
			}
			PlayLoop(CharaAnime.Wait);
			for( float t_wait=0.0f; 1.0f>t_wait; )
			{
				t_wait+=Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
		
		// アクション待ちポイントへ移動
		SetLookDirection(actionWaitPosition);
		GotoRunningLinerNoNormalize(actionWaitPosition);
		yield return null;
		
		school.CloseWindow();
		yield return null;
		
		// 出る
		school.OpenDoor();
		yield return null;
		
		PlayLoop(CharaAnime.Wait);
		// The first out point is where the character appears inside the door, so the run starts
		// from the second point. outPoints must therefore hold at least one entry.
		SetPosition(outPositions[0]);
		{
			for( float t_time=0.0f; t_time<1.0f; )
			{
				t_time+=Time.deltaTime;
				yield return null;
			}
		}
		
		// Each later out point is faced and run to in turn before the door closes behind the
		// character.
		for( int i=1; i<outPositions.Count; ++i )
		{
			SetLookDirection(outPositions[i]);
			GotoRunningLinerNoNormalize(outPositions[i]);
			yield return null;
		}

		school.CloseDoor();
		yield return null;
		
		// 退出点へ移動
		SetLookDirection(exitPosition);
		GotoRunningLinerNoNormalize(exitPosition);
		yield return null;
	}
}
