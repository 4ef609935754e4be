/*
 * Moves a character onto a step ladder decoration and back. It jumps from the entry point to the
 * step along a curve, then sits or looks around. Afterwards it jumps back and walks to the entry
 * point. Every point is the decoration's local position plus an offset from RoutineParam. The
 * shadow is hidden while on the ladder and turned back on after the return jump. OnDecopartsMoving
 * and OnFinished also call RestoreShadow, so an interrupted routine still gets its shadow back.
 * OnFinished calls Finish on the ladder once the routine has stored it.
 */
using System;
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_StepLadder :
	CharacterState_DecopartsBase
{
	StepLadder m_Deco;
	StepLadder.RoutineParam m_Param;

	Vector3 m_BasePos;
	Vector3 m_EntryPos;
	Vector3 m_ActionPos;
	Vector3 m_SitPos;

	public CharacterState_Decoparts_StepLadder(
		Character chara,
		CharacterAnimeManager anime
	) :
		base(chara, anime, CharacterState.Decoparts_StepLadder)
	{
	}

	/// <summary>
	/// Runs the base handling first, then clears playing and restores the shadow.
	/// </summary>
	protected
	override
	IEnumerator
	OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(
			base.OnDecopartsMoving()
			);

		playing = false;
		RestoreShadow();
		yield return null;
	}

	public
	override
	void
	OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if(m_Deco != null){
			m_Deco.Finish();
		}
	}

	protected
	override
	IEnumerator
	DecopartsRoutine(
		object param_,
		bool resumed
		)
	{
		m_Deco = (StepLadder) decoparts;
		m_Param = (StepLadder.RoutineParam) param_;

		// These points are fixed once here and reused by every later step, including the final
		// walk to m_EntryPos.
		m_BasePos = decoparts.transform.localPosition;
		m_EntryPos  = m_BasePos + m_Param.entryPoint;
		m_ActionPos = m_BasePos + m_Param.stepPoint;
		m_SitPos = m_BasePos + m_Param.sitPoint;

		SetDirection(false);
		animeManager.SetActiveShadow(false);
		playing = true;
		RunAsyncAndBlockedResume(_JumpTo());											yield return null;
		RunAsyncAndBlockedResume(_MainRoutine());										yield return null;

		RunAsyncAndBlockedResume( _JumpFrom() );										yield return null;
		playing = false;
		animeManager.SetActiveShadow(true);
		GotoWalkLinerNoNormalize(m_EntryPos, null, 1.0f);								yield return null;
	}

	IEnumerator
	_MainRoutine()
	{
		PlayLoop(CharaAnime.Wait);														yield return null;
		WaitForSecondWithRequestingAbort(1.0f);											yield return null;
		PlayAnimeAsync(CharaAnime.GladMute, 2, false);									yield return null;


		// The character sits when Random.value >= sitParsent; with sitParsent 0.3 it sits about
		// 70% of the time and looks around otherwise.
		if(UnityEngine.Random.value >= m_Param.sitParsent){
			SetDirection(true);
			// Faces LEFT when the entry point lies left of the step, otherwise RIGHT, before the
			// sit animation moves it to m_SitPos.
			Character.DIRECTION sitDirection =
				(Character.DIRECTION)(
					( (m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) |
					Character.DIRECTION.NONE
				);
			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_SitPos, -1.0f);					yield return null;
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(	m_Param.minSitTime,m_Param.maxSitTime));yield return null;
			// Stands back up at m_ActionPos so the return jump starts from the step.
			PlayAnimeAndMoveAsync(CharaAnime.Situp, m_ActionPos, -1.0f);				yield return null;
		}
		else{
			float lookAroundTime = UnityEngine.Random.Range(m_Param.lookAroundMinTime, m_Param.lookAroundMaxTime);
			LookAround(lookAroundTime, true, 1.0f);										yield return null;
			PlayLoop(CharaAnime.Wait);													yield return null;
			WaitForSecond(0.5f);						yield return null;
			PlayAnimeAsync(CharaAnime.FarmCare, 2, false);								yield return null;
		}
	}

	IEnumerator
	_JumpTo()
	{
		// Quadratic curve from the entry point to the step. Its control point is the midpoint
		// raised by twice Character.JumpVector, which gives the arc.
		Bezier2 bezier = new Bezier2(
			m_EntryPos,
			(m_EntryPos + m_ActionPos) * 0.5f + Character.JumpVector * 2.0f,
			m_ActionPos
		);

		// こっち向いてジャンプ開始
		if(m_Deco.IsTurned()){
			// Facing is mirrored when the ladder is turned. Unturned with the entry left of the
			// step gives LEFT|NORMALIZED; turned with the entry right of the step gives
			// RIGHT|NORMALIZED. The other case gives the opposite side with NONE.
			character.Direction = (
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.NORMALIZED : Character.DIRECTION.NONE)
			);
		}
		else{
			character.Direction = (
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) |
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.NORMALIZED : Character.DIRECTION.NONE)
			);
		}
		PlayAnimeAsync(CharaAnime.Jump1, false);										yield return null;
		// The same facing is applied again after Jump1, before the flight starts.
		if(m_Deco.IsTurned()){
			character.Direction = (
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.NORMALIZED : Character.DIRECTION.NONE)
			);
		}
		else{
			character.Direction = (
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) |
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.NORMALIZED : Character.DIRECTION.NONE)
			);
		}
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0.0f;
		// Progress is now/limit across the Jump2 length. The loop stops short of exactly 1, and a
		// zero length skips it, so the step below snaps to the end point.
		while(now < limit){
			SetPosition(bezier.GetPointAtTime(now/limit));
			now += Time.deltaTime;														yield return null;
		}
		SetPosition(bezier.GetPointAtTime(1.0f));										yield return null;

		PlayAnimeAsync(CharaAnime.HalfSitting, false);									yield return null;
		WaitForSecond(0.2f);															yield return null;
	}

	IEnumerator
	_JumpFrom()
	{
		// The same arc reversed, from the step back to the entry point.
		Bezier2 bezier = new Bezier2(
			m_ActionPos,
			(m_ActionPos + m_EntryPos) * 0.5f + Character.JumpVector * 2.0f,
			m_EntryPos
		);

		// For the same layout, side and NORMALIZED flag are both the opposite of _JumpTo's, so the
		// character turns toward the entry side.
		if(m_Deco.IsTurned()){
			character.Direction = (
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) |
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.NONE : Character.DIRECTION.NORMALIZED)
			);
		}
		else{
			character.Direction = (
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.NONE : Character.DIRECTION.NORMALIZED)
			);
		}
		PlayAnimeAsync(CharaAnime.Jump1, false);										yield return null;

		if(m_Deco.IsTurned()){
			character.Direction = (
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) |
				((m_EntryPos.x > m_ActionPos.x) ? 
					Character.DIRECTION.NONE : Character.DIRECTION.NORMALIZED)
			);
		}
		else{
			character.Direction = (
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
				((m_EntryPos.x < m_ActionPos.x) ? 
					Character.DIRECTION.NONE : Character.DIRECTION.NORMALIZED)
			);
		}
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0.0f;
		while(now < limit){
			SetPosition(bezier.GetPointAtTime(now/limit));
			now += Time.deltaTime;														yield return null;
		}
		// Snaps exactly to the entry point before the landing animation.
		SetPosition(m_EntryPos);
		PlayAnimeAsync(CharaAnime.Jump3, false);										yield return null;
	}
}
