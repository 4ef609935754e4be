/*
 * Takes a character through a bath decoration along one of two paths, chosen by
 * routineParam.lonely. A lonely cat jumps to the play point and bounces through random rounds of a
 * glad animation, spawning a ripple on each one. Otherwise the cat jumps to the jump point, sits,
 * stands back up and jumps out. When the cat is lonely or the only cat, it first waits for the lid
 * animation, opens the lid and starts the smog. Both paths end with a random celebration, release
 * the bath and walk to the exit; _JumpTo and _JumpFrom carry the arcs between the entry point and
 * the bath.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_GoemonBath : CharacterState_DecopartsBase
{
	private GoemonBath goemon;
	private GoemonBath.RoutineParam routineParam;
	private Vector3 defaultPosition = Vector3.zero;
	private Vector3 entryPosition;
	private Vector3 jumpPosition;
	private Vector3 sitPosition;
	private Vector3 playPosition;
	private Vector3 exitPosition;
	private Vector3 particlePosition;

	public CharacterState_Decoparts_GoemonBath(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_GoemonBath)
	{
	}

	public override void OnFinished()
	{
		// Walk back to the start position and bring the shadow back, since the bath hides it
		// during the visit.
		base.GotoWalkLiner(defaultPosition, null);
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		base.OnFinished();
	}

	/// <summary>
	/// This method contains no yield, so it is not an iterator: all its steps run when it is
	/// called, and it returns a new base enumerator. It reads goemon and routineParam, so
	/// DecopartsRoutine must have set them first.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		goemon.StopLidAnimation();
		goemon.PlayLidCloseAnimation();
		goemon.ResetParam();
		if (decoparts != null)
		{
			((GoemonBath)decoparts).Finish(routineParam.useMask);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (GoemonBath.RoutineParam)param_;
		goemon = (GoemonBath)decoparts;
		defaultPosition = GetPosition();
		Vector3 basePosition = decoparts.transform.localPosition;
		entryPosition = basePosition + routineParam.entryPoint;
		jumpPosition = basePosition + routineParam.jumpPoint;
		sitPosition = basePosition + routineParam.sitPoint;
		playPosition = basePosition + routineParam.playPoint;
		exitPosition = basePosition + routineParam.exitPoint;
		particlePosition = basePosition + routineParam.particlePoint;
		Vector3 offsetPosition = new Vector3(0f, 1f, 0f);
		float sitMinTime = routineParam.actionMinTime;
		float sitMaxTime = routineParam.actionMaxTime;
		int jumpCountMax = routineParam.jumpCountMax;
		int jumpCountMin = routineParam.jumpCountMin;
		int termCountMax = routineParam.termCountMax;
		int termCountMin = routineParam.termCountMin;
		playing = true;
		if (routineParam.lonely || routineParam.catCount == 1)
		{
			// The low bit comes from which side of the sit point the entry lies on, and the 2 bit
			// is set; for example, entry.x 3 and sit.x 1 give 0 | 2 = 2.
			character.Direction = (Character.DIRECTION)((entryPosition.x > sitPosition.x ? 0 : 1) | 2);
			// The lid must be still before it is opened, and fully open before the cat jumps in.
			while (goemon.IsLidAnimation())
			{
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
			}
			goemon.PlayLidOpenAnimation();
			routineParam.smog.emit = true;
			while (goemon.IsLidAnimation())
			{
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
			}
		}
		if (routineParam.lonely)
		{
			animeManager.SetActiveShadow(false);
			RunAsyncAndBlockedResume(_JumpTo(playPosition));
			yield return null;
			SetDirection(false);
			character.SetFront();
			SetPosition(playPosition);
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			int term_count = 0;
			// Integer Random.Range excludes its max, so there are termCountMin to termCountMax - 1
			// rounds; the same holds for the jumps in each round.
			int term_playCount = UnityEngine.Random.Range(termCountMin, termCountMax);
			while (term_count < term_playCount && !RequestingAbort())
			{
				int count = 0;
				int lastRippleCount = -1;
				int playCount = UnityEngine.Random.Range(jumpCountMin, jumpCountMax);
				while (count < playCount && !RequestingAbort())
				{
					SetDirection(false);
					character.SetFront();
					animeManager.Play(CharaAnime.GladMute);
					exSpriteAnimation anime = animeManager.exSpriteAnime;
					while (animeManager.IsPlaying())
					{
						// Frame 6 of each glad play spawns one ripple; lastRippleCount stops a
						// frame that lasts several updates from spawning more.
						if (anime.GetCurFrameIndex() == 6 && lastRippleCount != count)
						{
							goemon.CreateParticle(routineParam.ripple, character.transform.localPosition);
							lastRippleCount = count;
						}
						yield return null;
					}
					count++;
					yield return null;
				}
				animeManager.Play(CharaAnime.Wait);
				while (animeManager.IsPlaying())
				{
					yield return null;
				}
				term_count++;
				yield return null;
			}
			RunAsyncAndBlockedResume(_JumpFrom(playPosition));
			yield return null;
		}
		else
		{
			animeManager.SetActiveShadow(false);
			RunAsyncAndBlockedResume(_JumpTo(jumpPosition));
			yield return null;
			// Same side bit as the lonely case, but with the 2 bit clear.
			Character.DIRECTION sitDirection = (Character.DIRECTION)((entryPosition.x > sitPosition.x ? 0 : 1) | 0);
			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync(CharaAnime.Sit, sitPosition);
			yield return null;
			float sitTime = UnityEngine.Random.Range(sitMinTime, sitMaxTime);
			WaitForSecondWithRequestingAbort(sitTime);
			yield return null;
			animeManager.Play(CharaAnime.Situp);
			float t = 0f;
			// Stand up by sliding from the sit point back to the jump point over 0.2 seconds, then
			// jump out from one unit above it.
			float sitUpTime = 0.2f;
			while (t < sitUpTime)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(sitPosition, jumpPosition, t / sitUpTime));
				yield return null;
			}
			SetPosition(jumpPosition);
			RunAsyncAndBlockedResume(_JumpFrom(jumpPosition + offsetPosition));
			yield return null;
		}
		yield return null;
		// Random.Range(0, 100) yields 0 to 99, so 60 of the 100 outcomes celebrate with GladMute.
		if (UnityEngine.Random.Range(0, 100) < 60)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 3);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
		playing = false;
		goemon.CatRelease();
		if (decoparts != null)
		{
			((GoemonBath)decoparts).Finish(routineParam.useMask);
		}
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
	}

	private IEnumerator _JumpTo(Vector3 toPosition)
	{
		// The arc peaks at two JumpVector lengths above the midpoint.
		Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + toPosition) * 0.5f + Character.JumpVector * 2, toPosition);
		// Both branches set the low bit the same way, except when entry.x equals toPosition.x:
		// then the turned branch gives 1 and the other gives 0.
		if (goemon.IsTurned())
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x > toPosition.x ? 0 : 1) | 2);
		}
		else
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x < toPosition.x ? 1 : 0) | 2);
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		// Direction is set again after Jump1, so it reflects IsTurned at the moment of the flight.
		if (goemon.IsTurned())
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x > toPosition.x ? 0 : 1) | 2);
		}
		else
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x < toPosition.x ? 1 : 0) | 2);
		}
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		while (now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		// Snap to the end of the curve, since the last frame's now/limit stays below 1.
		SetPosition(bezier.GetPointAtTime(1f));
		yield return null;
		if (routineParam.ripple != null)
		{
			goemon.CreateParticle(routineParam.ripple, character.transform.position);
		}
		PlayAnimeAsync(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.2f);
		yield return null;
	}

	private IEnumerator _JumpFrom(Vector3 fromPosition)
	{
		Bezier2 bezier = new Bezier2(fromPosition, (fromPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
		if (goemon.IsTurned())
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x > fromPosition.x ? 1 : 0) | 0);
		}
		else
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x < fromPosition.x ? 0 : 1) | 0);
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		// A ripple marks the take-off from the water.
		if (routineParam.ripple != null)
		{
			goemon.CreateParticle(routineParam.ripple, character.transform.position);
		}
		// As in _JumpTo, the branches differ only when the x values are equal; here the 2 bit is
		// clear.
		if (goemon.IsTurned())
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x > fromPosition.x ? 1 : 0) | 0);
		}
		else
		{
			character.Direction = (Character.DIRECTION)((entryPosition.x < fromPosition.x ? 0 : 1) | 0);
		}
		animeManager.Play(CharaAnime.Jump2);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		while (now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		// Lands exactly on the entry point.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
