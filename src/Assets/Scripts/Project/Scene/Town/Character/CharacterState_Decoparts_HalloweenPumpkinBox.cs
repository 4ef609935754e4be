/*
 * Drives a character hiding in a Halloween pumpkin box. It opens the lid and jumps in, then a
 * percentage roll picks one of two modes. In sleep mode the character naps inside, and the lid may
 * close while the box rocks for a while. In jump mode the lid closes, the character fidgets, rides
 * the lid's jump animation upward and crouches again. Both modes end with a jump out along a
 * quadratic Bezier curve to the exit point, then the lid closes and Finish is called. OnFinished
 * walks back to the saved start position and re-enables the shadow that jump mode turns off.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// ハロウィンテーマのひっくり返したパンプキンボックスの制御
/// </summary>
public class CharacterState_Decoparts_HalloweenPumpkinBox : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set at the start of DecopartsRoutine. It stays Vector3.zero if OnFinished runs before the
	/// routine.
	/// </summary>
	private Vector3		defaultPosition = Vector3.zero;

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
	public CharacterState_Decoparts_HalloweenPumpkinBox(Character chara, CharacterAnimeManager anime) : base(chara,anime,CharacterState.Decoparts_HalloweenPumpkinBox)
	{
	}


	/// <summary>
	/// 当該制御での処理終了時の処理
	/// </summary>
	public override void OnFinished()
	{
		//元の位置に歩いて戻る
		base.GotoWalkLiner( defaultPosition );
		// Jump mode turns off the shadow collision, so it is switched back on here whichever mode
		// ran.
		animeManager.SetActiveShadow( true );

		base.OnFinished();
	}

	//-----------------------------------------
	//
	// Protected/Privateメソッド群
	//
	//-----------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		//すぐに終わらないように、再帰的にコルーチンを起動させる
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		// When the box is moved, the visit is cut short: playing is cleared and the component is
		// finished after the base moving routine is queued.
		playing = false;

		if( decoparts != null )
		{
			((HalloweenPumpkinBox)decoparts).Finish();
		}

		yield return null;
	}

	/// <summary>
	/// パンプキンボックスの制御
	/// </summary>
	/// <param name="param_">パラメータ</param>
	/// <param name="resumed">レジューム中か</param>
	/// <returns>コルーチン</returns>
	protected override IEnumerator DecopartsRoutine(System.Object param_,  bool resumed )
	{
		//キャラに行動を行わせる
		//パラメータ
		HalloweenPumpkinBox.RoutineParam	routineParam = (HalloweenPumpkinBox.RoutineParam)param_;
		//装飾品のスクリプト
		HalloweenPumpkinBox pool = (HalloweenPumpkinBox)decoparts;

		//開始位置を保存
		defaultPosition = GetPosition();

		//入口位置（絶対位置）
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		//ジャンプ位置（絶対位置）
		Vector3 jumpPosition  = decoparts.transform.localPosition + routineParam.jumpPoint;
		//休息位置（絶対位置）
		Vector3 sleepPosition = decoparts.transform.localPosition + routineParam.sleepPoint;
		//出口位置（絶対位置）
		Vector3 exitPosition  = decoparts.transform.localPosition + routineParam.exitPoint;

		//オブジェクトのアニメーション
		Animation pumpkinBox_LidAnimation	= routineParam.pumpkinBox_LidAnimation;
		Animation parentAnimation			= routineParam.parentAnimation;
		// The two time ranges are used crosswise below. closeMinTime..closeMaxTime sets how long
		// the character sleeps, and sleepingMinTime..sleepingMaxTime sets how long the lid stays
		// shut.
		float sleepMinTime					= routineParam.sleepingMinTime;
		float sleepMaxTime					= routineParam.sleepingMaxTime;
		float closeMinTime					= routineParam.closeMinTime;
		float closeMaxTime					= routineParam.closeMaxTime;
		int sleepCloseLibRate				= routineParam.sleepLibCloseRate;
		int jumpRate						= routineParam.jumpRate;

		//遊びトリガー
		playing = true;

		//キャラクターが見える
		UpdateCharacterDivision( true );

		//蓋オープン
		pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_open" );

		yield return null;

		//後ろ向いてジャンプ
		SetDirection(true);
		character.SetBack();

		//飛ぶ位置
		PlayJumpMotionAsync( jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );

		// After the jump, an int roll of 0..99 picks the mode: values above jumpRate sleep and the
		// rest jump. For example, jumpRate 30 sleeps on 31..99 (69%) and jumps on 0..30 (31%).
		yield return null;

		//どちらのモードか決める
		int j_rate = UnityEngine.Random.Range( 0 , 100);

		//寝るモード
		if( j_rate > jumpRate )
		{
			//キャラを寝る位置へ移動
			SetPosition(sleepPosition);

			//キャラは最前から寝る
			SetDirection(false);
			character.SetFront();

			//寝室に入るアニメを再生
			animeManager.Play(CharaAnime.SleepBegin);

			//寝室アニメに入室し終わるまで待機
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			//寝る時間を決める
			float sleep_time = UnityEngine.Random.Range( closeMinTime , closeMaxTime);
			// The lid closes when a second 0..99 roll is below sleepLibCloseRate; for example,
			// rate 40 closes it 40% of the time. The lid-closed wait does not advance
			// sleep_deltatime, so in that case the total nap is close_time plus sleep_time.
			float sleep_deltatime =0;

			//寝るアニメ起動
			animeManager.PlayLoop(CharaAnime.Sleeping);

			//蓋動作 通常は蓋が開いた状態
			int s_rate = UnityEngine.Random.Range( 0 , 100);

			// 寝ている時間中 蓋閉じる確率(%)
			if( s_rate < sleepCloseLibRate )
			{
				//蓋を閉じる
				pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_close" );

				//ゆれゆれアニメ再生
				parentAnimation.Play("HalloweenPumpkinBoxAnimation");

				//蓋閉じる時間を決める
				float close_time = UnityEngine.Random.Range(sleepMinTime , sleepMaxTime);
				float close_deltatime = 0;

				//蓋を閉じている間はゆれゆれ
				while (close_deltatime < close_time)
				{
					//時間を加算
					close_deltatime += Time.deltaTime;

					yield return null;
				}

				//ゆれゆいアニメ停止
				parentAnimation.Stop();

				//蓋を開ける
				pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_open" );

				//蓋 開けるの待ち
				if( pumpkinBox_LidAnimation.isPlaying )
				{
					// Waits a single frame, and only when the open animation is still playing.
					yield return null;
				}
			}

			//蓋を閉じないなら寝てる時間を待つ

			//寝てる時間だったら
			while (sleep_deltatime <  sleep_time)
			{
				//時間を加算
				sleep_deltatime += Time.deltaTime;

				yield return null;
			}

			//起きアニメ
			animeManager.Play(CharaAnime.SleepEnd);

			//起きアニメの完了待ち
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
		}
		//ジャンプモード
		else
		{

			//もぞもぞモード
			animeManager.PlayLoop(CharaAnime.Crouch);
			// Crouch loops while the lid closes. The loop below waits for the _close clip by name.
			pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_close" );

			//蓋を閉じる完了待ち
			while (pumpkinBox_LidAnimation.IsPlaying( pumpkinBox_LidAnimation.name + "_close" ) )
			{
				yield return null;
			}

			//もぞもぞしている時間を決める
			float mozomozotime = UnityEngine.Random.Range(3.0f, 6.0f);
			// Fidget for a random 3 to 6 seconds.
			float mozomozodeltatime = 0;

			//もぞもぞしている
			while (mozomozodeltatime < mozomozotime)
			{
				//時間を加算
				mozomozodeltatime += Time.deltaTime;

				yield return null;
			}

			//影の当たり判定消失
			animeManager.SetActiveShadow( false );

			//にゃんこ出発
			{
				//にゃんこ立ち上がるアニメ再生
				pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_jump" );

				//キャラは最前から
				SetDirection(false);
				character.SetFront();

				//ジャンプアニメ再生
				animeManager.Play(CharaAnime.Jump2);

				// Starting height of the character. The lift below never goes beneath it.
				float nyankodefaultpos = character.transform.localPosition.y;
				float time_j = 0;
				//ジャンプアニメ再生中は座標取得
				while (pumpkinBox_LidAnimation.IsPlaying( pumpkinBox_LidAnimation.name + "_jump" ))
				{
					//時間を加算
					time_j += Time.deltaTime;

					//最初の方だけ高く飛ぶ
					float y = 0;

					// Height follows the lid's world y minus 3.5, clamped between the start height
					// and the lid's own y. For example, start 0 with the lid at 5 gives 1.5, while
					// the lid at 2 gives -1.5, which is clamped up to 0.
					y = pumpkinBox_LidAnimation.transform.position.y - 3.5f;

					//今のY座標を調整
					y = Mathf.Clamp( y , nyankodefaultpos , pumpkinBox_LidAnimation.transform.position.y );

					//キャラクタ位置を決定
					Vector3 pos = new Vector3( character.transform.localPosition.x , y , character.transform.localPosition.z );

					//キャラ移動位置確定
					SetPosition( pos );

					// Once the height is back at the start and more than one second has passed,
					// the character snaps to jumpPosition and crouches. This check repeats on
					// every remaining frame of the clip.
					Debug.Log("time_j:" + time_j);

					//Y座標が初期位置にあり1秒経過したら 「ジャンプそのままでしゃがみ」に切り替える
					if( y == nyankodefaultpos && time_j > 1.0f)
					{
						//しゃがみ位置へ移動
						SetPosition(jumpPosition);

						//しゃがむアニメ再生
						animeManager.Play(CharaAnime.Crouch);
					}

					yield return null;
				}

				//一旦勝手に開いた蓋を閉じるまで待機
				float yointime = UnityEngine.Random.Range(2.0f , 4.0f);
				// Pause for a random 2 to 4 seconds while the lid settles.
				float yoindeltatime = 0;

				//蓋がしまるまでもぞもぞしている
				while (yoindeltatime < yointime)
				{
					//時間を加算
					yoindeltatime += Time.deltaTime;

					yield return null;
				}

				//もう一回「しゃがみ」
				SetPosition(jumpPosition);
				animeManager.Play(CharaAnime.Crouch);

				//起きアニメの完了待ち
				while (animeManager.IsPlaying())
				{
					yield return null;
				}

				//蓋開ける
				pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_open" );

				//蓋開ける完了待ち
				while (pumpkinBox_LidAnimation.isPlaying)
				{
					yield return null;
				}

			}

			//止まる
			yield return null;
		}

		/*
		 * ポイントから脱出時
		 */

		//すぐに脱出すると蓋がおもちゃより早く閉まるので多少待つ
		yield return null;

		//指定点へ行くベジエ作成
		Bezier2 bezier = new Bezier2( jumpPosition, ( jumpPosition + exitPosition )*0.5f + Character.JumpVector*2.0f, exitPosition );

		//キャラは最前から
		SetDirection(false);
		character.SetFront();

		//ジャンプアニメ再生
		animeManager.Play(CharaAnime.Jump1);

		//ジャンプアニメ再生中は座標取得
		while (animeManager.IsPlaying())
		{
			yield return null;
		}



		//キャラは最前から
		SetDirection(false);
		character.SetFront();

		//ジャンプアニメ再生
		animeManager.Play(CharaAnime.Jump2);
		// Jump2's clip length times the arc. rate is elapsed time divided by that length, clamped
		// to 0..1. It feeds the Bezier, which runs from jumpPosition through the midpoint of the
		// jump and exit points raised by twice Character.JumpVector, and ends at exitPosition. If
		// the clip stops before rate reaches 1, the SetPosition(exitPosition) after the loop snaps
		// the character to the end.
		float time = animeManager.GetAnimeLength( CharaAnime.Jump2 );

		float currentTime = 0;

		//ジャンプアニメ再生中は座標取得
		while (animeManager.IsPlaying())
		{
			float rate = Mathf.Clamp01( currentTime/time );

			SetPosition(bezier.GetPointAtTime( rate ));
			currentTime += Time.deltaTime;

			yield return null;
		}


		//点に戻る

		//決まった位置へ
		SetPosition(exitPosition);

		//キャラは最前から
		SetDirection(false);
		character.SetFront();

		//乗るアニメ再生
		animeManager.Play(CharaAnime.Jump3);

		//ジャンプアニメ再生中は待つ
		while (animeManager.IsPlaying())
		{
			yield return null;
		}

		yield return null;

		// 蓋を閉じる
		pumpkinBox_LidAnimation.Play( pumpkinBox_LidAnimation.name + "_close" );

		// playing is cleared and Finish is called before the walk to exitPosition is requested.
		// OnDecopartsMoving does the same when the box is moved.
		playing = false;

		//完了処理呼び出し
		if( decoparts != null )
		{
			((HalloweenPumpkinBox)decoparts).Finish();
		}

		//点へ戻る（歩くのでノーマライズしない）
		GotoWalkLinerNoNormalize( exitPosition );

		yield return null;

	}

	/// <summary>
	/// キャラクターの番号・表示方向を更新する
	/// </summary>
	/// <param name="IsEnteringRoom">部屋に入るかどうか</param>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Same layout as the house version with the sides swapped. Entering shows the back view
		// turned right when TurnFlag is set. Leaving shows the front view turned left.
		if (IsEnteringRoom)
		{
			//キャラクターを後ろ向きに
			character.SetBack();

			if (objManager.TurnFlag)
			{
				//キャラクターを右向きに
				character.SetRight();
			}
			else
			{
				//キャラクターを左向きに
				character.SetLeft();
			}
		}
		else
		{
			//キャラクターを正面向きに
			character.SetFront();

			if (objManager.TurnFlag)
			{
				//キャラクターを左向きに
				character.SetLeft();
			}
			else 
			{
				//キャラクターを右向きに
				character.SetRight();
			}
		}
	}
}
