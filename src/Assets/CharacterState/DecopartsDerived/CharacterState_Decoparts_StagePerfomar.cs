using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Performer at a stage decoration. It waits for visitors, plays the shared program with the other
/// performers, repeats on encore and leaves on abort.
/// </summary>
public class CharacterState_Decoparts_StagePerfomer :
	CharacterState_DecopartsBase
{
	/// <summary>
	/// These are bit values. The Stanby_ names alias existing bits, and Any_PerformanceMask
	/// combines the four performance phases.
	/// </summary>
	public enum ae
	{
		Wait			= 1 <<  0,
		StartPerformance= 1 <<  1,
		StandBy			= 1 <<  2,
		NowPerformance	= 1 <<  3,
		EndPerformance	= 1 <<  4,
		Move			= 1 <<  5,
		Abort			= 1 <<  6,
		Stanby_WalkToStageStart = StartPerformance, Stanby_WaitToPerformance = StandBy,
		Any_PerformanceMask = StartPerformance | StandBy | NowPerformance | EndPerformance,
	}

	Stage stage;
	Stage.RoutineParam param;
	Stage.Performer performer;
	Stage.Performance performance;

	public bool AbortPerformance;

	Character leaveChara;
	bool encore;

	GameObject micstand;

	public CharacterState_Decoparts_StagePerfomer(
		Character chara,
		CharacterAnimeManager anime
		) :
	base(chara, anime, CharacterState.Decoparts_StagePerfomer)
	{
	}

	/// <summary>
	/// Moving the decoration ends the show, so the BGM stops and the mic stand is hidden before the
	/// performer leaves.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving(){
		// 退場するので BGM を止める
		if(stage != null){
			stage.StopStageBGM();
		}
		_InactiveMicstand();

		// 怒った顔か悲しい顔で立ち去る
		PlayAngryOrHeartBrokenAnimeAsync();											yield return null;

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());							yield return null;
	}

	public
	override
	void
	OnFinished()
	{
		// おそらく来ないはずだけど呼ばれた時用
		QuitState = true;

		if (stage != null){
			_Release();
		}

		base.OnFinished();
	}

	public ae PerformerState { get; private set; }

	public
	void
	StartPerformance(Stage.Performance performance)
	{
		this.performance = performance;
		PerformerState = ae.StartPerformance;
	}

	public
	void
	NotifyLeave(CharacterState_Decoparts_StagePerfomer target)
	{
		leaveChara = target.character;
	}

	public bool QuitState { get; private set; }
	/// <summary>
	/// When the stage reports performers full, this hands over to GotoDecoparts unless an abort is
	/// already pending, then quits.
	/// </summary>
	void _CheckFull(){
		if(!stage.FullPerformer(performer)){
			return;
		}
		if(!RequestingAbort()){
			ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager));
			QuitCurrentState();
		}
	}

	protected
	override
	IEnumerator
	DecopartsRoutine(
		object param_,
		bool resumed
		)
	{
		stage = (Stage) decoparts;
		param = (Stage.RoutineParam) param_;

		PerformerState = ae.Wait;

		performer = stage.AssignPerformer(character, this);
		// With no free performer slot, this goes back to GotoDecoparts (unless aborting) and
		// quits.
		if(performer == null){
			if(!RequestingAbort()){
				ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager));
				yield return null;
			}
			QuitCurrentState();
			yield return null;
		}

		// This repeats only if Encore() was called during the last performance. _Performance
		// clears encore at its start, so every encore must be requested again.
		do{
			RunAsyncAndBlockedResume(_Wait());										yield return null;
			RunAsyncAndBlockedResume(_Performance());								yield return null;
			if(encore){
				// アンコール
				GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerRepeatRoute), false);		yield return null;
				GotoRunningLinerNoNormalize(stage.GetPerformerWaitPoint(performer), false, 1.0f);	yield return null;
				PlayAnimeAsync(CharaAnime.FarmCare, false);							yield return null;
			}
			_CheckFull();															yield return null;
		}while(encore && !RequestingAbort());
	}

	public
	void
	Encore()
	{
		encore = true;
	}

	IEnumerator
	_Performance()
	{
		encore = false;

		GotoRunningLinerNoNormalize(decoparts.TransformPoint(stage.perfomerInRoute), false);yield return null;
		// 画面中央へgoto
		int performerIndex = performer.index;
		GotoRunningLinerNoNormalize(TransformPoint(performance.startPoint[performerIndex]), false, 1.0f);						yield return null;
		SetLookDirection(stage.GetVisitorCenter());
		// The side facing the visitors is captured once. Each action's left flag flips the
		// character relative to it.
		bool visitorIsLeft = Character.IsLeft(character.Direction);
		// 身だしなみ
		PlayLoop(CharaAnime.Wait);
		// 遷移したのを受け取る人がいるはずだから、Stateの遷移を受け取る状態にあることを伝える
		PerformerState = ae.StandBy;

		// performerIDがわかるのでどのマイクスタンドを使っているかわかる
		// そのマイクスタンドを有効化する
		stage.EntryPerformer = false;
		// EntryPerformer is cleared once a performer reaches its start point, and visitors cheer
		// only while it is set.
		_ActiveMicstand();

		// ほかの出演者の準備が終わるまで待機
		while(
			!stage.IsAllStandby() &&
			!RequestingAbort() &&
			leaveChara == null &&
			!AbortPerformance)
		{
			yield return null;
		}

		yield return null;
		WaitAsync(1.0f);																									yield return null;
		// ここから演目スタート（演目構造体を使用する）
		bool isSinger = stage.IsSinger(performer);
		int actionIndex = 0;
		// With performance.loopCount = 2 the order is first actions, loop actions twice, last
		// actions, then the end.
		int loopCount = -1;		// 初回前にインクリメントするので
		List<Stage.PerformerAction> actions = isSinger ? performance.singerFirstActions: performance.firstActions;;

		// まず BGM を再生させる
		stage.PlayStageBGM();
		PerformerState = ae.NowPerformance;
		while(true){
			// The slot is released here only on an abort request. Other exits leave release to
			// OnFinished.
			if(leaveChara != null || AbortPerformance || RequestingAbort()){
				if(RequestingAbort()){
					// 画面遷移で消された場合にスロットを解放
					stage.NotifyLeave(this);
				}
				stage.StopStageBGM();

				AbortPerformance = true;
				if(leaveChara != null){
					PlayLoop(CharaAnime.Heartbroken2);
					float time = 0.0f;
					// After a partner leaves, this performer faces them for up to 5 seconds.
					while(time < 5.0f && !RequestingAbort()){
						time += Time.deltaTime;
						SetLookDirection(leaveChara.transform.localPosition);										yield return null;
					}
				}
				_InactiveMicstand();

				// 終了モーションとして下がりながら帰る
				if(!RequestingAbort()){
					// The repeat count grows with performerIndex.
					PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex, false);			yield return null;
					// 悲しみながら帰る
					foreach(Vector3 p in TransformPoint(stage.perfomerOutRoute)){
						SetLookDirection(p);
						PlayLoop(CharaAnime.HeartbrokenWalk);
						Vector2 t = p - GetPosition();
						// Walk time is distance over WalkSpeed, so 3 units at speed 1.5 takes 2
						// seconds.
						float time = (t).magnitude / character.WalkSpeed;
						MoveLinearAsyncWithTime(p, time);										yield return null;
					}
				}
				else{
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);	yield return null;
				}

				QuitCurrentState();															yield return null;
				break;
			}

			// Every action list must be non-empty, because index 0 is read before any count check.
			Stage.PerformerAction action = actions[actionIndex];
			character.SetLeftOrRight(visitorIsLeft != action.left);
			// A loopCount of zero or less still plays the anime once.
			int loop = Mathf.Max(1, action.loopCount);
			while(loop > 0 && !RequestingAbort() && leaveChara == null && !AbortPerformance){
				PlayAnimeAsync(action.anime, false);											yield return null;
				--loop;
			}
			++actionIndex;
			if(actionIndex == actions.Count){
				// アクションが一周したのでカウントする
				++loopCount;
				actionIndex = 0;
				if(loopCount < performance.loopCount){
					// ループアクション
					actions = isSinger ? performance.singerLoopActions : performance.loopActions;
				}
				else if(loopCount == performance.loopCount){
					// 最終アクション
					actions = isSinger ? performance.singerLastActions: performance.lastActions;
				}
				else{
					// 演目終了
					stage.StopStageBGM();
					PerformerState = ae.EndPerformance;
					// 終了モーションとして下がりながら帰る
					PlayAnimeAsync(CharaAnime.Wait, false);						yield return null;

					_InactiveMicstand();

					if(stage.GetVisitors() > 0){
						// 客ありだったら袖へ帰る
						PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false);			yield return null;
					}
					else{
						// 誰もいなかったから他の人の演技を見守る
						_LookAtherPerformer();
						PlayAnimeAsync(CharaAnime.GladMute2, 5, false);						yield return null;
					}
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerOutRoute), false);	yield return null;
					GotoRunningLinerNoNormalize(TransformPoint(stage.perfomerLastPoint[performerIndex]), false, 1.0f);	yield return null;
					if(!encore && stage.GetVisitors() > 0){
						if(UnityEngine.Random.Range(0, 100) < 50){
							PlayAnimeAsync(CharaAnime.FarmCare , false);			yield return null;
						}
						else{
							PlayAnimeAsync(CharaAnime.Glad, 3, false);				yield return null;
						}
					}
					break;
				}
			}
			yield return null;
		}
		// Both the abort path and the normal end reach this point.
		PerformerState = ae.EndPerformance;
	}

	IEnumerator
	_Wait()
	{
		PerformerState = ae.Wait;

		// 登場位置で待機
		SetLookDirection(stage.GetVisitorCenter());
		animeManager.PlayLoop(CharaAnime.Wait);
		// The performer waits up to 30 seconds for visitors and plays SurpriseMute every 5
		// seconds. Past the limit it keeps waiting only while visitors exist.
		float actionInterval = 5.0f, actionTimer = 0.0f, waitLimit = 30.0f;
		while(
			!RequestingAbort() &&
			PerformerState == ae.Wait &&
			(
				waitLimit > 0 ||
				stage.ExistVisitor()
			)
		)
		{
			float dt = Time.deltaTime;
			actionTimer += dt;
			waitLimit -= dt;

			// Move marks this tick. If StartPerformance() changes the state during a yield, the
			// check below does not reset it to Wait, and the loop ends.
			PerformerState = ae.Move;

			// 準備中のアクション
			if(actionTimer > actionInterval){
				PlayAnimeAsync(CharaAnime.SurpriseMute, false);					yield return null;
				PlayLoop(CharaAnime.Wait);
				actionTimer -= actionInterval;
			}

			// 微妙にずれながら立っておく
			Vector3 waitPoint = stage.GetPerformerWaitPoint(performer);
			if((GetPosition() - waitPoint).sqrMagnitude > 0.01f){
				base.GotoWalkLiner(waitPoint);										yield return null;
				PlayLoop(CharaAnime.Wait);
			}

			// 待機中の人がまだいる？
			if(PerformerState == ae.Move){
				PerformerState = ae.Wait;
			}

			_CheckFull();
			SetLookDirection(stage.GetVisitorCenter());										yield return null;
		}

		// Aborting happens only on an abort request, or on timeout with no visitors.
		if(RequestingAbort() || (waitLimit < 0 && !stage.ExistVisitor())){
			PerformerState = ae.Abort;

			_Release();
			// 王になにかあったから出演者は悲しんで帰る
			if(RequestingAbort()){
				PlayAngryOrHeartBrokenAnimeAsync();							yield return null;
			}
			else{
				PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);			yield return null;
			}

			QuitCurrentState();												yield return null;
		}
	}

	void
	_Release()
	{
		if(performer != null && stage != null){
			stage.ReleasePerformer(performer);
		}
	}
	void
	_ActiveMicstand()
	{
		micstand = stage.SetActiveMicstand(performer);
	}
	void
	_InactiveMicstand()
	{
		// This is null when the stand was never activated or is already hidden, so repeat calls do
		// nothing.
		if(micstand == null){
			return;
		}
		stage.SetInactiveMicstand(micstand);
		micstand = null;
	}

	void _LookAtherPerformer(){
		List<Stage.Performer> performers = stage.GetPerformers();

		// With one performer or none, there is nobody else to look at.
		if(performers.Count <= 1){
			return;
		}
		// This makes up to five random picks and skips itself. If every pick hits itself, no
		// direction is set.
		for(int i = 0; i < 5; ++i){
			Stage.Performer other = performers[UnityEngine.Random.Range(0, performers.Count)];
			if(other == performer){
				continue;
			}
			if(other != null && other.chara != null){
				SetLookDirection(other.chara.transform.localPosition);
			}
			break;
		}
	}
	void _PlaySing(){
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		if(!soundManager.IsPlayingSE(SoundManager.SE.Vocal))soundManager.Play(SoundManager.SE.Vocal, -1);
	}
}
