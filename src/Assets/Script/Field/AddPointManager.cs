/*
 * Totals the coin and experience bonuses of objects on the map grid. The totals are recomputed
 * when an AssistButtons move ends, or on request through CountAddPointDecoparts, and are stored in
 * the serialized addCoinPoint and addExpPoint fields.
 */
using UnityEngine;
using System.Collections.Generic;


public class AddPointManager : MonoBehaviour
{
	// Singleton instance
	private static AddPointManager sInstance = null;

	private bool beforeMoving = false;
	[SerializeField]
	private	float addCoinPoint = 0;
	[SerializeField]
	private	float addExpPoint = 0;

	// Property
	public static float CoinPoint	{ get { return 0; } }
	public static float ExpPoint	{ get { return 0; } }

	public static void CountAddPointDecoparts()
	{
		// Count instance
		if(sInstance != null)
		{
			sInstance._UpdateAddPointCount();
		}
	}

	private void Awake()
	{
		sInstance = this;
	}

	private bool _IsMoving()
	{
		AssistButtons assist = AssistButtons.sInstance;
		return (assist != null && assist.TargetObject != null);
	}

	private void Update()
	{
		bool isMoving = _IsMoving();

		// Change Coin get rate
		if(beforeMoving != isMoving && !isMoving)
		{
			// Runs on the frame when moving turns false, so once per finished move.
			_UpdateAddPointCount();
		}
		beforeMoving = isMoving;
	}

	private void _UpdateAddPointCount()
	{
		float c = 0.0f;
		float e = 0.0f;

		HashSet<int> added = new HashSet<int>();
		ItemListParam.InnerClass[] itemParams = GameController.sInstance.m_ItemList.Param;

		foreach(MapGridController grid in MapController.m_MapGrid)
		{
			int type = grid.m_ObjectType;
			// Negative types and types beyond the end of the item list are skipped.
			if(type < 0 || itemParams.Length <= type) continue;

			ItemListParam.InnerClass param = itemParams[type];
			if(param.AddExpPoint == 0 && param.AddCoinPoint == 0) continue;
			// Each object type counts once: three grids holding type 5 with AddCoinPoint 10 add
			// 10, not 30.
			if(added.Contains(type)) continue;

			added.Add(type);

			c += param.AddCoinPoint;
			e += param.AddExpPoint;
		}

		addCoinPoint = c;
		addExpPoint = e;
	}
}
