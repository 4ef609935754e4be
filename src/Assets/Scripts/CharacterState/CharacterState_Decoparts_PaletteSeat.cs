/*
 * Runs a character's visit to a palette seat. The character walks in, sits for a random time and
 * gets up. Depending on useFlag and chance, it then tumbles or walks to the center. Finally it
 * either jumps out, or slides down the seat and paints it before leaving. The points in
 * routineParam are used as absolute positions. SlipMotion moves and rotates the character's
 * transform directly, so OnFinished and OnDecopartsMoving reset the rotation and the shadow.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PaletteSeat : CharacterState_DecopartsBase
{
	private PaletteSeat paletteSeat;

	private PaletteSeat.RoutineParam routineParam;

	public CharacterState_Decoparts_PaletteSeat(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_PaletteSeat)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		character.transform.rotation = Quaternion.Euler(Vector3.zero);
		base.OnFinished();
		if (decoparts != null)
		{
			((PaletteSeat)decoparts).Finish(routineParam.useFlag);
			animeManager.SetActiveShadow(true);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		character.transform.rotation = Quaternion.Euler(Vector3.zero);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		routineParam = (PaletteSeat.RoutineParam)_param;
		paletteSeat = (PaletteSeat)decoparts;
		Vector3 entryPosition = routineParam.entryPoint;
		Vector3 sitPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;
		Vector3 centerPosition = routineParam.centerPoint;
		Vector3 tumblePosition = routineParam.tumblePoint;
		Vector3 slipPosition = routineParam.slipPoint;
		Vector3 exitPosition = routineParam.exitPoint;
		playing = true;
		KeepGotoNoNormalize(entryPosition);
		yield return null;
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		Character.DIRECTION sitDirection = ((entryPosition.x < sitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.Sitdown);
		// The sit-down slide lasts a fixed 0.4 seconds instead of a value from routineParam.
		float Maxtime = 0.4f;
		for (float t = 0f; t < Maxtime; t += Time.deltaTime)
		{
			SetPosition(Vector3.Lerp(middlePosition, sitPosition, t / Maxtime));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		animeManager.Play(CharaAnime.Situp);
		// Waits for the full Situp clip before choosing what to do next.
		for (float time = 0f; time < animeManager.GetAnimeLength(CharaAnime.Situp); time += Time.deltaTime)
		{
			yield return null;
		}
		// A useFlag of 1 skips the tumble-or-center step. Other values tumble on a roll below 50
		// out of 0 to 98, otherwise walk to the center.
		if (routineParam.useFlag != 1)
		{
			if (UnityEngine.Random.Range(0, 99) < 50)
			{
				KeepGotoNoNormalize(tumblePosition);
				yield return null;
				animeManager.Play(CharaAnime.Tumble);
				float time2 = 0f;
				while (time2 < animeManager.GetAnimeLength(CharaAnime.Tumble))
				{
					yield return null;
					time2 += Time.deltaTime;
				}
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			else
			{
				KeepGotoNoNormalize(centerPosition);
				yield return null;
			}
		}
		// Leaves by jumping on a roll below 10 out of 0 to 99, or once the seat has more than two
		// mixed colors. Otherwise it goes on to the slip.
		if (UnityEngine.Random.Range(0, 100) < 10 || 2 < paletteSeat.GetMixedColorCount())
		{
			SetLookDirection(exitPosition);
			PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
			GladOrFarmCare();
			yield return null;
			playing = false;
			yield break;
		}
		KeepGotoNoNormalize(slipPosition);
		yield return null;
		animeManager.SetActiveShadow(false);
		// Treats useFlag as a bit and takes the floor of its base-2 logarithm: 4 gives 2, and 6
		// gives 2.58, which floors to 2. The result is the paint index passed to SetPaint.
		int index = Mathf.FloorToInt(Mathf.Log(routineParam.useFlag, 2f));
		RunAsyncAndBlockedResume(SlipMotion(index));
		yield return null;
		animeManager.SetActiveShadow(true);
		animeManager.Play(CharaAnime.Glad);
		for (float t2 = 0f; t2 < animeManager.GetAnimeLength(CharaAnime.Glad); t2 += Time.deltaTime)
		{
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
		playing = false;
		KeepGotoNoNormalize(exitPosition);
		yield return null;
	}

	/// <summary>
	/// Runs in three phases of timeMax each. First it holds the character 0.5 left and sinks it 0.5
	/// down while tilted about SlipAngle degrees. Then it paints the seat and hops along
	/// calcHeight's arc around the -0.5 offset. Finally it holds still, then restores the base
	/// position and zero rotation.
	/// </summary>
	private IEnumerator SlipMotion(int index)
	{
		Vector3 BaseRotation = character.transform.rotation.eulerAngles;
		Vector3 BasePosition = character.transform.position;
		character.Direction = Character.DIRECTION.Left;
		float SlipAngle = 15f;
		animeManager.Play(CharaAnime.Sit);
		float timeMax = 0.3f;
		for (float t = 0f; t < timeMax; t += Time.deltaTime)
		{
			character.transform.rotation = Quaternion.Euler(BaseRotation + new Vector3(0f, 0f, -SlipAngle + t / timeMax));
			character.transform.position = BasePosition + new Vector3(-0.5f, -0.5f * t / timeMax, 0f);
			yield return null;
		}
		paletteSeat.SetPaint(index);
		Vector3 height = Vector3.zero;
		for (float t2 = 0f; t2 < timeMax; t2 += Time.deltaTime)
		{
			character.transform.rotation = Quaternion.Euler(BaseRotation + new Vector3(0f, 0f, -SlipAngle + SlipAngle + t2 / timeMax));
			height.y = -0.5f + calcHeight(1f, 0.3f, Mathf.Clamp01(t2 / timeMax));
			character.transform.position = BasePosition + height;
			yield return null;
		}
		for (float t3 = 0f; t3 < timeMax; t3 += Time.deltaTime)
		{
			yield return null;
		}
		character.transform.position = BasePosition;
		character.transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	/// <summary>
	/// Gives a parabola over t from 0 to 1 that is 0 at both ends and peaks at q when t is 0.5.
	/// With a = 1 and q = 0.3, halfWidth is about 0.548, so t = 0 gives -0.3 + 0.3 = 0. A
	/// non-positive a or q returns a flat 0.
	/// </summary>
	private float calcHeight(float a, float q, float t)
	{
		if (a <= 0f || q <= 0f)
		{
			return 0f;
		}
		float halfWidth = Mathf.Sqrt(q / a);
		float x = 2f * halfWidth * t;
		return -a * Mathf.Pow(x - halfWidth, 2f) + q;
	}
}
