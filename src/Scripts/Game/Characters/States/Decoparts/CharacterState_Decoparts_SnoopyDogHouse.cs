/*
 * Runs a character to a dog house part, where it lies down while moving to the lying spot. It
 * stays there for a random time, which can end early on an abort request. It then moves to an end
 * point and goes back to the entry before the part is released.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SnoopyDogHouse : CharacterState_DecopartsBase
{
	private SnoopyDogHouse dogHouse;
	private SnoopyDogHouse.RoutineParam param;

	//-----------------------------------------------------------------
	//コンストラクタ
	//-----------------------------------------------------------------
	public CharacterState_Decoparts_SnoopyDogHouse(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_SnoopyDogHouse)
	{
	}

	public override void OnFinished ()
	{
		if(dogHouse != null){
			dogHouse.Finish();
		}
		base.OnFinished ();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		dogHouse.Finish();
		return base.OnDecopartsMoving ();
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		//キャラのパラメータ取得
		param = (SnoopyDogHouse.RoutineParam)param_;
		dogHouse = (SnoopyDogHouse)decoparts;
		//開始位置に移動
		GotoRunningLinerNoNormalize(param.layStartPoint,false,1f);
		yield return null;

		//寝場所へ移動(回転後に移動))
		SetLookDirection(param.layPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Lay, param.layPoint, dogHouse.sittingTime);
		yield return null;

		// Half the time the character faces the entry point while it lies.
		if(UnityEngine.Random.value < 0.5F){
		SetLookDirection(param.entryPoint);
		}

		//寝ます
		PlayLoop(CharaAnime.Lay);
		float layTime = UnityEngine.Random.Range(dogHouse.minLayTime, dogHouse.maxLayTime);
		WaitForSecondWithRequestingAbort(layTime);
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Lay, param.layEndPoint, dogHouse.sittingTime);
		yield return null;

		//入場地点へ
		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		// The part is released here, and OnFinished releases it again while dogHouse is set.
		dogHouse.Finish();
	}
}
