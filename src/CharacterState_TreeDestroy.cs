/*
 * Walks a character to a tree, chops it with three chop callbacks, makes the tree fall away from
 * the character and returns it to where it stood. The tree is reserved for destruction before any
 * movement begins.
 */
using System.Collections;

using UnityEngine;

public class CharacterState_TreeDestroy : CharacterStateBase
{
	public CharacterState_TreeDestroy(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.TreeDestroy, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		GameObject obj = (GameObject)param;
		ObstacleTreeManager tree = obj.GetComponent<ObstacleTreeManager>();
		ObjectManager objManager = obj.GetComponent<ObjectManager>();
		tree.DestroyReserve();

		GotoRunning(objManager, new Vector2Int[] { new Vector2Int(0, 0), new Vector2Int(1, 1) }, false);
		yield return null;

		// The spot reached beside the tree is stored so the character walks back there after
		// chopping.
		Vector3 resumePosition = GetPosition();
		// The character works from its approach side: 1.2 to the right when the tree's x is less
		// than its own, otherwise 1.2 to the left.
		Vector3 resumePointAndOffset = new Vector3((obj.transform.localPosition.x < GetPosition().x) ? 1.2f : -1.2f, 1f, 1f);
		resumePointAndOffset = CharacterStateBase.NormalizePosition(resumePointAndOffset);
		GotoRunningLiner(objManager.transform.localPosition + resumePointAndOffset, false, true);
		yield return null;

		System.Action chopAction = delegate
		{
			tree.SetChopAction();
		};

		// The same chop action runs at each of the points 3, 9 and 15 given to CALLBACK_INFO
		// during one Chop animation.
		CharacterAnimeManager.CALLBACK_INFO[] callbacks = new CharacterAnimeManager.CALLBACK_INFO[]
		{
			new CharacterAnimeManager.CALLBACK_INFO(3, chopAction),
			new CharacterAnimeManager.CALLBACK_INFO(9, chopAction),
			new CharacterAnimeManager.CALLBACK_INFO(15, chopAction)
		};
		
		PlayAnimeAsync(CharaAnime.Chop, callbacks);
		yield return null;

		// Passes true when the character stands to the right of the tree.
		tree.SetFallsDownAction(GetPosition().x > tree.transform.localPosition.x);

		RunAsyncAndBlockedResume(GladOrFarmCare());
		yield return null;

		GotoWalkLiner(resumePosition, null);
		yield return null;
	}
}
