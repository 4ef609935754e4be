/*
 * Moves a character across a SakuraAndPond decoration along a path chosen by the entry index.
 * Indexes 0 and 1 walk the bridge through every action point. Index 2 runs to the first point and
 * then jumps from point to point. DecopartsRoutine turns the parameter's offsets into positions
 * beside the decoration and repeats the chosen sub-routine until it sets actionType to END.
 * OnFinished and OnDecopartsMoving both call the decoration's Finish with the entry index.
 * OnDecopartsMoving first snaps the character to the entry point and resets the decoration's scale
 * and rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SakuraAndPond : CharacterState_DecopartsBase
{
	private SakuraAndPond.RoutineParam routineParam;
	/// <summary>
	/// Chosen from entryIndex in DecopartsRoutine. Each sub-routine sets it to END as its last
	/// step, and that is the only way out of the loop there.
	/// </summary>
	private SakuraAndPond.ActionType actionType;
	private Vector3 defaultPosition = Vector3.zero;
	
	public CharacterState_Decoparts_SakuraAndPond (Character chara, CharacterAnimeManager anime)
		: base (chara, anime, CharacterState.Decoparts_SakuraAndPond) {}
	
	public override void OnFinished ()
	{
		base.OnFinished ();

		// decopartsを作った上で、強制的に終了シーケンスを入れる。
		if (this.decoparts != null) ((SakuraAndPond)this.decoparts).Finish (this.routineParam.entryIndex);

		RestoreShadow ();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		if (this.decoparts != null) {
			SetPosition (this.decoparts.transform.localPosition + this.routineParam.entryPoint);
			// Scale and rotation are reset before Finish runs, so the decoration is in its default
			// pose when the end sequence starts.
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler (Vector3.zero);
			((SakuraAndPond)this.decoparts).Finish (this.routineParam.entryIndex);
		}

		RestoreShadow ();
		RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine (System.Object param_, bool resumed)
	{
		this.routineParam = (SakuraAndPond.RoutineParam)param_;
		SakuraAndPond sakuraPond = (SakuraAndPond)this.decoparts;
		this.defaultPosition = GetPosition ();

		Vector3 entryPosition = this.decoparts.transform.localPosition + this.routineParam.entryPoint;
		// This is the parameter's own list, not a copy.
		List<Vector3> actionPosition = this.routineParam.actionPoint;
		int actionNum = (int)actionPosition.Count;
		for (int i = 0; i < actionNum; i++) {
			// The offsets are rewritten in place. An offset of (1,0,0) on a decoration at (4,2,0)
			// becomes (5,2,0) inside routineParam.actionPoint itself.
			actionPosition [i] = this.decoparts.transform.localPosition + actionPosition [i];
		}

		Vector3 exitPosition = this.decoparts.transform.localPosition + this.routineParam.exitPoint;

		// entryIndexに対応してアクションのタイプを決める
		switch (this.routineParam.entryIndex) {
			// Indexes 0 and 1 both enter over the bridge.
			case 0:
			case 1:
			actionType = SakuraAndPond.ActionType.WALK_BRIDGE;
				break;
			case 2:
			actionType = SakuraAndPond.ActionType.JUMP_STONE;
				break;
		}

		while (true) {
			if (this.actionType == SakuraAndPond.ActionType.WALK_BRIDGE) {	// 橋を通って入ってきたケース
				RunAsyncAndBlockedResume (_ActionWalkBridge (entryPosition, actionPosition, exitPosition));
			} else if (this.actionType == SakuraAndPond.ActionType.JUMP_STONE) {	// 橋を飛んで入ってきたケース
				RunAsyncAndBlockedResume (_ActionJumpStone (entryPosition, actionPosition, exitPosition));
			} else if (this.actionType == SakuraAndPond.ActionType.END) {
				break;
			}
			yield return null;
		}
	}

	protected IEnumerator _ActionWalkBridge (Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// Faces each point before walking to it, then continues straight on to the exit.
		foreach (var actionPoint in actionPosition) {
			SetLookDirection (actionPoint);
			GotoWalkLinerNoNormalize (actionPoint);
			yield return null;
		}
		GotoWalkLinerNoNormalize (exitPosition);
		yield return null;

		actionType = SakuraAndPond.ActionType.END;
	}

	protected IEnumerator _ActionJumpStone (Vector3 entryPosition, List<Vector3> actionPosition, Vector3 exitPosition)
	{
		// The first point is reached by running, so the list needs at least one entry.
		SetLookDirection (actionPosition [0]);
		GotoRunningLinerNoNormalize (actionPosition [0]);
		yield return null;

		SetDirection (true);
		character.SetFront ();

		// Each pass jumps from point i to point i+1, so four points give three jumps after the run
		// to the first.
		for(int i = 0 ; i < actionPosition.Count - 1 ; i++) {
			Vector3 jumpStartPosition = actionPosition[i];
			Vector3 jumpEndPosition = actionPosition[i+1];
			
			PlayJumpMotionAsync (jumpEndPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}

		GotoWalkLinerNoNormalize (exitPosition);
		yield return null;

		actionType = SakuraAndPond.ActionType.END;
	}
}
