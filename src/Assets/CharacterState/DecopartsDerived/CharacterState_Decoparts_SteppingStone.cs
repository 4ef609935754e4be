/*
 * Moves a character across a stepping stone decoration in one of two ways. It either makes two
 * jumps via jumpPoint to endPoint, or runs along runningPath and then to endPoint. OnFinished
 * calls Finish on the decoration and restores the shadow.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SteppingStone :
	CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_SteppingStone(
		Character chara,
		CharacterAnimeManager anime
		) :
	base(chara, anime, CharacterState.Decoparts_SteppingStone)
	{
	}

	public
	override
	void
	OnFinished()
	{
		base.OnFinished();

		((SteppingStone)decoparts).Finish();
		RestoreShadow();
	}

	protected
	override
	IEnumerator
	DecopartsRoutine(
		object param_,
		bool resumed
		)
	{
		SteppingStone.RoutineParam routineParam = (SteppingStone.RoutineParam) param_;

		// Only a null runningPath selects the jumps; an empty array runs straight to endPoint.
		if(routineParam.runningPath == null){
			// ランニングが設定されていないのでジャンプを2回する
			// ジャンプポイントへジャンプ
			SetLookDirection(routineParam.endPoint);
			PlayJumpMotionAsync(
				routineParam.jumpPoint,
				DEFAULT_JUMP_SPEED,
				DEFAULT_JUMP_HEIGHT);													yield return null;


			// 目的地へジャンプ
			PlayJumpMotionAsync(
				routineParam.endPoint,
				DEFAULT_JUMP_SPEED,
				DEFAULT_JUMP_HEIGHT);													yield return null;
		}
		else{
			// ランニングをつけてたので直線的に走る
			Vector3[] path = routineParam.runningPath;
			SetLookDirection(routineParam.endPoint);

			int runningPointIndex = 0;
			while(runningPointIndex < path.Length){
				float length = (GetPosition() - path[runningPointIndex]).magnitude;
				// Duration is distance over RunningSpeed, keeping each leg at constant speed; 3
				// units at speed 6 take 0.5 s.
				PlayAnimeAndMoveAsync(CharaAnime.Run, path[runningPointIndex],length / character.RunningSpeed);
																						yield return null;
				++runningPointIndex;
			}
			
			// 最終走行
			GotoRunningLinerNoNormalize(routineParam.endPoint, false, 1.0f);			yield return null;
		}

		// Set only when the routine reaches its end.
		character.ForceTryUseDcopartsFrame = 3;
	}
}
