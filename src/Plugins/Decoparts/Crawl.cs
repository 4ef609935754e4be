/*
 * Lets characters crawl through a decoration along per-entry-point routes, with each entry usable
 * by one character at a time. Claimed entry points are bits in used. IsUsable sets bit i for the
 * first free entry point near the character and returns it as useMask, and Finish clears exactly
 * those bits.
 */
using System.Linq;
using UnityEngine;

public class Crawl : DecopartsManager
{
	public class RoutineParam
	{
		public int useMask;

		public Vector3 entryPoint;

		public Vector3 middlePoint;

		public Vector3 crawlPoint;

		public Vector3 exitPoint;

		public float crawlTime;
	}

	[SerializeField]
	private Vector3[] m_EntryPoints;

	[SerializeField]
	private Vector3[] m_MiddlePoints;

	[SerializeField]
	private Vector3[] m_CrawlPoints;

	[SerializeField]
	private Vector3[] m_ExitPoints;

	[SerializeField]
	private float[] m_CrawlTimes;

	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Mask of all entry bits; for example, 4 entry points give 15.
		int num = (1 << m_EntryPoints.Length) - 1;
		return (used & num) == num;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		// Character offset in local space, compared with each entry point after RevisionTurn.
		Vector3 lhs = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			if (!IsBusyByEntryPoint(i))
			{
				Vector3 vector = RevisionTurn(m_EntryPoints[i]);
				if (!((vector - lhs).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
				{
					RoutineParam routineParam = new RoutineParam();
					routineParam.entryPoint = vector;
					routineParam.middlePoint = RevisionTurn(m_MiddlePoints[i]);
					routineParam.crawlPoint = RevisionTurn(m_CrawlPoints[i]);
					routineParam.exitPoint = RevisionTurn(m_ExitPoints[i]);
					routineParam.crawlTime = m_CrawlTimes[i];
					// All four point arrays and m_CrawlTimes are indexed by the same i, so each
					// must be at least as long as m_EntryPoints.
					routineParam.useMask = 1 << i;
					used |= routineParam.useMask;
					return CreateParam(CharacterState.Decoparts_Crawl, routineParam);
				}
			}
		}
		return null;
	}
}
