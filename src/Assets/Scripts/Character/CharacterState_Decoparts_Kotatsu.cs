/*
 * Seats a character at a kotatsu for one of three actions from the routine parameter: sitting,
 * lying or sleeping. Each action walks to sitStartPoint, slides into its pose over the kotatsu's
 * sittingTime, holds the pose for a random time, slides out and heads to the entry point. When the
 * parameter's index is 1 or 2, the kotatsu's IsIntoKotatsu state is switched on before the action
 * and off after it. OnFinished and OnDecopartsMoving hand the same parameter to Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Kotatsu : CharacterState_DecopartsBase
{
	private const int SEATCOUNT = 4;		// こたつの席の数
	private Kotatsu kotatsu = null;
	private Kotatsu.RoutineParam param = null;

	public CharacterState_Decoparts_Kotatsu( Character chara, CharacterAnimeManager anime ) :
		base( chara, anime, CharacterState.Decoparts_Kotatsu ) {  }

	/// <summary>
	/// finished method.
	/// </summary>
	public override void OnFinished()
	{
		if( null != this.kotatsu ) {
			kotatsu.Finish( this.param );
		}	

		base.OnFinished();
	}

	/// <summary>
	/// 专用ルーチン処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		kotatsu.Finish( this.param );

		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// 専用ルーチン処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.param = ( Kotatsu.RoutineParam )param_;
		this.kotatsu = ( Kotatsu )( object )this.decoparts;

		// do pre-actions
		if( this.param.index == 1 ) {
			// Indexes 1 and 2 differ only in the second argument. Any other index leaves
			// IsIntoKotatsu untouched, both here and at the end.
			this.kotatsu.IsIntoKotatsu( true, true );
		} else if( this.param.index == 2 ) {
			this.kotatsu.IsIntoKotatsu( true, false );
		}

		// 少し手前に向かって歩く
		KeepGotoNoNormalize( param.sitStartPoint );
		yield return null;

		// going to kotatsu to sit
		if( Kotatsu.ActionType.Sit == param.actionType ) {

			this.SetLookDirection( param.lookPoint );
			this.PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, param.sitPoint, this.kotatsu.sittingTime );
			yield return null;
			this.SetLookDirection( param.lookPoint );
			this.PlayLoop( CharaAnime.Sit2 );
			float sitTime = 0;
			sitTime = UnityEngine.Random.Range( this.kotatsu.minSitTime, this.kotatsu.maxSitTime );
			this.WaitForSecondWithRequestingAbort( sitTime );
			yield return null;
			this.SetLookDirection( param.lookPoint );
			this.PlayAnimeAndMoveAsync( CharaAnime.Situp2, param.sitEndPoint, this.kotatsu.sittingTime );
			yield return null;
			// Snaps the character to the entry point, which is also the target of the move call
			// that follows.
			this.SetPosition( param.entryPoint );
			this.GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint );

		}

		// going to kotatsu to lay
		if( Kotatsu.ActionType.Lay == param.actionType ) {

			this.SetLookDirection( param.lookPoint );
			this.PlayAnimeAndMoveAsync(CharaAnime.Lay, param.layPoint, this.kotatsu.sittingTime);
			yield return null;
			// Half the time, the character turns to face the entry point while lying.
			if( UnityEngine.Random.value < 0.5f ) {
				this.SetLookDirection( param.entryPoint );
			}

			this.PlayLoop( CharaAnime.Lay ); // 寝る
			float layTime = 0;
			// Lying lasts 1.5 times the sit range and sleeping lasts 2 times, so sit times of 10
			// to 20 give 15 to 30 seconds lying and 20 to 40 seconds sleeping.
			layTime = UnityEngine.Random.Range( this.kotatsu.minSitTime * 1.5f, this.kotatsu.maxSitTime * 1.5f );
			this.WaitForSecondWithRequestingAbort( layTime );
			yield return null;
			// Slides back to sitStartPoint with the Lay animation before heading to the entry
			// point.
			this.PlayAnimeAndMoveAsync( CharaAnime.Lay, param.sitStartPoint, this.kotatsu.sittingTime );
			yield return null;
			this.GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint );

		}

		// going to kotatsu to sleep
		if( Kotatsu.ActionType.Sleep == param.actionType ) {

			this.SetLookDirection( param.lookPoint );
			this.PlayAnimeAndMoveAsync( CharaAnime.SleepBegin, param.sleepPoint, this.kotatsu.sittingTime );
			yield return null;
			this.SetLookDirection( param.lookPoint );
			this.PlayLoop( CharaAnime.Sleeping ); // 寝る
			float sleepTime = 0;
			sleepTime = UnityEngine.Random.Range( this.kotatsu.minSitTime * 2, this.kotatsu.maxSitTime * 2 );
			this.WaitForSecondWithRequestingAbort( sleepTime );
			yield return null;
			this.SetLookDirection( param.lookPoint );
			this.PlayAnimeAndMoveAsync( CharaAnime.SleepEnd, param.sitStartPoint, this.kotatsu.sittingTime );
			yield return null;
			this.GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint );
		}

		// finish kotatsu
		if( param.index == 1 ) {
			this.kotatsu.IsIntoKotatsu( false, true );
		} else if( param.index == 2 ) {
			this.kotatsu.IsIntoKotatsu( false, false );
		}

	}
}
