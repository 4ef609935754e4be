/*
 * Lets characters eat at a table or wait beside it. The entry index decides the role: 0 and 1 eat
 * directly at EatPoints with m_Foods; 2 and 3 wait at an EnvyPoints spot and then eat at seat 0 or
 * 1. Entries 4 and 5 wait angrily, linked to seat 0 or 1 but given no food. Bit i of sits marks
 * entry i taken. IsUsable claims the first free entry near the character, ChangeUseMask moves a
 * waiting character's bit to its eat seat, and Finish clears it.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// テーブル横で食事をするオブジェクト
/// </summary>
public class EatBesideTable : DecopartsManager
{
	public Vector3[] EntryPoints;
	public Vector3[] EatPoints;		// 食事する場所
	public Vector3[] EnvyPoints;	// 羨ましく見ている場所
	
	[SerializeField]
	public Food[] m_Foods;
	[SerializeField]
	private float m_MinEatInterval;
	[SerializeField]
	private float m_MaxEatInterval;
	
	private static readonly List<int> EAT_MODE_INDEX = new List<int> { 0, 1 };
	private static readonly List<int> WAIT_AND_EAT_MODE_INDEX = new List<int> { 2, 3 };
	private static readonly List<int> ANGRY_MODE_INDEX = new List<int> { 4, 5 };
	/// <summary>
	/// Maps each waiting or angry entry to its eat seat: 2 to 0, 3 to 1, 4 to 0 and 5 to 1.
	/// </summary>
	private static readonly Dictionary<int, int> TO_EAT_MODE_INDEX =
		new Dictionary<int, int> {
			{ WAIT_AND_EAT_MODE_INDEX[0], EAT_MODE_INDEX[0] },
			{ WAIT_AND_EAT_MODE_INDEX[1], EAT_MODE_INDEX[1] },
			{ ANGRY_MODE_INDEX[0], EAT_MODE_INDEX[0] },
			{ ANGRY_MODE_INDEX[1], EAT_MODE_INDEX[1] }
		};



	[System.Serializable]
	public class Food
	{
		public Animation animation;
		public string AppearAnimName;
		public string VanishAnimName;
		public string[] EatAnimNames;
		public GameObject shadow;
	}

	public class RoutineParam
	{
		/// <summary>
		/// useMask is this entry's bit, and nextUseMask is the bit of the eat seat to switch to
		/// through ChangeUseMask.
		/// </summary>
		public int useMask;
		public int nextUseMask;
		public int index;
		public int nextIndex;
		public Vector3 entryPoint;
		public Vector3 eatPoint;
		public Vector3 stayPoint;
		public Food food;
		public ObjectManager objManager;
		public float minEatInterval;
		public float maxEatInterval;
		public bool isEatMode;
		public bool isWaitAndEatMode;
		public bool isAngryMode;
	}



	/// <summary>
	/// Bit i is set while entry i is taken.
	/// </summary>
	private int sits;



	/// <summary>
	/// 開始位置を取得
	/// </summary>
	/// <returns>開始位置群</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(EntryPoints);
	}

	/// <summary>
	/// 混雑確認
	/// </summary>
	/// <returns>true:混雑中</returns>
	public override bool IsBusy()
	{
		return (sits != 0);
	}

	/// <summary>
	/// 全力確認
	/// </summary>
	/// <returns>true:全力</returns>
	public override bool IsAllBusy()
	{
		// The mask size comes from EntryPoints.Length. For example, 6 entries give 0b111111.
		int mask = (1 << EntryPoints.Length) - 1;
		return (sits & mask) == mask;
	}

	/// <summary>
	/// 個別に混雑しているかどうか
	/// </summary>
	/// <param name="entryPointIndex">setting.EntryPointsのIndex</param>
	/// <returns>true:対象が混雑中</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}
	
	public bool IsMeat0Eaten()
	{
		// True while eat seat 0 is taken, either by an eater or by a waiter that switched to it.
		return IsBusyByEntryPoint(EAT_MODE_INDEX[0]);
	}

	public bool IsMeat1Eaten()
	{
		return IsBusyByEntryPoint(EAT_MODE_INDEX[1]);
	}

	public void ChangeUseMask(int nowUseMask, int nextUseMask)
	{
		// Clears first and then sets. Example: a waiter at entry 2 (mask 4) moving to seat 0 (mask
		// 1) turns 0b000100 into 0b000001.
		sits &= ~nowUseMask;
		sits |= nextUseMask;
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	/// <param name="useMask">使用マスク</param>
	public void Finish(int useMask)
	{
		sits &= ~useMask;
	}
	//--------------------------------------------------
	// オーバーライド
	//--------------------------------------------------
	protected override Param IsUsable(Character chara)
	{
		//	利用できるかで分ける
		Vector3 toObject = chara.transform.localPosition - this.transform.localPosition;
		// Entries are tried in index order, so free eat seats are preferred over waiting and angry
		// spots.
		for (int i = 0; i < EntryPoints.Length; i++)
		{
			Vector3 entry = RevisionTurn(EntryPoints[i]);
			int mask = 1 << i;

			if ((sits & mask) != 0)
			{
				continue;
			}
			// Both vectors are relative to this object, so this compares the character's squared
			// distance to the turned entry point.
			if ((entry - toObject).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			Debug.Log("@@@ " + i);

			//	空いていそう
			var routine = new RoutineParam();
			routine.entryPoint = entry;
			routine.useMask = mask;
			routine.index = i;

			routine.objManager = objManager;
			routine.minEatInterval = m_MinEatInterval;
			routine.maxEatInterval = m_MaxEatInterval;

			if (EAT_MODE_INDEX.Contains(i))
			{	// 食事モード
				routine.isEatMode = true;
				routine.food = m_Foods[i];
				routine.eatPoint = RevisionTurn(EatPoints[i]);
			}
			else if (WAIT_AND_EAT_MODE_INDEX.Contains(i))
			{	// 少し待ってから食事モード
				int nextIndex = TO_EAT_MODE_INDEX[i];
				routine.nextIndex = nextIndex;
				routine.nextUseMask = 1 << nextIndex;
				routine.isWaitAndEatMode = true;
				routine.food = m_Foods[nextIndex];
				routine.eatPoint = RevisionTurn(EatPoints[nextIndex]);
				// EnvyPoints are indexed after the eat seats. With two EatPoints, entries 2 to 5
				// use EnvyPoints 0 to 3.
				routine.stayPoint = RevisionTurn(EnvyPoints[i - EatPoints.Length]);
			}
			else
			{	// 怒りモード
				// Any index not in the first two lists lands here. The dictionary lookup throws
				// for an index without a mapping, so EntryPoints can hold at most six entries.
				int nextIndex = TO_EAT_MODE_INDEX[i];
				routine.nextIndex = nextIndex;
				routine.isAngryMode = true;
				routine.stayPoint = RevisionTurn(EnvyPoints[i - EatPoints.Length]);
			}
			
			// Claims only this entry's bit; a waiter takes its eat seat later through
			// ChangeUseMask.
			sits |= routine.useMask;
			return CreateParam(CharacterState.Decoparts_EatBesideTable, routine);
		}
		return null;
	}
}
