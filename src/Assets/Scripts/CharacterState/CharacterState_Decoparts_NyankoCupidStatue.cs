/*
 * Drives a character through a statue visit for two. DecopartsRoutine walks to the entry and seat
 * points and registers with the statue through Assign. It then blocks on _Wait until a partner
 * appears, an abort is requested or the wait budget runs out. With a partner, the character sits
 * for a random time before walking to the exit. m_Decoparts and m_Param are kept so that
 * OnFinished can Release and Finish the statue.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_NyankoCupidStatue : CharacterState_DecopartsBase
{
	private NyankoCupidStatue m_Decoparts;

	private NyankoCupidStatue.RoutineParam m_Param;

	private Vector3 m_EntryPos;

	public CharacterState_Decoparts_NyankoCupidStatue(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_NyankoCupidStatue)
	{
	}

	/// <summary>
	/// The statue is released and finished only when DecopartsRoutine has stored m_Decoparts;
	/// otherwise only the shadow is restored.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.Release(this, m_Param);
			m_Decoparts.Finish(m_Param);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// On resume, the character is put back at the saved entry point and the statue's scale and
		// rotation are reset before the base movement runs.
		SetPosition(m_EntryPos);
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (NyankoCupidStatue.RoutineParam)param_;
		m_Decoparts = (NyankoCupidStatue)decoparts;
		m_EntryPos = m_Param.entryPoint;
		Vector3 fromPosition = m_Param.entryPoint;
		Vector3 sitFromPosition = m_Param.sitFromPoint;
		Vector3 sitToPosition = m_Param.sitToPoint;
		Vector3 exitPosition = m_Param.exitPoint;
		GotoRunningLinerNoNormalize(fromPosition);
		yield return null;
		GotoRunningLinerNoNormalize(sitFromPosition);
		yield return null;
		playing = true;
		m_Decoparts.Assign(this, m_Param);
		RunAsyncAndBlockedResume(_Wait());
		yield return null;
		// The character sits only when a partner arrived during _Wait; otherwise it goes straight
		// to the exit.
		if (!RequestingAbort() && _GetPartner() != null)
		{
			character.Direction = ((fromPosition.x < sitFromPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			// Front is added unless the entry is more than 0.3 below the seat start. For example,
			// with entry y 1.0 and seat y 0.5, 1.0 < 0.8 is false, so Front is set.
			if (!(fromPosition.y < sitFromPosition.y + 0.3f))
			{
				character.Direction |= Character.DIRECTION.Front;
			}
			animeManager.Play(CharaAnime.Sitdown2);
			float now = 0f;
			float limit = m_Param.toSitTime;
			// Vector3.Lerp clamps its factor to 1, so the last frame lands on sitToPosition even
			// when now overshoots limit.
			while (now < limit)
			{
				now += Time.deltaTime;
				SetPosition(Vector3.Lerp(sitFromPosition, sitToPosition, now / limit));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit2);
			SetPosition(sitToPosition);
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime));
			yield return null;
			animeManager.Play(CharaAnime.Situp2);
			now = 0f;
			limit = m_Param.fromSitTime;
			while (now < limit)
			{
				now += Time.deltaTime;
				SetPosition(Vector3.Lerp(sitToPosition, sitFromPosition, now / limit));
				yield return null;
			}
		}
		playing = false;
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}

	private CharacterState_Decoparts_NyankoCupidStatue _GetPartner()
	{
		return m_Decoparts.GetPartner(m_Param);
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		// actionTimer starts at 0, so the first frame already summons a cat and picks a facing.
		float actionTimer = 0f;
		float limit = m_Param.maxWaitTimeSec;
		while (_GetPartner() == null && !RequestingAbort() && limit > 0f)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f)
			{
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					CatController.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{
					// A character is already heading to the statue here. actionTimer is slightly
					// negative, so the budget shrinks by half of that overshoot.
					limit += actionTimer * 0.5f;
				}
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				actionTimer = m_Param.waitActionInterval;
			}
			yield return null;
		}
		if (_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
		}
	}
}
