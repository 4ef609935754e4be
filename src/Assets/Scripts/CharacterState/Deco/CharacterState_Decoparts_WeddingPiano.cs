/*
 * Seats a character at a wedding piano and plays the piano sound effect while the background music
 * is lowered. Afterwards it stands up and walks back. The entry point is kept in defaultPosition
 * so that OnFinished can walk the character there, restore its shadow and finish the piano. The
 * playing flag is set while the routine runs and cleared at its end or when the piano is moved.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WeddingPiano : CharacterState_DecopartsBase
{
	// 最後に戻す場所
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_WeddingPiano( Character chara, CharacterAnimeManager anime )
		: base(chara, anime, CharacterState.Decoparts_WeddingPiano)
	{
	}

	public override void OnFinished()
	{
		GotoWalkLiner(defaultPosition);
		RestoreShadow();
		base.OnFinished();
		if (decoparts != null) {
			((WeddingPiano)decoparts).Finish ();
		}
	}
    
	/// <summary>横槍で強制的にデコパーツを元に戻す直前 (中断ではない) に呼ばれます</summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// The piano is finished here before the base class moves it, and the flag shows the
		// performance is over.
		playing = false;
		if (decoparts != null) {
			((WeddingPiano)decoparts).Finish ();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		WeddingPiano.RoutineParam routineParam = (WeddingPiano.RoutineParam)param_;
		Vector3 basePosition	=  decoparts.transform.localPosition;
		WeddingPiano piano		= (WeddingPiano)decoparts;
		
		Vector3 fromPosition	= basePosition + routineParam.entryPoint;
		// Stored so that OnFinished walks the character back to the entry point whenever the state
		// ends.
		defaultPosition			= fromPosition;
		Vector3 toPosition		= basePosition + routineParam.playPoint;
		playing = true;
		
		ObjectManager objectManager = routineParam.objectManager;

		// With sitStartTimings 0.5 the character walks halfway from entry to play point, and the
		// sit slide covers the other half.
		Vector3 middlePosition	= Vector3.Lerp( fromPosition, toPosition, routineParam.sitStartTimings );
		
		// 主題位置へ移動する。ただしこの地点では大人剤の処理が入っておらず元の position をベースにしている
		KeepGotoNoNormalize( middlePosition );
		yield return null;

		UpdateCharacterDivision(true);
		
		// 座り
		Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.BACKWARDS;
		character.Direction = sitDirection;
		animeManager.Play( CharaAnime.Sitdown );
		// The shadow stays off while seated and is turned on again just before walking away.
		animeManager.SetActiveShadow( false );

		{
			float t = 0f;
			float time = routineParam.sitTime;
			while( t < time )
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t/time ) );
				yield return null;
			}
			animeManager.Play( CharaAnime.Sit );
			yield return null;
		}

		animeManager.PlayLoop( CharaAnime.Piano );

		SetPosition( toPosition );

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WEDDINGPIANO);
		EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM( 1f );

		float se_t = 0f;
		// Waits up to 43 seconds of frame time while the piano sound plays and leaves early if an
		// abort is requested.
		while(se_t < 43f && RequestingAbort() == false) {
			se_t += Time.deltaTime;
			yield return null;
		}

		// The sound effect is stopped only on abort; the background music fades back to default
		// volume either way.
		if (RequestingAbort()) {
			EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.WEDDINGPIANO);
		}
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM( 1f );

		// 立ち上がり
		SetLookDirectionLR( fromPosition );
		animeManager.Play( CharaAnime.Situp );

		{
			float t_up = 0f;
			// Standing up reuses sitTime, so the slide back to middlePosition lasts as long as the
			// sit-down slide.
			float time_up = routineParam.sitTime;
			while( t_up < time_up )
			{
				t_up += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t_up/time_up ) );
				yield return null;
			}

		}
		
		SetPosition( middlePosition );

		animeManager.SetActiveShadow( true );
		GotoWalkLinerNoNormalize( fromPosition );
		yield return null;
		
		playing = false;
	}

	/// <summary>
	/// When entering, the character faces back and turns right or left by the object manager's
	/// TurnFlag; otherwise it faces front with the opposite side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom) {
			character.SetBack ();
			if (objManager.TurnFlag) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		} else { 
			character.SetFront ();
			if (objManager.TurnFlag) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		}
	}
}
