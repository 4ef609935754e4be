/*
 * Drives one character through a ride on a swing board as a coroutine. If the board is still
 * moving, the character waits for the board to slow to a stop; otherwise it walks to the board. It
 * then sits and integrates the swing angle itself each frame, writing the board angle and rider
 * pose back through the board object. The swing accelerates for a random time, then decelerates
 * until angle and speed drop under the exit limits. On some rides the rider instead leaps off
 * along a curve and lands beside the board, which keeps swinging alone. Taps set a flag that the
 * next frame's physics consumes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Balanco : CharacterState_DecopartsBase
{
	/// <summary>
	/// Bit flags: after a jump starts the mode can hold Accelerate, Fly and Decelerate at once, so
	/// checks for one exact mode use equality and checks for a behaviour use a bit test.
	/// </summary>
	public enum Mode
	{
		Accelerate = 1 << 0,
		Decelerate = 1 << 1,
		Fly        = 1 << 2,
	}

	/// <summary>
	/// Jump steps advanced inside the swing loop: Situp advances on a timer, WaitPreJump from an
	/// animation callback, and Jumping when the flight path is complete.
	/// </summary>
	public  enum FlyPhase
	{
		None,
		Situp,
		PreJump,
		WaitPreJump,
		Jump,
		Jumping,
		PostJump,
		WaitPlayAnimeFinished,
		Wait,
	}

	private Balanco.RoutineParam routineParam;
	private Transform	shadowTransform;
	private Vector3		defaultShadowOffset;
	/// <summary>
	/// Null until DecopartsRoutine runs, hence the null check in OnDecopartsMoving.
	/// </summary>
	private Balanco		balanco;
	/// <summary>
	/// Set by TapReaction only while playing and cleared after each frame's physics steps, so one
	/// tap boosts at most one frame.
	/// </summary>
	private bool		taped;

	public CharacterState_Decoparts_Balanco(Character chara, CharacterAnimeManager anime)
	: base(chara, anime, CharacterState.Decoparts_Balanco)
	{
	}


	/// <summary>
	/// Clears the rider's rotation and tells the board the ride is over when a board is still
	/// attached.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate(0);
		if (decoparts != null)
		{
			((Balanco)decoparts).Finish();
		}
	}


	/// <summary>
	/// Levels the board with no swing motion and restores rotation and shadow before the base
	/// moving behaviour runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (balanco != null)
		{
			balanco.SetBoardAngle(0);
			balanco.SetParam(0, 0);
		}
		SetRotate(0);
		_RestoreShadowPosition();
		return base.OnDecopartsMoving();
	}


	private void _RestoreShadowPosition()
	{
		if (shadowTransform != null)
		{
			shadowTransform.localPosition = defaultShadowOffset;
			shadowTransform.gameObject.SetActive(true);
		}
	}


	/// <summary>
	/// Landing point relative to the board centre: a fixed direction turned by RevisionTurn and
	/// scaled by flyLength, so a length of 2 gives twice the turned vector.
	/// </summary>
	private Vector3 _CalcLandingOffset(float flyLength)
	{
		return flyLength * balanco.RevisionTurn(new Vector3(-2, -1, -1));
	}


	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		balanco = ((Balanco)decoparts);
		routineParam = ((Balanco.RoutineParam)param_);

		// The shadow's starting local position is kept because flight moves the shadow and
		// _RestoreShadowPosition must undo it.
		shadowTransform = character.transform.FindChild("Shadow");
		defaultShadowOffset = shadowTransform.localPosition;

		// A moving board is slowed by the board itself; its Deceleate callback sets finished and
		// the character idles until then.
		if (!balanco.IsStoped())
		{
			SetLookDirection(balanco.GetCenter());
			animeManager.PlayLoop(CharaAnime.Wait, false);
			bool finished = false;
			balanco.Deceleate(()=>{ finished = true; });
			while(!finished)
			{
				yield return null;
			}
			GotoRunningLinerNoNormalize(routineParam.sitStartPoint, false);
			yield return null;
		}
		else
		{
			if (routineParam.threshouldActions.Count == 1)
			{
				// balanco から遠くて行けない場合はちょっと手前に行って座り動作へ遷移する
				KeepGotoNoNormalize(routineParam.threshouldActions[0].point);
				yield return null;
				PlayAnimeAsync(routineParam.threshouldActions[0].anime, 2, false);
				yield return null;
			}
			KeepGotoNoNormalize(routineParam.sitStartPoint);
			yield return null;
		}

		// The board's rider offset at angle zero is where the sit-down animation ends.
		Vector3 sitPosition = balanco.SetBoardAngle(0).offset;

		playing = true;
		SetLookDirection(routineParam.entryPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, routineParam.sitTime);
		yield return null;

		float angle             = (float)-0.001;
		// Per-ride random scaling so riders swing differently, e.g. maxAngularSpeed up to 15%
		// above the board's value and start speed between 80% and 150%.
		float maxAngularSpeed   = balanco.maxAngularSpeed   * Random.Range((float)1.00, (float)1.15);
		float angularSpeed      = balanco.startAngularSpeed * Random.Range((float)0.80, (float)1.50);
		float angularForce      = balanco.angularForce      * Random.Range((float)1.00, (float)1.10);
		float acceleForceMultipier = balanco.acceleForceMultipier * Random.Range((float)1.00, (float)1.20);
		float deceleForceMultipier = balanco.deceleForceMultipier;

		float exitAngle = balanco.exitAngular;
		float exitAngularSpeed = balanco.exitAngularSpeed;

		float flyLimitAngularSpeed = balanco.flyLimitAngularSpeed;
		float flyKickAngle = balanco.flyKickAngle;

		Mode mode = CharacterState_Decoparts_Balanco.Mode.Accelerate;

		mode = CharacterState_Decoparts_Balanco.Mode.Accelerate;

		float swingTime = Random.Range(balanco.minSwingTime, balanco.maxSwingTime);

		bool angry = false;

		// 飛ぶ
		FlyPhase flyPhase = FlyPhase.None;
		FlyPhase nextFlyPhase = FlyPhase.None;
		float flyAnimeTime = 0;
		float flyAnimeTimeCount = 0;
		float flyCharaRotate = 0;
		Bezier2 flyPath = null;
		Vector3 beginShadowPosition = Vector3.zero;
		Vector3 endShadowPosition = Vector3.zero;

		int partiion = 8;
		// Each frame is split into partiion sub-steps; with timeScale 2 at 60 fps each step covers
		// about 0.0042 s and the frame about 0.033 s of swing time.
		float timeScale = balanco.timeScale / partiion;

		// flyPersent is a percentage out of 100; rides that may jump swing for half the drawn time
		// before the jump check.
		bool fly = Random.Range(0, 100) < balanco.flyPersent;
		float flyLength = 0;

		if (fly)
		{
			swingTime *= (float)0.5;
		}

		while (true)
		{
			float dt = Time.deltaTime;
			float realDt = dt;
			dt *= timeScale;

			// Ride timers use unscaled frame time; only the swing physics uses the scaled dt.
			swingTime -= realDt;
			if (mode == CharacterState_Decoparts_Balanco.Mode.Accelerate)
			{
				// A non-jumping ride decelerates when time runs out, a jumping ride whose
				// conditions never line up is forced to 10 s later, and an abort request always
				// decelerates and marks the rider angry.
				if ((!fly && swingTime < 0) || (swingTime < -10) || RequestingAbort())
				{
					mode = CharacterState_Decoparts_Balanco.Mode.Decelerate;
					if (RequestingAbort())
					{
						angry = true;
					}
				}
				else if (fly && swingTime < 0 && angularSpeed < flyLimitAngularSpeed && flyKickAngle < angle)
				{	// 飛ぶ!
					// The jump is tried once: fly is cleared before the search, so if no landing
					// point is movable the next frame takes the deceleration branch.
					fly = false;

					// 着地地点を検索
					Vector3 center = balanco.GetCenter();
					int tryCount = 0;
					// Three random lengths are tested and the loop does not stop on a hit, so the
					// last movable one sets flyLength.
					for (; tryCount < 3; tryCount++)
					{
						float length = Random.Range(balanco.minFlyLength, balanco.maxFlyLength);
						Vector3 p = center + _CalcLandingOffset(length);
						if (CharacterStateBase.IsMovable(p))
						{
							mode |= CharacterState_Decoparts_Balanco.Mode.Fly;
							flyLength = length;
						}
					}
				}
			}

			// Exact equality means this exit serves only rides without a jump; once Fly is set the
			// loop ends through PostJump instead.
			if (mode == CharacterState_Decoparts_Balanco.Mode.Decelerate
				&& Mathf.Abs(angle) < exitAngle
				&& Mathf.Abs(angularSpeed) < exitAngularSpeed)
			{
				_SetAngle(0);
				yield return new WaitForSeconds((float)0.5);
				break;
			}

			if ((mode & CharacterState_Decoparts_Balanco.Mode.Fly) != 0)
			{	// とぶための処理
				// Situp waits out the Situp animation length before moving on to nextFlyPhase.
				if (flyPhase == FlyPhase.Situp || flyPhase == FlyPhase.PostJump)
				{	// 変化時間があるので時間更新
					flyAnimeTimeCount += realDt;
					if (flyAnimeTimeCount >= flyAnimeTime)
					{
						flyPhase = nextFlyPhase;
					}
				}

				if (flyPhase == FlyPhase.None)
				{
					nextFlyPhase = FlyPhase.PreJump;
					flyPhase = FlyPhase.Situp;
					flyAnimeTimeCount = 0;
					flyAnimeTime = animeManager.GetAnimeLength(CharaAnime.Situp);
					animeManager.Play(CharaAnime.Situp, null,false);
				}
				else if (flyPhase == FlyPhase.PreJump)
				{
					flyPhase = FlyPhase.WaitPreJump;
					// WaitPreJump holds until the Jump1 animation's completion callback sets Jump.
					animeManager.Play(CharaAnime.Jump1, () =>
						{
							flyPhase = FlyPhase.Jump;
						},false);
				}
				else if (flyPhase == FlyPhase.Jump)
				{
					// 減速開始
					mode |= CharacterState_Decoparts_Balanco.Mode.Decelerate;
					// The Decelerate bit starts damping the board while the rider flies;
					// jumpDecelerate is added to the speed once at take-off.
					angularSpeed += balanco.jumpDecelerate;
					flyPhase = FlyPhase.Jumping;
					animeManager.Play(CharaAnime.Jump2, null,false);
					Vector3 begin = GetPosition();
					Vector3 end = _CalcLandingOffset(flyLength) + balanco.GetCenter();
					// Quadratic Bezier control point raised above the midpoint by flyLength times
					// jumpHeightCoeff, so longer jumps arc higher; flight time is path length
					// divided by flySpeed.
					Vector3 middle = (begin + end) * 0.5f + new Vector3(0, 1, 0) * flyLength * balanco.jumpHeightCoeff;
					flyPath = new Bezier2(begin, middle, end);
					flyAnimeTimeCount = 0;
					flyAnimeTime = flyPath.GetLength() / balanco.flySpeed;
					beginShadowPosition = begin;
					endShadowPosition = end;
				}
			}

			bool playVoice = false;
			for (int i = 0; i < partiion; i++)
			{
				angle += angularSpeed * dt;
				// Restoring force points back toward angle 0, e.g. angle 0.3 gives s =
				// -angularForce. In Accelerate it is multiplied when it pushes along the motion
				// (negative speed here), in Decelerate when it opposes it; Accelerate is tested
				// first and wins while both bits are set.
				float s = angle > 0 ? -angularForce : angularForce;
				if ((mode & CharacterState_Decoparts_Balanco.Mode.Accelerate) != 0 && angularSpeed * s > 0)
				{
					if (taped)
					{
						playVoice = true;
						s *= acceleForceMultipier * balanco.tapCoeff;
					}
					else
					{
						s *= acceleForceMultipier;
					}
				}
				else if ((mode & CharacterState_Decoparts_Balanco.Mode.Decelerate) != 0 && angularSpeed * s < 0)
				{
					s *= deceleForceMultipier;
				}
				angularSpeed += s * dt;
				// Speed is clamped every sub-step to the per-ride maximum.
				angularSpeed = Mathf.Clamp(angularSpeed, -maxAngularSpeed, maxAngularSpeed);
			}
			taped = false;
			// The glad sound plays at most once per frame, and only when a tap boosted a step.
			if (playVoice)
			{
				animeManager.PlayGladSE();
			}

			if ((mode & CharacterState_Decoparts_Balanco.Mode.Fly) == 0)
			{
				_SetAngle(angle);
			}
			else
			{

				switch (flyPhase)
				{
				default:
					{
						_SetAngle(angle);
					}
					break;
				// The rider stays on the board but is blended toward the situp offset over the
				// animation's length.
				case FlyPhase.Situp://あおり姿勢に移行処理
					{
						BalancoView.CharaPosition result = balanco.SetBoardAngle(angle);
						SetPosition(result.offset + Vector3.Lerp(Vector3.zero, balanco.GetSitupOffset(), flyAnimeTimeCount / flyAnimeTime));
						SetRotate(result.angle);
					}
					break;
				case FlyPhase.WaitPreJump://イナバウワー移行処理
					{
						BalancoView.CharaPosition result = balanco.SetBoardAngle(angle);
						SetPosition(result.offset + balanco.GetSitupOffset());
						SetRotate(result.angle);
						// The lean at take-off is kept so Jumping can ease it back to zero.
						flyCharaRotate = result.angle;
					}
					break;
				case FlyPhase.Jumping:
					{	// イナバウワー
						if (flyCharaRotate != 0)
						{
							// Lean moves toward zero by flyCharaRotateReivion per second of real
							// time and stops at zero without overshooting.
							float revision = balanco.flyCharaRotateReivion * realDt;
							if (flyCharaRotate > 0)
							{
								flyCharaRotate = Mathf.Max(flyCharaRotate - revision, 0);
							}
							else
							{
								flyCharaRotate = Mathf.Min(flyCharaRotate + revision, 0);
							}
							SetRotate(flyCharaRotate);
						}
						flyAnimeTimeCount += realDt;
						float animeTimeRatio = Mathf.Clamp01(flyAnimeTimeCount / flyAnimeTime);
						SetPosition(flyPath.GetPointAtTime(animeTimeRatio));
						balanco.SetBoardAngle(angle);
						// The shadow follows a straight line from take-off to landing while the
						// body follows the arc; subtracting the character position turns it into a
						// local offset.
						shadowTransform.localPosition = Vector3.Lerp(beginShadowPosition, endShadowPosition, animeTimeRatio) - GetPosition();

						// On landing the board gets the current angle and speed and is told to
						// decelerate, so it keeps swinging empty.
						if (animeTimeRatio >= 1)
						{
							flyPhase = FlyPhase.PostJump;
							SetRotate(0);
							balanco.Deceleate(null);
							balanco.SetParam(angle, angularSpeed);
						}
					}
					break;
				}
				// Leaves the swing loop right after landing, skipping this frame's yield.
				if (flyPhase == FlyPhase.PostJump)
				{
					break;
				}
			}
			yield return null;
		}

		playing = false;

		_RestoreShadowPosition();
		// Only a ride without a jump stands the rider back up at sitStartPoint; after a jump the
		// rider is already on the ground.
		if (flyPhase != FlyPhase.PostJump)
		{
			PlayAnimeAndMoveAsync(CharaAnime.Situp, routineParam.sitStartPoint, routineParam.sitTime);
			yield return null;

			if (angry)
			{
				// 80% chance of the angry or heartbroken reaction after an aborted ride.
				if (Random.Range(0, 100) < 80)
				{
					// 怒る or 失恋
					PlayAngryOrHeartBrokenAnimeAsync();
					yield return null;
				}
			}
			else
			{
				// 楽しかったので、喜ぶ
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
				yield return null;
			}

			// An abort request makes the rider run back instead of walk.
			if (!RequestingAbort())
			{
				//走らない
				GotoWalkLinerNoNormalize(routineParam.entryPoint, null);
			}
			else
			{
				//走る
				GotoRunningLinerNoNormalize(routineParam.entryPoint, false);
			}
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Jump3, false);
			yield return null;

			// 70% chance of Glad, otherwise FarmCare.
			if (Random.Range(0, 100) < 70)
			{
				// 楽しかったので、喜ぶ
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.FarmCare, false);
			}
			yield return null;

			if (!RequestingAbort())
			{
				// 立ち上がったら、再度デコパーツ要求があればグドることになる
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager, null));
				yield return null;
			}
		}
	}


	/// <summary>
	/// Places and rotates the rider from the board's pose at the given angle.
	/// </summary>
	private void _SetAngle(float angle)
	{
		BalancoView.CharaPosition result = balanco.SetBoardAngle(angle);
		SetPosition(result.offset);
		SetRotate(result.angle);
	}


	/// <summary>
	/// Taps count only during the ride.
	/// </summary>
	protected override void TapReaction()
	{
		if (playing)
		{
			taped = true;
		}
	}
}
