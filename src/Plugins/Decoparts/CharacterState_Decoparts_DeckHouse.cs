/*
 * Has a cat use a deck house in one of three randomly chosen ways. It either goes in through the
 * door and comes back the same way, walks through the house and out the deck door, or hops across
 * stepping stones onto the deck and jumps off. Doors are opened and closed around each walk, and
 * the chosen action also decides where the final walk ends.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// デッキハウス（経路を通って家に入る・家からデッキへ出る・飛び石を跳んでデッキに上がる）
/// </summary>
public class CharacterState_Decoparts_DeckHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept so that OnFinished can release the entrance that was used.
	/// </summary>
	private DeckHouse.RoutineParam m_Param;

	public CharacterState_Decoparts_DeckHouse(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_DeckHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// m_Param is still null if the state ends before the routine starts.
		if (decoparts != null && m_Param != null) {
			((DeckHouse)decoparts).Finish(m_Param.entryIndex);
		}
	}

	/// <summary>
	/// Releases the house before the base reaction, so the doors and the in-use mark are cleared
	/// when the house is moved mid-action.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		//扉を閉じて使用中を解く
		((DeckHouse)decoparts).Finish();
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (DeckHouse.RoutineParam)param_;
		DeckHouse house = (DeckHouse)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		// Route points are offsets from the house position; backRoute is the same path reversed
		// for the way out.
		Vector3[] route = m_Param.actionPoint.ConvertAll(p => basePosition + p).ToArray();
		Vector3[] backRoute = (Vector3[])route.Clone();
		System.Array.Reverse(backRoute);
		// The exit point goes through TransformPoint, unlike the route, which adds its offsets
		// directly.
		Vector3 exitPosition = TransformPoint(m_Param.exitPoint);

		// The int overload of Random.Range excludes its upper bound, so each action before END is
		// equally likely and END itself is never chosen.
		DeckHouse.ActionType actionType = (DeckHouse.ActionType)Random.Range(0, (int)DeckHouse.ActionType.END);
		playing = true;
		switch (actionType) {
		case DeckHouse.ActionType.IN_HOUSE:
			//家に入って過ごし、同じ道で戻る
			house.OpenDoor();
			GotoWalkLinerNoNormalize(route);
			yield return null;
			house.CloseDoor();
			animeManager.Play(CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(Random.Range(3f, 5f));
			yield return null;
			house.OpenDoor();
			GotoWalkLinerNoNormalize(backRoute);
			yield return null;
			house.CloseDoor();
			break;

		case DeckHouse.ActionType.IN_HOUSE_TO_DECK:
			//家を通り抜けてデッキの扉から出る
			house.OpenDoor();
			GotoWalkLinerNoNormalize(route);
			yield return null;
			house.CloseDoor();
			house.OpenDeckDoor();
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			GotoWalkLinerNoNormalize(exitPosition);
			yield return null;
			house.CloseDeckDoor();
			break;

		case DeckHouse.ActionType.DECK:
			//飛び石を一つずつ跳んでデッキに上がり、降りる
			foreach (Vector3 stone in route) {
				SetLookDirection(stone);
				PlayAnimeAndMoveAsync(CharaAnime.Jump2, stone, house.m_ActionTimeJumpStone);
				yield return null;
			}
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			PlayJumpMotionAsync(exitPosition);
			yield return null;
			break;
		}
		playing = false;
		// Only IN_HOUSE returns to the entry point; the other two actions leave from the exit
		// point.
		GotoWalkLiner(actionType == DeckHouse.ActionType.IN_HOUSE ? entryPosition : exitPosition);
		yield return null;
	}
}
