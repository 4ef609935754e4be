/*
 * Moves a character through a spring ride. It jumps from the entry to a middle point, slides
 * seated onto the action point, and sits while the spring plays its sprite animation and music for
 * a random time. It then stands back to the middle and jumps out to the exit, with the shadow
 * hidden and playing raised for the ride. OnFinished and OnDecopartsMoving repeat the same
 * teardown: they show the shadow, stop animation and music, and call Finish with the stored
 * parameter's mask flag.
 */
using System.Collections;
using UnityEngine;


public class CharacterState_Decoparts_DeptSpring
: CharacterState_DecopartsBase
{
	private DeptSpring spring;
	private DeptSpring.RoutineParam routineParam;

	public CharacterState_Decoparts_DeptSpring(
			Character chara, CharacterAnimeManager anime)
	: base(chara, anime, CharacterState.Decoparts_DeptSpring) {
	}

	public override void OnFinished() {
		//アクティブ化
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		// The teardown reads routineParam, which DecopartsRoutine sets, and runs before
		// base.OnFinished.
		if (decoparts != null) {
			((DeptSpring)decoparts).StopSpriteAnimation();
			((DeptSpring)decoparts).RequestStopBGM();
			((DeptSpring)decoparts).Finish(routineParam.useMask);
		}

		base.OnFinished();
	}

	/// <summary>
	/// The base move handling runs first through RunAsyncAndBlockedResume; the ride is then torn
	/// down and a fresh base move enumerator is returned.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving() {
		//目的地で処理を行う
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		playing = false;

		//アクティブ化
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (decoparts != null) {
			((DeptSpring)decoparts).StopSpriteAnimation();
			((DeptSpring)decoparts).RequestStopBGM();
			((DeptSpring)decoparts).Finish(routineParam.useMask);
		}

		//通常Routineを走らせる
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		//初期化
		routineParam = (DeptSpring.RoutineParam)param_;
		spring = (DeptSpring)decoparts;

		//補正を含む、ポイントを取得
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 actionPosition = basePosition + routineParam.actionPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;

		//処理を開始
		playing = true;

		//非アクティブ化
		animeManager.SetActiveShadow(false);

		//ジャンプして移動をする
		character.Direction = (Character.DIRECTION)(
				(((entryPosition.x < middlePosition.x) ? 1 : 0) << 0) | (0 << 1)
		);
		PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		//乗る位置まで移動する処理に変更
		character.Direction = (Character.DIRECTION)(
				(((entryPosition.x < actionPosition.x) ? 1 : 0) << 0) | (0 << 1)
		);

		//パルテナ式に
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, actionPosition);
		yield return null;

		//BGM再生
		spring.RequestPlayBGM();
		yield return null;

		//アニメーション再生
		spring.PlaySpriteAnimation();

		//ループして繰り返す
		animeManager.PlayLoop(CharaAnime.Sit);

		//少しして止める
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(
				routineParam.minActionTime, routineParam.maxActionTime));
		yield return null;

		//立ち上がって中間地点に戻る
		//立ち上がってから移動
		PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition);
		yield return null;

		//切り上げとめんどいので同期する
		spring.StopSpriteAnimation();
		spring.RequestStopBGM();

		//入り口まで移動する
		character.Direction = (Character.DIRECTION)(
				(((entryPosition.x < actionPosition.x) ? 0 : 1) << 0) | (1 << 1)
		);
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		playing = false;

		//完全に終了
		yield return null;
	}
}
