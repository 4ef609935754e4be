/*
 * Runs one of three jungle gym visits, chosen by the animeType in the routine parameter: walking a
 * path through it, jumping down to sit, or jumping down to sleep. Every position is the
 * decoration's local position plus an offset from the parameter. DecopartsRoutine stores the
 * parameter and the character's Shadow sprite in fields. OnDecopartsMoving and OnFinished use them
 * to restore the shadow to full opacity, and OnDecopartsMoving also returns the character to the
 * entry point before the base moving routine runs.
 */
using System;
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_JungleGym : CharacterState_DecopartsBase
{
	private JungleGym.RoutineParam m_Param = null;
	/// <summary>
	/// Sprite of the character's child named Shadow, found in DecopartsRoutine. Sit and Sleeping
	/// make it fully transparent before their routines start.
	/// </summary>
	private exSprite m_Shadow = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	public CharacterState_Decoparts_JungleGym( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_JungleGym ) { }

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		// コラボ
		if( this.decoparts != null ) {
			JungleGym jg = ( JungleGym )( object )this.decoparts;
			// Releases the jungle gym with the parameter's useMask.
			jg.Finish( m_Param.useMask );
		}

		// 影
		if( m_Shadow != null ) {
			// Setting alpha back to 1 undoes the transparency set for Sit and Sleeping.
			m_Shadow.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影
		if( m_Shadow != null ) {
			m_Shadow.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		}

		// There is an entry point to return to only after DecopartsRoutine has stored a parameter.
		if( m_Param != null ) {
			Vector3 basePosition = this.decoparts.transform.localPosition;
			this.SetPosition( basePosition + m_Param.entryPoint );
		}

		// 先に出ていかせる
		this.RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	/// <summary>
	/// 専用ルーチン処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{
		this.m_Param = ( JungleGym.RoutineParam )_param;
		this.playing = true;


		exSprite shadow = this.character.transform.Find("Shadow").GetComponent<exSprite>();
		this.m_Shadow = shadow;
		// Walk leaves the shadow as it is, while Sit and Sleeping fade it out first. Any other
		// type plays nothing.
		switch( m_Param.animeType ) {
		case CharaAnime.Walk: {
				this.RunAsyncAndBlockedResume( this.WalkIn() );
				yield return null;
			} break;

		case CharaAnime.Sit: { // これは↑も同じ
				shadow.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f ); // 影をオフにするとこから
				this.RunAsyncAndBlockedResume( this.SitOn() );
				yield return null;
			} break;

		case CharaAnime.Sleeping: {
				shadow.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
				this.RunAsyncAndBlockedResume( this.SleepOn() );
				yield return null;
			} break;
		}

		this.playing = false;
	}

	//==============
	// main

	/// <summary>
	/// ウォーキング
	/// </summary>
	/// <returns></returns>
	private IEnumerator WalkIn()
	{
		Vector3 basePosition = this.decoparts.transform.localPosition;
		// Converts the path offsets to positions once, up front, and leaves the parameter's array
		// unchanged.
		Vector3[] walkPathes = new Vector3[ m_Param.walkPathes.Length ];
		Vector3 entryPoint = ( basePosition + m_Param.entryPoint );
		
		for( int index = 0; index < m_Param.walkPathes.Length; index++ ) {
			walkPathes[ index ] = basePosition + m_Param.walkPathes[ index ];
		}

		// 登場穴を向いて待機
		this.character.SetBack();


		for( int i = 0; i < walkPathes.Length; ++i ) {
			Vector3 toPos = walkPathes[ i ];
			Vector3 fromPos = GetPosition();
			// Each leg lasts its x-y distance divided by WalkSpeed, ignoring z, so a 3-unit leg at
			// WalkSpeed 1.5 takes 2 seconds. A zero-length leg gives limit 0 and skips the loop.
			float limit = ( ( Vector2 )( toPos - fromPos ) ).magnitude / character.WalkSpeed;
			float t = 0;

			animeManager.Play( CharaAnime.Walk );
			// The vertical flag is always UP. SetFront or SetBack then picks the view, depending
			// on whether the leg goes to a lower y.
			this.character.Direction = ( ( ( fromPos.x < toPos.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
			                           ( Character.DIRECTION.UP ));
			if( toPos.y < fromPos.y ) {
				this.character.SetFront();
			} else {
				this.character.SetBack();
			}

			while( t < limit ) {
				// An abort request stops the walk mid-leg and leaves the character between points
				// for the abort routes below.
				if( RequestingAbort() ) break;
				SetPosition( Vector3.Lerp( fromPos, toPos, t / limit ) );
				t += Time.deltaTime;
				yield return null;
			}

			if( RequestingAbort() ) {
				break;
			}

			// After the leg that ends at walkActionIndex, the character crouches for a random time
			// between the two walk-action times, cut short by an abort.
			if( i == m_Param.walkActionIndex ) {
				animeManager.Play( CharaAnime.Crouch );
				WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( m_Param.minWalkActionTime, m_Param.maxWalkActionTime ) );
				yield return null;
			}
		}
		
		// 離脱中に、ちゃんと移動
		if( RequestingAbort() ) {
			Vector3[] abortRoutes = null;
			// If the character is right of the gym's x, it runs to the last path point; otherwise
			// it runs through the first path point back to the entry point. These legs use
			// RunningSpeed and do not check for an abort again.
			if( 0 < this.character.transform.localPosition.x - basePosition.x ) {
				abortRoutes = new Vector3[]{ walkPathes[ walkPathes.Length - 1 ] };
			} else {
				abortRoutes = new Vector3[]{ walkPathes[ 0 ], entryPoint };
			}

			for( int i = 0; i < abortRoutes.Length; ++i ) {
				Vector3 toPos = abortRoutes[ i ];
				Vector3 fromPos = GetPosition();
				float limit = ((Vector2)( toPos - fromPos )).magnitude / character.RunningSpeed;
				float t = 0;
				
				animeManager.Play(CharaAnime.Run);
				character.Direction = ((( fromPos.x < toPos.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT  ) |
				                       Character.DIRECTION.UP);
				
				if( toPos.y < fromPos.y ) {
					this.character.SetFront();
				} else {
					this.character.SetBack();
				}
				
				while( t < limit ) {
					SetPosition( Vector3.Lerp( fromPos, toPos, t / limit ) );
					t += Time.deltaTime;
					yield return null;
				}
			}
		}
	}
	
	/// <summary>
	/// 座る
	/// </summary>
	/// <returns></returns>
	private IEnumerator SitOn()
	{
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 entryPosition = ( basePosition + m_Param.entryPoint );
	
		Vector3 sitLandPosition = (basePosition + m_Param.sitLandPoint );
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = (basePosition + m_Param.sitPoint );
		
		// ジャンプして飛び降りる
		{
			// Jumps from the entry point to sitLandPoint along an arc whose middle control point
			// is raised by twice Character.JumpVector. The jump lasts one Jump2 clip, and the end
			// point is set after the loop.
			Bezier2 bezier = new Bezier2( entryPosition, ( entryPosition + sitLandPosition ) * 0.5f + Character.JumpVector * 2, sitLandPosition );
			character.Direction = ( ( ( entryPosition.x < sitLandPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
			                       Character.DIRECTION.DOWN); // 移動先の座標の方向へ飛ぶ
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;
			character.Direction = ( ( ( entryPosition.x < sitLandPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
			                       Character.DIRECTION.DOWN);
			animeManager.Play( CharaAnime.Jump2 );
			{
				float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
					float t = 0;
					while( t < limit ) {
						SetPosition( bezier.GetPointAtTime( t / limit ) );
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
			SetPosition( bezier.GetPointAtTime( 1f ) );
		}

		// ジャンプして飛び降りたら、半腰で着地
		PlayAnimeAsync( CharaAnime.HalfSitting );
		yield return null;
		WaitForSecond( 0.2f );
		yield return null;
		// The landing plays HalfSitting twice, the second time after turning to the front view.
		character.SetFront();
		PlayAnimeAsync( CharaAnime.HalfSitting, true );
		yield return null;
		WaitForSecond( 0.2f );
		yield return null;

		// 半腰後、少しずれて向きを変える
		character.Direction = ( ( ( sitLandPosition.x < sitPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
		                        Character.DIRECTION.UP );
		// Moves the character to sitRotatePosition in one step, facing the seat horizontally and
		// UP.
		SetPosition( sitRotatePosition );
		WaitForSecond( 0.4f );
		yield return null;
		// 座る
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength( CharaAnime.Sitdown ) );
		yield return null;

		// ここで座ってね
		animeManager.Play( CharaAnime.Sit );
		// Sits for a random time between minSitTime and maxSitTime, cut short by an abort request.
		WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( m_Param.minSitTime, m_Param.maxSitTime ) );
		yield return null;

		// 立って元の場所に戻る
		PlayAnimeAndMoveAsync( CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength( CharaAnime.Situp ) );
		yield return null;

		// ジャンプして飛び上がる
		{
			Bezier2 bezier = new Bezier2( sitLandPosition, ( sitLandPosition + entryPosition ) * 0.5f + Character.JumpVector * 2, entryPosition );
			// On the way back the character faces LEFT when the entry point lies at a smaller x
			// than the landing spot, so it faces the entry point; the view is forced to the front
			// for the flight.
			character.Direction = ( ( ( entryPosition.x < sitLandPosition.x ) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT ) |
			                        Character.DIRECTION.UP );
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;
			character.Direction = ( ( ( entryPosition.x < sitLandPosition.x ) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT ) |
			                        Character.DIRECTION.UP);
			character.SetFront();
			animeManager.Play( CharaAnime.Jump2 );
			{
				float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
					float t = 0;
					while( t < limit ) {
						SetPosition( bezier.GetPointAtTime( t / limit ) );
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
		}
		
		// 位置調整
		SetPosition( entryPosition );
		// Snaps to the entry point, because the flight loop stops before t reaches the limit.
		PlayAnimeAsync( CharaAnime.Jump3 );
		yield return null;
	}

	/// <summary>
	/// 寝る
	/// </summary>
	/// <returns></returns>
	private IEnumerator SleepOn()
	{
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 entryPosition = ( basePosition + m_Param.entryPoint );
		
		Vector3 sleepPosition = ( basePosition + m_Param.sleepPoint );
		
		// ジャンプして飛び降りる
		{
			Bezier2 bezier = new Bezier2( entryPosition, ( entryPosition + sleepPosition ) * 0.5f + Character.JumpVector * 2, sleepPosition );
			character.Direction = ( ( ( entryPosition.x < sleepPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
			                       Character.DIRECTION.UP );
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;
			character.Direction = ( ( ( entryPosition.x < sleepPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
			                       Character.DIRECTION.UP );
			animeManager.Play( CharaAnime.Jump2 );
			{
				float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
					float t = 0;
					while( t < limit ) {
						SetPosition( bezier.GetPointAtTime( t / limit ) );
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
			SetPosition( bezier.GetPointAtTime( 1f ) );
		}
		
		// ジャンプして飛び降りたら、半腰で着地
		PlayAnimeAsync( CharaAnime.HalfSitting );
		yield return null;
		yield return new WaitForSeconds( 0.2f );

		// 半腰で指弄り
		{
			// The character fidgets at least once. Random.Range(0, 100) > 50 passes for 51 to 99,
			// which is 49 of 100 values; the same test picks the back-to-front variant and decides
			// whether to repeat.
			do {
				if( UnityEngine.Random.Range( 0, 100 ) > 50 ) {
					// 後ろから前へ指弄り
					SetDirection( true );
					PlayAnimeAsync(CharaAnime.FarmCare);
					yield return null;
					
					SetDirection( false );
					PlayAnimeAsync(CharaAnime.FarmCare);
					yield return null;
				} else {
					// 前から後ろへ指弄り（半分のアニメを自前で入れ子にする）
					SetDirection( true );
					PlayAnimeAsync(CharaAnime.Wait);
					yield return null;
					PlayAnimeAsync(CharaAnime.DrumNoTool, 4);
					yield return null;
					
					SetDirection( false );
					PlayAnimeAsync(CharaAnime.DrumNoTool, 4);
					yield return null;
					PlayAnimeAsync(CharaAnime.Wait);
					yield return null;
				}
			} while( UnityEngine.Random.Range( 0, 100 ) > 50 );
		}

		// いよいよ寝る
		SetDirection( true );
		PlayAnimeAsync( CharaAnime.SleepBegin );
		yield return null;
		animeManager.PlayLoop( CharaAnime.Sleeping );
		{
			float t = 0;
			float limit = UnityEngine.Random.Range( m_Param.minSleepTime, m_Param.maxSleepTime );
			// Sleeps for a random time between minSleepTime and maxSleepTime, and stops early on
			// an abort request.
			while( t < limit ) {
				if( RequestingAbort() ) break;
				t += Time.deltaTime;
				yield return null;
			}
		}

		// 寝転がるのこれでもう終わりよね
		PlayAnimeAsync( CharaAnime.SleepEnd );
		yield return null;
		
		// ジャンプして飛び上がる
		{
			// The flight home also lasts one Jump2 clip, with SetDirection(true) and the back view
			// set before each jump phase.
			Bezier2 bezier = new Bezier2( sleepPosition, ( sleepPosition + entryPosition ) * 0.5f + Character.JumpVector * 2, entryPosition );
			SetDirection( true );
			character.SetBack();
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;
			SetDirection( true );
			character.SetBack();
			animeManager.Play( CharaAnime.Jump2 );
			{
				float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				{
					float t = 0;
					while( t < limit ) {
						SetPosition( bezier.GetPointAtTime( t / limit ) );
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
		}
		
		// 位置調整
		SetPosition( entryPosition );
		PlayAnimeAsync( CharaAnime.Jump3 );
		yield return null;
	}
}
