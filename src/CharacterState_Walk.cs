// The default state of a cat: it walks about the island, and now and then tumbles, waits, falls asleep or goes to a decoration.
using System.Collections;

using UnityEngine;

public class CharacterState_Walk : CharacterStateBase
{
	private const int WALK_LENGTH = 3;

	public CharacterState_Walk(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Walk, CharacterStateType.Free)
	{
		// The same reaction is passed to GotoWalk, so a tap during a step uses it too.
		DefaultTapReaction = TapReactionContext.CreateRoutine(WalkTapReaction);

		RegisterInterrupt(IsNotMovableLight, JumpToSpaceRoutine);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			TryUseDecoparts();
			yield return null;

			// 遊んでから間があいたら、ときどき空いているデコパーツへ向かう
			var decoparts = GameController.GetDiffTime(character.LastUseDecopartsTime) < character.UseDecopartsInterval || Random.Range(0, 4) > 0
				? null : DecopartsManager.GetVisitableDecoparts();
			if (decoparts != null)
			{
				ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(decoparts.GetComponent<ObjectManager>()));
				yield return null;
			}

			// The thresholds add up. For example, with Tumble 5, Sleep 5 and Wait 20, rolls 0–4
			// tumble, 5–9 sleep, 10–29 wait and the rest walk. When sleep is not possible, rolls
			// 5–9 fall through to waiting.
			int per = Random.Range(0, 100);
			int grid = _GetNextGrid();
			if (per < Param.TumbleInWalking)
			{
				PlayAnimeAsync(CharaAnime.Tumble);
			}
			else if (per < Param.TumbleInWalking + Param.SleepInWalking && DoesPossiableSleep())
			{
				ChangeState(CharacterState.Sleep);
			}
			else if (per < Param.TumbleInWalking + Param.SleepInWalking + Param.WaitInWalking || grid < 0)
			{
				WaitAsync(Random.Range(1f, 3f));
			}
			else
			{
				GotoWalk(grid, DefaultTapReaction);
			}
			yield return null;
		}
	}

	private int _GetNextGrid()
	{
		// The offset is -3 to 3 cells on each axis, because the int max is exclusive, hence the
		// +1; an offset of zero targets the current cell.
		var p = MapController.GetCoordinateByMapId(MapController.GetNearMapId(GetPosition()))
			+ new Vector2Int(Random.Range(-WALK_LENGTH, WALK_LENGTH + 1), Random.Range(-WALK_LENGTH, WALK_LENGTH + 1));
		return MapController.Inside(p) && IsMovable(MapController.GetPosition(p)) ? MapController.GetMapId(p) : -1;
	}
}
