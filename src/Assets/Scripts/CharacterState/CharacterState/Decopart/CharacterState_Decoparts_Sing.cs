/*
 * Runs a character's performance at the MikeStand decoration. It goes to the action point and
 * sings three or four takes of the Vocal sound effect while replaying the Sing animation. It then
 * waits for sound and animation to finish and walks back to the entry point. DecopartsRoutine sets
 * routineParam, which OnFinished and OnDecopartsMoving read to call Finish with useFlag. An abort
 * request ends the waits early and stops the Vocal sound.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// マイクスタンド
/// </summary>
public class CharacterState_Decoparts_Sing : CharacterState_DecopartsBase
{
	private MikeStand.RoutineParam routineParam;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Sing( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_Sing )
	{}

	/// <summary>
	/// 終了時処理
	/// </summary>
	/// 終了時に毎回呼ばれます。
	public override void OnFinished()
	{
		base.OnFinished();
		if( decoparts != null )
		{
			MikeStand mikeStand = (MikeStand)decoparts;
			mikeStand.Finish( routineParam.useFlag );
		}
	}

	/// <summary>
	/// デコパーツの場所へ移動開始
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// Moving the part ends the performance: playing is cleared and the Vocal sound stopped
		// before the stand is finished and the base move handling runs.
		playing = false;
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		soundManager.StopSE( SoundManager.SE.Vocal );

		if( decoparts != null )
		{
			MikeStand mikeStand = (MikeStand)decoparts;
			mikeStand.Finish( routineParam.useFlag );
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	/// <summary>
	/// 引数のデコパーツ用のアクションを行う
	/// </summary>
	/// 無事にアクション終了した場合はistateRequestResultはtrue。
	/// 中断しないといけない場合はfalseを設定する。
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (MikeStand.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		MikeStand mikeStand = decoparts.GetComponent<MikeStand>();

		// 目標位置
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		KeepGotoNoNormalize( toPosition );
		yield return null;

		// 待機モーション
		animeManager.PlayLoop( CharaAnime.Wait );
		WaitForSecond( 1 );
		yield return null;

		int counter = 0;
		// The int overload excludes the upper bound, so maxSingCount is 3 or 4.
		int maxSingCount = Random.Range(3, 5);
		while( counter < maxSingCount 
			&& !RequestingAbort() )
		{
			// A new take starts only once the previous Vocal sound has stopped, so counter counts
			// takes actually started, not frames.
			if( !EL_Singleton<SoundManager>.GetInstance().IsPlayingSE( SoundManager.SE.Vocal ) )
			{
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Vocal, -1 );
				Transform child = mikeStand.transform.FindChild( "stand" );
				if( child != null )
				{
					PlaySinging( child.renderer );
				}
				counter++;
			}
			// 同じアニメ再開時にアニメー有効と無効を適切なものに戻したいので必要
			if( !animeManager.IsPlaying() )
			{
				animeManager.Play( CharaAnime.Sing ); // 再生検知のためループ無し
			}
			yield return null;
		}

		// 上のループの終了条件が唄った回数優先なので、アニメーションや歌の
		// 再生が終わっているのは考慮しない。歌はまだ再生されている可能性がある。
		while( ( EL_Singleton<SoundManager>.GetInstance().IsPlayingSE( SoundManager.SE.Vocal ) || animeManager.IsPlaying() ) 
			&& !RequestingAbort() )
		{
			yield return null;
		}
		if( RequestingAbort() )
		{
			EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.Vocal );
		}

		GotoWalkLinerNoNormalize( fromPosition );
	}

	/// <summary>
	/// 歌の音量と再生処理
	/// </summary>
	/// <param name="renderer"></param>
	private void PlaySinging( Renderer renderer )
	{
		// Visibility is read only when a take starts, so a take keeps its volume or mute for its
		// whole length even if the stand moves into or out of view.
		bool goalVisible = renderer.isVisible;
		// 表示可能なら音を再生
		if( goalVisible )
		{
			EL_Singleton<SoundManager>.GetInstance().DefaultVolumeSE( SoundManager.SE.Vocal );
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().MuteSE( SoundManager.SE.Vocal );
		}
	}
}
