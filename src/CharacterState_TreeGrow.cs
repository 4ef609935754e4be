/*
 * Waters every growing tree of one item type, always heading for the nearest tree not yet watered
 * in the current round. When a round is used up it starts over from the full set, and the routine
 * ends only when the set is empty. The interrupt on _IsCompleted plays the cheer-and-quit routine
 * as soon as the set is empty. When a single tree remains growing, the character also walks round
 * it and waters it from the opposite side.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CharacterState_TreeGrow : CharacterStateBase
{
	public CharacterState_TreeGrow(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.TreeGrow, CharacterStateType.Work)
	{
		RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
	}

	/// <summary>
	/// The two stand-by positions beside a tree, on its right and left.
	/// </summary>
	static readonly Vector3[] moveOffset = new Vector3[] { new Vector3(1.2f, 1f, 1f), new Vector3(-1.2f,1f,1f)};

	public override IEnumerator Routine(object param, bool resumed)
	{
		targetItem = (ItemList)param;
		currentTargetTree = null;

		// ツリーとして建っている建物・すべて取得
		treeSet = TreeManager.GetGrowingTree(targetItem);

		var nonWateredTree = new List<TreeManager>(treeSet);
		// On resume the character is placed near a random tree, at one of four fixed offsets, or
		// at a fixed map cell when there are no trees.
		if (resumed)
		{
			if (treeSet.Count > 0)
			{
				TreeManager[] Trees = new TreeManager[treeSet.Count];
				treeSet.CopyTo(Trees);
				Vector3 pos = Trees[Random.Range(0, Trees.Length)].transform.localPosition;
				float[] Angle_X = { -1f, 1f, 1f, -1f };
				float[] Angle_Y = { 1.5f, 1.5f, 0.5f, 0.5f };
				int tmp = Random.Range(0, Angle_X.Length);
				SetNormalizePosition(pos + new Vector3(Angle_X[tmp], Angle_Y[tmp], 0f));
			}
			else
			{
				SetPosition(GetPositionByMapId(194));
			}
		}

		while (true)
		{
			// 育てているツリーが無い場合は、管理中のリストを再取得
			currentTargetTree = null;
			float nearTreeDistance = float.MaxValue;

			Vector3 pos = GetPosition();
			int nearTreeIndex = -1;
			for (int i = 0; i < nonWateredTree.Count; i++)
			{
				TreeManager tree = nonWateredTree[i];

				if (!_IsGrowingState(tree))
				{
					nonWateredTree.RemoveAt(i--);
					continue;
				}

				// Distances use the character's position shifted by each side offset. For example,
				// with the character at (0,0) and a tree at (1.2,1), d0 is 2.4 squared or 5.76 and
				// d1 is 0, so the distance is 0.
				float d0 = (pos + new Vector3(-1.2f, 1f) - tree.transform.localPosition).sqrMagnitude;
				float d1 = (pos + new Vector3(1.2f, 1f) - tree.transform.localPosition).sqrMagnitude;
				float distance = Mathf.Min(d0, d1);
				// Using <= keeps the earlier tree on ties.
				if (nearTreeDistance <= distance)
				{
					continue;
				}

				nearTreeIndex = i;
				nearTreeDistance = distance;
				currentTargetTree = tree;
			}

			if (nearTreeIndex >= 0)
			{
				nonWateredTree.RemoveAt(nearTreeIndex);
			}

			// With no growing tree left this round, the list is refilled from the full set and the
			// search runs again next frame; an empty set ends the routine.
			if (currentTargetTree == null)
			{
				if (treeSet.Count == 0)
				{
					break;
				}

				nonWateredTree.Clear();
				nonWateredTree.AddRange(treeSet);
				yield return null;
				continue;
			}

			ObjectManager objManager = currentTargetTree.GetComponent<ObjectManager>();
			RegisterMoveTarget(objManager);
			// A squared distance over 100 means more than 10 units away, so the character runs;
			// closer trees are walked to.
			if (nearTreeDistance > 100f)
			{
				GotoRunning(objManager, moveOffset, false);
			}
			else
			{
				GotoWalk(objManager, moveOffset);
			}

			yield return null;

			if (_IsGrowingState(currentTargetTree))
			{
				RunAsyncAndBlockedResume(Watering(currentTargetTree));
				yield return null;
			}
			UnregisterMoveTarget();

			// With one tree left still growing, the character mirrors its x offset, walks round
			// behind the tree, waters again, then mirrors back and returns in front.
			if (_IsGrowingState(currentTargetTree) &&
				treeSet.Count == 1)
			{
				Vector3 offset = GetPosition() - currentTargetTree.transform.localPosition;
				offset.x = -offset.x;
				Vector3 treePosition = currentTargetTree.transform.localPosition;
				GotoWalkLiner(new Vector3[] { treePosition + new Vector3(0.0f, 1.6f, 1.6f), treePosition + offset });
				yield return null;

				RunAsyncAndBlockedResume(Watering(objManager));
				yield return null;

				offset.x = -offset.x;
				GotoWalkLiner(new Vector3[] { treePosition + new Vector3(0.0f, 0.4f, 0.4f), treePosition + offset });
				yield return null;
			}
		}
	}

	private bool _IsCompleted()
	{
		return treeSet != null && treeSet.Count <= 0;
	}

	/// <summary>
	/// Relies on the enum order: any state from Step1 up to Step3 inclusive counts as growing.
	/// </summary>
	private static bool _IsGrowingState(TreeManager tree)
	{
		TreeManager.TreeState state = tree.m_State;
		return (TreeManager.TreeState.Step1 <= state && state <= TreeManager.TreeState.Step3);
	}

	private ItemList targetItem;

	private TreeManager currentTargetTree;

	private HashSet<TreeManager> treeSet;
}
