/*
 * Walks a character to a bell decoration, swings a hammer at it, idles for a moment and walks
 * back. DecopartsRoutine asks the decoration for a routine parameter through Assign. OnFinished
 * and OnDecopartsMoving both release the decoration with that parameter's useFlag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Class for Joyanokane(Evening bell of Jodoji temple) interaction
/// Character/Decopartごとにインスタンスを作る
/// </summary>
public class CharacterState_Decoparts_Joyanokane : CharacterState_DecopartsBase
{
	private Joyanokane.RoutineParam routineParam = null;

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	public CharacterState_Decoparts_Joyanokane( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_Joyanokane ) {
	}

	/// <summary>
	/// finished method
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null ) {
			Joyanokane joyanokane = ( Joyanokane )( object )this.decoparts;
			joyanokane.Finish( this.routineParam.useFlag );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if( decoparts != null ) {
			Joyanokane joyanokane = ( Joyanokane )( object )this.decoparts;
			joyanokane.Finish( this.routineParam.useFlag );
		}
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// 专用ルーチン処理
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		Joyanokane Joyanokane = this.decoparts.GetComponent<Joyanokane>();
		// routineParam comes from Assign here; OnFinished and OnDecopartsMoving read it later.
		this.routineParam = Joyanokane.Assign( this.character );

		//================================================
		// UGUI 座標対応
		Vector3 basePosition = this.decoparts.transform.localPosition;
		// The parameter points are offsets from the decoration's local position.
		Vector3 fromPosition = ( basePosition + this.routineParam.entryPoint );		
		Vector3 middlePosition = ( basePosition + this.routineParam.middlePoint ); 
		Vector3 toPosition =  ( basePosition + this.routineParam.actionPoint );


		//================================================
		// Walk to JoyaStone
		this.GotoRunningLinerNoNormalize( middlePosition, false );
		yield return null;
		this.GotoRunningLinerNoNormalize( toPosition, false );
		yield return null;


		//================================================
		// swing wooden hammer
		this.PlayAnimeAsync( CharaAnime.SwingWoodenHammerBegin );
		yield return null;

		// let's do a pre-action randomly
		if( Random.Range( 1, 100 ) < 95 ) {
			// Random.Range(1, 100) gives 1 to 99, so 94 of 99 values pass. When they do, two
			// pre-swings (the bell's pre-animation plus a swing) come before the main strike.
			int count = 0;
			while( count < 2 ) {
				Joyanokane.PlayPreAnimationSync();
				this.PlayAnimeAsync( CharaAnime.SwingWoodenHammer );
				yield return null;
				count++;
			}
		}
		// The main strike plays the bell animation together with the character's act animation.
		Joyanokane.PlayAnimationSync();
		this.PlayAnimeAsync( CharaAnime.SwingWoodenHammerAct );
		yield return null;


		//================================================
		// stay
		this.animeManager.PlayLoop( CharaAnime.Wait ); 
		float stayTime = 0;
		// Idles for 2 seconds of frame time, adding each frame's time after its yield.
		while( stayTime < 2f )// 2sec
		{
			yield return null;
			stayTime += Time.deltaTime;
		}

		//================================================
		// Walk back
		this.GotoRunningLinerNoNormalize( middlePosition, false );
		yield return null;

		// For 65 of 100 values the character cheers three times with Glad; otherwise it plays
		// FarmCare once.
		if( Random.Range( 0, 100 ) < 65 ) {
			int count = 0;
			while( count < 3 ) {
				this.PlayAnimeAsync( CharaAnime.Glad );
				yield return null;
				count++;
			}
		} else {
			this.PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}

		// playing is cleared before the final walk back to the entry point.
		this.playing = false;

		this.GotoWalkLinerNoNormalize( fromPosition );
		yield return null;
	}
}
