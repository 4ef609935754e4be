/*
 * Drives a character through a visit to a castle decoration, in one of two flows chosen by the
 * ActionType in the routine parameter: walking through its door to sit inside, or hopping across
 * landing points onto it to sleep. DecopartsRoutine stores the decoration, its parameter and the
 * entry point in fields, then hands control to _StayMode or _RideMode. OnDecopartsMoving and
 * OnFinished read those same fields to put the character back at the entry point and to release
 * the decoration with the parameter's useMask, so both expect DecopartsRoutine to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 日本城モードのスキル動作
/// </summary>
public class CharacterState_Decoparts_JapaneseCastle2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set only in DecopartsRoutine, right before m_Param; OnFinished takes a non-null value as the
	/// sign that the routine started.
	/// </summary>
	private JapaneseCastle2 m_Decoparts = null;											// エリアクラス
	private JapaneseCastle2.RoutineParam m_Param = null;									// 登場制御用のパラメータ
	/// <summary>
	/// Copy of m_Param.entryPoint so OnDecopartsMoving can put the character back there.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;											// 移動しているときの初期位置

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	public CharacterState_Decoparts_JapaneseCastle2( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_JapaneseCastle2 ) {
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// 影を出す
		this.RestoreShadow();

		// コラボ
		if( m_Decoparts != null ) {
			// Hands the parameter's useMask back to the castle when the state ends.
			m_Decoparts.Finish( m_Param.useMask );
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影を出す
		this.RestoreShadow();

		// Puts the character back at the entry point first, wherever the stay or ride flow had
		// reached.
		this.SetPosition( m_EntryPos );

		// コラボ
		if( m_Decoparts != null ) {
			// Clears any scale or rotation left on the castle transform, and ResetDoor closes the
			// door, before the base moving routine runs.
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );

			// ドアを閉じる
			m_Decoparts.ResetDoor();
		}

		// 先に退場させる
		this.RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		// The base moving routine runs only after the castle has been reset above.
		yield return null;
	}

	/// <summary>
	/// 専用ルーチン処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// NOTE: 本当は IKecopartsBase を継承させたいんだけどめんどそうなのでキャストでごまかす
		m_Decoparts = ( JapaneseCastle2 )( object )decoparts;
		m_Param = ( JapaneseCastle2.RoutineParam )param_;
		// The entry point is also kept in m_EntryPos for OnDecopartsMoving.
		m_EntryPos = m_Param.entryPoint;
		//== MAIN ROUTINE =============================

		// 種類で処理を振り分ける
		switch( m_Param.actionType ) {
		// ENTERING walks into the room and sits, and RIDE jumps onto the castle and sleeps. Any
		// other action type ends the routine without playing anything.
		case JapaneseCastle2.ActionType.ENTERING: {

				// 滞在処理
				this.RunAsyncAndBlockedResume( this._StayMode() );
				yield return null;

			}
			break;
		case JapaneseCastle2.ActionType.RIDE: {

				// 乗る処理
				this.RunAsyncAndBlockedResume( this._RideMode() );
				yield return null;
			}
			break;
		}
	}

	//== PRIVATE =====================================

	/// <summary>
	/// 向こうの部屋で最初に滞在するときのアニメーションと移動処理
	/// </summary>
	/// <param name="animTime"></param>
	/// <returns></returns>
	protected IEnumerator _FirstStayAnimation( float animTime )
	{
		JapaneseCastle2 decoHouse = ( JapaneseCastle2 )( object )this.decoparts;
		float now = 0.0f;
		float limit = animTime;

		// Starts the castle's tap animation, then waits animTime seconds of frame time plus one
		// more second. Nothing here moves the character.
		decoHouse.PlayTapAnimation();

		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds( 1.0f );
	}

	/// <summary>
	/// 滞在中のアニメーションと移動処理
	/// </summary>
	/// <param name="animTime"></param>
	/// <returns></returns>
	protected IEnumerator _StayAnimation( float animTime )
	{
		JapaneseCastle2 decoHouse = ( JapaneseCastle2 )( object )this.decoparts;
		float now = 0.0f;
		float limit = animTime;

		// Does the same wait as _FirstStayAnimation, but with the castle's regular animation and a
		// random tail of 0.1 to 0.5 seconds after each pass.
		decoHouse.PlayAnimation();

		while( now < limit ) {
			now += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds( UnityEngine.Random.Range( 0.1f, 0.5f ) );
	} 

	/// <summary>
	/// Turns the character to the back view when entering and the front view when leaving.
	/// objManager.TurnFlag flips the side: entering faces left with the flag set and right without
	/// it, and leaving takes the opposite side.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom ) {
		if( IsEnteringRoom ) {
			character.SetBack();
			if( this.objManager.TurnFlag ) {
				//別画面に入っている時
				character.SetLeft();	
			} else {
				character.SetRight();
			}
		} 
		else {
			character.SetFront();
			if( this.objManager.TurnFlag ) {
				//別画面に入っている時
				character.SetRight();	
			} else {
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// 滞在処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator _StayMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		// thresholdPoints are walked in order on the way in and in reverse on the way out.
		Vector3[] thresholdPositions = m_Param.thresholdPoints;
		Vector3 stayPosition = m_Param.stayPoint;

		//------------------
		// 向こう側に入る

		this.UpdateCharacterDivision( true );

		// Waits half a second in the idle pose before locking the castle's animation.
		this.animeManager.Play( CharaAnime.Wait );
		yield return new WaitForSeconds( 0.5f );

		// ロック中
		m_Decoparts.RequestLockAnimation( true );

		// 扉が開くのを待つ
		while( m_Decoparts.IsAnimating() ) {
			// Waits until the castle's current animation ends before the door opens.
			yield return null;
		}

		// 中に入る
		m_Decoparts.OpenDoor();
		yield return null;

		// ドア前の座標
		foreach( Vector3 p in thresholdPositions ) {

			// ドアから少し離れた座標
			this.GotoRunningLinerNoNormalize( p, false );
			yield return null;
		}

		// 座標に向かう
		this.GotoRunningLinerNoNormalize( stayPosition, false );
		yield return null;

		// たどり着いたら扉を閉める
		m_Decoparts.CloseDoor();
		yield return null;

		// ロック解除
		m_Decoparts.RequestLockAnimation( false );


		//------------------
		// 滞在開始

		// 待機開始
		this.playing = true;

		// 室内らしくなるように
		m_Decoparts.SetLight( true );
		// playing stays true only between arriving at stayPoint and standing up. The light and
		// smog go on with it and go off again when it clears.
		m_Decoparts.SetSmog( true );

		// こたつ目の前なので
		this.animeManager.Play( CharaAnime.Sit );
		// Moves the character 0.1 forward to sit. The matching 0.1 back before standing up cancels
		// it, because the stay animations do not move the character.
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		this.SetPosition( sitDownPosition );

		// Once seated, the character turns to the leaving orientation.
		this.UpdateCharacterDivision( false );

		// アニメと移動
		this.RunAsyncAndBlockedResume( this._FirstStayAnimation( m_Param.stayAnimTime ) );
		yield return null;

		// 滞在アニメ回数
		int stayCount = UnityEngine.Random.Range( m_Param.minStayCount, m_Param.maxStayCount );
		while( stayCount > 0 && !this.RequestingAbort() ) {
			// アニメと移動
			this.RunAsyncAndBlockedResume( this._StayAnimation( m_Param.stayAnimTime ) );
			yield return null;
			stayCount--;
		}


		//------------------
		// 滞在終了

		// ロック中
		m_Decoparts.RequestLockAnimation( true );

		// 扉のアニメを待つ
		while( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() ) {
			// Keeps waiting while the castle animates or CanExitRoom reports false; only then does
			// the character stand up.
			yield return null;
		}

		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		this.SetPosition( sitUpPosition );

		// 待機終了
		this.playing = false;

		// 家具
		m_Decoparts.SetLight( false );
		m_Decoparts.SetSmog( false );

		m_Decoparts.OpenDoor();
		yield return null;
		// Array.Reverse works in place on the array taken from m_Param, which puts the threshold
		// points in exit order for the walk back out.
		System.Array.Reverse( thresholdPositions );
		this.GotoRunningLinerNoNormalize( thresholdPositions, false );
		yield return null;

		// ドアを通り越した座標に向かう
		this.GotoRunningLinerNoNormalize( entryPosition, false );
		yield return null;

		// 出口に
		this.SetNormalizePosition();

		// 扉を閉める
		m_Decoparts.CloseDoor();
		yield return null;

		// ロック解除
		m_Decoparts.RequestLockAnimation( false );


		//------------------
		// 向こう側から出ていく


		// 退場アニメ
		switch( Random.Range( 0, 4 ) ) {
		// Random.Range(0, 4) yields 0 to 3. Value 3 has no case, so in about a quarter of visits
		// the character leaves with no exit animation.
		case 0:
			this.PlayAnimeAsync( CharaAnime.Glad );
			yield return null;
			break;

		case 1:
			this.PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
			break;

		case 2:
			this.PlayAnimeAsync( CharaAnime.Tumble );
			yield return null;
			this.PlayAnimeAsync( CharaAnime.Surprise );
			yield return null;
			break;
		}
	}

	/// <summary>
	/// 跳び乗る処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator _RideMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3[] landingPositions = m_Param.landingPoints;
		Vector3 sleepPosition = m_Param.sleepPoint;

		// The shadow stays hidden for the whole ride; OnDecopartsMoving and OnFinished restore it.
		this.HideShadow();

		Vector3 beforePosition = entryPosition;
		foreach( Vector3 landingPosition in landingPositions ) {
			// Each hop arcs from the previous point to the next landing point, with the curve's
			// middle control point raised from the midpoint by twice Character.JumpVector. The
			// first hop starts at the entry point.
			Bezier2 bezier = new Bezier2( beforePosition, ( beforePosition + landingPosition ) * 0.5f + Character.JumpVector * 2, landingPosition );

			// ベクトルを向く向きに 
			this.character.Direction = (( ( beforePosition.x < landingPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
			                            ( ( beforePosition.y < landingPosition.y ) ? Character.DIRECTION.DOWN : Character.DIRECTION.UP ));

			// Facing combines a horizontal and a vertical flag: moving to a larger x faces RIGHT,
			// and moving to a larger y faces DOWN. The same facing is set again before Jump2.
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;

			// ベクトルを向く向きに 
			this.character.Direction = (( ( beforePosition.x < landingPosition.x ) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT ) |
			                            ( ( beforePosition.y < landingPosition.y ) ? Character.DIRECTION.DOWN : Character.DIRECTION.UP ));

			animeManager.Play( CharaAnime.Jump2 );
			// The hop lasts exactly one Jump2 clip length. t / limit runs from 0 toward 1, and the
			// point at 1 is set after the loop, so each hop ends exactly on its landing point.
			float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
			float t = 0.0f;
			while( t < limit ) {
				SetPosition( bezier.GetPointAtTime( t / limit ) );
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition( bezier.GetPointAtTime( 1.0f ) );

			PlayAnimeAsync( CharaAnime.HalfSitting );
			yield return null;
			yield return new WaitForSeconds( 0.2f );

			// The next hop starts where this one landed.
			beforePosition = landingPosition;
		}

		// 日本城の仲に入っていく
		this.SetLookDirection( sleepPosition );
		this.GotoWalkLinerNoNormalize( sleepPosition );
		yield return null;

		this.SetDirection( true );
		this.PlayAnimeAsync( CharaAnime.SleepBegin );
		yield return null;
		this.animeManager.PlayLoop( CharaAnime.Sleeping );
		// Sleeps for a random time between minSleepSec and maxSleepSec, and stops early on an
		// abort request.
		for( float t = 0, limit = Random.Range( m_Param.minSleepSec, m_Param.maxSleepSec ); t < limit && !this.RequestingAbort(); t += Time.deltaTime ) {
			yield return null;
		}

		this.PlayAnimeAsync( CharaAnime.SleepEnd );
		yield return null;
		// Walks back to the last landing point before the jump home, so landingPoints needs at
		// least one entry.
		Vector3 landPosition = landingPositions[ landingPositions.Length - 1 ];
		this.SetLookDirection( landPosition );
		this.GotoWalkLinerNoNormalize( landPosition );
		yield return null;

		// 飛んで帰る
		{
			Bezier2 bezier = new Bezier2( landPosition, ( landPosition + entryPosition ) * 0.5f + Character.JumpVector * 2, entryPosition );
			// The comparisons are inverted relative to the outbound hops, which turns the
			// character from the last landing point toward the entry point.
			this.character.Direction = ( ( ( entryPosition.x < landPosition.x ) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT ) |
			                            ( ( entryPosition.y < landPosition.y ) ? Character.DIRECTION.UP : Character.DIRECTION.DOWN ));
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;

			// ベクトルを向く向きに 
			this.character.Direction = ( ( ( entryPosition.x < landPosition.x ) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT ) |
			                            ( ( entryPosition.y < landPosition.y ) ? Character.DIRECTION.UP : Character.DIRECTION.DOWN ));

			PlayLoop( CharaAnime.FastTurn );// 回転
			// The return flight is stretched to four FastTurn clip lengths while that clip loops,
			// so the character spins along the arc.
			for( float limit = animeManager.GetAnimeLength( CharaAnime.FastTurn ) * 4, t = 0; t < limit; t += Time.deltaTime ) {
				SetPosition( bezier.GetPointAtTime( t / limit ) );
				yield return null;
			}
		}
		// Snaps to the entry point exactly, because the flight loop stops before t reaches the
		// limit.
		this.SetPosition( entryPosition );
		PlayAnimeAsync( CharaAnime.Jump3 );
		yield return null;

		// 3D なりの...
		yield return null;
	}
}
