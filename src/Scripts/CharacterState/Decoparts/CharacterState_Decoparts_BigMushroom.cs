/*
 * Plays a sit or sleep sequence on a big mushroom decoration, chosen by m_Param.animeType.
 * DecopartsRoutine caches the decoration, the parameters, the child "Shadow" sprite and the entry
 * position, then runs SitOn or SleepOn. Both branches first make the shadow fully transparent. Any
 * other animeType skips straight to clearing playing. OnDecopartsMoving and OnFinished set the
 * shadow back to opaque white.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BigMushroom : CharacterState_DecopartsBase
{
	/// <summary>
	/// 演出
	/// </summary>
	private BigMushroom	m_Decoparts;

	/// <summary>
	/// パラメータ
	/// </summary>
	private BigMushroom.RoutineParam	m_Param	= null;

	private exSprite m_Shadow;

	/// <summary>
	/// Decoの座標
	/// </summary>
	private Vector3 m_DecoPos;

	/// <summary>
	/// キャラクターの入口
	/// </summary>
	private Vector3 m_EntryPos;



	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_BigMushroom( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_BigMushroom )
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		// m_Decoparts and m_Param are assigned together at the start of DecopartsRoutine, so the
		// null check on the decoration stands for both.
		if( m_Decoparts != null ) m_Decoparts.Finish( m_Param.useMask );
		if( m_Shadow != null ) m_Shadow.color = new Color( 1, 1, 1, 1 );
	}



	/// <summary>
	/// デコパーツに移動中
	/// 
	/// 再開できるなら、自然に終わる。
	/// 無理なら、デコパーツのフラグは操作、別ルーチンで処理を待たない事にしている。
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if( m_Shadow != null ) m_Shadow.color = new Color( 1, 1, 1, 1 );
		// m_EntryPos is computed only after m_Param is set, so the check keeps the character from
		// being moved before the routine has started.
		if( m_Param != null ) SetPosition( m_EntryPos );

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		yield return null;
	}



	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{		
		// ランタイムキャストして扱い易くする
		m_Decoparts = ( BigMushroom )( object )decoparts;
		m_Param = ( BigMushroom.RoutineParam )_param;

		// 影のsprite取得
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

		// 座りポイント
		m_DecoPos = decoparts.transform.localPosition;
		m_EntryPos = m_DecoPos + m_Param.entryPoint;
		
		// 演出中のフラグ
		playing = true;

		// 動作パターン
		switch( m_Param.animeType )
		{
		// Alpha 0 hides the shadow while seated; the colour stays white so restoring alpha 1 is
		// enough.
		case CharaAnime.Sit:				// 座り
			m_Shadow.color = new Color( 1, 1, 1, 0 );
			RunAsyncAndBlockedResume( SitOn() );
			yield return null;
			break;

		case CharaAnime.Sleeping:			// 就寝
			m_Shadow.color = new Color( 1, 1, 1, 0  );
			RunAsyncAndBlockedResume( SleepOn() );
			yield return null;
			break;
		}

		// 演出終わったのでフラグを降ろす
		playing = false;
    }



	/// <summary>
	/// 座りルーチン
	/// </summary>
	private IEnumerator SitOn()
	{
		// 各地点
		Vector3 sitPosition = m_DecoPos + m_Param.sitPoint;
		Vector3 sitLandPosition = m_DecoPos + m_Param.sitLandPoint;

		// 移動
		GotoWalkLinerNoNormalize( sitLandPosition );
		yield return null;

		// 方向
		character.Direction = sitPosition.x < m_EntryPos.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;		

		// 中腰
		PlayAnimeAsync( CharaAnime.HalfSitting, false );
		yield return null;

		// 数秒待つ
		WaitForSecond( 0.2f );
		yield return null;

		// 座る
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength( CharaAnime.Sitdown ) );
		yield return null;

		// 座りアニメ開始( ループだけど、今回は特に使ってないので、普通のやつで )
		animeManager.Play( CharaAnime.Sit );

		// 座っている間は立ち上がる動作も停止できるよ
		WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( m_Param.minSitTime, m_Param.maxSitTime ) );	// 数秒待つ
		yield return null;

		// 座りアニメからの立つアニメ
		PlayAnimeAndMoveAsync( CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength( CharaAnime.Situp ) );
		yield return null;

		// 待機アニメ
		PlayAnimeAsync( CharaAnime.Wait, false );
		yield return null;

		// 数秒待つ
		WaitForSecond( 0.1f );
		yield return null;

		// 歩き
		GotoWalkLinerNoNormalize( m_EntryPos );
		yield return null;
	}



	/// <summary>
	/// 就寝ルーチン
	/// </summary>
	private IEnumerator SleepOn()
	{
		// 位置
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sleepPosition = basePosition + m_Param.sleepPoint;

		// ジャンプ
		{
			// The control point is the midpoint raised by twice JumpVector. An entry at (0,0,0)
			// and a sleep point at (2,0,0) give (1,0,0) plus 2·JumpVector.
			Bezier2 bezier = new Bezier2
			(
				entryPosition,
				( entryPosition + sleepPosition ) * 0.5f + Character.JumpVector * 2f,
				sleepPosition
			);

			// 方向転換
			character.Direction = entryPosition.x < sleepPosition.x ? Character.DIRECTION.BACK_RIGHT : Character.DIRECTION.BACK_LEFT;

			// ジャンプ予備動作
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;
		
			// 方向転換
			character.Direction = entryPosition.x < sleepPosition.x ? Character.DIRECTION.BACK_RIGHT : Character.DIRECTION.BACK_LEFT;

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			{
				float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				// Time advances by the frame delta, so t/limit runs from 0 toward 1 but the last
				// sample is taken below 1.
				for( float t = 0f; t < limit; )
				{
					SetPosition( bezier.GetPointAtTime( t / limit ) );

					t += Time.deltaTime;
					yield return null;
				}
			}
			// Snaps to the curve's end, because the final frame's t passes limit without being
			// sampled. When limit is 0 the loop is skipped and this alone places the character.
			SetPosition( bezier.GetPointAtTime( 1f ) );
		}

		// 中腰
		PlayAnimeAsync( CharaAnime.HalfSitting, false );
		yield return null;

		// This yields a Unity wait object straight to the coroutine runner instead of using the
		// WaitForSecond helper used in SitOn.
		yield return new WaitForSeconds( 0.2f );

		// 眠るためにそもそもの向きを調整
		character.SetFront();

		// 中腰
		PlayAnimeAsync( CharaAnime.HalfSitting, false );
		yield return null;

		yield return new WaitForSeconds( 0.2f );


		// 寝る
		SetDirection( true );
		PlayAnimeAsync( CharaAnime.SleepBegin, false );
		yield return null;
		animeManager.PlayLoop( CharaAnime.Sleeping );

		// 就寝中
		// 指定時間の経過もしくは行動中止リクエストが来たら終わる。
		for( float t = 0f, limit = UnityEngine.Random.Range( m_Param.minSleepTime, m_Param.maxSleepTime ); t < limit; )
		{
			if( RequestingAbort() ) break;

			t += Time.deltaTime;
			yield return null;
		}

		// 起床
		PlayAnimeAsync( CharaAnime.SleepEnd );
		yield return null;

		// ジャンプ
		{
			Bezier2 bezier = new Bezier2
			(
				sleepPosition,
				( sleepPosition + entryPosition ) * 0.5f + Character.JumpVector * 2f,
				entryPosition
			);

			// 方向転換
			SetDirection( true );
			character.SetFront();

			// ジャンプ予備動作
			PlayAnimeAsync( CharaAnime.Jump1 );
			yield return null;

			// 方向転換
			SetDirection( true );
			character.SetFront();

			// ジャンプ本動作
			animeManager.Play( CharaAnime.Jump2 );
			{
				float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
				for( float t = 0f; t < limit; )
				{
					SetPosition( bezier.GetPointAtTime( t / limit ) );

					t += Time.deltaTime;
					yield return null;
				}
			}
		}
		// Same as the return curve's end point, so the character lands exactly on the entry
		// position.
		SetPosition( entryPosition );

		// 待機
		PlayAnimeAsync( CharaAnime.Jump3, false );
		yield return null;
	}

}
