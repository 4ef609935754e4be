/*
 * Plays an igloo visit along points offset from the igloo's local position. The character crawls
 * from entryPoint to middlePoint and turns the light on, then sits down toward actionPoint. After
 * a random sitting time it gets up back to middlePoint, turns the light off, crawls out to
 * exitPoint and walks to the entry point. Each leg interpolates over its configured duration.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_NyankoIgloo : CharacterState_DecopartsBase
{
	private NyankoIgloo igloo;

	private NyankoIgloo.RoutineParam routineParam;

	public CharacterState_Decoparts_NyankoIgloo(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_NyankoIgloo)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Finish receives the useFlag from the parameter stored by DecopartsRoutine.
		if (decoparts != null)
		{
			((NyankoIgloo)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// igloo is set only once DecopartsRoutine has run. When it is, the scale and rotation are
		// reset and the light is forced off before the base movement.
		if (igloo != null)
		{
			igloo.transform.localScale = Vector3.one;
			igloo.transform.localRotation = Quaternion.Euler(Vector3.zero);
			igloo.SetLightForce(false);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		igloo = (NyankoIgloo)decoparts;
		routineParam = (NyankoIgloo.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		// Faces Left when the entry lies left of middlePoint, otherwise Right.
		character.Direction = ((!(fromPosition.x < middlePosition.x)) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		animeManager.PlayLoop(CharaAnime.CrawlBack);
		float t = 0f;
		float time = routineParam.crawlTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(fromPosition, middlePosition, t / time));
			yield return null;
		}
		igloo.SetLight(true);
		// For example, with middle (0,0) and action (1,1), x 0 < 1 gives Left and y 0 < 1 gives
		// Front.
		Character.DIRECTION sitDirection = (((!(middlePosition.x < toPosition.x)) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((!(middlePosition.y < toPosition.y)) ? Character.DIRECTION.Back : Character.DIRECTION.Front));
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.Sitdown);
		t = 0f;
		time = routineParam.actionTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit);
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		SetLookDirectionLR(fromPosition, false);
		animeManager.Play(CharaAnime.Situp);
		t = 0f;
		time = routineParam.situpTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}
		SetPosition(middlePosition);
		igloo.SetLight(false);
		animeManager.PlayLoop(CharaAnime.CrawlFront);
		t = 0f;
		time = routineParam.crawlTime;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, exitPosition, t / time));
			yield return null;
		}
		// After crawling out, the character walks to fromPosition, the computed entry point.
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
