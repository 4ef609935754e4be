/*
 * Moves a character through a pond decoration. Every point is the decoration's local position plus
 * a parameter offset, and the character first runs to the jump start. If isSit is set, it jumps to
 * a landing point, sits for a random time and jumps out to the finish point. Otherwise it hops
 * through the three jumpPoint entries to the finish point. Each hop plays Jump1 until it stops,
 * moves along a quadratic Bezier during Jump2, snaps to the curve end and plays Jump3. The shadow
 * is hidden from the first Jump2 until the last landing, and both branches end by walking to the
 * exit point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BigPond : CharacterState_DecopartsBase
{
	/// <summary>
	/// パラメータ
	/// </summary>
	private BigPond.RoutineParam	routineParam;

	private Vector3	defaultPosition = Vector3.zero;	// EditorでTransform直接いじったりしたら初期値どこいったのか解らなくなるから退避しておく



	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_BigPond( Character chara, CharacterAnimeManager anime )
		: base(chara,  anime, CharacterState.Decoparts_BigPond)
	{
	}
	
	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null ) ( ( BigPond )( object )decoparts ).Finish( routineParam.useFlag );
	}



	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		playing = false;
		// Stops the performance and releases the decoration with the same useFlag that OnFinished
		// passes.
		if( decoparts != null ) ( ( BigPond )( object )decoparts ).Finish( routineParam.useFlag );

		yield return null;
    }



	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{		
		routineParam = ( BigPond.RoutineParam )param_;
		var bigpond = ( BigPond )( object )decoparts;

		{
			defaultPosition = GetPosition();
		}

		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 jumpStartPoint = decoparts.transform.localPosition + routineParam.jumpStartPoint;
		// Exactly three jump points are read, so jumpPoint must hold at least three offsets.
		Vector3[] jumpPoint = new Vector3[]{
			decoparts.transform.localPosition + routineParam.jumpPoint[0],
			decoparts.transform.localPosition + routineParam.jumpPoint[1],
			decoparts.transform.localPosition + routineParam.jumpPoint[2]
		};
		Vector3 jumpFinishPoint = decoparts.transform.localPosition + routineParam.jumpFinishPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		Vector3 sitPosition = decoparts.transform.localPosition + routineParam.sitPoint;
		Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;

		// 演出中フラグ
		playing = true;

		// 池に飛び込む
		GotoRunningLinerNoNormalize(jumpStartPoint, false);
		yield return null;

		// isSit chooses between one jump in and out with a rest, and the four-hop route through
		// jumpPoint.
		if( routineParam.isSit )
		{
			// じっと待機
			// ジャンプ

			// beizer( ２次 )作成
			Bezier2 bezier = new Bezier2
			(
				jumpStartPoint,
				( jumpStartPoint + landingPosition ) * 0.5f + Character.JumpVector * 2f,
				landingPosition
			);

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ予備動作
			animeManager.Play( CharaAnime.Jump1 );
			
			// Polls every frame until the wind-up clip stops, so the jump only starts once Jump1
			// has fully played.
			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// 影を外す
			animeManager.SetActiveShadow( false );

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			float time = animeManager.GetAnimeLength( CharaAnime.Jump2 );
			float t = 0.0f;
			// This loop runs while the clip plays, not for a fixed time. Clamp01 holds the
			// character at the curve end if Jump2 runs longer than its reported length: time 0.5
			// with t 0.6 gives alpha 1.
			while( animeManager.IsPlaying() )
			{
				float alpha = Mathf.Clamp01( t / time );

				SetPosition( bezier.GetPointAtTime( alpha ) );

				t += Time.deltaTime;

				yield return null;
			}
			// The last frame's t may not reach time, so the end point is set explicitly.
			SetPosition( bezier.GetPointAtTime( 1.0f ) );
			// The decoration plays its landing and ripple effects only once the character is on
			// the landing point.
			bigpond.LandingAnimation();
			bigpond.PlayRipple();

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// 待機
			animeManager.Play( CharaAnime.Jump3 );

			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			// ( 突然アイドルに切り替わると違和感があるから、座りモーションをここに挟む )
			animeManager.PlayLoop( CharaAnime.Sit );	// 座りモーション

			// The sitting spot is separate from the landing point; the character is moved back to
			// the landing point before jumping out.
			SetPosition( sitPosition );

			// 滞在
			float time_sit = UnityEngine.Random.Range( routineParam.minSitTime, routineParam.maxSitTime ); 
			float t_sit = 0.0f;
			// This stay has no RequestingAbort check, so it always lasts the full random time.
			while( time_sit > t_sit )
			{
				t_sit += Time.deltaTime;
				
				yield return null;
			}

			SetPosition( landingPosition );

			bezier = new Bezier2
			(
				landingPosition,
				( landingPosition + jumpFinishPoint ) * 0.5f + Character.JumpVector * 2f,
				jumpFinishPoint
			);

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ予備動作
			animeManager.Play( CharaAnime.Jump1 );
			
			while( animeManager.IsPlaying() )
			{
				yield return null;
			}
			// Called after the wind-up and before take-off, so the decoration reacts as the
			// character leaves the landing point.
			bigpond.LandingAnimation();

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			time = animeManager.GetAnimeLength( CharaAnime.Jump2 );
			t = 0.0f;
			while( animeManager.IsPlaying() )
			{
				float alpha = Mathf.Clamp01( t / time );

				SetPosition( bezier.GetPointAtTime( alpha ) );

				t += Time.deltaTime;

				yield return null;
			}
			SetPosition( bezier.GetPointAtTime( 1.0f ) );

			// 方向転換
			SetDirection( false );
			character.SetFront();
			// 影を戻す
			animeManager.SetActiveShadow( true );

			// 待機
			animeManager.Play( CharaAnime.Jump3 );

			while( animeManager.IsPlaying() )
			{
				yield return null;
			}
		}
		else
		{
			// まんまる８の字ジャンプ

			// beizer( ２次 )作成
			Bezier2 bezier = new Bezier2
			(
				jumpStartPoint,
				( jumpStartPoint + jumpPoint[ 0 ] ) * 0.5f + Character.JumpVector * 2f,
				jumpPoint[ 0 ]
			);

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ予備動作
			animeManager.Play( CharaAnime.Jump1 );
			
			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// 影を外す
			animeManager.SetActiveShadow( false );

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			float time = animeManager.GetAnimeLength( CharaAnime.Jump2 );
			float t = 0.0f;
			while( animeManager.IsPlaying() )
			{
				float alpha = Mathf.Clamp01( t / time );

				SetPosition( bezier.GetPointAtTime( alpha ) );

				t += Time.deltaTime;

				yield return null;
			}
			SetPosition( bezier.GetPointAtTime( 1.0f ) );

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// 待機
			animeManager.Play( CharaAnime.Jump3 );

			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			bezier = new Bezier2
			(
				jumpPoint[ 0 ],
				( jumpPoint[ 0 ] + jumpPoint[ 1 ] ) * 0.5f + Character.JumpVector * 2f,
				jumpPoint[ 1 ]
			);

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ予備動作
			animeManager.Play( CharaAnime.Jump1 );
			
			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			time = animeManager.GetAnimeLength( CharaAnime.Jump2 );
			t = 0.0f;
			while( animeManager.IsPlaying() )
			{
				float alpha = Mathf.Clamp01( t / time );

				SetPosition( bezier.GetPointAtTime( alpha ) );

				t += Time.deltaTime;

				yield return null;
			}
			SetPosition( bezier.GetPointAtTime( 1.0f ) );

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// 待機
			animeManager.Play( CharaAnime.Jump3 );

			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			bezier = new Bezier2
			(
				jumpPoint[ 1 ],
				( jumpPoint[ 1 ] + jumpPoint[ 2 ] ) * 0.5f + Character.JumpVector * 2f,
				jumpPoint[ 2 ]
			);

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ予備動作
			animeManager.Play( CharaAnime.Jump1 );
			
			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			time = animeManager.GetAnimeLength( CharaAnime.Jump2 );
			t = 0.0f;
			while( animeManager.IsPlaying() )
			{
				float alpha = Mathf.Clamp01( t / time );

				SetPosition( bezier.GetPointAtTime( alpha ) );

				t += Time.deltaTime;

				yield return null;
			}
			SetPosition( bezier.GetPointAtTime( 1.0f ) );

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// 待機
			animeManager.Play( CharaAnime.Jump3 );

			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			bezier = new Bezier2
			(
				jumpPoint[ 2 ],
				( jumpPoint[ 2 ] + jumpFinishPoint ) * 0.5f + Character.JumpVector * 2f,
				jumpFinishPoint
			);

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ予備動作
			animeManager.Play( CharaAnime.Jump1 );
			
			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			// 方向転換
			SetDirection( false );
			character.SetFront();

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			time = animeManager.GetAnimeLength( CharaAnime.Jump2 );
			t = 0.0f;

			while( animeManager.IsPlaying() )
			{
				float alpha = Mathf.Clamp01( t / time );

				SetPosition( bezier.GetPointAtTime( alpha ) );

				t += Time.deltaTime;

				yield return null;
			}
			SetPosition( bezier.GetPointAtTime( 1.0f ) );

			// 方向転換
			SetDirection( false );
			character.SetFront();
			// 影を戻す
			animeManager.SetActiveShadow( true );

			// 待機
			animeManager.Play( CharaAnime.Jump3 );

			while( animeManager.IsPlaying() )
			{
				yield return null;
			}

			// 歩きポイントに行く
		}

		// Both branches reach this walk, so the character always leaves through the exit point
		// unless the routine is stopped earlier.
		GotoWalkLinerNoNormalize( exitPosition );
	}
}
