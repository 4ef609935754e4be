/*
 * Puts a character to bed on a mochi decoration. It runs to the lay start point, the bed opens,
 * the character slides in to sleep for a random time, slides out, the bed closes, and the
 * character heads back to the entry point. DecopartsRoutine stores the bed and the parameter in
 * fields, and OnDecopartsMoving expects the routine to have set the bed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Class for kashiwa-mochi bed interaction
/// Character/Decopartごとにインスタンスを作る
/// </summary>
public class CharacterState_Decoparts_KashiwaMochiBed : CharacterState_DecopartsBase
{
	private KashiwaMochiBed mochi = null;
	private KashiwaMochiBed.RoutineParam param = null;

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	public CharacterState_Decoparts_KashiwaMochiBed( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_KashiwaMochiBed ) {  }

	/// <summary>
	/// finished method.
	/// </summary>
	public override void OnFinished()
	{
		// The bed is released before the base state finishes.
		if( null != this.mochi ) {
			mochi.Finish();
		}
		
		base.OnFinished();
	}
	
	/// <summary>
	/// 専用ルーチン処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.mochi.CloseBed();
		mochi.Finish();

		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// 専用ルーチン処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.param = ( KashiwaMochiBed.RoutineParam )param_;
		this.mochi = ( KashiwaMochiBed )( object )this.decoparts;

		this.GotoRunningLinerNoNormalize( param.layStartPoint, false );
		yield return null;

		this.mochi.OpenBed();

		this.SetLookDirection( param.layPoint );
		this.PlayAnimeAndMoveAsync(CharaAnime.Sleeping, param.layPoint, this.mochi.sittingTime);
		yield return null;

		this.PlayLoop( CharaAnime.Sleeping );
		// Lies for a random time between the bed's minLayTime and maxLayTime, cut short by an
		// abort request.
		float layTime = UnityEngine.Random.Range( mochi.minLayTime, mochi.maxLayTime );
		this.WaitForSecondWithRequestingAbort( layTime );
		yield return null;
	

		this.PlayAnimeAndMoveAsync( CharaAnime.Sleeping, param.layEndPoint, this.mochi.sittingTime );
		yield return null;


		this.mochi.CloseBed();
		this.GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint );

		this.mochi.Finish();
	}
}
