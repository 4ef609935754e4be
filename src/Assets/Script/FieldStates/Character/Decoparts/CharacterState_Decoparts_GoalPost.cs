/*
 * Runs a character into a goal-post decoration, tumbles it to a spot beside the post, plays a
 * farm-care animation facing the post and then walks it out to the exit point. Every point is an
 * offset from the goal post's local position. defaultPosition holds where the character began, so
 * OnFinished can walk it back there.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_GoalPost : CharacterState_DecopartsBase
{
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_GoalPost(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_GoalPost)
	{
	}

	public override void OnFinished()
	{
		// Walk back first, then let the base state finish.
		base.GotoWalkLiner(defaultPosition, null);
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if (decoparts != null)
		{
			((GoalPost)decoparts).Finish();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		GoalPost.RoutineParam routineParam = (GoalPost.RoutineParam)param_;
		GoalPost goalPost = (GoalPost)decoparts;
		defaultPosition = GetPosition();
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		playing = true;
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Run);
		// Run from the entry point to the threshold over thresholdPointReachTime. Vector3.Lerp
		// clamps now/limit above 1, so the last frame lands on the threshold. With a limit of 0
		// the loop is skipped and no position is set.
		float now = 0f;
		float limit = routineParam.thresholdPointReachTime;
		while (now < limit)
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
			SetPosition(position);
			yield return null;
		}
		yield return null;
		GotoTumbleLiner(stayPosition, false);
		yield return null;
		SetLookDirectionLR(decoparts.transform.localPosition, false);
		PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;
		// The goal post is released before the character walks away.
		playing = false;
		if (decoparts != null)
		{
			((GoalPost)decoparts).Finish();
		}
		GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
	}

	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Only called with true here: the character faces back, and its side comes from TurnFlag.
		// The false branch is the mirrored front-facing setup.
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.TurnFlag)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.TurnFlag)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
