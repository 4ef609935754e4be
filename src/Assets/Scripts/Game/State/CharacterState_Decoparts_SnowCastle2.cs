/*
 * Walks a character through a snow castle as a chain of routes, each a list of actions. An action
 * can move, open or close doors, play one randomly chosen idle and trigger castle effects. Routes
 * are picked from int masks in which bit i stands for routes[i]. _GetRandomRoute avoids recent and
 * just-used routes, and under an abort request it takes only returnRoute routes. SetUsingRouteFlag
 * marks routes as in use, so later picks skip single-use routes that are taken. The routine ends
 * by going back to the entry point, and OnFinished resets the castle's using flags and releases
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_SnowCastle2 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Idle actions a route action can offer; when several of these flags are set on one action,
	/// one of them is chosen at random.
	/// </summary>
	private static readonly SnowCastle2.ActionType[] RandomActionTargets;

	/// <summary>
	/// Bitwise OR of every RandomActionTargets entry, built once, for testing whether an action
	/// carries any idle flag.
	/// </summary>
	private static readonly SnowCastle2.ActionType randomActionTargetMask;

	private SnowCastle2 castle;

	private SnowCastle2.RoutineParam routineParam;

	/// <summary>
	/// Route indices of recent picks, oldest first, capped at four; routes with disableHistory are
	/// never recorded.
	/// </summary>
	private List<int> routeHistory = new List<int>();

	/// <summary>
	/// Static scratch buffer for _GetRandomRouteIndex; its 32 slots match one route per bit of an
	/// int mask.
	/// </summary>
	private static int[] candidate;

	public CharacterState_Decoparts_SnowCastle2(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_SnowCastle2)
	{
	}

	static CharacterState_Decoparts_SnowCastle2()
	{
		RandomActionTargets = new SnowCastle2.ActionType[6]
		{
			SnowCastle2.ActionType.LookAround,
			SnowCastle2.ActionType.LookAt,
			SnowCastle2.ActionType.Wait,
			SnowCastle2.ActionType.Sleep,
			SnowCastle2.ActionType.Sit,
			SnowCastle2.ActionType.Pose
		};
		candidate = new int[32];
		SnowCastle2.ActionType actionType = (SnowCastle2.ActionType)0;
		SnowCastle2.ActionType[] randomActionTargets = RandomActionTargets;
		foreach (SnowCastle2.ActionType actionType2 in randomActionTargets)
		{
			actionType |= actionType2;
		}
		randomActionTargetMask = actionType;
	}

	public override void OnFinished()
	{
		if ((bool)castle)
		{
			castle.ResetUsingFlag();
			castle.Release();
		}
		base.OnFinished();
	}

	private Vector3 _TransformPoint(Vector3 p)
	{
		return castle.TransformPoint(p);
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnowCastle2.RoutineParam)param_;
		castle = (SnowCastle2)decoparts;
		// Assign here pairs with Release in OnFinished.
		castle.Assign();
		GotoWalkLiner(castle.TransformPoint(castle.relayPoint));
		yield return null;
		SnowCastle2.Route route = _GetRandomRoute(castle.relayRouteMask);
		while (true)
		{
			SnowCastle2.Action[] actions = route.actions;
			foreach (SnowCastle2.Action action in actions)
			{
				// Stamps the route on each action, so _GetRandomRoute can avoid a route used less
				// than 1 ago by GameController.GetDiffTime.
				route.lastUseTime = GameController.GetNowTime();
				SnowCastle2.ActionType type = action.type;
				Vector3 position2 = _TransformPoint(action.point);
				if (action.randomPosition > 0f)
				{
					// Jitters the target inside a circle of radius randomPosition and sets z to a
					// tenth of the vertical offset. E.g. an offset of (0.2, 0.5) gets z 0.05.
					Vector3 vector = Random.insideUnitCircle * action.randomPosition;
					vector.z = vector.y * 0.1f;
					position2 += vector;
				}
				// The door opens before the move and closes after it, so one action can open, pass
				// through and close. Walk wins over Run, and Run wins over Jump.
				if ((type & SnowCastle2.ActionType.OpenDoor) != 0)
				{
					castle.OpenDoor();
				}
				if ((type & SnowCastle2.ActionType.Walk) != 0)
				{
					GotoWalkLinerNoNormalize(position2);
					yield return null;
				}
				else if ((type & SnowCastle2.ActionType.Run) != 0)
				{
					GotoRunningLinerNoNormalize(position2);
					yield return null;
				}
				else if ((type & SnowCastle2.ActionType.Jump) != 0)
				{
					SetLookDirection(position2);
					PlayJumpMotionAsync(position2, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
					yield return null;
				}
				if ((type & SnowCastle2.ActionType.CloseDoor) != 0)
				{
					castle.CloseDoor();
				}
				// Escape ends the whole routine at once, skipping the remaining actions and any
				// route chaining.
				if ((type & SnowCastle2.ActionType.Escape) != 0)
				{
					GotoRunningOrWalkNoNormalizeIfAbort(routineParam.entryPoint);
					yield return null;
					yield break;
				}
				// Idle flags are ignored on abort, so an aborting character keeps moving without
				// pausing.
				if ((type & randomActionTargetMask) == 0 || RequestingAbort())
				{
					continue;
				}
				List<SnowCastle2.ActionType> randomActionList = new List<SnowCastle2.ActionType>();
				SnowCastle2.ActionType[] randomActionTargets = RandomActionTargets;
				foreach (SnowCastle2.ActionType actionType in randomActionTargets)
				{
					if ((type & actionType) != 0)
					{
						randomActionList.Add(actionType);
					}
				}
				// randomParam, drawn between paramFloat1 and paramFloat2, sets the idle's length;
				// Wait halves it and Sleep doubles it.
				float randomParam = Random.Range(action.paramFloat1, action.paramFloat2);
				switch (randomActionList[Random.Range(0, randomActionList.Count)])
				{
				case SnowCastle2.ActionType.LookAround:
					LookAround(randomParam);
					yield return null;
					break;
				case SnowCastle2.ActionType.LookAt:
				{
					animeManager.PlayLoop(CharaAnime.Wait);
					Vector3 position = _TransformPoint(action.paramPoint);
					SetLookDirection(position);
					WaitForSecondWithRequestingAbort(randomParam);
					yield return null;
					break;
				}
				case SnowCastle2.ActionType.Wait:
					animeManager.PlayLoop(CharaAnime.Wait);
					WaitForSecondWithRequestingAbort(randomParam * 0.5f);
					yield return null;
					break;
				case SnowCastle2.ActionType.Sleep:
					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;
					PlaySleepingAnimeWithRequestingAbort(randomParam * 2f);
					yield return null;
					PlayAnimeAsync(CharaAnime.SleepEnd);
					yield return null;
					break;
				case SnowCastle2.ActionType.Sit:
					PlayAnimeAndWaitTime(CharaAnime.Sitdown2);
					yield return null;
					animeManager.PlayLoop(CharaAnime.Sit2);
					WaitForSecondWithRequestingAbort(randomParam);
					yield return null;
					PlayAnimeAndWaitTime(CharaAnime.Situp2);
					yield return null;
					break;
				case SnowCastle2.ActionType.Pose:
				{
					Vector3 basePosition = character.transform.localPosition;
					// For Pose, paramPoint is an offset from the current position; LookAt instead
					// converts it as a castle point.
					SetPosition(action.paramPoint + basePosition);
					PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve);
					yield return null;
					animeManager.PlayLoop(CharaAnime.SigPose);
					WaitForSecondWithRequestingAbort(randomParam);
					yield return null;
					PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve);
					yield return null;
					break;
				}
				}
				// A non-zero gimik triggers a castle effect followed by a 0.3 s wait.
				if (action.gimik != 0)
				{
					castle.PlayGimik(action.gimik);
					WaitAsync(0.3f);
					yield return null;
				}
			}
			int nextRoutes = route.nextRoutes;
			// Leaving happens only on a route with no next routes, on abort or when
			// Random.Range(0, 100) is below exitParsent. exitParsent 30 leaves on 30 of 100 rolls.
			// A route with next routes always continues, even on abort.
			if ((RequestingAbort() || Random.Range(0, 100) < castle.exitParsent) && nextRoutes == 0)
			{
				GotoRunningOrWalkNoNormalizeIfAbort(routineParam.entryPoint);
				yield return null;
				QuitCurrentState();
				yield return null;
				break;
			}
			if (nextRoutes == 0)
			{
				// A dead-end route that did not exit falls back to the relay routes.
				nextRoutes = castle.relayRouteMask;
			}
			// Clears the finished route's in-use marks before picking, so that route can be chosen
			// again.
			SetUsingRouteFlag(route, isUsing: false);
			route = _GetRandomRoute(nextRoutes);
			SetUsingRouteFlag(route, isUsing: true);
		}
	}

	private SnowCastle2.Route _GetRandomRoute(int mask)
	{
		int routeIndex = 0;
		SnowCastle2.Route[] routes = castle.routes;
		// On abort only returnRoute routes in the mask qualify, and the history and recent-use
		// checks are skipped.
		if (RequestingAbort())
		{
			int allAnwayMask = 0;
			int i = 0;
			int bit = 1;
			for (; i < routes.Length; i++, bit += bit)
			{
				if ((bit & mask) == 0)
				{
					continue;
				}
				SnowCastle2.Route route = routes[i];
				if (route.returnRoute)
				{
					allAnwayMask |= bit;
				}
			}
			routeIndex = _GetRandomRouteIndex(allAnwayMask);
		}
		else
		{
			// Each of up to three tries removes the history from the mask. A pick used less than 1
			// ago is retried while two or more routes remain, which (m & (m - 1)) != 0 tests.
			// After the third try the last pick stands. E.g. mask 0b1011 with history [0] chooses
			// between routes 1 and 3.
			for (int try_count = 0; try_count < 3; try_count++)
			{
				int routeMask = mask;
				foreach (int history in routeHistory)
				{
					routeMask &= ~(1 << (history & 0x1F));
				}
				routeIndex = _GetRandomRouteIndex(routeMask);
				if (routeIndex != -1 && (routeMask & (routeMask - 1)) != 0 && GameController.GetDiffTime(routes[routeIndex].lastUseTime) < 1)
				{
					continue;
				}
				if (routeIndex != -1)
				{
					break;
				}
			}
		}
		// Fallbacks: first the full mask ignoring history, then the lowest set bit even if that
		// route is in use.
		if (routeIndex == -1)
		{
			routeIndex = _GetRandomRouteIndex(mask);
		}
		if (routeIndex == -1)
		{
			int i = 0;
			int bit = 1;
			for (; i < routes.Length; i++, bit += bit)
			{
				if ((bit & mask) != 0)
				{
					routeIndex = i;
					break;
				}
			}
		}
		if (!routes[routeIndex].disableHistory)
		{
			routeHistory.Add(routeIndex);
		}
		if (routeHistory.Count > 4)
		{
			routeHistory.RemoveAt(0);
		}
		return routes[routeIndex];
	}

	private void SetUsingRouteFlag(SnowCastle2.Route route, bool isUsing)
	{
		// A route tracks its own flag only when it is single-use. Routes named in relationalRoute
		// bits are marked regardless of their own setting.
		if (route.usableSingle)
		{
			route.isUsing = isUsing;
		}
		if (route.relationalRoute > 0)
		{
			int i = 0;
			int bit = 1;
			for (; i < castle.routes.Length; i++, bit += bit)
			{
				if ((bit & route.relationalRoute) != 0)
				{
					castle.routes[i].isUsing = isUsing;
				}
			}
		}
	}

	/// <summary>
	/// Returns a uniform random index among routes whose bit is in the mask and which are not
	/// single-use routes in use. Returns -1 when the mask is zero or nothing qualifies.
	/// </summary>
	private int _GetRandomRouteIndex(int mask)
	{
		if (mask == 0)
		{
			return -1;
		}
		int candidateCount = 0;
		int i = 0;
		int bit = 1;
		for (; i < castle.routes.Length; i++, bit += bit)
		{
			if ((bit & mask) == 0)
			{
				continue;
			}
			SnowCastle2.Route route = castle.routes[i];
			if (route.usableSingle)
			{
				if (route.isUsing)
				{
					continue;
				}
			}
			candidate[candidateCount++] = i;
		}
		if (candidateCount == 0)
		{
			return -1;
		}
		return candidate[Random.Range(0, candidateCount)];
	}
}
