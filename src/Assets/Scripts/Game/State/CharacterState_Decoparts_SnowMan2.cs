/*
 * Runs a character to a SnowMan2's action point and plays terms of one Pickup followed by several
 * Puts facing its center. It then heads back to the entry point and finishes the snowman. When
 * m_IsMelt is set, SnowManCreate fires once, after the second-to-last term: with three terms after
 * the second, and never with one term. Finish also runs from OnFinished and when the snowman is
 * moved.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowMan2 : CharacterState_DecopartsBase
{
	private SnowMan2 snowman;

	private SnowMan2.RoutineParam param;

	public CharacterState_Decoparts_SnowMan2(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_SnowMan2)
	{
	}

	public override void OnFinished()
	{
		if ((bool)snowman)
		{
			snowman.Finish();
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		snowman.Finish();
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (SnowMan2.RoutineParam)param_;
		snowman = (SnowMan2)decoparts;
		snowman.m_DeltaTime = 0f;
		GotoRunningLinerNoNormalize(param.actionPoint);
		yield return null;
		SetLookDirection(param.actionPoint);
		// Integer Random.Range excludes the maximum, so term and action counts run from the
		// minimum up to one below the maximum.
		int term_count = Random.Range(snowman.minTermCount, snowman.maxTermCount);
		int term_playCount = 0;
		while (term_playCount < term_count && !RequestingAbort())
		{
			SetLookDirection(decoparts.GetCenter());
			PlayAnimeAsync(CharaAnime.Pickup);
			yield return null;
			int action_count = Random.Range(snowman.minActionCount, snowman.maxActionCount);
			int action_playCount = 0;
			while (action_playCount < action_count && !RequestingAbort())
			{
				SetLookDirection(decoparts.GetCenter());
				PlayAnimeAsync(CharaAnime.Put);
				yield return null;
				action_playCount++;
			}
			term_playCount++;
			if (snowman.m_IsMelt && term_playCount == term_count - 1)
			{
				snowman.SnowManCreate();
			}
		}
		// Finish follows without a yield in between.
		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		snowman.Finish();
	}
}
