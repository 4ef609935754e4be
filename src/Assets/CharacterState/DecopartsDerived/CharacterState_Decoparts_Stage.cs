/*
 * Drives a character as a stage spectator: it claims a spot from the stage and runs to it. It
 * reacts to the show until a state abort, a performer abort or Quit, then reacts to any performer
 * abort and leaves by the nearest exit line. Action and Quit only store state (action, period,
 * quit), which the routine loop reads on each pass. OnFinished hands the spot back, so
 * AssignVisitor in the routine and ReleaseVisitor there stay paired.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Stage :
	CharacterState_DecopartsBase
{
	Stage stage;
	Stage.RoutineParam param;
	Stage.Visitor visitor;
	/// <summary>
	/// Reaction queued by Action; None means nothing is pending, and period is the time it must
	/// start before.
	/// </summary>
	Stage.VisitorAction action = Stage.VisitorAction.None;
	long period;
	bool quit;

	public CharacterState_Decoparts_Stage(
		Character chara,
		CharacterAnimeManager anime
		) :
	base(chara, anime, CharacterState.Decoparts_Stage)
	{
	}

	/// <summary>
	/// stage is still null if the routine never ran, and in that case no spot is released.
	/// </summary>
	public override
	void
	OnFinished()
	{
		playing = false;

		if (stage != null){
			stage.ReleaseVisitor(visitor);
		}

		SetNormalizePosition();
		base.OnFinished();
	}

	/// <summary>
	/// The default period_ of -1 becomes GameController.GetAfterTime(0.5f). A later call overwrites
	/// a reaction that has not played yet.
	/// </summary>
	public
	void
	Action(Stage.VisitorAction action_, long period_ = -1)
	{
		if(period_ == -1){
			period_ = GameController.GetAfterTime(0.5f);		//3->0.5に変更
		}

		action = action_;
		period = period_;
	}

	Vector3
	_TransformPoint(Vector3 p)
	{
		return stage.TransformPoint(p);
	}

	public
	void
	Quit()
	{
		quit = true;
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

		visitor = stage.AssignVisitor(character, this);
		if(visitor == null){
			PlayAnimeAsync(CharaAnime.Angry, false);						yield return null;
			// 見る場所がない人は帰る
			QuitCurrentState();												yield return null;
		}

		float actionInterval = UnityEngine.Random.Range(
			stage.minVisitorActionInterval,
			stage.maxVisitorActionInterval);

		playing = true;

		while(
			!RequestingAbort() &&
			!stage.IsPerformerAbort() &&
			!quit)
		{
			Vector3 target = stage.GetVisitorPosition(visitor);
			// This is a squared distance, so 0.001 means within about 0.032 units of the spot.
			if((target - GetPosition()).sqrMagnitude < 0.001f){		//目的地に付いているので待機

				if(action != Stage.VisitorAction.None){
					// 時間外なので動作したらおしまい
					if(GameController.GetNowTime() < period){
						RunAsyncAndBlockedResume(_Action()); 			yield return null;
					}
					// Cleared whether or not it played, so an expired request is dropped.
					action = Stage.VisitorAction.None;
				}
				else if(stage.EntryPerformer){							// 出演者の入場時
					// 歓声を上げる
					stage.PlayCheerSE();
					PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(1, 4), false);	yield return null;
					WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), true);						yield return null;
				}
				else{
					// Subtracts one frame's deltaTime per pass, while passes are spaced by the
					// 0.1–0.4 s wait below.
					actionInterval -= Time.deltaTime;
					if(
						stage.NowPerformance &&
						actionInterval < 0)
					{
						actionInterval = UnityEngine.Random.Range(
							stage.minVisitorActionInterval,
							stage.maxVisitorActionInterval);

						PlayAnimeAsync(CharaAnime.GladMute2 , false);				yield return null;
						PlayLoop(CharaAnime.Wait);
					}
				}

				WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f));				yield return null;
			}
			else{
				// Covers the first approach and any later change of the spot, then faces the
				// stage's look point.
				GotoRunningLinerNoNormalize(target, false, 1.0f);				yield return null;
				SetLookDirection(stage.GetLookPoint());
				animeManager.PlayLoop(CharaAnime.Wait);
			}
		}

		playing = false;

		// Range(0, 100) gives 0–99, so the reactions split 80% heartbroken, 10% angry and 10%
		// none.
		if(stage.IsPerformerAbort()){
			int random = UnityEngine.Random.Range(0, 100);
			if(random < 80){
				// すごく悲しそう
				PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);				yield return null;
			}
			else if(random < 90){
				// 切れる
				PlayAnimeAsync(CharaAnime.Angry, false);						yield return null;
			}
			else{
				// 悔しい（何もなし）
			}
		}

		// 来た方向に帰る
		RunAsyncAndBlockedResume(_Exit());										yield return null;
	}

	IEnumerator
	_Action()
	{
		switch(action){
		case Stage.VisitorAction.Glad:
			PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4), false);yield return null;
			break;


		case Stage.VisitorAction.AngryOrHeartBroken:
			PlayAngryOrHeartBrokenAnimeAsync();									yield return null;
			break;


		}
		PlayLoop(CharaAnime.Wait);
	}

	IEnumerator
	_Exit()
	{
		//出口検索
		Vector3 decoBasePosition = decoparts.transform.localPosition;
		// The position is made relative to the stage and passed through RevisionTurn so the exit
		// tables work in one layout.
		Vector2 charaPosition = (Vector2) stage.RevisionTurn(GetPosition() - decoBasePosition);
		// 外へ向かう方向ベクトル
		Vector2[] d = new Vector2[]{
			new Vector2(0.5f, 1.0f),
			new Vector2(0.5f, -1.0f),
			new Vector2(0.5f, 1.0f),
		};
		// 原点からのオフセット
		float[] t = new float[]{
			0,
			0,
			6.0f,
		};
		float eps = 0.001f;
		// 外へと出たのかのチェック
		float[,] limit = new float[,]{
			{-0.0f-eps, 2.5f+eps},
			{-6.0f-eps, 0+eps},
			{-6.0f-eps, -4.5f+eps},
		};
		// 外に向かう直線の方程式の係数
		float[,] coef = new float[,]{
			{0.5f, 0},
			{-0.5f, 0f},
			{0.5f, 6.0f},
		};
		// 出口と判断した物の中から帰る方向として近いものを採用する
		Vector2 nearExitPoint = Vector3.zero;
		float distance = float.MaxValue;
		for(int i = 0, end = d.Length; i < end; ++i){
			// 直線の方程式を解く
			float x = Vector2.Dot(d[i], charaPosition) + t[i];
			if(x < limit[i,0] || limit[i,1] < x){
				continue;
			}
			float y = coef[i,0] * x + coef[i,1];
			Vector2 p = new Vector2(x, y);
			float newDistance = (p - charaPosition).sqrMagnitude;
			// On a tie the later line wins. If every line is skipped, the exit stays at the stage
			// origin.
			if(newDistance > distance){
				continue;
			}
			nearExitPoint = p;
			distance = newDistance;
		}
		Vector3 exitPoint = stage.RevisionTurn(nearExitPoint);
		exitPoint += decoparts.transform.localPosition;
		exitPoint.z = exitPoint.y - 0.2f;		//めり込みを防ぐためのオフセット（key:B0F7024）
		GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);							yield return null;

		yield break;
	}
}
