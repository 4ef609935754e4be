/*
 * Runs a house decoration with a front door and a deck door, letting one character per ActionRoute
 * enter and follow that route's action points. IsUsable claims the first free route near the
 * character, marks isEntry, counts enteringCount, and returns the route index as entryIndex for
 * Finish(int). Awake must fill isEntry before any claim. The door helpers swap paired open and
 * closed objects, and Finish() also closes both doors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckHouse : DecopartsManager
{
	public enum ActionType
	{
		IN_HOUSE,
		IN_HOUSE_TO_DECK,
		DECK,
		END
	}

	[Serializable]
	public class ActionRoute
	{
		public Vector3 entryPoint;

		public List<Vector3> actionPoint;

		public Vector3 exitPoint;
	}

	public class RoutineParam
	{
		public int entryIndex;

		public Vector3 entryPoint;

		public List<Vector3> actionPoint;

		public Vector3 exitPoint;
	}

	[SerializeField]
	private List<ActionRoute> actionRoute;

	public float m_ActionTimeJumpStone = 1f;

	public GameObject m_closeDoor;

	public GameObject m_openDoor;

	public GameObject m_closeDeckDoor;

	public GameObject m_openDeckDoor;

	/// <summary>
	/// One flag per route, filled in Awake.
	/// </summary>
	private List<bool> isEntry = new List<bool>();

	private int enteringCount;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_DeckHouse;

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> list = new List<Vector3>();
		foreach (ActionRoute item in actionRoute)
		{
			list.Add(item.entryPoint);
		}
		return RevisionTurn(list.ToArray());
	}

	public override bool IsBusy()
	{
		return enteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		// Busy once every route has a user.
		return enteringCount >= actionRoute.Count;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return isEntry[entryPointIndex];
	}

	/// <summary>
	/// Resets every route at once and closes both doors.
	/// </summary>
	public void Finish()
	{
		enteringCount = 0;
		for (int i = 0; i < actionRoute.Count; i++)
		{
			isEntry[i] = false;
		}
		CloseDoor();
		CloseDeckDoor();
	}

	/// <summary>
	/// Pairs with one claim made by IsUsable; index is RoutineParam.entryIndex.
	/// </summary>
	public void Finish(int index)
	{
		enteringCount--;
		isEntry[index] = false;
	}

	protected override void Awake()
	{
		base.Awake();
		enteringCount = 0;
		for (int i = 0; i < actionRoute.Count; i++)
		{
			isEntry.Add(false);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 lhs = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < actionRoute.Count; i++)
		{
			if (isEntry[i])
			{
				continue;
			}
			// The whole entry array is rebuilt on each pass, and only element i is used.
			Vector3 vector = GetEntryPoints()[i];
			List<Vector3> list = actionRoute[i].actionPoint;
			Vector3 exitPoint = actionRoute[i].exitPoint;
			if (!((vector - lhs).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
			{
				isEntry[i] = true;
				enteringCount++;
				RoutineParam routineParam = new RoutineParam();
				routineParam.entryIndex = i;
				routineParam.entryPoint = vector;
				List<Vector3> list2 = new List<Vector3>();
				for (int j = 0; j < list.Count; j++)
				{
					list2.Add(RevisionTurn(list[j]));
				}
				routineParam.actionPoint = list2;
				// The exit point is passed as stored, without RevisionTurn, while the entry and
				// action points go through it.
				routineParam.exitPoint = exitPoint;
				return CreateParam(changeState, routineParam);
			}
		}
		return null;
	}

	public bool IsAnimating()
	{
		return base.animation.isPlaying;
	}

	public void OpenDoor()
	{
		m_closeDoor.SetActive(false);
		m_openDoor.SetActive(true);
	}

	public void CloseDoor()
	{
		m_closeDoor.SetActive(true);
		m_openDoor.SetActive(false);
	}

	public void OpenDeckDoor()
	{
		m_closeDeckDoor.SetActive(false);
		m_openDeckDoor.SetActive(true);
	}

	public void CloseDeckDoor()
	{
		m_closeDeckDoor.SetActive(true);
		m_openDeckDoor.SetActive(false);
	}
}
