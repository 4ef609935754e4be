/*
 * Plays a character's visit to a dead-tree decoration. Facing into the scene, the character waits
 * by the tree while the ivy shakes, jumps to the tree's jump point at the param's jump height,
 * then walks to the exit point. Points are RoutineParam offsets added to the tree's local
 * position. If the tree is moved mid-routine, OnDecopartsMoving ends its play; OnFinished walks
 * the character back to where the routine began.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_HalloweenDeadTree : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_HalloweenDeadTree (Character chara, CharacterAnimeManager anime)
	: base(chara, anime, CharacterState.Decoparts_HalloweenDeadTree)
	{
	}

	private Vector3 defaultPosition = Vector3.zero;

	public override void OnFinished()
	{
		GotoWalkLiner (defaultPosition);
		RestoreShadow();
		base.OnFinished ();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		RunAsyncAndBlockedResume (base.OnDecopartsMoving());
		playing = false;

		if (decoparts != null) {
			(decoparts as HalloweenDeadTree).Finish();
		}

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		var routineParam = (HalloweenDeadTree.RoutineParam)param_;
		HalloweenDeadTree halloweenDeadTree = (HalloweenDeadTree)decoparts;

		// Saved for OnFinished, which walks the character back here.
		defaultPosition = GetPosition();
		var entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		var jumpPosition = decoparts.transform.localPosition + routineParam.jumpPoint;
		var exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		var leftAnimation = routineParam.LeftAnimation;
		var RightAnimation = routineParam.RightAnimation;
		var jumpHeight = routineParam.jumpHeight;
		playing = true;

		//上から侵入するので、手前に。2歳以下は別途レイヤー対応なので対象外
		UpdateCharacterDivision (true);

		//風出す
		halloweenDeadTree.IvyShakeAnimation ();
		yield return null;
		
		SetDirection(true);
		character.SetBack();

		animeManager.PlayLoop (CharaAnime.Wait, false);
		// The character idles for 1 to 2 s before the jump.
		var waitTime = UnityEngine.Random.Range (1.0f, 2.0f);
		var waitDeltaTime = 0.0f;
		while (waitDeltaTime < waitTime) {
			waitDeltaTime += Time.deltaTime;
			yield return null;
		}

		SetDirection(true);
		character.SetBack();
		PlayJumpMotionAsync(jumpPosition,DEFAULT_JUMP_SPEED,jumpHeight);
		// Two frames are yielded after the jump starts, before the tree is finished and the walk
		// out begins.
		yield return null;
		yield return null;
		
		playing = false;
		
		if (decoparts != null) {
			(decoparts as HalloweenDeadTree).Finish();
		}

		GotoWalkLinerNoNormalize(exitPosition);		
		yield return null;
	}

	/// <summary>
	/// Same facing rule as the coffin state; only the entering branch is used here.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom) {
			character.SetBack();
			if (objManager.TurnFlag) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		} else {
			character.SetFront();
			if (objManager.TurnFlag) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		}
	}
}
