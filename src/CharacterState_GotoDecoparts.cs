/*
 * Sends a character to a free entry point of a decoration part and has it use the part, picking
 * another entry point when the chosen one becomes busy. The part is acquired in Routine and
 * released in OnFinished, so every exit from the state releases it. entryPointIndex is shared
 * between Routine, _GetNearEntryPoint, _IsBusy and _FaildUse. When it is -1 the busy checks report
 * not busy, and the immediate interrupt resets the move on the last straight leg whenever the
 * chosen entry point is taken.
 */
using System.Collections;

using UnityEngine;

public class CharacterState_GotoDecoparts : CharacterStateBase
{
	/// <summary>
	/// Target for the state; Offset, when set, is a position relative to the part and is used in
	/// place of the nearest entry point on the first attempt only.
	/// </summary>
	public class aa
	{
		public aa(ObjectManager obj, Vector3? offset = default(Vector3?))
		{
			this.Obj = obj;
			this.Offset = offset;
		}

		public ObjectManager Obj;

		public Vector3? Offset;
	}

	public CharacterState_GotoDecoparts(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.GotoDecoparts, CharacterStateType.Free)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		RegisterInterrupt(RequestingAbort, _AbortRoutine);
		// Fires while the character is on its final straight leg and its entry point or the whole
		// part is busy; _FaildUse resets the move and clears the chosen index.
		busyInterruptHandle = RegisterInterruptImmediateAction(_IsBusyAndVisiable, _FaildUse);
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		aa param = (aa)param_;
		if (param.Obj == null)
		{
			QuitCurrentState();
			yield return null;
		}

		decoparts = param.Obj.GetComponent<DecopartsManager>();
		if (decoparts == null)
		{
			QuitCurrentState();
			yield return null;
		}

		// Paired with ReleaseGotoDecoparts in OnFinished.
		decoparts.AquireGotoDecoparts();

		if (!decoparts.CanUsing())
		{
			QuitCurrentState();
			yield return null;
		}

		// Parts with a queue also reset the move whenever the entry point is busy, not only on the
		// last leg.
		if (decoparts.UsedQueueSystem())
		{
			RegisterInterruptImmediateAction(_IsBusy, ResetMove);
		}
		RegisterMoveTarget(param.Obj);

		do
		{
			entryPointIndex = -1;

			if (param.Offset.HasValue)
			{
				entryPoint = param.Offset.Value;
				// The offset is cleared so later passes of this loop choose the nearest free entry
				// point instead.
				param.Offset = null;
			}
			else if (!_GetNearEntryPoint(out entryPoint))
			{
				UnregisterMoveTarget();
				RunAsyncAndBlockedResume(_NoUseRoutine());
				yield return null;
			}

			GotoRunning(param.Obj, entryPoint, false);
			yield return null;

			if (IsObjectDestroyed())
			{
				PlayAnimeAsync(CharaAnime.Angry);
				QuitCurrentState();
				yield return null;
			}

			// An index of -1 means the entry point came from Offset, so there is no per-entry busy
			// state to check.
			if (entryPointIndex != -1)
			{
				if (decoparts.IsBusyByEntryPoint(entryPointIndex))
				{
					continue;
				}
			}

			// entryPoint is relative to the part, so the part's local position is added before
			// checking whether the character stands on it.
			if (IsAdjusted(decoparts.transform.localPosition + entryPoint))
			{
				break;
			}
		} while (true);

		character.Escaping = false;

		UnregisterMoveTarget();
		// Runs after the move target is dropped and before the part is used.
		ResetUseDecoparsTime();

		if (!RequestingAbort())
		{
			TryUseDecoparts();
		}

		QuitCurrentState();
	}

	public IEnumerator _AbortRoutine()
	{
		if (IsNextStateWorking())
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}

		QuitCurrentState();
	}

	public bool _IsBusyAndVisiable()
	{
		return MoveOnLastLinear && _IsBusy();
	}

	private bool _IsBusy()
	{
		if (decoparts == null || entryPointIndex == -1)
		{
			return false;
		}

		return decoparts.IsAllBusy() || decoparts.IsBusyByEntryPoint(entryPointIndex);
	}

	private void _FaildUse()
	{
		ResetMove();
		entryPointIndex = -1;
	}

	/// <summary>
	/// Chooses the free entry point with the smallest squared distance to the character, with both
	/// measured relative to the part. For example, with the character at (1,0) from the part and
	/// free entries at (2,0) and (0,0), both lie at squared distance 1; since only a strictly
	/// larger distance is skipped, the later one, index 1, wins. With a queue the first free entry
	/// is taken at once.
	/// </summary>
	private bool _GetNearEntryPoint(out Vector3 entryPoint)
	{
		entryPoint = Vector3.zero;

		if (decoparts == null || decoparts.IsAllBusy())
		{
			return false;
		}

		if (!decoparts.IsReady())
		{
			return false;
		}

		Vector3[] entryPoints = decoparts.GetEntryPoints();

		Vector3 pos = GetPosition() - decoparts.transform.localPosition;

		float maxDistance = float.MaxValue;
		Vector3 localEntryPoint = Vector3.zero;
		int index = -1;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			if (decoparts.IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3 temporaryEntryPoint = entryPoints[i];
			float distance = (pos - temporaryEntryPoint).sqrMagnitude;

			if (distance > maxDistance)
			{
				continue;
			}

			localEntryPoint = temporaryEntryPoint;
			maxDistance = distance;
			index = i;

			if (decoparts.UsedQueueSystem())
			{
				break;
			}
		}

		// Still at float.MaxValue only if every entry point was busy or there were none.
		if (maxDistance == float.MaxValue)
		{
			return false;
		}

		entryPoint = localEntryPoint;
		entryPointIndex = index;

		return true;
	}

	public IEnumerator _NoUseRoutine()
	{
		// Always angry when the part is missing; otherwise angry with the configured percentage
		// chance.
		if (decoparts == null || UnityEngine.Random.Range(0, 100) < this.Param.AngryInNouseDecoparts)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}

		if (UnityEngine.Random.Range(0, 100) < this.Param.SleepInNouseDecoparts && DoesPossiableSleep())
		{
			ChangeState(CharacterState.Sleep, null);
		}
		else
		{
			QuitCurrentState();
		}
	}

	public override void OnFinished()
	{
		if (decoparts != null)
		{
			decoparts.ReleaseGotoDecoparts();
		}
		base.OnFinished();
	}

	private object busyInterruptHandle;

	private DecopartsManager decoparts;

	private int entryPointIndex = -1;

	private Vector3 entryPoint = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
}
