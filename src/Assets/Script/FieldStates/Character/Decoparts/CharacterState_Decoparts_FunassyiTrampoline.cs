/*
 * Drives a character through a trampoline decoration. It arcs onto the pad, bounces with
 * spring-like motion a random number of times, then arcs off to a random exit point, keeping the
 * shadow on the ground throughout. DecopartsRoutine records the start position and the shadow's
 * local offset, then chains _FirstJump, repeated calls of the bounce coroutine _Jump() and
 * _LastJump; both arc moves use _Jump(from, target) along a quadratic Bezier curve. velocity and
 * positionY are fields, so each bounce call continues the motion where the previous one stopped.
 * OnDecopartsMoving puts the character, the pad scale and the shadow back as they were at the
 * start.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiTrampoline : CharacterState_DecopartsBase
{
	private FunassyiTrampoline.RoutineParam routineParam;
	private Transform charaTransform;
	private Transform shadow;
	private Vector3 shadowLocalPosition;
	private FunassyiTrampoline trampoline;
	private Vector3 jumpPosition = Vector3.zero;
	private Vector3 shadowBeginPositon;
	private Vector3 shadowEndPosition;
	private float velocity;
	private float positionY;
	private Vector3 beginPosition = Vector3.zero;
	private Vector3 basePositon = Vector3.zero;

	public CharacterState_Decoparts_FunassyiTrampoline(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_FunassyiTrampoline)
	{
	}

	/// <summary>
	/// Set once a bounce session ends while FriendIslandController.In() is false; nothing in this
	/// class clears it.
	/// </summary>
	public static bool Used = false;

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((FunassyiTrampoline)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Undoes a bounce in progress: beginPosition is where the character stood before the first
		// jump, and the pad may still be squashed and the shadow displaced.
		SetPosition(beginPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
		}
		if (shadow != null)
		{
			shadow.localPosition = shadowLocalPosition;
		}
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (FunassyiTrampoline.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		beginPosition = GetPosition();
		trampoline = (FunassyiTrampoline)decoparts;
		charaTransform = character.transform;
		shadow = character.transform.Find("Shadow");
		animeManager.SetActiveShadow(false);
		jumpPosition = basePosition + routineParam.jumpPosition;
		// Captured before any jump moves the shadow; the jumps and OnDecopartsMoving restore the
		// shadow to this offset.
		shadowLocalPosition = shadow.localPosition;
		RunAsyncAndBlockedResume(_FirstJump());
		yield return null;
		// After _FirstJump the character stands on the pad; each bounce is an offset from this
		// point along Character.JumpVector.
		basePositon = GetPosition();
		positionY = 0f;
		velocity = 0f;
		character.SetFront();
		playing = true;
		trampoline.Jumping = true;
		// Integer Random.Range excludes its max, so this gives 4 to 9 bounces.
		int jumpCount = UnityEngine.Random.Range(4, 10);
		while (jumpCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_Jump());
			yield return null;
			jumpCount--;
		}
		playing = false;
		decoparts.transform.localScale = new Vector3(1f, 1f, 1f);
		// exitPoint needs at least one entry: with length 0, index 0 is out of range.
		RunAsyncAndBlockedResume(_LastJump(basePosition + routineParam.exitPoint[UnityEngine.Random.Range(0, routineParam.exitPoint.Length)]));
		yield return null;
		animeManager.SetActiveShadow(true);
		trampoline.Jumping = false;
		if (!FriendIslandController.In())
		{
			Used = true;
		}
		if (!RequestingAbort())
		{
			GladAndQuit();
			yield return null;
		}
	}

	protected IEnumerator _Jump()
	{
		trampoline.PlaySE();
		bool quit1 = false;
		bool quit2 = false;
		// The spring and rebound strengths vary by up to 10% on each bounce.
		float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
		float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);
		float dt = Time.deltaTime;
		while (true)
		{
			Vector3 position = GetPosition();
			// The frame's time is split into 16 substeps for the integration; for example, a 0.032
			// s frame advances in 0.002 s steps.
			int partition = 16;
			float dt2 = dt / (float)partition;
			int d;
			for (d = 0; d < partition; d++)
			{
				// Above the surface only param1 acts. quit1 notes that the character has been
				// airborne. Once quit2 is also set, the bounce has come down, compressed the pad
				// and risen back out, so the call ends here and leaves positionY and velocity for
				// the next call.
				if (positionY > 0f)
				{
					velocity += trampoline.param1 * dt2;
					quit1 = true;
					if (quit2)
					{
						yield break;
					}
				}
				else
				{
					if (velocity <= 0f)
					{
						// While moving down into the pad, the added acceleration changes with
						// depth through positionY * param2.
						velocity += (trampoline.param1 + positionY * param2) * dt2;
					}
					else
					{
						// While moving back up out of the pad, param3 is a constant acceleration;
						// reaching here after being airborne marks the rebound.
						velocity += param3 * dt2;
						if (quit1)
						{
							quit2 = true;
						}
					}
				}
				positionY += velocity * dt2;
			}
			Vector3 jump = Character.JumpVector;
			if (positionY > 0f)
			{
				decoparts.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				// Squash while below the surface: r is depth scaled by param4 and capped at
				// param5. For example, positionY / param4 = 0.3 with param5 = 0.5 gives r = 0.3,
				// so the height scale is 0.7 and the width scale is 1 - 0.3 * param6.
				float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);
				decoparts.transform.localScale = new Vector3(1f - r * trampoline.param6, 1f - r, 1f);
				// On the pad the offset drops its z part, so compression moves the character only
				// in x and y.
				jump.z = 0f;
			}
			Vector3 jumpPosition = jump * positionY;
			SetPosition(jumpPosition + basePositon);
			// Subtracting the jump offset keeps the shadow at the pad while the character moves.
			shadow.localPosition = shadowLocalPosition - jumpPosition;
			yield return null;
		}
	}

	private void _ResetShadowParam(Vector3 target)
	{
		shadowBeginPositon = character.transform.position + shadowLocalPosition;
		// The end point shifts the current shadow position by the character's local displacement
		// to the target, so the shadow finishes under the target.
		shadowEndPosition = character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
	}

	private void _ShadowLeap(float a)
	{
		shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
	}

	private IEnumerator _FirstJump()
	{
		Vector3 fromPosition = charaTransform.localPosition;
		// Faces the pad's center, one unit above its origin, before taking off.
		character.Direction = character.GetDirectionByVector(_GetCenter() - fromPosition);
		PlayAnimeAsync(CharaAnime.Jump1, true);
		yield return null;
		RunAsyncAndBlockedResume(_Jump(fromPosition, jumpPosition));
		yield return null;
	}

	private Vector3 _GetCenter()
	{
		return decoparts.transform.localPosition + Vector3.up;
	}

	private IEnumerator _LastJump(Vector3 target)
	{
		character.Direction = character.GetDirectionByVector(target - _GetCenter());
		RunAsyncAndBlockedResume(_Jump(jumpPosition, target));
		yield return null;
		PlayAnimeAsync(CharaAnime.Jump3, true);
		yield return null;
	}

	private IEnumerator _Jump(Vector3 from, Vector3 target)
	{
		_ResetShadowParam(target);
		animeManager.Play(CharaAnime.FunassyiJumpNyankoSequence);
		float time = animeManager.GetAnimeLength(CharaAnime.FunassyiJumpNyankoSequence);
		// The control point is the midpoint raised by JumpHeight along JumpVector; the flight
		// lasts exactly as long as the jump animation.
		Bezier2 bezier = new Bezier2(from, (from + target) * 0.5f + Character.JumpVector * character.JumpHeight, target);
		float t = 0f;
		while (t <= time)
		{
			float a = Mathf.Clamp01(t / time);
			charaTransform.localPosition = bezier.GetPointAtTime(a);
			shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
			yield return null;
			t += Time.deltaTime;
		}
		// Snap to the exact end values, since the last frame's a may stop short of 1.
		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}
}
