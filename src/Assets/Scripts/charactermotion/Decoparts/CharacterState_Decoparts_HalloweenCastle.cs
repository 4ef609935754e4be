/*
 * Drives a character through a castle decoration as a coroutine. It claims the castle, walks to
 * the relay point, then plays routes picked at random. Each route is a list of actions whose flag
 * bits trigger door changes, a move, an escape or one randomly chosen idle action. Routes are
 * chosen by bitmask, where bit i stands for castle.routes[i], and recent picks kept in
 * routeHistory are avoided. After a route, an abort request or a roll against exitParsent sends
 * the character back to its entry point, but only when the route has no follow-up. OnFinished
 * releases the castle claimed by the routine.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_HalloweenCastle : CharacterState_DecopartsBase
{
	private static readonly HalloweenCastle.ActionType[] RandomActionTargets =
	{
		HalloweenCastle.ActionType.LookAround,
		HalloweenCastle.ActionType.LookAt,
		HalloweenCastle.ActionType.Wait,
		HalloweenCastle.ActionType.Sleep,
	};
	/// <summary>
	/// Union of every RandomActionTargets bit, built once in the static constructor, so a single
	/// test tells whether an action carries any idle action.
	/// </summary>
	private static readonly HalloweenCastle.ActionType randomActionTargetMask;
	static CharacterState_Decoparts_HalloweenCastle()
	{
		var mask = (HalloweenCastle.ActionType)0;
		foreach (var t in RandomActionTargets) {
			mask |= t;
		}
		randomActionTargetMask = mask;
	}

	private HalloweenCastle castle;
	private HalloweenCastle.RoutineParam routineParam;
	/// <summary>
	/// Indices of recently picked routes, oldest first, which _GetRandomRoute leaves out of its
	/// candidates.
	/// </summary>
	private System.Collections.Generic.List<int> routeHistory = new System.Collections.Generic.List<int>();

	public CharacterState_Decoparts_HalloweenCastle(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_HalloweenCastle)
	{
	}

	public override void OnFinished()
	{
		if (castle != null) {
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
		routineParam = (HalloweenCastle.RoutineParam)param_;
		castle = (HalloweenCastle)decoparts;
		castle.Assign();

		GotoWalkLiner(castle.TransformPoint(castle.relayPoint));
		yield return null;

		var route = _GetRandomRoute(castle.relayRouteMask);
		while (true) {
			foreach (var action in route.actions) {
				route.lastUseTime = GameController.GetNowTime();
				var t = action.type;
				var p = _TransformPoint(action.point);
				if (action.randomPosition > 0.0f) {
					Vector3 offset = UnityEngine.Random.insideUnitCircle * action.randomPosition;
					// ぽわ～んとした位置にならないように調整
					offset.z = offset.y * 0.1f;
					p += offset;
				}

				// OpenDoor fires before the move and CloseDoor after it; when several move flags
				// are set, Walk wins over Run and Run wins over Jump.
				if ((t & HalloweenCastle.ActionType.OpenDoor) != 0) {
					castle.OpenDoor();
				}
				if ((t & HalloweenCastle.ActionType.Walk) != 0) {
					GotoWalkLinerNoNormalize(p);
					yield return null;
				} else if ((t & HalloweenCastle.ActionType.Run) != 0) {
					GotoRunningLinerNoNormalize(p);
					yield return null;
				} else if ((t & HalloweenCastle.ActionType.Jump) != 0) {
					SetLookDirection(p);
					PlayJumpMotionAsync(p);
					yield return null;
				}
				if ((t & HalloweenCastle.ActionType.CloseDoor) != 0) {
					castle.CloseDoor();
				}
				// Escape ends the whole routine here, skipping the remaining actions and the next
				// route choice.
				if ((t & HalloweenCastle.ActionType.Escape) != 0) {
					BackToHomeOrEscape(_TransformPoint(action.paramPoint), 2);
					yield return null;
					yield break;
				}
				if ((t & randomActionTargetMask) != 0 && !RequestingAbort()) {
					// Idle bits present in this action are collected and one is picked evenly;
					// with LookAround and Sleep both set, each has a 1 in 2 chance.
					var randomActionList = new System.Collections.Generic.List<HalloweenCastle.ActionType>();
					foreach (var tmp in RandomActionTargets) {
						if ((t & tmp) != 0) {
							randomActionList.Add(tmp);
						}
					}
					// One value drawn from paramFloat1..paramFloat2 is scaled per action, so a
					// draw of 4 becomes 2 for Wait and 8 for Sleep.
					var randomParam = UnityEngine.Random.Range(action.paramFloat1, action.paramFloat2);
					switch (randomActionList[UnityEngine.Random.Range(0, randomActionList.Count)]) {
						case HalloweenCastle.ActionType.LookAround:
							LookAround(randomParam);
							yield return null;
							break;
						case HalloweenCastle.ActionType.LookAt:
							animeManager.PlayLoop(CharaAnime.Wait, false);
							SetLookDirection(_TransformPoint(action.paramPoint));
							WaitForSecondWithRequestingAbort(randomParam);
							yield return null;
							break;
						case HalloweenCastle.ActionType.Wait:
							animeManager.PlayLoop(CharaAnime.Wait, false);
							WaitForSecondWithRequestingAbort(randomParam * 0.5f);
							yield return null;
							break;
						case HalloweenCastle.ActionType.Sleep:
							PlayAnimeAsync(CharaAnime.SleepBegin, false);
							yield return null;
							PlaySleepingAnimeWithRequestingAbort(randomParam * 2.0f);
							yield return null;
							PlayAnimeAsync(CharaAnime.SleepEnd, false);
							yield return null;
							break;
					}
					if (action.gimik != HalloweenCastle.GimikType.None) {
						castle.PlayGimik(action.gimik);
						WaitAsync(0.3f);
						yield return null;
					}
				}
			}

			var nextRoutes = route.nextRoutes;
			// Random.Range(0, 100) yields 0 to 99, so exitParsent 30 triggers on about 30% of
			// route ends; leaving also needs nextRoutes to be 0, or the chain goes on even during
			// an abort.
			if (RequestingAbort() || UnityEngine.Random.Range(0, 100) < castle.exitParsent) {
				if (nextRoutes == 0) {
					GotoRunningOrWalkNoNormalizeIfAbort(routineParam.entryPoint);
					yield return null;
					QuitCurrentState();
					yield return null;
					yield break;
				}
			}
			if (nextRoutes == 0) {
				nextRoutes = castle.relayRouteMask;
			}
			route = _GetRandomRoute(nextRoutes);
		}
	}

	private HalloweenCastle.Route _GetRandomRoute(int mask)
	{
		var index = 0;
		var routes = castle.routes;
		if (RequestingAbort()) {
			// 帰るときは戻りルート優先で探す
			var m = 0;
			for (int i = 0, j = 1; i < routes.Length; ++i, j = j + j) {
				if ((j & mask) == 0) {
					continue;
				}
				if (routes[i].returnRoute) {
					m = m | j;
				}
			}
			index = _GetRandomRouteIndex(m);
		} else {
			// リトライ回数たりないけど、このぐらいでいいか
			// 条件に合うルートがなかったら繰り返す
			for (int i = 0; i < 3; ++i) {
				var m = mask;
				// 前回までのルート絞り込む.
				foreach (int j in routeHistory) {
					m = m & ~(1 << (j & 31));
				}
				index = _GetRandomRouteIndex(m);
				// 残ってるルート滅多使わないならやり直し
				if (index != -1 && (m & (m - 1)) != 0 && GameController.GetDiffTime(routes[index].lastUseTime) < 1) {
					continue;
				}
				// 見つかったら終了
				if (index != -1) {
					break;
				}
			}
		}
		// 条件にあうルートが見つからなかったら、今までのを無視して取る
		if (index == -1) {
			index = _GetRandomRouteIndex(mask);
		}
		// ルート記録
		if (!routes[index].disableHistory) {
			routeHistory.Add(index);
		}
		// At most one index is added per call, so this keeps the history at four entries or fewer.
		if (routeHistory.Count > 4) {
			routeHistory.RemoveAt(0);
		}
		return routes[index];
	}

	static private int[] candidate = new int[32];
	private int _GetRandomRouteIndex(int mask)
	{
		if (mask == 0) {
			return -1;
		}
		var count = 0;
		for (int i = 0, j = 1; i < castle.routes.Length; ++i, j = j + j) {
			if ((j & mask) == 0) {
				continue;
			}
			candidate[count++] = i;
		}
		if (count == 0) {
			return -1;
		}
		return candidate[UnityEngine.Random.Range(0, count)];
	}
}
