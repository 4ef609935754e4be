/*
 * Sends a character to repair fishing rods for as long as a rod needing repair exists. Each pass
 * runs to the map cell nearest the box path's start, follows the path, loops the repair animation
 * until no rod needs repair, then retraces the path and returns to that cell. When the outer loop
 * ends, the box's repair is ended.
 */
using System;
using System.Collections;

using UnityEngine;

public class CharacterState_RodBox : CharacterStateBase
{
	public CharacterState_RodBox(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.RodBox, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		box = (FishingRodBox)param;

		while (_IsRepairing())
		{
			Vector3[] path = box.GetPath();
			int mapid = MapController.GetNearMapId(path[0]);

			// On resume the character is placed at the path's end directly; resumed is then
			// cleared so later passes walk the full path.
			if (!resumed)
			{
				GotoRunning(mapid);
				yield return null;

				GotoRunningLiner(path, false);
				yield return null;
			}
			else
			{
				SetNormalizePosition(path[path.Length - 1]);
			}
			resumed = false;

			character.Direction = Character.DIRECTION.Right;
			animeManager.PlayLoop(CharaAnime.RepairRod);
			while (_IsRepairing())
			{
				yield return null;
			}
			// The returned array is reversed in place so the same points lead back to the start.
			Array.Reverse(path);

			GotoRunningLiner(path, false);
			yield return null;

			GotoRunningLiner(CharacterStateBase.GetPositionByMapId(mapid), false);
			yield return null;
		}

		box.QuitRepair();
	}

	private bool _IsRepairing()
	{
		return FishingController.IsRepairingRodExist();
	}

	private FishingRodBox box;
}
