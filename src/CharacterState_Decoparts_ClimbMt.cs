/*
 * Plays a climb-and-slide visit on a Fujisan2 decoration. Entry, climb, action, slide-start and
 * exit points come from the parameter without adding the decoration's position. The character
 * climbs the toActionPoints, running for the first climbTiredCount of them and walking the rest.
 * It strikes a pose for 2 s, walks to the slide start and waits, then _Sliding moves it through
 * the slide routes in sitting animations before it runs off to the exit. OnFinished and
 * OnDecopartsMoving restore the shadow; OnDecopartsMoving also resets the decoration's scale and
 * rotation.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ClimbMt : CharacterState_DecopartsBase
{
	private Fujisan2 m_Decoparts;

	private Fujisan2.RoutineParam m_Param;

	private Vector3 m_EntryPosition;

	private Vector3[] m_ToActionPositions;

	private Vector3 m_ActionPosition;

	private Vector3[] m_ToExitPositions;

	private Vector3 m_StartSlidePosition;

	private Vector3 m_ExitPosition;

	private Fujisan2 slide;

	/// <summary>
	/// The move type of the previous slide route; _Sliding compares against it so Sitdown plays
	/// only when a slide stretch begins.
	/// </summary>
	private Fujisan2.MoveType beforeMoveType;

	public CharacterState_Decoparts_ClimbMt(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_ClimbMt)
	{
	}

	public override void OnFinished()
	{
		this.RestoreShadow();
		base.OnFinished();
		if (this.m_Decoparts != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.m_Decoparts != null)
		{
			this.m_Decoparts.transform.localScale = Vector3.one;
			this.m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// The decoration is reset and notified before the base class handles the move.
			this.m_Decoparts.OnDecopartsMoving();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Decoparts = this.decoparts.GetComponent<Fujisan2>();
		this.slide = (Fujisan2)this.decoparts;
		this.m_Param = (Fujisan2.RoutineParam)param_;
		this.m_EntryPosition = this.m_Param.entryPoint;
		this.m_ToActionPositions = this.m_Param.toActionPoints;
		this.m_ActionPosition = this.m_Param.actionPoint;
		this.m_StartSlidePosition = this.m_Param.startSlidePoint;
		this.m_ExitPosition = this.m_Param.exitPoint;
		this.playing = true;
		int index = 0;
		Vector3[] array = this.m_ToActionPositions;
		for (int i = 0; i < array.Length; i++)
		{
			Vector3 p = array[i];
			if (index < this.m_Param.climbTiredCount)
			{
				this.GotoRunningLinerNoNormalize(p, false, 1f);
			}
			else
			{
				this.GotoWalkLinerNoNormalize(p, null, 1f);
			}
			index++;
			yield return null;
		}
		this.GotoWalkLinerNoNormalize(this.m_ActionPosition, null, 1f);
		yield return null;
		this.SetPosition(this.m_ActionPosition);
		this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
		yield return null;
		this.animeManager.PlayLoop(CharaAnime.SigPose, false);
		this.WaitForSecondWithRequestingAbort(2f);
		yield return null;
		this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
		yield return null;
		this.GotoWalkLinerNoNormalize(this.m_StartSlidePosition, null, 1f);
		yield return null;
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		this.WaitForSecondWithRequestingAbort(1f);
		yield return null;
		// Blocks on the whole slide sequence; the character ends at the last route's slide
		// position.
		RunAsyncAndBlockedResume(this._Sliding(this.m_Param.slide, false), null, null);
		yield return null;
		this.PlayAnimeAsync(CharaAnime.FarmCare, false);
		yield return null;
		this.playing = false;
		this.GotoRunningLinerNoNormalize(this.m_ExitPosition, false, 1f);
		yield return null;
		this.SetPosition(this.m_ExitPosition);
		yield return null;
		yield break;
	}

	private IEnumerator _Sliding(Fujisan2.Route[] routes, bool reverse = false)
	{
		Fujisan2.MoveType slideConvertTo = Fujisan2.MoveType.Slide;
		this.HideShadow();
		int routeIndex = 0;
		while (routeIndex < routes.Length)
		{
			Fujisan2.Route it = routes[routeIndex];
			Vector3 fromPosition = this.GetPosition();
			Vector3 toPosition = it.p;
			// The route's rotation is negated when the decoration is turned, mirroring the slide.
			float charaRotate = (!this.decoparts.IsTurned()) ? it.charaRotate : (-it.charaRotate);
			float moveSpeed = this.character.WalkSpeed;
			CharaAnime animeType = CharaAnime.Walk;
			Character.DIRECTION beforeDirection = this.character.Direction;
			// Faces left when moving toward smaller x; reverseLR flips that through the XOR.
			this.character.SetLeftOrRight(fromPosition.x > toPosition.x ^ it.reverseLR);
			this.character.SetFrontOrBack(it.front);
			Character.DIRECTION currentDirection = this.character.Direction;
			Fujisan2.MoveType moveType = it.moveType;
			// DefaultOrPrevMoveType always becomes Slide here, because slideConvertTo is fixed to
			// Slide.
			if (moveType == Fujisan2.MoveType.DefaultOrPrevMoveType)
			{
				moveType = slideConvertTo;
			}
			Fujisan2.MoveType moveType2 = moveType;
			if (moveType2 == Fujisan2.MoveType.Slide)
			{
				if (this.beforeMoveType != Fujisan2.MoveType.Slide)
				{
					// Sitdown plays with the facing from before this route, then the new facing is
					// restored.
					this.character.Direction = beforeDirection;
					this.animeManager.SetActiveShadow(false);
					this.PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + this.slide.RevisionTurn(this.slide.sitdownOffset), charaRotate, this.slide.sitdownTime);
					yield return null;
					this.character.Direction = currentDirection;
				}
				// Sit duration is the 2D distance over slideSpeed; for example, 3 units at
				// slideSpeed 1.5 take 2 s. Both targets add the turn-corrected sitdownOffset.
				this.PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + this.slide.RevisionTurn(this.slide.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / it.slideSpeed);
				yield return null;
			}
			// A route marked end stops the loop before beforeMoveType is updated.
			if (it.end)
			{
				break;
			}
			this.beforeMoveType = moveType;
			routeIndex++;
		}
		this.RestoreShadow();
		this.animeManager.SetActiveShadow(true);
		yield break;
	}
}
