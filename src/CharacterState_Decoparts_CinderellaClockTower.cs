/*
 * Plays a character's visit to a CinderellaClockTower decoration, on one of two paths chosen by
 * isTop. The character first runs through the route points, each offset from the tower's local
 * position. When isTop is set, it jumps onto the action point, plays one of four random idles and
 * jumps down to the landing point. Otherwise it stands at the action point while the tower's door
 * objects are swapped to open, waits, swaps them back and runs the routes in reverse to the exit.
 * The parameter is kept in a field because OnFinished and OnDecopartsMoving need its useFlag, and
 * OnFinished also needs its door objects.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CinderellaClockTower : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set at the start of DecopartsRoutine; OnFinished and OnDecopartsMoving read it only after
	/// checking that decoparts is not null.
	/// </summary>
	private CinderellaClockTower.RoutineParam routineParam;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_CinderellaClockTower(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_CinderellaClockTower)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null)
		{
			((CinderellaClockTower)this.decoparts).Finish(this.routineParam.useFlag);
			// The door objects are only swapped on the non-top path, so only that path needs them
			// put back to closed.
			if (!this.routineParam.isTop)
			{
				this.routineParam.doorClose.SetActive(true);
				this.routineParam.doorOpen.SetActive(false);
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		this.playing = false;
		if (this.decoparts != null)
		{
			((CinderellaClockTower)this.decoparts).Finish(this.routineParam.useFlag);
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (CinderellaClockTower.RoutineParam)param_;
		CinderellaClockTower bigpond = (CinderellaClockTower)this.decoparts;
		this.defaultPosition = this.GetPosition();
		Vector3 entryPosition = this.decoparts.transform.localPosition + this.routineParam.entryPoint;
		// Route points become tower-relative here. The code indexes the last entry below, so
		// routes needs at least one entry.
		Vector3[] routes = new Vector3[this.routineParam.routes.Length];
		for (int i = 0; i < this.routineParam.routes.Length; i++)
		{
			routes[i] = this.decoparts.transform.localPosition + this.routineParam.routes[i];
		}
		Vector3 actionPosition = this.decoparts.transform.localPosition + this.routineParam.actionPoint;
		Vector3 exitPosition = this.decoparts.transform.localPosition + this.routineParam.exitPoint;
		Vector3 landingPosition = this.decoparts.transform.localPosition + this.routineParam.landingPoint;
		Vector3[] array = routes;
		for (int j = 0; j < array.Length; j++)
		{
			Vector3 p = array[j];
			this.GotoRunningLinerNoNormalize(p, false, 1f);
			yield return null;
		}
		if (this.routineParam.isTop)
		{
			// The jump starts from the last route point, where the running loop left the
			// character.
			Vector3 jumpStartPoint = routes[routes.Length - 1];
			// The arc's control point sits 3 units of JumpVector above the midpoint; the jump down
			// below uses 4.
			Bezier2 bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + actionPosition) * 0.5f + Character.JumpVector * 3f, actionPosition);
			this.SetDirection(true);
			this.character.SetBack();
			this.animeManager.Play(CharaAnime.Jump1, null, false);
			while (this.animeManager.IsPlaying())
			{
				yield return null;
			}
			this.SetDirection(true);
			this.character.SetBack();
			this.animeManager.SetActiveShadow(false);
			this.animeManager.Play(CharaAnime.Jump2, null, false);
			// Jump2's clip length sets the time base, so arc progress follows the animation; for a
			// 0.5 s clip, t = 0.25 puts the character at the curve's middle (rate 0.5).
			float time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0f;
			while (this.animeManager.IsPlaying())
			{
				float timeRate = Mathf.Clamp01(t / time);
				this.SetPosition(bezier.GetPointAtTime(timeRate));
				// t advances after the position is set, so the first frame draws the start point.
				t += Time.deltaTime;
				yield return null;
			}
			// The animation can end before t reaches the clip length, so the end point is set
			// explicitly.
			this.SetPosition(bezier.GetPointAtTime(1f));
			this.SetDirection(true);
			this.character.SetBack();
			this.animeManager.Play(CharaAnime.Jump3, null, false);
			while (this.animeManager.IsPlaying())
			{
				yield return null;
			}
			this.SetDirection(true);
			this.character.SetFront();
			// Integer Random.Range excludes the upper bound, giving 0 to 3, so the default case
			// (SigPose) is one of the four outcomes.
			int animNum = UnityEngine.Random.Range(0, 4);
			float actionTime = UnityEngine.Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime);
			switch (animNum)
			{
			case 0:
				this.animeManager.PlayLoop(CharaAnime.Wait, false);
				this.WaitForSecondWithRequestingAbort(actionTime);
				yield return null;
				break;
			case 1:
				this.animeManager.PlayLoop(CharaAnime.Turn, false);
				this.WaitForSecondWithRequestingAbort(actionTime);
				yield return null;
				break;
			case 2:
				this.animeManager.PlayLoop(CharaAnime.Sing, false);
				this.WaitForSecondWithRequestingAbort(actionTime);
				yield return null;
				break;
			default:
				this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
				yield return null;
				this.animeManager.PlayLoop(CharaAnime.SigPose, false);
				// SigPose holds for a third of actionTime, between two SigPoseReserve plays.
				this.WaitForSecondWithRequestingAbort(actionTime / 3f);
				yield return null;
				this.PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false, null);
				yield return null;
				break;
			}
			this.SetPosition(actionPosition);
			this.SetPosition(actionPosition);
			bezier = new Bezier2(actionPosition, (actionPosition + landingPosition) * 0.5f + Character.JumpVector * 4f, landingPosition);
			this.SetDirection(true);
			this.character.SetFront();
			this.animeManager.Play(CharaAnime.Jump1, null, false);
			while (this.animeManager.IsPlaying())
			{
				yield return null;
			}
			this.SetDirection(true);
			this.character.SetFront();
			this.animeManager.Play(CharaAnime.Jump2, null, false);
			time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
			t = 0f;
			while (this.animeManager.IsPlaying())
			{
				float timeRate = Mathf.Clamp01(t / time);
				this.SetPosition(bezier.GetPointAtTime(timeRate));
				t += Time.deltaTime;
				yield return null;
			}
			this.SetPosition(bezier.GetPointAtTime(1f));
			this.SetDirection(true);
			this.character.SetFront();
			this.animeManager.SetActiveShadow(true);
			this.animeManager.Play(CharaAnime.Jump3, null, false);
			while (this.animeManager.IsPlaying())
			{
				yield return null;
			}
		}
		else
		{
			this.SetPosition(actionPosition);
			this.SetDirection(true);
			this.SetDirection(true);
			this.character.SetFront();
			this.animeManager.Play(CharaAnime.Wait, null, false);
			this.WaitForSecondWithRequestingAbort(1f);
			yield return null;
			// Activating doorOpen and deactivating doorClose shows the door open while the shadow
			// is hidden for a random sit time.
			this.routineParam.doorClose.SetActive(false);
			this.routineParam.doorOpen.SetActive(true);
			this.animeManager.SetActiveShadow(false);
			float time_sit = UnityEngine.Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime);
			float t_sit = 0f;
			// Sit time is counted frame by frame with Time.deltaTime and does not end early on an
			// abort request.
			while (time_sit > t_sit)
			{
				t_sit += Time.deltaTime;
				yield return null;
			}
			this.routineParam.doorClose.SetActive(true);
			this.routineParam.doorOpen.SetActive(false);
			this.WaitForSecondWithRequestingAbort(1f);
			yield return null;
			this.animeManager.SetActiveShadow(true);
			// The character is placed on the last route point, and the reverse loop starts one
			// before it to retrace the path.
			this.SetPosition(routes[routes.Length - 1]);
			for (int j = routes.Length - 2; j >= 0; j--)
			{
				this.GotoRunningLinerNoNormalize(routes[j], false, 1f);
				yield return null;
			}
			this.GotoRunningLinerNoNormalize(exitPosition, false, 1f);
			yield return null;
		}
		this.GotoWalkLinerNoNormalize(exitPosition, null, 1f);
		yield break;
	}
}
