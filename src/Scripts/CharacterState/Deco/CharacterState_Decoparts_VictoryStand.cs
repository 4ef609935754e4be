/*
 * Runs one character's part in a shared victory stand event, where a player role and audience
 * members are each a separate state on the same stand. Each state registers with the stand, walks
 * its route to an action point, and then either waits as audience or waits for everyone to get
 * ready before acting as player. The player coordinates the audience by setting the playAnime and
 * quit fields on every audience state the stand returns. During a toss, each audience cheer is
 * released in step with one rise of the tossed character. Each path releases the stand when it is
 * done.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VictoryStand : CharacterState_DecopartsBase
{
	/// <summary>
	/// The audience loop and the toss loop both run MAX_TOSS_COUNT rounds, so each cheer matches
	/// one rise.
	/// </summary>
	private const int MAX_TOSS_COUNT = 3;
	private const float MAX_TOSS_TIME = 2.0f;

	private VictoryStand VicStand;
	private VictoryStand.RoutineParam param;
	/// <summary>
	/// playAnime and quit are written by other instances through _HaltAudienceWaiting and
	/// _ForceToQuitAudience, and read by this instance's audience loops.
	/// </summary>
	private bool abort;
	private bool quit;
	private bool playAnime;
	private bool TossHasDone;

	public CharacterState_Decoparts_VictoryStand(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_VictoryStand)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// Undoes the z rotation that a toss applies and turns the shadow back on, even if the
		// routine was interrupted mid-air.
		character.transform.rotation = Quaternion.Euler(Vector3.zero);
		animeManager.SetActiveShadow(true);

		if (VicStand != null) {
			VicStand.Release(this, param);
			VicStand.Finish(param);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		return base.OnDecopartsMoving();
	}
	
	IEnumerator _Wait()
	{
		// Marks this character as ready on the stand, then waits until every participant is ready,
		// an abort is requested, or maxWaitTime runs out.
		animeManager.PlayLoop(CharaAnime.Wait, false);

		VicStand.isGetReady(param, true);

		float actionTimer = 0.0f;
		float limit = VicStand.maxWaitTime;
		while (!VicStand.IsAllGetReadyAction() && !RequestingAbort() && limit > 0f)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			// actionTimer starts at 0, so the first frame already acts. If GetGotoDecopartsChara
			// reports none, it calls CatController.GotoFreeCatToDecoparts. Otherwise the limit is
			// shortened by half the overshoot, e.g. an actionTimer of -0.02 takes another 0.01
			// off.
			if (actionTimer < 0f)
			{
				if (decoparts.GetGotoDecopartsChara() == 0) {
					CatController.GotoFreeCatToDecoparts(objManager, false, 4);
				} else {
					limit += actionTimer * 0.5f;
				}
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = VicStand.waitActionInterval;
			}
			yield return null;
		}


		// The wait ended by timeout or abort without everyone ready, so Heartbroken is played.
		if (!VicStand.IsAllGetReadyAction())
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}

	IEnumerator _WaitForOthers()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);

		float actionTimer = 0.0f;
		float limit = VicStand.maxWaitTime;
		while (!VicStand.IsAllGetReadyAction() && !RequestingAbort() && limit > 0f)
		{
			float dt = Time.deltaTime;
			limit -= dt;
			actionTimer -= dt;
			if (actionTimer < 0f)
			{
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				// The audience waits like _Wait but only turns around, at three times the
				// interval, and never asks for more characters.
				actionTimer = VicStand.waitActionInterval * 3f;
			}
			yield return null;
		}
	}

	private void _RevisionZ()
	{
		Vector3 pos = GetPosition();
		// Keeps the character in front of the stand's edge, e.g. stand z 5 and edge length 1 give
		// threshold 4, so a z of 4.3 is moved to 3.9.
		float ThresholdZ = decoparts.transform.localPosition.z - objManager.EdgeLength();

		if (pos.z > ThresholdZ) {
			pos.z = ThresholdZ - 0.1f;
			SetPosition(pos);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (VictoryStand.RoutineParam)_param;

		VicStand = (VictoryStand)decoparts;
		playing = true;

		// 忘れないうちに登録
		VicStand.Assign(this, param);

		_RevisionZ();

		// Audience members go straight to their action point; other roles follow the stand's route
		// one waypoint at a time first.
		if (param.type != VictoryStand.ActionType.Audience) {
			Vector3[] route = VicStand.getRoute(param);
			for (int i = 0; i < route.Length; i++) {
				KeepGotoNoNormalize(route[i]);
				yield return null;
			}
		}

		// 最終目的地
		KeepGotoNoNormalize(param.actionPoint);
		yield return null;

		if (param.type == VictoryStand.ActionType.Audience) {
			RunAsyncAndBlockedResume(_AudienceRoutine());
			yield return null;
		} else {
			// 待ち時間はまだ音符を出さない
			RunAsyncAndBlockedResume(_Wait());
			yield return null;

			RunAsyncAndBlockedResume(_PlayerRoutine());
			yield return null;
		}
	}

	IEnumerator _AudienceRoutine()
	{
		// The audience skips the ready wait if the player has already signalled with playAnime.
		if (!playAnime && !RequestingAbort() && !quit) {
			RunAsyncAndBlockedResume(_WaitForOthers());
			yield return null;
		}

		if (VicStand.IsAllGetReadyAction() && ! quit)
		{
			SetLookDirection(VicStand.getFirstPersonPosition());

			// The first playAnime signal comes from the player's _MainAction and is cleared so
			// that each later signal starts one cheer.
			while (!playAnime && !RequestingAbort() && !quit) {
				yield return null;
			}

			playAnime = false;

			if (VicStand.IsSufficientAudienceNum() && !quit) {
				float t = 0f;
				int count = 0;

				while (count < MAX_TOSS_COUNT && !RequestingAbort() && !quit)
				{
					// Each cheer waits for a signal that _TossedAction sends once per rise.
					while (!playAnime && !RequestingAbort() && !quit) {
						yield return null;
					}

					playAnime = false;
					PlayAnimeAsync(CharaAnime.Jump1);
					yield return null;

					if (quit) {
						break;
					}

					t = 0f;
					animeManager.PlayLoop(CharaAnime.KeepSwingUpArms);
					// Arms held up for 1.6 seconds plus 0.4 seconds of Wait add up to
					// MAX_TOSS_TIME, matching the length of one rise.
					while (t < 1.6f && !quit) {
						t += Time.deltaTime;
						yield return null;
					}

					PlayAnimeAsync(CharaAnime.SwingDownArms);
					yield return null;

					if (quit) {
						break;
					}

					animeManager.Play(CharaAnime.Wait);
					t = 0f;

					while (t < 0.4f && !quit) {
						t += Time.deltaTime;
						yield return null;
					}

					count++;

					if (quit) {
						break;
					}
				}
			}
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Heartbroken2);
			yield return null;
		}

		// Every audience path ends here: z is corrected, the character walks to the landing point
		// and releases the stand.
		_RevisionZ();
		GotoWalkLinerNoNormalize(param.landingPoint);

		VicStand.Release(this, param);

		playing = false;
		yield return null;
	}

	void _HaltAudienceWaiting()
	{
		CharacterState_Decoparts_VictoryStand[] Audience = VicStand.GetAudience();

		foreach (CharacterState_Decoparts_VictoryStand temp in Audience) {
			if (temp != null) {
				temp.playAnime = true;
			}
		}
	}

	void _ForceToQuitAudience()
	{
		CharacterState_Decoparts_VictoryStand[] Audience = VicStand.GetAudience();
		
		foreach (CharacterState_Decoparts_VictoryStand temp in Audience) {
			if (temp != null) {
				temp.quit = true;
			}
		}
	}

	IEnumerator _PlayerRoutine()
	{
		// The main action runs only if no abort is pending and all participants got ready;
		// otherwise the player releases the stand and leaves for the end position.
		if (!RequestingAbort() && VicStand.IsAllGetReadyAction())
		{
			SetLookDirection(param.landingPoint);
			PlayJumpMotionAsync(param.landingPoint);
			yield return null;

			// リクエスト消滅中断できないところ
			RunAsyncAndBlockedResume(_MainAction(param.type));
			yield return null;

			VicStand.Release(this, param);

			playing = false;

			_RevisionZ();
			character.LastUseDecopartsTime = GameController.GetNowTime();

			SetLookDirection(param.entryPoint);

			// A player whose toss took place jumps back to the landing point and plays Glad,
			// facing left or right by the stand's IsTurned, before jumping off to the end
			// position.
			if (param.type == VictoryStand.ActionType.Toss && TossHasDone) {
				SetLookDirection(param.landingPoint);

				PlayJumpMotionAsync(param.landingPoint, 10.8f, 2.6f);
				yield return null;

				Character.DIRECTION GladDirection = decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
				character.Direction = GladDirection;

				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			}

			Vector3 EndPos = VicStand.getEndPosition();

			SetLookDirection(EndPos);
			PlayJumpMotionAsync(EndPos, 10.8f, 2.6f);
			yield return null;
		}
		else
		{
			VicStand.Release(this, param);
			playing = false;

			_RevisionZ();

			character.LastUseDecopartsTime = GameController.GetNowTime();

			// 消えた猫に見えるのは気分わるいからさっさと立ち去るように
			GotoRunningOrWalkNoNormalizeIfAbort(VicStand.getEndPosition());
			yield return null;
		}
	}
	
	IEnumerator _MainAction(VictoryStand.ActionType type)
	{
		int probability = VicStand.ProbabilityGetAngry;
		// Random.Range(0, 100) with ints gives 0 to 99, so ProbabilityAllSleeping 30 makes the
		// roll below it in 30 of 100 cases.
		bool AllSleep = (VicStand.ProbabilityAllSleeping > Random.Range(0, 100)) ? true : false;

		if (type == VictoryStand.ActionType.Toss) {
			if (AllSleep) {
				RunAsyncAndBlockedResume(_Sleeping());
				yield return null;
				// After sleeping the audience is released from its first wait but never tossed;
				// the quit flag then ends it.
				_HaltAudienceWaiting();
			} else {
				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;

				{
					Character.DIRECTION dir = decoparts.IsTurned() ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
					character.Direction = dir;
				}

				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;

				PlayAnimeAsync(CharaAnime.Turn);
				yield return null;

				{
					Character.DIRECTION dir = decoparts.IsTurned() ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
					character.Direction = dir;
				}

				PlayAnimeAsync(CharaAnime.FishingSuccessWait);

				float t = 0f;
				while (t < 0.3f) {
					yield return null;
					t += Time.deltaTime;
				} 
				  
				// Without enough audience, the single signal releases the audience's first wait,
				// and its IsSufficientAudienceNum check stops it from cheering.
				if (VicStand.IsSufficientAudienceNum()) {

					_HaltAudienceWaiting();

					Vector3 centerPosition = VicStand.getTossPosition();

					SetLookDirection(centerPosition);
					PlayJumpMotionAsync(centerPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
					yield return null;

					RunAsyncAndBlockedResume(_TossedAction());
					yield return null;

					TossHasDone = true;

				} else {
					_HaltAudienceWaiting();
				}
			}

			// Sets quit on every audience state so that any cheer loop still running ends after
			// the toss.
			_ForceToQuitAudience();
        } else if (type == VictoryStand.ActionType.Second) {
			
			if (AllSleep) {
				RunAsyncAndBlockedResume(_Sleeping());
				yield return null;
			} else {
				// The character gets angry when the roll is at most ProbabilityGetAngry. Otherwise
				// Random.Range(1, 100) gives 1 to 99, so FarmCare plays for 51 to 99, 49 of 99
				// rolls, and Glad plays three times for the rest.
				if (probability < Random.Range(0, 100)) {
					if (50 < Random.Range(1, 100)) {
						PlayAnimeAsync(CharaAnime.FarmCare);
						yield return null;
					} else {
						int Max_Count = 3;
						int count = 0;

						while (count < Max_Count) {
							PlayAnimeAsync(CharaAnime.Glad);
							yield return null;

							count++;
						}
					}
				} else {
					PlayAnimeAsync(CharaAnime.Angry);
					yield return null;
				}
			}
		} else if (type == VictoryStand.ActionType.Third) {
			if (!AllSleep) {
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			} else {
				RunAsyncAndBlockedResume(_Sleeping());
				yield return null;
			}
		}
	}

	IEnumerator _Sleeping()
	{
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		PlayAnimeAsync(CharaAnime.Sleeping);
		yield return null;

		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
	}

	IEnumerator _TossedAction()
	{
		Vector3 calibratePosition;

		// The stand's IsTurned picks a z rotation of 75 or 110 degrees and a matching offset for
		// the tossed pose.
		if (!VicStand.IsTurned())
		{
			character.transform.rotation = Quaternion.Euler(0, 0, 75);
			calibratePosition = new Vector3(1.30f, 0.6f, -0.005f);
		}
		else
		{
			character.transform.rotation = Quaternion.Euler(0, 0, 110);
			calibratePosition = new Vector3(1.08f, 1.15f, -0.005f);
		}

		Vector3 basePosition = character.transform.position;
		Vector3 height = Vector3.zero;
		character.transform.position = basePosition + height + calibratePosition;

		animeManager.PlayLoop(CharaAnime.GladPose);
		animeManager.SetActiveShadow(false);

		float t = 0f;
		int count = 0;

		// Each round signals the audience, waits the length of Jump1, rises and falls over
		// MAX_TOSS_TIME, then waits the length of SwingDownArms.
		while (count < MAX_TOSS_COUNT)
		{
			_HaltAudienceWaiting();

			t = 0f;
			float animeTime = animeManager.GetAnimeLength(CharaAnime.Jump1);
			while (t < animeTime) {
				t += Time.deltaTime;
				yield return null; 
			}

			t = 0f;
			while (t < MAX_TOSS_TIME) {
				height.y = calcHeight(1f, 2.5f, Mathf.Clamp01(t / MAX_TOSS_TIME));
				character.transform.position = basePosition + height + calibratePosition;

				t += Time.deltaTime;
				yield return null;
			}

			t = 0f;
			animeTime = animeManager.GetAnimeLength(CharaAnime.SwingDownArms);
			while (t < animeTime) {
				t += Time.deltaTime;
				yield return null;
			}
			
			count++;
		}

		// The rotation and the world position from before the toss are restored afterwards.
		character.transform.rotation = Quaternion.Euler(Vector3.zero);
		character.transform.position = basePosition;
		animeManager.SetActiveShadow(true);
	}
	
	/// <summary>
	/// Gives a downward parabola over t from 0 to 1 that is 0 at both ends and peaks at q when t is
	/// 0.5. With a 1 and q 2.5, b is about 1.58: t 0 gives 0, t 0.5 gives 2.5 and t 1 gives 0
	/// again. A non-positive a or q gives 0.
	/// </summary>
	private float calcHeight(float a, float q, float t)
	{
		if (a <= 0.0f || q <= 0.0f) return 0f;

		var b = Mathf.Sqrt(q / a);
		var c = (2.0f * b) * t;
		var d = (-a * Mathf.Pow(c - b, 2.0f)) + q;
		
		return d;
	}
}
