/*
 * Plays a crawl across a Crawl decoration. Points are offsets from the decoration's local
 * position. The character faces toward the middle point and walks there. It then crawls linearly
 * to the crawl point over crawlTime, using CrawlBack when climbing (middle higher than entry) and
 * CrawlFront otherwise, and walks to the exit. OnFinished calls Finish with useMask;
 * OnDecopartsMoving resets the decoration's scale and rotation first.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Crawl : CharacterState_DecopartsBase
{
	private Crawl m_Decoparts;

	private Crawl.RoutineParam m_Param;

	public CharacterState_Decoparts_Crawl(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_Crawl)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.m_Decoparts != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (this.m_Decoparts != null)
		{
			this.m_Decoparts.transform.localScale = Vector3.one;
			this.m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Decoparts = (Crawl)this.decoparts;
		this.m_Param = (Crawl.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + this.m_Param.entryPoint;
		Vector3 middlePosition = basePosition + this.m_Param.middlePoint;
		Vector3 toPosition = basePosition + this.m_Param.crawlPoint;
		Vector3 exitPosition = basePosition + this.m_Param.exitPoint;
		// Faces right when the entry is left of the middle point, otherwise left.
		this.character.Direction = ((fromPosition.x < middlePosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
		this.GotoWalkLinerNoNormalize(middlePosition, null, 1f);
		yield return null;
		if (fromPosition.y < middlePosition.y)
		{
			this.animeManager.PlayLoop(CharaAnime.CrawlBack, false);
			float t = 0f;
			float time = this.m_Param.crawlTime;
			// Vector3.Lerp clamps t / time, so an overshooting last frame lands exactly on
			// toPosition. If crawlTime is zero or less, the loop is skipped and the walk to the
			// exit starts from the middle point.
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
		}
		else
		{
			this.animeManager.PlayLoop(CharaAnime.CrawlFront, false);
			float t = 0f;
			float time = this.m_Param.crawlTime;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
		}
		this.GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield return null;
		yield break;
	}
}
