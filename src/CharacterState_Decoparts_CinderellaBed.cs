/*
 * Plays a character's visit to a CinderellaBed decoration. DecopartsRoutine places every waypoint
 * relative to the bed and opens its door. It then runs either a Sleep sequence (jump in, sleep for
 * a random time, wake) or a Dive sequence (leap along a curve, land, lie still, tumble). Both end
 * with a jump to the exit, Finish(index) on the bed, a walk out and a closed door. The routine
 * stores the start position in a field, and OnFinished walks the character back to it.
 * OnDecopartsMoving handles a bed that is moved mid-visit: it clears playing, finishes the bed and
 * closes its door.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CinderellaBed : CharacterState_DecopartsBase
{
	/// <summary>
	/// Recorded at the start of DecopartsRoutine; stays Vector3.zero if OnFinished runs before any
	/// routine has started.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_CinderellaBed(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_CinderellaBed)
	{
	}

	public override void OnFinished()
	{
		// The walk back is issued before base.OnFinished, using the position captured when the
		// routine began.
		GotoWalkLiner(this.defaultPosition, null);
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Base handling runs first. The shadow is re-enabled before the bed's Finish, because the
		// Dive branch turns it off and may not have restored it.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		this.playing = false;
		if (this.decoparts != null)
		{
			this.animeManager.SetActiveShadow(true);
			((CinderellaBed)this.decoparts).Finish();
		}
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			((CinderellaBed)this.decoparts).CloseDoor();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		CinderellaBed.RoutineParam param = (CinderellaBed.RoutineParam)param_;
		CinderellaBed bed = (CinderellaBed)this.decoparts;
		this.defaultPosition = this.GetPosition();
		// Waypoints are offsets from the bed's local position, so the path follows the bed
		// wherever it is placed.
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + param.entryPoint;
		Vector3 jumpPosition = basePosition + param.jumpPoint;
		Vector3 exitPosition = basePosition + param.exitPoint;
		Vector3 jumphigh = basePosition + param.jumpPointHigh;
		this.playing = true;
		// Always called with true here, which turns the character to its back and picks its side
		// from the TurnFlag.
		this.UpdateCharacterDivision(true);
		bed.OpenDoor();
		if (param.actionType == CinderellaBed.ActionType.Sleep)
		{
			int jumpCountMax = param.jumpCountMax;
			int jumpCountMin = param.jumpCountMin;
			int termCountMax = param.termCountMax;
			int termCountMin = param.termCountMin;
			Vector3 sleepPosition = basePosition + param.sleepPoint;
			this.SetDirection(true);
			this.character.SetBack();
			// Sleep branch: after jumping to jumpPosition, the character is snapped onto
			// sleepPosition before the sleep animation starts.
			this.PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, 1.2f);
			yield return null;
			this.playing = true;
			this.SetDirection(true);
			this.SetPosition(sleepPosition);
			this.PlayAnimeAsync(CharaAnime.SleepChairBegin, false);
			yield return null;
			// Sleep length is a random float between minPlayTime and maxPlayTime; the wait ends
			// early if an abort is requested.
			this.PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(param.minPlayTime, param.maxPlayTime), null);
			yield return null;
			this.PlayAnimeAsync(CharaAnime.SleepChairEnd, false);
			yield return null;
			this.SetDirection(false);
			this.playing = false;
			yield return null;
			this.character.SetFront();
		}
		else if (param.actionType == CinderellaBed.ActionType.Dive)
		{
			Vector3 fromPosition = basePosition + param.entryPoint;
			Vector3 toPosition = basePosition + param.actionPoint;
			// The dive starts part-way between entry and action point; for example,
			// actionStartTiming 0.25 starts it a quarter of the way along.
			Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, param.actionStartTiming);
			this.SetLookDirection(toPosition);
			this.character.SetBack();
			// Arc control point: the midpoint of start and landing, lifted by JumpVector times
			// diveJumpHeight, so a larger height gives a higher arc.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * param.diveJumpHeight, toPosition);
			this.PlayAnimeAsync(CharaAnime.Jump1, false);
			this.animeManager.SetActiveShadow(false);
			yield return null;
			this.animeManager.Play(CharaAnime.Jump2, null, false);
			float t = 0f;
			float time = param.actionTime;
			bool switchAnime = false;
			while (t < time)
			{
				t += Time.deltaTime;
				// Clamp01 keeps the rate at 1 when the last frame overshoots. For example, with
				// actionTime 2 and t 1.2, the rate is 0.6, and the Dive animation switches in once
				// the rate passes action2StartTiming.
				float timeRate = Mathf.Clamp01(t / time);
				if (!switchAnime && timeRate > param.action2StartTiming)
				{
					this.animeManager.Play(CharaAnime.Dive, null, false);
					switchAnime = true;
				}
				this.SetPosition(bezier.GetPointAtTime(timeRate));
				yield return null;
			}
			((CinderellaBed)this.decoparts).PlaySE();
			((CinderellaBed)this.decoparts).EmmitDustParticle(param.index);
			middlePosition = fromPosition + param.diveLandingOffset;
			this.SetPosition(toPosition);
			// Lies at the landing point for a random time between minPlayTime and maxPlayTime
			// before turning back toward the entry and tumbling.
			this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minPlayTime, param.maxPlayTime));
			yield return null;
			this.SetLookDirectionLR(fromPosition, false);
			this.animeManager.Play(CharaAnime.Tumble2, null, false);
			yield return null;
			this.character.SetFront();
		}
		// Shared exit for both action types; the shadow is re-enabled only after this jump lands.
		this.PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, 1.2f);
		yield return null;
		this.animeManager.SetActiveShadow(true);
		this.playing = false;
		if (this.decoparts != null)
		{
			((CinderellaBed)this.decoparts).Finish(param.index);
		}
		this.GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
		bed.CloseDoor();
		yield break;
	}

	/// <summary>
	/// Sets facing for entering (back, right when TurnFlag is set, else left) or leaving (front,
	/// with the sides swapped).
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			this.character.SetBack();
			if (this.objManager.TurnFlag)
			{
				this.character.SetRight();
			}
			else
			{
				this.character.SetLeft();
			}
		}
		else
		{
			this.character.SetFront();
			if (this.objManager.TurnFlag)
			{
				this.character.SetLeft();
			}
			else
			{
				this.character.SetRight();
			}
		}
	}
}
