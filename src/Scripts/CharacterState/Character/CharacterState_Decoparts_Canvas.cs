/*
 * Drives a character through a drawing performance at a canvas decoration. It builds the entry and
 * action points from the decoration's local position plus the parameter offsets, clears any old
 * picture and moves to the centre action point. It then loops: wait, paint a randomly chosen
 * picture stroke by stroke, then react. Praise ends the loop and the character walks back to the
 * entry point, while criticism erases the picture and starts a new one. OnDecopartsMoving and
 * OnFinished both read m_Param.useFlag, which DecopartsRoutine sets.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Canvas : CharacterState_DecopartsBase
{
	/// <summary>
	/// Deco
	/// </summary>
	private Canvas	m_Deco;

	/// <summary>
	/// 　パラメータ
	/// </summary>
	private Canvas.RoutineParam	m_Param;

	private Vector3	m_BasePos;

	/// <summary>
	/// 入り口
	/// </summary>
	private Vector3	m_EntryPos;

	/// <summary>
	/// アクションポイント
	/// </summary>
	private Vector3[]	m_ActionPos;

	/// <summary>
	/// アクションポイント 中央
	/// </summary>
	private Vector3	m_ActionCenterPos;



	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Canvas( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_Canvas )
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		playing = false;
		
		// 描いている内容を消す
		if( decoparts != null ) (( Canvas )( object )decoparts).OnDecopartsMoving( m_Param.useFlag );

		animeManager.SetActiveShadow( true );	// 影を戻す
		yield return null;
    }

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null ) (( Canvas )( object )decoparts).Finish( m_Param.useFlag );
	}



	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{		
		// ランタイムキャストして扱い易くする
		m_Deco = decoparts.GetComponent<Canvas>();
		m_Param = ( Canvas.RoutineParam )param_;

		// 各ポイントを算出
		m_BasePos = decoparts.transform.localPosition;
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = new Vector3[ m_Param.actionPoints.Length ];
		for( int i = 0; i < m_Param.actionPoints.Length; i++ )
		{
			m_ActionPos[ i ] = m_BasePos + m_Param.actionPoints[ i ];
		}
		// Index 1 is used as the centre, so actionPoints needs at least two entries or this
		// throws.
		m_ActionCenterPos = m_ActionPos[ 1 ];
		
		// もし何かかいてあったら消す
		if( m_Deco.IsPainted() ) m_Deco.ErasePicture();

		// ちゃんと指定の位置に移動
		KeepGotoNoNormalize( m_ActionCenterPos );
		yield return null;

		// 描き描きしている最中
		playing = true;

		// 行動中断リクエストが来るまでループ
		while(!RequestingAbort() )
		{
			// オジギをしつつ、待機
			SetDirection( true );
			character.SetBack();
			PlayLoop( CharaAnime.Wait );
			yield return null;

			// 数秒待つ
			WaitForSecondWithRequestingAbort( 1f );
			yield return null;

			// 指定の回数描く
			float paintCount = 0;
			// The integer overload excludes its upper bound, so the picture index is 0, 1 or 2.
			int pictureIndex = UnityEngine.Random.Range( 0, 3 );
			while( !RequestingAbort() )
			{
				// 最大数に達した場合は休憩してループする。
				if( m_Param.paintCount < paintCount ) break;

				// 落書き中
				PlayAnimeAsync( CharaAnime.Paint );
				yield return null;

				// 線を引く
				m_Deco.Paint( pictureIndex, paintCount / m_Param.paintCount );

				// 回数カウントを進める
				paintCount ++;
			}

			// オジギをしつつ、待機
			SetDirection( true );
			character.SetBack();
			PlayLoop( CharaAnime.Wait );
			yield return null;
			WaitForSecondWithRequestingAbort( 1f );
			yield return null;

			// 落書きを褒めるか否か]
			if( !RequestingAbort() )
			{
				// Values 0 to 89 of 0 to 99 praise, so 90 in 100. Praise leaves the outer loop
				// through the break below.
				if( UnityEngine.Random.Range( 0, 100 ) < 90 )
				{
					// 褒める
					character.SetFront();
					SetDirection( false );	// 描いた絵を見るために反対方向を向く
					
					// 私ホメるの得意！
					if( 50 < UnityEngine.Random.Range( 0, 100 ) )
					{
						// 褒める１
						PlayAnimeAsync( CharaAnime.FarmCare );
					}else{
						// 褒める２
						PlayAnimeAsync( CharaAnime.Glad, 2 );
					}

					yield return null;
					break;
				}else{
					// けなす
					character.SetFront();
					SetDirection( false );	// 描いた絵を見るために反対方向を向く

					// けなす
					PlayAnimeAsync( CharaAnime.Angry );
					// The erased picture sends the outer loop round again, so the character
					// redraws unless an abort is requested.
					m_Deco.ErasePicture();	// けなした後、絵は消える
					yield return null;
				}
			}

			// 描き直しループ
		}

		// 定位置に向い、終わる
		playing = false;
		GotoWalkLinerNoNormalize( m_EntryPos );
		yield return null;
	}
}
